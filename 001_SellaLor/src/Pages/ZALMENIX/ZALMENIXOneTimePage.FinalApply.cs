/*
 * Handles the final "apply" tap on the one-time-code page. It joins the six code boxes into one
 * string, has a fresh MFISMSViewModel check it against customerId, and sends the loan only if that
 * check returns "1". The loan is sent by wrapping objAllInfo and posting it through
 * LoanApplyService.AddCustomerLoan with zalmenix_id. Each server status code gets its own alert,
 * built from localized strings and Transfer values. The entry controls are turned off for the call
 * and turned back on along every exit path, including the catch.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class ZALMENIXOneTimePage : ContentPage
    {
        async void FinalApply_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // A new view model on each tap means otpresult reflects only this tap's check.
                SMSview = new SellaLor.ViewModels.Pages.MFISMSViewModel();
                // The button and all six boxes are disabled so the code cannot be edited or sent
                // twice while the awaits run.
                apply.IsEnabled = false;
                OTP1.IsEnabled = false;
                OTP2.IsEnabled = false;
                OTP3.IsEnabled = false;
                OTP4.IsEnabled = false;
                OTP5.IsEnabled = false;
                OTP6.IsEnabled = false;

                // Each box holds one digit, so "1"+"2"+"3"+"4"+"5"+"6" gives "123456". In C#, a
                // null Text adds nothing to the string, so one empty box gives length 5 and the
                // wrong-code alert.
                string otpcode = OTP1.Text + OTP2.Text + OTP3.Text + OTP4.Text + OTP5.Text + OTP6.Text;
                string otpmatch = "";
                if (otpcode.Length <= 0)
                {
                    await DisplayAlert(Waloan, EnterOTP, OK);
                }
                else
                {
                    if(otpcode.Length != 6)
                    {
                        await DisplayAlert(Waloan, WrongOTP, OK);
                    }
                    else
                    {
                        if (otpcode.Length == 6)
                        {
                            // The result is read back from otpresult after the await, not from a
                            // return value.
                            await SMSview.ExecuteOTPCheckPhoneRegisterCommand(customerId, otpcode);
                            otpmatch = SMSview.otpresult;
                            // The result codes are "2" wrong code, "3" retry, "4" outside the time
                            // window and "1" verified. Any other value shows no alert and falls
                            // through to re-enabling the controls.
                            if (otpmatch == "2")
                            {
                                await DisplayAlert(Waloan, WrongOTP, OK);
                            }                          
                            else if (otpmatch == "3")
                            {
                                await DisplayAlert(Waloan, Please_Try_Again, OK);
                            }
                            else if (otpmatch == "4")
                            {
                                await DisplayAlert(Waloan, OTP_OutofRangeTime, OK);
                                             
                            }
                            else if(otpmatch == "1")
                            {
                                try
                                {
                                    var s = new JObject();
                                    // The whole application object is sent nested under the single
                                    // key "FinalObject".
                                    s.Add(new JProperty("FinalObject", objAllInfo));
                                    var applyloan = await LoanApplyService.AddCustomerLoan(s, zalmenix_id);
                                    dynamic stuff = applyloan;
                                    // Each branch reads data.statuscode again from the dynamic
                                    // response; a missing "data" node throws into the inner catch.
                                    if (stuff["data"]["statuscode"].ToString() == "1")
                                    {
                                        if(isZawGyi == "unicode")
                                        {
                                            await DisplayAlert(Waloan, loanPlanName + YouHaveApplied, OK);
                                        }
                                        else
                                        {
                                            await DisplayAlert(Waloan, loanPlanName + YouHaveApplied, OK);
                                        }
                                        
                                        // Only a statuscode of "1" leaves the page, returning to
                                        // the navigation root after the alert is dismissed.
                                        await Navigation.PopToRootAsync();
                                    }
                                    else
                                    if (stuff["data"]["statuscode"].ToString() == "3")
                                    {
                                        await DisplayAlert(Waloan, QRWrong, OK);
                                    }
                                    else
                                    if (stuff["data"]["statuscode"].ToString() == "4")
                                    {
                                        // Status "4" builds its message from appliedMFIname and
                                        // the Transfer names, separated by single spaces.
                                        await DisplayAlert(Waloan, appliedMFIname + " " + You_have_already_applied_loan_from_this + " " + Transfer.zalmenix_name + " " + Of + " " + Transfer.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                                    }
                                    else
                                    if (stuff["data"]["statuscode"].ToString() == "5")
                                    {
                                        // remainDate is read as a top-level member of the
                                        // response, not from under "data", unlike the other fields
                                        // used here.
                                        await DisplayAlert(Waloan, appliedMFIname + " " + Your_LoanApply + " " + Transfer.rejectedperiod.ToString() + Day_Rejected + " " + Transfer.zalmenix_name + " " + Of + " " + loanPlanName + " " + Cant_Apply_Loan_On_This + " " + Next + stuff.remainDate + Day_Remain, OK);
                                    }
                                    else
                                    if (stuff["data"]["statuscode"].ToString() == "6")
                                    {
                                        await DisplayAlert(Waloan, appliedMFIname + " " + Guarantor_Current_Loan + " " + Transfer.zalmenix_name + " " + Of + " " + Transfer.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                                    }
                                    else
                                    if (stuff["data"]["statuscode"].ToString() == "7")
                                    {
                                        // Status "7" shows the server's own message. It is passed
                                        // through Converter.Uni2ZG unless isZawGyi is "unicode".
                                        if (isZawGyi == "unicode")
                                        {
                                            await DisplayAlert(Waloan, stuff["data"]["message"].ToString(), OK);
                                        }
                                        else
                                        {
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(stuff["data"]["message"].ToString()), OK);
                                        }
                                        
                                    }
                                    else
                                    {
                                        // For any unlisted status, a filenameext in the response
                                        // names the failed file; otherwise the generic failure
                                        // text is used.
                                        if (stuff["data"]["filenameext"] != null)
                                        {
                                            await DisplayAlert(Waloan, "Fail to upload " + stuff["data"]["filenameext"].ToString() + ".", OK);
                                        }
                                        else
                                        {
                                            await DisplayAlert(Waloan, FailToApplyLoan, OK);
                                        }

                                        // The back button is hidden only after this
                                        // unlisted-status failure.
                                        NavigationPage.SetHasBackButton(this, false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An error while sending or reading the loan response is
                                    // captured here and not shown; control continues to the
                                    // re-enable steps below.
                                    var mes = ex.Message;

                                }
                            }
                            // This runs after every verification outcome, success included, before
                            // the outer re-enable below.
                            FinalApply.IsEnabled = true;
                            OTP1.IsEnabled = true;
                            OTP2.IsEnabled = true;
                            OTP3.IsEnabled = true;
                            OTP4.IsEnabled = true;
                            OTP5.IsEnabled = true;
                            OTP6.IsEnabled = true;
                            loading.IsVisible = false;
                        }
                        else
                        {
                            await DisplayAlert(Waloan, WrongPassword, OK);
                        }
                    }                  
                }
                // This is reached on every non-throwing path, including the empty and wrong-length
                // cases, so the spinner is hidden and the boxes become editable again.
                loading.IsVisible = false;


                FinalApply.IsEnabled = true;
                OTP1.IsEnabled = true;
                OTP2.IsEnabled = true;
                OTP3.IsEnabled = true;
                OTP4.IsEnabled = true;
                OTP5.IsEnabled = true;
                OTP6.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // An exception anywhere above lands here, so the page never stays locked with its
                // controls disabled.
                FinalApply.IsEnabled = true;
                OTP1.IsEnabled = true;
                OTP2.IsEnabled = true;
                OTP3.IsEnabled = true;
                OTP4.IsEnabled = true;
                OTP5.IsEnabled = true;
                OTP6.IsEnabled = true;
                loading.IsVisible = false;
            }
        }

    }
}
