/*
 * Clears the customer's server-side notification token by posting the customer id to the
 * ResetFireBaseNotiToken endpoint. It reports "1" on success and an empty string otherwise.
 */
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.LoanForm.LogoutService))]
namespace SellaLor.Services.LoanForm
{
    internal class LogoutService : ILogoutService
    {
        private IRequestProviderService _RequestProvider;

        public LogoutService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        /// <summary>
        /// Waits on .Result, so the call completes synchronously. Any parse or transport error is
        /// logged and yields an empty string.
        /// </summary>
        public async Task<object> Logout(int customerID)
        {
            string req_flag = "";
            JObject json = new JObject();


            json.Add("customerid", customerID);
            try
            {
                JObject req_json = JObject.Parse(_RequestProvider.HttpPostMobileApi(json, "mobileapi/CustomerGroup/ResetFireBaseNotiToken", "").Result);
                // Only statuscode "1" is copied out, so the result is either "1" or "".
                if (req_json["data"]["statuscode"].ToString() == "1")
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

        public Task<Models.CustomerModel> GetList()
        {
            throw new NotImplementedException();
        }

        public Task<Models.CustomerModel> GetList(int zalmenix_id)
        {
            throw new NotImplementedException();
        }
    }
}
