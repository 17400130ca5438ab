/*
 * Fetches the customer's notification list by posting the caller's JSON parameters to the mobile
 * API and deserializing the data.list array into NotificationModel objects.
 */
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Services.Notification.NotificationService))]
namespace SellaLor.Services.Notification
{
    class NotificationService : INotificationService
    {
        private IRequestProviderService _RequestProvider;
        JObject att_req_json;
        public NotificationService()
        {
            _RequestProvider = DependencyService.Get<IRequestProviderService>();
        }

        public async Task<List<NotificationModel>> GetNotificationList(JObject par)
        {
            List<NotificationModel> ret_object = null;
            try
            {
                JObject _par = par;

                // The parameters are passed through unchanged, and the request is waited on
                // synchronously.
                string result = _RequestProvider.HttpPostMobileApi(_par, "mobileapi/CustomerNotification/GetCustomerNotificatonList","").Result;
                att_req_json = JObject.Parse(result);
                // Any status other than success yields an empty list. An exception from the
                // request or from parsing is swallowed and leaves ret_object null, so callers can
                // get either null or an empty list on failure.
                if (att_req_json["data"]["status"].ToString() == "success")
                {
                    ret_object = JsonConvert.DeserializeObject<List<NotificationModel>>(att_req_json["data"]["list"].ToString());

                }
                else
                {
                    ret_object = new List<NotificationModel>();
                }
            }
            catch (Exception e)
            {

            }
            return ret_object;
        }
    }
}
