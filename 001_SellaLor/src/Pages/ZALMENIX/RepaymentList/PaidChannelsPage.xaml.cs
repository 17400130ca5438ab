/*
 * Records how a loan repayment was paid, letting the user pick one of four channels (counter, bank
 * transfer, e-wallet, outlet) and fill in a form whose controls are shared by every channel. The
 * constructor stores the pending item and the repayment item, fills the paid amount with commas
 * stripped, and loads every label either straight from the localized resources or through
 * Converter.Uni2ZG, depending on GlobalFunction.isZawGyi. It then builds the placeholder and
 * prompt strings by joining each label to a "please fill" or "please choose" suffix. Each channel
 * handler highlights its own tile, clears the form with ResetData, relabels and shows the sections
 * that channel needs, and asks the view model to load that channel's payment services for the
 * item's MFIID. A disableMultiClick flag shared by the four handlers stops a second tile tap from
 * starting while a load is still pending, and the picker handler passes the chosen service to the
 * same view model.
 */
using SellaLor.ViewModels.Pages;
using System;
using SellaLor.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Net = Xamarin.Essentials.Connectivity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using ZXing;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.Http;
using System.Net;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PaidChannelsPage : ContentPage
    {
        /// <summary>
        /// Replaced by the constructor argument; its MFIID is the key sent with every
        /// payment-service load.
        /// </summary>
        ZALMENIXPending ZALMENIXPendingModel = new ZALMENIXPending();
        /// <summary>
        /// Also replaced in the constructor; only its TotalRepaymentAmount is read here.
        /// </summary>
        LoanRepaymentModel LoanRepaymentModel = new LoanRepaymentModel();
        /// <summary>
        /// Read once when the page is built: "unicode" uses the resource strings as they are, and
        /// any other value sends each string through Converter.Uni2ZG.
        /// </summary>
        readonly string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// The same instance is the page's BindingContext, the target of the load command and the
        /// holder of the selected payment service.
        /// </summary>
        PaidChannelsViewModel PaidChannelsViewModel;
        IRepaymentService RepaymentService;

        /// <summary>
        /// Paid amount without thousands separators, for example "1,250,000" becomes "1250000";
        /// ResetData puts this value back in the amount field each time the form is cleared.
        /// </summary>
        string strPayAmount = "";

        /// <summary>
        /// Localized strings set once in the constructor, in one of its two encoding branches.
        /// </summary>
        string Waloan, OK, Yes, No, imgPaymentReceiptName, imgPaymentReceiptExtension;
        string imgPaymentReceiptPath, SendConfirmMsg, SendSuccessMsg, SendFailMsg;
        /// <summary>
        /// Field labels, picker and entry placeholders, and Fill_ prompt texts; every placeholder
        /// and Fill_ string is its label joined to PleaseFill or PleaseChoose, so these can only be
        /// built after the labels are assigned.
        /// </summary>
        string PaymentMethod, PaidDate, PaidAmount, CounterUserAccount, CounterReceiptNo, CounterReceiptPhoto, CounterBranchCode, LoanOfficerName,
              BTBankCode, BTTransactionNo, BTReceiptPhoto,
              EWBankCode, EWTransactionNo, EWReceiptPhoto, OutletCode, OutletReceiptNo, OutletReceiptPhoto,
            CounterUserAccountPlaceholder, CounterReceiptNoPlaceholder, CounterBranchCodePlaceholder, LoanOfficerNamePlaceholder, BTBankCodePlaceholder, BTTransactionNoPlaceholder,
              EWBankCodePlaceholder, EWTransactionNoPlaceholder, OutletCodePlaceholder, OutletReceiptNoPlaceholder,
            PleaseFill, PleaseChoose,
            Fill_PaymentMethod, Fill_CounterUserAccount, Fill_CounterReceiptNo, Fill_CounterReceiptPhoto, Fill_CounterBranchCode, Fill_LoanOfficerName,
              Fill_BTBankCode, Fill_BTTransactionNo, Fill_BTReceiptPhoto,
              Fill_EWBankCode, Fill_EWTransactionNo, Fill_EWReceiptPhoto, Fill_OutletCode, Fill_OutletReceiptNo, Fill_OutletReceiptPhoto;

        JObject PaymentData = new JObject();
        /// <summary>
        /// Integer value of the PaidChannel member for the tile tapped last; it keeps the default 0
        /// until a tile is tapped.
        /// </summary>
        int SelectedPaidChannel;

        /// <summary>
        /// Shared by all four channel handlers: set on entry and cleared only after the awaited
        /// load, so a tap on any tile during a load returns at once.
        /// </summary>
        bool disableMultiClick;

        public PaidChannelsPage(ZALMENIXPending item, LoanRepaymentModel repaymentItem)
        {
            // Must run first, because every named control used below is created by it.
            InitializeComponent();
            ZALMENIXPendingModel = item;
            LoanRepaymentModel = repaymentItem;
            // Commas are stripped so the amount field holds a plain number string rather than the
            // formatted total.
            strPayAmount = LoanRepaymentModel.TotalRepaymentAmount.Replace(",", "");
            txtPaymentPaidAmount.Text = strPayAmount;

            // Starting state: no channel is highlighted, so every tile shows its purple icon and
            // PrimaryColor border; each handler later switches exactly one tile to its lightgreen
            // icon and ProcessMsgColor border.
            imgCounter.Source = "zalmenix_counter_purple.png";
            imgBankTransfer.Source = "banktransfer_purple.png";
            imgEWallet.Source = "ewallet2_purple.png";
            imgOutlet.Source = "outletshop_purple.png";
            frameCounter.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
            frameBT.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
            frameEwallet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
            frameOutlet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];

            lblCounter.TextColor = (Color)Application.Current.Resources["lbl1Color"];
            lblBankTransfer.TextColor = (Color)Application.Current.Resources["lbl1Color"];
            lblEWallet.TextColor = (Color)Application.Current.Resources["lbl1Color"];
            lblOutlet.TextColor = (Color)Application.Current.Resources["lbl1Color"];

            // Every input section stays hidden until a channel tile is tapped.
            stkPaymentData.IsVisible = false;
            stkPaidChannelCode.IsVisible = false;
            stkLoanOfficer.IsVisible = false;
            stkPaymentPicker.IsVisible = false;
            stkPaidTransactionID.IsVisible = false;
            stkPaidReceiptPhoto.IsVisible = false;

            // Both branches assign the same set of strings, so any new text has to be added to
            // both, or the other encoding leaves it null.
            if (isZawGyi == "unicode") {
                Title = Localization.TextResources.Payment_Method;
                Waloan = Localization.TextResources.WaLoan;
                Yes = Localization.TextResources.Yes;
                No = Localization.TextResources.No;
                OK = Localization.TextResources.OK;
                SendConfirmMsg = Localization.TextResources.Are_You_Sure_Want_To_Send;
                SendSuccessMsg = Localization.TextResources.Send_Success;
                SendFailMsg = Localization.TextResources.Send_Fail;

                PaidDate = Localization.TextResources.Paid_Date;
                LoanOfficerName = Localization.TextResources.Loan_Officer_Name;
                PaymentMethod = Localization.TextResources.Payment_Method;
                PaidAmount = Localization.TextResources.Paid_Amount;
                BTBankCode = Localization.TextResources.Bank_Name;
                CounterBranchCode = Localization.TextResources.Branch;
                CounterReceiptNo = Localization.TextResources.Payment_Receipt_No;
                BTTransactionNo = Localization.TextResources.TransactionNo;
                EWTransactionNo = Localization.TextResources.TransactionNo;
                EWBankCode = Localization.TextResources.eWallet_Service;
                OutletCode = Localization.TextResources.Outlet_Service;
                OutletReceiptNo = Localization.TextResources.TransactionNo;
                CounterReceiptPhoto = Localization.TextResources.Payment_Receipt_Photo;
                BTReceiptPhoto = Localization.TextResources.Payment_Receipt_Photo;
                EWReceiptPhoto = Localization.TextResources.Payment_Receipt_Photo;
                OutletReceiptPhoto = Localization.TextResources.Payment_Receipt_Photo;

                btnTakeCamera.Text = Localization.TextResources.Take_Photo;
                btnPickPhoto.Text = Localization.TextResources.Pick_Photo;
                btnSendPaymentData.Text = Localization.TextResources.Send;

                PleaseFill = Localization.TextResources.Please_Fill;
                PleaseChoose = Localization.TextResources.Please_Choose;
            }

            else {
                Title = Converter.Uni2ZG(Localization.TextResources.Payment_Method);
                Waloan = Converter.Uni2ZG(Localization.TextResources.WaLoan);
                Yes = Converter.Uni2ZG(Localization.TextResources.Yes);
                No = Converter.Uni2ZG(Localization.TextResources.No);
                OK = Converter.Uni2ZG(Localization.TextResources.OK);
                SendConfirmMsg = Converter.Uni2ZG(Localization.TextResources.Are_You_Sure_Want_To_Send);
                SendSuccessMsg = Converter.Uni2ZG(Localization.TextResources.Send_Success);
                SendFailMsg = Converter.Uni2ZG(Localization.TextResources.Send_Fail);

                PaidDate = Converter.Uni2ZG(Localization.TextResources.Paid_Date);
                LoanOfficerName = Converter.Uni2ZG(Localization.TextResources.Loan_Officer_Name);
                PaymentMethod = Converter.Uni2ZG(Localization.TextResources.Payment_Method);
                PaidAmount = Converter.Uni2ZG(Localization.TextResources.Paid_Amount);
                CounterBranchCode = Converter.Uni2ZG(Localization.TextResources.Branch);
                BTBankCode = Converter.Uni2ZG(Localization.TextResources.Bank_Name);
                CounterReceiptNo = Converter.Uni2ZG(Localization.TextResources.Payment_Receipt_No);
                BTTransactionNo = Converter.Uni2ZG(Localization.TextResources.TransactionNo);
                EWTransactionNo = Converter.Uni2ZG(Localization.TextResources.TransactionNo);
                EWBankCode = Converter.Uni2ZG(Localization.TextResources.eWallet_Service);
                OutletCode = Converter.Uni2ZG(Localization.TextResources.Outlet_Service);
                OutletReceiptNo = Converter.Uni2ZG(Localization.TextResources.TransactionNo);                
                CounterReceiptPhoto = Converter.Uni2ZG(Localization.TextResources.Payment_Receipt_Photo);
                BTReceiptPhoto = Converter.Uni2ZG(Localization.TextResources.Payment_Receipt_Photo);
                EWReceiptPhoto = Converter.Uni2ZG(Localization.TextResources.Payment_Receipt_Photo);
                OutletReceiptPhoto = Converter.Uni2ZG(Localization.TextResources.Payment_Receipt_Photo);

                btnTakeCamera.Text = Converter.Uni2ZG(Localization.TextResources.Take_Photo);
                btnPickPhoto.Text = Converter.Uni2ZG(Localization.TextResources.Pick_Photo);
                btnSendPaymentData.Text = Converter.Uni2ZG(Localization.TextResources.Send);

                PleaseFill = Converter.Uni2ZG(Localization.TextResources.Please_Fill);
                PleaseChoose = Converter.Uni2ZG(Localization.TextResources.Please_Choose);
            }

            // Picker placeholders end with PleaseChoose and text-entry placeholders with
            // PleaseFill; this must follow the branch above, which sets the labels these read.
            BTBankCodePlaceholder = BTBankCode + PleaseChoose;            
            BTTransactionNoPlaceholder = BTTransactionNo + PleaseFill;

            CounterBranchCodePlaceholder = CounterBranchCode + PleaseChoose;
            CounterReceiptNoPlaceholder = CounterReceiptNo + PleaseFill;

            EWTransactionNoPlaceholder = EWTransactionNo + PleaseFill;
            EWBankCodePlaceholder = EWBankCode + PleaseChoose;

            OutletReceiptNoPlaceholder = OutletReceiptNo + PleaseFill;
            OutletCodePlaceholder = OutletCode + PleaseChoose;

            LoanOfficerNamePlaceholder = LoanOfficerName + PleaseFill;
            // Fixed English text, identical in both encodings, unlike the localized labels around
            // it.
            CounterUserAccount = "Payment Receipt User Account";
            CounterUserAccountPlaceholder = "Enter Payment Receipt User Account";

            lblPaymentDate.Text = PaidDate;
            lblPaymentPaidAmount.Text = PaidAmount;

            // Prompt texts for missing values, following the same label-plus-suffix pattern as the
            // placeholders.
            Fill_PaymentMethod = PaymentMethod + PleaseChoose;
            Fill_CounterUserAccount = CounterUserAccount + PleaseFill;
            Fill_CounterReceiptNo = CounterReceiptNo + PleaseFill;
            Fill_CounterReceiptPhoto = CounterReceiptPhoto + PleaseFill;
            Fill_CounterBranchCode = CounterBranchCode + PleaseFill;
            Fill_LoanOfficerName = LoanOfficerName + PleaseFill;            
            Fill_BTBankCode = BTBankCode + PleaseChoose;
            Fill_BTTransactionNo = BTTransactionNo + PleaseFill;
            Fill_BTReceiptPhoto = BTReceiptPhoto + PleaseFill;

            Fill_EWBankCode = EWBankCode + PleaseChoose;
            Fill_EWTransactionNo = EWTransactionNo + PleaseFill;
            Fill_EWReceiptPhoto = EWReceiptPhoto + PleaseFill;

            Fill_OutletCode = OutletCode + PleaseChoose;
            Fill_OutletReceiptNo = OutletReceiptNo + PleaseFill;
            Fill_OutletReceiptPhoto = OutletReceiptPhoto + PleaseFill;

            // Puts the hidden form into its blank state, with today's date and the full amount,
            // before any channel is chosen.
            ResetData();

            // Resolved through Xamarin.Forms DependencyService, so it is whatever implementation
            // is registered for IRepaymentService.
            RepaymentService = DependencyService.Get<IRepaymentService>();

            // The chained assignment stores the new view model in the field and makes it the
            // binding source in one step; until this line the field is null.
            BindingContext = PaidChannelsViewModel = new PaidChannelsViewModel();
        }

        /// <summary>
        /// Clears the controls that all four channels share, so values typed for one channel never
        /// carry over to the next; the amount returns to strPayAmount rather than to empty.
        /// </summary>
        public void ResetData()
        {
            dpkDateOfPayment.Date = DateTime.Today;
            txtPaymentPaidAmount.Text = strPayAmount;
            txtPaidChannelCode.Text = "";
            txtPaidTransactionID.Text = "";
            txtLoanOfficerName.Text = "";
            // An index of -1 means no item is selected, which returns the picker to showing its
            // Title placeholder.
            pickerPaymentService.SelectedIndex = -1;
            // The camera image doubles as the empty-photo marker; the stored path is set to null
            // and the name to "" so no earlier receipt remains attached.
            imgPaymentReceiptPhoto.Source = "CameraBtn.png";
            imgPaymentReceiptPhoto.BackgroundColor = Color.White;
            imgPaymentReceiptPath = null;
            imgPaymentReceiptName = "";
        }

        /// <summary>
        /// Runs each time the page appears, so the banner shows connectivity as of that moment and
        /// does not update while the page stays open.
        /// </summary>
        public void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Only full Internet access hides the banner; any other NetworkAccess value, such as
            // Local, ConstrainedInternet, None or Unknown, shows it.
            if (Net.NetworkAccess == NetworkAccess.Internet)
            {
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
            else
            {
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;
            }
        }

        /// <summary>
        /// Counter is the one channel that also shows the loan-officer field; like the other
        /// channels it keeps the channel-code section hidden.
        /// </summary>
        private async void Counter_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Drops the tap while another channel's load is still in progress.
                if (disableMultiClick)
                {
                    return;
                }
                disableMultiClick = true;

                imgCounter.Source = "zalmenix_counter_lightgreen.png";
                imgBankTransfer.Source = "banktransfer_purple.png";
                imgEWallet.Source = "ewallet2_purple.png";
                imgOutlet.Source = "outletshop_purple.png";
                frameCounter.BorderColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                frameBT.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameEwallet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameOutlet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];

                // The form is cleared before relabelling so the text and picker state from the
                // previous channel are gone before the new one is shown.
                ResetData();
                lblPaymentServiceList.Text = CounterBranchCode;
                pickerPaymentService.Title = CounterBranchCodePlaceholder;

                lblPaidTransactionID.Text = CounterReceiptNo;
                txtPaidTransactionID.Placeholder = CounterReceiptNoPlaceholder;
                // Only this handler sets the loan-officer label and placeholder, because only this
                // channel makes that section visible.
                lblLoanOfficerName.Text = LoanOfficerName;
                txtLoanOfficerName.Placeholder = LoanOfficerNamePlaceholder;
                lblPaidReceiptPhoto.Text = CounterReceiptPhoto;

                stkPaymentData.IsVisible = true;
                stkPaidChannelCode.IsVisible = false;
                stkLoanOfficer.IsVisible = true;
                stkPaymentPicker.IsVisible = true;
                stkPaidTransactionID.IsVisible = true;
                stkPaidReceiptPhoto.IsVisible = true;

                // Convert.ToInt32 on the enum gives its underlying integer, which the view model
                // takes together with the MFIID to choose which services to load.
                SelectedPaidChannel = Convert.ToInt32(PaidChannel.Counter);
                // The flag is cleared only after this load completes, so the picker items belong
                // to the channel just chosen before another tap is accepted.
                await PaidChannelsViewModel.ExecuteLoadPaymentServiceItemsCommand(ZALMENIXPendingModel.MFIID, SelectedPaidChannel);

                disableMultiClick = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same flow as the counter handler, but it hides the loan-officer section and labels the
        /// picker with the bank name.
        /// </summary>
        private async void BankTransfer_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick)
                {
                    return;
                }
                disableMultiClick = true;

                imgCounter.Source = "zalmenix_counter_purple.png";
                imgBankTransfer.Source = "banktransfer_lightgreen.png";
                imgEWallet.Source = "ewallet2_purple.png";
                imgOutlet.Source = "outletshop_purple.png";
                frameCounter.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameBT.BorderColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                frameEwallet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameOutlet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];

                // ResetData also empties txtLoanOfficerName, so a name typed under Counter is not
                // kept once this section is hidden.
                ResetData();
                lblPaymentServiceList.Text = BTBankCode;
                pickerPaymentService.Title = BTBankCodePlaceholder;
                lblPaidTransactionID.Text = BTTransactionNo;
                txtPaidTransactionID.Placeholder = BTTransactionNoPlaceholder;
                lblPaidReceiptPhoto.Text = BTReceiptPhoto;

                stkPaymentData.IsVisible = true;
                stkPaidChannelCode.IsVisible = false;
                stkLoanOfficer.IsVisible = false;
                stkPaymentPicker.IsVisible = true;
                stkPaidTransactionID.IsVisible = true;
                stkPaidReceiptPhoto.IsVisible = true;

                // The stored channel value changes only once the tile and form are ready, just
                // before the load starts.
                SelectedPaidChannel = Convert.ToInt32(PaidChannel.BankTransfer);
                await PaidChannelsViewModel.ExecuteLoadPaymentServiceItemsCommand(ZALMENIXPendingModel.MFIID, SelectedPaidChannel);

                disableMultiClick = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same flow as bank transfer, but it labels the picker and transaction field with the
        /// e-wallet texts and loads the e-wallet services.
        /// </summary>
        private async void EWallet_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick)
                {
                    return;
                }
                disableMultiClick = true;

                imgCounter.Source = "zalmenix_counter_purple.png";
                imgBankTransfer.Source = "banktransfer_purple.png";
                imgEWallet.Source = "ewallet2_lightgreen.png";
                imgOutlet.Source = "outletshop_purple.png";
                frameCounter.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameBT.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameEwallet.BorderColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                frameOutlet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];

                ResetData();
                lblPaymentServiceList.Text = EWBankCode;
                pickerPaymentService.Title = EWBankCodePlaceholder;
                lblPaidTransactionID.Text = EWTransactionNo;
                txtPaidTransactionID.Placeholder = EWTransactionNoPlaceholder;
                lblPaidReceiptPhoto.Text = BTReceiptPhoto;

                stkPaymentData.IsVisible = true;
                stkPaidChannelCode.IsVisible = false;
                stkLoanOfficer.IsVisible = false;
                stkPaymentPicker.IsVisible = true;
                stkPaidTransactionID.IsVisible = true;
                stkPaidReceiptPhoto.IsVisible = true;

                // The integer of PaidChannel.EWallet is passed on, so the picker is filled with
                // this channel's services for the same MFIID.
                SelectedPaidChannel = Convert.ToInt32(PaidChannel.EWallet);
                await PaidChannelsViewModel.ExecuteLoadPaymentServiceItemsCommand(ZALMENIXPendingModel.MFIID, SelectedPaidChannel);

                disableMultiClick = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same flow as the other single-section channels, but it labels the fields with the outlet
        /// service and outlet receipt-number texts.
        /// </summary>
        private async void Outlet_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick)
                {
                    return;
                }
                disableMultiClick = true;

                imgCounter.Source = "zalmenix_counter_purple.png";
                imgBankTransfer.Source = "banktransfer_purple.png";
                imgEWallet.Source = "ewallet2_purple.png";
                imgOutlet.Source = "outletshop_lightgreen.png";
                frameCounter.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameBT.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameEwallet.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                frameOutlet.BorderColor = (Color)Application.Current.Resources["ProcessMsgColor"];

                ResetData();
                lblPaymentServiceList.Text = OutletCode;
                pickerPaymentService.Title = OutletCodePlaceholder;
                lblPaidTransactionID.Text = OutletReceiptNo;
                txtPaidTransactionID.Placeholder = OutletReceiptNoPlaceholder;
                lblPaidReceiptPhoto.Text = OutletReceiptPhoto;

                stkPaymentData.IsVisible = true;
                stkPaidChannelCode.IsVisible = false;
                stkLoanOfficer.IsVisible = false;
                stkPaymentPicker.IsVisible = true;
                stkPaidTransactionID.IsVisible = true;
                stkPaidReceiptPhoto.IsVisible = true;

                // The integer of PaidChannel.Outlet is stored and passed on, so the picker lists
                // outlet services.
                SelectedPaidChannel = Convert.ToInt32(PaidChannel.Outlet);
                await PaidChannelsViewModel.ExecuteLoadPaymentServiceItemsCommand(ZALMENIXPendingModel.MFIID, SelectedPaidChannel);

                disableMultiClick = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Copies the picker's current item into the view model as a BankModel; when nothing is
        /// selected, or the item is another type, the `as` cast stores null.
        /// </summary>
        private void OnPickerPaymentServiceSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // PaidChannelsViewModel is still null while the constructor runs, so a selection
                // change raised before the last line of the constructor is ignored here.
                if (PaidChannelsViewModel != null)
                {
                    PaidChannelsViewModel.SelectedPaymentService = pickerPaymentService.SelectedItem as BankModel;
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the page shows the user nothing.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
