/*
 * Sends a phone-number change request to the mobile API and turns the server's reply into a
 * localized message for the caller. SMSChecker builds a JSON body from the MFIotp it is given and
 * from the access token read when the instance was created. It stores the new and old phone
 * numbers in app settings before posting. It then reads the reply's data object as an MFIotp and
 * matches its status and message text in a fixed order. The settings fields are read once per
 * instance, so a token written later is not seen by an existing instance.
 */
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;
using System;
using System.Linq;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.MFISMS.NewSMS))]
namespace SellaLor.Services.MFISMS
{
    public class NewSMS : INewSMS
    {
        JObject att_req_json;
        IRequestProviderService _RequestProvider;
        /// <summary>
        /// Read once at construction; sent as the token field of the change-phone request.
        /// </summary>
        string token = GlobalFunction.ReadAppSetting("accesstoken");
        string imeitoken = GlobalFunction.ReadAppSetting("IMEI");
        string MyPhone = GlobalFunction.ReadAppSetting("MyPhone");
        /// <summary>
        /// Passed as the header argument of PostAsync for the change-phone call.
        /// </summary>
        string head = GlobalFunction.ReadAppSetting("Header");
        string[] IMEITokenArray = new string[1];

        public NewSMS()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public string SMSChecker(MFIotp OTP)
        {
            IMEITokenArray = imeitoken.Split("-".ToCharArray());
            string resultText = "";
            try
            {
                JObject _par = new JObject();
                _par.Add("newphone", OTP.phone);
                _par.Add("IMEI", OTP.IMEI);
                _par.Add("phone", OTP.oldphone);
                _par.Add("token", token);
                _par.Add("password", OTP.password);
                // The notification token is always sent: as an empty string when App._NOTI_TOKEN
                // is null or whitespace, otherwise trimmed.
                string nt = "";
                if (!string.IsNullOrWhiteSpace(App._NOTI_TOKEN))
                {
                    nt = App._NOTI_TOKEN.Trim();
                }
                _par.Add("NOTI_TOKEN", nt);
                // These settings are written before the request goes out, so they hold the new
                // number and the previously stored phone even when the call fails.
                GlobalFunction.WriteAppSetting("newphone", OTP.phone);
                GlobalFunction.WriteAppSetting("oldphone", MyPhone);
                // Waits synchronously on the post; an exception from it or from parsing is caught
                // below and its message returned as the result text.
                string ret = _RequestProvider.PostAsync("mobileapi/PhoneChange/ChangePhone", _par, head).Result;
                att_req_json = JObject.Parse(ret);
                // A top-level "Unauthorized Access" message returns early, before the data object
                // is read.
                if (att_req_json["message"] !=null && att_req_json["message"].ToString() == "Unauthorized Access")
                {
                    resultText = TextResources.SomethingWentWrong_PleaseLoginAgain;
                    return resultText;
                }
                // The reply's data object carries status, message and CustomerID in the MFIotp
                // shape.
                MFIotp objOTP = JsonConvert.DeserializeObject<MFIotp>(att_req_json["data"].ToString());
                var TOKEN = GlobalFunction.ReadAppSetting("accesstoken");

               
                // Success counts as sent only when the message is absent or lacks
                // "DeliveryImpossible". For example, status Success with message
                // DeliveredToNetwork takes this branch and stores the returned CustomerID.
                if (objOTP.status == "Success" && (objOTP.message == null || !objOTP.message.Contains("DeliveryImpossible")))
                {
                    GlobalFunction.WriteAppSetting("CustomerID", objOTP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    // SavePropertiesAsync is not awaited, so the method returns without waiting
                    // for the settings to be persisted.
                    Application.Current.SavePropertiesAsync();
                    resultText = TextResources.SMS_Message_Has_Been_Send;
                }
                else if (objOTP.message.Contains("DeliveryImpossible") && objOTP.status == "Success")
                {
                    resultText = TextResources.SMS_Fail;// "Sorry. Your otp sms cannot send this time. Please try later";
                }
                else if (objOTP.message == "ASP Not Exist(The ASP does not existed)" && objOTP.status == "fail")
                {
                    resultText = TextResources.OneTimePassword_Fail;// "UnAuthorized Access. Please enter your password again right.";
                }
                else if (objOTP.message.Contains("Invalid Input value(http header)") && objOTP.status == "fail")
                {
                    resultText = TextResources.Invalid_Input_Value;// "Invalid Input value(http header)";
                }
                else if (objOTP.message.Contains("Invalid Input value(parameter)") && objOTP.status == "fail")
                {
                    resultText = TextResources.Invalid_Input;// "Invalid Input value(parameter)";
                }
                else if (objOTP.message.Contains("Registered") && objOTP.status == "fail")
                {
                    resultText = "စာရင်းသွင်းပြီးသားဖုန်းနံပါတ်ဖြစ်နေပါသည်";//Account has already been Registered with this phone no.";
                }
                else if (objOTP.message.Contains("DeliveredToNetwork") && objOTP.status == "Success" || objOTP.message.Contains("DeliveredToTerminal") && objOTP.status == "Success")
                {
                    GlobalFunction.WriteAppSetting("CustomerID", objOTP.CustomerID);
                    GlobalFunction.WriteAppSetting("Success", "Success");
                    Application.Current.SavePropertiesAsync();
                    resultText = TextResources.SMS_Message_Has_Been_Send;
                }
                else if (objOTP.status == "fail" && objOTP.message == "Something's wrong. Your Registration not found")
                {
                    resultText = TextResources.Registered_Number;
                }
                else if (objOTP.status == "fail" && objOTP.message == "Registered")
                {
                    resultText = TextResources.Registered_Number;
                }
                else if (objOTP.status == "Success")
                {
                    resultText = TextResources.UnRegistered_Number;
                }
                else
                {
                    // Fail replies whose message matches none of the texts listed above end here.
                    resultText = TextResources.ErrorOccured_Please_Reenter_PhoneNo;//"Error occured. Please reenter your phone no";
                }

                return resultText;
            }
            catch (Exception e)
            {
                // Errors are not rethrown; the caller receives the exception message instead of a
                // localized text, so the return value is not always one of the TextResources
                // strings.
                System.Console.WriteLine(e.Message);
                return e.Message;
            }
        }
    }
}
