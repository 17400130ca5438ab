/*
 * Contract for the customer's basic information: NRC townships in full or by state, saving the
 * information as JSON, looking the customer up, and checking an NRC string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IUserBasicInformationService
    {
        Task<IEnumerable<NrcModel>> GetNrcTownship(long nrcstateid);
        Task<object> AddUserBasicInformation(JObject UserData);
        Task<IEnumerable<CustomerModel>> GetCustomer(int customer_id, string phone_no);
        Task<IEnumerable<NrcModel>> GetAllNrcTownship();
        Task<IEnumerable<NrcModel>> GetNrcTownshipByState(long st);
        Task<object> CheckNRCValidate(string nrc);
    }
}
