/*
 * Contract for institution-wide reference data: institution lists with or without request filters,
 * the app version, an institution's companies and their modified date, and every NRC township,
 * state and township.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMFIListService
    {
        Task<IEnumerable<ZALMENIXModel>> GetList();
        Task<IEnumerable<ZALMENIXModel>> GetList(JObject requestData);
        Task<string> GetVersion();
        Task<IEnumerable<CompanyModel>> GetCompanyList(int zalmenix_id);
        Task<ModifiedDateModel> GetCompanyListModifiedDate();
        Task<IEnumerable<NrcModel>> GetNrcTownshipAll();
        Task<IEnumerable<StateModel>> GetStateAll();
        Task<IEnumerable<TownshipModel>> GetTownshipAll();
    }
}
