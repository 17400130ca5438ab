/*
 * Searches, creates, joins and invites customer groups, and lists the ZALMENIXModel entries
 * offered for group loans. Requests go through the request provider, using HttpPostMobileApi for
 * some calls and PostAsync for others, and each waits on .Result before parsing the JSON reply
 * into the att_req_json field. SearchGroup, JoinGroup, CreateGroup and InviteGroup have no try
 * block, so transport, parse and missing-key errors reach the caller. The two public GetList
 * overloads catch and log instead. The inviting leader's id is read from app settings once, when
 * the instance is created.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.GroupLoan.JoinGroupService))]
namespace SellaLor.Services.GroupLoan
{
    internal class JoinGroupService : IJoinGroupService
    {
        /// <summary>
        /// Resolved once in the constructor and shared by all requests of this instance.
        /// </summary>
        private IRequestProviderService _RequestProvider;

        /// <summary>
        /// Replaced by every request method before it is read, so it carries nothing from one call
        /// to the next.
        /// </summary>
        private JObject att_req_json;

        /// <summary>
        /// Read once at construction from the "CustomerID" setting. Convert.ToInt32 turns a null
        /// setting into 0, and non-numeric text throws a FormatException while the service is being
        /// created.
        /// </summary>
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        private string header = "";

        public JoinGroupService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Looks a group up by its public group id. The matching group comes from data.data, not
        /// data.list.
        /// </summary>
        public async Task<CustomerGroupModel> SearchGroup(string group_id)
        {
            CustomerGroupModel att_req_list = null;
            JObject json = new JObject();

            json.Add("groupid", group_id);

            string _result = _RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/SearchGroup", "").Result;


            att_req_json = JObject.Parse(_result);
            // Only statuscode "1" counts as found. Any other code returns null, while a reply
            // without data.statuscode throws.
            if (att_req_json["data"]["statuscode"].ToString() == "1")
            {
                att_req_list = JsonConvert.DeserializeObject<CustomerGroupModel>(att_req_json["data"]["data"].ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// Posts the caller's JObject unchanged. The reply's statuscode is returned as a string,
        /// and the caller must interpret it.
        /// </summary>
        public async Task<object> JoinGroup(JObject joinGroupData)
        {
            JObject json = joinGroupData;

            string _result = _RequestProvider.PostAsync("mobileapi/CustomerGroup/JoinGroup", json, "").Result;

            att_req_json = JObject.Parse(_result);
            return att_req_json["data"]["statuscode"].ToString();
        }

        /// <summary>
        /// The selected id is sent as "mfiid". On statuscode "1" the created group is read from
        /// data.data; otherwise null is returned.
        /// </summary>
        public async Task<CustomerGroupModel> CreateGroup(int gType, string group_name, string passcode, int customerid, int selectedMFIid)
        {
            CustomerGroupModel att_req_list = null;

            JObject json = new JObject();

            json.Add("gType", gType);
            json.Add("customer_group_name", group_name);
            json.Add("passcode", passcode);
            json.Add("customerid", customerid);
            json.Add("mfiid", selectedMFIid);

            string _result = _RequestProvider.PostAsync("mobileapi/CustomerGroup/CreateGroup", json, "").Result;

            att_req_json = JObject.Parse(_result);
            if (att_req_json["data"]["statuscode"].ToString() == "1")
            {
                att_req_list = JsonConvert.DeserializeObject<CustomerGroupModel>(att_req_json["data"]["data"].ToString());
            }
            return att_req_list;
        }

        /// <summary>
        /// The leader id comes from the customerId field read at construction, not from the model.
        /// The whole data object is deserialized into GroupInviteModel without checking any status.
        /// </summary>
        public async Task<GroupInviteModel> InviteGroup(GroupInviteModel groupInviteModel)
        {
            JObject json = new JObject();

            json.Add("invite_phoneno", groupInviteModel.Invitephone);
            json.Add("customer_groupid", groupInviteModel.customer_groupid);
            json.Add("groupid", groupInviteModel.groupid);
            json.Add("passcode", groupInviteModel.passcode);
            json.Add("leader_customerid", customerId);

            string _result = _RequestProvider.PostAsync("mobileapi/CustomerGroup/InviteGroup", json, "").Result;

            att_req_json = JObject.Parse(_result);
            return JsonConvert.DeserializeObject<GroupInviteModel>(att_req_json["data"].ToString());
        }

        Task<IEnumerable<CustomerGroupModel>> IDataService<IEnumerable<CustomerGroupModel>>.GetList()
        {
            throw new NotImplementedException();
        }

        Task<IEnumerable<CustomerGroupModel>> IDataService<IEnumerable<CustomerGroupModel>>.GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Posts with no body, so the server's unfiltered group-loan list is returned.
        /// </summary>
        public async Task<IEnumerable<ZALMENIXModel>> GetList()
        {
            List<ZALMENIXModel> att_req_list = null;
            try
            {
                string _result = _RequestProvider.HttpPostMobileApi(null, "publicapi/zalmenix/GetGroupLoanZALMENIXList", "").Result;

                att_req_json = JObject.Parse(_result);

                // A top-level status of "fail" returns null before the data object is read.
                JObject resultJson = JObject.Parse(_result);
                if (resultJson["status"] != null && resultJson["status"].ToString() == "fail")
                {
                    att_req_list = null;
                    return null;
                }

                if (att_req_json["data"]["status"].ToString() == "success")
                {
                    att_req_list = JsonConvert.DeserializeObject<List<ZALMENIXModel>>(att_req_json["data"]["list"].ToString());
                }
                else
                {
                    // On a non-success status, data.message is deserialized as the list. A message
                    // that is not a JSON array throws, and the catch turns that into a null
                    // result.
                    att_req_list = JsonConvert.DeserializeObject<List<ZALMENIXModel>>(att_req_json["data"]["message"].ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return att_req_list;
        }

        /// <summary>
        /// Same flow as the parameterless overload, but the group type is sent as "GroupType" to
        /// filter the list.
        /// </summary>
        public async Task<IEnumerable<ZALMENIXModel>> GetList(int gType)
        {
            List<ZALMENIXModel> att_req_list = null;
            JObject json = new JObject();
            json.Add("GroupType", gType);
            try
            {
                string _result = _RequestProvider.HttpPostMobileApi(json, "publicapi/zalmenix/GetGroupLoanZALMENIXList", "").Result;

                att_req_json = JObject.Parse(_result);

                JObject resultJson = JObject.Parse(_result);
                if (resultJson["status"] != null && resultJson["status"].ToString() == "fail")
                {
                    att_req_list = null;
                    return null;
                }

                if (att_req_json["data"]["status"].ToString() == "success")
                {
                    att_req_list = JsonConvert.DeserializeObject<List<ZALMENIXModel>>(att_req_json["data"]["list"].ToString());
                }
                else
                {
                    att_req_list = JsonConvert.DeserializeObject<List<ZALMENIXModel>>(att_req_json["data"]["message"].ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return att_req_list;
        }
    }
}
