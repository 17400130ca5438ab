/*
 * Wraps the repayment calls to the mobile API: two bank lists (one general, one for a repayment
 * channel) and submission of a repayment. SendPaymentData may first upload a receipt photo and
 * merge the returned file id into the payment JSON before posting it. When an upload is attempted
 * and fails, the repayment is never saved. Each call parses its reply into the shared att_req_json
 * field.
 */
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.Repayment.RepaymentService))]
namespace SellaLor.Services.Repayment
{
    public class RepaymentService : IRepaymentService
    {
        JObject att_req_json;
        IRequestProviderService _RequestProvider;

        public RepaymentService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();

        }
        public async Task<IEnumerable<BankModel>> GetBankList()
        {
            List<BankModel> ret_object = null;
            // A reply of the literal string "false" leaves the result null; otherwise the
            // data.list array is deserialized.
            string result = _RequestProvider.HttpPostMobileApi(null, "mobileapi/LoanApplication/GetBankName", "").Result;

            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                ret_object = JsonConvert.DeserializeObject<List<BankModel>>(att_req_json["data"]["list"].ToString());
            }
            return ret_object;
        }

        public async Task<IEnumerable<BankModel>> GetPaymentServiceList(string mfiid,int ChannelType)
        {
            List<BankModel> ret_object = null;
            JObject _par = new JObject();
            _par.Add("mfiid", mfiid);
            // These two values form the whole request body for the repayment bank lookup.
            _par.Add("ChannelType", ChannelType);
            string result = _RequestProvider.HttpPostMobileApi(_par, "mobileapi/LoanApplication/GetBankNameForRepayment", "").Result;

            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                ret_object = JsonConvert.DeserializeObject<List<BankModel>>(att_req_json["data"]["list"].ToString());
            }
            return ret_object;
        }

        public async Task<object> SendPaymentData(JObject paymentData)
        {
            // _par is the same object as paymentData, not a copy, so the file id added below
            // changes the caller's JObject.
            JObject _par = paymentData;
            string ResultString;
            // get key
            string ZALMENIX_ID = _par.GetValue("MFIID").ToString();
            #region upload Receipt Photo
            // A photo is uploaded only when PaidChannel is not "3" and both photo name and path
            // are present. GetValue returns null for a missing key, so those two checks skip the
            // upload rather than throw. The upload path embeds the photo name and the MFIID value,
            // and the file at ReceiptPhotoPath is sent.
            if (_par.GetValue("PaidChannel").ToString() != "3" && _par.GetValue("ReceiptPhotoName") != null && _par.GetValue("ReceiptPhotoPath") != null)
            {
                // post file first
                ResultString = await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/PaymentReceiptPhoto/" + _par.GetValue("ReceiptPhotoName") + "/" + ZALMENIX_ID, _par.GetValue("ReceiptPhotoPath").ToString());
                att_req_json = JObject.Parse(ResultString);
                if (att_req_json["data"]["status"].ToString() == "success")
                {
                    // The file id is added or overwritten, so a payment JSON that already carries
                    // PaidReceiptPhotoFileID ends up with the newly uploaded id.
                    if (_par["PaidReceiptPhotoFileID"] == null)
                    {
                        _par.Add("PaidReceiptPhotoFileID", att_req_json["data"]["fileid"].ToString());
                    }
                    else
                    {
                        _par["PaidReceiptPhotoFileID"] = att_req_json["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    // A failed upload returns an anonymous object with Status and Message. Callers
                    // get either this object or the parsed JObject, so they must handle both
                    // shapes.
                    return new
                    {
                        Status = "fail",
                        Message = "Fail to upload Receipt Photo"
                    };

                }
            }
            #endregion

            // post data then
            ResultString = _RequestProvider.PostAsync("mobileapi/LoanApplication/SaveRepayment", _par, "").Result;
            // The server reply is returned as a JObject without checking its status.
            att_req_json = JObject.Parse(ResultString);
                return att_req_json;
        }

      

    }
}
