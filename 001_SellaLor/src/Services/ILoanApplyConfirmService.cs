/*
 * Contract for the last step of a loan application: the bank list, QR data and a transaction
 * number filled into a LoanApplyModel, an OTP request, and submitting the loan for an institution
 * id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ILoanApplyConfirmService
    {
        Task<IEnumerable<BankModel>> GetBankList();
        Task<LoanApplyModel> GetQRData(LoanApplyModel item);
        Task<LoanApplyModel> GetTransNo(LoanApplyModel item);
        string getImageName(string strResponse);
        Task<string> GenerateOTP(JObject data);
        Task<object> AddCustomerLoan(JObject loanApply, int zalmenixID);
    }
}
