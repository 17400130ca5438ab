/*
 * Contract for the profile page: uploading the photo, saving the profile and reading the user's
 * information, each taking its arguments as JSON.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services.UserProfile
{
    public interface IUserProfileService
    {
        Task<object> SaveUserPhoto(JObject photo);
        Task<object> SaveUserProfile(JObject profile);
        Task<IEnumerable<UserProfileModel>> GetUserInformation(JObject parameter);
    }
}
