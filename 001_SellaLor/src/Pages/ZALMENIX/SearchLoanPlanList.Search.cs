/*
 * Handles the loan-plan search form's events, working on state shared across the page's partial
 * class: minAmount, the _LoanPlan list and the SearchLoanPlanListViewModel criteria. The segmented
 * control picks a loan type, which sets the minimum loan amount and the type code the view model
 * holds. Search runs the view model's load command and opens the results page with the list it
 * then holds. Reset puts the inputs, sliders, period tiles and view model criteria back to empty,
 * and any exception in these handlers is swallowed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using SegmentedControl.FormsPlugin.Abstractions;
using SellaLor.Util;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class SearchLoanPlanList : ContentPage
    {
        /// <summary>
        /// The loan slider returns to minAmount, so its reset position depends on the loan type
        /// segment chosen last.
        /// </summary>
        void OnResetClicked(object sender, EventArgs e)
        {
            try
            {
                loan_amount.Text = "";
                income_amount.Text = "";

                slider.Value = minAmount;
                iAmountSlider.Value = minIncomeAmount;

                // Each of the five period tiles gets the lbl2Color background and lbl1Color text,
                // so no loan period appears selected.
                bg6Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg12Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg18Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg24Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg36Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth5.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency5.TextColor = (Color)Application.Current.Resources["lbl1Color"];

                // The criteria are emptied before the reset command runs, so the command sees a
                // blank period, amount and income.
                SearchLoanPlanListViewModel.loanPeriod = "";
                SearchLoanPlanListViewModel.loanAmount = "";
                SearchLoanPlanListViewModel.incomeAmount = "";

                SearchLoanPlanListViewModel.LoadResetItemsCommand.Execute(null);

                // After a search, _LoanPlan holds the view model's LoanOptionList, so this Clear
                // acts on that same list object.
                _LoanPlan.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Segment 0 sets a minimum of 100000, type 0 and a false flag; segment 1 sets 100000, type
        /// 1 and a true flag; segment 2 sets 500000, type 4 and a false flag. Any other index
        /// leaves everything unchanged.
        /// </summary>
        private void SegControlOccupation_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            try
            {
                switch (SegControlOccupation.SelectedSegment)
                {
                    case 0:
                        minAmount = 100000;
                        loan_amount.Text = minAmount.ToString();
                        // The "#,#" format with the invariant culture adds comma grouping, so
                        // 500000 is shown as "500,000".
                        lblAmountMinimum.Text = minAmount.ToString("#,#", CultureInfo.InvariantCulture);
                        SearchLoanPlanListViewModel.loan_type = 0;
                        GlobalFunction.loan_type_flag = false;
                        // Starts saving Application.Properties without awaiting it.
                        Application.Current.SavePropertiesAsync();
                        break;

                    case 1:
                        minAmount = 100000;
                        loan_amount.Text = minAmount.ToString();
                        lblAmountMinimum.Text = minAmount.ToString("#,#", CultureInfo.InvariantCulture);
                        SearchLoanPlanListViewModel.loan_type = 1;
                        GlobalFunction.loan_type_flag = true;
                        Application.Current.SavePropertiesAsync();
                        break;

                    case 2:
                        minAmount = 500000;
                        loan_amount.Text = minAmount.ToString();
                        lblAmountMinimum.Text = minAmount.ToString("#,#", CultureInfo.InvariantCulture);
                        SearchLoanPlanListViewModel.loan_type = 4;
                        GlobalFunction.loan_type_flag = false;
                        Application.Current.SavePropertiesAsync();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private async void OnSearchClicked(object sender, EventArgs e)
        {
            // The search runs only if App.ExecuteIfConnected invokes this callback.
            await App.ExecuteIfConnected(async () =>
            {
              try
              {
                    // Disabling the button keeps repeated taps from starting overlapping searches
                    // until it is re-enabled below.
                    btnSearch.IsEnabled = false;
                    SearchLoanPlanListViewModel.LoadLoanPlanItemsCommand.Execute(null);

                    // The list is read right after Execute returns, and an empty result leaves the
                    // user on this page.
                    _LoanPlan = SearchLoanPlanListViewModel.LoanOptionList;
                    if (_LoanPlan.Count != 0)
                    {
                        await Navigation.PushAsync(new SearchLoanPlanResult(_LoanPlan));
                    }

                    btnSearch.IsEnabled = true;
              }
              catch (Exception)
              {
              }
            });
        }

        void ExtraText_Focused(object sender, FocusEventArgs e)
        {
            // Focus is dropped as soon as Extra gets it, so the field cannot be edited.
            Extra.Unfocus();
        }
    }
}
