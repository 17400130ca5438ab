/*
 * Builds the app's side menu: one untitled group whose entries depend on whether the user is
 * logged in, with labels taken from TextResources and converted to Zawgyi unless the font setting
 * is "unicode". ContentPage_Appearing re-reads the "IsLogin" setting and rebuilds through
 * CreateUserLevelMenu, while CreateUserLevelMenu1 and LogoutFunction build the logged-in and
 * logged-out menus into a collection the caller passes in. Each builder runs on the main thread,
 * replaces the contents of the shared static view model's list, and points ListViewMenu at it.
 * Each builder also swaps in one ItemSelected handler, which passes the chosen entry's MenuName to
 * RootPage.NavigateAsync_ZALMENIX. ViewCell_Tapped keeps exactly one tapped row highlighted.
 */
using SellaLor.Models.Local;
using SellaLor.Util;
using SellaLor.ViewModels;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Converters;
using SellaLor.Localization;

namespace SellaLor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Navigator supplied by the constructor; every selection handler calls
        /// NavigateAsync_ZALMENIX on it.
        /// </summary>
        RootPage root;
        /// <summary>
        /// Group collection for CreateUserLevelMenu; ContentPage_Appearing replaces it before each
        /// rebuild. The other two builders take a parameter of the same name, which hides this
        /// field inside them.
        /// </summary>
        ObservableCollection<ApplicationMenuGroup> AppMenu;
        /// <summary>
        /// Static, so it is shared by every MenuPage instance; each constructor replaces it, and
        /// the last page constructed owns the instance that the builders refill.
        /// </summary>
        public static ApplicationMenuListPageViewModel _ApplicationMenuListModel = new ApplicationMenuListPageViewModel();
        /// <summary>
        /// Row currently painted green, remembered so the next tap can clear its colour.
        /// </summary>
        private ViewCell lastCell;
        /// <summary>
        /// The handler currently attached to ListViewMenu.ItemSelected. Keeping it lets each
        /// rebuild detach it before attaching a new one; otherwise handlers would pile up and one
        /// tap would navigate once per rebuild.
        /// </summary>
        private EventHandler<SelectedItemChangedEventArgs> menuItemSelected;
        /// <summary>
        /// Display labels for the entries, refilled by every builder before any entry is created;
        /// they hold text already in the encoding chosen by GlobalFunction.isZawGyi.
        /// </summary>
        string ZALMENIX_List;
        string Forget_Password;
        string User_Registeration;
        string User_Login;
        string Change_MyPhone;
        string User_Profile;
        string Font_Setting;
        string Log_out;
        string Loan_Search;
        string Group_Menu;
        string Notification_List;
        string Terms_and_Conditions;
        string Pending_List_Menu;
        string Repayment_List_Menu;

        /// <summary>
        /// Login flag read when the page is created; only the exact string "Yes" counts as logged
        /// in, so an empty or missing value gives the logged-out menu.
        /// </summary>
        string login = GlobalFunction.ReadAppSetting("IsLogin");

        public MenuPage(RootPage Root)
        {
            // InitializeComponent must come first because it creates ListViewMenu and the other
            // named elements used below.
            InitializeComponent();
            // A fresh model replaces the shared static one and becomes the binding context, so the
            // page binds to the same instance that the builders clear and refill.
            _ApplicationMenuListModel = new ApplicationMenuListPageViewModel();
            BindingContext = _ApplicationMenuListModel;
            root = Root;

        }

        /// <summary>
        /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so the
        /// image name passes through unchanged on the first two and gains a folder on the third,
        /// e.g. "logout" becomes "Assets/logout".
        /// </summary>
        public static string Resolver(string image)
        {
            return string.Format(Device.OnPlatform("{0}", "{0}", "Assets/{0}"), image);
        }

        /// <summary>
        /// Runs each time the page appears. It re-reads the login flag first, so a login or logout
        /// made since the last showing changes which entries are built.
        /// </summary>
        public void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            login = GlobalFunction.ReadAppSetting("IsLogin");

            // A new empty collection on every appearance keeps groups from earlier showings from
            // piling up, since CreateUserLevelMenu adds to it.
            AppMenu = new ObservableCollection<ApplicationMenuGroup>();
            CreateUserLevelMenu();

            // The rebuild above is only queued on the main thread, so at this point the shared
            // list may still hold the previous build; the queued block assigns ItemsSource again
            // once the list is refilled.
            ListViewMenu.BeginRefresh();
            ListViewMenu.ItemsSource = _ApplicationMenuListModel._ApplicationMenuList;
            ListViewMenu.EndRefresh();
        }

        /// <summary>
        /// Builds the menu that matches the current login flag. Work is queued with
        /// BeginInvokeOnMainThread because it changes ListViewMenu, and any exception is caught and
        /// shown in an alert instead of escaping the queued lambda.
        /// </summary>
        public void CreateUserLevelMenu()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Exact, case-sensitive comparison: only "unicode" uses the resource strings
                    // as they are, and any other value, null included, sends every label through
                    // Converter.Uni2ZG.
                    if (GlobalFunction.isZawGyi == "unicode")
                    {                       
                        ZALMENIX_List = TextResources.Loan_Type_Menu;
                        Pending_List_Menu = TextResources.Pending_List_Menu;
                        Forget_Password = TextResources.Forget_Password;
                        User_Registeration = TextResources.User_Registeration;
                        User_Login = TextResources.User_Login;
                        Change_MyPhone = TextResources.Change_My_Phone;
                        User_Profile = TextResources.User_Profile;
                        Font_Setting = TextResources.Font_Setting;
                        Log_out = TextResources.Logout;
                        Loan_Search = TextResources.Loan_Search;
                        Group_Menu = TextResources.Your_Groups;
                        Notification_List = TextResources.Notification_List;
                        Terms_and_Conditions = TextResources.Terms_and_Conditions;
                        Repayment_List_Menu = TextResources.Repayment_menu;
                    }
                    else
                    {
                        ZALMENIX_List = Converter.Uni2ZG(TextResources.Loan_Type_Menu);
                        Pending_List_Menu = Converter.Uni2ZG(TextResources.Pending_List_Menu);
                        Forget_Password = Converter.Uni2ZG(TextResources.Forget_Password);
                        User_Registeration = Converter.Uni2ZG(TextResources.User_Registeration);
                        User_Login = Converter.Uni2ZG(TextResources.User_Login);
                        Change_MyPhone = Converter.Uni2ZG(TextResources.Change_My_Phone);
                        User_Profile = Converter.Uni2ZG(TextResources.User_Profile);
                        Font_Setting = Converter.Uni2ZG(TextResources.Font_Setting);
                        Log_out = Converter.Uni2ZG(TextResources.Logout);
                        Loan_Search = Converter.Uni2ZG(TextResources.Loan_Search);
                        Group_Menu = Converter.Uni2ZG(TextResources.Your_Groups);
                        Notification_List = Converter.Uni2ZG(TextResources.Notification_List);
                        Terms_and_Conditions = Converter.Uni2ZG(TextResources.Terms_and_Conditions);
                        Repayment_List_Menu = Converter.Uni2ZG(TextResources.Repayment_menu);
                    }

                    // This empty list is only a default; both branches below replace it.
                    List<ApplicationMenu> applicationMenu = new List<ApplicationMenu>();

                    // The menu's only group. Every entry below passes -1 as its second argument,
                    // and the loop further down attaches an entry only when its ParentID equals
                    // the group's GroupMenuID, so these values must stay in step.
                    ApplicationMenuGroup Zalmenix = new ApplicationMenuGroup(-1, 0, "");
                    AppMenu.Add(Zalmenix);


                    // Entries for both login states are built up front; only those placed in the
                    // list below are shown. The string keys such as "MenuZALMENIX" or "logout"
                    // differ per entry, while the first number repeats (1006, 1007), so it does
                    // not tell entries apart.
                    var applicationMenu1 = new ApplicationMenu(101, -1, ZALMENIX_List, "", "MenuZALMENIX", true, "",false,0,0,0);
                    var Loansearch = new ApplicationMenu(100, -1, Loan_Search, "", "loansearch_menu", true, "",false,0,0,0);
                    var Pending_list = new ApplicationMenu(1006, -1, Pending_List_Menu, "", "pendinglist_menu", true, "", false, 0, 0, 0);
                    var Repayment_list = new ApplicationMenu(1006, -1, Repayment_List_Menu, "", "repayment", true, "", false, 0, 0, 0);
                    var phoneChange = new ApplicationMenu(1006, -1, Change_MyPhone, "", "phonechange_menu", true, "",false,0,0,0);

                    var Group_menu = new ApplicationMenu(1006, -1, Group_Menu, "", "groupmenu", true, "", false, 0, 0, 0);
                    var Notification = new ApplicationMenu(1006, -1, Notification_List, "", "notification_bell", true, "", false, 0, 0, 0);
                    var TermsCondition = new ApplicationMenu(1006, -1, Terms_and_Conditions, "", "terms_and_conditions", true, "", false, 0, 0, 0);

                    var updateUser = new ApplicationMenu(1006, -1, User_Profile, "", "userprofile_menu", true, "",false,0,0,0);

                    var applicationMenu2 = new ApplicationMenu(1007, -1, User_Registeration, "", "MenuRegister", true, "",false,0,0,0);
                    var applicationMenu3 = new ApplicationMenu(1007, -1, User_Login, "", "MenuLogin", true, "",false,0,0,0);
                    var FontChange = new ApplicationMenu(1007, -1, Font_Setting, "", "font_menu", true, "", false, 0, 0, 0);
                    var ForgetPassword = new ApplicationMenu(1007, -1, Forget_Password, "", "ForgetPassword", true, "", false, 0, 0, 0);

                    var applicationMenu4 = new ApplicationMenu(1008, -1, Log_out, "", "logout", true, "",false,0,0,0);

                    // Logged in: 11 entries, adding groups, pending list, repayments, profile,
                    // phone change, notifications and logout. Otherwise 7 entries with register,
                    // login and forgot password. Loan type, loan search, font and terms appear in
                    // both. List order is the display order.
                    if (login == "Yes")
                    {
                        applicationMenu = new List<ApplicationMenu>() {  applicationMenu1, Loansearch, Group_menu, Pending_list, Repayment_list, updateUser, phoneChange, FontChange, Notification, TermsCondition, applicationMenu4 };
                    }
                    else
                    {
                        applicationMenu = new List<ApplicationMenu>() {  applicationMenu1, Loansearch, applicationMenu2, applicationMenu3, ForgetPassword, FontChange, TermsCondition };
                    }

                    // Puts each entry under every group whose GroupMenuID equals the entry's
                    // ParentID. With the single group added above, each listed entry is added
                    // once, in list order.
                    foreach (var item in AppMenu)
                    {
                        foreach (var subitem in applicationMenu)
                        {
                            if (subitem.ParentID == item.GroupMenuID)
                                item.Add(subitem); }
                    }


                    // The list is cleared before refilling so that calling a builder again
                    // replaces the menu rather than appending a second copy of the group.
                    _ApplicationMenuListModel._ApplicationMenuList.Clear();
                    _ApplicationMenuListModel._ApplicationMenuList.AddRange(AppMenu);

                    // ItemsSource is reassigned between BeginRefresh and EndRefresh so the
                    // ListView reloads from the refilled shared list.
                    ListViewMenu.BeginRefresh();
                    ListViewMenu.ItemsSource = _ApplicationMenuListModel._ApplicationMenuList;
                    ListViewMenu.EndRefresh();

                    // Detaches the handler from the previous build; on the first build the field
                    // is null and the removal does nothing.
                    ListViewMenu.ItemSelected -= menuItemSelected;
                    menuItemSelected = async (sender, e) =>
                    {
                        // Setting SelectedItem to null below raises ItemSelected again with
                        // nothing selected; this check stops that second call from navigating.
                        if (ListViewMenu.SelectedItem == null)
                            return;

                        // Cast to ApplicationMenu because the list is grouped and selection yields
                        // an entry rather than a group; its MenuName decides where RootPage
                        // navigates.
                        await root.NavigateAsync_ZALMENIX(((ApplicationMenu)ListViewMenu.SelectedItem).MenuName);
                        // Clearing the selection after navigation lets the same row be chosen
                        // again, since ItemSelected fires only when the selection changes.
                        ListViewMenu.SelectedItem = null;
                    };
                    ListViewMenu.ItemSelected += menuItemSelected;
                }
                catch (Exception ex)
                {
                    // An empty cancel-button text is passed; the alert shows only the exception
                    // message.
                    await DisplayAlert("Error", ex.Message, "");
                }
            });
        }

        /// <summary>
        /// Builds the logged-in menu whatever the "IsLogin" setting says, adding its group to the
        /// caller's collection. Groups already in that collection are kept, also receive entries
        /// whose ParentID matches, and end up in the shared list as well.
        /// </summary>
        public void CreateUserLevelMenu1(ObservableCollection<ApplicationMenuGroup> AppMenu)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Same label choice as in CreateUserLevelMenu: exact "unicode" keeps resource
                    // text, anything else is converted to Zawgyi.
                    if (GlobalFunction.isZawGyi == "unicode")
                    {
                        ZALMENIX_List = TextResources.Loan_Type_Menu;
                        Pending_List_Menu = TextResources.Pending_List_Menu;
                        Forget_Password = TextResources.Forget_Password;
                        User_Registeration = TextResources.User_Registeration;
                        User_Login = TextResources.User_Login;
                        Change_MyPhone = TextResources.Change_My_Phone;
                        User_Profile = TextResources.User_Profile;
                        Font_Setting = TextResources.Font_Setting;
                        Log_out = TextResources.Logout;
                        Loan_Search = TextResources.Loan_Search;
                        Group_Menu = TextResources.Your_Groups;
                        Notification_List = TextResources.Notification_List;
                        Terms_and_Conditions = TextResources.Terms_and_Conditions;
                        Repayment_List_Menu = TextResources.Repayment_menu;
                    }
                    else
                    {
                        ZALMENIX_List = Converter.Uni2ZG(TextResources.Loan_Type_Menu);
                        Pending_List_Menu = Converter.Uni2ZG(TextResources.Pending_List_Menu);
                        Forget_Password = Converter.Uni2ZG(TextResources.Forget_Password);
                        User_Registeration = Converter.Uni2ZG(TextResources.User_Registeration);
                        User_Login = Converter.Uni2ZG(TextResources.User_Login);
                        Change_MyPhone = Converter.Uni2ZG(TextResources.Change_My_Phone);
                        User_Profile = Converter.Uni2ZG(TextResources.User_Profile);
                        Font_Setting = Converter.Uni2ZG(TextResources.Font_Setting);
                        Log_out = Converter.Uni2ZG(TextResources.Logout);
                        Loan_Search = Converter.Uni2ZG(TextResources.Loan_Search);
                        Group_Menu = Converter.Uni2ZG(TextResources.Your_Groups);
                        Notification_List = Converter.Uni2ZG(TextResources.Notification_List);
                        Terms_and_Conditions = Converter.Uni2ZG(TextResources.Terms_and_Conditions);
                        Repayment_List_Menu = Converter.Uni2ZG(TextResources.Repayment_menu);
                    }

                    // Only a default; replaced by the fixed logged-in list further down.
                    List<ApplicationMenu> applicationMenu = new List<ApplicationMenu>();

                    // Single group with -1, matching the -1 that every entry below passes as its
                    // second argument.
                    ApplicationMenuGroup Zalmenix = new ApplicationMenuGroup(-1, 0, "");
                    AppMenu.Add(Zalmenix);

                    var applicationMenu1 = new ApplicationMenu(101, -1, ZALMENIX_List, "", "MenuZALMENIX", true, "", false, 0, 0, 0);
                    var Loansearch = new ApplicationMenu(100, -1, Loan_Search, "", "loansearch_menu", true, "", false, 0, 0, 0);
                    var Pending_list = new ApplicationMenu(1006, -1, Pending_List_Menu, "", "pendinglist_menu", true, "", false, 0, 0, 0);
                    var Repayment_list = new ApplicationMenu(1006, -1, Repayment_List_Menu, "", "repayment", true, "", false, 0, 0, 0);
                    var phoneChange = new ApplicationMenu(1006, -1, Change_MyPhone, "", "phonechange_menu", true, "", false, 0, 0, 0);
                    var Group_menu = new ApplicationMenu(1006, -1, Group_Menu, "", "groupmenu", true, "", false, 0, 0, 0);
                    var Notification = new ApplicationMenu(1006, -1, Notification_List, "", "notification_bell", true, "", false, 0, 0, 0);
                    var TermsCondition = new ApplicationMenu(1006, -1, Terms_and_Conditions, "", "terms_and_conditions", true, "", false, 0, 0, 0);
                    var updateUser = new ApplicationMenu(1006, -1, User_Profile, "", "userprofile_menu", true, "", false, 0, 0, 0);
                    var FontChange = new ApplicationMenu(1007, -1, Font_Setting, "", "font_menu", true, "", false, 0, 0, 0);
                    var applicationMenu4 = new ApplicationMenu(1008, -1, Log_out, "", "logout", true, "", false, 0, 0, 0);

                    // Always the 11-entry logged-in set, in the same order as the logged-in branch
                    // of CreateUserLevelMenu.
                    applicationMenu = new List<ApplicationMenu>() { applicationMenu1, Loansearch, Group_menu, Pending_list, Repayment_list, updateUser, phoneChange, FontChange, Notification, TermsCondition, applicationMenu4 };

                    // Same nesting rule: an entry goes under each group whose GroupMenuID equals
                    // its ParentID.
                    foreach (var item in AppMenu)
                    {
                        foreach (var subitem in applicationMenu)
                        {
                            if (subitem.ParentID == item.GroupMenuID)
                                item.Add(subitem);
                        }
                    }


                    // Replaces, rather than appends to, the contents of the shared static list.
                    _ApplicationMenuListModel._ApplicationMenuList.Clear();
                    _ApplicationMenuListModel._ApplicationMenuList.AddRange(AppMenu);

                    ListViewMenu.BeginRefresh();
                    ListViewMenu.ItemsSource = _ApplicationMenuListModel._ApplicationMenuList;
                    ListViewMenu.EndRefresh();

                    // Detaching the stored handler before assigning a new one keeps a single
                    // handler attached across all three builders, since they share the
                    // menuItemSelected field.
                    ListViewMenu.ItemSelected -= menuItemSelected;
                    menuItemSelected = async (sender, e) =>
                    {
                        // Returns when nothing is selected, so an ItemSelected raised with no
                        // selection does not navigate.
                        if (ListViewMenu.SelectedItem == null)
                            return;

                        // Unlike the handler in CreateUserLevelMenu, this one leaves SelectedItem
                        // set after navigating.
                        await root.NavigateAsync_ZALMENIX(((ApplicationMenu)ListViewMenu.SelectedItem).MenuName);

                    };
                    ListViewMenu.ItemSelected += menuItemSelected;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "");
                }
            });
        }

        /// <summary>
        /// Builds the 7-entry logged-out menu whatever the "IsLogin" setting says, into the
        /// caller's collection. It does not set the Group_Menu label, and its loan-search entry
        /// passes "SearchLoan" where the other builders pass "loansearch_menu".
        /// </summary>
        public void LogoutFunction(ObservableCollection<ApplicationMenuGroup> AppMenu)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    List<ApplicationMenu> applicationMenu = new List<ApplicationMenu>();
                    ApplicationMenu applicationMenu1;
                    // Labels follow the same rule as the other builders: exact "unicode" keeps
                    // resource text, any other value is converted with Uni2ZG.
                    if (GlobalFunction.isZawGyi == "unicode")
                    {
                        Loan_Search = TextResources.Loan_Search;
                        ZALMENIX_List = TextResources.Loan_Type_Menu;
                        Pending_List_Menu = TextResources.Pending_List_Menu;
                        Forget_Password = TextResources.Forget_Password;
                        User_Registeration = TextResources.User_Registeration;
                        User_Login = TextResources.User_Login;
                        Change_MyPhone = TextResources.Change_My_Phone;
                        User_Profile = TextResources.User_Profile;
                        Font_Setting = TextResources.Font_Setting;                   
                        Notification_List = TextResources.Notification_List;
                        Terms_and_Conditions = TextResources.Terms_and_Conditions;
                        Log_out = TextResources.Logout;
                        Repayment_List_Menu = TextResources.Repayment_menu;

                    }
                    else
                    {
                        Loan_Search = Converter.Uni2ZG(TextResources.Loan_Search);
                        ZALMENIX_List = Converter.Uni2ZG(TextResources.Loan_Type_Menu);
                        Pending_List_Menu = Converter.Uni2ZG(TextResources.Pending_List_Menu);
                        Forget_Password = Converter.Uni2ZG(TextResources.Forget_Password);
                        User_Registeration = Converter.Uni2ZG(TextResources.User_Registeration);
                        User_Login = Converter.Uni2ZG(TextResources.User_Login);
                        Change_MyPhone = Converter.Uni2ZG(TextResources.Change_My_Phone);
                        User_Profile = Converter.Uni2ZG(TextResources.User_Profile);
                        Font_Setting = Converter.Uni2ZG(TextResources.Font_Setting);                    
                        Notification_List = Converter.Uni2ZG(TextResources.Notification_List);
                        Terms_and_Conditions = Converter.Uni2ZG(TextResources.Terms_and_Conditions);
                        Log_out = Converter.Uni2ZG(TextResources.Logout);
                        Repayment_List_Menu = Converter.Uni2ZG(TextResources.Repayment_menu);

                    }

                    // Single group with -1, matching the second argument of every entry below.
                    ApplicationMenuGroup Zalmenix = new ApplicationMenuGroup(-1, 0, "");
                    AppMenu.Add(Zalmenix);


                    applicationMenu1 = new ApplicationMenu(101, -1, ZALMENIX_List, "", "MenuZALMENIX", true, "",false,0,0,0);
                    var Loansearch = new ApplicationMenu(100, -1, Loan_Search, "", "SearchLoan", true, "",false,0,0,0);

                    var applicationMenu2 = new ApplicationMenu(1007, -1, User_Registeration, "", "MenuRegister", true, "",false,0,0,0);
                    var applicationMenu3 = new ApplicationMenu(1007, -1, User_Login, "", "MenuLogin", true, "",false,0,0,0);
                    var FontChange = new ApplicationMenu(1007, -1, Font_Setting, "", "font_menu", true, "", false, 0, 0, 0);
                    var Term_Conditions = new ApplicationMenu(1006, -1, Terms_and_Conditions, "", "terms_and_conditions", true, "", false, 0, 0, 0);
                    var ForgetPassword = new ApplicationMenu(1007, -1, Forget_Password, "", "ForgetPassword", true, "", false, 0, 0, 0);

                    // Same entries and order as the logged-out branch of CreateUserLevelMenu.
                    applicationMenu = new List<ApplicationMenu>() { applicationMenu1,Loansearch, applicationMenu2, applicationMenu3, ForgetPassword, FontChange, Term_Conditions };

                    // Attaches each entry to every group whose GroupMenuID equals its ParentID;
                    // groups already in the caller's collection are matched too.
                    foreach (var item in AppMenu)
                    {
                        foreach (var subitem in applicationMenu)
                        {
                            if (subitem.ParentID == item.GroupMenuID)
                                item.Add(subitem);
                        }
                    }


                    // Clearing first means the logged-out menu replaces whatever build the shared
                    // list held before.
                    _ApplicationMenuListModel._ApplicationMenuList.Clear();
                    _ApplicationMenuListModel._ApplicationMenuList.AddRange(AppMenu);

                    // ListViewMenu is pointed at the refilled shared list between BeginRefresh and
                    // EndRefresh.
                    ListViewMenu.BeginRefresh();
                    ListViewMenu.ItemsSource = _ApplicationMenuListModel._ApplicationMenuList;
                    ListViewMenu.EndRefresh();

                    // Removes the handler stored by whichever builder ran last, then stores and
                    // attaches this one.
                    ListViewMenu.ItemSelected -= menuItemSelected;
                    menuItemSelected = async (sender, e) =>
                    {
                        // Skips navigation when the selection is empty.
                        if (ListViewMenu.SelectedItem == null)
                            return;

                        // The selected entry's MenuName is passed to RootPage to choose the
                        // destination.
                        await root.NavigateAsync_ZALMENIX(((ApplicationMenu)ListViewMenu.SelectedItem).MenuName);

                    };
                    ListViewMenu.ItemSelected += menuItemSelected;
                }
                catch (Exception ex)
                {
                    // Errors from building or binding are shown in an alert rather than thrown.
                    await DisplayAlert("Error", ex.Message, "");
                }
            });
        }

        /// <summary>
        /// Clears the previous row's background, then paints the tapped row green and remembers it,
        /// so at most one row is highlighted. If the tapped cell has no View it is neither painted
        /// nor remembered, and lastCell keeps the earlier row, whose colour was already cleared.
        /// </summary>
        private void ViewCell_Tapped(object sender, EventArgs e)
        {
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;

            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.Green;
                lastCell = viewCell;
            }
        }
    }
}
