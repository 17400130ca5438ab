/*
 * Backs a loan plan check page. It holds one loan option and a period, checks the entered loan
 * amount against the option's minimum and maximum, and asks an ILoanCalculatorService for the
 * repayment schedule. The constructor resolves the service and picks localized strings, passed
 * through Uni2ZG unless the global setting is "unicode". The Calculate command runs
 * CalculatePayAsync, which either shows an alert or calls
 * ExecuteLoadLoanCalculatorResultItemsCommand. That method fills CalculatorModelList, the totals
 * and the decline_pay caption, and shows the grid and disclaimer; Reset clears the amount and
 * hides them.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class CheckLoanPlanViewModel : BaseViewModel
    {
        /// <summary>
        /// Both totals are copied from the service result on each successful load; as plain fields
        /// they raise no change notification.
        /// </summary>
        public string totalInterestToPay = "";
        public string totalRepaymentToPay = "";

        public string loanAmount;
        public double loanAmounts, convertedLoanAmount;
        int period, frequency, interestFormat;
        bool interestMethod;
        string instalment_unit;
        double interest, interestRate, interestForMonth;
        double principle;
        double resultFlat, sum, sum1;

        public double totalInterest { get; set; }

        string myInterest, firstPayment, totalPayment, declinePay;
        double minAmount, maxAmount, rePay, prin, repayment;
        string InterestRate, By_Month, By_Year, Rate;
        string alertMessage;
        string Max_Loan_Amount;
        string Min_Loan_Amount;
        string Between_LoanAmount_Msg;
        string Kyats;
        string Wth;
        /// <summary>
        /// Read once when the object is created; the constructor compares it with "unicode" to
        /// choose the string encoding.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        string type, by;
        public double totalRepayment;
        public double resDecline;
        public double interestPerMonth;
        public string msgAlert = "";
        private int pno;

        /// <summary>
        /// These four flags go through SetProperty, so bound views update when Calculate, Reset or
        /// the constructor toggle them.
        /// </summary>
        public bool FlatVisible
        {
            get => flatVisible;
            set => SetProperty(ref flatVisible, value);
        }

        public bool DeclineVisible
        {
            get => declineVisible;
            set => SetProperty(ref declineVisible, value);
        }

        public bool GridVisible
        {
            get => gridVisible;
            set => SetProperty(ref gridVisible, value);
        }

        public bool DisclaimerVisible
        {
            get => disclaimerVisible;
            set => SetProperty(ref disclaimerVisible, value);
        }

        /// <summary>
        /// The setter stores the entry text without raising PropertyChanged; CalculatePayAsync
        /// reads the stored value when Calculate runs.
        /// </summary>
        public string loan_amount
        {
            get => loanAmount;
            set => loanAmount = value;
        }

        /// <summary>
        /// Each of these string properties raises OnPropertyChanged with its own binding name so
        /// the page refreshes on assignment.
        /// </summary>
        public string my_interest
        {
            get => myInterest;
            set
            {
                myInterest = value;
                OnPropertyChanged("my_interest");
            }
        }

        public string first_payment
        {
            get => firstPayment;
            set
            {
                firstPayment = value;
                OnPropertyChanged("first_payment");
            }
        }

        public string total_payment
        {
            get => totalPayment;
            set
            {
                totalPayment = value;
                OnPropertyChanged("total_payment");
            }
        }

        /// <summary>
        /// Holds the rate caption built after a successful load; alerts and Reset set it back to
        /// "".
        /// </summary>
        public string decline_pay
        {
            get => declinePay;
            set
            {
                declinePay = value;
                OnPropertyChanged("decline_pay");
            }
        }

        /// <summary>
        /// Cleared and refilled on each load with one entry per schedule row returned by the
        /// service.
        /// </summary>
        public ObservableCollection<CalculatorModel> CalculatorModelList { get; set; }

        private Page page;
        private SellaLor.Models.Loan_Option item;
        private decimal Period;
        private bool interest_format_flag, month_annual_flag;
        public int periods;
        public double resultDecline, fixPayment;
        public double[] interestForMonths, rd;
        private bool flatVisible, declineVisible, gridVisible, disclaimerVisible;
        private ILoanCalculatorService _DataClient;
        string Waloan, OK;

        /// <summary>
        /// page is the target for DisplayAlert, item supplies the limits, rate and frequency, and P
        /// is the period sent to the service. DependencyService must have an ILoanCalculatorService
        /// registered, or _DataClient is null.
        /// </summary>
        public CheckLoanPlanViewModel(Page page, SellaLor.Models.Loan_Option item, decimal P)
             : base()
        {

            _DataClient = DependencyService.Get<ILoanCalculatorService>();

            this.page = page;
            this.item = item;
            Period = P;
            DeclineVisible = true;
            FlatVisible = false;
            declinePay = "";
            CalculatorModelList = new ObservableCollection<CalculatorModel>();
            // With the "unicode" setting the resource strings are used as they are; otherwise each
            // is passed through Converter.Uni2ZG so alerts and captions match the display setting.
            if (isZawGyi == "unicode")
            {
                alertMessage = TextResources.Fill_Loan_Amount;
                Max_Loan_Amount = TextResources.Maximum_LoanAmount_Msg;
                Min_Loan_Amount = TextResources.Minimum_LoanAmount_Msg;
                Between_LoanAmount_Msg = TextResources.Between_LoanAmount_Msg;
                Kyats = TextResources.Kyats;
                Wth = TextResources.With;
                InterestRate = TextResources.InterestRate;
                By_Month = TextResources.By_Month;
                By_Year = TextResources.By_Year;
                Rate = TextResources.Rate;
                by = TextResources.By;
                type = TextResources.Straight;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
            }
            else
            {
                alertMessage = Converter.Uni2ZG(TextResources.Fill_Loan_Amount);
                Max_Loan_Amount = Converter.Uni2ZG(TextResources.Maximum_LoanAmount_Msg);
                Min_Loan_Amount = Converter.Uni2ZG(TextResources.Minimum_LoanAmount_Msg);
                Between_LoanAmount_Msg = Converter.Uni2ZG(TextResources.Between_LoanAmount_Msg);
                Kyats = Converter.Uni2ZG(TextResources.Kyats);
                Wth = Converter.Uni2ZG(TextResources.With);
                InterestRate = Converter.Uni2ZG(TextResources.InterestRate);
                By_Month = Converter.Uni2ZG(TextResources.By_Month);
                By_Year = Converter.Uni2ZG(TextResources.By_Year);
                Rate = Converter.Uni2ZG(TextResources.Rate);
                by = Converter.Uni2ZG(TextResources.By);
                type = Converter.Uni2ZG(TextResources.Straight);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command around ResetCalculation.
        /// </summary>
        public ICommand Reset
        {
            get { return new Command(() => ResetCalculation()); }
        }

        /// <summary>
        /// The loan amount is cleared in the field, not through the property, so no change
        /// notification is raised for it.
        /// </summary>
        void ResetCalculation()
        {
            loanAmount = "";
            decline_pay = "";
            DeclineVisible = true;
            FlatVisible = false;
            GridVisible = false;
            DisclaimerVisible = false;
        }

        public ICommand Calculate
        {
            get { return new Command(async () => await CalculatePayAsync()); }
        }

        /// <summary>
        /// Reloads every option value on each call, then picks one outcome in order: empty amount
        /// alert, unrestricted service call, out of range alert, or in range service call.
        /// </summary>
        public async Task CalculatePayAsync()
        {
            sum1 = 0;
            frequency = 0;
            resultFlat = 0;
            minAmount = Convert.ToDouble(item.min_amount);
            maxAmount = Convert.ToDouble(item.max_amount);
            period = Convert.ToInt32(Period);
            instalment_unit = Convert.ToString(item.instalment_uint);
            // Integer division, so 12 / 3 gives 4 and 10 / 3 gives 3; item.frequency must be
            // nonzero or a DivideByZeroException is thrown.
            frequency = period / (Convert.ToInt32(item.frequency));
            interest = Convert.ToDouble(item.interest_rate);
            interestFormat = Convert.ToInt32(item.interest_format);
            interestMethod = item.interest_type;

            // When parsing fails, including a null amount, TryParse sets convertedLoanAmount to 0.
            if (loanAmount != "")
                double.TryParse(loanAmount, out convertedLoanAmount);

            // Turns a percentage into a fraction, for example 2.5 becomes 0.025.
            interest = interest / 100;
            Console.WriteLine("interest:" + interest.ToString());
            DeclineVisible = true;
            FlatVisible = false;
            // A null, empty or "0" amount is rejected before any limit check, so the service is
            // never called with it.
            if (loanAmount == "0" || loanAmount == null || loanAmount == "")
            {
                msgAlert = alertMessage;
                decline_pay = "";
                await page.DisplayAlert(Waloan, msgAlert, OK);

            }

            else if (minAmount == 0 && maxAmount == 0)
            {

                // Both limits being zero means the option has no bounds, so any nonempty amount
                // goes straight to the service.
                await ExecuteLoadLoanCalculatorResultItemsCommand(item.zalmenix_id, item.optionid, loan_amount, Period).ConfigureAwait(false);

            }
            else if (convertedLoanAmount < minAmount || (maxAmount != 0 && convertedLoanAmount > maxAmount))
            {

                // A maxAmount of 0 means no upper bound. For example, with min 100000, max 0 and
                // amount "50000", the amount is below the minimum and the maxAmount == 0 branch
                // runs.
                if (minAmount == 0)
                {
                    // The "#,#" format with the invariant culture groups thousands with commas, so
                    // 1500000 becomes "1,500,000".
                    msgAlert = maxAmount.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Max_Loan_Amount;
                    await page.DisplayAlert(Waloan, msgAlert, OK);
                }
                else if (maxAmount == 0)
                {
                    msgAlert = minAmount.ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Min_Loan_Amount;
                    await page.DisplayAlert(Waloan, msgAlert, OK);
                }
                else
                {
                    msgAlert = (minAmount).ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Wth + (maxAmount).ToString("#,#", CultureInfo.InvariantCulture) + Kyats + Between_LoanAmount_Msg;
                    await page.DisplayAlert(Waloan, msgAlert, OK);
                }
                decline_pay = "";
            }

            else
            {
                await ExecuteLoadLoanCalculatorResultItemsCommand(item.zalmenix_id, item.optionid, loan_amount, Period).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The list is cleared before the busy check, then rebuilt from the service result. Any
        /// exception is caught and ignored, so a failed call leaves the list empty and the previous
        /// caption and flags unchanged.
        /// </summary>
        public async Task ExecuteLoadLoanCalculatorResultItemsCommand(long zalmenixId, long loanplanId, string loanAmount, decimal period)
        {

            CalculatorModelList.Clear();

            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                var result = await _DataClient.GetLoanCalculatorResult(zalmenixId, loanplanId, loanAmount, period);
                totalInterestToPay = result.totalInterest;
                totalRepaymentToPay = result.totalRepayment;

                foreach (var object1 in result.CalculatorModelList)
                {
                    // Each row is copied into a new CalculatorModel carrying period, principal,
                    // interest, repayment and background color.
                    CalculatorModelList.Add(new CalculatorModel { Periods = object1.Periods, Principle = object1.Principle, InterestForMonth = object1.InterestForMonth, Repayment = object1.Repayment, BackgroundColor = object1.BackgroundColor });
                }

                GridVisible = true;
                DisclaimerVisible = true;

                // An interest_format of 1 selects the per-month label and any other value the
                // per-year label. With a rate of 2.5, the caption reads label + InterestRate + "
                // 2.5% (" + type + ")" + by.
                if (Convert.ToInt32(item.interest_format) == 1)
                    decline_pay = By_Month + InterestRate + " " + item.interest_rate.ToString() + "% (" + type + ")" + by;
                else
                    decline_pay = By_Year + InterestRate + " " + item.interest_rate.ToString() + "% (" + type + ")" + by;

            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs on every exit path, including exceptions, so IsBusy does not stay true
                // after a failed service call.
                IsBusy = false;
            }
        }
    }
}
