/*
 * Wraps two loan-rule service calls for a page. Each public method returns at once if IsBusy is
 * already set; otherwise it awaits the service and stores the reply in a public field, result or
 * findCurrentLoanResult, which the caller reads after awaiting. The constructor only resolves the
 * service and creates an empty LoanRule collection, and it does not use zalmenix_id.
 */
using SellaLor.Models;
using SellaLor.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using SellaLor.Converters;
using static SellaLor.Util.GlobalFunction;
using SellaLor.ViewModels.Base;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXLoanRuleViewModel : BaseViewModel
    {
        private IMFIDetail_LoanRuleService _DataClient;
        public object result;
        public FindCurrentLoanModel findCurrentLoanResult;
        public ObservableCollection<Loan_Rule> LoanRule { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command ChooseLoanPlanItemsCommand { get; set; }
        public Task Initialization { get; private set; }

        public ZALMENIXLoanRuleViewModel(int zalmenix_id)
            : base(null)
        {
            _DataClient = DependencyService.Get<IMFIDetail_LoanRuleService>();
            LoanRule = new ObservableCollection<Loan_Rule>();
        }

        /// <summary>
        /// If IsBusy was already set or the call throws, result keeps its earlier value, so a
        /// caller cannot tell a skipped call from a completed one by reading result alone.
        /// </summary>
        public async Task ExecuteChooseLoanPlanItemsCommand(string groupID,int zalmenixID, int loanOptionID, decimal period)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                result = await _DataClient.ChooseLoanPlan(groupID, zalmenixID, loanOptionID, period);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same pattern as the plan call, storing the reply in findCurrentLoanResult.
        /// </summary>
        public async Task ExecuteFindCurrentLoanItemsCommand(int zalmenixID, int customerID, long loantype, string gpid)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                findCurrentLoanResult = await _DataClient.FindCurrentLoan(zalmenixID, customerID, loantype, gpid);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
