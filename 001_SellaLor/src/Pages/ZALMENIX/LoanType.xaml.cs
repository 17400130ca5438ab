/*
 * Shows the loan-type chooser page. When ContentPage_Appearing runs, it loads the loan plan list
 * through the shared view model, then checks the installed app version twice: first against the
 * store, then against a version the view model loads from the server. Each loan-type tap clears
 * three GlobalFunction flags, picks the first plan whose loan_type matches a LoanPlan value,
 * fetches that plan's rule from the loan-rule service and pushes ZALMENIXLoanRule. The Loading
 * overlay is shown while async work runs, and Count makes a root-page exit take two back presses.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.LatestVersion;
using SellaLor.Services;
using SellaLor.ViewModels.Pages;
using SellaLor.Models;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Util;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanType : ContentPage
    {
        #region Variables
        /// <summary>
        /// The same instance is the BindingContext and the source of LoanPlanList, ZALMENIXDetail
        /// and Version for the handlers below.
        /// </summary>
        MFICViewListViewModel MFICViewListViewModel;
        /// <summary>
        /// Read once when the page is constructed; only the exact value "unicode" uses the resource
        /// strings as they are.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Filled by the constructor and used as titles and button labels in the version alerts.
        /// </summary>
        string Waloan, OK, Yes, No;
        string NewVersionAvaliable;
        string VersionOutOfDate;
        #endregion

        #region Services
        IMFIDetail_LoanRuleService IMFIDetailLoanRuleService;
        #endregion
        /// <summary>
        /// Back-press counter for the exit gesture; it is reset on appearing and after the second
        /// press.
        /// </summary>
        int Count = 0;
        public LoanType()
        {
            InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

            #region Translation

            // Any value other than "unicode" routes every string, including the loading label,
            // through Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                Title = Localization.TextResources.Choose_Loan_Type;
                Waloan = Localization.TextResources.WaLoan;
                Yes = Localization.TextResources.Yes;
                No = Localization.TextResources.No;
                OK = Localization.TextResources.OK;
                NewVersionAvaliable = Localization.TextResources.NewVersionAvaliable_Msg;
                VersionOutOfDate = Localization.TextResources.Version_OutOfDate_Msg;
                lblLoading.Text = Localization.TextResources.Loading;
            }
            else
            {
                Title = Converter.Uni2ZG(Localization.TextResources.Choose_Loan_Type);
                Waloan = Converter.Uni2ZG(Localization.TextResources.WaLoan);
                Yes = Converter.Uni2ZG(Localization.TextResources.Yes);
                No = Converter.Uni2ZG(Localization.TextResources.No);
                OK = Converter.Uni2ZG(Localization.TextResources.OK);
                NewVersionAvaliable = Converter.Uni2ZG(Localization.TextResources.NewVersionAvaliable_Msg);
                VersionOutOfDate = Converter.Uni2ZG(Localization.TextResources.Version_OutOfDate_Msg);
                lblLoading.Text = Converter.Uni2ZG(Localization.TextResources.Loading);
            }
            #endregion

            // A single assignment gives XAML bindings and the tap handlers the same loaded data.
            BindingContext = MFICViewListViewModel = new MFICViewListViewModel();
            IMFIDetailLoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();
        }

        async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            Loading.IsVisible = true;
            Count = 0;
            // The plan list must be loaded before any tap handler reads LoanPlanList; the overlay
            // stays up until this finishes.
            await MFICViewListViewModel.ExecuteLoadPristineListItemsCommand();

            #region - AppVersion Checking -
            Loading.IsVisible = false;
            var isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
            
            //  Get Current App Version
            var _currentVersionNumber = CrossLatestVersion.Current.InstalledVersionNumber;
            var installedVersion = new Version(_currentVersionNumber);

            // Declining this prompt does not stop the flow; the server check below still runs.
            if (!isLatest)
            {
                var answer = await DisplayAlert(Waloan,NewVersionAvaliable, Yes, No);
                if (answer == true)
                {
                    await CrossLatestVersion.Current.OpenAppInStore();
                }
            }
            //  Get the Version from Server
            await MFICViewListViewModel.ExecuteLoadVersion().ConfigureAwait(false);
            // Trimming removes surrounding whitespace so the server value parses as a Version.
            var storeV = MFICViewListViewModel.Version.ToString().Trim();

            var storeVersion = new Version(storeV);

            // Version compares numerically, component by component. For example, with installed
            // 1.2.9 and server 1.10.0, the minor parts give 2 < 10, so the forced update runs,
            // although a plain string comparison would rank "1.2.9" higher.
            if (installedVersion < storeVersion)
            {
                // The preceding await uses ConfigureAwait(false), so this code may be running off
                // the UI thread; the alert is therefore marshalled back to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(Waloan, VersionOutOfDate, OK);
                    await CrossLatestVersion.Current.OpenAppInStore();
                    // There is no way to continue: after the alert and the store link, the app
                    // process ends.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                });
            }
            #endregion
		}

        async void ZALMENIXDetail_Tapped(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            // The detail data is loaded before the page is built from it, and the overlay is
            // hidden only after the push completes.
            await MFICViewListViewModel.ExecuteLoadZALMENIXDetailItemsCommand();
            await Navigation.PushAsync(new ZALMENIXDetail(MFICViewListViewModel.ZALMENIXDetail));
            Loading.IsVisible = false;
        }
        
        async void GoodCitizen_Tapped(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            // All three flags are cleared before navigating into the rule page.
            GlobalFunction.loan_type_flag = false;
            GlobalFunction.select_loan_plan_flag = false;
            GlobalFunction.loanapply_grouplist_flag = false;
            // FirstOrDefault yields null when no plan has this type. The rule is still requested
            // with that value, but the push only happens for a non-null plan, so the tap then just
            // hides the overlay.
            var LoanOption = MFICViewListViewModel.LoanPlanList.Where(x => x.loan_type == (long)LoanPlan.GoodCitizen).FirstOrDefault();
            var LoanRule = await IMFIDetailLoanRuleService.GetLoanRule(LoanOption);
            if (LoanOption != null)
                await Navigation.PushAsync(new ZALMENIXLoanRule(LoanRule,LoanOption, null));
            Loading.IsVisible = false;
        }
        async void LoanAdvance_Tapped(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            GlobalFunction.loan_type_flag = false;
            GlobalFunction.select_loan_plan_flag = false;
            GlobalFunction.loanapply_grouplist_flag = false;
            // Same flow as GoodCitizen_Tapped, matching LoanPlan.LoanAdvance.
            var LoanOption = MFICViewListViewModel.LoanPlanList.Where(x => x.loan_type == (long)LoanPlan.LoanAdvance).FirstOrDefault();
            var LoanRule = await IMFIDetailLoanRuleService.GetLoanRule(LoanOption);
            if (LoanOption != null)
                await Navigation.PushAsync(new ZALMENIXLoanRule(LoanRule, LoanOption, null));
            Loading.IsVisible = false;
        }
        async void Staff_Tapped(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            GlobalFunction.loan_type_flag = false;
            GlobalFunction.select_loan_plan_flag = false;
            GlobalFunction.loanapply_grouplist_flag = false;
            // Same flow as GoodCitizen_Tapped, matching LoanPlan.Staff.
            var LoanOption = MFICViewListViewModel.LoanPlanList.Where(x => x.loan_type == (long)LoanPlan.Staff).FirstOrDefault();
            var LoanRule = await IMFIDetailLoanRuleService.GetLoanRule(LoanOption);
            if (LoanOption != null)
                await Navigation.PushAsync(new ZALMENIXLoanRule(LoanRule,LoanOption, null));
            Loading.IsVisible = false;
        }
        async void StaffGroup_Tapped(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            GlobalFunction.loan_type_flag = false;
            GlobalFunction.select_loan_plan_flag = false;
            GlobalFunction.loanapply_grouplist_flag = false;
            // Same flow as GoodCitizen_Tapped, matching LoanPlan.StaffGroup.
            var LoanOption = MFICViewListViewModel.LoanPlanList.Where(x => x.loan_type == (long)LoanPlan.StaffGroup).FirstOrDefault();
            var LoanRule = await IMFIDetailLoanRuleService.GetLoanRule(LoanOption);
            if (LoanOption != null)
                await Navigation.PushAsync(new ZALMENIXLoanRule(LoanRule,LoanOption, null));
            Loading.IsVisible = false;
        }
        protected override bool OnBackButtonPressed()
        {
            // The double-press rule applies only when this page is at the bottom of the navigation
            // stack.
            if (Navigation.NavigationStack.ToList()[0] == this)
            {
                Count++;
                // On the first press Count becomes 1, so a toast shows and true consumes the
                // press. On the second press Count becomes 2, it is reset, and false lets the
                // platform handle back normally.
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
            else
            {
                // On a non-root page the pop is started here without awaiting, and true stops the
                // platform from also handling the press.
                Navigation.PopAsync();
                return true;
            }
        }
    }
}
