/*
 * Settings page of the app: it labels its buttons from localized resources, opens the profile,
 * notification, phone-change, terms, font and detail pages, and logs the user out. Text for
 * buttons and for the logout dialog is set once in the constructor, converted with Uni2ZG unless
 * the font setting equals "unicode". Logout_Clicked relies on the strings stored there and on the
 * logout service fetched at the end of the constructor.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using SellaLor.Models;
using Newtonsoft.Json.Linq;
using SellaLor.ViewModels.Pages;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Util;
using SellaLor.Localization;

namespace SellaLor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        SellaLor.ViewModels.Pages.MFICViewListViewModel MFICViewListViewModel { get; set; }

        string Yes, No, Logout_Msg, Warning;
        /// <summary>
        /// Read once when the page is created, so a font change made later is not reflected in this
        /// instance's text.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        SellaLor.Services.ILogoutService _DataClient { get; }

        public SettingPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Any value other than "unicode" takes the conversion branch, including null or an
            // unexpected setting.
            if (isZawGyi == "unicode")
            {
                btnProfile.Text = TextResources.User_Profile;
                btnNoti.Text = TextResources.Notification_List;
                btnPhoneChange.Text = TextResources.Change_My_Phone;
                btnTNC.Text = TextResources.Terms_and_Conditions;
                btnFont.Text = TextResources.Font_Setting;
                btnLogout.Text = TextResources.Logout;
                Yes = TextResources.Yes_Logout;
                No = TextResources.No_Logout;
                Logout_Msg = TextResources.WantTo_Logout_Msg;

                lblLoading.Text = TextResources.Loading;
                Warning = TextResources.Warning;

            }
            else
            {
                btnProfile.Text = Converters.Converter.Uni2ZG(TextResources.User_Profile);
                btnNoti.Text = Converters.Converter.Uni2ZG(TextResources.Notification_List);
                btnPhoneChange.Text = Converters.Converter.Uni2ZG(TextResources.Change_My_Phone);
                btnTNC.Text = Converters.Converter.Uni2ZG(TextResources.Terms_and_Conditions);
                btnFont.Text = Converters.Converter.Uni2ZG(TextResources.Font_Setting);
                btnLogout.Text = Converters.Converter.Uni2ZG(TextResources.Logout);
                Yes = Converters.Converter.Uni2ZG(TextResources.Yes_Logout);
                No = Converters.Converter.Uni2ZG(TextResources.No_Logout);
                Logout_Msg = Converters.Converter.Uni2ZG(TextResources.WantTo_Logout_Msg);
                lblLoading.Text = Converters.Converter.Uni2ZG(TextResources.Loading);
                Warning = Converters.Converter.Uni2ZG(TextResources.Warning);
            }
            // The same view model is the binding context and the source of the data passed to the
            // detail page.
            BindingContext = MFICViewListViewModel = new MFICViewListViewModel();
            _DataClient = DependencyService.Get<Services.ILogoutService>();
        }

        async void ZALMENIXDetail_Tapped(object sender, EventArgs e)
        {
            // The overlay is hidden only after the load and the navigation push have both
            // completed.
            Loading.IsVisible = true;
            await MFICViewListViewModel.ExecuteLoadZALMENIXDetailItemsCommand();
            await Navigation.PushAsync(new ZALMENIXDetail(MFICViewListViewModel.ZALMENIXDetail));
            Loading.IsVisible = false;
        }
        async void Profile_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new User.UserProfilePage());
        }

        async void Noti_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Notification.NotificationPage());
        }

        async void PhoneChange_Clicked(object sender, EventArgs e)
        {

            // The phone-change flow gets an empty JObject and a default Loan_Rule; only
            // isPhoneChange = "Yes" tells the target page which mode it is in.
            JObject job = new JObject();
            Loan_Rule loan_Rule = new Loan_Rule();
            SellaLor.Models.MFIotp otpJobj = new Models.MFIotp();
            otpJobj.isPhoneChange = "Yes";

            await Navigation.PushAsync(new ZALMENIXPhoneCheck(job, loan_Rule, otpJobj));
        }

        async void TNC_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Notification.TermsAndConditionsPage());
        }
        async void Font_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Fonts.FontSetting());
        }
        async void Logout_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the Yes button, so choosing No leaves all state
            // untouched.
            var answer = await DisplayAlert(Warning, Logout_Msg, Yes, No);
            if (answer == true)
            {
                await App.ExecuteIfConnected(async () =>
                {
                    // Convert.ToInt32 throws on a non-numeric string, and nothing after it in this
                    // block would then run.
                    int cid = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

                    // The server call comes before local settings are cleared, so if it throws,
                    // the stored login data stays in place.
                    await _DataClient.Logout(cid);
                    GlobalFunction.WriteAppSetting("IMEI", "");
                    GlobalFunction.WriteAppSetting("accesstoken", "");
                    GlobalFunction.WriteAppSetting("MyPhone", "");
                    GlobalFunction.WriteAppSetting("CustomerID", "");
                    GlobalFunction.WriteAppSetting("Success", "");
                    GlobalFunction.WriteAppSetting("Header", "");
                    GlobalFunction.WriteAppSetting("phone1", "");
                    // IsLogin and forgetpass are reset to "No" rather than emptied like the other
                    // keys.
                    GlobalFunction.WriteAppSetting("IsLogin", "No");
                    GlobalFunction.WriteAppSetting("forgetpass", "No");

                    var menuPage = new MenuPage(new RootPage());
                    // An empty menu collection is passed to LogoutFunction on a newly created
                    // MenuPage.
                    menuPage.LogoutFunction(new System.Collections.ObjectModel.ObservableCollection<Models.Local.ApplicationMenuGroup>());

                    // The cast throws InvalidCastException if the main page is not a
                    // MasterDetailPage.
                    var mp = (MasterDetailPage)Application.Current.MainPage;

                    // The navigation stack is popped before the Detail page is replaced with the
                    // AskLogin page, which uses the BgColor resource.
                    await Navigation.PopToRootAsync();
                    mp.Detail = new CRMNavigationPage(new AskLogin(), (Color)Application.Current.Resources["BgColor"]);

                });
            }
        }

    }
}
