/*
 * Fetches location reference data from the mobile API for pickers and filters: states, townships
 * by state or in full, locations by state and township or grouped for one zalmenix_id, and branch
 * records filtered by selectSid, selectTid and a name. Every method follows one pattern. It builds
 * a JObject of parameters, or passes null, posts it through the shared request provider and parses
 * the reply. It deserializes data.list only when data.status is "success". Any other status yields
 * null, so callers must check for null rather than an empty collection. Nothing is cached and no
 * call depends on another.
 */
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using SellaLor.Models;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.ZALMENIXLoanPlanDetail_Location.ZALMENIXLoanPlanDetail_LocationService))]
namespace SellaLor.Services.ZALMENIXLoanPlanDetail_Location
{
    /// <summary>
    /// The assembly-level Dependency attribute registers this class, so Xamarin.Forms
    /// DependencyService can resolve it as the implementation of
    /// IMFILoanPlanDetail_LocationService.
    /// </summary>
    public class ZALMENIXLoanPlanDetail_LocationService : IMFILoanPlanDetail_LocationService
    {
        private JObject att_req_json;
        /// <summary>
        /// Request provider resolved once in the constructor and used by every call; all HTTP
        /// posting goes through it.
        /// </summary>
        private IRequestProviderService _RequestProvider;

        #region Constructor
        public ZALMENIXLoanPlanDetail_LocationService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        #endregion Constructor
        public Task<IEnumerable<Loan_Option>> GetList()
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Loan_Option>> GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a dictionary because data.list is expected as a JSON object whose properties
        /// each hold an array of locations; for example {"a":[{...}],"b":[]} becomes two keys, the
        /// second mapped to an empty list.
        /// </summary>
        public async Task<Dictionary<string,List<Location>>> GetLocation(int zalmenix_id)
        {
            #region "Parameters"
            Dictionary<string, List<Location>> ret_object = null;
            JObject par = new JObject();
            par.Add("zalmenix_id", zalmenix_id);
            #endregion

            // There is no try/catch here, so a transport error or a non-JSON reply throws from the
            // provider or JObject.Parse, and the exception surfaces through the returned task.
            string result_text = await _RequestProvider.HttpPostMobileApi(par, "publicapi/Location/GetLocation", "");

            JObject resultCheck = JObject.Parse(result_text);
            // The status match is exact and case-sensitive, so a reply of "Success" also ends in
            // the null result. If the reply has no data object, the indexer yields null and
            // dereferencing it throws.
            if (resultCheck["data"]["status"].ToString() == "success")
            {
                // data.list is turned back into JSON text with ToString and then parsed again by
                // JsonConvert into the typed dictionary.
                ret_object = JsonConvert.DeserializeObject<Dictionary<string, List<Location>>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;

        }

        /// <summary>
        /// Takes no filter, so the body is null; same success-or-null contract as GetLocation.
        /// </summary>
        public async Task<IEnumerable<StateModel>> GetState()
        {
            #region "Parameters"
            List<StateModel> ret_object = null;
            #endregion

            string result_text = await _RequestProvider.HttpPostMobileApi(null, "publicapi/Location/GetState", "");
            JObject resultCheck = JObject.Parse(result_text);
            if (resultCheck["data"]["status"].ToString() == "success")
            {
                ret_object = JsonConvert.DeserializeObject<List<StateModel>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// The three filters are forwarded unchanged under their own names; no defaults are
        /// applied, so whatever the caller passes for zero ids or an empty filterName is exactly
        /// what the server receives.
        /// </summary>
        public async Task<IEnumerable<ZALMENIXModel>> GetBranchWithZALMENIX(int selectSid, int selectTid, string filterName)
        {
            #region "Parameters"
            List<ZALMENIXModel> ret_object = null;
            JObject par = new JObject();
            par.Add("selectSid", selectSid);
            par.Add("selectTid", selectTid);
            par.Add("filterName", filterName);
            #endregion

            string result_text = await _RequestProvider.HttpPostMobileApi(par, "publicapi/Location/GetBranchWithZALMENIX", "");
            JObject resultCheck = JObject.Parse(result_text);
            if(resultCheck["data"]["status"].ToString() == "success")
            {
                ret_object = JsonConvert.DeserializeObject<List<ZALMENIXModel>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// The long stateid is sent under the key state_id, which is the name the endpoint reads.
        /// </summary>
        public async Task<IEnumerable<TownshipModel>> GetTownshipState(long stateid)
        {
            #region "Parameters"
            List<TownshipModel> ret_object = null;
            JObject par = new JObject();
            par.Add("state_id", stateid);
            #endregion

            string result_text = await _RequestProvider.HttpPostMobileApi(par, "publicapi/Location/GetTownshipState", "");
            JObject resultCheck = JObject.Parse(result_text);
            if (resultCheck["data"]["status"].ToString() == "success")
            {
                ret_object = JsonConvert.DeserializeObject<List<TownshipModel>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// Both ids are sent together; returns the flat Location list for that state and township,
        /// or null when the status is not success.
        /// </summary>
        public async Task<IEnumerable<Location>> GetLocationState(long stateid, long townshipid)
        {
            #region "Parameters"
            List<Location> ret_object = null;
            JObject par = new JObject();
            par.Add("state_id",stateid);
            par.Add("township_id",townshipid);
            #endregion

            string result_text = await _RequestProvider.HttpPostMobileApi(par, "publicapi/Location/GetLocaionState", "");
            JObject resultCheck = JObject.Parse(result_text);
            if(resultCheck["data"]["status"].ToString() == "success")
            {
                ret_object = JsonConvert.DeserializeObject<List<Location>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// Unfiltered counterpart of GetTownshipState: posts a null body and returns every township
        /// the server sends, or null on a non-success status.
        /// </summary>
        public async Task<IEnumerable<TownshipModel>> GetTownshipAll()
        {
            #region "Parameters"
            List<TownshipModel> ret_object = null;
            #endregion

            string result_text = await _RequestProvider.HttpPostMobileApi(null, "publicapi/Location/GetTownshipAll", "");
            JObject resultCheck = JObject.Parse(result_text);
            if (resultCheck["data"]["status"].ToString() == "success")
            {
                ret_object = JsonConvert.DeserializeObject<List<TownshipModel>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }
    }
}
