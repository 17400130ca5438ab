/*
 * Shows the confirmation step of a loan application and collects its final inputs. The constructor
 * takes the collected form data, the plan page list and the page number, and reads the loan rule
 * from EligibilityForm.loanRuleData. It fills every label and message either as Unicode or
 * converted to Zawgyi, builds the masked-phone OTP message, hides the detail rows for cash loans,
 * formats the amount range, and creates the view model. When the page appears, the view model
 * loads the bank list and the offline banner is updated. Input handlers keep the amount numeric,
 * tie the submit button to the checkbox, open the history popup once per tap, and copy the bank
 * choice into the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Plugin.LatestVersion;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SellaLor.Util.EnumFile;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyConfirm : ContentPage
    {
        /// <summary>
        /// Created as the last step of the constructor. ContentPage_Appearing and the bank picker
        /// handler dereference it, so neither may run before construction finishes.
        /// </summary>
        SellaLor.ViewModels.Pages.LoanApplyConfirmViewModel LoanApplyConfirmViewModel;
        public QRCodeModel QRCodeModel { get; set; }
        /// <summary>
        /// Copied from the static EligibilityForm.loanRuleData, so that value must be set before
        /// this page is built. It drives the detail texts, the cash-loan row hiding and the amount
        /// bounds.
        /// </summary>
        Loan_Rule loanRuleData;
        JObject objAllInfo = new JObject();

        double loanAmount;
        /// <summary>
        /// Bounds parsed from the loan rule. A zero bound is treated as absent when the range text
        /// is built.
        /// </summary>
        double loanAmountMin;
        double loanAmountMax;
        int PageNo;
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        JObject userdata = new JObject();
        /// <summary>
        /// Field initializers run before the constructor body, so these stored settings are read
        /// once per page instance, and later changes to them are not seen by this page.
        /// </summary>
        int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting(ZALMENIXSetting.ZALMENIXKeyValue.zalmenix_id.ToString()));
        /// <summary>
        /// Assembled in the constructor from OTPAlert1, the masked phone number and OTPAlert2.
        /// </summary>
        string msg = "";
        string WaLoan;
        string OK;
        string Kyats;
        string FillApplyAmount;
        string Please_fill;
        string WrongAmount;
        string Maximum_LoanAmountMsg;
        string Minimum;
        string Minimum_LoanAmountMsg;
        string With;
        string OTPAlert1;
        string OTPAlert2;
        string Between_LoanAmountMsg;
        string Certified_Msg;
        string SelectBank_Msg;
        string BankAccountNo_Msg;
        string BankAccountName_Msg;
        string ShowHistoryConfirm_Msg;
        string LoanReason_Msg;

        string SMS_Message_Has_Been_Send;
        string SMS_Fail;
        string OTP_OutOfRange_Count;

        string imeitoken = GlobalFunction.ReadAppSetting(ZALMENIXSetting.ZALMENIXKeyValue.IMEI.ToString());
        string token = GlobalFunction.ReadAppSetting(ZALMENIXSetting.ZALMENIXKeyValue.accesstoken.ToString());
        string OldPhone = GlobalFunction.ReadAppSetting(ZALMENIXSetting.ZALMENIXKeyValue.MyPhone.ToString());
        /// <summary>
        /// Only the exact value "unicode" keeps the resource strings as they are; any other value
        /// sends every string through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        string GroupID = GlobalFunction.ReadAppSetting(ZALMENIXSetting.ZALMENIXKeyValue.groupid.ToString());
        public LoanApplyConfirm(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();
            PageNo = PgNo;
            PageList = PgList;
            loanRuleData = EligibilityForm.loanRuleData;
            objAllInfo = Data;
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Loan_Information;
                WaLoan = TextResources.WaLoan;
                OK = TextResources.OK;
                lblZALMENIX.Text = TextResources.ZALMENIX;
                lblAppliedLoanType.Text = TextResources.Applied_Loan_Type;
                lblInstallmentUnit.Text = TextResources.Installment_Unit;
                lblPeriod.Text = TextResources.Period;
                lblAmountRange.Text = TextResources.Amount_Range;
                lblBankName.Text = TextResources.Bank_Name;
                pickerBank.Title = TextResources.Select_Bank;
                lblBankAccountNo.Text = TextResources.Bank_Account_No;
                lblBankAccountName.Text = TextResources.Bank_Account_Name;
                lblLoanReason.Text = TextResources.LoanPurpose;
                lblApplyAmount.Text = TextResources.Applied_Amount;
                lblCertified.Text = TextResources.Certified_Information_Accurate;
                btnSubmit.Text = TextResources.Submit_ApplyLoan;

                Kyats = TextResources.Kyats;
                // The field name and the please-fill text are joined to form one validation
                // message.
                FillApplyAmount = TextResources.Applied_Amount + TextResources.Please_Fill;
                WrongAmount = TextResources.Applied_Amount + TextResources.Wrong;
                Maximum_LoanAmountMsg = TextResources.Maximum_LoanAmount_Msg;
                Minimum = TextResources.Minimum;
                Minimum_LoanAmountMsg = TextResources.Minimum_LoanAmount_Msg;
                With = TextResources.With;
                SMS_Message_Has_Been_Send = TextResources.SMS_Message_Has_Been_Send;
                SMS_Fail = TextResources.SMS_Fail;
                OTP_OutOfRange_Count = TextResources.OTP_OutOfRange_Count;
                SelectBank_Msg = TextResources.Please_Select_Bank_Name;
                BankAccountNo_Msg = TextResources.Please_Enter_Bank_Account_Number;
                BankAccountName_Msg = TextResources.Please_Enter_Bank_Account_Name;
                Between_LoanAmountMsg = TextResources.Between_LoanAmount_Msg;
                Certified_Msg = TextResources.Certifie_Information_Accurate_Msg;
                ShowHistoryConfirm_Msg = TextResources.LoanHistory_AskConfirm_Msg;

                LoanReason_Msg = TextResources.LoanPurposeMessage;
                OTPAlert1 = TextResources.OTPAlert1;
                OTPAlert2 = TextResources.OTPAlert2;
                lblShareHistoryInfo.Text = TextResources.Loan_Share_Info;
                lblShareHistory.Text = TextResources.Loan_Share_Confirm;

                // In the Unicode branch, loan rule texts are shown unchanged.
                txtZALMENIXName.Text = loanRuleData.zalmenix_name;
                txtApplyLoanType.Text = loanRuleData.loan_name;
                txtInstalment.Text = loanRuleData.loan_type_installment;


                lblShowHistory.Text = TextResources.View_History;
                Please_fill = TextResources.Please_Fill;

            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Loan_Information);
                WaLoan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                lblZALMENIX.Text = Converter.Uni2ZG(TextResources.ZALMENIX);
                lblAppliedLoanType.Text = Converter.Uni2ZG(TextResources.Applied_Loan_Type);
                lblInstallmentUnit.Text = Converter.Uni2ZG(TextResources.Installment_Unit);
                lblPeriod.Text = Converter.Uni2ZG(TextResources.Period);
                lblAmountRange.Text = Converter.Uni2ZG(TextResources.Amount_Range);
                lblBankName.Text = Converter.Uni2ZG(TextResources.Bank_Name);
                pickerBank.Title = Converter.Uni2ZG(TextResources.Select_Bank);
                lblBankAccountNo.Text = Converter.Uni2ZG(TextResources.Bank_Account_No);
                lblBankAccountName.Text = Converter.Uni2ZG(TextResources.Bank_Account_Name);
                lblLoanReason.Text = Converter.Uni2ZG(TextResources.LoanPurpose);
                lblApplyAmount.Text = Converter.Uni2ZG(TextResources.Applied_Amount);

                lblCertified.Text = Converter.Uni2ZG(TextResources.Certified_Information_Accurate);
                btnSubmit.Text = Converter.Uni2ZG(TextResources.Submit_ApplyLoan);

                Kyats = Converter.Uni2ZG(TextResources.Kyats);
                // The two resource strings are joined first and then converted in a single Uni2ZG
                // call.
                FillApplyAmount = Converter.Uni2ZG(TextResources.Applied_Amount + TextResources.Please_Fill);
                WrongAmount = Converter.Uni2ZG(TextResources.Applied_Amount + TextResources.Wrong);
                Maximum_LoanAmountMsg = Converter.Uni2ZG(TextResources.Maximum_LoanAmount_Msg);
                Minimum = Converter.Uni2ZG(TextResources.Minimum);
                Minimum_LoanAmountMsg = Converter.Uni2ZG(TextResources.Minimum_LoanAmount_Msg);
                With = Converter.Uni2ZG(TextResources.With);
                SMS_Message_Has_Been_Send = Converter.Uni2ZG(TextResources.SMS_Message_Has_Been_Send);
                SMS_Fail = Converter.Uni2ZG(TextResources.SMS_Fail);
                OTP_OutOfRange_Count = Converter.Uni2ZG(TextResources.OTP_OutOfRange_Count);
                SelectBank_Msg = Converter.Uni2ZG(TextResources.Please_Select_Bank_Name);
                BankAccountNo_Msg = Converter.Uni2ZG(TextResources.Please_Enter_Bank_Account_Number);
                BankAccountName_Msg = Converter.Uni2ZG(TextResources.Please_Enter_Bank_Account_Name);
                Between_LoanAmountMsg = Converter.Uni2ZG(TextResources.Between_LoanAmount_Msg);
                Certified_Msg = Converter.Uni2ZG(TextResources.Certifie_Information_Accurate_Msg);
                ShowHistoryConfirm_Msg = Converter.Uni2ZG(TextResources.LoanHistory_AskConfirm_Msg);
                LoanReason_Msg = Converter.Uni2ZG(TextResources.LoanPurposeMessage);
                OTPAlert1 = Converter.Uni2ZG(TextResources.OTPAlert1);
                OTPAlert2 = Converter.Uni2ZG(TextResources.OTPAlert2);
                lblShareHistoryInfo.Text = Converter.Uni2ZG(TextResources.Loan_Share_Info);
                lblShareHistory.Text = Converter.Uni2ZG(TextResources.Loan_Share_Confirm);
                txtZALMENIXName.Text = Converter.Uni2ZG(loanRuleData.zalmenix_name);
                txtApplyLoanType.Text = Converter.Uni2ZG(loanRuleData.loan_name);
                txtInstalment.Text = Converter.Uni2ZG(loanRuleData.loan_type_installment);
                lblShowHistory.Text = Converter.Uni2ZG(TextResources.View_History);
                Please_fill = Converter.Uni2ZG(TextResources.Please_Fill);
            }


            // Drops the first three characters of the stored phone number. The stored number must
            // therefore have at least three characters, or Substring throws.
            var phone = OldPhone.Substring(3);
            int length = phone.Length;
            // Keeps the last three characters and replaces the rest with X. Example: stored
            // "ABC1234567" gives phone "1234567", length 7, which becomes "XXXX" + "567" =
            // "XXXX567". The remaining part needs at least three characters, or the repeat count
            // is negative and the constructor throws.
            string message = new string('X', length - 3) + phone.Substring(length - 3);
            msg = OTPAlert1 + message + OTPAlert2;

            // For cash loans, the company, loan type, installment, period and amount range rows
            // are hidden. ContentPage_Appearing repeats the same hiding each time the page is
            // shown.
            if (loanRuleData.loan_type == (int)Loan_Type.Cash)
            {
                stkZALMENIX.IsVisible = false;
                stkLoanType.IsVisible = false;
                stkInstallment.IsVisible = false;
                stkPeriod.IsVisible = false;
                stkAmountRange.IsVisible = false;
            }

            QRCodeModel = new QRCodeModel();
            loanAmountMin = Convert.ToDouble(loanRuleData.loan_type_amount_min);
            loanAmountMax = Convert.ToDouble(loanRuleData.loan_type_amount_max);
            // The period suffix is fixed English text and is not passed through the Zawgyi
            // conversion.
            txtPeriod.Text = loanRuleData.loan_type_maturity + " months";

            // When only one bound is set, the text shows that bound alone. "#,#" with the
            // invariant culture groups thousands with commas. Example: min 100000 and max 500000
            // give "100,000 - 500,000 kyats".
            if (loanAmountMin == 0)
            {
                txtAmountRange.Text = loanAmountMax.ToString("#,#", CultureInfo.InvariantCulture) + " kyats (Maximum)";
            }
            else if (loanAmountMax == 0)
            {
                txtAmountRange.Text = loanAmountMin.ToString("#,#", CultureInfo.InvariantCulture) + " kyats (Minimum)";
            }
            else
            {
                txtAmountRange.Text = loanAmountMin.ToString("#,#", CultureInfo.InvariantCulture) + " - " + loanAmountMax.ToString("#,#", CultureInfo.InvariantCulture) + " kyats";
            }

            // The same instance serves as the binding context and as the field the handlers use.
            this.BindingContext = LoanApplyConfirmViewModel = new SellaLor.ViewModels.Pages.LoanApplyConfirmViewModel();
        }

        /// <summary>
        /// Runs every time the page is shown, so the bank list is reloaded on each appearance and
        /// not only on first display.
        /// </summary>
        public void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            LoanApplyConfirmViewModel.LoadBankItemsCommand.Execute(null);

            if (loanRuleData.loan_type == (int)Loan_Type.Cash)
            {
                stkZALMENIX.IsVisible = false;
                stkLoanType.IsVisible = false;
                stkInstallment.IsVisible = false;
                stkPeriod.IsVisible = false;
                stkAmountRange.IsVisible = false;
            }
            // The connectivity banner is set only at appearance. A connection change while the
            // page stays open does not update it.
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
        }


        /// <summary>
        /// Removes every non-digit from the editor. Example: typing "12a3" sets the text to "123".
        /// That assignment raises TextChanged again, and "123" matches the pattern, so the handler
        /// stops there. A null NewTextValue makes Regex throw ArgumentNullException, which the
        /// empty catch swallows.
        /// </summary>
        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    ((Editor)sender).Text = Regex.Replace(e.NewTextValue, "[^0-9]", "");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The submit button is enabled only while the certification checkbox is checked, so the
        /// user must confirm the information before submitting.
        /// </summary>
        void Handle_IsCheckedChanged(object sender, Telerik.XamarinForms.Primitives.CheckBox.IsCheckedChangedEventArgs e)
        {
            if (e.NewValue == true)
            {
                btnSubmit.IsEnabled = true;
            }
            else if (e.NewValue == false)
            {
                btnSubmit.IsEnabled = false;
            }
        }

        /// <summary>
        /// Guards against repeated taps. Event handlers run on the UI thread, so a second tap
        /// during the await sees the flag still set and returns. The flag is cleared only after
        /// ExecuteIfConnected completes.
        /// </summary>
        bool disableMultiClick;
        async void OnShowHistoryTapped(object sender, EventArgs e)
        {
            if (disableMultiClick)
            {
                return;
            }

            disableMultiClick = true;

            await App.ExecuteIfConnected(async () =>
            {            
                // The overlay is shown and the history link is disabled while the popup is pushed.
                // Both are restored once the PushAsync task completes.
                absLayout.IsVisible = true;
                lblShowHistory.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoanHistoryPopupPage(), true);
                absLayout.IsVisible = false;
                lblShowHistory.IsEnabled = true;
            });

            disableMultiClick = false;
        }

        /// <summary>
        /// Focus is dropped at once, so this editor cannot be edited and the keyboard does not stay
        /// open for it.
        /// </summary>
        void ExtraApplyText_Focused(object sender, FocusEventArgs e)
        {
            ExtraApplyText.Unfocus();
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Copies the picker index into the view model, which uses it to resolve the chosen bank.
        /// With no selection the index is -1.
        /// </summary>
        private void OnPickerBankSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = pickerBank.SelectedIndex;
            LoanApplyConfirmViewModel.SelectedBankIndex = selectedIndex;

        }
    }

    
}
