/*
 * Validates the loan application form, asks the server to send a one-time code, and on success
 * stores the loan details and opens the code-entry page. btnApplyNow_Clicked runs its work inside
 * the delegate given to App.ExecuteIfConnected and checks the fields in a fixed order, stopping at
 * the first failure with an alert. When every check passes, it builds a request from the phone,
 * NRC, IMEI and token, calls LoanApplyConfirmViewModel.ExecuteOTPCommand, and branches on the
 * OTPStatus that command leaves behind. On status "1", prepareData writes a LoanInfo object into
 * the shared objAllInfo, which is then passed to ZALMENIXOneTimePage with userdata, loanRuleData
 * and an MFIotp.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyConfirm : ContentPage
    {
        /// <summary>
        /// The handler is async void, so nothing above it sees its exceptions; the two catch blocks
        /// re-enable the submit button and end the handler.
        /// </summary>
        private async void btnApplyNow_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.ExecuteIfConnected(async () =>
                {
                    try
                    {
                        btnSubmit.IsEnabled = false;
                        // Resetting the amount means a failed validation leaves loanAmount at 0
                        // rather than the value from an earlier tap.
                        loanAmount = 0;
                        string loanReason = txtLoanReason.Text;
                        // A non-null reason has its newlines turned into spaces and is trimmed.
                        // For loan type 7, an empty box becomes "-" both here and in the text box,
                        // so the reason check below passes and prepareData reads "-" from the box.
                        // For other types, null stays null and is rejected later.
                        if (loanReason != null)
                            loanReason = txtLoanReason.Text.Replace("\n", " ").Trim();
                        else if (loanReason == null && loanRuleData.loan_type == 7)
                        {
                            loanReason = "-";
                            txtLoanReason.Text = "-";
                        }
                        // The account number and name become "" when the box is null, so the type
                        // 7 checks compare against "". prepareData later reads the raw text, not
                        // these trimmed copies.
                        string accNo = txtBankAccountNo.Text;
                        if (txtBankAccountNo.Text != null)
                            accNo = txtBankAccountNo.Text.Replace("\n", " ").Trim();
                        else
                            accNo = "";
                        string accName = txtBankAccountName.Text;
                        if (txtBankAccountName.Text != null)
                            accName = txtBankAccountName.Text.Replace("\n", " ").Trim();
                        else
                            accName = "";
                        // Checks run in order; only the first one that fails shows its alert, and
                        // nothing is submitted.
                        if (txtApplyAmount.Text == null || txtApplyAmount.Text.Trim() == "")
                        {
                            await DisplayAlert(WaLoan, FillApplyAmount, OK);
                        }
                        else if (txtApplyAmount.Text.IndexOf('-') >= 0 || txtApplyAmount.Text.IndexOf('.') >= 0)
                        {
                            await DisplayAlert(WaLoan, WrongAmount, OK);
                        }
                        else if (LoanApplyConfirmViewModel.SelectedBank == null && loanRuleData.loan_type == 7)
                        {
                            // Bank selection, account number and account name are required only
                            // when loan_type is 7.
                            await DisplayAlert(WaLoan, SelectBank_Msg, OK);
                        }
                        else if (accNo == "" && loanRuleData.loan_type == 7)
                        {
                            await DisplayAlert(WaLoan, BankAccountNo_Msg, OK);
                        }
                        else if (accName == "" && loanRuleData.loan_type == 7)
                        {
                            await DisplayAlert(WaLoan, BankAccountName_Msg, OK);
                        }
                        else
                        {
                            // The amount is parsed only after every text-format and bank check has
                            // passed.
                            loanAmount = Convert.ToDouble(txtApplyAmount.Text);

                            // An empty or null reason fails here. For type 7 this cannot happen,
                            // because a null reason was already replaced with "-".
                            if (loanReason == "" || loanReason == null)
                            {
                                await DisplayAlert(WaLoan, LoanReason_Msg, OK);
                            }
                            else if (loanAmountMin == 0 && loanAmount > loanAmountMax)
                            {
                                // A minimum of 0 means only the upper limit applies. For example,
                                // with min 0, max 500000 and an amount of 600000, this maximum
                                // message is shown.
                                await DisplayAlert(WaLoan, loanAmountMax.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Maximum_LoanAmountMsg, OK);
                            }
                            else if (loanAmountMax == 0 && loanAmount < loanAmountMin)
                            {
                                // A maximum of 0 means there is no upper limit. For example, with
                                // min 100000, max 0 and an amount of 50000, this minimum message
                                // is shown.
                                await DisplayAlert(WaLoan, Minimum + loanAmountMin.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Minimum_LoanAmountMsg, OK);
                            }
                            else if (loanAmount < loanAmountMin || (loanAmountMax == 0 ? false : loanAmount > loanAmountMax))
                            {
                                // This is the general range test, where a max of 0 disables the
                                // upper bound. For example, with min 100000, max 500000 and an
                                // amount of 50000, it fails. The message shows
                                // loanRuleData.loan_type_amount_min and loan_type_amount_max, not
                                // the loanAmountMin and loanAmountMax fields used in the test.
                                await DisplayAlert(WaLoan, loanRuleData.loan_type_amount_min.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + With + loanRuleData.loan_type_amount_max.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Between_LoanAmountMsg, OK);
                            }
                            else if (loanRuleData.loan_type == 7 && loanAmount > GlobalFunction.maxAmount)
                            {
                                // Type 7 loans also have a separate cap in
                                // GlobalFunction.maxAmount, applied after the rule's range has
                                // passed.
                                await DisplayAlert(WaLoan, GlobalFunction.maxAmount.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Maximum_LoanAmountMsg, OK);
                            }
                            else if (telCheckbox.IsChecked == false)
                            {
                                // The certification checkbox must be ticked before any code is
                                // requested.
                                await DisplayAlert(WaLoan, Certified_Msg, OK);
                            }
                            else
                            {
                                // If data sharing is unticked, the user must confirm first;
                                // answering "No" ends the flow with the button re-enabled. If
                                // sharing is ticked, the else branch below requests the code
                                // without asking.
                                if (telShareCheckbox.IsChecked == false)
                                {
                                    if (await DisplayAlert(WaLoan, ShowHistoryConfirm_Msg, "Yes", "No"))
                                    {
                                        await DisplayAlert(WaLoan, msg, OK);
                                        //Show OTP
                                        JObject phone = new JObject();
                                        // These four fields form the code request body that
                                        // ExecuteOTPCommand receives.
                                        phone.Add("phone", OldPhone);
                                        phone.Add("nrc", SellaLor.Pages.LoanForm.EligibilityForm.Customer.NRC);
                                        phone.Add("IMEI", imeitoken);
                                        phone.Add("token", token);
                                        // ExecuteOTPCommand sets
                                        // LoanApplyConfirmViewModel.OTPStatus, which the branches
                                        // below read.
                                        await LoanApplyConfirmViewModel.ExecuteOTPCommand(phone);

                                        // Status "1" means the code was sent, "2" means the SMS
                                        // failed, and "3" means the attempt limit was reached. Any
                                        // other status text is shown to the user as is.
                                        if (LoanApplyConfirmViewModel.OTPStatus == "1")
                                        {
                                            await DisplayAlert(WaLoan, SMS_Message_Has_Been_Send, OK);
                                            // prepareData must run before the push, because the
                                            // next page receives objAllInfo and reads the LoanInfo
                                            // written into it.
                                            prepareData();
                                            MFIotp mfOTP = new MFIotp();
                                            mfOTP.phone = OldPhone;
                                            mfOTP.IMEI = imeitoken;
                                            mfOTP.AccessToken = token;
                                            btnSubmit.IsEnabled = false;
                                            await Navigation.PushAsync(new ZALMENIXOneTimePage(userdata, loanRuleData, mfOTP, objAllInfo)); ;
                                            // The button is re-enabled only after PushAsync
                                            // returns.
                                            btnSubmit.IsEnabled = true;
                                        }
                                        else if (LoanApplyConfirmViewModel.OTPStatus == "2")
                                        {
                                            await DisplayAlert(WaLoan, SMS_Fail, OK);
                                        }
                                        else if (LoanApplyConfirmViewModel.OTPStatus == "3")
                                        {
                                            await DisplayAlert(WaLoan, OTP_OutOfRange_Count, OK);
                                        }
                                        else
                                        {
                                            await DisplayAlert(WaLoan, LoanApplyConfirmViewModel.OTPStatus, OK);
                                        }
                                    }
                                }
                                else
                                {
                                    // On this path there is no confirmation prompt and no "SMS
                                    // sent" alert. There is also no branch for status "3", so that
                                    // status falls through and is shown as raw text.
                                    await DisplayAlert(WaLoan, msg, OK);
                                    //Show OTP
                                    JObject phone = new JObject();
                                    phone.Add("phone", OldPhone);
                                    phone.Add("nrc", SellaLor.Pages.LoanForm.EligibilityForm.Customer.NRC);
                                    phone.Add("IMEI", imeitoken);
                                    phone.Add("token", token);
                                    await LoanApplyConfirmViewModel.ExecuteOTPCommand(phone);

                                    if (LoanApplyConfirmViewModel.OTPStatus == "1")
                                    {
                                        prepareData();
                                        MFIotp mfOTP = new MFIotp();
                                        mfOTP.phone = OldPhone;
                                        mfOTP.IMEI = imeitoken;
                                        mfOTP.AccessToken = token;
                                        btnSubmit.IsEnabled = false;
                                        await Navigation.PushAsync(new ZALMENIXOneTimePage(userdata, loanRuleData, mfOTP, objAllInfo)); ;
                                        btnSubmit.IsEnabled = true;
                                    }
                                    else if (LoanApplyConfirmViewModel.OTPStatus == "2")
                                    {
                                        await DisplayAlert(WaLoan, SMS_Fail, OK);
                                    }
                                    else
                                    {
                                        await DisplayAlert(WaLoan, LoanApplyConfirmViewModel.OTPStatus, OK);
                                    }
                                }
                            }
                        }
                        btnSubmit.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        btnSubmit.IsEnabled = true;
                        String message = ex.Message;
                        return ;
                    }
                });
            }
            catch (Exception ex)
            {
                // The outer catch covers exceptions raised by App.ExecuteIfConnected itself,
                // outside the delegate's own try.
                btnSubmit.IsEnabled = true;
                String message = ex.Message;
                return;
            }
        }
        /// <summary>
        /// Builds the LoanInfo payload from the current form values and the loan rule, then stores
        /// it in objAllInfo.
        /// </summary>
        private void prepareData()
        {
            JObject joLoanInfo = new JObject();

           // joLoanInfo is created fresh on each call, so every key starts absent and the Add
           // branches are the ones that run.
           if (joLoanInfo["MFIID"] == null)
                joLoanInfo.Add("MFIID", zalmenixId);
            else
                joLoanInfo["MFIID"] = zalmenixId;

            if (joLoanInfo["AppKey"] == null)
                joLoanInfo.Add("AppKey", GlobalFunction._APPKEY);
            else
                joLoanInfo["AppKey"] = GlobalFunction._APPKEY;

            if (joLoanInfo["optionId"] == null)
                joLoanInfo.Add("optionId", loanRuleData.option_id);
            else
                joLoanInfo["optionId"] = loanRuleData.option_id;

            if (joLoanInfo["LoanType"] == null)
                joLoanInfo.Add("LoanType", loanRuleData.loan_type);
            else
                joLoanInfo["LoanType"] = loanRuleData.loan_type;

            // Only loan types 1 and 3 carry the page's GroupID; every other type sends an empty
            // string.
            if (joLoanInfo["GroupID"] == null)
            {
                if (loanRuleData.loan_type == 1 || loanRuleData.loan_type == 3)
                {
                    joLoanInfo.Add("GroupID", GroupID);
                }
                else
                {
                    joLoanInfo.Add("GroupID", "");
                }
            }
            else
            {
                if (loanRuleData.loan_type == 1 || loanRuleData.loan_type == 3)
                {
                    joLoanInfo["GroupID"] = GroupID;
                }
                else
                {
                    joLoanInfo.Add("GroupID", "");
                }
            }

            // The amount is stored as the raw text from the box, not as the parsed loanAmount.
            if (joLoanInfo["ApplyAmount"] == null)
                joLoanInfo.Add("ApplyAmount", txtApplyAmount.Text);
            else
                joLoanInfo["ApplyAmount"] = txtApplyAmount.Text;
            // BankID is 0 when no bank has been selected, which is the case for types other than 7
            // that skipped bank selection.
            if (joLoanInfo["BankID"] == null)
                joLoanInfo.Add("BankID", LoanApplyConfirmViewModel.SelectedBank == null ? 0 : LoanApplyConfirmViewModel.SelectedBank.BankID);
            else
                joLoanInfo["BankID"] = LoanApplyConfirmViewModel.SelectedBank == null ? 0 : LoanApplyConfirmViewModel.SelectedBank.BankID;

            if (joLoanInfo["BankAccountNo"] == null)
                joLoanInfo.Add("BankAccountNo", txtBankAccountNo.Text == null ? "" : txtBankAccountNo.Text);
            else
                joLoanInfo["BankAccountNo"] = txtBankAccountNo.Text == null ? "" : txtBankAccountNo.Text;

            // When isZawGyi is not "unicode", the account name is passed through Converter.ZG2Uni;
            // otherwise it is sent as typed. A null box gives "" in both cases.
            if (joLoanInfo["BankAccountName"] == null)
                if (isZawGyi == "unicode")
                    joLoanInfo.Add("BankAccountName", txtBankAccountName.Text == null ? "" : txtBankAccountName.Text);
                else
                    joLoanInfo.Add("BankAccountName", txtBankAccountName.Text == null ? "" : Converter.ZG2Uni(txtBankAccountName.Text));
            else
                if (isZawGyi == "unicode")
                joLoanInfo["BankAccountName"] = txtBankAccountName.Text == null ? "" : txtBankAccountName.Text;
            else
                joLoanInfo["BankAccountName"] = txtBankAccountName.Text == null ? "" : Converter.ZG2Uni(txtBankAccountName.Text);

            // The reason is read straight from the text box, untrimmed and with newlines kept, so
            // a type 7 loan with no reason sends "-".
            if (joLoanInfo["LoanReason"] == null)
                if (isZawGyi == "unicode")
                    joLoanInfo.Add("LoanReason", txtLoanReason.Text);
                else
                    joLoanInfo.Add("LoanReason", Converter.ZG2Uni(txtLoanReason.Text));
            else
                if (isZawGyi == "unicode")
                joLoanInfo["LoanReason"] = txtLoanReason.Text;
            else
                joLoanInfo["LoanReason"] = Converter.ZG2Uni(txtLoanReason.Text);

            // ShareLoanData mirrors the share checkbox.
            if (telShareCheckbox.IsChecked == false)
            {
                if (joLoanInfo["ShareLoanData"] == null)
                    joLoanInfo.Add("ShareLoanData", false);
                else
                    joLoanInfo["ShareLoanData"] = false;
            }
            else
            {
                if (joLoanInfo["ShareLoanData"] == null)
                    joLoanInfo.Add("ShareLoanData", true);
                else
                    joLoanInfo["ShareLoanData"] = true;
            }

            // Any earlier LoanInfo is replaced, so a repeat tap sends the latest form values.
            if (objAllInfo["LoanInfo"] == null)
                objAllInfo.Add(new JProperty("LoanInfo", joLoanInfo));
            else
                objAllInfo["LoanInfo"] = joLoanInfo;
        }
    }
}
