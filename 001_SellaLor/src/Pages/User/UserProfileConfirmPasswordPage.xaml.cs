/*
 * Confirms the user's password before a profile update is saved. The constructor copies non-empty
 * photo path, name and NRC values from the passed JSON into a UserProfileViewModel and sets
 * localized labels. The entry handler keeps the passcode digits-only and enables the save button
 * only while the entry holds text. The click handler checks the password through MFISMSViewModel,
 * stores it through the password service, then runs the view model's save command and leaves the
 * page. The customer ID, phone and localized alert strings are read once when the page is created
 * and reused by every later click.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Services.ZALMENIXOne_Time_Password;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileConfirmPasswordPage : ContentPage
    {
        UserProfileViewModel _userProfileViewModel;
        private ZALMENIXOne_Time_PasswordService PasswordService;
        /// <summary>
        /// Convert.ToInt32 gives 0 for a null setting and throws when the setting holds non-numeric
        /// text, which would fail page construction.
        /// </summary>
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        private string isZawGyi = GlobalFunction.isZawGyi;
        private string MyPhone = GlobalFunction.ReadAppSetting("MyPhone");

        private string Waloan;
        private string OK;
        private string PasswordPolicy;
        private string UserProfileUpdateFail;
        private string Wrong_Password;
        private string Please_Try_Again;
        private MFISMSViewModel SMSview;
        public UserProfileConfirmPasswordPage(Newtonsoft.Json.Linq.JObject par)
        {
            InitializeComponent();

            _userProfileViewModel = new UserProfileViewModel(this);

            var userprofileinfo = par;
            // GetValue returns null for a missing key and Convert.ToString turns that into an
            // empty string, so absent or empty keys leave the view model's current value in place.
            if (Convert.ToString(userprofileinfo.GetValue("imgUserProfilePath")) != "")
            {
                _userProfileViewModel.UserProfilePhotoPath = Convert.ToString(userprofileinfo.GetValue("imgUserProfilePath"));
            }
            if (Convert.ToString(userprofileinfo.GetValue("name")) != "")
            {
                _userProfileViewModel.TxtUserName = Convert.ToString(userprofileinfo.GetValue("name"));
            }

            if (Convert.ToString(userprofileinfo.GetValue("fullNRC")) != "")
            {
                _userProfileViewModel.TxtNRC = Convert.ToString(userprofileinfo.GetValue("fullNRC"));
            }

            // Only the exact value "unicode" uses the resources unchanged; any other value, null
            // included, runs each string through Uni2ZG.
            if(isZawGyi=="unicode")
            {
                txtPasscode.Placeholder = TextResources.PasswordFill;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                PasswordPolicy = TextResources.Password_Policy_Message;
                changePwd.Text = TextResources.Save_Password;
                userProfileConfirmPwd.Text = TextResources.UserProfileConfirmPwd;
                UserProfileUpdateFail = TextResources.UserProfileUpdateFail;
                Wrong_Password = TextResources.Wrong_Password;
                Please_Try_Again = TextResources.Please_Try_Again;
            }
            else
            {
                txtPasscode.Placeholder = TextResources.PasswordFill.Uni2ZG();
                Waloan = TextResources.WaLoan.Uni2ZG();
                OK = TextResources.OK.Uni2ZG();
                PasswordPolicy = TextResources.Password_Policy_Message.Uni2ZG();
                changePwd.Text = TextResources.Save_Password.Uni2ZG();
                userProfileConfirmPwd.Text = TextResources.UserProfileConfirmPwd.Uni2ZG();
                UserProfileUpdateFail = TextResources.UserProfileUpdateFail.Uni2ZG();

                Wrong_Password = TextResources.Wrong_Password.Uni2ZG();
                Please_Try_Again = TextResources.Please_Try_Again.Uni2ZG();
            }


        }

        void TxtPasscode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // For input "12a3" the pattern fails, the text is reset to "123", and that
                // assignment raises this handler again with an all-digit value.
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
            }
            catch (Exception ex)
            {

            }
            // After filtering, the save button is enabled whenever at least one digit remains and
            // disabled when the entry is emptied.
            if (txtPasscode.Text != "" || txtPasscode.Text.Trim() != "")
            {                
                changePwd.IsEnabled = true;
            }
            else
            {
                changePwd.IsEnabled = false;
            }

        }

        void ShowPass(System.Object sender, System.EventArgs e)
        {
            // The icon and the masking are flipped together, so the eye image always reflects
            // whether the passcode is currently shown.
            if (txtPasscode.IsPassword)
            {
                imgeye1.Source = "eye_close";
                txtPasscode.IsPassword = false;
            }
            else
            {
                imgeye1.Source = "eye_open";
                txtPasscode.IsPassword = true;
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            await (App.ExecuteIfConnected(async () =>
            {
                PasswordService = new ZALMENIXOne_Time_PasswordService();
                string password = txtPasscode.Text;


                activity.IsVisible = true;
                activity.IsRunning = true;
                try
                {
                    // Only exactly six digits go to the server; "12345" or "1234567" shows the
                    // password policy alert and makes no request.
                    if (password.Length == 6)
                    {
                        SMSview = new MFISMSViewModel();
                        string passwordCheck = "";
                        await SMSview.ExecuteCheckPasswordCommand(customerId, password);
                        passwordCheck = SMSview.pwresult;
                        // The check reports a code string: "1" continues to saving, "2" means a
                        // wrong password, "3" and "4" both ask the user to retry, and any other
                        // value ends the click with no message.
                        if (passwordCheck == "2")
                        {
                            await DisplayAlert(Waloan, Wrong_Password, OK);
                            return;
                        }
                        else if (passwordCheck == "3")
                        {
                            await DisplayAlert(Waloan, Please_Try_Again, OK);
                            return;
                        }
                        else if (passwordCheck == "4")
                        {
                            await DisplayAlert(Waloan, Please_Try_Again, OK);
                            return;
                        }
                        else if (passwordCheck == "1")
                        {
                            Models.MFIotp ZalmenixOTP = new Models.MFIotp();
                            ZalmenixOTP.phone = MyPhone;
                            ZalmenixOTP.password = txtPasscode.Text;
                            // The service result is converted to text and matched by substring; a
                            // result containing neither "Success" nor "Fail" shows nothing and
                            // leaves the page open.
                            var ret = Convert.ToString(PasswordService.SavePassword(ZalmenixOTP));

                            if (ret.Contains("Success"))
                            {
                                // The setting is cleared and the profile saved only after the
                                // password was stored, and the page is popped last so the save
                                // starts while the page is still on the stack.
                                GlobalFunction.WriteAppSetting("forgetpass", "No");
                                _userProfileViewModel.SaveUserProfile.Execute(null);
                                await Navigation.PopAsync();
                            }
                            else if (ret.Contains("Fail"))
                            {
                                await DisplayAlert(Waloan, UserProfileUpdateFail, OK);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(Waloan, PasswordPolicy, OK);
                    }

                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // The finally block also runs after the early returns and after swallowed
                    // exceptions, so the activity indicator is hidden on every path.
                    activity.IsVisible = false;
                    activity.IsRunning = false;
                }
            }));
        }
    }
}
