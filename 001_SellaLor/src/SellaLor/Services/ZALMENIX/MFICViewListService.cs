using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.MFICViewListService))]
namespace SellaLor.Services.ZALMENIXService
{
    // the categories of loan plans and the plans they list (MFICViewList, LoanPlanCViewList, LoanType)
    public interface IMFICViewListService
    {
        Task<IEnumerable<ZALMENIXLoanPlanModel>> GetLoanPlanViewList();
        Task<IEnumerable<Loan_Option>> GetLoanPlanList();
    }

    public class MFICViewListService : IMFICViewListService
    {
        private IRequestProviderService _RequestProvider;

        public MFICViewListService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public async Task<IEnumerable<ZALMENIXLoanPlanModel>> GetLoanPlanViewList()
        {
            List<ZALMENIXLoanPlanModel> ret_object = null;
            string result = _RequestProvider.HttpPostMobileApi(null, "publicapi/LoanPlan/GetLoanPlanViewList", "").Result;
            if (result != "false")
            {
                ret_object = JsonConvert.DeserializeObject<List<ZALMENIXLoanPlanModel>>(JObject.Parse(result)["data"].ToString());
            }
            return ret_object;
        }

        public async Task<IEnumerable<Loan_Option>> GetLoanPlanList()
        {
            List<Loan_Option> ret_object = null;
            string result = _RequestProvider.HttpPostMobileApi(null, "publicapi/LoanPlan/GetActiveLoanPlanList", "").Result;
            if (result != "false")
            {
                ret_object = JsonConvert.DeserializeObject<List<Loan_Option>>(JObject.Parse(result)["data"].ToString());
            }
            return ret_object;
        }
    }
}
