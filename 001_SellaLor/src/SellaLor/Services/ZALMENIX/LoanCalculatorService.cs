using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
            json_data.Add("loan_amount", loan_amount);
            json_data.Add("period", period);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "publicapi/LoanCalculator/GetLoanCalculatorResult", "").Result;
            if (result != "false")
            {
                JObject resultCheck = JObject.Parse(result);
                ret_object = JsonConvert.DeserializeObject<LoanCalculatorResultModel>(resultCheck["data"].ToString());
            }
            return ret_object;
        }
    }
}
