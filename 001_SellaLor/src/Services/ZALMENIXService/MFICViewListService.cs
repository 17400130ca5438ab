/*
 * Fetches the loan plan categories with a post that carries no data to
 * publicapi/LoanPlan/GetLoanPlanViewList, and deserializes data.list into ZALMENIXLoanPlanModel
 * items. The interface is declared beside this implementation, and the class is registered with
 * the DependencyService.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.ZALMENIXService.MFICViewListService))]
namespace SellaLor.Services.ZALMENIXService
{
    // the categories of loan plans: a name, a description and the institutions and plans they list
    public interface IMFICViewListService
    {
        Task<IEnumerable<ZALMENIXLoanPlanModel>> GetLoanPlanViewList();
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
            // Null rather than an empty list when the request fails; MFICViewListViewModel.Fill
            // then clears its list and catches the error from enumerating null.
            List<ZALMENIXLoanPlanModel> ret_object = null;
            // A null data is posted as "{}" by the request provider.
            string result = _RequestProvider.HttpPostMobileApi(null, "publicapi/LoanPlan/GetLoanPlanViewList", "").Result;
            if (result != "false")
            {
                ret_object = JsonConvert.DeserializeObject<List<ZALMENIXLoanPlanModel>>(JObject.Parse(result)["data"]["list"].ToString());
            }
            return ret_object;
        }
    }
}
