/*
 * Handles the phone-number password flow against the mobile API. GetPassword asks the server for
 * the stored password of a phone number and records the returned customer id in app settings.
 * SavePassword stores a new password. CheckOTP submits a phone and password together with the
 * device IMEI and access token. All three block on the request provider's task and turn failures
 * into sentinel values rather than exceptions, so callers must tell apart an empty string, null
 * and the named status words.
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

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.ZALMENIXOne_Time_Password.ZALMENIXOne_Time_PasswordService))]
namespace SellaLor.Services.ZALMENIXOne_Time_Password
{
    /// <summary>
    /// The assembly attribute registers this class for DependencyService lookup as
    /// IMFIOne_Time_PasswordService.
    /// </summary>
    public class ZALMENIXOne_Time_PasswordService : IMFIOne_Time_PasswordService
    {
        #region Constructor
        public ZALMENIXOne_Time_PasswordService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        #endregion Constructor

        private JObject att_req_json;
        private IRequestProviderService _RequestProvider;
        /// <summary>
        /// Field initializers run before the constructor body, so the access token, IMEI and phone
        /// are read from app settings once, when an instance is created; later changes to those
        /// settings are not seen by this instance.
        /// </summary>
        String token = GlobalFunction.ReadAppSetting("accesstoken");
        String imeitoken = GlobalFunction.ReadAppSetting("IMEI");
        String MyPhone = GlobalFunction.ReadAppSetting("MyPhone");
        /// <summary>
        /// Marked async but awaits nothing: it blocks on .Result, so the returned task is already
        /// complete when the caller gets it. On success it returns the whole data token as text,
        /// which for an object reply is its JSON.
        /// </summary>
        public async Task<string> CheckOTP(MFIotp OTP)
        {
            string ret_object = "";
            try
            {
                #region "Add Parameters"
                JObject par = new JObject();
                par.Add("phone", OTP.phone);
                par.Add("password", OTP.password);
                par.Add("IMEI", imeitoken);
                par.Add("AccessToken", token);
                #endregion
                // A failure in the provider surfaces here as an exception from .Result and is
                // caught below.
                string result_text = _RequestProvider.HttpPostMobileApi(par, "api/ZALMENIXOneTimePassword/CheckOTP", "").Result;
                att_req_json = JObject.Parse(result_text.ToString());
                ret_object = att_req_json["data"].ToString();

                return ret_object;
            }
            catch (Exception e)
            {
                // Errors are only written to the console, and the caller receives the initial
                // empty string.
                Console.WriteLine(e.Message);
            }
            return ret_object;
        }

        /// <summary>
        /// Maps the server's data.statuscode to a result. Code "1" returns the password itself.
        /// Codes "2", "3" and "4" return the fixed words Unregistered, NoPassword and
        /// NotRegisteredInThisApp. Any other code returns Fail. A reply with no statuscode, or an
        /// exception, returns the empty string.
        /// </summary>
        public string GetPassword(MFIotp OTP)
        {
            string ret_object = "";
            try
            {
                #region "Add Parameters"
                JObject par = new JObject();
                par.Add("phone", OTP.phone);
                #endregion

                string result_text = _RequestProvider.HttpPostMobileApi(par, "publicapi/ZALMENIXOneTimePassword/GetPassword", "").Result;
                JObject resultCheckztb = JObject.Parse(result_text);
                if (resultCheckztb["data"]["statuscode"] != null)
                {
                    if (resultCheckztb["data"]["statuscode"].ToString() == "1")
                    {                        
                        // Only the success path writes CustomerID, and it does so before
                        // returning, so later code reading that setting sees the id for this
                        // phone.
                        GlobalFunction.WriteAppSetting("CustomerID", resultCheckztb["data"]["CustomerId"].ToString());
                        return ret_object = resultCheckztb["data"]["Password"].ToString();
                    }
                    else if (resultCheckztb["data"]["statuscode"].ToString() == "2")
                    {
                        return ret_object = "Unregistered";
                    }
                    else if (resultCheckztb["data"]["statuscode"].ToString() == "3")
                    {
                        return ret_object = "NoPassword";
                    }
                    else if (resultCheckztb["data"]["statuscode"].ToString() == "4")
                    {
                        return ret_object = "NotRegisteredInThisApp";
                    }
                    else
                    {
                        return ret_object = "Fail";
                    }                    
                }
                else
                {
                    return ret_object;
                }
            }

            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ret_object;
        }

        /// <summary>
        /// Uses PostAsync rather than HttpPostMobileApi, with the endpoint first and the body
        /// second. Returns null when the top-level status is fail, the server's data.message
        /// otherwise, and the empty string when anything throws, including a reply without a data
        /// object.
        /// </summary>
        public string SavePassword(MFIotp OTP)
        {
            string ret_object = "";
            try
            {
                #region "Add Parameters"
                JObject par = new JObject();
                par.Add("phone", OTP.phone);
                par.Add("password", OTP.password);
                #endregion
                var observable = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/SavePassword", par, "").Result;

                att_req_json = JObject.Parse(observable);
                JObject resultCheckztb = JObject.Parse(observable);
                // The top-level status is tested before data because a fail reply is recognised
                // there; the null check avoids dereferencing a missing status.
                if (resultCheckztb["status"] != null && resultCheckztb["status"].ToString() == "fail")
                {
                    ret_object = null;
                    return ret_object;
                }
                // Both outcomes return the same data.message field, so the caller reads success or
                // failure from the message text itself.
                if (resultCheckztb["data"]["status"].ToString() == "Success")
                    ret_object = att_req_json["data"]["message"].ToString();
                else
                    ret_object = att_req_json["data"]["message"].ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ret_object;

        }

        public Task<IEnumerable<MFIotp>> GetList()
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<MFIotp>> GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }
    }
}
