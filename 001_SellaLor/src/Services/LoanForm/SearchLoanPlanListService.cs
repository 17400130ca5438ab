/*
 * Searches public loan plans that fit a requested amount, income, period and loan type, and
 * deserializes the reply's data array into Loan_Option models. The request waits on .Result, and
 * only deserialization is guarded.
 */
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.LoanForm.SearchLoanPlanListService))]
namespace SellaLor.Services.LoanForm
{
    internal class SearchLoanPlanListService : ISearchLoanPlanListService
    {
        private IRequestProviderService _RequestProvider;

        private JObject att_req_json;

        public SearchLoanPlanListService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Sends all four search fields from the model under capitalised keys.
        /// </summary>
        public async Task<IEnumerable<Loan_Option>> GetLoanPlanList(SearchLoanPlanModel item)
        {
            JObject json_data = new JObject();
            json_data.Add("LoanAmount", item.LoanAmount);
            json_data.Add("IncomeAmount", item.IncomeAmount);
            json_data.Add("LoanPeriod", item.LoanPeriod);
            json_data.Add("LoanType", item.LoanType);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "publicapi/SearchLoanPlanList/SearchLoanPlan", "").Result;
            List<Loan_Option> att_req_list = null;

            // Parsing happens outside the try block, so a non-JSON reply or a transport error
            // reaches the caller. A data value that is not an array is caught and logged, leaving
            // the result null.
            att_req_json = JObject.Parse(result);
            try
            {
                att_req_list = JsonConvert.DeserializeObject<List<Loan_Option>>(att_req_json["data"].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return att_req_list;
        }

        Task<Loan_Option> IDataService<Loan_Option>.GetList()
        {
            throw new NotImplementedException();
        }

        Task<Loan_Option> IDataService<Loan_Option>.GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }
    }
}
