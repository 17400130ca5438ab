using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;
using SellaLor.Services;

namespace SellaLor.Services.ZALMENIXPendingList
{
    /// <summary>
    /// Covers the pending-loan operations. The GetList overloads come from IDataService.
    /// </summary>
    public interface IMFIPendingListService : IDataService<IEnumerable<ZALMENIXPending>>
    {
        Task<IEnumerable<ZALMENIXPending>> GetPendingList(JObject Pend);
        Task<IEnumerable<AdditionalListModel>> GetAdditionalLists();
        Task<object> SaveAdditionalInfo(JObject addInfo);
        Task<IEnumerable<CustomerNotificationModel>> GetCustomerNotification(CustomerNotificationModel custNoti);
        /// <summary>
        /// All five values are sent to the server, including the group transaction number.
        /// </summary>
        Task<object> CancelLoan(int custID, int custLoanID, string zalmenixID, string zalmenixGroupLoanTransactionNo, string zalmenixLoanID);
        Task<object> GetCashRepaymentResult(string zalmenixID, string zalmenixLoanID);
        Task<ZALMENIXPending> GetPendingDetail(string ZALMENIXLoanID);
    }
}
