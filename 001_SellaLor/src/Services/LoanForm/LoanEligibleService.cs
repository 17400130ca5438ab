/*
 * Fetches loan-plan eligibility rules, the township license areas of an institution and a plan's
 * ordered page list from the server's public API. Each public method puts its ids in a JObject and
 * hands it, with its API path, to GetList. GetList posts the body through IRequestProviderService
 * and turns the data.list array of the reply into typed items. Any failure reply gives an empty
 * list instead of throwing.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.LoanForm.LoanEligibleService))]
namespace SellaLor.Services.LoanForm
{
    /// <summary>
    /// The assembly-level Dependency attribute registers this class, so
    /// DependencyService.Get&lt;ILoanEligibleService&gt;() creates it.
    /// </summary>
    internal class LoanEligibleService : ILoanEligibleService
    {
        private IRequestProviderService _RequestProvider;

        public LoanEligibleService()
        {
            // The request provider is resolved once per instance and used by all three lookups.
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public async Task<IEnumerable<LoanEligibleModel>> GetEligibleRuleList(long loanPlanId, EligibleValueType eligibleType)
        {
            JObject json_data = new JObject();
            json_data.Add("optionid", loanPlanId);
            // The enum goes over the wire as its integer value, not as its name.
            json_data.Add("eligible_type", (int)eligibleType);
            return await GetList<LoanEligibleModel>(json_data, "publicapi/LoanPlan/GetEligibleRuleList").ConfigureAwait(false);
        }

        public async Task<IEnumerable<ZALMENIXLicenseAreaModel>> GetZALMENIXLicenseAreaTownship(long zalmenix_id)
        {
            JObject json_data = new JObject();
            json_data.Add("zalmenix_id", zalmenix_id);
            return await GetList<ZALMENIXLicenseAreaModel>(json_data, "publicapi/zalmenix/GetLicenseAreaTownship").ConfigureAwait(false);
        }

        public async Task<IEnumerable<LoanPlanPage>> GetPageList(int optionid)
        {
            JObject json_data = new JObject();
            json_data.Add("optionid", optionid);
            var pages = await GetList<LoanPlanPage>(json_data, "publicapi/LoanPlan/GetPageList").ConfigureAwait(false);
            // Sorted by srno ascending, because PageDynamic walks the list by index; OrderBy is
            // stable, so pages with equal srno keep the server's order.
            return pages.OrderBy(x => x.srno).ToList();
        }

        private async Task<List<T>> GetList<T>(JObject json_data, string path)
        {
            // ConfigureAwait(false) lets the rest of this method and its callers' continuations
            // run off the UI thread, so callers must marshal any UI update.
            string result = await _RequestProvider.HttpPostMobileApi(json_data, path, "").ConfigureAwait(false);
            // The provider's literal "false" reply marks a failed request; it gives an empty list.
            if (result == "false")
            {
                return new List<T>();
            }
            JObject att_req_json = JObject.Parse(result);
            // If data or status is missing, the null-conditional chain gives null, which is not
            // "success", so the result is an empty list rather than an exception.
            if (att_req_json["data"]?["status"]?.ToString() != "success")
            {
                return new List<T>();
            }
            // E.g. {"data":{"status":"success","list":[{...},{...}]}} yields two items of T.
            return JsonConvert.DeserializeObject<List<T>>(att_req_json["data"]["list"].ToString());
        }
    }
}
