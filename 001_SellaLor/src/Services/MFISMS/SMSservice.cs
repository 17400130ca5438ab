/*
 * Wraps the phone-registration, one-time-password, login, password-reset and code-check endpoints
 * of a remote API behind ISMSservice, and registers itself with the Xamarin.Forms
 * DependencyService. Each method builds a JObject payload, posts it through the
 * IRequestProviderService resolved in the constructor, and parses the reply JSON. It then maps the
 * reply's "data" or "statuscode" to a string for the caller, either a localized TextResources
 * message or a raw code. After a successful phone, login or reset call it stores the IMEI, access
 * token, phone, customer ID and a "Bearer phone|IMEI|token" header with
 * GlobalFunction.WriteAppSetting, then starts saving application properties. Token, IMEI, phone1
 * and oldphone are read from settings once, when the instance is built.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SellaLor.Util;
using SellaLor.Models;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;
using System.Threading.Tasks;
using SellaLor.Localization;
using static Xamarin.Essentials.Permissions;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.MFISMS.SMSservice))]
namespace SellaLor.Services.MFISMS
{
    /// <summary>
    /// Every public method returns either a status string or an empty string; callers tell outcomes
    /// apart only by comparing that text.
    /// </summary>
    public class SMSservice : ISMSservice
    {
        /// <summary>
        /// Shared by all methods and overwritten by each request, so it only ever holds the most
        /// recently parsed reply.
        /// </summary>
        private JObject att_req_json;
        
        private string[] imei = new string[1];
        /// <summary>
        /// Read once when the instance is created; later setting writes do not change this field,
        /// except where StatusCheck re-reads it.
        /// </summary>
        private string token = GlobalFunction.ReadAppSetting("accesstoken");
        private string imeitoken = GlobalFunction.ReadAppSetting("IMEI");
        private string MyPhone1 = GlobalFunction.ReadAppSetting("phone1");
        /// <summary>
        /// Sent as the previous number in StatusCheck; captured at construction like the fields
        /// above.
        /// </summary>
        private string oldphone = GlobalFunction.ReadAppSetting("oldphone");
        /// <summary>
        /// Gets the registration status for the given phone number.
        /// </summary>
        /// <param name="OTP"></param>
        /// <returns>The status returned by the request</returns>
        public string StatusCheck(MFIotp OTP)
        {
            // Stays empty only if the code below neither finishes nor throws; normally it holds
            // the server's "data" text or an exception message.
            string Status = "";
            try
            {
                JObject customer = new JObject();

                customer.Add("phone", OTP.phone);
                customer.Add("oldphone", oldphone); //old phone
                customer.Add("password", OTP.password);
                customer.Add("ischange", OTP.ischange);
                customer.Add("IMEI", imeitoken);
                // The composed value goes into the shared header field, while the request below
                // passes an empty string as its header argument.
                header = "Bearer " + MyPhone1 + "|" + imeitoken + "|" + token;
                // Blocks on the task's Result until the reply text arrives; a failed request
                // surfaces here as an exception and is caught below.
                var result = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/GetStatus", customer, "").Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result);

                // The "data" node is returned as plain text, for example "Registered"; a missing
                // node throws and the catch returns the error message.
                Status = att_req_json["data"].ToString();
                // Settings are re-read after the request so the header written below uses the
                // values stored now, not those captured at construction.
                imeitoken = GlobalFunction.ReadAppSetting("IMEI");
                token = GlobalFunction.ReadAppSetting("accesstoken");

                // The stored header and phone change only when the number is registered and an
                // access token exists; an empty token leaves them untouched.
                if (Status == "Registered" && token != "")
                {
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + imeitoken + "|" + token);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    Application.Current.SavePropertiesAsync();
                }
                // Reset to "No" after every reply that parses, whatever the returned status.
                GlobalFunction.WriteAppSetting("PhoneChange", "No");
            }
            catch (Exception ex)
            {

                // The exception text takes the place of a status, so callers receive it in the
                // same string as a normal result.
                Status = ex.Message;
            }


            return Status;
        }
        /// <summary>
        /// Send SMS
        /// </summary>
        /// <param name="OTP"></param>
        /// <returns>The status message</returns>
        public async Task<string> SMSProvider(MFIotp OTP)
        {
            string Status = "";

            try
            {
                JObject phone = new JObject();
                phone.Add("phone", OTP.phone);
                phone.Add("nrc", OTP.NRC);
                phone.Add("IMEI", OTP.IMEI);
                phone.Add("token", token);
                var notitoken = "";
                // A null, empty or whitespace notification token is sent as an empty string;
                // otherwise it is trimmed first.
                if (!string.IsNullOrWhiteSpace(App._NOTI_TOKEN))
                {
                    notitoken = App._NOTI_TOKEN.Trim();
                }
                phone.Add("NOTI_TOKEN",notitoken);
                // Uses the phone from the argument, while IMEI and token come from fields read at
                // construction.
                header = "Bearer " + OTP.phone + "|" + imeitoken + "|" + token;
                var result = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/CheckPhoneRegister", phone, header).Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result);

                // The inner "data" object is deserialized into an MFIotp; its StatusCode, status
                // and message choose the branch below.
                MFIotp MOTIP = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());
                GlobalFunction.ReadAppSetting("accesstoken");
                // Branch order matters: the OTP count limit (code 3) is tested first, so it wins
                // over any status or message text.
                if (MOTIP.StatusCode == 3)    // OTP count fail
                {
                    Status = TextResources.OTP_OutOfRange_Count;
                }
                else if (MOTIP.status == "Success" && (MOTIP.message == null || !MOTIP.message.Contains("DeliveryImpossible")))
                {
                    // Reached when status is "Success" and the message is null or lacks
                    // "DeliveryImpossible"; the new credentials and header replace the stored
                    // ones.
                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    // The save is started without being awaited, so the method can return before
                    // the properties are written.
                    Application.Current.SavePropertiesAsync();
                    Status = TextResources.SMS_Message_Has_Been_Send;
                }
                else if (MOTIP.status == "PswSuccess")
                {
                   
                    // A password-based success stores the same credentials as an SMS success but
                    // reports a login message instead.
                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    Application.Current.SavePropertiesAsync();
                    Status = TextResources.Login_Success; 

                }
                else if (MOTIP.status == "RegisteredPhoneNo")  // Register Phone Number Fail
                {
                    Status = TextResources.Used_number; // Already Registe Phone Number
                }
                else if (MOTIP.message == "ASP Not Exist(The ASP does not existed)" && MOTIP.status == "fail")
                {
                    // Matches this exact message text only when the status is "fail".
                    Status = TextResources.OneTimePassword_Fail;
                }
                else if (MOTIP.message.Contains("Invalid Input value(http header)") && MOTIP.status == "fail")
                {
                    // From here on the checks call Contains on the message, so a null message
                    // throws and the catch returns the exception text.
                    Status = TextResources.Invalid_Input_Value;
                }
                else if (MOTIP.message.Contains("Invalid Input value(parameter)") && MOTIP.status == "fail")
                {
                    Status = TextResources.Invalid_Input;
                }
                else if ((MOTIP.message.Contains("DeliveredToNetwork") && MOTIP.status == "Success") || (MOTIP.message.Contains("DeliveredToTerminal") && MOTIP.status == "Success"))
                {
                    // Delivery reports to the network or terminal with a "Success" status store
                    // the credentials just like the first success branch.
                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    Application.Current.SavePropertiesAsync();

                    // SEND SMS SUCCESS
                    Status = TextResources.SMS_Message_Has_Been_Send;
                }
                else if (MOTIP.message.Contains("DeliveryImpossible") && MOTIP.status == "Success")
                {
                    // A "Success" status whose message contains "DeliveryImpossible" is reported
                    // as a failed SMS, without storing anything.
                    Status = TextResources.SMS_Fail;
                }
                else if (MOTIP.status == "fail")
                {
                    Status = TextResources.Send_Fail;
                }
                else
                {
                    // Any other combination of status and message ends here.
                    Status = TextResources.ErrorOccured_Please_Reenter_PhoneNo;
                }

                return Status;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // The exception message is returned in place of a localized status.
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends the same payload as SMSProvider to the endpoint without an OTP step and branches
        /// on StatusCode alone: 1 stores credentials and returns "1", 2 returns the used-number
        /// text, and any other code returns the server's message as is.
        /// </summary>
        public async Task<string> SMSProviderWithoutOTP(MFIotp OTP)
        {
            string Status = "";

            try
            {
                JObject phone = new JObject();
                phone.Add("phone", OTP.phone);
                phone.Add("nrc", OTP.NRC);
                phone.Add("IMEI", OTP.IMEI);
                phone.Add("token", token);
                var notitoken = "";
                if (!string.IsNullOrWhiteSpace(App._NOTI_TOKEN))
                {
                    notitoken = App._NOTI_TOKEN.Trim();
                }
                phone.Add("NOTI_TOKEN", notitoken);
                // Header pieces come from the phone argument and the IMEI and token fields
                // captured at construction.
                header = "Bearer " + OTP.phone + "|" + imeitoken + "|" + token;
                var result = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/CheckPhoneRegisterWithoutOTP", phone, header).Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result);

                MFIotp MOTIP = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());
                GlobalFunction.ReadAppSetting("accesstoken");
                // Code 1 means success: credentials and header are replaced in the same order as
                // the other success paths.
                if (MOTIP.StatusCode == 1)
                {

                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    Application.Current.SavePropertiesAsync();
                    // Returns the numeric code as text ("1") rather than a localized message, so
                    // callers compare against the code.
                    Status = MOTIP.StatusCode.ToString();
                }
                else if (MOTIP.StatusCode == 2)
                {  
                    Status = TextResources.Used_number; // Already Registe Phone Number
                }
                else
                {
                    // A null message throws here and the catch returns the exception text instead.
                    Status = MOTIP.message.ToString();
                }

                return Status;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Shared by every request method; each one overwrites it before posting.
        /// </summary>
        string header = "";

        /// <summary>
        /// Set only in the constructor; every request method depends on it being resolved.
        /// </summary>
        private IRequestProviderService _RequestProvider;
        public SMSservice()
        {
            // Resolved from DependencyService, so an IRequestProviderService implementation must
            // already be registered when this class is created.
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// To Save UserRegister
        /// </summary>
        /// <returns>Status code of the response</returns>
        public async Task<object> Register(Newtonsoft.Json.Linq.JObject UserData)
        {
            // The result is either a "statuscode" from the server, "11" for a rejected photo, or
            // an exception message.
            string Status = "";

            JObject _par = UserData;

            // Converted outside the try, so a non-numeric CustomerId throws to the caller; a
            // missing key becomes 0.
            int CusID = Convert.ToInt32(_par.GetValue("CustomerId"));
            try
            {
                // The photo is uploaded first only when both name and path are non-empty; a
                // missing key makes ToString throw, and the catch returns the message.
                if (_par.GetValue("UserProfilePhotoName").ToString() != "" && _par.GetValue("UserProfilePhotoPath").ToString() != "")
                {
                   
                    // The customer id is appended to the route, e.g. id 42 posts the file at the
                    // given path to ".../SaveUserProfilePhotoWithoutOTP/42".
                    JObject savePhoto = Newtonsoft.Json.Linq.JObject.Parse(await _RequestProvider.HttpPostFileMobileApi(null, "publicapi/ZALMENIXOneTimePassword/SaveUserProfilePhotoWithoutOTP/" + CusID.ToString(), _par.GetValue("UserProfilePhotoPath").ToString()));
                    // Only the exact lowercase "success" lets the customer data be saved after the
                    // upload.
                    if (savePhoto["data"]["status"].ToString() == "success")
                    {
                        //data save
                        var result_data = _RequestProvider.HttpPostMobileApi(_par, "publicapi/ZALMENIXOneTimePassword/SaveCustomerWithoutOTP", "").Result;

                        // The whole UserData object, including the photo fields, is posted as the
                        // customer record.
                        att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                        // Here the status code is read from inside "data", unlike the code-check
                        // methods, which read it at the top level.
                        Status = att_req_json["data"]["statuscode"].ToString();
                    }
                    else
                    {
                        // "11" signals that the photo upload was rejected, in which case the
                        // customer record is not posted.
                        Status = "11";
                    }
                }
                else
                {
                    //data save
                    var result_data = _RequestProvider.HttpPostMobileApi(_par, "publicapi/ZALMENIXOneTimePassword/SaveCustomerWithoutOTP", "").Result;

                    att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                    // Same save and same status path as the photo branch, used when no photo is
                    // supplied.
                    Status = att_req_json["data"]["statuscode"].ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // The exception message is returned in place of a status code.
                Status = ex.Message;
            }
            return Status;
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <param name="OTP"></param>
        /// <returns>The status message</returns>
        public async Task<string> Login(MFIotp OTP)
        {
            // Stays empty if an exception occurs, since the catch does not assign it.
            string Status = "";

            try
            {
                JObject phone = new JObject();
                phone.Add("phone", OTP.phone);
                phone.Add("IMEI", OTP.IMEI);
                // Sends the token captured at construction, not the value currently stored in
                // settings.
                phone.Add("token", token);
                var notitoken = "";
                if (!string.IsNullOrWhiteSpace(App._NOTI_TOKEN))
                {
                    notitoken = App._NOTI_TOKEN.Trim();
                }
                phone.Add("NOTI_TOKEN", notitoken);
         
                header = "Bearer " + OTP.phone + "|" + imeitoken + "|" + token;
                var result = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/Login", phone, header).Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result);

                MFIotp MOTIP = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());
                GlobalFunction.ReadAppSetting("accesstoken");
                // Only "PswSuccess" counts as a login; it replaces the stored credentials and
                // header.
                if (MOTIP.status == "PswSuccess")
                {

                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    Application.Current.SavePropertiesAsync();
                    Status = TextResources.Login_Success.ToString();

                }
                else if (MOTIP.status == "NotRegistered")
                {
                    // A "NotRegistered" status and any other status both give the Send_Fail text.
                    Status = TextResources.Send_Fail.ToString();
                }
                else
                {
                    Status = TextResources.Send_Fail.ToString();
                }

                return Status;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Reached only after an exception, so the caller receives an empty string.
            return Status;
        }

        /// <summary>
        /// ForgetPassword
        /// </summary>
        /// <param name="OTP"></param>
        /// <returns>The status message</returns>
        public async Task<string> ForgetPassword(MFIotp OTP)
        {
            string Status = "";

            try
            {
                JObject phone = new JObject();
                phone.Add("phone", OTP.phone);
                phone.Add("IMEI", OTP.IMEI);
                phone.Add("token", token);
                var notitoken = "";
                if (!string.IsNullOrWhiteSpace(App._NOTI_TOKEN))
                {
                    notitoken = App._NOTI_TOKEN.Trim();
                }
                phone.Add("NOTI_TOKEN", notitoken);
                header = "Bearer " + OTP.phone + "|" + imeitoken + "|" + token;
                var result = _RequestProvider.PostAsync("publicapi/ZALMENIXOneTimePassword/ForgetPassword", phone, header).Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result);

                MFIotp MOTIP = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());
                GlobalFunction.ReadAppSetting("accesstoken");
                // StatusCode 1 is checked first; it stores the returned credentials and reports
                // that the SMS was sent.
                if (MOTIP.StatusCode == 1) {
                    GlobalFunction.WriteAppSetting("IMEI", MOTIP.IMEI);
                    GlobalFunction.WriteAppSetting("accesstoken", MOTIP.AccessToken);
                    GlobalFunction.WriteAppSetting("MyPhone", OTP.phone);
                    GlobalFunction.WriteAppSetting("CustomerID", MOTIP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    GlobalFunction.WriteAppSetting("Header", "Bearer " + OTP.phone + "|" + MOTIP.IMEI + "|" + MOTIP.AccessToken);
                    Application.Current.SavePropertiesAsync();
                    Status = TextResources.SMS_Message_Has_Been_Send;
                }
                else if (MOTIP.status == "NotRegisteredPhoneNo")
                {
                    Status = TextResources.NotRegisteredPhoneNo.ToString();
                }
                else if (MOTIP.StatusCode == 2)
                {
                    Status = TextResources.ErrorOccured_Please_Reenter_PhoneNo.ToString();
                }
                else if (MOTIP.StatusCode == 3)
                {
                    // Code 3 reports that the OTP request limit has been exceeded.
                    Status = TextResources.OTP_OutOfRange_Count.ToString();
                }
                else
                {
                    Status = TextResources.Send_Fail.ToString();
                }

                return Status;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Reached only after an exception, so an empty string comes back.
            return Status;
        }

        /// <summary>
        /// To Check OTP Code For Change Phone
        /// </summary>
        /// <returns>Status code of the response</returns>
        public async Task<object> CheckOTPCodeChangePhone(int customerID, string passcode)
        {
            // Empty on failure; otherwise holds the top-level "statuscode" from the reply as text.
            string Status = "";

            JObject parameter = new JObject();
            parameter.Add("customerid", customerID);
            parameter.Add("passcode", passcode);

            try
            {
                // Unlike its sibling checks, this goes to a mobileapi route and passes an empty
                // header argument.
                var result_data = _RequestProvider.HttpPostMobileApi(parameter, "mobileapi/PhoneChange/CheckOTPCodeForChangePhone", "").Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                // A reply without a top-level "statuscode" throws here and leaves the status
                // empty.
                Status = att_req_json["statuscode"].ToString();
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, so the caller cannot tell a failed request from
                // an empty code.
                Console.WriteLine(ex.StackTrace);
            }
            return Status;

        }


        /// <summary>
        /// To Check OTP Code For Check Phone Register
        /// </summary>
        /// <returns>Status code of the response</returns>
        public async Task<object> CheckOTPCodeCheckPhoneRegister(int customerID, string passcode)
        {
            string Status = "";

            JObject parameter = new JObject();
            parameter.Add("customerid", customerID);
            parameter.Add("passcode", passcode);

            try
            {
                // Same payload shape as the change-phone check: customer id plus the entered
                // passcode.
                var result_data = _RequestProvider.HttpPostMobileApi(parameter, "publicapi/ZALMENIXOneTimePassword/CheckOTPCodeForCheckPhoneRegister", "").Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                Status = att_req_json["statuscode"].ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            // Empty when the request or the parse failed.
            return Status;


        }

        /// <summary>
        /// To Check OTP Code For ForgetPassword
        /// </summary>
        /// <returns>Status code of the response</returns>
        public async Task<object> CheckOTPCodeForgetPassword(int customerID, string passcode)
        {
            string Status = "";

            JObject parameter = new JObject();
            parameter.Add("customerid", customerID);
            parameter.Add("passcode", passcode);

            try
            {
                // Posts the id and passcode to the forgotten-password check route.
                var result_data = _RequestProvider.HttpPostMobileApi(parameter, "publicapi/ZALMENIXOneTimePassword/CheckOTPCodeForForgetPassword", "").Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                Status = att_req_json["statuscode"].ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            // Empty when the request or the parse failed; otherwise the server's code as text.
            return Status;
        }
        /// <summary>
        /// Check Password for Login
        /// </summary>
        /// <returns>Status code of the response</returns>
        public async Task<object> CheckPassword(int customerID, string password)
        {
            string Status = "";

            JObject parameter = new JObject();
         
            // The password is sent together with the customer id, and the server decides whether
            // they match.
            parameter.Add("customerid", customerID);
            parameter.Add("password", password);

            try
            {
                var result_data = _RequestProvider.HttpPostMobileApi(parameter, "publicapi/ZALMENIXOneTimePassword/CheckPasswordForLogin", "").Result;

                att_req_json = Newtonsoft.Json.Linq.JObject.Parse(result_data);

                // The reply's top-level "statuscode" becomes the result as text.
                Status = att_req_json["statuscode"].ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            // Empty on any exception, same as the other code checks.
            return Status;


        }
    }

}
