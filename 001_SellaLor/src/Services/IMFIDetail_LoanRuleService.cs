/*
 * Contract for a loan plan option's rule, choosing a plan and period for a group, and finding a
 * customer's current loan.
 */
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMFIDetail_LoanRuleService
    {
        Task<Loan_Rule> GetLoanRule(Loan_Option loanOption);
        Task<object> ChooseLoanPlan(string groupID, int zalmenixID, int loanOptionID, decimal period);
        Task<FindCurrentLoanModel> FindCurrentLoan(int zalmenixID, int customerID, long loantype, string gpid);
    }
}
