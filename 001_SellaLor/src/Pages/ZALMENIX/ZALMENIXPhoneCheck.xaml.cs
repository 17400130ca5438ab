/*
 * Collects a phone number, checks it, prefixes it with 959 and sends the user down one of several
 * paths chosen by three string flags: login state, phone change and forgotten password. The
 * constructor picks the alert texts and heading from TextResources, passing them through Uni2ZG
 * when the stored font setting is not "unicode". The click handler fills an MFIotp request, asks
 * either an SMS view model or the password service for a status string, shows that string and
 * pushes the next page to match it. While a click is being handled, the entry and button are
 * disabled; they are re-enabled and the entry cleared at the end whether or not an exception was
 * caught.
 */
using SellaLor.Models;
using SellaLor.Models.Local;
using SellaLor.Pages.LoanForm;
using SellaLor.Services;
using SellaLor.Services.ZALMENIXOne_Time_Password;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Localization;
namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXPhoneCheck : ContentPage
    {
        /// <summary>
        /// Reset to zero each time the page appears.
        /// </summary>
        int Count = 0;
        ZALMENIXOne_Time_PasswordService PasswordService;
        ObservableCollection<ApplicationMenuGroup> AppMenu;
        MFISMSViewModel SMSview;
        ZALMENIXPhoneChangeViewModel Phonechange;
        string PhoneNo;
        public Color BarBackgroundColor { get; set; }
        /// <summary>
        /// Both settings are read once, when the page object is created, so a later change to
        /// either is seen only by a newly built page.
        /// </summary>
        string isZawGyi = Util.GlobalFunction.isZawGyi;
        string Islogin = Util.GlobalFunction.ReadAppSetting("IsLogin");
        string PhoneChange;
        JObject UserInfo;
        string cont;
        string WrongPhonePassword;
        string InvalidPhoneNo;
        string Waloan;
        string OK;
        string Enter_New_PhoneNo;
        string RegisteredNo_CanLogin;
        string UnregisteredNo_CanRegister;
        string ForgetPassword;
        string Fail;
        string OldPhone;
        /// <summary>
        /// Replaced by the constructor argument and handed on unchanged to every page pushed from
        /// here.
        /// </summary>
        SellaLor.Models.Loan_Rule Transfer = new SellaLor.Models.Loan_Rule();
        /// <summary>
        /// Data supplies the Name and NRC lookups used by the not-logged-in path, while otp
        /// supplies only the isPhoneChange and isForgetPassword flags; a new MFIotp is built for
        /// each submission.
        /// </summary>
        public ZALMENIXPhoneCheck(JObject Data, SellaLor.Models.Loan_Rule LoanData, MFIotp otp)
        {
            PhoneChange = otp.isPhoneChange;
            UserInfo = Data;
            Transfer = LoanData;
            // Takes the device identifier only when the permission check for 3 passes, otherwise
            // stores an empty string; the click handler reads the identifier again without this
            // check.
            if (DependencyService.Get<IDeviceInfo>().CheckAndroidPermission(3) == true)
            {
                App._DEVICE_ID = DependencyService.Get<IDeviceInfo>().GetIdentifier();
            }
            else
            {
                App._DEVICE_ID = "";
            }
            ForgetPassword = otp.isForgetPassword;
            // Must run before any control such as BtnContinue or lbl1 is touched, because it
            // creates them from the XAML.
            InitializeComponent();
            if (isZawGyi == "unicode")
            {
                cont = TextResources.Continue;
                BtnContinue.Text = TextResources.Continue;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                Enter_New_PhoneNo = TextResources.Enter_New_PhoneNo;
                RegisteredNo_CanLogin = TextResources.RegisteredNo_CanLogin_Msg;
                UnregisteredNo_CanRegister = TextResources.UnregisteredNo_CanRegister_Msg;
                txtPhoneNoFormat.Text = TextResources.PhoneNo_Format;
                InvalidPhoneNo = TextResources.Invalid_Phone_Number;
                WrongPhonePassword = TextResources.Wrong_PhoneOrPassword;
                Fail = TextResources.Send_Fail;
                lblLoading.Text = TextResources.Loading;
                // Heading choice: logged in shows the enter-phone text, replaced by the
                // change-phone text when PhoneChange is "Yes"; not logged in shows enter-phone for
                // a forgotten password and the register text otherwise.
                if (Islogin == "Yes")
                {
                    lbl1.Text = TextResources.Enter_Your_PhoneNo;
                    if (PhoneChange == "Yes")
                    {
                        lbl1.Text = TextResources.Change_PhoneNo;
                    }
                }
                else
                {
                    if(ForgetPassword == "Yes")
                    {
                        lbl1.Text = TextResources.Enter_Your_PhoneNo;
                    }
                    else
                    {
                        lbl1.Text = TextResources.Register_PhoneNo;
                    }
                }
            }
            else
            {
                // Same texts and heading rules as the unicode branch, each converted with Uni2ZG.
                BtnContinue.Text = Converters.Converter.Uni2ZG(TextResources.Continue);
                cont = Converters.Converter.Uni2ZG(TextResources.Continue);
                InvalidPhoneNo = Converters.Converter.Uni2ZG(TextResources.Invalid_Phone_Number);
                WrongPhonePassword = Converters.Converter.Uni2ZG(TextResources.Wrong_PhoneOrPassword);
                Waloan = Converters.Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converters.Converter.Uni2ZG(TextResources.OK);
                Enter_New_PhoneNo = Converters.Converter.Uni2ZG(TextResources.Enter_New_PhoneNo);
                RegisteredNo_CanLogin = Converters.Converter.Uni2ZG(TextResources.RegisteredNo_CanLogin_Msg);
                UnregisteredNo_CanRegister = Converters.Converter.Uni2ZG(TextResources.UnregisteredNo_CanRegister_Msg);
                txtPhoneNoFormat.Text= Converters.Converter.Uni2ZG(TextResources.PhoneNo_Format);
                Fail = Converters.Converter.Uni2ZG(TextResources.Send_Fail);
                lblLoading.Text = Converters.Converter.Uni2ZG(TextResources.Loading);
                if (Islogin == "Yes")
                {
                    lbl1.Text = Converters.Converter.Uni2ZG(TextResources.Enter_Your_PhoneNo);
                    if (PhoneChange == "Yes")
                    {
                        lbl1.Text = Converters.Converter.Uni2ZG(TextResources.Change_PhoneNo);
                    }
                }
                else
                {
                    if (ForgetPassword == "Yes")
                    {
                        lbl1.Text = Converters.Converter.Uni2ZG(TextResources.Enter_Your_PhoneNo);
                    }
                    else
                    {
                        lbl1.Text = Converters.Converter.Uni2ZG(TextResources.Register_PhoneNo);
                    }
                }
            }
        }
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            Count = 0;
        }
        /// <summary>
        /// The whole body runs inside App.ExecuteIfConnected; as an async void event handler, its
        /// exceptions are caught only by the try block below.
        /// </summary>
        public async void Button_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
              {
                  try
                  {
                      // Disabling the entry and button keeps a second tap from starting another
                      // submission while the awaits below are pending.
                      Loading.IsVisible = true;
                      // The stored number is read on every click and sent as oldphone; the
                      // logged-in, no-change path also compares against it.
                      OldPhone = SellaLor.Util.GlobalFunction.ReadAppSetting("MyPhone");
                      App._DEVICE_ID = DependencyService.Get<IDeviceInfo>().GetIdentifier();
                      PhoneNo2.IsEnabled = false;
                      BtnContinue.IsEnabled = false;
                      PhoneNo = PhoneNo2.Text;
                      // This local copy shadows the field, so alerts here follow the font setting
                      // at click time rather than at page creation.
                      string isZawGyi = Util.GlobalFunction.isZawGyi;
                      // Null, blank, non-digit and shorter-than-six inputs all get the same
                      // invalid-number alert. For example "0912" fails on length and "09 1234567"
                      // fails the digits-only pattern because of the space.
                      if (PhoneNo == null)
                      {
                          await DisplayAlert(Waloan, InvalidPhoneNo, OK);
                      }
                      else if (PhoneNo.Trim() == "")
                      {
                          await DisplayAlert(Waloan, InvalidPhoneNo, OK);
                      }
                      else if (!Regex.IsMatch(PhoneNo, @"^\d+$"))
                      {
                          await DisplayAlert(Waloan, InvalidPhoneNo, OK);
                      }
                      else if (PhoneNo.Length < 6)
                      {
                          await DisplayAlert(Waloan, InvalidPhoneNo, OK);
                      }
                      else
                      {
                          // For an entry of "912345678" the stored and sent number is
                          // "959912345678".
                          GlobalFunction.WriteAppSetting("phone1", "959"+PhoneNo);
                          _ = CrossDevice.Network.IpAddress;
                          MFIotp otp = new MFIotp();
                          otp.phone = "959" + PhoneNo;
                          otp.oldphone = OldPhone;
                          otp.IMEI = App._DEVICE_ID;
                          // The identifier is written as IMEI and SavePropertiesAsync persists the
                          // settings before any request is made.
                          GlobalFunction.WriteAppSetting("IMEI", App._DEVICE_ID);
                          await App.Current.SavePropertiesAsync();
                          if (Islogin == "Yes")
                          {
                              if(PhoneChange == "Yes")
                              {
                                  await App.Current.SavePropertiesAsync();
                                  // The phone-change request carries "1"; the forgotten-password
                                  // and registration requests below carry "0".
                                  otp.ischange = "1";
                                  // The view model is built from the request and also becomes the
                                  // binding context; its LoadItemsCommand is then used as the
                                  // message text.
                                  this.BindingContext = Phonechange = new ZALMENIXPhoneChangeViewModel(otp);
                                  if(isZawGyi == "unicode")
                                  {
                                      await DisplayAlert(Waloan, Phonechange.LoadItemsCommand, cont);
                                  }
                                  else
                                  {
                                      await DisplayAlert(Waloan, Converters.Converter.Uni2ZG(Phonechange.LoadItemsCommand), cont);
                                  }
                                  // The raw, unconverted message is compared with the resource
                                  // strings, so the OTP page opens only for the
                                  // unregistered-number or SMS-sent replies; any other reply
                                  // clears the entry.
                                  if (Phonechange.LoadItemsCommand == TextResources.UnRegistered_Number ||Phonechange.LoadItemsCommand == TextResources.SMS_Message_Has_Been_Send)
                                  {
                                      await Navigation.PushAsync(new ZALMENIXOneTimePage(UserInfo,Transfer, otp,null));
                                      await App.Current.SavePropertiesAsync();
                                      lbl1.IsVisible = false;
                                  }
                                  else
                                  {
                                      PhoneNo2.Text = "";
                                  }
                              }
                              else
                              {
                                  // Without a phone change, the entered number with 959 in front
                                  // must equal the stored MyPhone; on a match the user menu is
                                  // rebuilt and the eligibility form opened, otherwise the wrong
                                  // phone or password alert is shown.
                                  if (OldPhone == "959" + PhoneNo2.Text)
                                  {
                                      MenuPage MenuPage = new MenuPage(new RootPage());
                                      AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                                      MenuPage.CreateUserLevelMenu1(AppMenu);
                                      // Set before the form is pushed so the new EligibilityForm
                                      // sees it.
                                      EligibilityForm._reLoadEligibleRuleList = true;
                                      await Navigation.PushAsync(new EligibilityForm(Transfer,null));
                                      lbl1.IsVisible = false;
                                  }
                                  else
                                  {
                                      await DisplayAlert(Waloan, WrongPhonePassword, OK);
                                  }
                              }
                          }
                          else //when not login
                          {
                              // Records the forgotten-password state in settings, then asks the
                              // SMS view model to send the code; its status is shown and compared
                              // as in the phone-change path.
                              if(ForgetPassword == "Yes")
                              {
                                  GlobalFunction.WriteAppSetting("forgetpass", "Yes");
                                  await App.Current.SavePropertiesAsync();
                                  otp.ischange = "0";
                                  SMSview = new MFISMSViewModel();
                                  await SMSview.ExecuteForgetPasswordItemsCommand(otp);
                                  if (isZawGyi == "unicode")
                                  {
                                      await DisplayAlert(Waloan, SMSview.ForgetPasswordStatus, cont);
                                  }
                                  else
                                  {
                                      await DisplayAlert(Waloan, Converters.Converter.Uni2ZG(SMSview.ForgetPasswordStatus), cont);
                                  }

                                  // Only the exact SMS-sent text moves on to the OTP page; any
                                  // other status clears the entry.
                                  if (SMSview.ForgetPasswordStatus == TextResources.SMS_Message_Has_Been_Send)
                                  {
                                      await App.Current.SavePropertiesAsync();
                                      await Navigation.PushAsync(new ZALMENIXOneTimePage(UserInfo, Transfer, otp, null));
                                      lbl1.IsVisible = false;
                                  }
                                  else
                                  {
                                      PhoneNo2.Text = "";
                                  }
                              }
                              else if (UserInfo["Name"] == null) {

                                  // With no Name in the user data, the password service returns a
                                  // status string. "Unregistered" offers registration,
                                  // "NoPassword" and "NotRegisteredInThisApp" do nothing, empty or
                                  // "Fail" shows the send-failure alert, and a six-character value
                                  // is taken as the password.
                                  PasswordService = new ZALMENIXOne_Time_PasswordService();
                                  string CheckPhoneLogin = PasswordService.GetPassword(otp);
                                  if (CheckPhoneLogin.Equals("Unregistered"))
                                  {
                                      bool result = await DisplayAlert(Waloan, UnregisteredNo_CanRegister, "Yes", "No");
                                      if (result == true)
                                      {
                                          // Only a Yes answer opens the Password page; No leaves
                                          // the user here.
                                          await Navigation.PushAsync(new Password(Transfer));
                                      }
                                  }
                                  else if (CheckPhoneLogin.Equals("NoPassword") || CheckPhoneLogin.Equals("NotRegisteredInThisApp"))
                                  {
                                  }
                                  else if (CheckPhoneLogin == "" || CheckPhoneLogin == "Fail")
                                  {
                                    await DisplayAlert(Waloan,Fail , OK);
                                  }
                                  else if (CheckPhoneLogin.Length == 6)
                                  {
                                      // The six-character result travels to PasswordRequest inside
                                      // the request object.
                                      otp.password = CheckPhoneLogin;
                                      await App.Current.SavePropertiesAsync();
                                      await Navigation.PushAsync(new PasswordRequest(Transfer,otp));
                                      lbl1.IsVisible = false;
                                  }
                              }
                              else
                              {
                                  // With a Name present, the NRC is added to the request, and an
                                  // unregistered number leads straight to a registration SMS
                                  // rather than to the Password page.
                                  otp.NRC = UserInfo["NRC"].ToString();
                                  PasswordService = new ZALMENIXOne_Time_PasswordService();
                                  string CheckPhoneLogin = PasswordService.GetPassword(otp);
                                  if (CheckPhoneLogin.Equals("Unregistered"))
                                  {
                                      await App.Current.SavePropertiesAsync();
                                      otp.ischange = "0";

                                      SMSview = new MFISMSViewModel();
                                      await SMSview.ExecuteRegisterItemsCommand(otp);
                                      if (isZawGyi == "unicode")
                                      {
                                          await DisplayAlert(Waloan, SMSview.RegisterStatus, cont);
                                      }
                                      else
                                      {
                                          await DisplayAlert(Waloan, Converters.Converter.Uni2ZG(SMSview.RegisterStatus), cont);
                                      }

                                      // As in the other SMS paths, only the SMS-sent status opens
                                      // the OTP page; otherwise the entry is cleared.
                                      if (SMSview.RegisterStatus == TextResources.SMS_Message_Has_Been_Send)
                                      {
                                          await App.Current.SavePropertiesAsync();
                                          await Navigation.PushAsync(new ZALMENIXOneTimePage(UserInfo, Transfer, otp,null));
                                          lbl1.IsVisible = false;
                                      }
                                      else
                                      {
                                          PhoneNo2.Text = "";
                                      }
                                  }
                                  else if (CheckPhoneLogin == "" || CheckPhoneLogin == "Fail")
                                  {
                                      await DisplayAlert(Waloan, Fail, OK);
                                  }
                                  else
                                  {
                                      // Only a six-character result that is neither of the two
                                      // named statuses asks whether to log in; Yes passes it on as
                                      // the password, No shows the enter-new-number alert. Any
                                      // other result shows nothing.
                                      if (!CheckPhoneLogin.Equals("NoPassword") && !CheckPhoneLogin.Equals("NotRegisteredInThisApp") && CheckPhoneLogin.Length == 6)
                                      {
                                          bool result = await DisplayAlert(Waloan, RegisteredNo_CanLogin, "Yes", "No");
                                          if (result == true)
                                          {
                                              otp.password = CheckPhoneLogin;
                                              await App.Current.SavePropertiesAsync();
                                              await Navigation.PushAsync(new PasswordRequest(Transfer, otp));
                                              lbl1.IsVisible = false;
                                          }
                                          else
                                          {
                                              await DisplayAlert(Waloan, Enter_New_PhoneNo, OK);
                                          }

                                      }

                                  }

                              }

                          }
                      }
                  }
                  catch (Exception ex)
                  {
                      // Exceptions are only written to the console, so the reset steps below still
                      // run after a failure.
                      Console.WriteLine(ex.Message);
                  }
                  // Runs after every outcome, including a successful push, so the entry is cleared
                  // and usable when the user comes back to this page.
                  Loading.IsVisible = false;
                  PhoneNo2.IsEnabled = true;
                  BtnContinue.IsEnabled = true;
                  PhoneNo2.Text = "";
              });
           
        }

        /// <summary>
        /// Any change in the first entry moves focus to PhoneNo2, the entry that holds the number
        /// being submitted.
        /// </summary>
        private void PhoneNo1_TextChanged(object sender, TextChangedEventArgs e)
        {
            PhoneNo2.Focus();
        }

        /// <summary>
        /// Rebuilds the user-level menu into a fresh collection, as the logged-in path does; any
        /// exception is swallowed.
        /// </summary>
        private void Button_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                var MenuPage = new MenuPage(new RootPage());
                AppMenu = new ObservableCollection<ApplicationMenuGroup>();
                MenuPage.CreateUserLevelMenu1(AppMenu);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Removes every non-digit from the entry, so "09-12a" becomes "0912". Setting Text raises
        /// this handler again, and the digits-only text then matches and is left alone. Exceptions
        /// are swallowed.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
