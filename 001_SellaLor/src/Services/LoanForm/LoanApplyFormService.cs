/*
 * Loads the lookup data a loan application form needs: companies, loan-advance companies,
 * departments of a company, and a short customer record. Each method posts the id as "MFIID" or
 * the customer keys, waits on .Result, and skips parsing when the reply text is exactly "false",
 * returning null. Any other reply is parsed and deserialized with no try block, so malformed JSON
 * or missing keys throw to the caller.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.LoanForm.LoanApplyFormService))]
namespace SellaLor.Services.LoanForm
{
    internal class LoanApplyFormService : ILoanApplyFormService
    {
        private IRequestProviderService _RequestProvider;

        /// <summary>
        /// Each method overwrites this with the reply it has just parsed, so its value is only
        /// meaningful within that call.
        /// </summary>
        private JObject att_req_json;

        public LoanApplyFormService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// The company array is read straight from data.
        /// </summary>
        public async Task<IEnumerable<CompanyModel>> GetList(int zalmenix_id)
        {
            List<CompanyModel> att_req_list = null;
            
            JObject json_data = new JObject();
            json_data.Add("MFIID", zalmenix_id);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/GetCompanyList", "").Result;
            // A literal "false" reply leaves the result null. For example, a reply of "false"
            // returns null, whereas "{}" is parsed and then throws on the missing data key.
            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                att_req_list = JsonConvert.DeserializeObject<List<CompanyModel>>(att_req_json["data"].ToString());

            }

            return att_req_list;
        }

        /// <summary>
        /// Uses the loan-advance data source. The list sits under data.dataList rather than data.
        /// </summary>
        public async Task<IEnumerable<LoanAdvanceCompanyModel>> GetLoanAdvanceCompanyList(int zalmenix_id)
        {
            List<LoanAdvanceCompanyModel> att_req_list = null;
            JObject json_data = new JObject();
            json_data.Add("MFIID", zalmenix_id);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/LoanApplication/GetLoanAdvanceCompanyFromDataSource", "").Result;
            if (result != "false")
            {
            att_req_json = JObject.Parse(result);
            att_req_list = JsonConvert.DeserializeObject<List<LoanAdvanceCompanyModel>>(att_req_json["data"]["dataList"].ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// Returns the departments of one company, with both MFIID and CompanyID sent. They are
        /// read from data.dataList.
        /// </summary>
        public async Task<IEnumerable<DepartmentModel>> GetDepartmentList(int zalmenix_id, long company_id)
        {
            List<DepartmentModel> att_req_list = null;
            JObject json_data = new JObject();
            json_data.Add("MFIID", zalmenix_id);
            json_data.Add("CompanyID", company_id);

            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/LoanApplication/GetLoanAdvanceDepartmentFromDataSource", "").Result;
            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                att_req_list = JsonConvert.DeserializeObject<List<DepartmentModel>>(att_req_json["data"]["dataList"].ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// Looks the customer up by id and phone together. data must be an array, even though a
        /// single customer is expected.
        /// </summary>
        public async Task<IEnumerable<CustomerModel>> GetCustomer(int customer_id, string phone_no)
        {
            List<CustomerModel> att_req_list = null;
            JObject json_data = new JObject();
            json_data.Add("customerid", customer_id);
            json_data.Add("phone", phone_no);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/Customer/GetCustomerInformationShort", "").Result;
            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                att_req_list = JsonConvert.DeserializeObject<List<CustomerModel>>(att_req_json["data"].ToString());
            }
            return att_req_list;
        }


        public Task<IEnumerable<CompanyModel>> GetList()
        {
            throw new NotImplementedException();
        }

    }
}
