/*
 * Handles the apply button on the loan-rule page and a few small gestures on it.
 * OnClickedApplyLoan works only through App.ExecuteIfConnected and takes one of three paths. With
 * selectLoanPlanFlag set, it checks the group's member count against the chosen option and asks
 * ZALMENIXLoanRuleViewModel to record the plan. Otherwise, a logged-in user is checked through the
 * view model for this zalmenix_id, and the returned status code either explains the refusal or
 * opens EligibilityForm or GroupList. A user who is not logged in is sent to ZALMENIXPhoneCheck or
 * Password. Each result is read from the view model right after the awaited call, and the loading
 * overlay covers the work.
 */
using SellaLor.Models;
using SellaLor.Pages.LoanForm;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class ZALMENIXLoanRule : ContentPage
    {
        async void OnClickedApplyLoan(object sender, EventArgs e)
        {
            try
            {
                await App.ExecuteIfConnected(async () =>
                {
                    loading.IsVisible = true;
                    if (selectLoanPlanFlag)
                    {
                        // Missing limits count as 0, so a plan with neither limit accepts only a
                        // count of 0. For example, min 3 and max 5 accept 4 members and turn down
                        // 2 with the range message.
                        var min = LOption.min_applicants ?? 0;
                        var max = LOption.max_applicants ?? 0;
                        if (groupmembercount >= min && groupmembercount <= max)
                        {
                            var answer = await DisplayAlert(Waloan, LOption.loan_name + " " + Are_you_sure_to_choose_this + " " + Loan_plan_for_your_group, "Yes", "No");
                            // Answering No leaves the lambda before its own hide of the overlay at
                            // the end. The finally below hides it once ExecuteIfConnected returns.
                            if (!answer)
                                return;
                            var groupid = GlobalFunction.ReadAppSetting("groupid");
                            await ZALMENIXLoanRuleViewModel.ExecuteChooseLoanPlanItemsCommand(groupid, zalmenix_id, loanoptionid, LRule.loan_type_maturity);
                            // The outcome is read from the view model after the call rather than
                            // returned by it. A null result shows no message at all.
                            var result = ZALMENIXLoanRuleViewModel.result;
                            if (result != null)
                            {
                                // Only the text "1" counts as success. Success then pops the whole
                                // navigation stack back to its root page.
                                if (result.ToString() == "1")
                                {
                                    await DisplayAlert(Waloan, You_have_chosen_this + " '" + LOption.loan_name + "' " + to_apply_your_loan, OK);
                                    await Navigation.PopToRootAsync();
                                }
                                else
                                    await DisplayAlert(Waloan, "'" + LOption.loan_name + "' " + You_cant_choose_this, OK);
                            }
                        }
                        else if (min == max)
                        {
                            // With equal limits the alert names the single required count. For
                            // example, min and max both 5 with 4 members gives the "exactly 5"
                            // wording.
                            await DisplayAlert(Waloan, Rule_alert1 + " " + min + " " + Rule_alert3 + Rule_alert2, OK);
                        }
                        else
                        {
                            await DisplayAlert(Waloan, Rule_alert1 + " " + min + " " + Rule_alert3 + With + " " + Rule_alert4 + " " + max + " " + Rule_alert3 + Rule_alert2, OK);
                        }
                    }
                    else if (GlobalFunction.ReadAppSetting("IsLogin") == "Yes")
                    {
                        var groupid = GlobalFunction.ReadAppSetting("groupid");
                        var loan = LOption.loan_type;
                        // Convert.ToInt32 gives 0 for a missing setting and throws on non-numeric
                        // text, and the outer catch swallows that exception.
                        var cusid = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
                        FindCurrentLoanModel fc = new FindCurrentLoanModel();
                        await ZALMENIXLoanRuleViewModel.ExecuteFindCurrentLoanItemsCommand(zalmenix_id, cusid, loan, groupid);
                        // When the view model leaves this null, no alert appears and only the
                        // overlay is hidden.
                        fc = ZALMENIXLoanRuleViewModel.findCurrentLoanResult;
                        // When isZawGyi is "unicode", the name is shown as it comes; otherwise it
                        // goes through Converters.Converter.Uni2ZG. Code 7 makes the same choice
                        // for fc.message.
                        if (isZawGyi == "unicode")
                            appliedMFIname = fc?.zalmenix_name;
                        else
                            appliedMFIname = Converters.Converter.Uni2ZG(fc?.zalmenix_name);
                        if (fc != null)
                        {
                            // Code 2 means a loan from this institution already exists. Code 3
                            // means rejected, still waiting fc.remainDate days. Code 6 means a
                            // guarantor has a current loan, code 7 shows the server's own message,
                            // and code 1 means the user may apply. Any other code asks the user to
                            // try again.
                            if (fc.statusCode == 2)
                            {
                                await DisplayAlert(Waloan, appliedMFIname + " " + You_have_already_applied_loan_from_this + " " + LOption.zalmenix_name + " " + Of + " " + LOption.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                            }
                            else if (fc.statusCode == 3)
                            {
                                await DisplayAlert(Waloan, appliedMFIname + " " + Your_LoanApply + " " + LRule.rejectedperiod.ToString() + Day_Rejected + " " + LOption.zalmenix_name + " " + Of + " " + LOption.loan_name + " " + Cant_Apply_Loan_On_This + " " + Next + fc.remainDate.ToString() + Day_Remain, OK);
                            }
                            else if (fc.statusCode == 6)
                            {
                                await DisplayAlert(Waloan, appliedMFIname + " " + Guarantor_Current_Loan + " " + LOption.zalmenix_name + " " + Of + " " + LOption.loan_name + " " + Cant_Apply_Loan_On_This, OK);
                            }
                            else if (fc.statusCode == 7)
                            {
                                if (isZawGyi == "unicode")
                                    await DisplayAlert(Waloan, fc.message, OK);
                                else
                                    await DisplayAlert(Waloan, Converters.Converter.Uni2ZG(fc.message), OK);
                            }
                            else if (fc.statusCode == 1)
                            {
                                // Loan types 0, 2, 4 and 7 always open EligibilityForm, while
                                // types 1 and 3 do so only when loanapplyGrouplistFlag is set.
                                // Every other case, including 1 or 3 without that flag, shows
                                // GroupLoan_NoteMsg and opens GroupList. Each push of
                                // EligibilityForm first sets its static _reLoadEligibleRuleList to
                                // true.
                                if (LOption.loan_type == 0)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else if (LOption.loan_type == 1 && loanapplyGrouplistFlag)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else if (LOption.loan_type == 2)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else if (LOption.loan_type == 3 && loanapplyGrouplistFlag)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else if (LOption.loan_type == 4)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else if (LOption.loan_type == 7)
                                {
                                    EligibilityForm._reLoadEligibleRuleList = true;
                                    await Navigation.PushAsync(new SellaLor.Pages.LoanForm.EligibilityForm(LRule, CGModel));
                                }
                                else
                                {
                                    await DisplayAlert(Waloan, GroupLoan_NoteMsg, OK);
                                    await Navigation.PushAsync(new SellaLor.Pages.GroupLoan.GroupList());
                                }
                            }
                            else
                            {
                                await DisplayAlert(Waloan, Please_Try_Again, OK);
                            }
                        }
                    }
                    else
                    {
                        // Yes opens phone check with the page's userdata, the current rule and a
                        // fresh MFIotp. No opens Password with the current rule.
                        if (await DisplayAlert(Waloan, HaveAccount, "Yes", "No"))
                        {
                            var motp = new MFIotp();
                            await Navigation.PushAsync(new ZALMENIXPhoneCheck(userdata, LRule, motp));
                        }
                        else
                        {
                            await Navigation.PushAsync(new Password(LRule));
                        }
                    }
                    loading.IsVisible = false;
                });
            }
            catch (Exception ex)
            {
                // Errors are swallowed without a message; the user only sees the overlay
                // disappear.
                loading.IsVisible = false;
            }
            finally
            {
                loading.IsVisible = false;
            }
        }
        /// <summary>
        /// TotalY is the distance dragged since the pan began, and only Running updates act on it.
        /// A drag more than 20 units down shows the full text, and more than 20 up goes back to the
        /// sample text. For example, 25 expands, -25 collapses, and anything from -20 to 20 leaves
        /// the state unchanged.
        /// </summary>
        void OnPanUpdatedAddRe(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Running)
            {
                if (e.TotalY > 20)
                {
                    lblAddRe.IsVisible = true;
                    lblSampleAddRe.IsVisible = false;
                    btnAddReReadMore.Text = "Collapse";
                }
                if (e.TotalY < -20)
                {
                    lblAddRe.IsVisible = false;
                    lblSampleAddRe.IsVisible = true;
                    btnAddReReadMore.Text = "Read More...";
                }
            }
        }

        /// <summary>
        /// Goes back one page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        private async void ComingSoon(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ComingSoon());
        }

        /// <summary>
        /// When connected, opens the loan-plan checker for this option and the rule's
        /// loan_type_maturity. Any exception is ignored, and the overlay is hidden once
        /// ExecuteIfConnected returns.
        /// </summary>
        private async void Calculator_Clicked(object sender, EventArgs e)
        {
            try
            {
                await App.ExecuteIfConnected(async () =>
                {
                    loading.IsVisible = true;
                    await Navigation.PushAsync(new ZALMENIXCheckLoanPlan(LOption,LRule.loan_type_maturity));
                    return;
                });
            }
            catch (Exception ex)
            {

            }
            loading.IsVisible = false;

        }
    }

}
