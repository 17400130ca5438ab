/*
 * Makes three loan plan calls to the server. Each builds a JSON body, blocks on the shared request
 * provider and reads the answer's data: the rule of a loan plan option, choosing a plan and
 * maturity for a group, and a customer's current loan with an institution. Each returns null when
 * the provider reports "false". A body that lacks data throws out of the returned task.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.MFIDetail_LoanRuleService))]
namespace SellaLor.Services.ZALMENIXService
{
    public class MFIDetail_LoanRuleService : IMFIDetail_LoanRuleService
    {
        private IRequestProviderService _RequestProvider;

        public MFIDetail_LoanRuleService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Only the option's zalmenix_id and optionid are sent; the rule is read from data.list.
        /// </summary>
        public async Task<Loan_Rule> GetLoanRule(Loan_Option item)
        {
            Loan_Rule ret_object = null;
            JObject json_data = new JObject();
            json_data.Add("zalmenix_id", item.zalmenix_id);
            json_data.Add("optionid", item.optionid);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "publicapi/LoanPlan/GetLoanRule", "").Result;
            if (result != "false")
            {
                JObject resultCheck = JObject.Parse(result);
                ret_object = JsonConvert.DeserializeObject<Loan_Rule>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }

        public async Task<object> ChooseLoanPlan(string groupid, int zalmenix_id, int optionid, decimal period)
        {
            JObject json_data = new JObject();
            json_data.Add("groupid", groupid);
            json_data.Add("zalmenix_id", zalmenix_id);
            json_data.Add("optionid", optionid);
            // The period is sent to the server under the name maturity.
            json_data.Add("maturity", period);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/CustomerGroup/ChooseLoanPlan", "").Result;
            if (result == "false")
            {
                return null;
            }
            // Returns the raw statuscode JToken, not a string or a number, so callers compare its
            // text. It is null when data has no statuscode.
            return JObject.Parse(result)["data"]["statuscode"];
        }

        public async Task<FindCurrentLoanModel> FindCurrentLoan(int zalmenix_id, int customerid, long loan_type, string groupid)
        {
            FindCurrentLoanModel ret_object = null;
            JObject json_data = new JObject();
            json_data.Add("zalmenix_id", zalmenix_id);
            json_data.Add("customerid", customerid);
            json_data.Add("loan_type", loan_type);
            json_data.Add("groupid", groupid);
            // The body carries zalmenix_id, customerid, loan_type and groupid under those names.
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/LoanApplication/FindCurrentLoan", "").Result;
            if (result != "false")
            {
                JObject resultCheck = JObject.Parse(result);
                // Unlike the rule, the whole data object is the model, not one of its fields.
                ret_object = JsonConvert.DeserializeObject<FindCurrentLoanModel>(resultCheck["data"].ToString());
            }
            return ret_object;
        }
    }
}
