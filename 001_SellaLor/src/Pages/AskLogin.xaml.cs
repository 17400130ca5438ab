/*
 * Landing page that offers login, registration and password recovery, with its button and label
 * texts taken from TextResources and passed through Converter.Uni2ZG unless the global isZawGyi
 * setting is "unicode". Each button shows the loading overlay, writes "No" to the IsLogin app
 * setting, pushes the next page with newly created models, then hides the overlay. On the root of
 * the navigation stack, back must be pressed twice to leave; elsewhere it pops the page.
 */
using System;
using SellaLor.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Localization;
using SellaLor.Models;
using Xamarin.Essentials;
using System.Linq;
using Newtonsoft.Json.Linq;
using SellaLor.Converters;
using SellaLor.Pages.ZALMENIX;

namespace SellaLor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskLogin : ContentPage
    {
        /// <summary>
        /// Back presses counted while this page is the stack root; reset on appearing and after the
        /// second press.
        /// </summary>
        int Count;
        /// <summary>
        /// Read once per page instance, so a later change to the global setting does not relabel an
        /// already built page.
        /// </summary>
        String isZawGyi = GlobalFunction.isZawGyi;
        public AskLogin()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            if (isZawGyi == "unicode")
            {
                btnLogin.Text = TextResources.User_Login;
                btnRegister.Text = TextResources.User_Registeration;
                btnRequestPasword.Text = TextResources.Forget_Password;
                lblLoading.Text = TextResources.Loading;
            }
            else
            {
                btnLogin.Text = Converter.Uni2ZG(TextResources.User_Login);
                btnRegister.Text = Converter.Uni2ZG(TextResources.User_Registeration);
                btnRequestPasword.Text = Converter.Uni2ZG(TextResources.Forget_Password);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
            }
        }
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            Loading.IsVisible = false;
            // Resetting here stops a single press made before navigating away from counting toward
            // the double press.
            Count = 0;
        }

        async void Login_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            try
            {
                GlobalFunction.WriteAppSetting("IsLogin", "No");
                Loan_Rule _Loans = new Loan_Rule();
                MFIotp otp = new MFIotp();
                JObject phoneCheck = new JObject();
                // Login path passes an empty JObject and an MFIotp whose isForgetPassword is left
                // unset.
                await Navigation.PushAsync(new ZALMENIXPhoneCheck(phoneCheck,_Loans,otp));
            }
            catch(Exception err)
            {
                
            }

            // Reached after the push finishes or after an exception is caught, so the overlay is
            // hidden either way.
            Loading.IsVisible = false;
        }

        async void Register_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            try
            {
                GlobalFunction.WriteAppSetting("IsLogin", "No");
                Loan_Rule _Loans = new Loan_Rule();
                await Navigation.PushAsync(new ZALMENIX.Password(_Loans));
            }
            catch(Exception err)
            {
                
            }

            Loading.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Index 0 is the bottom of the stack, so this branch runs only when this page is the
            // root.
            if (Navigation.NavigationStack.ToList()[0] == this)
            {
                Count++;
                // Example: first press makes Count 1, shows the toast and returns true to consume
                // it; the second makes Count 2, resets it and returns false so the platform
                // handles back.
                if (Count == 2)
                {
                    Count = 0;
                    return false;
                }
                else
                {
                    DependencyService.Get<Toast>().Show("Press again to exit");
                    return true;
                }
            }
            else
            {
                // Returning true consumes the press, so only this pop runs.
                Navigation.PopAsync();
                return true;
            }
        }

        async void RequestPassword_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            try
            {
                GlobalFunction.WriteAppSetting("IsLogin", "No");
                Loan_Rule _Loans = new Loan_Rule();
                MFIotp otp = new MFIotp();
                JObject phoneCheck = new JObject();
                // Setting this flag is the only difference from the login path.
                otp.isForgetPassword = "Yes";
                await Navigation.PushAsync(new ZALMENIXPhoneCheck(phoneCheck, _Loans, otp));
            }
            catch (Exception err)
            {

            }

            Loading.IsVisible = false;
        }
    }
}
