/*
 * Wraps the customer-group loan endpoints under mobileapi/CustomerGroup. Each method packs its
 * arguments into a JObject, posts it through the request provider resolved from DependencyService,
 * waits on the string reply and parses it as JSON. Most methods require data.status to be
 * "success" and then either deserialize data.list into models or return data.statuscode as a
 * string. SelectedLoanOption and GetGroupByCustGroupID test data.statuscode against "1" instead.
 * Errors inside the try blocks are logged to the console, and the method then returns its default:
 * null for lists and models, an empty string for status codes.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.GroupLoan.GroupLoanService))]
namespace SellaLor.Services.GroupLoan
{
    /// <summary>
    /// Registered with DependencyService by the assembly attribute above, so callers obtain it as
    /// IGroupLoanService rather than constructing it.
    /// </summary>
    internal class GroupLoanService : IGroupLoanService
    {
        /// <summary>
        /// Resolved once in the constructor and used for every request.
        /// </summary>
        private IRequestProviderService _RequestProvider;

        /// <summary>
        /// Each method that uses this field replaces it with the reply it has just parsed before
        /// reading from it, so its value only has meaning within that call.
        /// </summary>
        private JObject att_req_json;

        public GroupLoanService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public Task<IEnumerable<CustomerGroupMemberModel>> GetList()
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<CustomerGroupMemberModel>> GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null, not an empty list, when the reply status is not "success" or when any step
        /// throws.
        /// </summary>
        public async Task<IEnumerable<CustomerGroupMemberModel>> GetGroupList(int customerid,long mfiid)
        {
            List<CustomerGroupMemberModel> att_req_list = null;
            JObject json = new JObject();

            json.Add("customerid", customerid);
            json.Add("mfiid", mfiid);
            try
            {
                // Reading .Result blocks until the post finishes. Because the method contains no
                // await, it runs synchronously and hands back an already completed task. A failure
                // inside the provider's task surfaces here wrapped in an AggregateException and is
                // caught below.
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/GetGroupList", "").Result);
                // If the reply has no "data" or "status" key, the indexer yields null and ToString
                // throws. The catch block then leaves the result null.
                if (req_json["data"]["status"].ToString() == "success")
                {
                    // data.list is turned back into JSON text and deserialized into the member
                    // models.
                    att_req_list = JsonConvert.DeserializeObject<List<CustomerGroupMemberModel>>(req_json["data"]["list"].ToString());
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the exception message.
                Console.WriteLine(ex.StackTrace);

            }
            return att_req_list;
        }

        /// <summary>
        /// Returns data.statuscode, boxed as object, on success. Otherwise it returns an empty
        /// string, so callers should compare the string rather than test for null.
        /// </summary>
        public async Task<object> SetLeaderLoanApprove(long customergroupid)
        {
            string req_flag = "";
            JObject json = new JObject();

            json.Add("customer_groupid", customergroupid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/SetLeaderLoanApprove", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    req_flag = req_json["data"]["statuscode"].ToString();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return req_flag;
        }

        /// <summary>
        /// All three ids are sent together. The reply's statuscode is passed back on success and an
        /// empty string in any other case.
        /// </summary>
        public async Task<object> LeaveGroup(long group_memberid, long customer_groupid,long customerid)
        {
            string req_flag = "";
            JObject json = new JObject();

            json.Add("group_memberid", group_memberid);
            json.Add("customer_groupid", customer_groupid);
            json.Add("customerid", customerid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/LeaveGroup", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    req_flag = req_json["data"]["statuscode"].ToString();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return req_flag;
        }

        /// <summary>
        /// Follows the same pattern as SetLeaderLoanApprove, keyed only by customer_groupid.
        /// </summary>
        public async Task<object> DeleteGroup(long customer_groupid)
        {
            string req_flag = "";
            JObject json = new JObject();

            json.Add("customer_groupid", customer_groupid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/DeleteGroup", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    req_flag = req_json["data"]["statuscode"].ToString();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);

            }
            return req_flag;
        }

        /// <summary>
        /// Same shape as GetGroupList, but it lists the members of one group by customer_groupid.
        /// Returns null on failure.
        /// </summary>
        public async Task<IEnumerable<CustomerGroupMemberModel>> GetGroupMemberList(long customer_groupid)
        {
            List<CustomerGroupMemberModel> att_req_list = null;
            JObject json = new JObject();

            json.Add("customer_groupid", customer_groupid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/GetGroupMemberList", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    att_req_list = JsonConvert.DeserializeObject<List<CustomerGroupMemberModel>>(req_json["data"]["list"].ToString());
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return att_req_list;
        }

        /// <summary>
        /// The id is sent as "mfiid" and the loan type as "loantype". The post and the JSON parse
        /// sit outside the try block, so transport or parse errors propagate to the caller. Only
        /// the deserialization step is guarded.
        /// </summary>
        public async Task<IEnumerable<Loan_Option>> GetGroupLoanPlanList(long zalmenix_id, int loan_type)
        {
            JObject json_data = new JObject();
            json_data.Add("mfiid", zalmenix_id);
            json_data.Add("loantype", loan_type);
            string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/CustomerGroup/SearchGroupLoanPlan", "").Result;
            List<Loan_Option> att_req_list = null;

            // This reply carries no status check: data itself is expected to be the array of plan
            // options.
            att_req_json = JObject.Parse(result);
            try
            {
                // If data is an object rather than an array, deserialization throws. The catch
                // then returns null.
                att_req_list = JsonConvert.DeserializeObject<List<Loan_Option>>(att_req_json["data"].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// Sends the id as "mfiid" together with "optionid". Success is judged by statuscode "1",
        /// not by status, and the options are read from data.list.
        /// </summary>
        public async Task<IEnumerable<Loan_Option>> SelectedLoanOption(long zalmenix_id,long loanoption_id)
        {
            JObject json_data = new JObject();
            json_data.Add("mfiid", zalmenix_id);
            json_data.Add("optionid", loanoption_id);
            List<Loan_Option> att_req_list = null;

            try
            {
                string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/CustomerGroup/SelectedLoanPlan", "").Result;
                att_req_json = JObject.Parse(result);
                if (att_req_json["data"]["statuscode"].ToString() == "1")
                {
                    att_req_list = JsonConvert.DeserializeObject<List<Loan_Option>>(att_req_json["data"]["list"].ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// Removes a member by group_memberid within customer_groupid. Returns the reply's
        /// statuscode, or an empty string.
        /// </summary>
        public async Task<object> KickMember(long group_memberid, long customer_groupid)
        {
            string req_flag = "";
            JObject json = new JObject();

            json.Add("group_memberid", group_memberid);
            json.Add("customer_groupid", customer_groupid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/KickMember", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    req_flag = req_json["data"]["statuscode"].ToString();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);

            }
            return req_flag;

        }
        /// <summary>
        /// Despite the return type, the result is the status code string (or an empty string), not
        /// the loan data itself.
        /// </summary>
        public async Task<object> GetGroupMemberChosenLoan(long optionid, long customerid, long customer_groupid)
        {
            string req_flag = "";
            JObject json = new JObject();

            json.Add("optionid", optionid);
            json.Add("customerid", customerid);
            json.Add("customer_groupid", customer_groupid);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/GetGroupMemberChosenLoan", "").Result);
                if (req_json["data"]["status"].ToString() == "success")
                {
                    req_flag = req_json["data"]["statuscode"].ToString();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);

            }
            return req_flag;
        }

        /// <summary>
        /// data.list is deserialized into a single CustomerGroupModel, so for a match the reply
        /// must hold an object there. Any other statuscode yields null.
        /// </summary>
        public async Task<CustomerGroupModel> GetGroupByCustGroupID(long customer_groupid)
        {
            JObject json_data = new JObject();
            json_data.Add("customer_groupid", customer_groupid);
            CustomerGroupModel att_req_list = null;

            try
            {
                string result = _RequestProvider.HttpPostMobileApi(json_data, "mobileapi/CustomerGroup/SearchGroupByCustGroupID", "").Result;
                att_req_json = JObject.Parse(result);
                if (att_req_json["data"]["statuscode"].ToString() == "1")
                {
                    att_req_list = JsonConvert.DeserializeObject<CustomerGroupModel>(att_req_json["data"]["list"].ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// The JObject only carries the path. customer_groupid travels as the last URL segment, and
        /// the file is handed to HttpPostFileMobileApi by path with a null body. The method returns
        /// the parsed reply as a JObject.
        /// </summary>
        public async Task<object> SaveGroupPhoto(string file_Path, long customer_groupid)
        {
            JObject json = new JObject();
            json.Add("file_Path", file_Path);

            JObject req_json = null;
            string requestResult = "";
            try
            {
                // With an empty path, no upload is made and null is returned. For example,
                // file_Path "" skips the request entirely.
                if (json.GetValue("file_Path").ToString() != "")
                {
                    // This call is truly awaited, unlike the other methods here, so the caller's
                    // thread is not blocked while the file uploads.
                    requestResult = await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/CustomerGroup/SaveGroupPhoto/" + customer_groupid.ToString(), json.GetValue("file_Path").ToString());
                    req_json = JObject.Parse(requestResult);
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are swallowed without logging, so both a failed upload and a skipped one
            // return null.
            return req_json;
        }

    }
}
