/*
 * Lists an institution's loan plans of one loan type. It posts zalmenix_id and loan_type to
 * publicapi/LoanPlan/GetLoanPlanList and deserializes data.list into Loan_Option items, or returns
 * null when the request fails.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.MFIDetail_LoanPlanService))]
namespace SellaLor.Services.ZALMENIXService
{
    public class MFIDetail_LoanPlanService : IMFIDetail_LoanPlanService
    {
        private IRequestProviderService _RequestProvider;

        public MFIDetail_LoanPlanService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Both values are sent unchanged; the view model's all-plans list calls this with 0 and
        /// -1.
        /// </summary>
        public async Task<IEnumerable<Loan_Option>> GetList(int zalmenix_id, int loan_type)
        {
            List<Loan_Option> ret_object = null;
            JObject json_data = new JObject();
            json_data.Add("zalmenix_id", zalmenix_id);
            json_data.Add("loan_type", loan_type);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "publicapi/LoanPlan/GetLoanPlanList", "").Result;
            if (result != "false")
            {
                JObject resultCheck = JObject.Parse(result);
                // A body without data or list throws a NullReferenceException out of the task.
                ret_object = JsonConvert.DeserializeObject<List<Loan_Option>>(resultCheck["data"]["list"].ToString());
            }
            return ret_object;
        }
    }
}
