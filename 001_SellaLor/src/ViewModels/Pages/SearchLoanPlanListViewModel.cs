/*
 * Searches loan plans by loan amount, income and period and fills LoanOptionList with the matches.
 * The page writes the inputs into loanAmount, incomeAmount, loanPeriod and loan_type.
 * LoadLoanPlanItemsCommand reads them when it runs, checks the amount, builds searchLoanPlanModel
 * and asks ISearchLoanPlanListService for the list. Alert texts are worked out once in the
 * constructor and shown through the Page passed in.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class SearchLoanPlanListViewModel : BaseViewModel
	{
        Page myPage;
        /// <summary>
        /// These fields back the snake_case properties, and none of them raises change
        /// notification.
        /// </summary>
        public string loanAmount;
        public string incomeAmount;
        public string loanPeriod;
        public int loan_type;
		public string loan_amount
		{
			get { return loanAmount; }
			set { loanAmount = value; }
		}

		public string income_amount
		{
			get { return incomeAmount; }
			set { incomeAmount = value; }
		}

		public string loan_period
		{
			get { return loanPeriod;  }
			set { loanPeriod = value; }
		}

		private string noLoanPlanMsg = "";
		public string NoLoanPlanMsg
		{
			get => noLoanPlanMsg;
			set => SetProperty(ref noLoanPlanMsg, value);
        }

        /// <summary>
        /// True after the missing-amount alert and false once an amount is accepted.
        /// </summary>
        private bool showAlert;
		public bool ShowAlert
		{
			get => showAlert;
			set => SetProperty(ref showAlert, value);
		}

        /// <summary>
        /// True while a search runs; the finally block resets it.
        /// </summary>
        private bool visible;
        public bool Visible
		{
			get => visible;
			set => SetProperty(ref visible, value);
		}
		public ObservableCollection<Loan_Option> LoanOptionList { get; set; }
		public Loan_Option LoanOption { get; set; }
		public SearchLoanPlanModel searchLoanPlanModel { get; set; }
        ISearchLoanPlanListService _DataClient;
        public Command LoadLoanPlanItemsCommand { get; set; }
        public Command LoadResetItemsCommand { get; set; }
        SearchLoanPlanList searchLoanPlanList;
        public string msgAlert = "";
        string isZawGyi = GlobalFunction.isZawGyi;
        string alertMessage = "";
        string noLoanMessage = "";
        public string WaLoan, OK;

        public SearchLoanPlanListViewModel(Page myPage) : base(null)
        {
            this.myPage = myPage;
            _DataClient = DependencyService.Get<ISearchLoanPlanListService>();
            this.LoanOptionList = new ObservableCollection<Loan_Option>();
            this.searchLoanPlanModel = new SearchLoanPlanModel();
            // The lambda reads the fields when the command runs, not at construction, so values
            // the page sets later are used.
            LoadLoanPlanItemsCommand = new Command(async () => await ExecuteLoadLoanPlanItemsCommand(loan_type,loanAmount,incomeAmount,loanPeriod));
            // Reset only empties the results; the input fields keep their values.
            LoadResetItemsCommand = new Command(() => LoanOptionList.Clear());
            if (isZawGyi == "unicode")
            {
                alertMessage = Localization.TextResources.Fill_Loan_Amount;
                noLoanMessage = Localization.TextResources.No_Match_Loan_Plan;
                WaLoan = Localization.TextResources.WaLoan;
                OK = Localization.TextResources.OK;
            }
            else
            {
                alertMessage = Converter.Uni2ZG(Localization.TextResources.Fill_Loan_Amount);
                noLoanMessage = Converter.Uni2ZG(Localization.TextResources.No_Match_Loan_Plan);
                WaLoan = Converter.Uni2ZG(Localization.TextResources.WaLoan);
                OK = Converter.Uni2ZG(Localization.TextResources.OK);
            }
        }


        /// <summary>
        /// The list is cleared and Visible is raised before the IsBusy check.
        /// </summary>
        public async Task ExecuteLoadLoanPlanItemsCommand(int loantype, string la, string ia, string lp)
		{
			LoanOptionList.Clear();
            Visible = true;
            try
            {
                // The finally block still runs on this return and resets Visible and IsBusy.
                if (IsBusy)
                    return;
                IsBusy = true;
                if (la == "0" || la == null || la == "")
                {
                    ShowAlert = true;
                    await myPage.DisplayAlert(WaLoan, alertMessage, OK);
                    return;
                }
                else {
                    ShowAlert = false;
                }
                searchLoanPlanModel.LoanType = loantype;
				// Example: la "5000", ia "" and lp "12" give LoanAmount 5000, IncomeAmount 0 and
				// LoanPeriod 12; a null ia or lp also gives 0, since Convert returns 0 for a null
				// string, and parsing follows the current culture.
				searchLoanPlanModel.LoanAmount = Convert.ToDouble(la);
				searchLoanPlanModel.IncomeAmount = (ia == "") ? 0 : Convert.ToDouble(ia);
				searchLoanPlanModel.LoanPeriod = (lp == "") ? 0 : Convert.ToInt32(lp);
                var items = await _DataClient.GetLoanPlanList(searchLoanPlanModel);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in items)
                    {
                        LoanOptionList.Add(item);
                    }
                }
                else {
                    foreach (var item in items)
                    {
                        // Names and instalment units are converted in place on the fetched items.
                        item.loan_name = Converter.Uni2ZG(item.loan_name);
                        item.instalment_uint = Converter.Uni2ZG(item.instalment_uint);
                        LoanOptionList.Add(item);
                    }

                }
                // No matches shows the no-match alert; NoLoanPlanMsg is cleared only when there
                // are matches.
                if (LoanOptionList.Count == 0)
                {
                    await myPage.DisplayAlert(WaLoan, noLoanMessage, OK);
                    return;
                }
                else
                {
                    NoLoanPlanMsg = "";
                }
            }
            catch (Exception ex)
            {
                
            }
            finally { Visible = false; IsBusy = false; }
		}
	}
}
