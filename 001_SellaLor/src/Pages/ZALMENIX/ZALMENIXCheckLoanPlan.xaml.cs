/*
 * Shows one loan option's terms and lets the user work out its repayments. The constructor fills
 * the labels with localized text, converted with Converter.Uni2ZG unless the font setting is
 * "unicode". It then formats the allowed amount range and the interest rate, works out the number
 * of payments, and creates the view model that becomes the page's binding context. The Reset and
 * Calculate buttons run the view model's commands, and Calculate copies its totals into the
 * summary labels. A third button shows or hides the repayment list, and each handler writes any
 * exception to the console.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using SellaLor.ViewModels.Pages;
using SellaLor.Util;
using System.Globalization;
using SellaLor.Converters;

namespace SellaLor.Pages.ZALMENIX
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZALMENIXCheckLoanPlan : ContentPage
	{
		CheckLoanPlanViewModel CheckLoanPlanViewModel;
		Loan_Option LOption;
		/// <summary>
		/// Localized words set in the constructor and used to build the range and payment-count
		/// text.
		/// </summary>
		string min_amount, max_amount, times, kyats, max, min;
		string perMonth, perAnnual;
		/// <summary>
		/// Period is the constructor's period, and frequency is the number of payments it yields.
		/// </summary>
		Decimal Period, frequency;

		/// <summary>
		/// Read once when the page is built, and only the value "unicode" leaves resource text
		/// unconverted.
		/// </summary>
		string isZawGyi = GlobalFunction.isZawGyi;

		public ZALMENIXCheckLoanPlan (Loan_Option item, decimal period)
		{
			InitializeComponent ();
			LOption = item;
			Title = LOption.loan_name;
			Period = period;
			// For example, a period of 12 with option frequency 1 gives 12 payments, and with
			// frequency 5 it gives the decimal 2.4.
			frequency = period / Convert.ToDecimal(LOption.frequency);

			try
			{
                if (LOption != null)
                {
                    if (isZawGyi == "unicode")
                    {
						labelRange.Text = Localization.TextResources.Amount;
						labelKyat.Text = Localization.TextResources.Kyats;
						btnReset.Text = Localization.TextResources.Reset;
						btnCalculate.Text = Localization.TextResources.Search;
						times = Localization.TextResources.Amount_Of_Times;
						loan_amount.Placeholder = Localization.TextResources.Enter_Loan_Amount;
						kyats = Localization.TextResources.Kyats;
						max = Localization.TextResources.Maximum;
						min = Localization.TextResources.Minimum;
                        lblInterestRate.Text = Localization.TextResources.Interest_rate;
                        perMonth = Localization.TextResources.By_Month;
                        perAnnual = Localization.TextResources.By_Year;
						labelRepayment.Text = Localization.TextResources.Loan_Repayment;
						labelTotalInterest.Text = Localization.TextResources.TotalInterest + " :";
						labelTotalRepayment.Text = Localization.TextResources.TotalRepayment + " :";
						disclaimerMsg.Text = Localization.TextResources.Calculator_Msg;
					}
					else
					{
						labelRange.Text = Converter.Uni2ZG(Localization.TextResources.Amount);
						labelKyat.Text = Converter.Uni2ZG(Localization.TextResources.Kyats);
						btnReset.Text = Converter.Uni2ZG(Localization.TextResources.Reset);
						btnCalculate.Text = Converter.Uni2ZG(Localization.TextResources.Search);
						times = Converter.Uni2ZG(Localization.TextResources.Amount_Of_Times);
						loan_amount.Placeholder = Converter.Uni2ZG(Localization.TextResources.Enter_Loan_Amount);
						kyats = Converter.Uni2ZG(Localization.TextResources.Kyats);
						max = Converter.Uni2ZG(Localization.TextResources.Maximum);
						min = Converter.Uni2ZG(Localization.TextResources.Minimum);
                        lblInterestRate.Text = Converter.Uni2ZG(Localization.TextResources.Interest_rate);
                        perMonth = Converter.Uni2ZG(Localization.TextResources.By_Month);
                        perAnnual = Converter.Uni2ZG(Localization.TextResources.By_Year);
						labelRepayment.Text = Converter.Uni2ZG(Localization.TextResources.Loan_Repayment);
						labelTotalInterest.Text = Converter.Uni2ZG(Localization.TextResources.TotalInterest) + " :";
						labelTotalRepayment.Text = Converter.Uni2ZG(Localization.TextResources.TotalRepayment) + " :";
						disclaimerMsg.Text = Converter.Uni2ZG(Localization.TextResources.Calculator_Msg);
					}

					// The "#,#" format adds comma grouping, so 500000 becomes "500,000", while 0
					// formats as an empty string.
					min_amount = LOption.min_amount.ToString("#,#", CultureInfo.InvariantCulture);
					max_amount = LOption.max_amount.ToString("#,#", CultureInfo.InvariantCulture);

                    // Both zeros are tested first, so each later single-zero branch means only the
                    // other bound is set.
                    if (LOption.min_amount == 0 && LOption.max_amount == 0) //min and max 0 mean unlimited
                    {
                        lblAmountRange.Text = "";
                    }else if(LOption.min_amount == 0) //only max set, EX. max 500,000
					{
						lblAmountRange.Text = "[" + max_amount + " " + kyats + "(" + max +")]";
                    }else if (LOption.max_amount == 0) //only min set, EX. min 60,000
                    {
						lblAmountRange.Text = "[" + min_amount + " " + kyats + "(" + min + ")]";
                    }else{
						// For example, min 60000 and max 500000 give "(60,000 <kyats> - 500,000
						// <kyats>)", where <kyats> is the localized word.
						lblAmountRange.Text = "(" + min_amount + " " + kyats + " - " + max_amount + " " + kyats + ")";
					}
                       

                    // An interest_format of 1 gets the per-month label, and any other number gets
                    // the per-year label; a non-numeric value throws and is caught below.
                    if (Convert.ToInt32(LOption.interest_format) == 1)
                    {
						interestRate.Text = LOption.interest_rate.ToString() + "%" + " (" + perMonth + ")";
					}
					else
					{
						interestRate.Text = LOption.interest_rate.ToString() + "%" + " (" + perAnnual + ")";
					}
                    
                    // Both labels show the same count with the localized suffix, such as "12"
                    // followed by that suffix.
                    lblNoPay.Text = frequency.ToString() + times;
                    lblNoOfPay.Text = frequency.ToString() + times;

                }

				// This is created last, after the labels, so if an earlier step throws it stays
				// null, and the handlers' calls on it then throw inside their try blocks.
				BindingContext = CheckLoanPlanViewModel = new CheckLoanPlanViewModel(this, LOption, Period);
			}
			catch (Exception er)
			{
				Console.WriteLine(er.Message);
			}

		}

		void OnResetClicked(object sender, EventArgs e)
		{
			try
			{
				// The entry is cleared before the command resets the view model's own state.
				loan_amount.Text = "";
				CheckLoanPlanViewModel.Reset.Execute(null);
			}
			catch (Exception er)
			{
				Console.WriteLine(er.Message);
			}
		}

		void OnCalculateClicked(object sender, EventArgs e)
		{
			try
			{
				// The button is disabled so repeated taps are ignored during the calculation; it
				// is enabled again on success and in the catch.
				btnCalculate.IsEnabled = false;

				CheckLoanPlanViewModel.Calculate.Execute(null);

				// The totals are copied only when the view model's total strings are not "0";
				// otherwise the labels keep their earlier values.
				if (!string.IsNullOrEmpty(CheckLoanPlanViewModel.convertedLoanAmount.ToString())
					&& CheckLoanPlanViewModel.totalInterestToPay != "0"
					&& CheckLoanPlanViewModel.totalRepaymentToPay != "0")
				{
					// A fixed English word, unlike the other labels, which come from localized
					// resources.
					labelTotal.Text = "Total";
					labelPrincipalTotal.Text = CheckLoanPlanViewModel.convertedLoanAmount.ToString("#,#", CultureInfo.InvariantCulture);
					labelInterestTotal.Text = CheckLoanPlanViewModel.totalInterestToPay;
					labelInstalmentTotal.Text = CheckLoanPlanViewModel.totalRepaymentToPay;
				}

				btnCalculate.IsEnabled = true;
			}
			catch (Exception er)
			{
				btnCalculate.IsEnabled = true;
				Console.WriteLine(er.Message);
			}
		}

		void btnShowRepayment_Clicked(object sender, EventArgs e)
		{
			try
			{
				var button = (Button)sender;

				// CommandParameter holds the toggle state, "0" for hidden and "1" for shown; a
				// null value throws here and is caught.
				if (button.CommandParameter.ToString() == "0")
				{
					stackShowRepayment.IsVisible = true;
					button.CommandParameter = "1";
				}
				else
				{
					stackShowRepayment.IsVisible = false;
					button.CommandParameter = "0";
				}

			}
			catch (Exception er)
			{
				Console.WriteLine(er.Message);
			}
		}


		void ExtraText_Focused(object sender, FocusEventArgs e)
		{
			// Focus is dropped at once, so this field never stays focused for keyboard input.
			Extra.Unfocus();
		}

	}
}
