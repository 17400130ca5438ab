/*
 * Code-behind for a loan-plan search page that keeps two amount inputs (loan and income) in step
 * with their sliders, lets the user pick one of five loan periods, and passes that period to the
 * bound view model. Each amount is linked three ways: typing in the entry moves the slider, moving
 * the slider rewrites the entry, and the minus/plus buttons step the slider by a fixed interval
 * through a cached copy of its value. Localized captions are applied once in the constructor,
 * converted with Uni2ZG unless the global font setting is "unicode". Each time the page appears it
 * resets the back-press counter and clears several global loan-flow flags, and the back button
 * needs two presses before it leaves.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchLoanPlanList : ContentPage
    {
        /// <summary>
        /// Also the page's BindingContext, so the month handlers hand the chosen period to the same
        /// object that the XAML binds against.
        /// </summary>
        private SearchLoanPlanListViewModel SearchLoanPlanListViewModel;
        /// <summary>
        /// Static, so the last loan slider value is shared by every instance of this page and
        /// outlives it; the step buttons work from this copy rather than from slider.Value.
        /// </summary>
        private static double sliderValue;
        /// <summary>
        /// Income counterpart of sliderValue, with the same static lifetime.
        /// </summary>
        private static double iAmountSliderValue;

        public SearchLoanPlanList()
        {
            InitializeComponent();
            // The view model gets a reference to this page; setting BindingContext here, right
            // after InitializeComponent, lets the XAML bindings resolve against it.
            BindingContext = SearchLoanPlanListViewModel = new SearchLoanPlanListViewModel(this);
            // Replaces the empty collection from the field initializer with the view model's own
            // list, so both point at one collection.
            _LoanPlan = SearchLoanPlanListViewModel.LoanOptionList;

            // Field initializers have already run, so minAmount is 100000 here; the "#,#" format
            // with the invariant culture shows it as "100,000", and the maximum as "50,000,000".
            lblAmountMinimum.Text = minAmount.ToString("#,#", CultureInfo.InvariantCulture);
            lblAmountMaximum.Text = maxAmount.ToString("#,#", CultureInfo.InvariantCulture);
            // Maximum is set before Minimum because a Xamarin.Forms Slider rejects a Minimum that
            // is not below the current Maximum, and the default Maximum is 1.
            slider.Maximum = maxAmount;
            slider.Minimum = minAmount;
            // Starts at the minimum, 100000, so the slider opens at its left end.
            slider.Value = 100000;

            lblIncomeAmountMinimum.Text = minIncomeAmount.ToString("#,#", CultureInfo.InvariantCulture);
            lblIncomeAmountMaximum.Text = maxIncomeAmount.ToString("#,#", CultureInfo.InvariantCulture);
            // Same ordering as the loan slider: raise Maximum first so that setting Minimum to
            // 100000 stays valid.
            iAmountSlider.Maximum = maxIncomeAmount;
            iAmountSlider.Minimum = minIncomeAmount;
            iAmountSlider.Value = 100000;

            // isZawGyi is copied from the global setting when the page is built, so a change to
            // that setting shows only on a newly created page.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Loan_Search_Page_Title;

                lblLoanAmount.Text = TextResources.Loan_Amount;
                lblKyat1.Text = TextResources.Kyats;
                lblKyat2.Text = TextResources.Kyats;
                lblKyat3.Text = TextResources.Kyats;
                lblKyat4.Text = TextResources.Kyats;
                lblKyat5.Text = TextResources.Kyats;
                lblKyat6.Text = TextResources.Kyats;
                lblIncomeAmount.Text = TextResources.Income_Amount;
                lblLoanPeriod.Text = TextResources.LoanPeriod;
                btnReset.Text = TextResources.Reset;
                btnSearch.Text = TextResources.Search;
                lblLoading.Text = TextResources.Loading;
                // The month captions are plain English in both branches and are not passed through
                // Uni2ZG.
                lblFrequency1.Text = "Months";
                lblFrequency2.Text = "Months";
                lblFrequency3.Text = "Months";
                lblFrequency4.Text = "Months";
                lblFrequency5.Text = "Months";
            }
            else
            {
                // Each resource string is converted with Uni2ZG before display; apart from that,
                // this branch sets the same controls as the one above.
                Title = Converter.Uni2ZG(TextResources.Loan_Search_Page_Title);

                lblLoanAmount.Text = Converter.Uni2ZG(TextResources.Loan_Amount);
                lblKyat1.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblKyat2.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblKyat3.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblKyat4.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblKyat5.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblKyat6.Text = Converter.Uni2ZG(TextResources.Kyats);
                lblIncomeAmount.Text = Converter.Uni2ZG(TextResources.Income_Amount);
                lblLoanPeriod.Text = Converter.Uni2ZG(TextResources.LoanPeriod);
                btnReset.Text = Converter.Uni2ZG(TextResources.Reset);
                btnSearch.Text = Converter.Uni2ZG(TextResources.Search);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                lblFrequency1.Text = "Months";
                lblFrequency2.Text = "Months";
                lblFrequency3.Text = "Months";
                lblFrequency4.Text = "Months";
                lblFrequency5.Text = "Months";
            }
        }

        /// <summary>
        /// Bounds and step for the loan amount; the step buttons move by 50000 between 100000 and
        /// 50000000.
        /// </summary>
        private double minAmount = 100000;
        private double maxAmount = 50000000;
        private double loanAmountInterval = 50000;

        /// <summary>
        /// Income bounds match the loan bounds but are kept separately so either range can change
        /// alone.
        /// </summary>
        private double minIncomeAmount = 100000;
        private double maxIncomeAmount = 50000000;
        private double incomeAmountInterval = 50000;

        public ObservableCollection<Loan_Option> _LoanPlan = new ObservableCollection<Loan_Option>();
        string isZawGyi = SellaLor.Util.GlobalFunction.isZawGyi;

        string loanAmount = "";
        string incomeAmount = "";
        string loanPeriod = "";

        /// <summary>
        /// Pushes typed text into the slider. The slider clamps the value to its range and its
        /// ValueChanged handler writes the clamped number back, so typing 60000000 ends with the
        /// entry showing "50000000".
        /// </summary>
        private void Handle_LoanTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Setting the text to "" leaves the slider where it was; an empty entry is allowed
                // and just does not move it.
                if (e.NewTextValue.Equals(""))
                {
                    loan_amount.Text = "";
                }
                else if (e.NewTextValue.StartsWith(","))
                {
                    loan_amount.Text = minAmount.ToString();
                }
                else
                {
                    slider.Value = Convert.ToDouble(e.NewTextValue);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs for every slider change, whether from a drag, typed text or a step button, and is
        /// the only place that updates the cached sliderValue.
        /// </summary>
        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                sliderValue = e.NewValue;
                // Written without grouping, so 150000 shows as "150000"; this raises the text
                // handler, which sets the same value, so the loop stops there.
                loan_amount.Text = sliderValue.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Steps down by loanAmountInterval unless the cache equals the minimum exactly. From
        /// 150000 one press gives 100000, and a further press changes nothing.
        /// </summary>
        private void onDecreaseClicked(object sender, EventArgs e)
        {
            try
            {
                // Exact double comparison: a typed value such as 120000 is not on the 50000 grid,
                // so a press gives 70000, which the slider then clamps back to 100000.
                if (!sliderValue.Equals(minAmount))
                {
                    sliderValue = sliderValue - loanAmountInterval;
                }
                // Assigning here makes Slider_ValueChanged fire, which refreshes both the cache
                // and the entry text.
                slider.Value = sliderValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Mirror of onDecreaseClicked. From 49990000 a press asks for 50040000, which the slider
        /// clamps to 50000000, and then the cache holds the maximum.
        /// </summary>
        private void onIncreaseClicked(object sender, EventArgs e)
        {
            try
            {
                if (!sliderValue.Equals(maxAmount))
                {
                    sliderValue = sliderValue + loanAmountInterval;
                }
                slider.Value = sliderValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Income version of Handle_LoanTextChanged, with the same handling of empty text, a
        /// leading comma and parse failure, driving iAmountSlider.
        /// </summary>
        private void Handle_IncomeTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue.Equals(""))
                {
                    income_amount.Text = "";
                }
                else if (e.NewTextValue.StartsWith(","))
                {
                    income_amount.Text = minIncomeAmount.ToString();
                }
                else
                {
                    iAmountSlider.Value = Convert.ToDouble(e.NewTextValue);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keeps iAmountSliderValue equal to the income slider and echoes it into the income entry
        /// without grouping.
        /// </summary>
        private void IncomeAmount_Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                iAmountSliderValue = e.NewValue;
                income_amount.Text = iAmountSliderValue.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Steps the income slider down by 50000 unless the cache equals minIncomeAmount exactly;
        /// values off the grid are clamped by the slider.
        /// </summary>
        private void onIAmountDecreaseClicked(object sender, EventArgs e)
        {
            try
            {
                if (!iAmountSliderValue.Equals(minIncomeAmount))
                {
                    iAmountSliderValue = iAmountSliderValue - incomeAmountInterval;
                }
                iAmountSlider.Value = iAmountSliderValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Steps the income slider up by 50000; past maxIncomeAmount the slider clamps and the
        /// cache settles on the maximum.
        /// </summary>
        private void onIAmountIncreaseClicked(object sender, EventArgs e)
        {
            try
            {
                if (!iAmountSliderValue.Equals(maxIncomeAmount))
                {
                    iAmountSliderValue = iAmountSliderValue + incomeAmountInterval;
                }
                iAmountSlider.Value = iAmountSliderValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The five period handlers share one pattern: the chosen tile gets PrimaryColor with
        /// LblLoanRuleColor text and the other four get lbl2Color with lbl1Color text, so exactly
        /// one tile looks selected.
        /// </summary>
        private void btn6Month_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Each resource is cast to Color; if a key is missing or holds another type, the
                // exception is swallowed and loanPeriod is not updated, because it is assigned
                // last.
                bg6Month.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                lblMonth1.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                lblFrequency1.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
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

                // The period sent to the view model is whatever text lblMonth1 shows, not a number
                // parsed here.
                SearchLoanPlanListViewModel.loanPeriod = lblMonth1.Text;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the second tile; the colours follow the same pattern as btn6Month_Clicked.
        /// </summary>
        private void btn12Month_Clicked(object sender, EventArgs e)
        {
            try
            {
                bg6Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg12Month.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                lblMonth2.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                lblFrequency2.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                bg18Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg24Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg36Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth5.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency5.TextColor = (Color)Application.Current.Resources["lbl1Color"];

                // Sends lblMonth2's text as the loan period.
                SearchLoanPlanListViewModel.loanPeriod = lblMonth2.Text;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the third tile with the same colour pattern.
        /// </summary>
        private void btn18Month_Clicked(object sender, EventArgs e)
        {
            try
            {
                bg6Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg12Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg18Month.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                lblMonth3.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                lblFrequency3.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                bg24Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency4.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg36Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth5.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency5.TextColor = (Color)Application.Current.Resources["lbl1Color"];

                // Sends lblMonth3's text as the loan period.
                SearchLoanPlanListViewModel.loanPeriod = lblMonth3.Text;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the fourth tile with the same colour pattern.
        /// </summary>
        private void btn24Month_Clicked(object sender, EventArgs e)
        {
            try
            {
                bg6Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency1.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg12Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency2.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg18Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency3.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                bg24Month.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                lblMonth4.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                lblFrequency4.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                bg36Month.BackgroundColor = (Color)Application.Current.Resources["lbl2Color"];
                lblMonth5.TextColor = (Color)Application.Current.Resources["lbl1Color"];
                lblFrequency5.TextColor = (Color)Application.Current.Resources["lbl1Color"];

                // Sends lblMonth4's text as the loan period.
                SearchLoanPlanListViewModel.loanPeriod = lblMonth4.Text;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the fifth tile with the same colour pattern.
        /// </summary>
        private void btn36Month_Clicked(object sender, EventArgs e)
        {
            try
            {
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
                bg36Month.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                lblMonth5.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];
                lblFrequency5.TextColor = (Color)Application.Current.Resources["LblLoanRuleColor"];

                // Sends lblMonth5's text as the loan period.
                SearchLoanPlanListViewModel.loanPeriod = lblMonth5.Text;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs each time the page becomes visible, including when the user returns to it, so the
        /// network banner and the global loan-flow state are refreshed on every visit.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Only NetworkAccess.Internet counts as connected; local-only or constrained access
            // also shows the banner.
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
            // Resetting here means a back press made before leaving and coming back does not count
            // toward the two needed to exit.
            Count = 0;
            // Clears the saved group id and the three loan-flow flags, so each visit to this page
            // starts without a group or plan chosen earlier.
            SellaLor.Util.GlobalFunction.WriteAppSetting("groupid", "");
            SellaLor.Util.GlobalFunction.loan_type_flag = false;
            SellaLor.Util.GlobalFunction.select_loan_plan_flag = false;
            SellaLor.Util.GlobalFunction.loanapply_grouplist_flag = false;
            // Persists the application properties without awaiting; the page does not wait for the
            // save to finish.
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Two-press exit. The first press shows a toast and returns true so the system does
        /// nothing; the second returns false so default back handling runs, and the counter goes
        /// back to 0.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // There is no time window: any two presses while the page stays visible count, however
            // far apart.
            Count++;
            if (Count == 2)
            {
                Count = 0;
                return false;
            }
            else
            {
                DependencyService.Get<Toast>().Show("Press again to exit");
                return true;
            }
        }

        /// <summary>
        /// Back-press counter, reset to 0 in ContentPage_Appearing and after the second press.
        /// </summary>
        private int Count;
    }
}
