// The customer's profile for UserProfilePage: read it, save the photo and the name and NRC on the server
using SellaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.UserProfile.UserProfileService))]

namespace SellaLor.Services.UserProfile
{
    public class UserProfileService : IUserProfileService
    {
        private IRequestProviderService _RequestProvider;
        /// <summary>
        /// Holds the last parsed answer of GetUserInformation; it is kept on the instance between
        /// calls but read only within that method.
        /// </summary>
        JObject att_req_json;

        public UserProfileService()
        {
            // The request provider comes from the DependencyService registration of
            // RequestProviderService.
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public async Task<IEnumerable<UserProfileModel>> GetUserInformation(JObject par)
        {
            List<UserProfileModel> ret_object = new List<UserProfileModel>();
            try
            {
                // Blocks on .Result, so this async method runs synchronously. The caller's JSON is
                // posted as is.
                string result = _RequestProvider.HttpPostMobileApi(par, "mobileapi/Customer/GetUserInformation", "").Result;
                att_req_json = JObject.Parse(result);
                // Only a statuscode of "1" fills the list. A "false" answer makes JObject.Parse
                // throw, and a missing field throws too; both are caught and leave the list empty.
                if (att_req_json["data"]["statuscode"].ToString() == "1")
                {
                    ret_object = JsonConvert.DeserializeObject<List<UserProfileModel>>(att_req_json["data"]["list"].ToString());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            // Never null: callers get an empty list on any failure.
            return ret_object;
        }

        public async Task<object> SaveUserPhoto(JObject par)
        {
            // The customer id is appended to the path, e.g. customerid 15 posts the file at
            // UserProfilePhotoPath to mobileapi/Customer/SaveUserPhoto/15. A missing
            // UserProfilePhotoPath throws here before any request is made, and the returned task
            // is faulted.
            string result = _RequestProvider.HttpPostFileMobileApi(null, "mobileapi/Customer/SaveUserPhoto/" + par["customerid"], par["UserProfilePhotoPath"].ToString()).Result;
            // Null when the request failed; otherwise the parsed answer. A body that is not a JSON
            // object makes Parse throw.
            return result == "false" ? null : JObject.Parse(result);
        }

        public async Task<object> SaveUserProfile(JObject par)
        {
            // The whole profile object is posted as the JSON body.
            string result = _RequestProvider.HttpPostMobileApi(par, "mobileapi/Customer/SaveUserProfile", "").Result;
            return result == "false" ? null : JObject.Parse(result);
        }
    }
}
