/*
 * Password page that follows an OTP step. It checks a numeric password for the stored customer,
 * logs in with the MFIotp it was given, and then sends the user on according to the Loan_Rule it
 * was given. The constructor fixes every display text once, either as stored or converted with
 * Uni2ZG, and apply_Clicked uses those texts for all of its alerts. Count is shared by the
 * Appearing handler and the back button to give a press-twice-to-exit rule on the root page.
 */
using SellaLor.Models;
using SellaLor.Models.Local;
using SellaLor.Pages.LoanForm;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRequest : ContentPage
    {
        ObservableCollection<ApplicationMenuGroup> AppMenu;
        /// <summary>
        /// Read once when the page is built, so a later change to the CustomerID setting is not
        /// seen by this instance.
        /// </summary>
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Back presses counted while this page is at the root of the stack; cleared on appearing
        /// and after the second press.
        /// </summary>
        int Count = 0;
        Loan_Rule LRule;
        /// <summary>
        /// Alert texts chosen in the constructor so every alert matches the font mode picked there.
        /// </summary>
        string WrongPassword, Waloan, OK, GroupLoan_NoteMsg, Please_Try_Again;

        MFIotp otp;


        MFISMSViewModel SMSview;
        StatusCheckViewModel StatusCheckView;
        public PasswordRequest(Loan_Rule LoanData, MFIotp pw)
        {
            LRule = LoanData;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            Passcode.Text = "";
            loading.IsVisible = false;
            otp = pw;

            // Only the exact value "unicode" uses the resources as they are; any other value, null
            // included, converts every text with Uni2ZG.
            if (isZawGyi == "unicode")
            {
                lblLoading.Text = Localization.TextResources.Loading;
                btnContinue.Text = Localization.TextResources.Continue;
                lbl1.Text = Localization.TextResources.Enter_Password;
                WrongPassword = Localization.TextResources.Wrong_Password;
                Waloan = Localization.TextResources.WaLoan;
                OK = Localization.TextResources.OK;
                GroupLoan_NoteMsg = Localization.TextResources.GroupLoan_NoteMsg;
                Please_Try_Again = Localization.TextResources.Please_Try_Again;
            }
            else
            {
                lblLoading.Text = Converters.Converter.Uni2ZG(Localization.TextResources.Loading);
                btnContinue.Text = Converters.Converter.Uni2ZG(Localization.TextResources.Continue);
                lbl1.Text = Converters.Converter.Uni2ZG(Localization.TextResources.Enter_Password);
                WrongPassword = Converters.Converter.Uni2ZG(Localization.TextResources.Wrong_Password);
                Waloan = Converters.Converter.Uni2ZG(Localization.TextResources.WaLoan);
                OK = Converters.Converter.Uni2ZG(Localization.TextResources.OK);
                GroupLoan_NoteMsg = Converters.Converter.Uni2ZG(Localization.TextResources.GroupLoan_NoteMsg);
                Please_Try_Again = Converters.Converter.Uni2ZG(Localization.TextResources.Please_Try_Again);
            }

        }


        /// <summary>
        /// Each time the page shows, the old passcode and any pending back-press count are cleared,
        /// so a returning user starts fresh.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            Passcode.Text = "";
            Count = 0;
        }

        /// <summary>
        /// Flips masking of the passcode; the closed-eye icon is shown while the digits are
        /// visible.
        /// </summary>
        public void ShowPass(object sender, EventArgs args)
        {
            if (Passcode.IsPassword == true)
            {
                imgeye1.Source = "eye_close_white";
                Passcode.IsPassword = false;
            }
            else
            {
                imgeye1.Source = "eye_open_white";
                Passcode.IsPassword = true;

            }
        }


        async void apply_Clicked(object sender, EventArgs e)
        {
            // The whole check runs inside ExecuteIfConnected. The button stays hidden until the
            // work ends, which blocks a second tap in the meantime.
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    loading.IsVisible = true;
                    btnContinue.IsVisible = false;
                    SMSview = new MFISMSViewModel();
                    string status = "";
                    await SMSview.ExecuteCheckPasswordCommand(customerId, Passcode.Text);
                    status = SMSview.pwresult;
                    // Status codes: "2" and any unknown value show the wrong-password text, "3"
                    // and "4" show try-again, and only "1" goes on to log in.
                    if (status == "2")
                    {
                        await DisplayAlert(Waloan, WrongPassword, OK);
                    }
                    else if (status == "3")
                    {
                        await DisplayAlert(Waloan, Please_Try_Again, OK);
                    }
                    else if (status == "4")
                    {
                        await DisplayAlert(Waloan, Please_Try_Again, OK);
                    }
                    else if (status == "1")
                    {
                        // A fresh view model is used for the login call, so the password result is
                        // not carried into it.
                        SMSview = new MFISMSViewModel();
                        await SMSview.ExecuteLoginItemsCommand(otp);


                        // Compared against the unconverted Login_Success text, whatever font mode
                        // is active.
                        if (SMSview.LoginStatus == Localization.TextResources.Login_Success)
                        {
                            // Set before StatusCheckViewModel is built from otp, so that instance
                            // sees the changed flag.
                            otp.ischange = "0";
                            StatusCheckView = new StatusCheckViewModel(otp);

                            // Any status other than "Registered" navigates nowhere; the code then
                            // only clears the passcode and restores the button.
                            if (StatusCheckView.status == "Registered")
                            {
                                MenuPage ss = new MenuPage(new RootPage());


                                AppMenu = new ObservableCollection<ApplicationMenuGroup>();

                                // A MenuPage built only for this call fills AppMenu with the
                                // user-level menu.
                                ss.CreateUserLevelMenu1(AppMenu);

                                GlobalFunction.WriteAppSetting("IsLogin", "Yes");

                                // A zalmenix_id of 0 returns to the main page. Otherwise loan
                                // types 1 and 3 show the group note and open the group list, and
                                // every other type opens the eligibility form.
                                if (LRule.zalmenix_id == 0)
                                {
                                    // If MainPage is not a MasterDetailPage, this cast throws and
                                    // the catch below shows the try-again alert.
                                    MasterDetailPage mp = (MasterDetailPage)Application.Current.MainPage;
                                    Navigation.PopToRootAsync();
                                    mp.Detail = new CRMNavigationPage(new MainPage(), (Color)Application.Current.Resources["BgColor"]);
                                }
                                else
                                {
                                    if (LRule.loan_type == 1 || LRule.loan_type == 3)
                                    {
                                        await DisplayAlert(Waloan, GroupLoan_NoteMsg, OK);
                                        await Navigation.PushAsync(new Pages.GroupLoan.GroupList());
                                    }
                                    else
                                    {
                                        // Set before the form is created, so the new form reloads
                                        // its rule list.
                                        EligibilityForm._reLoadEligibleRuleList = true;
                                        await Navigation.PushAsync(new EligibilityForm(LRule, null));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failed login shows the returned status text, converted with Uni2ZG
                            // when not in unicode mode.
                            if (isZawGyi == "unicode")
                            {
                                await DisplayAlert(Waloan, SMSview.LoginStatus, OK);
                            }
                            else
                            {
                                await DisplayAlert(Waloan, Converters.Converter.Uni2ZG(SMSview.LoginStatus), OK);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(Waloan, WrongPassword, OK);
                    }
                    // Cleared after every outcome that reaches here, success included.
                    Passcode.Text = "";

                    loading.IsVisible = false;
                    btnContinue.IsVisible = true;

                }
                catch (Exception)
                {
                    // Any exception restores the button and shows try-again. The passcode is left
                    // as typed.
                    loading.IsVisible = false;
                    btnContinue.IsVisible = true;
                    await DisplayAlert(Waloan, Please_Try_Again, OK);
                }
            });

        }

        protected override bool OnBackButtonPressed()
        {
            // At the root, the first press shows a toast and returns true to keep the page. The
            // second press resets Count and returns false, so the system handles it: Count goes 0
            // to 1 (toast), then 1 to 2 (reset to 0, false). Below the root, the page pops itself
            // and consumes the press.
            if (Navigation.NavigationStack.ToList()[0] == this)
            {
                Count++;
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
                Navigation.PopAsync();
                return true;
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Non-digits are stripped, and setting Text raises this handler again, where the
                // cleaned value now matches. For example "12a3" becomes "123". A null value makes
                // Regex throw, and the empty catch drops that exception.
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", "");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tapping the back control pops one page off the stack.
        /// </summary>
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
