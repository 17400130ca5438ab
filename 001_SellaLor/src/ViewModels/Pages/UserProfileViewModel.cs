/*
 * Loads a customer's name, NRC and profile image through an IUserProfileService taken from
 * DependencyService, and saves edits back as JSON parameters keyed by the customer id from app
 * settings. The constructor picks the alert strings as Unicode or converted through
 * Converter.Uni2ZG, depending on GlobalFunction.isZawGyi, and then wires the two commands. Loading
 * fills Name, NRC and Sourceimg from the returned profile. Saving prefers the typed TxtUserName
 * and TxtNRC, and falls back to the loaded Name and NRC when they are empty, so the fallback only
 * holds data after a load has run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.UserProfile;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    /// <summary>
    /// UserProfileViewModel for Binding Data and Implementing Business Logic
    /// </summary>
    internal class UserProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// CurrentPage for Navigation
        /// </summary>
        private Page myPage;

        /// <summary>
        /// Resolved once in the constructor and shared by both commands.
        /// </summary>
        private IUserProfileService _DataClient;

        /// <summary>
        /// List for Model
        /// </summary>
        public List<UserProfileModel> UserProfileList { get; set; }

        /// <summary>
        /// Binding get data command
        /// </summary>
        public Command GetUserProfileList { get; set; }

        /// <summary>
        /// Save Userprofile command
        /// </summary>
        public Command SaveUserProfile { get; set; }

        /// <summary>
        /// TxtUserName for User Name Field
        /// </summary>
        public string txtUserName = "";
        /// <summary>
        /// Edited name; when isZawGyi is not "unicode" it is converted with Converter.ZG2Uni before
        /// being sent.
        /// </summary>
        public string TxtUserName
        {
            get { return txtUserName; }
            set { SetProperty(ref txtUserName, value); }
        }

        public string txtNRC = "";
        public string TxtNRC
        {
            get { return txtNRC; }
            set { SetProperty(ref txtNRC, value); }
        }

        public ImageSource testimg;
        public ImageSource Sourceimg
        {
            get { return testimg; }
            set { SetProperty(ref testimg, value); }
        }

        private string name = "";
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string nrc = "";
        public string NRC
        {
            get { return nrc; }
            set { SetProperty(ref nrc, value); }
        }
        /// <summary>
        /// Starts as an empty model, so Name and NRC read its defaults until a load returns an
        /// item.
        /// </summary>
        public UserProfileModel OBjProfile;

        private string userprofilephotopath = "";
        public string UserProfilePhotoPath
        {
            get { return userprofilephotopath; }
            set { SetProperty(ref userprofilephotopath, value); }
        }

        private string sourceimg;

        /// <summary>
        /// Both settings are read once, when the instance is created; the load command reads
        /// CustomerID again.
        /// </summary>
        private string MyPhone = GlobalFunction.ReadAppSetting("MyPhone");
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

        private string isZawGyi = GlobalFunction.isZawGyi;
        private string Waloan;
        private string OK;
        private string Update_User_Profile;
        /// <summary>
        /// Holds the photo-save response so the save command can check its status code alongside
        /// the profile response.
        /// </summary>
        public dynamic result;

        /// <summary>
        /// UserProfileViewModel constructor
        /// </summary>
        /// <param name="myPage">Argument to know current page for Navigation</param>
        public UserProfileViewModel(Page myPage)
             : base()
        {
            // Any value of isZawGyi other than "unicode" takes the converted branch.
            if (isZawGyi == "unicode")
            {
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                Update_User_Profile = TextResources.Update_User_Profile;
            }
            else
            {
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                Update_User_Profile = Converter.Uni2ZG(TextResources.Update_User_Profile);
            }
            this.myPage = myPage;
            _DataClient = DependencyService.Get<IUserProfileService>();
            UserProfileList = new List<UserProfileModel>();
            OBjProfile = new UserProfileModel();
            GetUserProfileList = new Command(async () => await ExecuteGetUserProfileListCommand());
            SaveUserProfile = new Command(async () => await ExecuteSaveUserProfileCommand());
        }

        private async Task ExecuteSaveUserProfileCommand()
        {
            JObject UserPhotoParameter = new JObject
            {
               { "customerid", customerId },
               { "UserProfilePhotoPath", UserProfilePhotoPath }
            };

            // Reset on each save so a response from an earlier save cannot trigger the alert.
            result = null;
            if (UserProfilePhotoPath != "")
            {
                result = await _DataClient.SaveUserPhoto(UserPhotoParameter);
            }
            JObject userInformationparameter = new JObject
            {
                { "customerid", customerId }
            };
            // An empty or null typed value falls back to the loaded value, so a save with no edits
            // resends what was loaded.
            if (TxtUserName != null && TxtUserName != "")
            {
                if (isZawGyi == "unicode")
                {
                    userInformationparameter.Add("name", TxtUserName);
                }
                else
                {
                    userInformationparameter.Add("name", Converter.ZG2Uni(TxtUserName));
                }
            }
            else
            {
                userInformationparameter.Add("name", Name);
            }
            if (TxtNRC != null && TxtNRC != "")
            {
                userInformationparameter.Add("nrc", TxtNRC);
            }
            else
            {
                userInformationparameter.Add("nrc", NRC);
            }
            dynamic resultInformalRecordsModel = await _DataClient.SaveUserProfile(userInformationparameter);
            // The alert shows if either the profile save or the photo save reports statuscode "1";
            // when neither does, nothing is shown.
            if ((resultInformalRecordsModel != null && resultInformalRecordsModel["data"]["statuscode"].ToString() == "1") ||
                (result != null && result["data"]["statuscode"].ToString() == "1"))
            {
                await myPage.DisplayAlert(Waloan, Update_User_Profile, OK);
            }
        }

        /// <summary>
        /// ExecuteGetUserProfileListCommand function
        /// </summary>
        async Task ExecuteGetUserProfileListCommand()
        {
            // Read again so a customer id stored after construction is used.
            customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

            JObject parameter = new JObject
            {
                { "customerid", customerId }
            };
            // Drops the call while an earlier load still has IsBusy set.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var _userprofilelist = _DataClient.GetUserInformation(parameter);
                // Each item overwrites OBjProfile, so with several items only the last is shown,
                // and with none the previous profile stays.
                foreach (var item in _userprofilelist.Result)
                {
                    OBjProfile = item;
                }

                Name = Convert.ToString(OBjProfile.Name);
                NRC = Convert.ToString(OBjProfile.NRC);
                Sourceimg = OBjProfile.decodeProfileImage;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after an exception, so IsBusy is cleared and the command can run
                // again; caught exceptions leave the fields unchanged.
                IsBusy = false;
            }
        }
    }
}
