/*
 * Shows the ZALMENIXModel items for one chosen loan plan and opens a detail page for the item the
 * user picks. The constructor keeps the plan and the list, picks the page strings, fills the plan
 * labels and sets each item's plan count and its " Loan Plan"/" Loan Plans" suffix from the count
 * field matching the plan's loan_type. Each time the page appears, it shows the network status and
 * binds the list to MFICV. Picking an item pushes ZALMENIXDetail through App.ExecuteIfConnected,
 * then clears the selection so the same item can be picked again.
 */
using System;
using System.Linq;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.ViewModels.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MFICViewVerticalList : ContentPage
    {
        MFICViewListViewModel MFICViewListViewModel = null;
        ZALMENIXModel ZALMENIXModel = null;
        ZALMENIXLoanPlanModel LoanPlanitem = null;
        IOrderedEnumerable<ZALMENIXModel> ZALMENIXList = null;
        CollectionView cv;
        string Waloan, OK, Yes, No;
        string NewVersionAvaliable, VersionOutOfDate, EmptyLabel;
        /// <summary>
        /// Read once, when the field is set. The value "unicode" uses the resources as they are;
        /// any other value passes each string through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = Util.GlobalFunction.isZawGyi;
        public MFICViewVerticalList(ZALMENIXLoanPlanModel item, IOrderedEnumerable<ZALMENIXModel> list)
        {
            InitializeComponent();

            LoanPlanitem = item;
            ZALMENIXList = list;

            if (isZawGyi == "unicode")
            {
                this.Title = Localization.TextResources.ChooseZALMENIX;
                Waloan = Localization.TextResources.WaLoan;
                Yes = Localization.TextResources.Yes;
                No = Localization.TextResources.No;
                OK = Localization.TextResources.OK;
                EmptyLabel = Localization.TextResources.NoZALMENIX;
            }
            else
            {
                this.Title = Converter.Uni2ZG(Localization.TextResources.ChooseZALMENIX);
                Waloan = Converter.Uni2ZG(Localization.TextResources.WaLoan);
                Yes = Converter.Uni2ZG(Localization.TextResources.Yes);
                No = Converter.Uni2ZG(Localization.TextResources.No);
                OK = Converter.Uni2ZG(Localization.TextResources.OK);
                EmptyLabel = Converter.Uni2ZG(Localization.TextResources.NoZALMENIX);
            }
            try
            {
                // If either argument is null, the labels stay blank and no item is changed, but
                // the page still gets its view model below.
                if ((LoanPlanitem != null) && (ZALMENIXList != null))
                {
                    this.lblLoanName.Text = LoanPlanitem.name;

                    this.lblLoanDescription.Text = LoanPlanitem.description;
                    lblNoZALMENIX.Text = EmptyLabel;
                    // Items are changed in place, so ContentPage_Appearing later binds the same
                    // list with these values already set.
                    foreach (var i in ZALMENIXList)
                    {
                        // loan_type chooses which count field is copied. For example, loan_type 2
                        // with no_of_loan_plan_2 = 3 gives no_of_loan_plan 3 and the suffix " Loan
                        // Plans", while a count of 0 or 1 gives " Loan Plan". A loan_type outside
                        // 0–3 leaves both fields unchanged.
                        if (LoanPlanitem.loan_type == 0)
                        {
                            i.no_of_loan_plan = i.no_of_loan_plan_0;
                            if (i.no_of_loan_plan_0 <= 1)
                            {
                                i.str_no_of_loan_plan = " Loan Plan";
                            }
                            else
                            {
                                i.str_no_of_loan_plan = " Loan Plans";
                            }
                        }
                        else if (LoanPlanitem.loan_type == 1)
                        {
                            i.no_of_loan_plan = i.no_of_loan_plan_1;
                            if (i.no_of_loan_plan_1 <= 1)
                            {
                                i.str_no_of_loan_plan = " Loan Plan";
                            }
                            else
                            {
                                i.str_no_of_loan_plan = " Loan Plans";
                            }
                        }
                        else if (LoanPlanitem.loan_type == 2)
                        {
                            i.no_of_loan_plan = i.no_of_loan_plan_2;
                            if (i.no_of_loan_plan_2 <= 1)
                            {
                                i.str_no_of_loan_plan = " Loan Plan";
                            }
                            else
                            {
                                i.str_no_of_loan_plan = " Loan Plans";
                            }
                        }
                        else if (LoanPlanitem.loan_type == 3)
                        {
                            i.no_of_loan_plan = i.no_of_loan_plan_3;
                            if (i.no_of_loan_plan_3 <= 1)
                            {
                                i.str_no_of_loan_plan = " Loan Plan";
                            }
                            else
                            {
                                i.str_no_of_loan_plan = " Loan Plans";
                            }
                        }
                    }
                }

            }
            catch (Exception x)
            {
                // A failure while filling labels or items is only logged, and construction goes
                // on.
                Console.WriteLine(x.Message);
            }
            // This sits after the try block, so the page always gets a binding context, even when
            // the loop throws.
            BindingContext = MFICViewListViewModel = new MFICViewListViewModel();
        }

        /// <summary>
        /// Handles the page's Appearing event. Network access is checked only here, so the banner
        /// shows the state at the time the page appeared.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            try
            {
                Loading.IsVisible = true;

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
                // Set again on every appearance, so the list returns after coming back from the
                // detail page.
                MFICV.ItemsSource = ZALMENIXList;
                Loading.IsVisible = false;
            }
            catch (Exception)
            {

            }
        }

        async void CVSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                cv = sender as CollectionView;
                // Turned off so further taps cannot start a second navigation while this one is
                // pending.
                cv.IsEnabled = false;
                // Clearing SelectedItem below raises SelectionChanged again, and that second call
                // skips this block because nothing is selected.
                if (cv.SelectedItem != null)
                {
                    await App.ExecuteIfConnected(async () =>
                    {
                        // Reads the item from the event's CurrentSelection. A selection that is
                        // not a ZALMENIXModel navigates nowhere.
                        ZALMENIXModel = e.CurrentSelection.FirstOrDefault() as ZALMENIXModel;
                        if (ZALMENIXModel != null)
                        {
                            await this.Navigation.PushAsync(new ZALMENIXDetail(ZALMENIXModel));
                        }
                        return;
                    });

                    cv.IsEnabled = true;
                    cv.SelectedItem = null;
                }
                // Runs on both paths, so the view is usable again and the selection is cleared
                // even when nothing was selected.
                cv.IsEnabled = true;
                cv.SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Restores the same state after a failure, so the list is not left disabled.
                cv.IsEnabled = true;
                cv.SelectedItem = null;
                Console.WriteLine(ex.Message);
            }
        }
    }
}
