/*
 * Lets the user set a new numeric passcode by typing it twice. The constructor fills placeholders,
 * button captions and alert strings, either straight from TextResources or through
 * Converter.Uni2ZG, depending on the isZawGyi setting. Both entries strip non-digit characters as
 * text changes, and the eye icons toggle masking. The save button runs only through
 * App.ExecuteIfConnected: it checks length and equality, then sends the stored phone number and
 * passcode to the password service. A success reply sets the "forgetpass" setting to "No" and
 * returns to the root page.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.ZALMENIXOne_Time_Password;
using SellaLor.Util;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.RequestPassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestPasswordPage : ContentPage
    {
        /// <summary>
        /// Created anew on every save click, so no service instance outlives a single attempt.
        /// </summary>
        ZALMENIXOne_Time_PasswordService PasswordService;

        /// <summary>
        /// Field initializers run before the constructor body, so the script choice and phone
        /// number are read once, when the page is built.
        /// </summary>
        String isZawGyi = GlobalFunction.isZawGyi;
        String MyPhone = GlobalFunction.ReadAppSetting("MyPhone");

        /// <summary>
        /// Alert texts filled by the constructor in the chosen script and used later by
        /// Button_Clicked.
        /// </summary>
        String Waloan, OK, PasswordPolicy, PassNoMatch,OldPasswordMsg,SaveSuccess,SaveFail;

        public RequestPasswordPage()
        {
            InitializeComponent();

            // Only the exact value "unicode" uses the resources unchanged; any other value, null
            // included, takes the converted branch.
            if (isZawGyi=="unicode") 
            {
                txtPasscode.Placeholder = TextResources.Set_Password;
                txtRePasscode.Placeholder = TextResources.Re_Password;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                PasswordPolicy = TextResources.Password_Policy_Message;
                PassNoMatch = TextResources.PassNoMatch;
                changePwd.Text = TextResources.Save_Password;
                resetPassword.Text = TextResources.Reset_Password;
                OldPasswordMsg = TextResources.Old_Password_Msg;
                SaveSuccess = TextResources.Save_Successfully;
                SaveFail = TextResources.Save_Fail;
            }
            else 
            {
                txtPasscode.Placeholder = Converter.Uni2ZG(TextResources.Set_Password);
                txtRePasscode.Placeholder = Converter.Uni2ZG(TextResources.Re_Password);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                PasswordPolicy = Converter.Uni2ZG(TextResources.Password_Policy_Message);
                PassNoMatch = Converter.Uni2ZG(TextResources.PassNoMatch);
                changePwd.Text = Converter.Uni2ZG(TextResources.Save_Password);
                resetPassword.Text = Converter.Uni2ZG(TextResources.Reset_Password);
                OldPasswordMsg= Converter.Uni2ZG(TextResources.Old_Password_Msg);
                SaveSuccess = Converter.Uni2ZG(TextResources.Save_Successfully);
                SaveFail = Converter.Uni2ZG(TextResources.Save_Fail);
            }
        }

        void Entry_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                // Example: typing "12a4" fails the match, the replace yields "124", and assigning
                // it raises TextChanged again, which then matches. A null NewTextValue makes Regex
                // throw, which the empty catch swallows.
                if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {              
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty);
                }
            }
            catch (Exception ex) { };
        }

        void TxtRePasscode_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty);
                }
            }
            catch (Exception ex) { };

            // Enables saving once either entry's Text differs from the empty string, and null
            // differs too. Nothing here disables the button again.
            if (txtPasscode.Text !="" || txtRePasscode.Text !="")
            {
                changePwd.IsEnabled = true;
            }
        }

        /// <summary>
        /// The icon is switched together with IsPassword, so each tap flips both the masking and
        /// the picture.
        /// </summary>
        void ShowPass(object sender, EventArgs e)
        {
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

        void ShowPass2(object sender, EventArgs e)
        {
            if (txtRePasscode.IsPassword)
            {
                imgeye2.Source = "eye_close";
                txtRePasscode.IsPassword = false;
            }
            else
            {
                imgeye2.Source = "eye_open";
                txtRePasscode.IsPassword = true;
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {

            // Everything below, including the spinner, runs only if ExecuteIfConnected invokes
            // this lambda.
            await App.ExecuteIfConnected(async () =>
            {
                PasswordService = new ZALMENIXOne_Time_PasswordService();

                string pass1 = txtPasscode.Text;
                string pass2 = txtRePasscode.Text;

                // Shown before validation so that the finally block hides it on every exit, the
                // early returns included.
                activity.IsVisible = true;
                activity.IsRunning = true;

                try
                {
                    // A null Text throws here. The empty catch absorbs the exception, and finally
                    // still stops the spinner.
                    if (pass1.Length < 6 || pass2.Length < 6)
                    {
                        await DisplayAlert(Waloan, PasswordPolicy, OK);
                        return;
                    }

                    if (pass1 != pass2)
                    {
                        await DisplayAlert(Waloan, PassNoMatch, OK);
                        return;
                    }

                    // With the two earlier checks passed, this admits only a matching pair of
                    // exactly six digits. The inner test repeats the same length condition.
                    if (pass1.Length == 6 && pass2.Length == 6 && txtPasscode.Text == txtRePasscode.Text)
                    {
                        if (pass1.Length == 6 && pass2.Length == 6)
                        {
                            MFIotp otp = new MFIotp();

                            otp.phone = MyPhone;
                            otp.password = txtRePasscode.Text;
                           // The reply is matched by substring. A reply containing neither
                           // "Success" nor "Fail" shows no alert.
                           String result = Convert.ToString(PasswordService.SavePassword(otp));

                            if (result.Contains("Success"))
                            {
                                GlobalFunction.WriteAppSetting("forgetpass", "No");
                                await DisplayAlert(Waloan, SaveSuccess, OK);
                                // Runs after the success alert is dismissed, leaving this page and
                                // any pages between it and the root.
                                await Navigation.PopToRootAsync();
                            }
                            else if (result.Contains("Fail"))
                            {
                                await DisplayAlert(Waloan, SaveFail, OK);
                            }

                        }
                    }
                }
                catch (Exception ex) { }
                finally 
                {
                    activity.IsVisible = false;
                    activity.IsRunning = false;
                }

            });



        }
    }
}
