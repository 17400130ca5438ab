/*
 * Serves the loan application list screens. It pages the customer's submitted loans from the
 * mobile API and decorates each row with a status label, icon file and hex colour for display. It
 * also loads one loan's detail, cancels a loan, fetches repayment data, and reads and saves
 * requests for additional documents. SaveAdditionalInfo runs in two stages: it uploads each item's
 * image first, then posts all items with the returned file ids in one save call. Every method
 * blocks on the request provider's task with .Result despite the async signature, so each runs to
 * completion on the calling thread. Response shapes differ: some methods test data.status, others
 * a top-level or nested statuscode.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.ZALMENIXPendingList.ZALMENIXPendingListService))]
namespace SellaLor.Services.ZALMENIXPendingList
{
    /// <summary>
    /// The assembly attribute registers this class for DependencyService lookup as
    /// IMFIPendingListService.
    /// </summary>
    public class ZALMENIXPendingListService : IMFIPendingListService
    {
        /// <summary>
        /// Scratch holder for the last parsed reply; each method that uses it assigns it before
        /// reading, so nothing carries over between calls.
        /// </summary>
        private JObject att_req_json;
        private IRequestProviderService _RequestProvider;
        String token = GlobalFunction.ReadAppSetting("accesstoken");
        String imeitoken = GlobalFunction.ReadAppSetting("IMEI");
        String MyPhone = GlobalFunction.ReadAppSetting("MyPhone");

        #region Constructor
        public ZALMENIXPendingListService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        #endregion Constructor

        /// <summary>
        /// Returns null when the server reports a top-level fail. Returns an empty list when the
        /// reply is the literal text false or data.status is not success. Otherwise returns the
        /// deserialized rows after their display fields are filled in.
        /// </summary>
        public async Task<IEnumerable<SellaLor.Models.ZALMENIXPending>> GetPendingList(JObject Pend)
        {
            #region "Parameters"
            List<ZALMENIXPending> ret_object = new List<ZALMENIXPending>();
            JObject par = new JObject();
            // Paging and filter values are copied by key from the caller's JObject, so the caller
            // must use exactly these key names.
            par.Add("customerid", Pend["customerid"]);
            par.Add("Cur_Row", Pend["Cur_Row"]);
            par.Add("pageSize", Pend["pageSize"]);
            par.Add("Change", Pend["Change"]);
            par.Add("Status", Pend["Status"]);
            #endregion

            // Uses PostAsync with a null third argument, where the other calls in this class pass
            // an empty string.
            string result_text = _RequestProvider.PostAsync("mobileapi/PendingList/LoanPendingList", par, null).Result;
            // The provider can answer with the literal string false instead of JSON; that case
            // skips parsing and leaves the empty list, so the loop below does nothing.
            if (result_text != "false")
            {
                att_req_json = JObject.Parse(result_text);
                JObject resultCheck = JObject.Parse(result_text);
                // Checked before data.status because a fail reply is detected at the top level;
                // returning here also skips the decoration loop.
                if (resultCheck["status"] != null && resultCheck["status"].ToString() == "fail")
                {
                    ret_object = null;
                    return null;
                }
                if (resultCheck["data"]["status"].ToString() == "success")
                    ret_object = JsonConvert.DeserializeObject<List<ZALMENIXPending>>(att_req_json["data"]["list"].ToString());
                else
                    ret_object = new List<ZALMENIXPending>();
            }
            // Each row is decorated in place. Non-group rows fill Icons and statuscheck, group
            // rows fill IconsGPLoan and statuscheckGPLoan, and both set boxviewColor. A status
            // with no branch, such as 3 or 5, leaves those fields as the deserializer set them.
            foreach (ZALMENIXPending item in ret_object)
            {
                // Builds the display title: for example, loan_name "Home" with period 12 gives
                // "Home - 12 Months".
                item.loan_type1 = item.loan_name + " - " + item.period + " Months";

                // Every row gets the same navigation icon regardless of loan type or status.
                item.IM = "NextPurple.png";
                // Single-loan status map, repeated below for types 2, 4 and 7: 0 Pending orange, 1
                // Approved green, 2 Rejected red, 4 Approved In Principle purple, 6 Processing
                // olive, 7 Canceled red, 8 Completed olive, 9 Default red.
                if (item.loan_type == 0)//Submit
                {
                    if (item.status == 0)//Pending
                    {
                        item.Icons = "wait_file.png";
                        item.statuscheck = "Pending";
                        item.boxviewColor = "#FFA500"; //Orange
                    }
                    else if (item.status == 1)//Approved
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Approved";
                        item.boxviewColor = "#008000";//Green
                    }
                    else if (item.status == 2)//Reject
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Rejected";
                        item.boxviewColor = "#FF0000";//red
                    }
                    else if (item.status == 4)
                    {
                        item.Icons = "await_file.png";
                        item.statuscheck = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";//"Purple"
                    }
                    else if(item.status == 6)
                    {
                        item.Icons = "processing_file.png";
                        item.statuscheck = "Processing";
                        item.boxviewColor = "#9CAA0E"; //"Bright Olive Title Color"
                    }
                    else if (item.status == 7)//Cancel
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Canceled";
                        item.boxviewColor = "#FF0000";//"Red"
                    }
                    else if (item.status == 8)//Completed
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Completed";
                        item.boxviewColor = "#9CAA0E"; //"Bright Olive Title Color"
                    }
                    else if (item.status == 9)//Default
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Default";
                        item.boxviewColor = "#FF0000";//"Red"
                    }
                }
                else if (item.loan_type == 1 && item.customer_groupid != 0)//Group Loan
                {
                    // Group loans write the GP fields instead of the single-loan ones. A
                    // group-type row whose customer_groupid is 0 matches neither this branch nor
                    // any later one, so it keeps only its title and navigation icon.
                    if (item.status == 0)
                    {
                        item.IconsGPLoan = "wait_file.png";
                        item.statuscheckGPLoan = "Pending";
                        item.boxviewColor = "#FFA500";  //Orange
                    }
                    else if (item.status == 1)
                    {
                        item.IconsGPLoan = "accept_file.png";
                        item.statuscheckGPLoan = "Approved";
                        item.boxviewColor = "#008000";  //Green
                    }
                    else if (item.status == 2)
                    {
                        item.IconsGPLoan = "reject_file.png";
                        item.statuscheckGPLoan = "Rejected";
                        item.boxviewColor = "#FF0000";  //red
                    }
                    else if(item.status == 4)
                    {
                        item.IconsGPLoan = "await_file.png";
                        item.statuscheckGPLoan = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";  //"Purple"
                    }
                    else if(item.status == 6)
                    {
                        item.IconsGPLoan = "processing_file.png";
                        item.statuscheckGPLoan = "Processing";
                        item.boxviewColor = "#9CAA0E";  //"Bright Olive Title Color"
                    }
                    else
                    {
                        // Status 7 counts as Canceled only while GroupLoanStatus is 0, 2 or 7.
                        // With any other group status, a status-7 row matches neither test below
                        // and gets no GP label or colour.
                        if (item.GroupLoanStatus == 0 || item.GroupLoanStatus == 2 || item.GroupLoanStatus == 7)
                        {
                            if (item.status == 7)
                            {
                                item.IconsGPLoan = "reject_file.png";
                                item.statuscheckGPLoan = "Canceled";
                                item.boxviewColor = "#FF0000";//"Red"
                                // Ends this row's handling; the 8 and 9 tests after it could not
                                // match status 7 anyway.
                                continue;
                            }
                        }
                        // Completed and Default apply whatever the GroupLoanStatus is.
                        if (item.status == 8)
                        {
                            item.IconsGPLoan = "accept_file.png";
                            item.statuscheckGPLoan = "Completed";
                            item.boxviewColor = "#9CAA0E";  //"Bright Olive Title Color"
                        }
                        else if (item.status == 9)
                        {
                            item.IconsGPLoan = "reject_file.png";
                            item.statuscheckGPLoan = "Default";
                            item.boxviewColor = "#FF0000";  //red
                        }
                    }
                }
                else if (item.loan_type == 2)//HP
                {
                    // Same labels and colours as loan_type 0, written to the non-group fields.
                    if (item.status == 0)
                    {
                        item.Icons = "wait_file.png";
                        item.statuscheck = "Pending";
                        item.boxviewColor = "#FFA500";
                    }
                    else if (item.status == 1)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Approved";
                        item.boxviewColor = "#008000";
                    }
                    else if (item.status == 2)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Rejected";
                        item.boxviewColor = "#FF0000";
                    }
                    else if(item.status == 4)
                    {
                        item.Icons = "await_file.png";
                        item.statuscheck = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";
                    }
                    else if(item.status == 6)
                    {
                        item.Icons = "processing_file.png";
                        item.statuscheck = "Processing";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 7)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Canceled";
                        item.boxviewColor = "#FF0000";
                    }
                    else if (item.status == 8)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Completed";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 9)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Default";
                        item.boxviewColor = "#FF0000";
                    }
                }
                else if (item.loan_type == 3 && item.customer_groupid != 0)//HP GP
                {
                    // Group variant of type 2. It follows the same rules as loan_type 1, including
                    // the customer_groupid requirement and the GroupLoanStatus condition on
                    // cancellation.
                    if (item.status == 0)
                    {
                        item.IconsGPLoan = "wait_file.png";
                        item.statuscheckGPLoan = "Pending";
                        item.boxviewColor = "#FFA500";
                    }
                    else if (item.status == 1)
                    {
                        item.IconsGPLoan = "accept_file.png";
                        item.statuscheckGPLoan = "Approved";
                        item.boxviewColor = "#008000";
                    }
                    else if (item.status == 2)
                    {
                        item.IconsGPLoan = "reject_file.png";
                        item.statuscheckGPLoan = "Rejected";
                        item.boxviewColor = "#FF0000";
                    }
                    else if (item.status == 4)
                    {
                        item.IconsGPLoan = "await_file.png";
                        item.statuscheckGPLoan = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";
                    }
                    else if (item.status == 6)
                    {
                        item.IconsGPLoan = "processing_file.png";
                        item.statuscheckGPLoan = "Processing";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else
                    {
                        // Same cancellation rule as the type 1 group branch: status 7 is labelled
                        // only for GroupLoanStatus 0, 2 or 7.
                        if (item.GroupLoanStatus == 0 || item.GroupLoanStatus == 2 || item.GroupLoanStatus == 7)
                        {
                            if (item.status == 7)
                            {
                                item.IconsGPLoan = "reject_file.png";
                                item.statuscheckGPLoan = "Canceled";
                                item.boxviewColor = "#FF0000";//"Red"
                                continue;
                            }
                        }
                        if (item.status == 8)//Completed
                        {
                            item.IconsGPLoan = "accept_file.png";
                            item.statuscheckGPLoan = "Completed";
                            item.boxviewColor = "#9CAA0E";
                        }
                        else if (item.status == 9)//Default
                        {
                            item.IconsGPLoan = "reject_file.png";
                            item.statuscheckGPLoan = "Default";
                            item.boxviewColor = "#FF0000";
                        }
                    }
                }
                else if(item.loan_type == 4)//Instant Loan
                {
                    // Same status map and non-group fields as loan_type 0.
                    if (item.status == 0)
                    {
                        item.Icons = "wait_file.png";
                        item.statuscheck = "Pending";
                        item.boxviewColor = "#FFA500";
                    }
                    else if (item.status == 1)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Approved";
                        item.boxviewColor = "#008000";
                    }
                    else if (item.status == 2)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Rejected";
                        item.boxviewColor = "#FF0000";
                    }
                    else if (item.status == 4)
                    {
                        item.Icons = "await_file.png";
                        item.statuscheck = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";
                    }
                    else if (item.status == 6)
                    {
                        item.Icons = "processing_file.png";
                        item.statuscheck = "Processing";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 7)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Canceled";
                        item.boxviewColor = "#FF0000";
                    }
                    else if (item.status == 8)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Completed";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 9)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Default";
                        item.boxviewColor = "#FF0000";
                    }
                }
                else if(item.loan_type == 7)//Cash After Sale
                {
                    // Same status map and non-group fields as loan_type 0.
                    if (item.status == 0)
                    {
                        item.Icons = "wait_file.png";
                        item.statuscheck = "Pending";
                        item.boxviewColor = "#FFA500";
                    }
                    else if (item.status == 1)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Approved";
                        item.boxviewColor = "#008000";
                    }
                    else if (item.status == 2)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Rejected";
                        item.boxviewColor = "#FF0000";
                    }
                    else if(item.status == 4)
                    {
                        item.Icons = "await_file.png";
                        item.statuscheck = "Approved In Principle";
                        item.boxviewColor = "#A47DAA";
                    }
                    else if(item.status == 6)
                    {
                        item.Icons = "processing_file.png";
                        item.statuscheck = "Processing";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 7)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Canceled";
                        item.boxviewColor = "#FF0000";
                    }
                    else if (item.status == 8)
                    {
                        item.Icons = "accept_file.png";
                        item.statuscheck = "Completed";
                        item.boxviewColor = "#9CAA0E";
                    }
                    else if (item.status == 9)
                    {
                        item.Icons = "reject_file.png";
                        item.statuscheck = "Default";
                        item.boxviewColor = "#FF0000";
                    }
                }
            }
            // Rows with any other loan_type, such as 5 or 6, come back with only the title and
            // navigation icon set.
            return ret_object;
        }

        /// <summary>
        /// Unlike the list call, success here is a top-level statuscode of "1" and the rows sit
        /// directly in data; any other code returns null.
        /// </summary>
        public async Task<IEnumerable<AdditionalListModel>> GetAdditionalLists()
        {
            #region "Parameters"
            List<AdditionalListModel> ret_object = null;
            #endregion

            string result_text = _RequestProvider.HttpPostMobileApi(null, "mobileapi/PendingList/GetAdditionalList", "").Result;
            JObject resultCheck = JObject.Parse(result_text);
            // A reply without a top-level statuscode throws here, and nothing catches it.
            if (resultCheck["statuscode"].ToString() == "1")
            {
                ret_object = JsonConvert.DeserializeObject<List<AdditionalListModel>>(resultCheck["data"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// Takes a JObject whose AdditionalInfoData array lists items with ZALMENIXLoanID, mfiid,
        /// ImagePath, Title and Description. Returns an anonymous object with status and message.
        /// The status is success only when every image upload and the final save report statuscode
        /// 1.
        /// </summary>
        public async Task<object> SaveAdditionalInfo(JObject addInfo)
        {
            #region "Parameters"
            JObject par = addInfo;
            string lMFIID = "";
            string lZALMENIXLoanID = "";
            #endregion

            if(par.GetValue("AdditionalInfoData") != null)
            {
                JArray data = new JArray();
                foreach (var item in par.GetValue("AdditionalInfoData"))
                {
                    // The loan and mfi ids are overwritten on each pass, so the batch is saved
                    // under the values of the last item; all items are expected to share them.
                    lZALMENIXLoanID = item["ZALMENIXLoanID"].ToString();
                    lMFIID = item["mfiid"].ToString();
                    string displayImg = item["ImagePath"].ToString();
                    string title = item["Title"].ToString();
                    string description = item["Description"].ToString();
                    // An item without an image is sent with fileid "0".
                    string file_id = "0";
                    if (displayImg != "")
                    {
                        // The image path goes to the file upload call with the loan id and mfi id
                        // appended to the route, one upload per item before anything is saved.
                        string img_upload = _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/AdditionalPhoto/" + lZALMENIXLoanID + "/" + lMFIID, displayImg).Result;
                        JObject img_ret_object = JObject.Parse(img_upload);
                        // The upload reply nests its statuscode under data, and the file id to
                        // record comes from data.fileid.
                        if (img_ret_object["data"]["statuscode"].ToString() == "1")
                        {
                            file_id = img_ret_object["data"]["fileid"].ToString();
                        }
                        else
                        {
                            // A failed upload returns at once, so no save request is made for any
                            // item in the batch, including items whose images were already
                            // uploaded.
                            return new { status = "fail", message = "Fail to upload Additional Information" };
                        }
                    }
                    // For example, one item with an image and one without give two entries: the
                    // first carries the fileid returned by the upload, the second fileid "0".
                    JObject dataItem = new JObject();
                    dataItem.Add("fileid", file_id);
                    dataItem.Add("Title", title);
                    dataItem.Add("Description", description);
                    data.Add(dataItem);
                }
                JObject obj = new JObject();
                obj.Add("mfiid", lMFIID);
                obj.Add("ZALMENIXLoanID", lZALMENIXLoanID);
                obj.Add("AdditionalDatas", data);
                // One save request carries all items. An empty AdditionalInfoData array still
                // reaches this point and posts empty ids with no entries.
                JObject ret_object = JObject.Parse(_RequestProvider.PostAsync("mobileapi/PendingList/SaveAdditionalDocumentRequestInformation", obj, "").Result);
                if (ret_object["data"]["statuscode"].ToString() == "1")
                {
                    return new { status = "success", message = "Save Additional Information Successfully!" };
                }
                else
                {
                    return new { status = "fail", message = "Fail to save Additional Information!" };
                }
            }
            // Reached only when the input has no AdditionalInfoData property.
            return new { status = "fail", message = "Please check your Data!" };

        }

        /// <summary>
        /// Looks up the additional information requests for one customer loan, identified by
        /// customer id, transaction number and customer loan id. Success is a top-level statuscode
        /// of "1"; anything else returns null.
        /// </summary>
        public async Task<IEnumerable<CustomerNotificationModel>> GetCustomerNotification(CustomerNotificationModel custNoti)
        {
            #region "Parameters"
            List<CustomerNotificationModel> ret_object = null;
            JObject par = new JObject();
            par.Add("customerid", custNoti.customerid);
            par.Add("TransactionNo", custNoti.TransactionNo);
            par.Add("customer_loanid", custNoti.customer_loanid);
            #endregion

            string result_text = _RequestProvider.HttpPostMobileApi(par, "mobileapi/PendingList/GetAdditionalInformationList", "").Result;
            JObject resultCheck = JObject.Parse(result_text);
            if (resultCheck["statuscode"].ToString() == "1")
            {
                ret_object = JsonConvert.DeserializeObject<List<CustomerNotificationModel>>(resultCheck["data"].ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// Returns the server's data.statuscode as a string boxed in object, and the caller decides
        /// what each code means. The ids and group transaction number are passed on as given, with
        /// no checks here.
        /// </summary>
        public async Task<object> CancelLoan(int custID, int custLoanID, string zalmenixID, string zalmenixGroupLoanTransactionNo, string zalmenixLoanID)
        {
            #region "Parameters"
            JObject par = new JObject();
            par.Add("CustomerID", custID);
            par.Add("custLoanID", custLoanID);
            par.Add("zalmenixID", zalmenixID);
            par.Add("zalmenixGroupLoanTransactionNo", zalmenixGroupLoanTransactionNo);
            par.Add("ZALMENIXLoanID", zalmenixLoanID);
            #endregion

            string result_text = _RequestProvider.HttpPostMobileApi(par, "mobileapi/LoanApplication/CancelLoanApply", "").Result;
            JObject resultCheck = JObject.Parse(result_text);
            // A reply without a data object throws here; with no catch, the error reaches the
            // caller through the task.
            var ret_object = resultCheck["data"]["statuscode"].ToString();

            return ret_object;
        }

        /// <summary>
        /// Sends zalmenixID under the key MFIID. The whole reply is returned after a round trip
        /// through Json.NET, which yields a JObject for a JSON object, so the caller receives the
        /// full response tree.
        /// </summary>
        public async Task<object> GetCashRepaymentResult(string zalmenixID, string zalmenixLoanID)
        {
            #region "Parameters"
            JObject par = new JObject();
            par.Add("MFIID", zalmenixID);
            par.Add("ZALMENIXLoanID", zalmenixLoanID);
            #endregion

            string result_text = _RequestProvider.HttpPostMobileApi(par, "mobileapi/LoanApplication/GetRepaymentListFromDataSource", "").Result;
            object ret_object = null;
            att_req_json = JObject.Parse(result_text);
            
            try
            {
                // Only this conversion is guarded; a non-JSON reply has already thrown at the
                // JObject.Parse above and reaches the caller.
                ret_object = JsonConvert.DeserializeObject<object>(att_req_json.ToString());
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return ret_object;
        }

        /// <summary>
        /// Fetches one loan by ZALMENIXLoanID. Returns null when the provider answers with the
        /// literal text false. Otherwise data.list is read as a single ZALMENIXPending with no
        /// status check, and the row gets none of the display fields that GetPendingList fills in.
        /// </summary>
        public async Task<ZALMENIXPending> GetPendingDetail(string ZALMENIXLoanID)
        {
            #region "Parameters"
            ZALMENIXPending ret_object = null;
            JObject par = new JObject();
            par.Add("ZALMENIXLoanID", ZALMENIXLoanID);
            #endregion

            string result_text = _RequestProvider.HttpPostMobileApi(par, "mobileapi/PendingList/LoanPendingListByZALMENIXLoanID", "").Result;
            if (result_text != "false")
            {
                att_req_json = JObject.Parse(result_text);
                ret_object = JsonConvert.DeserializeObject<ZALMENIXPending>(att_req_json["data"]["list"].ToString());
            }

            return ret_object;
        }

        public Task<IEnumerable<ZALMENIXPending>> GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<ZALMENIXPending>> GetList()
        {
            throw new NotImplementedException();
        }
    }
}
