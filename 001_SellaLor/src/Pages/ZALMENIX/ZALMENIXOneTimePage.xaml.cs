/*
 * Verifies a six-digit one-time code typed into six boxes, then sends the user on to the next step
 * of login, registration or loan application. It picks one of three verification calls from the
 * stored IsLogin and forgetpass settings and maps the returned code to an alert. On success it
 * saves the phone and code as the password and builds a StatusCheckViewModel. The "Registered" and
 * "UnRegistered" statuses then lead to password reset, the main page, loan submission or loan
 * eligibility pages, or registration, depending on Transfer.zalmenix_id, objAllInfo and
 * Transfer.loan_type. The inputs are disabled at the start and re-enabled at the end of the try
 * block or in the catch.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Models.Local;
using SellaLor.Pages.GroupLoan;
using SellaLor.Pages.LoanForm;
using SellaLor.Services.ZALMENIXOne_Time_Password;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SellaLor.Pages.RequestPassword;
using SellaLor.ViewModels.Pages;
using Plugin.LatestVersion;
using Plugin.Messaging;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class ZALMENIXOneTimePage : ContentPage
    {
        /// <summary>
        /// Runs when the code is submitted. Because the handler is async void, an exception it lets
        /// escape could not be awaited by the caller, so the outer try/catch turns any failure into
        /// an alert and restores the inputs.
        /// </summary>
        async void ON_GetOTP(object sender, EventArgs e)
        {
            try
            {
                // phone1 becomes the stored phone on success, and Forgetpass is read again before
                // navigation. These settings come from storage, not from the page.
                phone1 = GlobalFunction.ReadAppSetting("phone1");
                string islogin = GlobalFunction.ReadAppSetting("IsLogin");
                Forgetpass = GlobalFunction.ReadAppSetting("forgetpass");
                // A new view model is made on each submit, and its otpresult is read right after
                // the awaited command, so no result carries over from an earlier attempt.
                SMSview = new MFISMSViewModel();
                // The button and the six boxes are locked while the checks run, so a second tap or
                // an edit cannot start another verification. They are unlocked again in the common
                // block after the try body.
                apply.IsEnabled = false;
                OTP1.IsEnabled = false;
                OTP2.IsEnabled = false;
                OTP3.IsEnabled = false;
                OTP4.IsEnabled = false;
                OTP5.IsEnabled = false;
                OTP6.IsEnabled = false;
                // C# string concatenation treats a null Text as empty, so unfilled boxes add
                // nothing. Only the total length is checked: four filled boxes give length 4 and
                // the wrong-code alert, and a box holding two digits can still make a total of 6.
                string otpcode = OTP1.Text + OTP2.Text + OTP3.Text + OTP4.Text + OTP5.Text + OTP6.Text;
                if (otpcode.Length <= 0)
                {
                    await DisplayAlert(Waloan, EnterOTP, OK);
                }
                else if (otpcode.Length != 6)
                {
                    // Any non-empty length other than 6, such as a five-digit entry, is rejected
                    // before a server call is made.
                    await DisplayAlert(Waloan, WrongOTP, OK);
                }
                else if (otpcode.Length == 6)
                {
                    // If the command leaves otpresult as "" or any value other than 1 to 4, no
                    // branch below matches and the handler falls through to unlocking the inputs
                    // without an alert.
                    string result = "";
                    // IsLogin is checked first, so when both IsLogin and forgetpass are "Yes", the
                    // change-phone check is used. When neither is "Yes", the phone-registration
                    // check runs.
                    if (islogin == "Yes")
                    {
                        await SMSview.ExecuteOTPChangePhoneCommand(customerId, otpcode);
                        result = SMSview.otpresult;
                    }
                    else if (Forgetpass == "Yes")
                    {
                        await SMSview.ExecuteOTPForgetPasswordCommand(customerId, otpcode);
                        result = SMSview.otpresult;
                    }
                    else
                    {
                        await SMSview.ExecuteOTPCheckPhoneRegisterCommand(customerId, otpcode);
                        result = SMSview.otpresult;
                    }
                    // The verification result codes map as follows: "2" is a wrong code, "3" asks
                    // the user to retry, "4" means the code is outside its allowed time, and only
                    // "1" continues.
                    if (result == "2")
                    {
                        await DisplayAlert(Waloan, WrongOTP, OK);
                    }
                    else if (result == "3")
                    {
                        await DisplayAlert(Waloan, Please_Try_Again, OK);
                    }
                    else if (result == "4")
                    {
                        await DisplayAlert(Waloan, OTP_OutofRangeTime, OK);
                    }
                    else if (result == "1")
                    {
                        // The verified code itself is used as the password in the login model. The
                        // ischange flag is taken from OTPReal.
                        string newotp = otpcode;
                        string ischange = OTPReal.ischange;
                        MFIotp login = new MFIotp
                        {
                            phone = phone1,
                            password = newotp,
                            ischange = ischange
                        };
                        // The phone and code are written to app settings before the status check.
                        // They are saved to disk only later, by SavePropertiesAsync in the
                        // Registered or UnRegistered branch.
                        GlobalFunction.WriteAppSetting("phone", phone1);
                        GlobalFunction.WriteAppSetting("password", newotp);
                        // status is read straight after construction with no await in between, so
                        // it reflects only what the constructor has set. Only "Registered" and
                        // "UnRegistered" are handled, and any other value goes straight to
                        // unlocking the inputs.
                        this.BindingContext = StatusCheckView = new StatusCheckViewModel(login);
                        string status = StatusCheckView.status;
                        if (status == "Registered")
                        {
                            // forgetpass is read again here, so the value in storage at this point
                            // decides between the password-reset page and the main page.
                            Forgetpass = GlobalFunction.ReadAppSetting("forgetpass");
                            // When Transfer.zalmenix_id is 0, no loan flow is continued. The user
                            // goes either to the password request page or back to the main page.
                            if (Transfer.zalmenix_id == 0)
                            {
                                if (Forgetpass == "Yes")
                                {
                                    await Navigation.PushAsync(new RequestPasswordPage());

                                }
                                else
                                {
                                    string islogin2 = GlobalFunction.ReadAppSetting("IsLogin");
                                    // Builds the user-level menu groups into a fresh AppMenu
                                    // before the user is marked as logged in.
                                    MenuPage menu = new MenuPage(new RootPage());
                                    AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                    menu.CreateUserLevelMenu1(AppMenu);
                                    GlobalFunction.WriteAppSetting("IsLogin", "Yes");
                                    PasswordService = new ZALMENIXOne_Time_PasswordService();

                                    // The cast throws InvalidCastException if the main page is not
                                    // a MasterDetailPage, and the outer catch shows it. Otherwise
                                    // the Detail is replaced by a new navigation page on MainPage,
                                    // using the BgColor resource.
                                    var masterPage = (MasterDetailPage)Application.Current.MainPage;
                                    Navigation.PopToRootAsync();
                                    masterPage.Detail = new CRMNavigationPage(new MainPage(), (Color)Application.Current.Resources["BgColor"]);

                                }
                            }
                            else
                            {
                                // With a non-zero zalmenix_id the user is logged in here too, and
                                // then either the collected loan data is submitted or current
                                // loans are checked.
                                string islogin3 = GlobalFunction.ReadAppSetting("IsLogin");
                                MenuPage menu = new MenuPage(new RootPage());
                                AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                menu.CreateUserLevelMenu1(AppMenu);
                                GlobalFunction.WriteAppSetting("IsLogin", "Yes");
                                PasswordService = new ZALMENIXOne_Time_PasswordService();
                                // When objAllInfo is present, the collected application is
                                // submitted at once. When it is null, the existing-loan check runs
                                // and then the loan pages open.
                                if (objAllInfo != null)
                                {
                                    try
                                    {
                                        // The application data is wrapped under a "FinalObject"
                                        // property and sent together with zalmenix_id. The reply
                                        // is used dynamically, so a missing "data" or "statuscode"
                                        // throws into the inner catch.
                                        JObject objCheckLoan = new JObject();
                                        objCheckLoan.Add(new JProperty("FinalObject", objAllInfo));
                                        dynamic result1 = await LoanApplyService.AddCustomerLoan(objCheckLoan, zalmenix_id);
                                        // Submission codes: "1" is success, "3" is the QRWrong
                                        // message, "4" means already applied, "5" means recently
                                        // rejected, "6" is the guarantor message and "7" is a
                                        // server message. Any other code is a generic failure.
                                        if (result1["data"]["statuscode"].ToString() == "1")
                                        {
                                            if (isZawGyi == "unicode")
                                            {
                                                await DisplayAlert(Waloan, (loanPlanName) + (YouHaveApplied), OK);
                                            }
                                            else
                                            {
                                                await DisplayAlert(Waloan, ((loanPlanName) + (YouHaveApplied)), OK);
                                            }
                                            // On success the inputs are unlocked before popping to
                                            // the root page, because the code after the pop is not
                                            // reached until navigation has finished.
                                            apply.IsEnabled = true;
                                            loading.IsVisible = false;
                                            OTP1.IsEnabled = true;
                                            OTP2.IsEnabled = true;
                                            OTP3.IsEnabled = true;
                                            OTP4.IsEnabled = true;
                                            OTP5.IsEnabled = true;
                                            OTP6.IsEnabled = true;
                                            await Navigation.PopToRootAsync();
                                        }
                                        else if (result1["data"]["statuscode"].ToString() == "3")
                                        {
                                            await DisplayAlert(Waloan, QRWrong, OK);
                                        }
                                        else if (result1["data"]["statuscode"].ToString() == "4")
                                        {
                                            // The message joins appliedMFIname with
                                            // Transfer.zalmenix_name and Transfer.loan_name.
                                            // appliedMFIname keeps whatever value it already
                                            // holds, since this branch does not set it.
                                            await DisplayAlert(Waloan, appliedMFIname + " " + You_have_already_applied_loan_from_this + " " + Transfer.zalmenix_name + " " + Of + " " + Transfer.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                                        }
                                        else if (result1["data"]["statuscode"].ToString() == "5")
                                        {
                                            // The rejection message combines
                                            // Transfer.rejectedperiod with Day_Rejected and
                                            // result1.remainDate with Day_Remain, for example "30"
                                            // and "12" placed before those suffixes.
                                            await DisplayAlert(Waloan, appliedMFIname + " " + Your_LoanApply + " " + Transfer.rejectedperiod + Day_Rejected + " " + Transfer.zalmenix_name + " " + Of + " " + loanPlanName + " " + Cant_Apply_Loan_On_This + " " + Next + result1.remainDate + Day_Remain, OK);
                                        }
                                        else if (result1["data"]["statuscode"].ToString() == "6")
                                        {
                                            await DisplayAlert(Waloan, appliedMFIname + " " + Guarantor_Current_Loan + " " + Transfer.zalmenix_name + " " + Of + " " + Transfer.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                                        }
                                        else if (result1["data"]["statuscode"].ToString() == "7")
                                        {
                                            // The server's own message is shown as is for
                                            // "unicode" and is otherwise passed through
                                            // Converter.Uni2ZG first.
                                            if (isZawGyi == "unicode")
                                            {
                                                await DisplayAlert(Waloan, result1["data"]["message"].ToString(), OK);
                                            }
                                            else
                                            {
                                                await DisplayAlert(Waloan, Converter.Uni2ZG(result1["data"]["message"].ToString()), OK);
                                            }
                                        }
                                        else
                                        {
                                            // For an unknown code, the back button is also hidden
                                            // on this page after the failure alert.
                                            await DisplayAlert(Waloan, FailToApplyLoan, OK);
                                            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                                            apply.IsEnabled = true;
                                            loading.IsVisible = false;
                                            OTP1.IsEnabled = true;
                                            OTP2.IsEnabled = true;
                                            OTP3.IsEnabled = true;
                                            OTP4.IsEnabled = true;
                                            OTP5.IsEnabled = true;
                                            OTP6.IsEnabled = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed submission or a malformed reply is shown as
                                        // FailToApplyLoan here, so it does not reach the outer
                                        // catch.
                                        string msg = ex.Message;
                                        await DisplayAlert(Waloan, FailToApplyLoan, OK);
                                    }
                                    // Unlocks the inputs after every submission outcome, including
                                    // the ones that only showed an alert.
                                    apply.IsEnabled = true;
                                    loading.IsVisible = false;
                                    OTP1.IsEnabled = true;
                                    OTP2.IsEnabled = true;
                                    OTP3.IsEnabled = true;
                                    OTP4.IsEnabled = true;
                                    OTP5.IsEnabled = true;
                                    OTP6.IsEnabled = true;
                                }
                                else
                                {
                                    apply.IsEnabled = true;
                                    loading.IsVisible = false;
                                    OTP1.IsEnabled = true;
                                    OTP2.IsEnabled = true;
                                    OTP3.IsEnabled = true;
                                    OTP4.IsEnabled = true;
                                    OTP5.IsEnabled = true;
                                    OTP6.IsEnabled = true;
                                    // The stored groupid and Transfer.loan_type are passed to the
                                    // current-loan lookup.
                                    string getgwID = GlobalFunction.ReadAppSetting("groupid");
                                    long loanTypeId = Transfer.loan_type;
                                    FindCurrentLoanModel finalResult = new FindCurrentLoanModel();
                                    // Loan type 7 skips the lookup and is treated as statusCode 1,
                                    // so it goes straight to the eligibility form.
                                    if (loanTypeId != 7)
                                    {
                                        // This is a call on ZALMENIXLoanRuleViewModel, and its
                                        // outcome is read afterwards from findCurrentLoanResult.
                                        await ZALMENIXLoanRuleViewModel.ExecuteFindCurrentLoanItemsCommand(zalmenix_id, customerId, loanTypeId, getgwID);
                                        finalResult = ZALMENIXLoanRuleViewModel.findCurrentLoanResult;
                                        if (isZawGyi == "unicode")
                                        {
                                            // The null-conditional operator gives a null name when
                                            // the lookup result is null, and Uni2ZG is applied
                                            // only for the non-unicode setting.
                                            appliedMFIname = finalResult?.zalmenix_name;
                                        }
                                        else
                                        {
                                            appliedMFIname = (Converter.Uni2ZG(finalResult?.zalmenix_name));
                                        }
                                    }
                                    else
                                    {
                                        finalResult.statusCode = 1;
                                    }
                                    // A null lookup result shows nothing, and the handler falls
                                    // through to the common unlock.
                                    if (finalResult != null)
                                    {
                                        // These lookup codes differ from the submission codes: 2
                                        // means already applied, 6 is the guarantor case, 3 is a
                                        // rejection with remainDate, and 1 allows applying. Any
                                        // other code asks the user to retry.
                                        if (finalResult.statusCode == 2)
                                        {
                                            await DisplayAlert(Waloan, appliedMFIname + " " + You_have_already_applied_loan_from_this + " " + Transfer.zalmenix_name + " " + Of + " " + loanPlanName + " " + Cant_Apply_Loan_On_This, OK);
                                        }
                                        else if (finalResult.statusCode == 6)
                                        {
                                            await DisplayAlert(Waloan, appliedMFIname + " " + Guarantor_Current_Loan + " " + Transfer.zalmenix_name + " " + Of + " " + loanPlanName + " " + Cant_Apply_Loan_On_This, OK);
                                        }
                                        else if (finalResult.statusCode == 3)
                                        {
                                            await DisplayAlert(Waloan, appliedMFIname + " " + Your_LoanApply + " " + Transfer.rejectedperiod + Day_Rejected + " " + Transfer.zalmenix_name + " " + Of + " " + loanPlanName + " " + Cant_Apply_Loan_On_This + " " + Next + finalResult.remainDate + Day_Remain, OK);
                                        }
                                        else if (finalResult.statusCode == 1)
                                        {
                                            // Loan types 1 and 3 show the group-loan note and open
                                            // the group list. Every other type opens the
                                            // eligibility form.
                                            if (Transfer.loan_type == 1 || Transfer.loan_type == 3)
                                            {
                                                await DisplayAlert(Waloan, GroupLoan_NoteMsg, OK);
                                                await Navigation.PushAsync(new GroupList());
                                            }
                                            else
                                            {
                                                // The reload flag is set before the form is created,
                                                // so the new form reloads its rule list.
                                                EligibilityForm._reLoadEligibleRuleList = true;
                                                await Navigation.PushAsync(new EligibilityForm(Transfer, null));
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlert(Waloan, Please_Try_Again, OK);
                                        }
                                    }
                                }
                            }
                            // Saves Application.Properties so that the settings written above,
                            // such as IsLogin, phone and password, persist.
                            await Application.Current.SavePropertiesAsync();
                        }
                        else if (status == "UnRegistered")
                        {
                            // Registration happens only when there is no collected loan data. With
                            // objAllInfo present, an unregistered user only gets the inputs
                            // unlocked.
                            if (objAllInfo == null)
                            {
                                loading.IsVisible = false;
                                apply.IsEnabled = true;
                                OTP1.IsEnabled = true;
                                OTP2.IsEnabled = true;
                                OTP3.IsEnabled = true;
                                OTP4.IsEnabled = true;
                                OTP5.IsEnabled = true;
                                OTP6.IsEnabled = true;
                                // CustomerId is added only when the lookup gives null, so an
                                // existing value is kept.
                                if (UserInfo["CustomerId"] == null)
                                {
                                    UserInfo.Add("CustomerId", customerId);
                                }
                                // resultStatus "1" means the registration succeeded. Any other
                                // value shows SaveNotSuccess.
                                await StatusCheckView.ExecuteRegisterCommand(UserInfo);
                                if (StatusCheckView.resultStatus == "1")
                                {
                                    GlobalFunction.WriteAppSetting("IsLogin", "Yes");
                                    // After registering, a non-zero zalmenix_id continues into the
                                    // same group-list or eligibility path as a registered user.
                                    if (Transfer.zalmenix_id != 0)
                                    {

                                        MenuPage menu = new MenuPage(new RootPage());
                                        AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                        menu.CreateUserLevelMenu1(AppMenu);
                                        if (Transfer.loan_type == 1 || Transfer.loan_type == 3)
                                        {
                                            await DisplayAlert(Waloan, GroupLoan_NoteMsg, OK);
                                            await Navigation.PushAsync(new GroupList());
                                        }
                                        else
                                        {
                                            EligibilityForm._reLoadEligibleRuleList = true;
                                            await Navigation.PushAsync(new EligibilityForm(Transfer, null));
                                        }
                                    }
                                    else
                                    {
                                        MenuPage menu = new MenuPage(new RootPage());
                                        AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                        menu.CreateUserLevelMenu1(AppMenu);

                                        // With no zalmenix_id, the user sees a success message and
                                        // is returned to a new main page inside the master-detail
                                        // shell.
                                        await DisplayAlert(Waloan, SaveSuccess + " " + YouCanNowLoanApply, OK);


                                        var masterPage = (MasterDetailPage)Application.Current.MainPage;
                                        await Navigation.PopToRootAsync();
                                        masterPage.Detail = new CRMNavigationPage(new MainPage(), (Color)Application.Current.Resources["BgColor"]);
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(Waloan, SaveNotSuccess, OK);
                                }
                            }
                            else
                            {
                                loading.IsVisible = false;
                                apply.IsEnabled = true;
                                OTP1.IsEnabled = true;
                                OTP2.IsEnabled = true;
                                OTP3.IsEnabled = true;
                                OTP4.IsEnabled = true;
                                OTP5.IsEnabled = true;
                                OTP6.IsEnabled = true;
                            }
                            // Saves the IsLogin flag and the phone and password settings written
                            // earlier.
                            await Application.Current.SavePropertiesAsync();
                        }
                    }
                }
                // This is the common exit for every non-throwing path: the loading indicator is
                // hidden and the inputs are unlocked, even after navigation has moved to another
                // page.
                loading.IsVisible = false;
                apply.IsEnabled = true;
                OTP1.IsEnabled = true;
                OTP2.IsEnabled = true;
                OTP3.IsEnabled = true;
                OTP4.IsEnabled = true;
                OTP5.IsEnabled = true;
                OTP6.IsEnabled = true;
                otpcode = null;
            }
            catch (Exception ex)
            {
                // The raw exception message is shown to the user, and then the inputs are unlocked
                // in the same way as the normal exit.
                await DisplayAlert(Waloan, ex.Message, OK);
                loading.IsVisible = false;
                apply.IsEnabled = true;
                OTP1.IsEnabled = true;
                OTP2.IsEnabled = true;
                OTP3.IsEnabled = true;
                OTP4.IsEnabled = true;
                OTP5.IsEnabled = true;
                OTP6.IsEnabled = true;
            }
        }
    }
}
