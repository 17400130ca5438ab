/*
 * Contract for fetching the notification list, with its parameters passed as JSON.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services.Notification
{
    public interface INotificationService
    {
        Task<List<NotificationModel>> GetNotificationList(JObject par);
    }
}
