/*
 * Handles customer profile calls: NRC township lookups, NRC validation, loading customer
 * information and saving the basic profile. Each method builds a small JSON body, posts it through
 * the request provider taken from the Xamarin.Forms dependency service, and reads the data part of
 * the reply. A successful save also marks the user as logged in through app settings. Failure
 * handling differs between methods: some return null on a non-success status, some swallow
 * exceptions, and others let parse errors reach the caller.
 */
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;


[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.UserBasicInformation.UserBasicInformationService))]
namespace SellaLor.Services.UserBasicInformation
{
    class UserBasicInformationService : IUserBasicInformationService
    {
        JObject att_req_json;
        IRequestProviderService _RequestProvider;
        string token = GlobalFunction.ReadAppSetting("accesstoken");
        string imeitoken = GlobalFunction.ReadAppSetting("IMEI");
        string MyPhone = GlobalFunction.ReadAppSetting("MyPhone");
        string MyPhone1 = GlobalFunction.ReadAppSetting("phone1");
        public UserBasicInformationService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }


        public async Task<IEnumerable<NrcModel>> GetNrcTownship(long nrcstateid)
        {
            List<NrcModel> ret_object = null;
            JObject _obj = new JObject();
            _obj.Add("nrc_state", nrcstateid);
            
            // This is the only method here that awaits the request instead of blocking on Result;
            // the state id is sent as nrc_state.
            JObject result = JObject.Parse(await _RequestProvider.HttpPostMobileApi(_obj, "publicapi/Location/GetNrCode",""));

                // Only a success status fills the list; any other status returns null.
                if (result["data"]["status"].ToString() == "success")
                {
                    ret_object = JsonConvert.DeserializeObject<List<NrcModel>>(result["data"]["list"].ToString());

                }
         
            return ret_object;
        }

        public async Task<object> AddUserBasicInformation(JObject UserData)
        {
            JObject _par = UserData;

            // The caller's JObject is posted unchanged to the save endpoint.
            JObject save_result = JObject.Parse(_RequestProvider.PostAsync("mobileapi/Customer/SaveCustomer", _par, "").Result);
            
            if (save_result["data"]["status"].ToString() == "success")
            {
                // IsLogin is set to Yes and persisted before the success object is returned, so
                // the login flag is written only after a successful save.
                GlobalFunction.WriteAppSetting("IsLogin", "Yes");
                await Application.Current.SavePropertiesAsync();
                
                return new
                {
                    Status = "success",
                    Message = TextResources.Save_Successfully
                };
            }
            // Any non-success status returns Status fail with the localized failure text; both
            // outcomes are anonymous objects with Status and Message.
            return new
            {
                Status = "fail",
                Message = TextResources.Save_Fail
            };
        }
        public async Task<IEnumerable<CustomerModel>> GetCustomer(int customer_id, string phone_no)
        {
            List<CustomerModel> ret_object = null;
            JObject _obj = new JObject();
            _obj.Add("customerid", customer_id);
            _obj.Add("phone", phone_no);
            string result = _RequestProvider.HttpPostMobileApi(_obj, "mobileapi/Customer/GetCustomerInformation","").Result;

            // The literal reply "false" yields null; otherwise the whole data node, not data.list,
            // is read as a customer list.
            if (result != "false")
            {
                att_req_json = JObject.Parse(result);
                ret_object = JsonConvert.DeserializeObject<List<CustomerModel>>(att_req_json["data"].ToString());
            }
            return ret_object;

        }

     
   
        public async Task<IEnumerable<NrcModel>> GetAllNrcTownship()
        {
            List<NrcModel> ret_object = null;     
            // Posts with no body to get every township; parse errors reach the caller.
            JObject result = JObject.Parse(_RequestProvider.HttpPostMobileApi(null, "publicapi/Location/GetNrcTownshipAll", "").Result);

                if (result["data"]["status"].ToString() == "success")
                {
                    ret_object = JsonConvert.DeserializeObject<List<NrcModel>>(result["data"]["list"].ToString());

                }
       
            return ret_object;
        }

        public async Task<IEnumerable<NrcModel>> GetNrcTownshipByState(long st)
        {
            List<NrcModel> ret_object = null;
            try
            {
                JObject _par = new JObject();
                _par.Add("stid", st);
                // Same endpoint as GetAllNrcTownship but with stid in the body; any exception is
                // swallowed below and null returned.
                JObject result = JObject.Parse(_RequestProvider.HttpPostMobileApi(_par, "publicapi/Location/GetNrcTownshipAll", "").Result);

                if (result["data"]["status"].ToString() == "success")
                {
                    ret_object = JsonConvert.DeserializeObject<List<NrcModel>>(result["data"]["list"].ToString());

                }
            }
            catch (Exception e)
            { }
            return ret_object;
        }

        public async Task<object> CheckNRCValidate(string nrc)
        {
            JObject ret_object = null;
            try
            {
                JObject _par = new JObject();
                _par.Add("nrc", nrc);
                // Returns the parsed reply as it is, leaving its meaning to the caller; a failed
                // call or parse yields null.
                ret_object = JObject.Parse((_RequestProvider.HttpPostMobileApi(_par, "publicapi/ZALMENIXOneTimePassword/ValidateNRC", "").Result).ToString());

            }
            catch (Exception)
            { }
            return ret_object;
        }

    }
}
