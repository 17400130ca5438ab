/*
 * Shows the signed-in customer's loan groups and sends each row button to the page for that
 * group's photo, members, loan plans or loan rule. The constructor picks every visible string
 * once, either as is or passed through Converter.Uni2ZG, based on the isZawGyi setting. Each time
 * the page appears, the group list is loaded through the view model inside App.ExecuteIfConnected,
 * and GroupLst is set to the view model's collection. The member, choose-loan and loan-apply
 * handlers look up the tapped row in GroupLst by the group_memberid in the button's
 * CommandParameter. The last two write groupid and global flow flags and save properties.
 */
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Services;
using SellaLor.Services.GroupLoan;
using SellaLor.ViewModels.Pages;
using Plugin.LatestVersion;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SellaLor.Util;
using SellaLor.Localization;
using SellaLor.Converters;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupList : ContentPage
    {
        public IGroupLoanService _DataClient;       
        GroupLoanViewModel GroupLoanView;        
        /// <summary>
        /// Built directly instead of resolved; only the loan-apply handler uses it, to get the
        /// status code of the member's chosen loan.
        /// </summary>
        GroupLoanService GroupService;
        IMFIDetail_LoanRuleService IMFIDetail_LoanRuleService;
        /// <summary>
        /// int.Parse throws if the CustomerID setting is missing or not numeric, so the page cannot
        /// be built without it; it is read again on every appearance.
        /// </summary>
        int customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
        /// <summary>
        /// Counts back presses; reset on each appearance and after the second press.
        /// </summary>
        int Count = 0;

        /// <summary>
        /// Filled by the constructor in the chosen encoding and used only for the alert dialogs in
        /// the loan-apply handler.
        /// </summary>
        string AlreadyApplied, Waloan, OK, You, WaitLoanPlanMsg, PleaseTryAgain;

        /// <summary>
        /// Set to the view model's CustGroupMemberModel after each load. Until a load finishes it
        /// is empty, so button lookups get null from FirstOrDefault and the handler's catch logs
        /// the error.
        /// </summary>
        public ObservableCollection<CustomerGroupMemberModel> GroupLst = new ObservableCollection<CustomerGroupMemberModel>();
        public ObservableCollection<CustomerGroupModel> GroupC = new ObservableCollection<CustomerGroupModel>();
        /// <summary>
        /// Set to the view model's LoanOptionList after each plan load in the choose-loan and
        /// loan-apply handlers.
        /// </summary>
        public ObservableCollection<Loan_Option> _LoanPlan = new ObservableCollection<Loan_Option>();

        /// <summary>
        /// Compared to "unicode"; any other value sends all page text through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// Passed with customerid to the group list load; the constructor sets it again to the same
        /// value.
        /// </summary>
        long zalmenixID = 10;
        public GroupList()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            zalmenixID = 10;
            _DataClient = DependencyService.Get<IGroupLoanService>();
            // The view model gets this page and becomes the binding context before its label
            // properties are set below, so the bound labels pick those values up.
            BindingContext = GroupLoanView = new GroupLoanViewModel(this);
            GroupService = new GroupLoanService();
            IMFIDetail_LoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();

            // Both branches set the same fields; only the encoding of the text differs.
            if (isZawGyi == "unicode")
            {
                this.Title = TextResources.Your_Groups;
                lblLoading.Text = TextResources.Loading;
                btnCreateGroup.Text = TextResources.Group_Create_btn;
                btnJoinGroup.Text = TextResources.Join_Group_btn;

                GroupLoanView.Group_Photo = TextResources.Group_Photo;
                GroupLoanView.members = TextResources.Members;
                GroupLoanView.Loan_Apply = TextResources.Loan_Apply;
                GroupLoanView.Choose_Loan = TextResources.Choose_Loan;

                AlreadyApplied = TextResources.Already_LoanApplied;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                You = TextResources.You; ;

                WaitLoanPlanMsg = TextResources.Wait_LoanPlan_Msg;
                PleaseTryAgain = TextResources.Please_Try_Again;
            }
            else
            {
                this.Title = Converter.Uni2ZG(TextResources.Your_Groups);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                btnCreateGroup.Text = Converter.Uni2ZG(TextResources.Group_Create_btn);
                btnJoinGroup.Text = Converter.Uni2ZG(TextResources.Join_Group_btn);

                GroupLoanView.Group_Photo = Converter.Uni2ZG(TextResources.Group_Photo);
                GroupLoanView.members = Converter.Uni2ZG(TextResources.Members);
                GroupLoanView.Loan_Apply = Converter.Uni2ZG(TextResources.Loan_Apply);
                GroupLoanView.Choose_Loan = Converter.Uni2ZG(TextResources.Choose_Loan);

                AlreadyApplied = Converter.Uni2ZG(TextResources.Already_LoanApplied);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                You = Converter.Uni2ZG(TextResources.You); ;

                WaitLoanPlanMsg = Converter.Uni2ZG(TextResources.Wait_LoanPlan_Msg);
                PleaseTryAgain = Converter.Uni2ZG(TextResources.Please_Try_Again);
            }

            // Copied after the branch so the custom title label shows the same text, already
            // converted, since the navigation bar is hidden.
            lblTitle.Text = this.Title;

        }

        // Refresh

        public async void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Called by hand because this is an event handler, not an override of OnAppearing.
            base.OnAppearing();
            try
            {
                // The banner is updated before the connected-only work, so an offline user sees
                // the notice even though the list is not reloaded.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    lblNetwork.Text = "";
                    stkNetworkStatus.IsVisible = false;
                }
                else
                {
                    lblNetwork.Text = "No Internet Connection...";
                    stkNetworkStatus.IsVisible = true;
                }

                await App.ExecuteIfConnected(async () =>
                {

                    Count = 0;

                    customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));

                    await GroupLoanView.ExecuteLoadGroupListItemsCommand(customerid, zalmenixID);

                    // Handlers that run after this search the newly loaded collection.
                    GroupLst = GroupLoanView.CustGroupMemberModel;
                });

               
            }
            catch (Exception error)
            {
                // Errors are only logged; the list keeps whatever it showed before.
                Console.WriteLine(error.Message);
            }
        }

        public async void OnItemSelected(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            try
            {
                var item = e.Item as CustomerGroupMemberModel;

                if (item != null)
                {
                    await Navigation.PushAsync(new GroupDetail(item));
                    // Cleared after the push so no row stays highlighted when the user comes back.
                    ItemsListView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        public void RefreshAsync(object sender, Telerik.XamarinForms.DataControls.ListView.PullToRefreshRequestedEventArgs e)
        {
            // Pull-to-refresh loads nothing itself and only ends the indicator; the list reloads
            // when the page appears again.
            ItemsListView.EndRefresh(false);
        }

        // Create New Group
        private async void CreateGroup_Clicked(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {

                // The overlay stays up until the push returns or fails, then is hidden after the
                // try block in either case.
                loading.IsVisible = true;
                try
                {
                    await Navigation.PushAsync(new CreateNewGroup());
                   
                }
                catch (Exception objEx)
                {
                    var objErr = objEx.Message;
                }
                loading.IsVisible = false;
            });
            
        }

        // Join Group
        private async void JoinGroup_Clicked(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {

                loading.IsVisible = true;

                // JoinGroup is always opened with an empty string here.
                string data = string.Empty;
                try
                {
                    await Navigation.PushAsync(new JoinGroup(data));
                }
                catch (Exception objEx)
                {
                    var objErr = objEx.Message;
                }

                loading.IsVisible = false;
            });

            
        }

        // Group Photo
        private async void btnDetailClick(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                loading.IsVisible = true;

                try
                {
                    var button = (Button)sender;
                    CustomerGroupMemberModel objGP = new CustomerGroupMemberModel();

                    // Unlike the other row buttons, this CommandParameter is the bound model
                    // itself. If it is some other type, the as cast gives null and GroupPhoto gets
                    // null.
                    objGP = button.CommandParameter as CustomerGroupMemberModel;

                    await Navigation.PushAsync(new GroupPhoto(objGP));
                }
                catch (Exception objEx)
                {
                    Console.WriteLine(objEx.Message);
                }
                loading.IsVisible = false;
            });
            
        }

        // Group Member
        private async void btnMemberClick(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                loading.IsVisible = true;

                try
                {
                    var button = (Button)sender;
                    // The parameter is turned into text and then into a long, e.g. "15" becomes
                    // 15. A null parameter throws, and the catch below logs it.
                    long gpmemberid = Convert.ToInt64(button.CommandParameter.ToString());
                    var objGP = GroupLst.Where(x => x.group_memberid == gpmemberid).FirstOrDefault();
                    await Navigation.PushAsync(new GroupMember(objGP));
                }
                catch (Exception objEx)
                {
                    Console.WriteLine(objEx.Message);
                }
                loading.IsVisible = false;
            });
            
        }

        // Choose Loan Now
        private async void btnChooseLoanClick(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                loading.IsVisible = true;

                try
                {
                    var button = (Button)sender;
                    long gpmemberid = Convert.ToInt64(button.CommandParameter.ToString());
                    var objGP = GroupLst.Where(x => x.group_memberid == gpmemberid).FirstOrDefault();

                    // Loads the plans that match the group's MFI and group loan type.
                    await GroupLoanView.ExecuteLoadLoanPlanFromGroupItemsCommand(objGP.mfiid, objGP.group_loan_type);
                    _LoanPlan = GroupLoanView.LoanOptionList;

                    // With no plans the handler does nothing more than hide the overlay. Otherwise
                    // the flags are written after the push to SearchLoanPlanResult has returned.
                    if (_LoanPlan.Count != 0)
                    {
                        await Navigation.PushAsync(new SearchLoanPlanResult(_LoanPlan));

                        // This flow sets select_loan_plan_flag true and loanapply_grouplist_flag
                        // false. The loan-apply handler sets the opposite pair.
                        GlobalFunction.WriteAppSetting("groupid", objGP.groupid);
                        GlobalFunction.loan_type_flag = true;
                        GlobalFunction.select_loan_plan_flag = true;
                        GlobalFunction.loanapply_grouplist_flag = false;
                        GlobalFunction.groupmembercount = objGP.no_of_member;
                        await Application.Current.SavePropertiesAsync();
                    }

                }
                catch (Exception objEx)
                {
                    Console.WriteLine(objEx.Message);
                }
                loading.IsVisible = false;
            });
            
        }

        // Loan Rule Apply
        private async void btnLoanApplyClick(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                loading.IsVisible = true;

                try
                {
                    var button = (Button)sender;
                    long gpmemberid = Convert.ToInt64(button.CommandParameter.ToString());
                    var objGP = GroupLst.Where(x => x.group_memberid == gpmemberid).FirstOrDefault();
                    string res = "";

                    // The returned code picks the branch: "1" goes on to the loan rule, "3"
                    // reports an already applied plan, "4" shows the wait message, and any other
                    // value asks the user to try again.
                    res = (string)await GroupService.GetGroupMemberChosenLoan(objGP.loanplanid, objGP.customerid, objGP.customer_groupid);

                    if (res == "1")
                    {
                        // Loads only the member's chosen plan, and only its first option is used.
                        await GroupLoanView.ExecuteLoadSelectedLoanPlanItemsCommand(objGP.mfiid, objGP.loanplanid);
                        _LoanPlan = GroupLoanView.LoanOptionList;

                        if (_LoanPlan.Count > 0)
                        {
                            Loan_Option loanOptionItem = new Loan_Option();
                            // The new Loan_Option made on the line above is replaced at once by
                            // the first loaded option.
                            loanOptionItem = _LoanPlan[0];

                            Loan_Rule objLoanRule = await IMFIDetail_LoanRuleService.GetLoanRule(loanOptionItem);
                            // Unlike the choose-loan handler, the flags are written and saved
                            // before navigating, so ZALMENIXLoanRule starts with them already set.
                            GlobalFunction.WriteAppSetting("groupid", objGP.groupid);
                            GlobalFunction.loan_type_flag = true;
                            GlobalFunction.select_loan_plan_flag = false;
                            GlobalFunction.loanapply_grouplist_flag = true;

                            await Application.Current.SavePropertiesAsync();
                            await Navigation.PushAsync(new ZALMENIXLoanRule(objLoanRule, loanOptionItem, objGP));
                        }
                    }
                    else if (res == "3")
                    {
                        // Only the plan name is converted here, because the surrounding strings
                        // were already converted in the constructor.
                        if (isZawGyi == "unicode")
                        await DisplayAlert(Waloan, You + objGP.selected_loan_plan + AlreadyApplied, OK);
                        else
                            await DisplayAlert(Waloan, You + Converter.Uni2ZG(objGP.selected_loan_plan) + AlreadyApplied, OK);
                    }
                    else if (res == "4")
                    {
                        await DisplayAlert(Waloan, WaitLoanPlanMsg, OK);
                    }
                    else
                    {
                        await DisplayAlert(Waloan, PleaseTryAgain, OK);
                    }

                }
                catch (Exception objEx)
                {
                    Console.WriteLine(objEx.Message);
                }
                loading.IsVisible = false;
            });
            
        }

        // back button
        protected override bool OnBackButtonPressed()
        {
            // The first press shows a toast and returns true, which consumes the event. The second
            // returns false so the platform handles back as usual, and resets the count.
            Count += 1;
            if (Count == 2)
            {
                Count = 0;
                return false;
            }
            else
            {
                DependencyService.Get<Toast>().Show("Press again to exit");
                return true;
            }

        }
    }
}
