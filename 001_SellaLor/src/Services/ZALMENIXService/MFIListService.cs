/*
 * Reads institution-wide reference data from the server: the institution list, the app version, an
 * institution's companies, the companies' modified date, and every NRC township, state and
 * township. Each method blocks on a post through the request provider. All but GetVersion go
 * through GetData, which returns null on "false" and otherwise deserializes the answer's data or
 * one field of it. The async methods never await, so they run synchronously, and a parse error
 * surfaces as a faulted task.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.MFIListService))]
namespace SellaLor.Services.ZALMENIXService
{
    public class MFIListService : IMFIListService
    {
        private IRequestProviderService _RequestProvider;

        public MFIListService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public Task<IEnumerable<ZALMENIXModel>> GetList()
        {
            // Posts an empty object, the same body a null request becomes.
            return GetList(new JObject());
        }

        public async Task<IEnumerable<ZALMENIXModel>> GetList(JObject requestData)
        {
            return GetData<List<ZALMENIXModel>>(requestData, "publicapi/zalmenix/GetZALMENIXList", "list");
        }

        public async Task<string> GetVersion()
        {
            string result = _RequestProvider.HttpPostMobileApi(null, "publicapi/Version/GetVersion", "").Result;
            if (result == "false")
            {
                return null;
            }
            // The version is data.version as text; if the field is missing, this throws.
            return JObject.Parse(result)["data"]["version"].ToString();
        }

        public async Task<IEnumerable<CompanyModel>> GetCompanyList(int zalmenix_id)
        {
            JObject json_data = new JObject();
            // The institution id is sent under the key MFIID, not zalmenix_id as elsewhere.
            json_data.Add("MFIID", zalmenix_id);
            // With no field given, the whole data token is the company list.
            return GetData<List<CompanyModel>>(json_data, "mobileapi/GetCompanyList");
        }

        public async Task<ModifiedDateModel> GetCompanyListModifiedDate()
        {
            // The whole data object becomes one ModifiedDateModel.
            return GetData<ModifiedDateModel>(null, "publicapi/zalmenix/GetModifiedDate");
        }

        public async Task<IEnumerable<NrcModel>> GetNrcTownshipAll()
        {
            return GetData<List<NrcModel>>(null, "publicapi/Location/GetNrcTownshipAll", "list");
        }

        public async Task<IEnumerable<StateModel>> GetStateAll()
        {
            return GetData<List<StateModel>>(null, "publicapi/Location/GetState", "list");
        }

        public async Task<IEnumerable<TownshipModel>> GetTownshipAll()
        {
            return GetData<List<TownshipModel>>(null, "publicapi/Location/GetTownshipAll", "list");
        }

        // the server's "data" of the answer (or its field), null when there is none
        T GetData<T>(JObject json_data, string url, string field = null) where T : class
        {
            string result = _RequestProvider.HttpPostMobileApi(json_data, url, "").Result;
            if (result == "false")
            {
                return null;
            }
            JToken data = JObject.Parse(result)["data"];
            // field picks a member of data: with "list", the answer {"data":{"list":[...]}} gives
            // only the array, and without a field the whole data token is used. A missing data or
            // field throws a NullReferenceException.
            return JsonConvert.DeserializeObject<T>((field == null ? data : data[field]).ToString());
        }
    }
}
