/*
 * Contract for asking the server to compute a loan's totals and repayment rows.
 */
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ILoanCalculatorService
    {
        Task<LoanCalculatorResultModel> GetLoanCalculatorResult(long zalmenixId, long loanplanId, string loanAmount, decimal period);
    }
}
