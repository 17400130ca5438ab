/*
 * Shows the details of one loan rule and one of its loan options, and first asks for a repayment
 * period when the option offers several. The constructor does all the work. It stores the rule,
 * the option and an optional group member record, then builds the period chooser or skips it. It
 * fills the labels with localized text, either unchanged or passed through Converter.Uni2ZG, then
 * formats the amounts, rates, charges, fines and member counts. Last, it binds the page to a view
 * model built from the rule's zalmenix_id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;

using SellaLor.Util;
using SellaLor.Models;
using SellaLor.Localization;
using SellaLor.ViewModels.Pages;
using SellaLor.Converters;

namespace SellaLor.Pages.ZALMENIX
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZALMENIXLoanRule : ContentPage
	{
		/// <summary>
		/// Created at the very end of the constructor and used as the page's BindingContext.
		/// </summary>
		ZALMENIXLoanRuleViewModel ZALMENIXLoanRuleViewModel;
		/// <summary>
		/// Static, so one list is shared by every instance of this page, and each page whose option
		/// has several periods overwrites it.
		/// </summary>
		public static List<string> periodlst;
		/// <summary>
		/// zalmenix_id is read from the rule and passed to the view model; charge is the service
		/// charge plus the social charge; type holds the interest rate type text, converted when
		/// the display is not unicode.
		/// </summary>
		int zalmenix_id; double charge; string type;
		/// <summary>
		/// Filled in the constructor in one of two parallel branches: taken straight from
		/// TextResources, or passed through Converter.Uni2ZG.
		/// </summary>
		string Waloan, HaveAccount, Choose, OK, Choose_Loan_Type, Rule_alert1, Rule_alert2,
			Rule_alert3, Rule_alert4, With, Are_you_sure_to_choose_this,
			Loan_plan_for_your_group, You_have_chosen_this, to_apply_your_loan,
			Guarantor_Current_Loan, You_cant_choose_this,
			You_have_already_applied_loan_from_this,
			Cant_Apply_Loan_On_This, GroupLoan_NoteMsg, Of, Your_LoanApply,
			Day_Rejected, Please_Try_Again, Next, Day_Remain, Kyohtoke;

		string appliedMFIname = "";
		/// <summary>
		/// Only the exact value "unicode" keeps text unconverted. Any other value sends every label
		/// through Converter.Uni2ZG.
		/// </summary>
		string isZawGyi = GlobalFunction.isZawGyi;
		/// <summary>
		/// These bools are copied from GlobalFunction when the page is created, so later changes to
		/// the globals do not reach this page.
		/// </summary>
		bool loanTypeFlag = GlobalFunction.loan_type_flag,
			selectLoanPlanFlag = GlobalFunction.select_loan_plan_flag,
			loanapplyGrouplistFlag = GlobalFunction.loanapply_grouplist_flag;
		/// <summary>
		/// groupmembercount is copied from GlobalFunction at construction, like the flags above.
		/// </summary>
		int loanoptionid, groupmembercount = GlobalFunction.groupmembercount;
		Loan_Rule LRule; Loan_Option LOption;
		ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
		CustomerGroupMemberModel CGModel;
		JObject userdata = new JObject();
		
		/// <summary>
		/// item2 must not be null, because its optionid and period are read before any check. item3
		/// is null when there is no group member record, and that case leads to the period chooser.
		/// </summary>
		public ZALMENIXLoanRule(Loan_Rule item, Loan_Option item2, CustomerGroupMemberModel item3)
		{
			LRule = item;
			LOption = item2;
			CGModel = item3;
			loanoptionid = Convert.ToInt32(LOption.optionid);

            // Must run before any named XAML element is touched, because it is what assigns those
            // element fields.
            InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			titleLoanName.Text = item.loan_name;
			// Shows the raw period string for now, for example "3,6,12 months". Each branch below
			// overwrites it.
			lblMaturity.Text = LOption.period + " months";
			if (item3 == null)
			{
				// A period of "1" after trimming means a single period, so the chooser is skipped
				// and the maturity is fixed at 1.
				if (LOption.period.Trim() == "1")
				{
                    PeriodLyt.IsVisible = false;
					stkMain.IsVisible = true;
					stkToolbar.IsVisible = true;
                    stkButton.IsVisible = true;
					LRule.loan_type_maturity = 1;
                    lblMaturity.Text = LRule.loan_type_maturity + " months";
				}
				else
				{
					PeriodLyt.IsVisible = true;
                    // For example, "3, 6,12" splits into "3", " 6" and "12". Each piece is trimmed
                    // for the button text.
                    periodlst = LOption.period.Split(',').ToList();

                    var _stkbutton = new StackLayout  {
						Orientation = StackOrientation.Vertical,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};

					foreach(string plist in periodlst){
						var _button = new Button();
						string periodData = plist.Trim();
						_button.BackgroundColor = Color.White;
						_button.CornerRadius = 20;
						_button.HeightRequest = 40;
						_button.Text = periodData + " months";
						// The handler captures the untrimmed plist. Convert.ToInt32 accepts
						// surrounding white space, so " 6" still gives 6. A click records the
						// maturity, hides the chooser and reveals the main content.
						_button.Clicked += async (s, e) =>  
						{
                            LRule.loan_type_maturity = Convert.ToInt32(plist);
				            lblMaturity.Text = LRule.loan_type_maturity + " months";
							PeriodLyt.IsVisible = false;
							stkMain.IsVisible = true;
							stkToolbar.IsVisible = true;
                            stkButton.IsVisible = true;
						};
						_stkbutton.Children.Add(_button);
					}
					// All period buttons go into one vertical stack, which is added to stkPeriod.
					stkPeriod.Children.Add(_stkbutton);
				}
            }
			else
			{
				// With a group member record, its period decides the maturity, and the chooser is
				// never built.
				stkMain.IsVisible = true;
				stkToolbar.IsVisible = true;
				stkButton.IsVisible = true;
                LRule.loan_type_maturity = (decimal)CGModel.period;
				lblMaturity.Text = LRule.loan_type_maturity + " months";
			}

			if (item != null)
			{
				zalmenix_id = Convert.ToInt32(item.zalmenix_id);
				if (isZawGyi == "unicode")
				{
					Title = item.loan_name;
					titleLoanName.Text = item.loan_name;
					lblAddRe.Text = item.additional_requirement;
                    lblSampleAddRe.Text = item.additional_requirement;
					lblLoading.Text = TextResources.Loading;
					ProductDetail.Text = TextResources.Product_Details;
					// Unlike the other branch, this one reads TextResources.LoanType rather than
					// Loan_Type.
					this.LoanType.Text = TextResources.LoanType;
					AmountRange.Text = TextResources.Amount_Range;
					LoanPeriod.Text = TextResources.Loan_Period;
					TotalCharges.Text = TextResources.Total_Charges;
					Repayment.Text = TextResources.Repayment;
					AdditionalRequirements.Text = TextResources.Loan_Requirements;
					Calculator1.Text = TextResources.Calculator;
					Apply1.Text = TextResources.Apply;
					Waloan = TextResources.VelleLin;
					HaveAccount = TextResources.Do_You_have_Vellelin_Acc;
					OK = TextResources.OK;
					InterestRateType.Text = TextResources.Interest_Rate_Type;
					Member.Text = TextResources.Group_Member_Count;
					Choose_Loan_Type = TextResources.Choose_Loan_Type;
					Rule_alert1 = TextResources.Rule_alert1;
					Rule_alert2 = TextResources.Rule_alert2;
					Rule_alert3 = TextResources.Rule_alert3;
					Rule_alert4 = TextResources.Rule_alert4;
					With = TextResources.With;
					Are_you_sure_to_choose_this = TextResources.Are_you_sure_to_choose_this;
					Loan_plan_for_your_group = TextResources.Loan_plan_for_your_group;
					You_have_chosen_this = TextResources.You_have_chosen_this;
					to_apply_your_loan = TextResources.to_apply_your_loan;
					You_cant_choose_this = TextResources.You_cant_choose_this;
					loan_Description_Title.Text = TextResources.Loan_Description;
					You_have_already_applied_loan_from_this = TextResources.You_have_already_applied_loan_from_this;
					Cant_Apply_Loan_On_This = TextResources.Cant_Apply_Loan_On_This;
					GroupLoan_NoteMsg = TextResources.GroupLoan_NoteMsg;
					Choose = TextResources.Choose;
					Of = TextResources.Of;
					lblPeriod.Text = TextResources.Choose_Period;
					Your_LoanApply = TextResources.Your_LoanApply;
					Day_Rejected = TextResources.Day_Rejected;
					Please_Try_Again = TextResources.Please_Try_Again;
					Next = TextResources.Next;
					Day_Remain = TextResources.Day_Remain;
					Guarantor_Current_Loan = TextResources.Guarantor_Current_Loan;
					type = LOption.interestRateType;
					// A true interest_format labels the rate as monthly; false labels it as
					// yearly.
					if (LOption.interest_format)
					{
						InterestRate.Text = TextResources.Interest_Monthly;
					}
					else
					{
						InterestRate.Text = TextResources.Interest_Yearly;
					}
					// Loan type 7 relabels the period and rate type, and replaces the months text
					// in lblMaturity with the PayDay text. It also loads Kyohtoke, which the loan
					// type label reads further down.
					if (item.loan_type == 7)
                    {
						LoanPeriod.Text = TextResources.LoanAdvancePeriod;
                        InterestRateType.Text = TextResources.RateType;
						lblMaturity.Text = TextResources.PayDay;
                        Kyohtoke = TextResources.Kyohtoke;
					}
				}
				else
				{
					// Mirrors the unicode branch one for one. Any string added to one branch needs
					// the same line in the other.
					Title = Converter.Uni2ZG(item.loan_name);
					titleLoanName.Text = Converter.Uni2ZG(item.loan_name);
					lblAddRe.Text = Converter.Uni2ZG(item.additional_requirement);
					lblSampleAddRe.Text = Converter.Uni2ZG(item.additional_requirement);
					lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
					ProductDetail.Text = Converter.Uni2ZG(TextResources.Product_Details);
					this.LoanType.Text = Converter.Uni2ZG(TextResources.Loan_Type);
					AmountRange.Text = Converter.Uni2ZG(TextResources.Amount_Range);
					LoanPeriod.Text = Converter.Uni2ZG(TextResources.Loan_Period);
					TotalCharges.Text = Converter.Uni2ZG(TextResources.Total_Charges);
					Repayment.Text = Converter.Uni2ZG(TextResources.Repayment);
					AdditionalRequirements.Text = Converter.Uni2ZG(TextResources.Loan_Requirements);
					Calculator1.Text = Converter.Uni2ZG(TextResources.Calculator);
					Apply1.Text = Converter.Uni2ZG(TextResources.Apply);
					Waloan = Converter.Uni2ZG(TextResources.VelleLin);
					HaveAccount = Converter.Uni2ZG(TextResources.Do_You_have_Vellelin_Acc);
					OK = Converter.Uni2ZG(TextResources.OK);
					InterestRateType.Text = Converter.Uni2ZG(TextResources.Interest_Rate_Type);
					Member.Text = Converter.Uni2ZG(TextResources.Group_Member_Count);
					Choose_Loan_Type = Converter.Uni2ZG(TextResources.Choose_Loan_Type);
					Rule_alert1 = Converter.Uni2ZG(TextResources.Rule_alert1);
					Rule_alert2 = Converter.Uni2ZG(TextResources.Rule_alert2);
					Rule_alert3 = Converter.Uni2ZG(TextResources.Rule_alert3);
					Rule_alert4 = Converter.Uni2ZG(TextResources.Rule_alert4);
					With = Converter.Uni2ZG(TextResources.With);
					Are_you_sure_to_choose_this = Converter.Uni2ZG(TextResources.Are_you_sure_to_choose_this);
					Loan_plan_for_your_group = Converter.Uni2ZG(TextResources.Loan_plan_for_your_group);
					You_have_chosen_this = Converter.Uni2ZG(TextResources.You_have_chosen_this);
					to_apply_your_loan = Converter.Uni2ZG(TextResources.to_apply_your_loan);
					You_cant_choose_this = Converter.Uni2ZG(TextResources.You_cant_choose_this);
					loan_Description_Title.Text = Converter.Uni2ZG(TextResources.Loan_Description);
					You_have_already_applied_loan_from_this = Converter.Uni2ZG(TextResources.You_have_already_applied_loan_from_this);
					Cant_Apply_Loan_On_This = Converter.Uni2ZG(TextResources.Cant_Apply_Loan_On_This);
					GroupLoan_NoteMsg = Converter.Uni2ZG(TextResources.GroupLoan_NoteMsg);
					Choose = Converter.Uni2ZG(TextResources.Choose);
					Of = Converter.Uni2ZG(TextResources.Of);
					lblPeriod.Text = Converter.Uni2ZG(TextResources.Choose_Period);
					Your_LoanApply = Converter.Uni2ZG(TextResources.Your_LoanApply);
					Day_Rejected = Converter.Uni2ZG(TextResources.Day_Rejected);
					Please_Try_Again = Converter.Uni2ZG(TextResources.Please_Try_Again);
					Next = Converter.Uni2ZG(TextResources.Next);
					Day_Remain = Converter.Uni2ZG(TextResources.Day_Remain);
					Guarantor_Current_Loan = Converter.Uni2ZG(TextResources.Guarantor_Current_Loan);
					type = Converter.Uni2ZG(LOption.interestRateType);
					if (LOption.interest_format)
					{
						InterestRate.Text = Converter.Uni2ZG(TextResources.Interest_Monthly);
					}
					else
					{
						InterestRate.Text = Converter.Uni2ZG(TextResources.Interest_Yearly);
					}
					if (item.loan_type == 7)
                    {
						LoanPeriod.Text = Converter.Uni2ZG(TextResources.LoanAdvancePeriod);
                        InterestRateType.Text = Converter.Uni2ZG(TextResources.RateType);
						lblMaturity.Text = Converter.Uni2ZG(TextResources.PayDay);
                        Kyohtoke = Converter.Uni2ZG(TextResources.Kyohtoke);
					}

				}
				// The description is shown as stored, with no conversion in either branch.
				loan_Description_lbl.Text = item2.loan_description;
				if (selectLoanPlanFlag)
				{
					// When the plan selection flag is set, the apply button shows the Choose text
					// instead of Apply.
					Apply1.Text = Choose;
				}
				// Only an exactly empty string hides the section. A null value does not equal "",
				// so the section stays visible.
				if (item.additional_requirement == "")
				{
					stackAddRe.IsVisible = false;
				}
				// Codes 0 to 4 and 7 are mapped. Any other code leaves lblLoanType with whatever
				// text it already had.
				if (item.loan_type == 0)
				{
					lblLoanType.Text = "Staff Loan";
				}
				else if (item.loan_type == 1)
				{
					lblLoanType.Text = "Staff Group Loan";
				}
				else if (item.loan_type == 2)
				{
					lblLoanType.Text = "SME Loan";
				}
				else if (item.loan_type == 3)
				{
					lblLoanType.Text = "SME Group Loan";
				}
				else if (item.loan_type == 4)
				{
					lblLoanType.Text = "Good Citizen Loan";
				}
                else if (item.loan_type == 7)
                {
					// Kyohtoke is only assigned in the type 7 blocks above, so it is set whenever
					// this branch runs.
					lblLoanType.Text = Kyohtoke;
				}

                // Type 7 hides the total charges row entirely.
                if (item.loan_type == 7)
                {
                    TotalCharges.IsVisible = false;
                    lblCharge.IsVisible = false;
                }
				// "#,#" with the invariant culture adds comma grouping, so 500000 shows as
				// "500,000". A zero bound counts as unset. With min 0 and max 1000000, the text is
				// "1,000,000 kyats (Maximum)"; with both zero, it is "-".
				if ((item.loan_type_amount_min == 0) && (item.loan_type_amount_max == 0))
				{
					lblAmount.Text = "-";
				}
				else if (item.loan_type_amount_min == 0)
				{
					lblAmount.Text = item.loan_type_amount_max.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + " kyats (Maximum)";
				}
				else if (item.loan_type_amount_max == 0)
				{
					lblAmount.Text = item.loan_type_amount_min.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + " kyats (Minimum)";
				}
				else
				{
					lblAmount.Text = "From " + item.loan_type_amount_min.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + " up to "
						+ item.loan_type_amount_max.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + " kyats";
				}

				// An empty installment text shows "-". Otherwise the stored text is shown as is.
				if (item.loan_type_installment == "")
				{
					lblInstallment.Text = "-";
				}
				else
				{
					lblInstallment.Text = item.loan_type_installment;
				}

				// Values up to 100 are shown as a percentage and larger ones as a flat kyat
				// amount. For example, 2.5 gives "2.5 % of loan amount" and 5000 gives "5000
				// kyats".
				if (item.loan_type_interest_rate <= 100)
				{
                    lblAnnualInterest.Text = item.loan_type_interest_rate + " % of loan amount";
				}
				else
				{
                    lblAnnualInterest.Text = item.loan_type_interest_rate + " kyats";
				}

				// The two charges are added before the same 100 threshold is applied. For example,
				// 1 + 0.5 = 1.5 gives "1.5 % of loan amount". A total of 0 shows "-".
				charge = Convert.ToDouble(item.total_charge_service + item.total_charge_social);
				if (charge == 0)
				{
					lblCharge.Text = "-";
				}
				else if (charge <= 100)
				{
					lblCharge.Text = charge + " % of loan amount";
				}
				else
				{
					lblCharge.Text = charge + " kyats";
				}

				// A zero fine hides both the fine row and its separator box. Otherwise the same
				// 100 threshold picks percent or kyats.
				if(item.fines == 0){
                    stackFine.IsVisible = false;
                    boxFine.IsVisible = false;
				}else if(item.fines <= 100){
                    lblFine.Text = item.fines + " % of loan amount";
				}else {
					lblFine.Text = item.fines + " kyats";
				}
                
				lblInterestRateType.Text = type;

				// The member row is hidden if either bound is null. Equal bounds show one number,
				// for example "5 members". Different bounds show a range, for example 3 and 5 give
				// "3 - 5 members".
				if ((item2.min_applicants == null) || (item2.max_applicants == null))
				{
					Member.IsVisible = false;
					lblMember.IsVisible = false;
				}
				else if (item2.min_applicants == item2.max_applicants)
				{
					Member.IsVisible = true;
					lblMember.IsVisible = true;
					lblMember.Text = item2.max_applicants + " members";
				}
				else
				{
					Member.IsVisible = true;
					lblMember.IsVisible = true;
					lblMember.Text = item2.min_applicants + " - " + item2.max_applicants + " members";
				}
			}

            // The button's own text holds the toggle state. The check below compares against this
            // exact literal, so the two strings must stay identical.
            btnAddReReadMore.Text = "Read More...";
            btnAddReReadMore.Clicked += delegate
            {
                if (btnAddReReadMore.Text.Equals("Read More..."))
                {
                    btnAddReReadMore.Text = "Collapse";
                    lblSampleAddRe.IsVisible = false;
                    lblAddRe.IsVisible = true;
                }
                else {
                    btnAddReReadMore.Text = "Read More...";
                    lblSampleAddRe.IsVisible = true;
                    lblAddRe.IsVisible = false;
                }
               
            };

			// Runs after zalmenix_id has been read from the rule, so the view model receives that
			// id.
			BindingContext = ZALMENIXLoanRuleViewModel = new ZALMENIXLoanRuleViewModel(zalmenix_id);
		}
	}
}
