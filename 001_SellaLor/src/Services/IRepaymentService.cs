/*
 * Contract for repayments: banks, an institution's payment services for a channel type, and
 * sending payment data as JSON.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IRepaymentService
    {
        Task<IEnumerable<BankModel>> GetBankList();
        Task<IEnumerable<BankModel>> GetPaymentServiceList(string mfiid, int ChannelType);
        Task<object> SendPaymentData(JObject paymentData);
    }
}
