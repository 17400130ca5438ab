/*
 * Asks the server to compute a loan. The institution, loan plan option, amount and period go in a
 * JSON body to publicapi/LoanPlan/LoanCalculator. The answer's data becomes a
 * LoanCalculatorResultModel holding total interest and total repayment as text, plus the
 * CalculatorModel rows of data.list. A failed request gives null.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.LoanCalculatorService))]
namespace SellaLor.Services.ZALMENIXService
{
    public class LoanCalculatorService : ILoanCalculatorService
    {
        private IRequestProviderService _RequestProvider;

        public LoanCalculatorService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public async Task<LoanCalculatorResultModel> GetLoanCalculatorResult(long zalmenix_id, long optionid, string loan_amount, decimal period)
        {
            LoanCalculatorResultModel ret_object = null;
            JObject json_data = new JObject();
            json_data.Add("zalmenix_id", zalmenix_id);
            json_data.Add("optionid", optionid);
            // The amount stays the caller's string, so its text reaches the server unchanged.
            json_data.Add("amount", loan_amount);
            json_data.Add("period", period);
            // Blocks on the request; the empty header makes the provider use the stored login
            // header.
            string result = _RequestProvider.HttpPostMobileApi(json_data, "publicapi/LoanPlan/LoanCalculator", "").Result;
            // Only the "false" marker is checked. A body without data, or without one of its three
            // fields, throws a NullReferenceException out of the task.
            if (result != "false")
            {
                JToken data = JObject.Parse(result)["data"];
                ret_object = new LoanCalculatorResultModel
                {
                    totalInterest = data["totalInterest"].ToString(),
                    totalRepayment = data["totalRepayment"].ToString(),
                    CalculatorModelList = JsonConvert.DeserializeObject<List<CalculatorModel>>(data["list"].ToString())
                };
            }
            return ret_object;
        }
    }
}
