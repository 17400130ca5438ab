/*
 * Sends the loan apply and confirm flow's requests to the back end: it fetches the bank list,
 * verifies QR and non-payroll employee data, Base64-encodes a file name taken from an upload
 * reply, requests a one-time password and submits a full loan application. Every request goes
 * through the IRequestProviderService resolved once in the constructor. Most single-request
 * methods parse the reply into the shared att_req_json field before deserializing the part they
 * need. AddCustomerLoan copies each section of the application out of FinalObject and uploads
 * every referenced local file in a fixed order, stopping at the first failure. It then writes the
 * returned file IDs back into those sections and only after that posts the application.
 * GenerateOTP is the only method that writes app settings, storing the returned IMEI, token,
 * customer ID and a combined Bearer header.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.LoanForm.LoanApplyConfirmService))]
namespace SellaLor.Services.LoanForm
{
    /// <summary>
    /// The assembly attribute above registers this class with Xamarin.Forms DependencyService, so
    /// it can be resolved through the ILoanApplyConfirmService interface it implements.
    /// </summary>
    class LoanApplyConfirmService : ILoanApplyConfirmService
    {
        /// <summary>
        /// Holds the most recently parsed reply. GetBankList, GetQRData, GetTransNo, getImageName
        /// and GenerateOTP each overwrite it. Its value only means something right after the parse
        /// within the same call, and overlapping calls on one instance write to the same field.
        /// AddCustomerLoan uses its local obj instead.
        /// </summary>
        JObject att_req_json;
        /// <summary>
        /// Used for every network call here: HttpPostMobileApi for JSON posts,
        /// HttpPostFileMobileApi for file uploads and PostAsync for the final loan save.
        /// </summary>
        private IRequestProviderService _RequestProvider;
        public LoanApplyConfirmService()
        {
            // Resolved once per instance, so every method of this object uses the same provider
            // for its lifetime.
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Posts with no body to the bank-name endpoint and turns data.list of the reply into
        /// BankModel objects. The method contains no await: the request is waited on through
        /// .Result, so the calling thread blocks until the reply arrives and the returned task is
        /// already complete.
        /// </summary>
        public async Task<IEnumerable<BankModel>> GetBankList()
        {
            List<BankModel> list = null;
            // An empty string is passed as the third argument, as in every HttpPostMobileApi call
            // in this class.
            string req = _RequestProvider.HttpPostMobileApi(null, "mobileapi/LoanApplication/GetBankName", "").Result;
            // A reply of exactly "false" is treated as no data, and the method then returns null
            // instead of an empty list; callers have to test for null.
            if (req != "false")
            {
                att_req_json = JObject.Parse(req);
                // The list sits two levels down, under data and then list. ToString re-serializes
                // that token and the text is deserialized into the list. If data or list is
                // missing, the indexer yields null and ToString throws, and nothing here catches
                // it.
                list = JsonConvert.DeserializeObject<List<BankModel>>(att_req_json["data"]["list"].ToString());

            }
            return list;
        }

        /// <summary>
        /// Sends the MFI ID and the raw QR text from item to QR verification and returns the
        /// LoanApplyModel deserialized from the reply's message property. Unlike GetTransNo, it
        /// hands back whatever message deserializes to without checking its status, so a failed
        /// verification can still come back as a model.
        /// </summary>
        public async Task<LoanApplyModel> GetQRData(LoanApplyModel item)
        {
            JObject post_data = new JObject();
            // The MFIID key is filled from zalmenix_id; these two keys are the whole request body.
            post_data.Add("MFIID", item.zalmenix_id);
            post_data.Add("QRCodeData", item.qrcode_data);
            // .Result waits here for the reply before any parsing starts, so the calling thread is
            // held for the whole request.
            string req = _RequestProvider.HttpPostMobileApi(post_data, "mobileapi/QRCodeVerification", "").Result;
            LoanApplyModel obj_result = null;
            // Any parse or deserialization failure is written to the console and leaves obj_result
            // null. This includes a reply that is not JSON or one without a message key. Null is
            // therefore the caller's only sign that no usable reply came back.
            try
            {
                att_req_json = JObject.Parse(req);
                // message must hold an object shaped like LoanApplyModel. Its JSON text is re-read
                // so that Newtonsoft maps the fields onto the model.
                obj_result = JsonConvert.DeserializeObject<LoanApplyModel>(att_req_json["message"].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

          return obj_result;
        }

        /// <summary>
        /// Submits an employee's details for non-payroll verification and returns the server's
        /// message as a LoanApplyModel. It returns null when the reply cannot be read or reports
        /// failure.
        /// </summary>
        public async Task<LoanApplyModel> GetTransNo(LoanApplyModel item)
        {
            // Eight fields are copied from item under the key names the endpoint receives, with
            // MFIID again taken from zalmenix_id. JObject.Add throws if a key is added twice, so
            // each key appears once.
            JObject post_data = new JObject();
            post_data.Add("MFIID", item.zalmenix_id);
            post_data.Add("CompanyVerificationID",item.CompanyVerificationID);
            post_data.Add("EmployeeName",item.EmployeeName);
            post_data.Add("EnrollNumber",item.EnrollNumber);
            post_data.Add("DOE",item.DOE);
            post_data.Add("NRC",item.NRC);
            post_data.Add("Salary", item.Salary);
            post_data.Add("PayslipPeriod",item.PayslipPeriod);

            // As in GetQRData, .Result blocks until the verification reply is in.
            string req = _RequestProvider.HttpPostMobileApi(post_data, "mobileapi/NonPayrollSoftwareVerification", "").Result;
            LoanApplyModel obj_result = null;
            try
            {
                // Failures here are logged and swallowed, so the null check below covers both
                // unreadable replies and explicit failures.
                att_req_json = JObject.Parse(req);
                obj_result = JsonConvert.DeserializeObject<LoanApplyModel>(att_req_json["message"].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // Null is returned when nothing could be read or when status is exactly "fail". Any
            // other status passes through, including an empty or missing one. Example: a message
            // of {"status":"fail"} gives null, while {"status":"ok"} gives the model.
            if (obj_result == null || obj_result.status == "fail")
            {
                return null;
            }
            return obj_result;
        }


        /// <summary>
        /// A synchronous helper: it parses a reply, takes its filenameext value and returns that
        /// text as Base64 of its UTF-8 bytes. Example: a filenameext of a.jpg gives YS5qcGc=. A
        /// reply that is not JSON, or one without filenameext, throws to the caller because nothing
        /// here catches.
        /// </summary>
        public string getImageName(string strResponse) {
            att_req_json = JObject.Parse(strResponse);
            string string_result = att_req_json["filenameext"].ToString();
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(string_result));
        }
        /// <summary>
        /// Requests a one-time password for the phone in data. It returns the reply's StatusCode as
        /// text, for example "1" on success. On any exception it returns the exception message
        /// instead, so the string is either a status code or an error text and callers tell them
        /// apart only by value.
        /// </summary>
        public async Task<string> GenerateOTP(JObject data)
        {
            try
            {
                // The phone is read before the request so it can be saved later. If data has no
                // phone key, GetValue returns null, ToString throws, and the method returns that
                // message without sending anything.
                string mobileno = data.GetValue("phone").ToString();
                // The whole data object, phone included, is posted as given; .Result waits for the
                // reply.
                string req = _RequestProvider.HttpPostMobileApi(data, "publicapi/ZALMENIXOneTimePassword/GenerateOTP", "").Result;
                att_req_json = JObject.Parse(req);

                // The identity values come from the reply's data object. A missing data key, or a
                // data value that cannot map onto MFIotp, throws into the catch below.
                MFIotp objMFIotp = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());

                // Settings are written only when StatusCode equals 1. Any other code is returned
                // as text and nothing is stored.
                if (objMFIotp.StatusCode == 1)
                {
                    // IMEI, access token, phone and customer ID are each written under their own
                    // key. The same three values also go into the combined Header below, so they
                    // and the header stay in step.
                    GlobalFunction.WriteAppSetting("IMEI", objMFIotp.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", objMFIotp.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", mobileno);
                    GlobalFunction.WriteAppSetting("CustomerID", objMFIotp.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    // The header joins phone, IMEI and token with vertical bars after "Bearer ".
                    // Example: phone 0911, IMEI X and token T give "Bearer 0911|X|T".
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + mobileno +
                              "|" + objMFIotp.IMEI + "|" + objMFIotp.AccessToken);
                    // The save is started but not awaited, so the status below is returned before
                    // the save has finished.
                    Application.Current.SavePropertiesAsync();
                }

                // Returned both on success and on a non-1 code. Example: a StatusCode of 0 comes
                // back as "0" with no settings written.
                return objMFIotp.StatusCode.ToString();
            }
            catch (Exception ex)
            {
                // Only the message text is logged and returned; the exception type and stack are
                // dropped.
                Console.WriteLine(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Uploads every local file the application refers to, stores the returned file IDs in the
        /// application JSON and then saves the application. loanApply must contain a FinalObject
        /// property, while each section inside it is optional. zalmenixID becomes the last URL
        /// segment of every upload. The result is the save reply as a JObject. On the first failed
        /// upload it is instead that upload's reply or, for an official guarantor selfie, an
        /// anonymous object with status and message.
        /// </summary>
        public async Task<object> AddCustomerLoan(JObject loanApply, int zalmenixID)
        {
            // _par refers to the same JObject as loanApply, not a copy, so the write-backs near
            // the end also change the caller's object.
            var _par = loanApply;
            // Each section starts as an empty JObject so the upload checks below can call GetValue
            // even when a section is absent. On an empty object GetValue returns null and that
            // upload is skipped.
            JObject objuser = new JObject();
            JObject objEmp = new JObject();
            JObject objBusiness = new JObject();
            JObject objFamGuar1 = new JObject();
            JObject objFamGuar2 = new JObject();
            JObject objFamGuar3 = new JObject();
            JObject objGuar1 = new JObject();
            JObject objGuar2 = new JObject();
            JObject objGuar3 = new JObject();
            JObject objPinkslip = new JObject();
            JObject objLoanAdvance = new JObject();

            // Each present section is copied by printing it to JSON text and parsing it again, so
            // the uploads below edit these copies and not _par. If FinalObject itself is missing,
            // _par["FinalObject"] is null and the second indexer throws before any upload.
            if (_par["FinalObject"]["UserInfo"] != null)
                objuser = JObject.Parse(_par["FinalObject"]["UserInfo"].ToString());

            if (_par["FinalObject"]["EmployeeInfo"] != null)
                objEmp = JObject.Parse(_par["FinalObject"]["EmployeeInfo"].ToString());

            if (_par["FinalObject"]["BusinessInfo"] != null)
                objBusiness = JObject.Parse(_par["FinalObject"]["BusinessInfo"].ToString());

            if (_par["FinalObject"]["FamilyGuarantor1"] != null)
                objFamGuar1 = JObject.Parse(_par["FinalObject"]["FamilyGuarantor1"].ToString());

            if (_par["FinalObject"]["FamilyGuarantor2"] != null)
                objFamGuar2 = JObject.Parse(_par["FinalObject"]["FamilyGuarantor2"].ToString());

            if (_par["FinalObject"]["FamilyGuarantor3"] != null)
                objFamGuar3 = JObject.Parse(_par["FinalObject"]["FamilyGuarantor3"].ToString());

            if (_par["FinalObject"]["Guarantor1"] != null)
                objGuar1 = JObject.Parse(_par["FinalObject"]["Guarantor1"].ToString());

            if (_par["FinalObject"]["Guarantor2"] != null)
                objGuar2 = JObject.Parse(_par["FinalObject"]["Guarantor2"].ToString());

            if (_par["FinalObject"]["Guarantor3"] != null)
                objGuar3 = JObject.Parse(_par["FinalObject"]["Guarantor3"].ToString());

            if (_par["FinalObject"]["PinkSlipInfo"] != null)
                objPinkslip = JObject.Parse(_par["FinalObject"]["PinkSlipInfo"].ToString());

            if (_par["FinalObject"]["LoanAdvanceInfo"] != null)
                objLoanAdvance = JObject.Parse(_par["FinalObject"]["LoanAdvanceInfo"].ToString());

            // obj holds the reply of the latest upload. It is reused for the final save reply, so
            // the method's successful return value is always the save reply.
            JObject obj = null;
            // mfiid is appended as the final path segment of each upload URL, after the file's
            // name or type segment.
            int mfiid = zalmenixID;

            // A file is uploaded only when both its name key and its path key exist; with only one
            // of them the file is skipped without error. The name becomes a URL segment and the
            // path value is passed to HttpPostFileMobileApi as its third argument.
            if (objuser.GetValue("HouseholdPhotoName") != null && objuser.GetValue("HouseholdPhotoPath") != null)
            {
                // Example: name h.jpg and mfiid 7 give the route
                // mobileapi/FileService/MobileUserFileUpload/HouseholdPhoto/h.jpg/7. The reply
                // must be JSON with a data object, otherwise parsing or indexing throws out of the
                // method.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/HouseholdPhoto/" + objuser.GetValue("HouseholdPhotoName")?.ToString() + "/" + mfiid, objuser.GetValue("HouseholdPhotoPath").ToString()));

                // This upload and the salary income photo count as successful when data.statuscode
                // is "1". The other single-file uploads, and the per-item uploads in the file
                // lists, check data.status for "success" instead.
                if (obj["data"]["statuscode"].ToString() == "1")
                {
                    // Add would throw on an existing key, so an ID already present in the section
                    // is overwritten instead. Either way the section ends with one
                    // HouseholdPhotoFileID holding the new ID.
                    if (objuser["HouseholdPhotoFileID"] == null)
                    {
                        objuser.Add("HouseholdPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objuser["HouseholdPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    // Returning here stops the whole submission: later files are not uploaded,
                    // nothing is written back to _par and the application is not saved. The caller
                    // receives this upload's reply as the result.
                    return obj;
                }
            }

            // Front NRC photo of the applicant, uploaded after the household photo. Its ID goes to
            // FrontNrcPhotoFileID.
            if (objuser.GetValue("FrontNrcPhotoName") != null && objuser.GetValue("FrontNrcPhotoPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/FrontNrcPhoto/" + objuser.GetValue("FrontNrcPhotoName")?.ToString() + "/" + mfiid, objuser.GetValue("FrontNrcPhotoPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objuser["FrontNrcPhotoFileID"] == null)
                    {
                        objuser.Add("FrontNrcPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objuser["FrontNrcPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    // As with every failed upload that follows, the reply is returned unchanged so
                    // the caller can read its data part.
                    return obj;
                }
            }

            // Back NRC photo, uploaded to the BackNrcPhoto route and recorded as
            // BackNrcPhotoFileID.
            if (objuser.GetValue("BackNrcPhotoName") != null && objuser.GetValue("BackNrcPhotoPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/BackNrcPhoto/" + objuser.GetValue("BackNrcPhotoName")?.ToString() + "/" + mfiid, objuser.GetValue("BackNrcPhotoPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objuser["BackNrcPhotoFileID"] == null)
                    {
                        objuser.Add("BackNrcPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objuser["BackNrcPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // The selfie is read from SelcaNrcPhotoName and SelcaNrcPhotoPath but sent to the
            // CustomerSelfieWithNrcPhoto route and stored as CustomerSelfieWithNrcPhotoFileID.
            // Input and output keys therefore differ for this file.
            if (objuser.GetValue("SelcaNrcPhotoName") != null && objuser.GetValue("SelcaNrcPhotoPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/CustomerSelfieWithNrcPhoto/" + objuser.GetValue("SelcaNrcPhotoName")?.ToString() + "/" + mfiid, objuser.GetValue("SelcaNrcPhotoPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objuser["CustomerSelfieWithNrcPhotoFileID"] == null)
                    {
                        objuser.Add("CustomerSelfieWithNrcPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objuser["CustomerSelfieWithNrcPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // eligibleFiles is read as an array of objects holding EligibleID and FilePath. Each
            // entry is uploaded to the UserProfilePhoto route with its EligibleID as the name
            // segment, and the results are collected in the same order.
            if (objEmp.GetValue("eligibleFiles") != null)
            {
                JArray _eligibleFilesIDList = new JArray();
                foreach (var item in objEmp.GetValue("eligibleFiles"))
                {
                    // A missing EligibleID or FilePath makes ToString throw. Outside the business
                    // block nothing catches this, so the exception ends the method as a faulted
                    // task.
                    string EligibleID = item["EligibleID"].ToString();
                    string FilePath = item["FilePath"].ToString();

                    // Files are sent one after another, each waiting for the previous reply. A
                    // list of n files therefore makes n sequential requests.
                    obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/UserProfilePhoto/" + EligibleID + "/" + mfiid, FilePath));
                    if (obj["data"]["status"].ToString() == "success")
                    {
                        JObject objtemp = new JObject();
                        objtemp.Add("EligibleID", EligibleID);
                        objtemp.Add("FileID", obj["data"]["fileid"].ToString());
                        // Each kept entry pairs the EligibleID with its server FileID; the local
                        // path is not carried over. Example: two files with IDs 3 and 5 give
                        // [{EligibleID:3,FileID:...},{EligibleID:5,FileID:...}].
                        _eligibleFilesIDList.Add(objtemp);
                    }
                    else
                    {
                        // A failure partway through drops the IDs gathered so far, because
                        // eligibleFilesID is only written after the loop ends.
                        return obj;
                    }
                }

                // The new array replaces any earlier eligibleFilesID, so old and new IDs are never
                // mixed. An empty eligibleFiles array produces an empty eligibleFilesID.
                if (objEmp["eligibleFilesID"] == null)
                {
                    objEmp.Add("eligibleFilesID", _eligibleFilesIDList);
                }
                else
                {
                    objEmp["eligibleFilesID"] = _eligibleFilesIDList;
                }
            }

            // Loan advance eligible files go through the same steps as the employee files above,
            // and the result is written as eligibleFilesID in the loan advance section.
            if (objLoanAdvance.GetValue("eligibleFiles") != null)
            {
                JArray _eligibleFilesIDList = new JArray();
                foreach (var item in objLoanAdvance.GetValue("eligibleFiles"))
                {
                    string EligibleID = item["EligibleID"].ToString();
                    string FilePath = item["FilePath"].ToString();

                    obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/UserProfilePhoto/" + EligibleID + "/" + mfiid, FilePath));
                    if (obj["data"]["status"].ToString() == "success")
                    {
                        JObject objtemp = new JObject();
                        objtemp.Add("EligibleID", EligibleID);
                        objtemp.Add("FileID", obj["data"]["fileid"].ToString());
                        _eligibleFilesIDList.Add(objtemp);
                    }
                    else
                    {
                        return obj;
                    }
                }

                if (objLoanAdvance["eligibleFilesID"] == null)
                {
                    objLoanAdvance.Add("eligibleFilesID", _eligibleFilesIDList);
                }
                else
                {
                    objLoanAdvance["eligibleFilesID"] = _eligibleFilesIDList;
                }
            }

            // Business images come from BusinessInfoData. Each item's Type is used as the route's
            // name segment, and the collected Type, Description and FileID objects become
            // SMEAttributeList.
            if (objBusiness.GetValue("BusinessInfoData") != null)
            {
                // Unlike the other blocks, exceptions here are caught: a missing key or unreadable
                // reply is logged and processing goes on to the guarantors with SMEAttributeList
                // unchanged. A reply without "success" still returns at once.
                try
                {
                    JArray _eligibleFilesIDList = new JArray();
                    foreach (var item in objBusiness.GetValue("BusinessInfoData"))
                    {
                        string EligibleType = item["Type"].ToString();
                        string FilePath = item["ImagePath"].ToString();
                        // Description is not sent with the upload; it is only copied into the
                        // result entry next to the returned FileID.
                        string Description = item["Description"].ToString();

                        obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/UserProfilePhoto/" + EligibleType + "/" + mfiid, FilePath));
                        if (obj["data"]["status"].ToString() == "success")
                        {
                            JObject objtemp = new JObject();
                            objtemp.Add("Type", EligibleType);
                            objtemp.Add("Description", Description);
                            objtemp.Add("FileID", obj["data"]["fileid"].ToString());
                            _eligibleFilesIDList.Add(objtemp);
                        }
                        else
                        {
                            return obj;
                        }
                    }

                    if (objBusiness["SMEAttributeList"] == null)
                    {
                        objBusiness.Add("SMEAttributeList", _eligibleFilesIDList);
                    }
                    else
                    {
                        objBusiness["SMEAttributeList"] = _eligibleFilesIDList;
                    }
                }
                catch (Exception ex)
                {

                    Console.WriteLine(ex.Message);
                }

            }

            // Family guarantor 1 uploads its household photo, NRC front and NRC back. The same
            // three blocks then run for family guarantors 2 and 3, all on the uploadG1 routes;
            // only the section receiving the IDs differs.
            if (objFamGuar1.GetValue("HouseHoldName") != null && objFamGuar1.GetValue("HouseHoldPath") != null)
            {
                // Example: HouseHoldName g.jpg and mfiid 7 give the route
                // mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/g.jpg/7.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objFamGuar1.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objFamGuar1.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    // The household photo ID is stored as HouseHoldPhotoFileID, with a capital H
                    // in Hold, unlike the applicant's HouseholdPhotoFileID.
                    if (objFamGuar1["HouseHoldPhotoFileID"] == null)
                    {
                        objFamGuar1.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar1["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar1.GetValue("NRCFrontName") != null && objFamGuar1.GetValue("NRCFrontPath") != null)
            {
                // The NRC front image is read from NRCFrontName and NRCFrontPath and recorded as
                // NRCFrontPhotoFileID.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objFamGuar1.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objFamGuar1.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar1["NRCFrontPhotoFileID"] == null)
                    {
                        objFamGuar1.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar1["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar1.GetValue("NRCBackName") != null && objFamGuar1.GetValue("NRCBackPath") != null)
            {
                // The NRC back image is read from NRCBackName and NRCBackPath and recorded as
                // NRCBackPhotoFileID.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objFamGuar1.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objFamGuar1.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar1["NRCBackPhotoFileID"] == null)
                    {
                        objFamGuar1.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar1["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar2.GetValue("HouseHoldName") != null && objFamGuar2.GetValue("HouseHoldPath") != null)
            {
                // Family guarantor 2 uses the same keys, routes and checks as guarantor 1, writing
                // into objFamGuar2.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objFamGuar2.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objFamGuar2.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar2["HouseHoldPhotoFileID"] == null)
                    {
                        objFamGuar2.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar2["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar2.GetValue("NRCFrontName") != null && objFamGuar2.GetValue("NRCFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objFamGuar2.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objFamGuar2.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar2["NRCFrontPhotoFileID"] == null)
                    {
                        objFamGuar2.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar2["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar2.GetValue("NRCBackName") != null && objFamGuar2.GetValue("NRCBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objFamGuar2.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objFamGuar2.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar2["NRCBackPhotoFileID"] == null)
                    {
                        objFamGuar2.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar2["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }


            if (objFamGuar3.GetValue("HouseHoldName") != null && objFamGuar3.GetValue("HouseHoldPath") != null)
            {
                // Family guarantor 3 repeats the same three uploads into objFamGuar3. A failure
                // here still leaves guarantors 1 and 2 updated only in their local copies, so
                // nothing reaches _par.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objFamGuar3.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objFamGuar3.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar3["HouseHoldPhotoFileID"] == null)
                    {
                        objFamGuar3.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar3["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar3.GetValue("NRCFrontName") != null && objFamGuar3.GetValue("NRCFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objFamGuar3.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objFamGuar3.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar3["NRCFrontPhotoFileID"] == null)
                    {
                        objFamGuar3.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar3["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objFamGuar3.GetValue("NRCBackName") != null && objFamGuar3.GetValue("NRCBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objFamGuar3.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objFamGuar3.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objFamGuar3["NRCBackPhotoFileID"] == null)
                    {
                        objFamGuar3.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objFamGuar3["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }
            //Official Guarantor 1
            if (objGuar1.GetValue("HouseHoldName") != null && objGuar1.GetValue("HouseHoldPath") != null)
            {
                // Official guarantors can carry up to nine files each, uploaded in this order:
                // household, NRC front, NRC back, two testimonials, employment card front and
                // back, payslip and NRC selfie.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objGuar1.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objGuar1.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["HouseHoldPhotoFileID"] == null)
                    {
                        objGuar1.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar1.GetValue("NRCFrontName") != null && objGuar1.GetValue("NRCFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objGuar1.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objGuar1.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["NRCFrontPhotoFileID"] == null)
                    {
                        objGuar1.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar1.GetValue("NRCBackName") != null && objGuar1.GetValue("NRCBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objGuar1.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objGuar1.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["NRCBackPhotoFileID"] == null)
                    {
                        objGuar1.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }
            // The testimonial is read from QTestimonialName and QTestimonialPath and its ID stored
            // as QTestimonialFileID.
            if (objGuar1.GetValue("QTestimonialName") != null && objGuar1.GetValue("QTestimonialPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1QTestimonial/" + objGuar1.GetValue("QTestimonialName")?.ToString() + "/" + mfiid, objGuar1.GetValue("QTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["QTestimonialFileID"] == null)
                    {
                        objGuar1.Add("QTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["QTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // The second testimonial is read from the BNKTestimonial keys and its ID stored as
            // BNKTestimonialFileID, on the uploadG1BNKTestimonial route for this guarantor.
            if (objGuar1.GetValue("BNKTestimonialName") != null && objGuar1.GetValue("BNKTestimonialPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1BNKTestimonial/" + objGuar1.GetValue("BNKTestimonialName")?.ToString() + "/" + mfiid, objGuar1.GetValue("BNKTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["BNKTestimonialFileID"] == null)
                    {
                        objGuar1.Add("BNKTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["BNKTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // The employment card front and back follow as two separate uploads, each with its own
            // FileID key.
            if (objGuar1.GetValue("EmpCardFrontName") != null && objGuar1.GetValue("EmpCardFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardFront/" + objGuar1.GetValue("EmpCardFrontName")?.ToString() + "/" + mfiid, objGuar1.GetValue("EmpCardFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["EmpCardFrontFileID"] == null)
                    {
                        objGuar1.Add("EmpCardFrontFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["EmpCardFrontFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar1.GetValue("EmpCardBackName") != null && objGuar1.GetValue("EmpCardBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardBack/" + objGuar1.GetValue("EmpCardBackName")?.ToString() + "/" + mfiid, objGuar1.GetValue("EmpCardBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["EmpCardBackFileID"] == null)
                    {
                        objGuar1.Add("EmpCardBackFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["EmpCardBackFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // The payslip is read from PayslipName and PayslipPath and recorded as PayslipFileID.
            if (objGuar1.GetValue("PayslipName") != null && objGuar1.GetValue("PayslipPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Payslip/" + objGuar1.GetValue("PayslipName")?.ToString() + "/" + mfiid, objGuar1.GetValue("PayslipPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["PayslipFileID"] == null)
                    {
                        objGuar1.Add("PayslipFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["PayslipFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // The NRC selfie is the last file for this guarantor. Its ID key is
            // NRCSelfiePhotoFileID even though the input keys are NRCSelfieName and NRCSelfiePath.
            if (objGuar1.GetValue("NRCSelfieName") != null && objGuar1.GetValue("NRCSelfiePath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCSelfie/" + objGuar1.GetValue("NRCSelfieName")?.ToString() + "/" + mfiid, objGuar1.GetValue("NRCSelfiePath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar1["NRCSelfiePhotoFileID"] == null)
                    {
                        objGuar1.Add("NRCSelfiePhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar1["NRCSelfiePhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    // The three official guarantor selfie failures are the failures that reach the
                    // caller as an anonymous object instead of the upload reply. The message names
                    // the guarantor's number, and callers reading the result as a JObject will not
                    // see this shape.
                    return new { status = "fail", message = "Fail to upload Guarantor 1 NRCSelfiePhoto" };
                }
            }
            //Official Guarantor 2
            if (objGuar2.GetValue("HouseHoldName") != null && objGuar2.GetValue("HouseHoldPath") != null)
            {
                // Guarantor 2 repeats guarantor 1's nine uploads on the uploadG1 routes, except
                // for BNKTestimonial and NRCSelfie, which use uploadG2 routes.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objGuar2.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objGuar2.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["HouseHoldPhotoFileID"] == null)
                    {
                        objGuar2.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("NRCFrontName") != null && objGuar2.GetValue("NRCFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objGuar2.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objGuar2.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["NRCFrontPhotoFileID"] == null)
                    {
                        objGuar2.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("NRCBackName") != null && objGuar2.GetValue("NRCBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objGuar2.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objGuar2.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["NRCBackPhotoFileID"] == null)
                    {
                        objGuar2.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("QTestimonialName") != null && objGuar2.GetValue("QTestimonialPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1QTestimonial/" + objGuar2.GetValue("QTestimonialName")?.ToString() + "/" + mfiid, objGuar2.GetValue("QTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["QTestimonialFileID"] == null)
                    {
                        objGuar2.Add("QTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["QTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("BNKTestimonialName") != null && objGuar2.GetValue("BNKTestimonialPath") != null)
            {
                // This is the uploadG2BNKTestimonial route; the other guarantor 2 uploads around
                // it use uploadG1 routes.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG2BNKTestimonial/" + objGuar2.GetValue("BNKTestimonialName")?.ToString() + "/" + mfiid, objGuar2.GetValue("BNKTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["BNKTestimonialFileID"] == null)
                    {
                        objGuar2.Add("BNKTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["BNKTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("EmpCardFrontName") != null && objGuar2.GetValue("EmpCardFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardFront/" + objGuar2.GetValue("EmpCardFrontName")?.ToString() + "/" + mfiid, objGuar2.GetValue("EmpCardFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["EmpCardFrontFileID"] == null)
                    {
                        objGuar2.Add("EmpCardFrontFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["EmpCardFrontFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("EmpCardBackName") != null && objGuar2.GetValue("EmpCardBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardBack/" + objGuar2.GetValue("EmpCardBackName")?.ToString() + "/" + mfiid, objGuar2.GetValue("EmpCardBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["EmpCardBackFileID"] == null)
                    {
                        objGuar2.Add("EmpCardBackFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["EmpCardBackFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("PayslipName") != null && objGuar2.GetValue("PayslipPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Payslip/" + objGuar2.GetValue("PayslipName")?.ToString() + "/" + mfiid, objGuar2.GetValue("PayslipPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["PayslipFileID"] == null)
                    {
                        objGuar2.Add("PayslipFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["PayslipFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar2.GetValue("NRCSelfieName") != null && objGuar2.GetValue("NRCSelfiePath") != null)
            {
                // The selfie goes to the uploadG2NRCSelfie route. On failure it returns the
                // anonymous fail object for guarantor 2.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG2NRCSelfie/" + objGuar2.GetValue("NRCSelfieName")?.ToString() + "/" + mfiid, objGuar2.GetValue("NRCSelfiePath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar2["NRCSelfiePhotoFileID"] == null)
                    {
                        objGuar2.Add("NRCSelfiePhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar2["NRCSelfiePhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return new { status = "fail", message = "Fail to upload Guarantor 2 NRCSelfiePhoto" };
                }
            }
            //Official Guarantor 3
            if (objGuar3.GetValue("HouseHoldName") != null && objGuar3.GetValue("HouseHoldPath") != null)
            {
                // Guarantor 3 follows the same nine steps. BNKTestimonial and NRCSelfie use
                // uploadG3 routes and the rest use uploadG1 routes.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Guarantor/" + objGuar3.GetValue("HouseHoldName")?.ToString() + "/" + mfiid, objGuar3.GetValue("HouseHoldPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["HouseHoldPhotoFileID"] == null)
                    {
                        objGuar3.Add("HouseHoldPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["HouseHoldPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("NRCFrontName") != null && objGuar3.GetValue("NRCFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCFront/" + objGuar3.GetValue("NRCFrontName")?.ToString() + "/" + mfiid, objGuar3.GetValue("NRCFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["NRCFrontPhotoFileID"] == null)
                    {
                        objGuar3.Add("NRCFrontPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["NRCFrontPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("NRCBackName") != null && objGuar3.GetValue("NRCBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1NRCBack/" + objGuar3.GetValue("NRCBackName")?.ToString() + "/" + mfiid, objGuar3.GetValue("NRCBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["NRCBackPhotoFileID"] == null)
                    {
                        objGuar3.Add("NRCBackPhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["NRCBackPhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("QTestimonialName") != null && objGuar3.GetValue("QTestimonialPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1QTestimonial/" + objGuar3.GetValue("QTestimonialName")?.ToString() + "/" + mfiid, objGuar3.GetValue("QTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["QTestimonialFileID"] == null)
                    {
                        objGuar3.Add("QTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["QTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("BNKTestimonialName") != null && objGuar3.GetValue("BNKTestimonialPath") != null)
            {
                // This is the uploadG3BNKTestimonial route, with the ID stored in
                // BNKTestimonialFileID as for the other guarantors.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG3BNKTestimonial/" + objGuar3.GetValue("BNKTestimonialName")?.ToString() + "/" + mfiid, objGuar3.GetValue("BNKTestimonialPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["BNKTestimonialFileID"] == null)
                    {
                        objGuar3.Add("BNKTestimonialFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["BNKTestimonialFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("EmpCardFrontName") != null && objGuar3.GetValue("EmpCardFrontPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardFront/" + objGuar3.GetValue("EmpCardFrontName")?.ToString() + "/" + mfiid, objGuar3.GetValue("EmpCardFrontPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["EmpCardFrontFileID"] == null)
                    {
                        objGuar3.Add("EmpCardFrontFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["EmpCardFrontFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("EmpCardBackName") != null && objGuar3.GetValue("EmpCardBackPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1EmpCardBack/" + objGuar3.GetValue("EmpCardBackName")?.ToString() + "/" + mfiid, objGuar3.GetValue("EmpCardBackPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["EmpCardBackFileID"] == null)
                    {
                        objGuar3.Add("EmpCardBackFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["EmpCardBackFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("PayslipName") != null && objGuar3.GetValue("PayslipPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG1Payslip/" + objGuar3.GetValue("PayslipName")?.ToString() + "/" + mfiid, objGuar3.GetValue("PayslipPath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["PayslipFileID"] == null)
                    {
                        objGuar3.Add("PayslipFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["PayslipFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            if (objGuar3.GetValue("NRCSelfieName") != null && objGuar3.GetValue("NRCSelfiePath") != null)
            {
                // The uploadG3NRCSelfie route; a failed reply returns the anonymous fail object
                // naming guarantor 3.
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/uploadG3NRCSelfie/" + objGuar3.GetValue("NRCSelfieName")?.ToString() + "/" + mfiid, objGuar3.GetValue("NRCSelfiePath").ToString()));
                if (obj["data"]["status"].ToString() == "success")
                {
                    if (objGuar3["NRCSelfiePhotoFileID"] == null)
                    {
                        objGuar3.Add("NRCSelfiePhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objGuar3["NRCSelfiePhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return new { status = "fail", message = "Fail to upload Guarantor 3 NRCSelfiePhoto" };
                }
            }

            // The salary income photo of the loan advance section is checked by statuscode "1",
            // like the household photo. It is sent after all guarantor files, although the same
            // section's eligible files were sent much earlier.
            if (objLoanAdvance.GetValue("SalaryIncomePhotoName") != null && objLoanAdvance.GetValue("SalaryIncomePhotoPath") != null)
            {
                obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/SalaryIncomePhoto/" + objLoanAdvance.GetValue("SalaryIncomePhotoName")?.ToString() + "/" + mfiid, objLoanAdvance.GetValue("SalaryIncomePhotoPath").ToString()));
                if (obj["data"]["statuscode"].ToString() == "1")
                {
                    if (objLoanAdvance["SalaryIncomePhotoFileID"] == null)
                    {
                        objLoanAdvance.Add("SalaryIncomePhotoFileID", obj["data"]["fileid"].ToString());
                    }
                    else
                    {
                        objLoanAdvance["SalaryIncomePhotoFileID"] = obj["data"]["fileid"].ToString();
                    }
                }
                else
                {
                    return obj;
                }
            }

            // Before this block PinkSlipFileID holds local entries; afterwards it holds server
            // entries. Each item is uploaded, and the array is replaced by objects carrying
            // EligibleID, the returned FileID and the original FilePath.
            if (objPinkslip.GetValue("PinkSlipFileID") != null)
            {
                JArray _eligibleFilesIDList = new JArray();

                foreach (var item in objPinkslip.GetValue("PinkSlipFileID"))
                {
                    // FilePathList holds the item's EligibleID and EligibleIDList holds its
                    // FilePath. The first goes into the URL and the second is passed as the file
                    // argument, and each keeps that meaning when copied into objtemp.
                    string FilePathList = item["EligibleID"].ToString();
                    string EligibleIDList = item["FilePath"].ToString();
                    obj = JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/FileService/MobileUserFileUpload/UserProfilePhoto/" + FilePathList + "/" + mfiid, EligibleIDList));
                    if (obj["data"]["status"].ToString() == "success")
                    {
                        JObject objtemp = new JObject();
                        objtemp.Add("EligibleID", FilePathList);
                        objtemp.Add("FileID", obj["data"]["fileid"].ToString());
                        // Unlike the eligibleFilesID entries, pink slip entries keep the local
                        // FilePath next to the returned FileID.
                        objtemp.Add("FilePath", EligibleIDList);
                        _eligibleFilesIDList.Add(objtemp);
                    }
                    else
                    {
                        // A failure here is the last possible upload failure. Every earlier file
                        // has already been sent, but the application is still not saved.
                        return obj;
                    }
                }

                if (objPinkslip["PinkSlipFileID"] == null)
                {
                    objPinkslip.Add("PinkSlipFileID", _eligibleFilesIDList);
                }
                else
                {
                    objPinkslip["PinkSlipFileID"] = _eligibleFilesIDList;
                }
            }

            // Write-back happens only for sections that existed in FinalObject, so absent sections
            // stay absent in the saved application instead of appearing as empty objects. Each
            // present section is replaced by its copy carrying the new file IDs.
            if (_par["FinalObject"]["UserInfo"] != null)
            {
                _par["FinalObject"]["UserInfo"] = objuser;
            }

            if (_par["FinalObject"]["EmployeeInfo"] != null)
            {
                _par["FinalObject"]["EmployeeInfo"] = objEmp;
            }

            if (_par["FinalObject"]["BusinessInfo"] != null)
            {
                _par["FinalObject"]["BusinessInfo"] = objBusiness;
            }

            // Guarantor sections go back in the same way, one assignment per section. A section
            // edited in the upload blocks but absent from FinalObject is dropped here.
            if (_par["FinalObject"]["FamilyGuarantor1"] != null)
            {
                _par["FinalObject"]["FamilyGuarantor1"] = objFamGuar1;
            }

            if (_par["FinalObject"]["FamilyGuarantor2"] != null)
            {
                _par["FinalObject"]["FamilyGuarantor2"] = objFamGuar2;
            }

            if (_par["FinalObject"]["FamilyGuarantor3"] != null)
            {
                _par["FinalObject"]["FamilyGuarantor3"] = objFamGuar3;
            }

            if (_par["FinalObject"]["Guarantor1"] != null)
            {
                _par["FinalObject"]["Guarantor1"] = objGuar1;
            }

            if (_par["FinalObject"]["Guarantor2"] != null)
            {
                _par["FinalObject"]["Guarantor2"] = objGuar2;
            }

            if (_par["FinalObject"]["Guarantor3"] != null)
            {
                _par["FinalObject"]["Guarantor3"] = objGuar3;
            }

            // PinkSlipInfo and LoanAdvanceInfo are written back last. With this, all eleven
            // sections copied at the start have either returned or stayed absent.
            if (_par["FinalObject"]["PinkSlipInfo"] != null)
            {
                _par["FinalObject"]["PinkSlipInfo"] = objPinkslip;
            }

            if (_par["FinalObject"]["LoanAdvanceInfo"] != null)
            {
                _par["FinalObject"]["LoanAdvanceInfo"] = objLoanAdvance;
            }

            // The save is sent only after every upload succeeded. _par, now holding the file IDs,
            // is posted and the call blocks on .Result. The reply is parsed and returned, and a
            // reply that is not JSON throws to the caller.
            obj = JObject.Parse(_RequestProvider.PostAsync("mobileapi/LoanApplication/SaveCustomerApplyLoanForDynamic", _par, "").Result);
            return obj;
        }
    }
}
