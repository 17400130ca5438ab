/*
 * Shows the repayment schedule of one pending loan item and lets the user start paying its next
 * open installment. The constructor sets the label texts, as Unicode or converted with Uni2ZG, and
 * builds the view model from the item. Each time the page appears, it checks the network and runs
 * the load command. It then fills the totals and picks the first installment with RepaymentStatus
 * 0 or 3 as the target of the repayment button. Tapping a row opens a detail popup, and the button
 * pushes PaidChannelsPage for that chosen installment.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX.RepaymentList;
using SellaLor.Pages.User;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashRepaymentList : ContentPage
    {
        CashRepaymentListViewModel CashRepaymentListViewModel;
        ZALMENIXPending ZALMENIXPendingModel = new ZALMENIXPending();
        LoanRepaymentModel LoanRepaymentModel;
        /// <summary>
        /// Copied when the page is created, so a later change to GlobalFunction.isZawGyi only
        /// affects pages built after it.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        String installmentNo;
        /// <summary>
        /// Localized button caption, set in the constructor and put after the installment number in
        /// ContentPage_Appearing.
        /// </summary>
        String BtnRepayment;
        /// <summary>
        /// Compared with ZALMENIXPendingModel.status: a match hides the repayment button and shows
        /// the completion popup.
        /// </summary>
        int defaultStatus = 9;
        /// <summary>
        /// Set while a detail popup is being pushed, so taps that arrive meanwhile are ignored.
        /// </summary>
        bool disableMultiClick;

        public CashRepaymentList(ZALMENIXPending item)
        {
            InitializeComponent();

            this.ZALMENIXPendingModel = item;
            // Any value other than "unicode" sends every text through Uni2ZG.
            if (isZawGyi == "unicode")
            {
                this.Title = TextResources.Loan_Repayment;
                labelPaidAmount.Text = TextResources.Your_Paid_Amount;
                labelOweAmount.Text = TextResources.Total_Owe_Amount;
                labelTotalAmount.Text = TextResources.Total;
                labelRepayStatusPending.Text = TextResources.Pending;
                labelRepayStatusPaid.Text = TextResources.Paid;
                labelRepayStatusReceive.Text = TextResources.Received;
                labelRepayStatusDue.Text = TextResources.Overdue;
                labelRepayStatusDefault.Text = TextResources.Default;
                labelNo.Text = TextResources.Number;
                labelDueDate.Text = TextResources.DueDate;
                labelRepaymentAmount.Text = TextResources.Repayment_Amount;
                BtnRepayment = TextResources.Repayment_btn;
                txtSeeDetailInfo.Text = TextResources.SeeDetailInfo;
            }
            else
            {
                this.Title = Converter.Uni2ZG(TextResources.Loan_Repayment);
                labelPaidAmount.Text = Converter.Uni2ZG(TextResources.Your_Paid_Amount);
                labelOweAmount.Text = Converter.Uni2ZG(TextResources.Total_Owe_Amount);
                labelTotalAmount.Text = Converter.Uni2ZG(TextResources.Total);
                labelRepayStatusPending.Text = Converter.Uni2ZG(TextResources.Pending);
                labelRepayStatusPaid.Text = Converter.Uni2ZG(TextResources.Paid);
                labelRepayStatusReceive.Text = Converter.Uni2ZG(TextResources.Received);
                labelRepayStatusDue.Text = Converter.Uni2ZG(TextResources.Overdue);
                labelRepayStatusDefault.Text = Converter.Uni2ZG(TextResources.Default);
                labelNo.Text = Converter.Uni2ZG(TextResources.Number);
                labelDueDate.Text = Converter.Uni2ZG(TextResources.DueDate);
                labelRepaymentAmount.Text = Converter.Uni2ZG(TextResources.Repayment_Amount);
                BtnRepayment = Converter.Uni2ZG(TextResources.Repayment_btn);
                txtSeeDetailInfo.Text = Converter.Uni2ZG(TextResources.SeeDetailInfo);
            }
           
            LoanRepaymentModel = new LoanRepaymentModel();
            // The view model gets the same pending item that the page keeps for navigation and for
            // the status checks.
            BindingContext = CashRepaymentListViewModel = new CashRepaymentListViewModel(ZALMENIXPendingModel);
        }
      
        /// <summary>
        /// Runs on every appearance, so returning from PaidChannelsPage reloads the list and
        /// chooses the target installment again.
        /// </summary>
        public void ContentPage_Appearing(Object sender, EventArgs e)
        {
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

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {

                    CashRepaymentListViewModel.LoadCashRepaymentCommand.Execute(null);

                    // A total of exactly "0" is shown as "-". For example, "0" becomes "-", while
                    // "15000" is shown as it is.
                    txtPaidAmount.Text = CashRepaymentListViewModel.totalPaidAmount != "0" ? CashRepaymentListViewModel.totalPaidAmount : "-";
                    txtOweAmount.Text = CashRepaymentListViewModel.totalOweAmount != "0" ? CashRepaymentListViewModel.totalOweAmount : "-";
                    txtTotalAmount.Text = CashRepaymentListViewModel.totalAmount != "0" ? CashRepaymentListViewModel.totalAmount : "-";

                    // Takes the installment month of the first row with status 0 or 3, or null
                    // when no row matches, which hides the button.
                    var installmentMonthClick = CashRepaymentListViewModel.LoanRepaymentModelList
                                       .Where(x => x.RepaymentStatus == 0 || x.RepaymentStatus == 3).Select(x => x.InstallmentMonth).FirstOrDefault();

                    if (installmentMonthClick != null)
                    {
                        // For example, month 3 gives the button text "( 3 ) " followed by the
                        // localized caption.
                        installmentNo = Convert.ToString(installmentMonthClick);
                        if (installmentNo == "" || installmentNo.Trim() == "" || installmentNo == null)
                        {
                            btnDoRepayment.IsVisible = false;
                            btnDoRepayment.IsEnabled = false;
                        }
                        else
                        {
                            btnDoRepayment.IsEnabled = true;
                            btnDoRepayment.IsVisible = true;
                            btnDoRepayment.Text = "( " + installmentNo + " ) " + BtnRepayment;
                        }
                    }
                    else
                    {
                        btnDoRepayment.IsVisible = false;
                        btnDoRepayment.IsEnabled = false;
                    }



                    // Uses the same filter as above, so the button number and the model sent to
                    // PaidChannelsPage refer to the same row.
                    LoanRepaymentModel = CashRepaymentListViewModel.LoanRepaymentModelList
                                       .Where(x => x.RepaymentStatus == 0 || x.RepaymentStatus == 3).FirstOrDefault();

                    // The finish flag is checked first. Only the default-status branch hides the
                    // button itself.
                    if (CashRepaymentListViewModel.repaymentFinishFlag)
                    {

                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new RepaymentCompletePopupPage(ZALMENIXPendingModel.status));
                    }else if (ZALMENIXPendingModel.status == defaultStatus)
                    {
                        btnDoRepayment.IsVisible = false;
                        btnDoRepayment.IsEnabled = false;
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new RepaymentCompletePopupPage(ZALMENIXPendingModel.status));
                    }

                }
                catch (Exception ex)
                {
                    // Load or popup errors are only written to the console, and the page keeps
                    // whatever it already shows.
                    Console.WriteLine(ex.Message);
                }
            });


        }

        public async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            try
            {


                if (disableMultiClick)
                {
                    return;
                }
                disableMultiClick = true;
                // Items that are not LoanRepaymentModel are skipped, but the guard is still reset
                // below.
                LoanRepaymentModel item = e.Item as LoanRepaymentModel;
                if (item != null)
                {
                    // The loan type from the view model goes along so the popup can show details
                    // for this kind of loan.
                    await PopupNavigation.Instance.PushAsync(new RepaymentDetailPopupPage(item, CashRepaymentListViewModel.loanType));
                    // Clearing the selection lets the same row be tapped again.
                    ItemsListView.SelectedItem = null;
                }
                disableMultiClick = false;
            }
            catch (Exception)
            {

            }

        }

        private async void DoRepaymentClicked(object sender, EventArgs e)
        {
            // The body runs inside App.ExecuteIfConnected.
            await App.ExecuteIfConnected(async () => {

                try
                {
                    // Disabled during navigation to block repeated presses. It is enabled again
                    // both after the push and in the catch.
                    btnDoRepayment.IsEnabled = false;
                    if (LoanRepaymentModel != null)
                    {
                        // Pushes nothing when no open installment was found on the last
                        // appearance.
                        await Navigation.PushAsync(new PaidChannelsPage(ZALMENIXPendingModel, LoanRepaymentModel));
                    }
                    btnDoRepayment.IsEnabled = true;

                }
                catch (Exception ex)
                {
                    btnDoRepayment.IsEnabled = true;
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
