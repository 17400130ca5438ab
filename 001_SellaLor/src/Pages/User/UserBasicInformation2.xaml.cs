/*
 * Drives the applicant details step of a loan form. The constructor takes the shared form data,
 * copies its UserInfo section, sets the binding context, and fills every label and both picker
 * lists in either Unicode or converted text. Tapping a photo tile opens the camera and records the
 * file path and an encoded name, and the counter handlers step the numbers shown in their labels.
 * Continue checks that all three photos and both house choices are present, writes every value
 * into UserInfo, stores it back into the form data and moves on to the next page in the list. The
 * loan type read from EligibilityForm decides which sections are hidden and how one counter is
 * titled.
 */
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using System;


using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Media.Abstractions;
using SellaLor.Pages.LoanForm;
using SellaLor.Localization;
using Xamarin.Essentials;
using Plugin.Media;
using SellaLor.Models;
using System.Collections.ObjectModel;
using SellaLor.Converters;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBasicInformation2 : ContentPage
    {
        /// <summary>
        /// Binding context of the page; its IsBusy drives the overlay, and its selected indices are
        /// what the Continue check tests.
        /// </summary>
        UserBasicInformationViewModel UserBasicInfoViewModel;
        /// <summary>
        /// Static, so every instance sees the customer of the most recently constructed page.
        /// </summary>
        public static CustomerModel CustomerModel;
        /// <summary>
        /// The whole form data passed from page to page; kept by reference and handed on to the
        /// next page.
        /// </summary>
        JObject objAllInfo;
        /// <summary>
        /// This page's section of the form data; stays an empty object when the form has none yet.
        /// </summary>
        JObject UserInfo = new JObject();
        /// <summary>
        /// Pieces of the missing-input alert, set once by the constructor in the chosen encoding.
        /// </summary>
        string Waloan, OK, Your, Please_fill, Photo;
        int PageNo;
        /// <summary>
        /// Read once when the page is built; "unicode" keeps resource texts as they are, and any
        /// other value runs them through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        Loan_Rule LoanRuleData;

        /// <summary>
        /// Ordered pages of the form; passed on unchanged together with PageNo + 1.
        /// </summary>
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        public UserBasicInformation2(JObject Data,ObservableCollection<LoanPlanPage> PgList,int PgNo)
        {
            // Must run first, because every control field used below is created by it.
            InitializeComponent();

            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;
            CustomerModel = EligibilityForm.Customer;
            LoanRuleData = EligibilityForm.loanRuleData;

            if (objAllInfo["UserInfo"] != null)
            {
                // Parsing the string form makes a separate copy, so edits to UserInfo reach
                // objAllInfo only when the Continue handler writes it back.
                UserInfo = JObject.Parse(objAllInfo["UserInfo"].ToString());
            }
            //Binding
            UserBasicInfoViewModel = new UserBasicInformationViewModel();
            // Set before the texts are filled, so the IsBusy and SelectedHouseIndex bindings
            // resolve against this view model.
            BindingContext = UserBasicInfoViewModel;

            //Hide and Visible user info area
            if (LoanRuleData.loan_type == 7)
            {
                // Loan type 7 hides both house rows and all five counters; the counters still hold
                // "0" and are saved that way.
                stkHouseOwned.IsVisible = false;
                stkHouseType.IsVisible = false;
                stkNoOffFamily.IsVisible = false;
                stkNoOfCar.IsVisible = false;
                stkNoOfBike.IsVisible = false;
                stkNoOfFurniture.IsVisible = false;
                stkNoOfTvAndOther.IsVisible = false;
                // With the house rows hidden the user can't choose, so both indices are set to 0,
                // which lets the Continue check (it rejects -1) pass.
                UserBasicInfoViewModel.SelectedHouseOwnedIndex = 0;
                UserBasicInfoViewModel.SelectedHouseTypeIndex = 0;
            }

            // Both branches set the same texts and picker items in the same order; only the
            // conversion of each text differs.
            if (isZawGyi== "unicode")
            {

                txtNIRC.Text = EligibilityForm.Customer.NRC;


                Title = TextResources.Applicant_Personal_Details;

                lblLoading.Text = TextResources.Loading;

                lblNIRC.Text = TextResources.NIRC;
                lblNrcFront.Text = TextResources.NRCFront;
                lblNrcBack.Text = TextResources.NRCBack;
                lblNrcSelca.Text = TextResources.SelcaWithNRC;

                lblNoOfFamily.Text = TextResources.NoOfFamily;
                lblNoOfCar.Text = TextResources.NoOfCar;
                lblNoOfBike.Text = TextResources.NoOfBike;

                lblNoOfTvAndOther.Text = TextResources.NoOfTvAndOthers;

                // For loan type 4 the furniture counter is titled as children, but its value is
                // still saved under the Funiture key.
                if (LoanRuleData.loan_type == 4)
                {
                    lblNoOfFurniture.Text = TextResources.NoOfChild;
                }
                else
                {
                    lblNoOfFurniture.Text = TextResources.NoOfFurniture;
                }

                btnPreview.Text = TextResources.Continue;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                Your = TextResources.Your;
                Please_fill = TextResources.Please_Fill;
                Photo = TextResources.Photo;

                lblHouseType.Text = TextResources.House_Type;
                pickerHouseType.Title = TextResources.House_Type;
                // Item order fixes the index saved as HouseType: Timber_House is 0 and Apartment
                // is 4, so choosing the third item stores 2.
                pickerHouseType.Items.Add(TextResources.Timber_House);
                pickerHouseType.Items.Add(TextResources.Wallpaper_House);
                pickerHouseType.Items.Add(TextResources.Wall_House);
                pickerHouseType.Items.Add(TextResources.Landed_House);
                pickerHouseType.Items.Add(TextResources.Apartment);

                lblHouseOwned.Text = TextResources.Home_Ownership;
                pickerHouseOwned.Title = TextResources.Home_Ownership;
                // OwnHouse is saved the same way: Private is 0, Hired_House is 2 and Other is 4.
                pickerHouseOwned.Items.Add(TextResources.Private);
                pickerHouseOwned.Items.Add(TextResources.Owned_Parent);
                pickerHouseOwned.Items.Add(TextResources.Hired_House);
                pickerHouseOwned.Items.Add(TextResources.Bank_loan);
                pickerHouseOwned.Items.Add(TextResources.Other);
            }
            else
            {

                // Same steps as the Unicode branch, with each text passed through Converter.Uni2ZG
                // first.
                txtNIRC.Text = Converter.Uni2ZG(EligibilityForm.Customer.NRC);


                Title = Converter.Uni2ZG(TextResources.Applicant_Personal_Details);

                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);

                lblNIRC.Text = Converter.Uni2ZG(TextResources.NIRC);
                lblNrcFront.Text = Converter.Uni2ZG(TextResources.NRCFront);
                lblNrcBack.Text = Converter.Uni2ZG(TextResources.NRCBack);
                lblNrcSelca.Text = Converter.Uni2ZG(TextResources.SelcaWithNRC);

                lblNoOfFamily.Text = Converter.Uni2ZG(TextResources.NoOfFamily);
                lblNoOfCar.Text = Converter.Uni2ZG(TextResources.NoOfCar);
                lblNoOfBike.Text = Converter.Uni2ZG(TextResources.NoOfBike);

                lblNoOfTvAndOther.Text = Converter.Uni2ZG(TextResources.NoOfTvAndOthers);

                if (LoanRuleData.loan_type == 4)
                {
                    lblNoOfFurniture.Text = Converter.Uni2ZG(TextResources.NoOfChild);
                }
                else
                {
                    lblNoOfFurniture.Text = Converter.Uni2ZG(TextResources.NoOfFurniture);
                }

                btnPreview.Text = Converter.Uni2ZG(TextResources.Continue);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                Your = Converter.Uni2ZG(TextResources.Your);
                Please_fill = Converter.Uni2ZG(TextResources.Please_Fill);
                Photo = Converter.Uni2ZG(TextResources.Photo);
                lblHouseType.Text = Converter.Uni2ZG(TextResources.House_Type);
                pickerHouseType.Title = Converter.Uni2ZG(TextResources.House_Type);
                // Same item order as the Unicode branch, so a saved index means the same choice in
                // either encoding.
                pickerHouseType.Items.Add(Converter.Uni2ZG(TextResources.Timber_House));
                pickerHouseType.Items.Add(Converter.Uni2ZG(TextResources.Wallpaper_House));
                pickerHouseType.Items.Add(Converter.Uni2ZG(TextResources.Wall_House));
                pickerHouseType.Items.Add(Converter.Uni2ZG(TextResources.Landed_House));
                pickerHouseType.Items.Add(Converter.Uni2ZG(TextResources.Apartment));

                lblHouseOwned.Text = Converter.Uni2ZG(TextResources.Home_Ownership);
                pickerHouseOwned.Title = Converter.Uni2ZG(TextResources.Home_Ownership);
                pickerHouseOwned.Items.Add(Converter.Uni2ZG(TextResources.Private));
                pickerHouseOwned.Items.Add(Converter.Uni2ZG(TextResources.Owned_Parent));
                pickerHouseOwned.Items.Add(Converter.Uni2ZG(TextResources.Hired_House));
                pickerHouseOwned.Items.Add(Converter.Uni2ZG(TextResources.Bank_loan));
                pickerHouseOwned.Items.Add(Converter.Uni2ZG(TextResources.Other));
            }
        }


        private void ContentPage_Appearing(object sender, EventArgs e)
        {

            base.OnAppearing();
            // Runs on every Appearing, so the banner shows the network state each time the page is
            // displayed.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
            else
            {
                // This banner text is fixed English and does not go through the text resources.
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;
            }

        }

        /// <summary>
        /// The path marks the front photo as taken for the Continue check. The name is
        /// PhotoName.FrontNrcImage plus the file's extension, turned into UTF-8 bytes and then
        /// Base64; for example, a five-byte name such as a.jpg becomes the eight characters
        /// YS5qcGc=.
        /// </summary>
        async void btnFrontNrc_Clicked(object sender, EventArgs e)
        {
            // Errors from the camera or from file handling are caught and ignored, so to the user
            // a failed capture looks like a cancelled one.
            try
            {
                var mediaFile = await TakeAttachFilePhoto();

                // A cancelled capture returns null and leaves any earlier photo, path and name in
                // place.
                if (mediaFile == null)
                {
                    return;

                }
                else
                {
                    imgFrontNrcPhoto.Source = ImageSource.FromFile(mediaFile.Path);
                    imgFrontNrcPath = mediaFile.Path;
                    imgFrontNrcExtension = System.IO.Path.GetExtension(mediaFile.Path);
                    imgFrontNrcName = PhotoName.FrontNrcImage + imgFrontNrcExtension;
                    byte[] b;
                    b= Encoding.UTF8.GetBytes(imgFrontNrcName);
                    imgFrontNrcName = Convert.ToBase64String(b);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Same steps as the front tile, for the back side, using PhotoName.BackNrcImage.
        /// </summary>
        async void btnBackNrc_Clicked(object sender, EventArgs e)
        {
            try
            {
                var mediaFile = await TakeAttachFilePhoto();

                if (mediaFile == null)
                {
                    return;

                }
                else
                {
                    imgBackNrcPhoto.Source = ImageSource.FromFile(mediaFile.Path);
                    imgBackNrcPath = mediaFile.Path;

                    imgBackNrcExtension = System.IO.Path.GetExtension(mediaFile.Path);
                    imgBackNrcName = PhotoName.BackNrcImage + imgBackNrcExtension;
                    byte[] b;
                    b = Encoding.UTF8.GetBytes(imgBackNrcName);
                    imgBackNrcName = Convert.ToBase64String(b);

                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Same steps again for the selfie tile, using PhotoName.SelcaNrcImage.
        /// </summary>
        async void btnSelcaNrc_Clicked(object sender, EventArgs e)
        {
            try
            {
                var mediaFile = await TakeAttachFilePhoto();

                if (mediaFile == null)
                {
                    return;

                }
                else
                {
                    imgSelcaNrcPhoto.Source = ImageSource.FromFile(mediaFile.Path);
                    imgSelcaNrcPath = mediaFile.Path;
                    imgSelcaNrcExtension = System.IO.Path.GetExtension(mediaFile.Path);
                    imgSelcaNrcName = PhotoName.SelcaNrcImage + imgSelcaNrcExtension;
                    byte[] b;
                    b = Encoding.UTF8.GetBytes(imgSelcaNrcName);
                    imgSelcaNrcName = Convert.ToBase64String(b);
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Set only by the tile handlers; a null path means that photo has not been taken yet,
        /// which is what the Continue check tests.
        /// </summary>
        string imgFrontNrcPath, imgFrontNrcName, imgFrontNrcExtension;
        string imgBackNrcPath, imgBackNrcName, imgBackNrcExtension;
        string imgSelcaNrcPath, imgSelcaNrcName, imgSelcaNrcExtension;

        /// <summary>
        /// Initializes the media plugin before each capture, then takes a photo at the small size
        /// with compression quality 60; returns null when no file comes back, as on a cancel.
        /// </summary>
        private async System.Threading.Tasks.Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();
            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                CompressionQuality = 60
            });
            if (file == null)
            {
                return null;
            }
            return file;

        }


        /// <summary>
        /// Pops this page off the navigation stack without writing anything into UserInfo.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {

            Navigation.PopAsync();
        }
        /// <summary>
        /// Inputs are checked in a fixed order and only the first missing one is reported: front,
        /// back and selfie photo, then house owned, then house type. Each message is built by
        /// concatenation, for example Your + front tile label + Photo + Please_fill; the selfie and
        /// house messages leave out Photo.
        /// </summary>
        private async void btnPreview_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Validation and saving both run inside the callback handed to
                // App.ExecuteIfConnected.
                await App.ExecuteIfConnected(async () => {

                    if (imgFrontNrcPath == null)
                    {
                        await DisplayAlert(Waloan, Your + lblNrcFront.Text + Photo + Please_fill, OK);
                    }

                    else if (imgBackNrcPath == null)
                    {
                        await DisplayAlert(Waloan, Your + lblNrcBack.Text  + Photo + Please_fill, OK);
                    }
                    else if (imgSelcaNrcPath == null)
                    {
                        await DisplayAlert(Waloan, Your + lblNrcSelca.Text +  Please_fill, OK);
                    }
                    else if (UserBasicInfoViewModel.SelectedHouseOwnedIndex == -1)
                    {
                        await DisplayAlert(Waloan, Your + lblHouseOwned.Text + Please_fill, OK);
                    }
                    else if (UserBasicInfoViewModel.SelectedHouseTypeIndex == -1)
                    {
                        await DisplayAlert(Waloan, Your + lblHouseType.Text + Please_fill, OK);
                    }


                    else
                    {

                        // Each key is added if absent and replaced otherwise, because JObject.Add
                        // throws on an existing key; this way, pressing Continue again overwrites
                        // the earlier values.
                        if (UserInfo["FrontNrcPhotoName"] == null)
                        {
                            UserInfo.Add("FrontNrcPhotoName", imgFrontNrcName);
                        }
                        else
                        {
                            UserInfo["FrontNrcPhotoName"] = imgFrontNrcName;
                        }
                        if (UserInfo["FrontNrcPhotoPath"] == null)
                        {
                            UserInfo.Add("FrontNrcPhotoPath", imgFrontNrcPath);
                        }
                        else
                        {
                            UserInfo["FrontNrcPhotoPath"] = imgFrontNrcPath;
                        }

                        if (UserInfo["BackNrcPhotoName"] == null)
                        {
                            UserInfo.Add("BackNrcPhotoName", imgBackNrcName);
                        }
                        else
                        {
                            UserInfo["BackNrcPhotoName"] = imgBackNrcName;
                        }
                        if (UserInfo["BackNrcPhotoPath"] == null)
                        {
                            UserInfo.Add("BackNrcPhotoPath", imgBackNrcPath);
                        }
                        else
                        {
                            UserInfo["BackNrcPhotoPath"] = imgBackNrcPath;
                        }

                        if (UserInfo["SelcaNrcPhotoName"] == null)
                        {
                            UserInfo.Add("SelcaNrcPhotoName", imgSelcaNrcName);
                        }
                        else
                        {
                            UserInfo["SelcaNrcPhotoName"] = imgSelcaNrcName;
                        }
                        if (UserInfo["SelcaNrcPhotoPath"] == null)
                        {
                            UserInfo.Add("SelcaNrcPhotoPath", imgSelcaNrcPath);
                        }
                        else
                        {
                            UserInfo["SelcaNrcPhotoPath"] = imgSelcaNrcPath;
                        }
                        // House choices are stored as picker indices (integers), while the counts
                        // below are stored as label text, for example "3" as a string.
                        if (UserInfo["OwnHouse"] == null)
                        {
                            UserInfo.Add("OwnHouse", UserBasicInfoViewModel.SelectedHouseOwnedIndex);
                        }
                        else
                        {
                            UserInfo["OwnHouse"] = UserBasicInfoViewModel.SelectedHouseOwnedIndex;
                        }

                        if (UserInfo["HouseType"] == null)
                        {
                            UserInfo.Add("HouseType", UserBasicInfoViewModel.SelectedHouseTypeIndex);
                        }
                        else
                        {
                            UserInfo["HouseType"] = UserBasicInfoViewModel.SelectedHouseTypeIndex;
                        }


                        // The family counter is saved under NumberOfChildren.
                        if (UserInfo["NumberOfChildren"] == null)
                        {
                            UserInfo.Add("NumberOfChildren", txtNoOfFamily.Text);
                        }
                        else
                        {
                            UserInfo["NumberOfChildren"] = txtNoOfFamily.Text;
                        }
                        if (UserInfo["OwnCar"] == null)
                        {
                            UserInfo.Add("OwnCar", txtNoOfCar.Text);
                        }
                        else
                        {
                            UserInfo["OwnCar"] = txtNoOfCar.Text;
                        }

                        if (UserInfo["MotorCycleCount"] == null)
                        {
                            UserInfo.Add("MotorCycleCount", txtNoOfBike.Text);
                        }
                        else
                        {
                            UserInfo["MotorCycleCount"] = txtNoOfBike.Text;
                        }

                        if (UserInfo["Funiture"] == null)
                        {
                            UserInfo.Add("Funiture", txtNoOfFurniture.Text);
                        }
                        else
                        {
                            UserInfo["Funiture"] = txtNoOfFurniture.Text;
                        }

                        if (UserInfo["TVAndOtherElectronicDevice"] == null)
                        {
                            UserInfo.Add("TVAndOtherElectronicDevice", txtNoOfTvAndOther.Text);
                        }
                        else
                        {
                            UserInfo["TVAndOtherElectronicDevice"] = txtNoOfTvAndOther.Text;
                        }

                        // Writes the copy back so the next page receives this page's values inside
                        // objAllInfo.
                        if (objAllInfo["UserInfo"] == null)
                        {
                            objAllInfo.Add(new JProperty("UserInfo", UserInfo));
                        }
                        else
                        {
                            objAllInfo["UserInfo"] = UserInfo;

                        }

                        // Opens the page after this one in PageList and passes it the updated form
                        // data.
                        PageDynamic PD = new PageDynamic(Navigation);
                        PD.NavigatePage(objAllInfo, PageList,PageNo + 1);
                    }
                });
                // Runs once the callback finishes, whether or not the input passed, and re-enables
                // the button and hides the overlay.
                btnPreview.IsEnabled = true; Loanding.IsVisible = false;
            }
            catch (Exception)
            {
                // Same reset when anything in the callback throws, so the page is left usable.
                btnPreview.IsEnabled = true; Loanding.IsVisible = false;
            }
        }
        private void BackArrow_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }


        /// <summary>
        /// Decrements only while the value is above 0, so the count never goes below zero; text
        /// that is not a number throws, and the exception is ignored.
        /// </summary>
        private void LblNoOfChildMinusTap(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtNoOfFamily.Text) > 0)
                {
                    int a = Convert.ToInt16(txtNoOfFamily.Text) - 1;
                    txtNoOfFamily.Text = a.ToString();
                }
    
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// No upper limit: ToInt16 accepts up to 32767, so a tap from there shows 32768, and the
        /// next tap throws OverflowException, which is swallowed and leaves 32768 shown.
        /// </summary>
        private void LblNoOfChildPlusTap(object sender, EventArgs e)
        {
            try
            {
                int a = Convert.ToInt16(txtNoOfFamily.Text) + 1;
                txtNoOfFamily.Text = a.ToString();
      
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same floor-at-zero decrement as the family counter, for cars.
        /// </summary>
        private void LblNoOfCarMinusTap(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtNoOfCar.Text) > 0)
                {
                    int a = Convert.ToInt16(txtNoOfCar.Text) - 1;
                    txtNoOfCar.Text = a.ToString();
                }
               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same unbounded increment as the family counter, for cars.
        /// </summary>
        private void LblNoOfCarPlusTap(object sender, EventArgs e)
        {
            try
            {
                int a = Convert.ToInt16(txtNoOfCar.Text) + 1;
                txtNoOfCar.Text = a.ToString();
       
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same floor-at-zero decrement, for motorcycles, whose value is saved under
        /// MotorCycleCount.
        /// </summary>
        private void LblNoOfBikeMinusTap(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtNoOfBike.Text) > 0)
                {
                    int a = Convert.ToInt16(txtNoOfBike.Text) - 1;
                    txtNoOfBike.Text = a.ToString();
                }
  
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same unbounded increment, for motorcycles.
        /// </summary>
        private void LblNoOfBikePlusTap(object sender, EventArgs e)
        {
            try
            {
                int a = Convert.ToInt16(txtNoOfBike.Text) + 1;
                txtNoOfBike.Text = a.ToString();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Floor-at-zero decrement for the furniture counter, which loan type 4 titles as children.
        /// </summary>
        private void LblNoOfFurnitureMinusTap(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtNoOfFurniture.Text) > 0)
                {
                    int a = Convert.ToInt16(txtNoOfFurniture.Text) - 1;
                    txtNoOfFurniture.Text = a.ToString();
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same unbounded increment, for the furniture counter.
        /// </summary>
        private void LblNoOfFurnitruePlusTap(object sender, EventArgs e)
        {
            try
            {
                int a = Convert.ToInt16(txtNoOfFurniture.Text) + 1;
                txtNoOfFurniture.Text = a.ToString();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same floor-at-zero decrement, for the TV and other devices counter.
        /// </summary>
        private void LblNoOfTvAndOtherMinusTap(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtNoOfTvAndOther.Text) > 0)
                {
                    int a = Convert.ToInt16(txtNoOfTvAndOther.Text) - 1;
                    txtNoOfTvAndOther.Text = a.ToString();
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
