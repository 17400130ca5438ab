/*
 * Runs a registration page that collects a profile photo, a name, a four-part NRC entry, a phone
 * number and a password twice, then registers the user or offers to log in with an existing
 * account. The constructor fills every label and message field once, either as the plain resource
 * text or converted through Converter.Uni2ZG, and later handlers build their alerts from those
 * fields. Picking a state loads its townships into the static Nrc list for the township picker,
 * and the camera button records the photo path and an encoded file name for submission.
 * BtnContinue_Clicked checks the inputs in a fixed order, validates the NRC with a service, asks
 * ZALMENIXOne_Time_PasswordService what it knows about the phone, and branches on that answer.
 */
namespace SellaLor.Pages.ZALMENIX {
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Password : global::Xamarin.Forms.ContentPage {
        
        private global::System.Collections.ObjectModel.ObservableCollection<global::SellaLor.Models.Local.ApplicationMenuGroup> AppMenu;
        
        /// <summary>
        /// Read once when the page is built; Convert.ToInt32 turns a null setting into 0 and throws
        /// a FormatException on non-numeric text, which would fail the page's construction.
        /// </summary>
        private int customerId = global::System.Convert.ToInt32(global::SellaLor.Util.GlobalFunction.ReadAppSetting("CustomerID"));
        
        private string imgUserProfilePath;
        
        private string imgUserProfileName;
        
        private string imgUserProfileExtension;
        
        private string Forgetpass = global::SellaLor.Util.GlobalFunction.ReadAppSetting("forgetpass");
        
        private string isZawGyi = global::SellaLor.Util.GlobalFunction.isZawGyi;
        
        private string MyPhone = global::SellaLor.Util.GlobalFunction.ReadAppSetting("MyPhone");
        
        private SellaLor.Services.UserBasicInformation.UserBasicInformationService userBasicInformationService;
        
        private SellaLor.Services.ZALMENIXOne_Time_Password.ZALMENIXOne_Time_PasswordService PasswordService;
        
        private SellaLor.ViewModels.Pages.MFISMSViewModel SMSview;
        
        private Newtonsoft.Json.Linq.JObject UserInfo = new Newtonsoft.Json.Linq.JObject();
        
        private SellaLor.Models.Loan_Rule LoanRuleData;
        
        /// <summary>
        /// Static, so the last loaded township list is shared by every instance of this page and
        /// survives after it closes.
        /// </summary>
        public static System.Collections.Generic.List<SellaLor.Models.NrcModel> Nrc = new System.Collections.Generic.List<SellaLor.Models.NrcModel>();
        
        private SellaLor.ViewModels.Pages.UserBasicInformationViewModel UserBasicInfoViewModel;
        
        private int Count;
        
        private string Waloan;
        
        private string OK;
        
        private string Your;
        
        private string Photo;
        
        private string Code;
        
        private string Please_fill;
        
        private string NRC;
        
        private string NrcState;
        
        private string NrcTownship;
        
        private string NrcStatus;
        
        private string nrcStatus;
        
        private string NrcSerial;
        
        private string PasswordPolicy;
        
        private string RegisteredNo_CanLogin;
        
        private string Enter_New_PhoneNo;
        
        private string PassNoMatch;
        
        private string NRCvalidate;
        
        private string nrcTotalNo;
        
        private string Fill_Phone;
        
        private string Invalid_Phone;
        
        private string PleaseFill;
        
        private string Phone;
        
        private string Fail;
        
        private string Success;
        
        private string DontNeed09;
        
        private string PhotoFail;
        
        public global::System.Collections.ObjectModel.ObservableCollection<string> Items { get; set; }

        /// <summary>
        /// LRule is not used for validation here; it is only handed on to PasswordRequest when an
        /// existing account chooses to log in.
        /// </summary>
        public Password(SellaLor.Models.Loan_Rule LRule) {
            this.LoanRuleData = LRule;
            // InitializeComponent must run before any of the named controls below are touched, or
            // they are still null.
            this.InitializeComponent();
            // The same view model instance backs the NRC pickers through binding and is read
            // directly by the submit checks (SelectedNrcStateIndex, SelectedNrcTownship,
            // SelectedNrcStatusIndex), so it must not be replaced later.
            this.BindingContext = (this.UserBasicInfoViewModel = new SellaLor.ViewModels.Pages.UserBasicInformationViewModel());
            this.imgUserPhoto.Source = "ProfilePicture.png";
            // Only the exact value "unicode" uses resource strings as they are; any other value,
            // including null, takes the branch that passes every string through Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                Title = SellaLor.Localization.TextResources.Register;
                lblName.Text = SellaLor.Localization.TextResources.Name;
                lblNIRC.Text = SellaLor.Localization.TextResources.NIRC;
                txtUserName.Placeholder = SellaLor.Localization.TextResources.Name;
                txtUserPhone.Placeholder = SellaLor.Localization.TextResources.Phone;
                lblPassword.Text = SellaLor.Localization.TextResources.Password;
                NRC = SellaLor.Localization.TextResources.NRC;
                NrcState = SellaLor.Localization.TextResources.Division_State;
                NrcTownship = SellaLor.Localization.TextResources.Township;
                NrcStatus = SellaLor.Localization.TextResources.Status;
                NrcSerial = SellaLor.Localization.TextResources.Serial;
                txtPasscode.Placeholder = SellaLor.Localization.TextResources.Set_Password;
                txtRePasscode.Placeholder = SellaLor.Localization.TextResources.Re_Password;
                BtnContinue.Text = SellaLor.Localization.TextResources.User_Registeration;
                Waloan = SellaLor.Localization.TextResources.WaLoan;
                OK = SellaLor.Localization.TextResources.OK;
                Your = SellaLor.Localization.TextResources.Your;
                Please_fill = SellaLor.Localization.TextResources.Please_Fill;
                Code = SellaLor.Localization.TextResources.Code;
                PasswordPolicy = SellaLor.Localization.TextResources.Password_Policy_Message;
                PassNoMatch = SellaLor.Localization.TextResources.PassNoMatch;
                Photo = SellaLor.Localization.TextResources.Photo;
                NRCvalidate = SellaLor.Localization.TextResources.Check_NRC_Number;
                nrcTotalNo = SellaLor.Localization.TextResources.nrcTotalNo;
                lblPhone.Text = SellaLor.Localization.TextResources.Phone;
                Invalid_Phone = SellaLor.Localization.TextResources.Invalid_PhoneNo;
                Phone = SellaLor.Localization.TextResources.Phone;
                PleaseFill = SellaLor.Localization.TextResources.Please_Fill;
                RegisteredNo_CanLogin = SellaLor.Localization.TextResources.RegisteredNo_CanLogin_Msg;
                Enter_New_PhoneNo = SellaLor.Localization.TextResources.Enter_New_PhoneNo;
                Fail = SellaLor.Localization.TextResources.Send_Fail;
                Success = SellaLor.Localization.TextResources.Save_Successfully;
                PhotoFail = SellaLor.Localization.TextResources.Fail_To_Upload_UserProfilePhoto;
                DontNeed09 = SellaLor.Localization.TextResources.DontNeed09;
                lblAlert.Text = SellaLor.Localization.TextResources.Register_Alert;
                // The order of these six entries fixes the picker indexes 0 to 5 that
                // BtnContinue_Clicked maps back to status strings, so adding or reordering entries
                // must change both places together.
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_Citizen);
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_AssociateCitizen);
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_NaturalizedCitizen);
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_NationalVerification);
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_Monk);
                this.pickerNrcStatus.Items.Add(SellaLor.Localization.TextResources.NRC_Nun);
            }
            else
            {
                Title = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Register);
                lblName.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Name);
                lblNIRC.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NIRC);
                txtUserName.Placeholder = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Name);
                txtUserPhone.Placeholder = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Phone);
                lblPassword.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Password);
                NRC = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC);
                NrcState = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Division_State);
                NrcTownship = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Township);
                NrcStatus = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Status);
                NrcSerial = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Serial);
                txtPasscode.Placeholder = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Set_Password);
                txtRePasscode.Placeholder = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Re_Password);
                BtnContinue.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.User_Registeration);
                Waloan = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.WaLoan);
                OK = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.OK);
                Your = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Your);
                Please_fill = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Please_Fill);
                Code = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Code);
                PasswordPolicy = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Password_Policy_Message);
                PassNoMatch = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.PassNoMatch);
                Photo = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Photo);
                NRCvalidate = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Check_NRC_Number);
                nrcTotalNo = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.nrcTotalNo);
                lblPhone.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Phone);
                Invalid_Phone = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Invalid_PhoneNo);
                PleaseFill = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Please_Fill);
                Phone = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Phone);
                RegisteredNo_CanLogin = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.RegisteredNo_CanLogin_Msg);
                Enter_New_PhoneNo = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Enter_New_PhoneNo);
                Fail = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Send_Fail);
                Success = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Save_Successfully);
                PhotoFail = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Fail_To_Upload_UserProfilePhoto);
                DontNeed09 = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.DontNeed09);
                lblAlert.Text = SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.Register_Alert);
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_Citizen));
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_AssociateCitizen));
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_NaturalizedCitizen));
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_NationalVerification));
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_Monk));
                this.pickerNrcStatus.Items.Add(SellaLor.Converters.Converter.Uni2ZG(SellaLor.Localization.TextResources.NRC_Nun));
            }
            // Built after either branch, so it joins the already converted Phone and PleaseFill
            // texts with no separator between them.
            Fill_Phone = Phone + PleaseFill;
        }

        private void ContentPage_Appearing(object sender, global::System.EventArgs e) {
            base.OnAppearing();
            // Each time the page appears again, for example after returning from PasswordRequest,
            // both password boxes are cleared so the user must type them anew.
            this.Count = 0;
            this.txtPasscode.Text = null;
            this.txtRePasscode.Text = null;
        }

        async void OnPickerNrcStateSelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is picked, giving 0 and skipping the load;
                // index 0 becomes code 1, index 13 becomes code 14.
                var nrc_code = this.pickerNrcState.SelectedIndex + 1;
                if (nrc_code > 0)
                {
                    // The awaited command fills UserBasicInfoViewModel.Nrc with townships for the
                    // chosen state code before the list is copied below.
                    await this.UserBasicInfoViewModel.ExecuteLoadSelectedNrcCommand(nrc_code);
                    // When the load returns no townships, the static Nrc keeps the previous
                    // state's list, and the picker below is filled from that list.
                    if (this.UserBasicInfoViewModel.Nrc.ToList().Count > 0)
                    {
                        Nrc = this.UserBasicInfoViewModel.Nrc.ToList();
                    }
                    // A fresh list copy is assigned so the picker does not hold the static list
                    // object itself.
                    this.pickerNrcTownship.ItemsSource = (global::System.Collections.IList)Nrc.ToList();
                    this.pickerNrcTownship.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any exception thrown while loading a township list is swallowed by the handler above,
        /// leaving the township picker as it was.
        /// </summary>
        private async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            // The whole validation and submission runs inside the delegate handed to
            // App.ExecuteIfConnected.
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // The loading indicator is shown for the whole check and is hidden again at
                    // the end of the outer try once the chain of branches finishes.
                    loading.IsVisible = true;
                    // Bounds for the raw phone text length, inclusive: 6 to 10 characters pass, so
                    // "9123456" (7) passes and "91234567890" (11) fails.
                    int minLength = 6;
                    int maxLength = 10;
                    // The checks form one else-if chain, so only the first failing input produces
                    // an alert and nothing is sent; the photo is checked first.
                    if (imgUserProfilePath == null || imgUserProfilePath == "")
                    {
                        await DisplayAlert(Waloan, Your + Photo + Please_fill, OK);
                    }
                    else if (txtUserName.Text == null || txtUserName.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Your + " " + lblName.Text + Please_fill, OK);
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcStateIndex == -1)
                    {
                        // An index of -1 means no state has been selected in the bound picker.
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcState + Code + " " + Please_fill, OK);
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcTownship == null)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcTownship + Code + " " + Please_fill, OK);
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == -1)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcStatus + " " + Please_fill, OK);
                    }
                    else if (txtNrcNo.Text == null || txtNrcNo.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcSerial + " " + Please_fill, OK);
                    }
                    else if (txtNrcNo.Text.Count() < 6)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + NrcSerial + " " + nrcTotalNo, OK);
                    }
                    else if (txtUserPhone.Text == null || txtUserPhone.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Phone, OK);
                    }
                    else if (txtUserPhone.Text.Length < minLength || txtUserPhone.Text.Length > maxLength)
                    {
                        await DisplayAlert(Waloan, Invalid_Phone, OK);
                    }
                    else if (txtUserPhone.Text.StartsWith("09"))
                    {
                        await DisplayAlert(Waloan, DontNeed09, OK);
                    }
                    else if (txtPasscode.Text == null || txtPasscode.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, txtPasscode.Placeholder, OK);
                    }
                    else if (txtPasscode.Text.Trim().Length < 6)
                    {
                        await DisplayAlert(Waloan, PasswordPolicy, OK);
                    }
                    else if ((txtRePasscode.Text == null || txtRePasscode.Text.Trim() == ""))
                    {
                        await DisplayAlert(Waloan, txtRePasscode.Placeholder, OK);
                    }
                    else if ((txtPasscode.Text != txtRePasscode.Text))
                    {
                        await DisplayAlert(Waloan, PassNoMatch, OK);
                    }
                    else
                    {
                        // Maps the picker index back to the resource string taken directly, not
                        // through Uni2ZG, so the NRC text is built from unconverted status names
                        // whatever the display setting; this overwrites the NrcStatus field set in
                        // the constructor.
                        if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 0)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_Citizen;
                        }
                        else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 1)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_AssociateCitizen;
                        }
                        else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 2)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_NaturalizedCitizen;
                        }
                        else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 3)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_NationalVerification;
                        }
                        else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 4)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_Monk;
                        }
                        else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 5)
                        {
                            NrcStatus = SellaLor.Localization.TextResources.NRC_Nun;
                        }
                        try
                        {
                            // A new local UserInfo is built for each submission; the field of the
                            // same name is not used here.
                            JObject UserInfo = new JObject();
                            // Builds state code, slash, township code, status name and serial:
                            // state index 11 with township code T, status text S and serial 123456
                            // gives "12/TS123456".
                            string NRC = ((UserBasicInfoViewModel.SelectedNrcStateIndex + 1).ToString() + "/" + UserBasicInfoViewModel.SelectedNrcTownship.nrc_township_code.ToString() + NrcStatus + txtNrcNo.Text);
                            userBasicInformationService = new SellaLor.Services.UserBasicInformation.UserBasicInformationService();
                            dynamic NRCResult = await userBasicInformationService.CheckNRCValidate(NRC);
                            // A status code of "2" from the NRC check stops the flow with the
                            // NRCvalidate alert; any other value continues to the phone lookup.
                            if (NRCResult["data"]["statuscode"].ToString() == "2")
                            {
                                await DisplayAlert(Waloan, NRCvalidate, OK);
                            }
                            else
                            {
                                UserInfo.Add("UserProfilePhotoPath", this.imgUserProfilePath);
                                UserInfo.Add("UserProfilePhotoName", this.imgUserProfileName);
                                UserInfo.Add("NRC", NRC);
                                UserInfo.Add("phoneNumber", this.txtUserPhone.Text);
                                UserInfo.Add("Password", this.txtPasscode.Text);
                                if (isZawGyi == "unicode")
                                {
                                    UserInfo.Add("Name", this.txtUserName.Text);
                                }
                                else
                                {
                                    // In the converted display mode the typed name is turned back
                                    // with Converter.ZG2Uni before it is stored, so the name is
                                    // always sent through the same conversion that the other mode
                                    // uses unchanged.
                                    UserInfo.Add("Name", SellaLor.Converters.Converter.ZG2Uni(this.txtUserName.Text));
                                }
                                // The platform device identifier is fetched through
                                // DependencyService, kept in App._DEVICE_ID, sent as IMEI and also
                                // saved as the "IMEI" setting.
                                App._DEVICE_ID = DependencyService.Get<SellaLor.Services.IDeviceInfo>().GetIdentifier();

                                var phoneNo = this.txtUserPhone.Text.Trim();
                                // The fixed prefix is joined to the trimmed number: "9123456" is
                                // stored and sent as "9599123456".
                                SellaLor.Util.GlobalFunction.WriteAppSetting("phone1", "959" + phoneNo);
                                var IPAddress = Plugin.DeviceInfo.CrossDevice.Network.IpAddress;
                                var otp = new SellaLor.Models.MFIotp()
                                {
                                    phone = "959" + phoneNo,
                                    IMEI = App._DEVICE_ID
                                };
                                SellaLor.Util.GlobalFunction.WriteAppSetting("IMEI", App._DEVICE_ID);
                                // SavePropertiesAsync persists Application.Current.Properties to
                                // storage before the network calls.
                                await Application.Current.SavePropertiesAsync();
                                otp.NRC = UserInfo["NRC"].ToString();
                                PasswordService = new SellaLor.Services.ZALMENIXOne_Time_Password.ZALMENIXOne_Time_PasswordService();
                                // The returned text selects the branch: "Unregistered" starts
                                // registration, "" or "Fail" shows Fail, and a six-character value
                                // is treated as the existing account's password.
                                string CheckPhoneLogin = PasswordService.GetPassword(otp);
                                if (CheckPhoneLogin.Equals("Unregistered"))
                                {
                                    await Application.Current.SavePropertiesAsync();
                                    // Marks this OTP request as a new registration rather than a
                                    // change before it is sent.
                                    otp.ischange = "0";
                                    SMSview = new SellaLor.ViewModels.Pages.MFISMSViewModel();
                                    await SMSview.ExecuteRegisterItemsCommand(otp);
                                    // Only a RegisterStatus of "1" continues to the second
                                    // registration step; any other value is itself shown to the
                                    // user as the message.
                                    if (SMSview.RegisterStatus == "1")
                                    {
                                        // Reads the CustomerID setting again instead of using the
                                        // value read at construction, so a value written after the
                                        // page was created is picked up.
                                        this.customerId = System.Convert.ToInt32(SellaLor.Util.GlobalFunction.ReadAppSetting("CustomerID"));
                                        // The JObject indexer returns null for a missing key, and
                                        // UserInfo was created fresh above, so the Add branch is
                                        // the one normally taken.
                                        if (UserInfo["CustomerId"] == null)
                                        {
                                            UserInfo.Add("CustomerId", this.customerId);
                                        }
                                        else {
                                            UserInfo["CustomerId"] = this.customerId; }
                                        await SMSview.ExecuteRegisterCommandWithoutOTP(UserInfo);
                                        // "1" means saved and closes the page; "11" means the
                                        // photo upload failed; any other text longer than one
                                        // character is shown as the server's message; a single
                                        // other character, such as "0", or an empty string shows
                                        // the generic Fail text.
                                        if (SMSview.regresult == "1")
                                        {
                                            await DisplayAlert(Waloan, Success, OK);
                                            // Popping returns to the previous page only after the
                                            // success alert has been dismissed.
                                            await Navigation.PopAsync();
                                        }
                                        else if (SMSview.regresult == "11")
                                        {
                                            await DisplayAlert(Waloan, PhotoFail, OK);
                                        }
                                        else if (SMSview.regresult.Length > 1)
                                        {
                                            await DisplayAlert(Waloan, SMSview.regresult, OK);
                                        }
                                        else
                                        {
                                            await DisplayAlert(Waloan, Fail, OK);
                                        }
                                    }
                                    else
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            await DisplayAlert(Waloan, SMSview.RegisterStatus, OK);
                                        }
                                        else
                                        {
                                            // The server status text is converted with Uni2ZG in
                                            // the same way as the page's own strings.
                                            await DisplayAlert(Waloan, SellaLor.Converters.Converter.Uni2ZG(SMSview.RegisterStatus), OK);
                                        }
                                    }
                                }
                                else if (CheckPhoneLogin == "" || CheckPhoneLogin == "Fail")
                                {
                                    await DisplayAlert(Waloan, Fail, OK);
                                }
                                else if (CheckPhoneLogin.Equals("NoPassword") || CheckPhoneLogin.Equals("NotRegisteredInThisApp"))
                                {

                                }
                                else if (CheckPhoneLogin.Length == 6)
                                {
                                    // DisplayAlert with two buttons returns true only for "Yes";
                                    // choosing it stores the six-character value in otp.password
                                    // and opens PasswordRequest with the loan rule and OTP data.
                                    if (await DisplayAlert(Waloan, RegisteredNo_CanLogin, "Yes", "No"))
                                    {
                                        otp.password = CheckPhoneLogin;
                                        await Application.Current.SavePropertiesAsync();
                                        await Navigation.PushAsync(new PasswordRequest(LoanRuleData, otp));
                                    }
                                    else
                                    {
                                        // Choosing "No" keeps the user on this page with a prompt
                                        // to enter a different phone number.
                                        await DisplayAlert(Waloan, Enter_New_PhoneNo, OK);
                                    }
                                }
                            }
                        }
                        catch (Exception lp)
                        {
                            // Failures from the NRC check, the phone lookup or registration are
                            // written to the console, and the code then goes on to hide the
                            // loading indicator.
                            System.Console.WriteLine(lp.Message);
                        }
                    }
                    loading.IsVisible = false;
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        /// <summary>
        /// ShowPass
        /// </summary>
        public void ShowPass(object sender, EventArgs args)
        {
            // When the box is masked, the click unmasks it and shows the "eye_close" icon; the
            // next click masks it again and restores "eye_open".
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

        /// <summary>
        /// ShowPass2
        /// </summary>
        public void ShowPass2(object sender, EventArgs args)
        {
            // Works the same way as ShowPass, but toggles the confirmation box and its own eye
            // icon.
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

        private void ExtraApplyText_Focused(object sender, FocusEventArgs e)
        {

        }

        /// <summary>
        ///  btnCamera_Clicked
        /// </summary>
        private async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A null result means no photo was taken, and the previously chosen photo and name
                // are kept.
                var image = await TakeAttachFilePhoto();
                if (image == null)
                {
                    return;
                }
                // The path is saved because the submit check requires it and it is sent as
                // UserProfilePhotoPath.
                imgUserPhoto.Source = ImageSource.FromFile(image.Path);
                imgUserProfilePath = image.Path;
                imgUserProfileExtension = System.IO.Path.GetExtension(image.Path);
                // The name is PhotoName.ProfileImage plus the photo's own extension, such as
                // ".jpg".
                imgUserProfileName = SellaLor.Util.PhotoName.ProfileImage + imgUserProfileExtension;
                byte[] oBytes = System.Text.Encoding.UTF8.GetBytes(imgUserProfileName);
                // The name is sent as Base64 of its UTF-8 bytes; for example "p.jpg" would become
                // "cC5qcGc=".
                imgUserProfileName = Convert.ToBase64String(oBytes);
            }
            catch (Exception)
            {
            }
        }

        async Task<Plugin.Media.Abstractions.MediaFile> TakeAttachFilePhoto()
        {
            // Initialize has to complete before TakePhotoAsync can be called on the media plugin.
            await Plugin.Media.CrossMedia.Current.Initialize();
            // Asks for a small, 60-quality compressed image to keep the uploaded profile photo
            // small.
            var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                CompressionQuality = 60
            });
            // The plugin returns null when the camera is cancelled, and that null is passed on to
            // btnCamera_Clicked.
            if (file == null)
                return null;

            return file;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text made only of ASCII digits is left alone; anything else has every non-digit
                // removed, so "12a3" becomes "123".
                bool isEnglish = System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue, "^[0-9]+$", System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                // Assigning the filtered text raises TextChanged again, but the new value then
                // matches the digit pattern, so the filtering does not repeat.
                if (!isEnglish)
                {
                    (sender as Entry).Text = System.Text.RegularExpressions.Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the same digits-only filter as Entry_TextChanged to an Editor; a null
        /// NewTextValue makes Regex.IsMatch throw ArgumentNullException, which the empty catch
        /// absorbs.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                bool isEnglish = System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue, "^[0-9]+$", System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                if (!isEnglish)
                {
                    (sender as Editor).Text = System.Text.RegularExpressions.Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
