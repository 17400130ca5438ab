/*
 * Builds the app's master-detail shell: a drawer menu on the left and a detail area on the right
 * that shows the page chosen from the menu. `RootPage` turns localized menu labels into pages,
 * each wrapped in a `CRMNavigationPage` with the app's bar colour. It keeps each page in a
 * dictionary keyed by its label, so choosing the same item again shows the same page.
 * `NavigateAsync_ZALMENIX` is the single entry point for both the first screen and later menu
 * choices, and it also runs the logout flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Models.Local;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace SellaLor.Pages
{
    /// <summary>
    /// Host page that owns the drawer menu and swaps the detail page according to the chosen menu
    /// label.
    /// </summary>
    public class RootPage : MasterDetailPage {
        /// <summary>
        /// Only assigned during logout, as the empty collection handed to `LogoutFunction`.
        /// </summary>
        private ObservableCollection<ApplicationMenuGroup> AppMenu;
        /// <summary>
        /// Menu labels, filled from `TextResources` in the form the current font setting needs;
        /// menu names passed in are compared to these strings.
        /// </summary>
        private string ZALMENIX_List, Forget_Password, User_Registeration, User_Login, Change_MyPhone, Font_Setting;
        private string Log_out, Warning, Yes, No, Logout_Msg;
        /// <summary>
        /// Alias for `Detail`; reading or writing it reads or writes the detail page directly.
        /// </summary>
        public Page CurrentPage { get => Detail; set => Detail = value; }
        /// <summary>
        /// Cache of wrapped pages keyed by menu label. A page built once is reused, so its
        /// navigation stack survives switching between menu items.
        /// </summary>
        private IDictionary<string, Page> opened_menu_lsit = new Dictionary<string, Page>();
        /// <summary>
        /// Empty JSON object passed to every phone-check page this class builds; it is never filled
        /// here.
        /// </summary>
        JObject userdata = new JObject();
        private string Loan_Search, Group_Menu, Notification_List, User_Profile, Terms_and_Conditions;
        private string Pending_List_Menu, Repayment_List_Menu;
        /// <summary>
        /// Logout service resolved through Xamarin's `DependencyService`; it must be registered for
        /// the platform, or the logout call has nothing to call.
        /// </summary>
        private ILogoutService _DataClient;

        public RootPage()
        {
            // Read once here; `NavigateAsync_ZALMENIX` reads the setting again on every call.
            var fontCheck = GlobalFunction.isZawGyi;
            
            // Define our logout service
            _DataClient = DependencyService.Get<ILogoutService>();
            
            // The menu page gets a reference to this root page.
            Master = new MenuPage(this);
            // Disables the swipe gesture, so the drawer opens only through the toolbar or code.
            IsGestureEnabled = false;
            BindingContext = new BaseViewModel(Navigation) { Title = "Global Employee Self Service", Icon = "slideout.png" };
            // The value "unicode" keeps the resource strings as they are; any other value passes
            // each one through `Uni2ZG`. The labels must be set before the first navigation,
            // because they are the keys the menu name is matched against.
            if (fontCheck == "unicode")
            {
                ZALMENIX_List = TextResources.Loan_Type_Menu;
                Forget_Password = TextResources.Forget_Password;
                User_Registeration = TextResources.User_Registeration;
                User_Login = TextResources.User_Login;
                Change_MyPhone = TextResources.Change_My_Phone;
                Font_Setting = TextResources.Font_Setting;
                Log_out = TextResources.Logout;
                Warning = TextResources.Warning;
                Yes = TextResources.Yes_Logout;
                No = TextResources.No_Logout;
                Logout_Msg = TextResources.WantTo_Logout_Msg;
                Loan_Search = TextResources.Loan_Search;
                Group_Menu = TextResources.Your_Groups;
                Notification_List = TextResources.Notification_List;
                User_Profile = TextResources.User_Profile;
                Terms_and_Conditions = TextResources.Terms_and_Conditions;
                Pending_List_Menu = TextResources.Pending_List_Menu;
                Repayment_List_Menu = TextResources.Repayment_menu;
            }
            else
            {
                ZALMENIX_List = TextResources.Loan_Type_Menu.Uni2ZG();
                Forget_Password = TextResources.Forget_Password.Uni2ZG();
                User_Registeration = TextResources.User_Registeration.Uni2ZG();
                User_Login = TextResources.User_Login.Uni2ZG();
                Change_MyPhone = TextResources.Change_My_Phone.Uni2ZG();
                Font_Setting = TextResources.Font_Setting.Uni2ZG();
                Log_out = TextResources.Logout.Uni2ZG();
                Warning = TextResources.Warning.Uni2ZG();
                Yes = TextResources.Yes_Logout.Uni2ZG();
                No = TextResources.No_Logout.Uni2ZG();
                Logout_Msg = TextResources.WantTo_Logout_Msg.Uni2ZG();
                Loan_Search = TextResources.Loan_Search.Uni2ZG();
                Group_Menu = TextResources.Your_Groups.Uni2ZG();
                Notification_List = TextResources.Notification_List.Uni2ZG();
                User_Profile = TextResources.User_Profile.Uni2ZG();
                Terms_and_Conditions = TextResources.Terms_and_Conditions.Uni2ZG();
                Pending_List_Menu = TextResources.Pending_List_Menu.Uni2ZG();
                Repayment_List_Menu = TextResources.Repayment_menu.Uni2ZG();
            }

            // Opens the starting screen. The task is not awaited, so the constructor returns once
            // the method reaches its first real await; exceptions are caught inside the method.
            NavigateAsync_ZALMENIX(ZALMENIX_List);

        }



        /// <summary>
        /// Gives the shell a detail page as soon as one exists, without replacing a page already
        /// shown.
        /// </summary>
        void SetDetailIfNull(Page page)
        {
            if (Detail == null && page != null)
            {
                Detail = page;
            }
        }

        /// <summary>
        /// Shows the page for a menu label, building and caching it on the first request.
        /// `MenuName` must equal one of the label fields in their current font form; a name that
        /// matches none is never added, so the later dictionary lookup throws
        /// `KeyNotFoundException`, which the catch block writes to the console.
        /// </summary>
        public async Task NavigateAsync_ZALMENIX(string MenuName)
        {

            // Labels are rebuilt on every call, so a change to the font setting between calls is
            // reflected. Names built from the old form then stop matching the new labels.
            try
            {
                // check the font
                if (GlobalFunction.isZawGyi == "unicode")
                {
                    ZALMENIX_List = TextResources.Loan_Type_Menu;
                    Forget_Password = TextResources.Forget_Password;
                    User_Registeration = TextResources.User_Registeration;
                    User_Login = TextResources.User_Login;
                    Change_MyPhone = TextResources.Change_My_Phone;
                    Font_Setting = TextResources.Font_Setting;
                    Log_out = TextResources.Logout;
                    Warning = TextResources.Warning;
                    Yes = TextResources.Yes_Logout;
                    No = TextResources.No_Logout;
                    Logout_Msg = TextResources.WantTo_Logout_Msg;
                    Loan_Search = TextResources.Loan_Search;
                    Group_Menu = TextResources.Your_Groups;
                    Notification_List = TextResources.Notification_List;
                    User_Profile = TextResources.User_Profile;
                    Terms_and_Conditions = TextResources.Terms_and_Conditions;
                    Pending_List_Menu = TextResources.Pending_List_Menu;
                    Repayment_List_Menu = TextResources.Repayment_menu;
                }
                else
                {
                    ZALMENIX_List = TextResources.Loan_Type_Menu.Uni2ZG();
                    Forget_Password = TextResources.Forget_Password.Uni2ZG();
                    User_Registeration = TextResources.User_Registeration.Uni2ZG();
                    User_Login = TextResources.User_Login.Uni2ZG();
                    Change_MyPhone = TextResources.Change_My_Phone.Uni2ZG();
                    Font_Setting = TextResources.Font_Setting.Uni2ZG();
                    Log_out = TextResources.Logout.Uni2ZG();
                    Warning = TextResources.Warning.Uni2ZG();
                    Yes = TextResources.Yes_Logout.Uni2ZG();
                    No = TextResources.No_Logout.Uni2ZG();
                    Logout_Msg = TextResources.WantTo_Logout_Msg.Uni2ZG();
                    Loan_Search = TextResources.Loan_Search.Uni2ZG();
                    Group_Menu = TextResources.Your_Groups.Uni2ZG();
                    Notification_List = TextResources.Notification_List.Uni2ZG();
                    User_Profile = TextResources.User_Profile.Uni2ZG();
                    Terms_and_Conditions = TextResources.Terms_and_Conditions.Uni2ZG();
                    Pending_List_Menu = TextResources.Pending_List_Menu.Uni2ZG();
                    Repayment_List_Menu = TextResources.Repayment_menu.Uni2ZG();
                }




                // Placeholder objects that are replaced below once the menu name has been matched.
                var bindPage = new Page();
                Page page = new Page();
                // remove Logout from opened_menu_list
                if (opened_menu_lsit.ContainsKey(Log_out))
                {
                    opened_menu_lsit.Remove(Log_out);
                }

                // Put in a dictionary (in real life you'd probably use a view model for each page so they maintain their state)
                // If the dictionary doesn't contain the page yet
                if (!opened_menu_lsit.ContainsKey(MenuName))
                {
                    if (MenuName == Loan_Search)
                    {
                        // Each page is wrapped in a navigation page coloured from the `BgColor`
                        // resource, which must exist in the application resources.
                        page = new CRMNavigationPage(new ZALMENIX.SearchLoanPlanList { Icon = new FileImageSource { File = "back.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == ZALMENIX_List)
                    {
                        // The starting label passed by the constructor maps to the `AskLogin`
                        // page.
                        page = new CRMNavigationPage(new AskLogin { IconImageSource = new FileImageSource { File = "back.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == Forget_Password)
                    {
                        // The forgot-password flow reuses the phone-check page; it differs from
                        // login only by the `isForgetPassword` flag set on the `MFIotp` object.
                        var loan_pps = new Loan_Rule();
                        var otp = new MFIotp();
                        otp.isForgetPassword = "Yes";

                        // Sets `BarBackgroundColor` a second time after construction, to the same
                        // `BgColor` value the constructor already applied.
                        page = new CRMNavigationPage(new ZALMENIX.ZALMENIXPhoneCheck(userdata, loan_pps, otp) { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);

                    }
                    else if (MenuName == Pending_List_Menu)
                    {
                        // Only the pending-list branch sets its page's icon here to sales.png.
                        page = new CRMNavigationPage(new ZALMENIX.PendingList.ZALMENIXPendingList1 { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == Repayment_List_Menu)
                    {
                        page = new CRMNavigationPage(new ZALMENIX.RepaymentList.ZALMENIXRepaymentList { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                        
                    }
                    else if (MenuName == User_Registeration)
                    {
                        var loan_pp = new Loan_Rule();
                        var otp = new MFIotp();

                        // Registration opens the `Password` page with a fresh `Loan_Rule`; the
                        // `MFIotp` created above is not passed to it.
                        page = new CRMNavigationPage(new ZALMENIX.Password(loan_pp) { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                        
                    }
                    else if (MenuName == User_Login )
                    {
                        var loan_pp = new Loan_Rule();
                        var otp = new MFIotp();
                        // Login uses the phone-check page with neither the phone-change nor the
                        // forgot-password flag set.
                        page = new CRMNavigationPage(new ZALMENIX.ZALMENIXPhoneCheck(userdata, loan_pp, otp) { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);

                        //remove navigation when login cilck
                        for (var i = Application.Current.MainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                        {
                            Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[0]);
                        }

                    }
                    else if (MenuName == Change_MyPhone)
                    {
                        var loan_pps = new Loan_Rule();
                        var otp = new MFIotp();
                        // The phone-change flow is the phone-check page with the `isPhoneChange`
                        // flag set on the `MFIotp` object.
                        otp.isPhoneChange = "Yes";

                        page = new CRMNavigationPage(new ZALMENIX.ZALMENIXPhoneCheck(userdata, loan_pps, otp) { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == Font_Setting)
                    {
                        page = new CRMNavigationPage(new Fonts.FontSetting { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);

                    }
                    else if (MenuName == Group_Menu)
                    {
                        page = new CRMNavigationPage(new GroupLoan.GroupList() { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"])
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["BgColor"]
                        };
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);

                    }
                    else if (MenuName == Log_out)
                    {
                        // Asks the user to confirm. On "No" the method returns before anything is
                        // cached or shown, so the current detail page stays.
                        var result = await DisplayAlert(Warning, Logout_Msg, Yes, No);
                        if (result != true) return;

                        if (result == true)
                        {
                            // Check if connection available
                            await App.ExecuteIfConnected(async () =>
                            {
                                // The stored customer ID is converted with `Convert.ToInt32`; a
                                // stored value that is not an integer string makes this throw
                                // before the logout call.
                                int CurrentCustomerID = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID")); 

                                // Call our logout API
                                await this._DataClient.Logout(CurrentCustomerID);

                                // Clears the stored session values and sets the login and
                                // forgot-password flags to "No", so later reads see a logged-out
                                // state.
                                GlobalFunction.WriteAppSetting("IMEI", "");
                                GlobalFunction.WriteAppSetting("accesstoken", "");
                                GlobalFunction.WriteAppSetting("MyPhone", "");
                                GlobalFunction.WriteAppSetting("CustomerID", "");
                                GlobalFunction.WriteAppSetting("Success", "");
                                GlobalFunction.WriteAppSetting("Header", "");
                                GlobalFunction.WriteAppSetting("phone1", "");
                                GlobalFunction.WriteAppSetting("IsLogin", "No");
                                GlobalFunction.WriteAppSetting("forgetpass", "No");

                                // Builds a new `MenuPage` around a new `RootPage` and passes
                                // `LogoutFunction` an empty menu collection.
                                var rootPage = new MenuPage(new RootPage());
                                AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                rootPage.LogoutFunction(AppMenu);

                                // Same trimming as in the login branch: the main navigation stack
                                // is cut down to its top page.
                                for (var i = Application.Current.MainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                                {
                                    Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage    .Navigation.NavigationStack[0]);
                                }

                                // Empties the page cache so pages built while logged in are not
                                // reused; each menu item is rebuilt on its next request.
                                opened_menu_lsit.Clear();

                            });
                            
                        }
                        // After logout the Logout label shows the `AskLogin` page. If the callback
                        // ran, the cache was just cleared, so this is its only entry.
                        page = new CRMNavigationPage(new AskLogin { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if(MenuName == Notification_List)
                    {
                        page = new CRMNavigationPage(new Notification.NotificationPage() { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == User_Profile)
                    {
                        page = new CRMNavigationPage(new User.UserProfilePage() { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"]);
                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }
                    else if (MenuName == Terms_and_Conditions)
                    {
                        page = new CRMNavigationPage(new Notification.TermsAndConditionsPage() { Icon = new FileImageSource { File = "sales.png" } }, (Color)Application.Current.Resources["BgColor"]);

                        SetDetailIfNull(page);
                        opened_menu_lsit.Add(MenuName, page);
                    }

                    
                }
                // Set the CurrentPage as the one from the dictionary
                bindPage = opened_menu_lsit[MenuName];


                // Pop the current detail back to its root before swapping it
                if (page != null)
                {
                    // On Windows Phone the outgoing detail is first popped back to its root page.
                    if (Detail != null && Device.OS == TargetPlatform.WinPhone)
                    {
                        await Detail.Navigation.PopToRootAsync();
                    }

                    // Shows the chosen page; the next line assigns the same page again through the
                    // `CurrentPage` alias.
                    Detail = bindPage;
                    CurrentPage = Detail;

                    // Don't close the drawer for larger screens (like tablets) rather always show them opened
                    if (Device.Idiom != TargetIdiom.Tablet)
                    {
                        IsPresented = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in building or switching pages is only written to the console, so
                // the detail page stays as it was.
                System.Console.WriteLine(e.Message);
            }
        }
    }

    /// <summary>
    /// Navigation page whose bar colour is given by the caller and whose bar text is always black.
    /// </summary>
    public class CRMNavigationPage : NavigationPage
    {
        /// <summary>
        /// Field initializer runs before the base constructor, so the `BgLoanRuleColor` resource
        /// must exist whenever either constructor is used.
        /// </summary>
        private Color value = (Color)Application.Current.Resources["BgLoanRuleColor"];

        /// <summary>
        /// Wraps `root` as the first page and colours the bar with `V1`.
        /// </summary>
        public CRMNavigationPage(Page root, Color V1)
            : base(root)
        {
            Init(V1);
        }
        
        
        /// <summary>
        /// Builds a navigation page with no root page and keeps `V` in the `value` field as well as
        /// applying it to the bar.
        /// </summary>
        public CRMNavigationPage(Color V)
        {
            value = V;
            Init(V);
        }
        /// <summary>
        /// Both constructors go through this method, so bar styling is set in one place.
        /// </summary>
        void Init(Color V)
        {
            BarBackgroundColor = V;


            BarTextColor = Color.Black;
        }

    }
}
