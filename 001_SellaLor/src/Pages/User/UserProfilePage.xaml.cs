/*
 * Lets the user edit a display name, a photo and an NRC, then passes those values to a
 * confirm-password page. The NRC is built from state, township and status pickers plus a six-digit
 * serial. On appearing, the page loads the stored profile through UserProfileViewModel. It fills
 * the township list from the local database, or from UserBasicInformationViewModel when the
 * database is empty, and splits the stored NRC back into picker selections. The continue handler
 * validates each field in turn, rebuilds the NRC string and checks it with the service only when
 * it differs from the loaded one. It then navigates to the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.ViewModels.Pages;
using SellaLor.Util;
using Plugin.Media.Abstractions;
using System.IO;
using SellaLor.Services.UserBasicInformation;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using SellaLor.Models;
namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : ContentPage
    {
        UserBasicInformationViewModel UserBasicInfoViewModel;
        UserBasicInformationService userBasicInformationService;
        /// <summary>
        /// Static township rows shared by every instance of the page, replaced on each appearing;
        /// the township picker shows only the rows whose nrc_state equals the chosen state number.
        /// </summary>
        public static List<NrcModel> Nrc = new List<NrcModel>();
        /// <summary>
        /// Stays empty until the camera returns a photo; only a non-empty path is added to the
        /// object sent to the next page.
        /// </summary>
        string imgUserProfilePath = "";
        string Waloan, OK, fullNRC, Base64String;
        /// <summary>
        /// Message fragments set in the constructor; mynrc holds the NRC loaded on appearing so the
        /// continue handler can skip the server check when it is unchanged.
        /// </summary>
        string Your, Please_fill, NRC, nrcTotalNo, Check_NRC_Number, NrcState, Code, NrcTownship, NrcSerial, NrcStatus, mynrc;
        /// <summary>
        /// Counts back-button presses; it is reset on appearing and after each second press.
        /// </summary>
        int Count;
        
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        /// <summary>
        /// "unicode" means resource strings are shown as they are; any other value sends every
        /// shown string through Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        UserProfileViewModel _userProfileViewModel;
        string _encodeImg = "";
        public UserProfilePage()
        {
            InitializeComponent();
            _userProfileViewModel = new UserProfileViewModel(this);
            // The continue handler reads the selections from this view model's Selected*
            // properties rather than from the pickers themselves.
            BindingContext = UserBasicInfoViewModel = new UserBasicInformationViewModel();

            // The six status items must stay in this order, because appearing and continue both
            // map status text to picker indexes 0 to 5 by this same order.
            if (isZawGyi == "unicode")
            {
                lblName.Text = Localization.TextResources.Name;
                txtUserName.Placeholder = Localization.TextResources.Name;
                BtnContinue.Text = Localization.TextResources.Continue;
                lblNIRC.Text = Localization.TextResources.NIRC;
                Your = Localization.TextResources.Your;
                Please_fill = Localization.TextResources.Please_Fill;
                NRC = Localization.TextResources.NRC;
                NrcState = Localization.TextResources.Division_State;
                Code = Localization.TextResources.Code;
                NrcTownship = Localization.TextResources.Township;
                NrcSerial = Localization.TextResources.Serial;
                NrcStatus = Localization.TextResources.Status;
                Waloan = Localization.TextResources.WaLoan;
                OK = Localization.TextResources.OK;
                nrcTotalNo = Localization.TextResources.nrcTotalNo;
                Check_NRC_Number = Localization.TextResources.Check_NRC_Number;
                Title = Localization.TextResources.User_Profile;
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_Citizen);
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_AssociateCitizen);
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_NaturalizedCitizen);
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_NationalVerification);
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_Monk);
                pickerNrcStatus.Items.Add(Localization.TextResources.NRC_Nun);
            }
            else
            {
                // Same labels and picker items as the Unicode branch, each converted with Uni2ZG.
                lblName.Text = Converters.Converter.Uni2ZG(Localization.TextResources.Name);
                txtUserName.Placeholder = Converters.Converter.Uni2ZG(Localization.TextResources.Name);
                BtnContinue.Text = Converters.Converter.Uni2ZG(Localization.TextResources.Continue);
                lblNIRC.Text = Converters.Converter.Uni2ZG(Localization.TextResources.NIRC);
                Your = Converters.Converter.Uni2ZG(Localization.TextResources.Your);
                Please_fill = Converters.Converter.Uni2ZG(Localization.TextResources.Please_Fill);
                NRC = Converters.Converter.Uni2ZG(Localization.TextResources.NRC);
                NrcState = Converters.Converter.Uni2ZG(Localization.TextResources.Division_State);
                Code = Converters.Converter.Uni2ZG(Localization.TextResources.Code);
                NrcTownship = Converters.Converter.Uni2ZG(Localization.TextResources.Township);
                NrcSerial = Converters.Converter.Uni2ZG(Localization.TextResources.Serial);
                NrcStatus = Converters.Converter.Uni2ZG(Localization.TextResources.Status);
                Waloan = Converters.Converter.Uni2ZG(Localization.TextResources.WaLoan);
                OK = Converters.Converter.Uni2ZG(Localization.TextResources.OK);
                nrcTotalNo = Converters.Converter.Uni2ZG(Localization.TextResources.nrcTotalNo);
                Check_NRC_Number = Converters.Converter.Uni2ZG(Localization.TextResources.Check_NRC_Number);
                Title = Converters.Converter.Uni2ZG(Localization.TextResources.User_Profile);
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Citizen));
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_AssociateCitizen));
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_NaturalizedCitizen));
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_NationalVerification));
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Monk));
                pickerNrcStatus.Items.Add(Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Nun));
            }

        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            try
            {
                Count = 0;
                // Values are cleared before the command runs so nothing from an earlier visit
                // remains; the lines after it read Name, NRC and Sourceimg as soon as Execute
                // returns.
                _userProfileViewModel.Name = "";
                _userProfileViewModel.NRC = "";
                _userProfileViewModel.Sourceimg = null;
                _userProfileViewModel.GetUserProfileList.Execute(null);
                imgUserPhoto.Source = _userProfileViewModel.Sourceimg;
                if (isZawGyi == "unicode")
                {
                    txtUserName.Text = _userProfileViewModel.Name;
                }
                else
                {
                    txtUserName.Text = Converters.Converter.Uni2ZG(_userProfileViewModel.Name);
                }

                // The local cache is tried first; only an empty result triggers the load through
                // the view model, whose list then replaces Nrc and is saved to the cache.
                Nrc = await App.DB.GetNrcTownshipListAsync();
                if (Nrc.ToList().Count <= 0)
                {
                    await UserBasicInfoViewModel.ExecuteLoadNrcTownshipAllCommand();
                    if (UserBasicInfoViewModel.Nrc.ToList().Count > 0)
                    {
                        Nrc = UserBasicInfoViewModel.Nrc.ToList();
                        App.DB.SaveNrcTownshipListAsync(UserBasicInfoViewModel.Nrc);
                    }
                }
                // Parsing runs only when a stored NRC exists; a new user sees empty pickers.
                if (_userProfileViewModel.NRC != null && _userProfileViewModel.NRC != "")
                {
                    string NRC = _userProfileViewModel.NRC;
                    mynrc = _userProfileViewModel.NRC;
                    // In the non-Unicode case the string is converted before splitting, so the
                    // status part is later compared against converted resource text.
                    if (isZawGyi != "unicode")
                    {
                        NRC = Converters.Converter.Uni2ZG(NRC);
                    }

                    // Worked example with "12/XYZSSS123456": the state is 12; the township is the
                    // first three characters after the slash, "XYZ"; the remainder is "SSS123456";
                    // the status is the remainder minus its last six characters, "SSS"; the serial
                    // is the last six characters of the whole string, "123456". A short or
                    // non-numeric part throws, and the catch below leaves the remaining pickers
                    // unset.
                    string[] txtNRC = NRC.Split('/');
                    long nrcstate = Convert.ToInt64(txtNRC[0]);
                    string nrctownship = txtNRC[1].Substring(0, 3);
                    string nrccitizen = txtNRC[1].Substring(3);
                    string nrcstatus = nrccitizen.Substring(0, nrccitizen.Length - 6);
                    string nrcserial = NRC.Substring(NRC.Length - 6);


                    // The same state text is parsed twice, as a long to filter townships and as an
                    // int to derive the picker index.
                    Int64 ChosenNrcState = Convert.ToInt64(txtNRC[0]);
                    int myindex = Convert.ToInt32(txtNRC[0]);
                    UserBasicInfoViewModel.nrcstid = myindex;
                    var qqq = new List<NrcModel>();
                    qqq = Nrc.Where(x => x.nrc_state == ChosenNrcState).ToList();
                    pickerNrcTownship.ItemsSource = qqq;
                    // The index is searched within the state's filtered list, because that list is
                    // the picker's ItemsSource.
                    var selectedtownship = qqq.Where(x => x.nrc_township_code.Equals(nrctownship)).FirstOrDefault();
                    int index = qqq.IndexOf((NrcModel)selectedtownship);
                    // State n sits at picker index n - 1. The township index is set after this
                    // line because a changed state selection fires
                    // OnPickerNrcStateSelectedIndexChanged, and that handler replaces the township
                    // ItemsSource.
                    pickerNrcState.SelectedIndex = myindex - 1;
                    // The result is -1 when the stored township code is not in the cached rows;
                    // the township picker is then left unselected.
                    if (index != -1)
                    {
                        pickerNrcTownship.SelectedIndex = index;
                    }

                    if (isZawGyi == "unicode")
                    {
                        // The status text picks index 0 to 5 in constructor order; text that
                        // matches no resource leaves the status picker as it was.
                        if (nrcstatus == Localization.TextResources.NRC_Citizen)
                        {
                            pickerNrcStatus.SelectedIndex = 0;
                        }
                        else if (nrcstatus == Localization.TextResources.NRC_AssociateCitizen)
                        {
                            pickerNrcStatus.SelectedIndex = 1;
                        }
                        else if (nrcstatus == Localization.TextResources.NRC_NaturalizedCitizen)
                        {
                            pickerNrcStatus.SelectedIndex = 2;
                        }
                        else if (nrcstatus == Localization.TextResources.NRC_NationalVerification)
                        {
                            pickerNrcStatus.SelectedIndex = 3;
                        }
                        else if (nrcstatus == Localization.TextResources.NRC_Monk)
                        {
                            pickerNrcStatus.SelectedIndex = 4;
                        }
                        else if (nrcstatus == Localization.TextResources.NRC_Nun)
                        {
                            pickerNrcStatus.SelectedIndex = 5;
                        }
                    }
                    else
                    {
                        if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Citizen))
                        {
                            pickerNrcStatus.SelectedIndex = 0;
                        }
                        else if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_AssociateCitizen))
                        {
                            pickerNrcStatus.SelectedIndex = 1;
                        }
                        else if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_NaturalizedCitizen))
                        {
                            pickerNrcStatus.SelectedIndex = 2;
                        }
                        else if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_NationalVerification))
                        {
                            pickerNrcStatus.SelectedIndex = 3;
                        }
                        else if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Monk))
                        {
                            pickerNrcStatus.SelectedIndex = 4;
                        }
                        else if (nrcstatus == Converters.Converter.Uni2ZG(Localization.TextResources.NRC_Nun))
                        {
                            pickerNrcStatus.SelectedIndex = 5;
                        }
                    }

                    txtNrcNo.Text = nrcserial;
                }
            }

            catch (Exception ex)
            {
                // Errors are only logged, so a failed load leaves the page partly filled.
                System.Console.WriteLine(ex.Message);                
            }
        }

        private async void btnCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A null result leaves the current photo and path unchanged.
                MediaFile file = await TakeAttachFilePhoto();
                if (file == null)
                    return;

                imgUserPhoto.Source = ImageSource.FromFile(file.Path);
                imgUserProfilePath = file.Path;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private async Task<MediaFile> TakeAttachFilePhoto()
        {
            // The plugin is initialized before each capture; the photo is taken at small size with
            // compression quality 60.
            await Plugin.Media.CrossMedia.Current.Initialize();

            MediaFile file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    CompressionQuality = 60
                });

            if (file != null)
                return file;
            return null;
        }

        /// <summary>
        /// Rebuilds the township list for the chosen state; with no selection, SelectedIndex is -1
        /// and ChosenNrcState is 0, so the list is left alone.
        /// </summary>
        private void OnPickerNrcStateSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Int64 ChosenNrcState = pickerNrcState.SelectedIndex + 1;
                if (ChosenNrcState > 0)
                {
                    pickerNrcTownship.ItemsSource = Nrc.Where(x => x.nrc_state == ChosenNrcState).ToList();
                    pickerNrcTownship.IsEnabled = true;
                }
            }
            catch (Exception)
            {
                
            }
        }

        private async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checks run in field order, and the first missing or invalid field shows its
                // alert and stops the handler.
                await App.ExecuteIfConnected(async () =>
                {
                    if (txtUserName.Text == null || txtUserName.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Your + " " + lblName.Text + Please_fill, OK);
                        return;
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcStateIndex == -1)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcState + Code + " "+ Please_fill, OK);
                        return;
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcTownship == null)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcTownship + Code + " " + Please_fill, OK);
                        return;
                    }
                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == -1)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcStatus + " " + Please_fill, OK);
                        return;
                    }
                    else if (txtNrcNo.Text == null || txtNrcNo.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + " " + NrcSerial + " " + Please_fill, OK);
                        return;
                    }
                    else if (txtNrcNo.Text.Count() < 6)
                    {
                        await DisplayAlert(Waloan, Your + " " + NRC + NrcSerial + " " + nrcTotalNo, OK);
                        return;
                    }
                                        
                    // The status text always comes from the Unicode resources, whatever isZawGyi
                    // says, so the rebuilt NRC is in Unicode, as the stored one is before
                    // conversion.
                    if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 0)
                    {
                        NrcStatus = Localization.TextResources.NRC_Citizen;
                    }

                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 1)
                    {
                        NrcStatus = Localization.TextResources.NRC_AssociateCitizen;
                    }

                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 2)
                    {
                        NrcStatus = Localization.TextResources.NRC_NaturalizedCitizen;
                    }

                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 3)
                    {
                        NrcStatus = Localization.TextResources.NRC_NationalVerification;
                    }

                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 4)
                    {
                        NrcStatus = Localization.TextResources.NRC_Monk;
                    }

                    else if (UserBasicInfoViewModel.SelectedNrcStatusIndex == 5)
                    {
                        NrcStatus = Localization.TextResources.NRC_Nun;
                    }
                    // The inverse of the parsing on appearing: state index 11, township "XYZ", a
                    // status text S and serial "123456" give "12/XYZ" + S + "123456".
                    fullNRC = (UserBasicInfoViewModel.SelectedNrcStateIndex + 1)
                                                        + "/"
                                                        + UserBasicInfoViewModel.SelectedNrcTownship.nrc_township_code.ToString()
                                                        + NrcStatus
                                                        + txtNrcNo.Text
                                                        ;
                        _userProfileViewModel.TxtUserName = txtUserName.Text;
                        _userProfileViewModel.TxtNRC = fullNRC;
                    // Keys imgUserProfilePath (only when a photo was taken), name and fullNRC form
                    // the object handed to the confirm page.
                    JObject _obj = new JObject();
                    if (imgUserProfilePath != "")
                    {
                        _userProfileViewModel.UserProfilePhotoPath = imgUserProfilePath;
                        _obj.Add("imgUserProfilePath", imgUserProfilePath);
                    }
                    
                    // The checks above already ensure a non-blank name, and fullNRC always
                    // contains "/", so both keys are always added here.
                    if (txtUserName.Text != "")
                    {                     
                        _obj.Add("name", txtUserName.Text);
                    }
                    if (fullNRC != "")
                    {
                        _obj.Add("fullNRC", fullNRC);

                    }
                    
                    userBasicInformationService = new UserBasicInformationService();
                    // An NRC equal to the loaded one skips the server check. Otherwise a
                    // statuscode of "2" in result["data"] shows the Check_NRC_Number alert and
                    // stays on the page, and any other code continues.
                    if (fullNRC != mynrc)
                    {
                        dynamic result = await userBasicInformationService.CheckNRCValidate(fullNRC);
                        if (result["data"]["statuscode"].ToString() == "2")
                        {
                            await DisplayAlert(Waloan, Check_NRC_Number, OK);
                        }
                        else
                        {
                            await Navigation.PushAsync(new UserProfileConfirmPasswordPage(_obj));
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new UserProfileConfirmPasswordPage(_obj));
                    }
                });
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Keeps only digits: "12a3" becomes "123". Setting Text raises TextChanged again with the
        /// cleaned value, which then matches and returns. An empty new value fails the match and is
        /// replaced with empty text, and a null one throws inside Regex and is swallowed.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    return;
                }
                else
                {
                   (sender as Entry).Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// The first press shows a toast and returns true to consume the event, and the second
        /// returns false so the default back action runs. No time window applies, so two presses
        /// any time apart count.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Count = Count + 1;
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
    }
}
