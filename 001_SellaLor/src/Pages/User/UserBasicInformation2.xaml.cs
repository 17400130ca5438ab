using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomPicker = SellaLor.Util.CustomPicker;
using Message = SellaLor.ServiceHelper.MessageHelper;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBasicInformation2 : ContentPage
    {
        //NRC
        MFIHDFileController FrontNrcPhotoObj, BackNrcPhotoObj, SelcaNrcPhotoObj;
        //Document
        string HouseOwnedVal;
        string HouseTypeVal;

        public UserBasicInformation2()
        {
            InitializeComponent();

            Title = "Applicant Personal Details";
        }

        #region Layout
        StackLayout stkNetworkStatus, stkHouseOwned, stkHouseType, stkNoOffFamily, stkNoOfFurniture, stkNoOfCar, stkNoOfBike, stkNoOfTvAndOther;
        Label lblNetwork, lblNIRC, txtNIRC, lblNrcFront, lblNrcBack, lblNrcSelca, lblHouseOwned, lblHouseType;
        Label lblNoOfFamily, txtNoOfFamily, lblNoOfFurniture, txtNoOfFurniture, lblNoOfCar, txtNoOfCar;
        Label lblNoOfBike, txtNoOfBike, lblNoOfTvAndOther, txtNoOfTvAndOther, lblLoading;
        Image imgFrontNrcPhoto, imgBackNrcPhoto, imgSelcaNrcPhoto;
        CustomPicker pickerHouseOwned, pickerHouseType;
        Button btnPreview;
        AbsoluteLayout Loanding;

        private void InitializeComponent()
        {
            Title = "Applicant Personal Details";
            Appearing += ContentPage_Appearing;

            //Network status
            lblNetwork = new Label { Text = "", Style = StyleOf("NetworkStatusStyle") };
            stkNetworkStatus = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { lblNetwork }
            };

            //NIRC
            lblNIRC = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "NIRC",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = StyleOf("InfoLabel")
            };
            txtNIRC = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = StyleOf("InfoLabel")
            };
            var stkNirc = new StackLayout
            {
                Padding = new Thickness(0, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { lblNIRC, txtNIRC }
            };

            //NRC photos
            imgFrontNrcPhoto = NrcImage(btnFrontNrc_Clicked);
            lblNrcFront = NrcLabel("NRC Front");
            imgBackNrcPhoto = NrcImage(btnBackNrc_Clicked);
            lblNrcBack = NrcLabel("NRC Back");
            imgSelcaNrcPhoto = NrcImage(btnSelcaNrc_Clicked);
            lblNrcSelca = NrcLabel("Selfie + NRC");

            var grdNrc = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) }
                }
            };
            grdNrc.Children.Add(NrcColumn(imgFrontNrcPhoto, lblNrcFront), 0, 0);
            grdNrc.Children.Add(NrcColumn(imgBackNrcPhoto, lblNrcBack), 1, 0);
            grdNrc.Children.Add(NrcColumn(imgSelcaNrcPhoto, lblNrcSelca), 2, 0);

            var stkNrcPhotos = new StackLayout
            {
                Padding = new Thickness(0, 10),
                Orientation = StackOrientation.Horizontal,
                Children = { grdNrc }
            };

            //House owned
            lblHouseOwned = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = StyleOf("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            pickerHouseOwned = HousePicker(HouseOwnedIndexChanged);
            stkHouseOwned = HouseRow(lblHouseOwned, pickerHouseOwned);

            //House type
            lblHouseType = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = StyleOf("InfoLabel")
            };
            pickerHouseType = HousePicker(HomeIndexChanged);
            stkHouseType = HouseRow(lblHouseType, pickerHouseType);

            //House hold counts
            lblNoOfFamily = CountTitle(LayoutOptions.Center);
            txtNoOfFamily = CountValue();
            stkNoOffFamily = CountSection(new Thickness(0, 10, 0, -10), lblNoOfFamily,
                CountRow(txtNoOfFamily, LblNoOfChildMinusTap, LblNoOfChildPlusTap, null));

            lblNoOfFurniture = CountTitle(LayoutOptions.CenterAndExpand);
            txtNoOfFurniture = CountValue();
            stkNoOfFurniture = CountSection(new Thickness(0, -10), lblNoOfFurniture,
                CountRow(txtNoOfFurniture, LblNoOfFurnitureMinusTap, LblNoOfFurnitruePlusTap, null));

            lblNoOfCar = CountTitle(LayoutOptions.CenterAndExpand);
            txtNoOfCar = CountValue();
            stkNoOfCar = CountSection(new Thickness(0, -10), lblNoOfCar,
                CountRow(txtNoOfCar, LblNoOfCarMinusTap, LblNoOfCarPlusTap, null));

            lblNoOfBike = CountTitle(LayoutOptions.CenterAndExpand);
            txtNoOfBike = CountValue();
            stkNoOfBike = CountSection(new Thickness(0, -10), lblNoOfBike,
                CountRow(txtNoOfBike, LblNoOfBikeMinusTap, LblNoOfBikePlusTap, null));

            lblNoOfTvAndOther = CountTitle(LayoutOptions.Center);
            txtNoOfTvAndOther = CountValue();
            stkNoOfTvAndOther = CountSection(new Thickness(0, -10), lblNoOfTvAndOther,
                CountRow(txtNoOfTvAndOther, LblNoOfTvAndOtherMinusTap, LblNoOfTvAndOtherPlusTap, LayoutOptions.CenterAndExpand));

            //Preview
            btnPreview = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                CornerRadius = 20,
                Text = "Preview",
                WidthRequest = 200,
                Style = StyleOf("NextButtonStyle")
            };
            btnPreview.Clicked += btnPreview_Clicked;

            var stkMain = new StackLayout
            {
                Padding = new Thickness(20, 10, 20, 10),
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    stkNetworkStatus, stkNirc, stkNrcPhotos, stkHouseOwned, stkHouseType,
                    stkNoOffFamily, stkNoOfFurniture, stkNoOfCar, stkNoOfBike, stkNoOfTvAndOther,
                    btnPreview
                }
            };

            var scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = stkMain
            };
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            //Loading
            var indicator = new ActivityIndicator { IsRunning = true, IsVisible = true };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            lblLoading = new Label { Text = "Loading...", Style = StyleOf("LoadingStyle") };
            var stkLoading = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { indicator, lblLoading }
            };
            AbsoluteLayout.SetLayoutBounds(stkLoading, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(stkLoading, AbsoluteLayoutFlags.All);

            Loanding = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                Children = { stkLoading }
            };
            AbsoluteLayout.SetLayoutBounds(Loanding, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loanding, AbsoluteLayoutFlags.All);
            Loanding.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            Content = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { scroll, Loanding }
            };
        }

        private static Style StyleOf(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        private static Image NrcImage(EventHandler tapped)
        {
            var image = new Image
            {
                Source = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? ImageSource.FromFile("CameraBtn")
                    : null,
                HeightRequest = 80,
                WidthRequest = 100
            };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            image.GestureRecognizers.Add(tap);
            return image;
        }

        private static Label NrcLabel(string text)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = text,
                Style = StyleOf("InfoLabel")
            };
        }

        private static StackLayout NrcColumn(Image image, Label label)
        {
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { image, label }
            };
        }

        private static CustomPicker HousePicker(EventHandler indexChanged)
        {
            var picker = new CustomPicker
            {
                HeightRequest = 45,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            picker.SetBinding(Picker.SelectedIndexProperty, "SelectedHouseIndex", BindingMode.OneWay);
            picker.SelectedIndexChanged += indexChanged;
            return picker;
        }

        private static StackLayout HouseRow(Label label, CustomPicker picker)
        {
            return new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { label } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { picker }
                    }
                }
            };
        }

        private static Label CountTitle(LayoutOptions verticalOptions)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = verticalOptions,
                WidthRequest = 200,
                Style = StyleOf("InfoLabel")
            };
        }

        private static Label CountValue()
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "0",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 20,
                Style = StyleOf("InfoLabel")
            };
        }

        private static Label CountButton(string text, EventHandler tapped)
        {
            var label = new Label { Text = text, Style = StyleOf("CountLabel") };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        private static StackLayout CountRow(Label valueLabel, EventHandler minusTapped, EventHandler plusTapped, LayoutOptions? plusVerticalOptions)
        {
            var minus = CountButton("-", minusTapped);
            var plus = CountButton("+", plusTapped);
            plus.FontSize = 30;
            if (plusVerticalOptions.HasValue)
                plus.VerticalOptions = plusVerticalOptions.Value;

            return new StackLayout
            {
                Padding = new Thickness(10, 5, 5, 5),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Children = { minus, valueLabel, plus }
            };
        }

        private static StackLayout CountSection(Thickness padding, Label titleLabel, StackLayout countRow)
        {
            return new StackLayout
            {
                Padding = padding,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { titleLabel, countRow }
            };
        }
        #endregion

        #region BasicNetworkStatus
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            await Task.Delay(30);
            if (App.direcjobj.Role == "Branch Admin" || App.direcjobj.Role == "Auto Loan Sales"
                || App.direcjobj.Role == "MPU Sales" || App.direcjobj.Role == "Sale Supervisor"
                || App.direcjobj.Role == "Auto Loan Approver" || App.direcjobj.Role == "CPL Branch Head"
                || App.direcjobj.Role == "Auto Loan MD Approver" || App.direcjobj.Role == "Motor Cycle MD Approver"
                || App.direcjobj.Role == "CPL Sales" || App.direcjobj.Role == "CPL Branch Admin" || App.direcjobj.Role == "CPL Supervisor"
                || App.direcjobj.Role == "Bike Covernote Manager")
            {
                Navigation.InsertPageBefore(new AllUserList(), this);
                await Navigation.PopAsync();
                return;
            }
            else if (App.direcjobj.Role == "Sale Admin" || App.direcjobj.Role == "Auto Loan Inputer" || App.direcjobj.Role == "Motor Cycle Sales")
            {
                Navigation.InsertPageBefore(new AllSalesOnlyList(), this);
                await Navigation.PopAsync();
                return;
            }

            if ((App.ViewLoanAppObj != null && App.ViewLoanAppObj.ApplicationStatus == "RejectByAL-BranchHead") ||
                (App.viewsalesnamelist != null && App.viewsalesnamelist.ApplicationStatus == "RejectByAL-BranchHead"))
            {
                stkNetworkStatus.HeightRequest = 50;
                lblNetwork.Text = "Rejected by Auto Loan";
            }
            else
            {
                stkNetworkStatus.HeightRequest = 0;
                lblNetwork.Text = "";
            }

            //Document
            if (App.ViewLoanAppObj != null)
            {
                foreach (var item in UIModelLsit.newLoanPersonHouseOwnedList)
                {
                    if (item.HouseOwnedID == int.Parse(App.ViewLoanAppObj.DocumentUpload.HouseOwnedTypeID))
                    {
                        pickerHouseOwned.SelectedIndex = item.Index;
                    }
                }
                foreach (var item in UIModelLsit.newLoanPersonHouseTypeList)
                {
                    if (item.HouseTypeID == int.Parse(DocumentUploadObj.HouseTypeID))
                    {
                        pickerHouseType.SelectedIndex = item.Index;
                    }
                }

                stkNoOfBike.IsVisible = false;
                stkNoOfCar.IsVisible = false;

                if (App.ViewLoanAppObj.DocumentUpload.HouseHoldSize != null)
                    txtNoOfFamily.Text = App.ViewLoanAppObj.DocumentUpload.HouseHoldSize.ToString();

                if (App.ViewLoanAppObj.DocumentUpload.HouseHoldItem != null)
                    txtNoOfFurniture.Text = App.ViewLoanAppObj.DocumentUpload.HouseHoldItem;

                if (App.ViewLoanAppObj.DocumentUpload.CarNo != null)
                {
                    stkNoOfCar.IsVisible = true;

                    if (App.ViewLoanAppObj.DocumentUpload.CarNo.Value > 0)
                        Loanding.IsVisible = true;

                    await Task.Delay(App.ViewLoanAppObj.DocumentUpload.CarNo.Value * 700);

                    if (App.ViewLoanAppObj.DocumentUpload.CarNo.Value > 0)
                        Loanding.IsVisible = false;

                    txtNoOfCar.Text = App.ViewLoanAppObj.DocumentUpload.CarNo.Value.ToString();
                }
                if (App.ViewLoanAppObj.DocumentUpload.BikeNo != null)
                {
                    stkNoOfBike.IsVisible = true;

                    if (App.ViewLoanAppObj.DocumentUpload.BikeNo.Value > 0)
                        Loanding.IsVisible = true;

                    await Task.Delay(App.ViewLoanAppObj.DocumentUpload.BikeNo.Value * 700);

                    if (App.ViewLoanAppObj.DocumentUpload.BikeNo.Value > 0)
                        Loanding.IsVisible = false;

                    txtNoOfBike.Text = App.ViewLoanAppObj.DocumentUpload.BikeNo.Value.ToString();
                }

                if (App.ViewLoanAppObj.DocumentUpload.TV != null)
                    txtNoOfTvAndOther.Text = App.ViewLoanAppObj.DocumentUpload.TV;
            }
            else if (App.viewsalesnamelist != null)
            {
                foreach (var item in UIModelLsit.newLoanPersonHouseOwnedList)
                {
                    if (item.HouseOwnedID == int.Parse(App.viewsalesnamelist.DocumentUploadID))
                    {
                        pickerHouseOwned.SelectedIndex = item.Index;
                    }
                }
                foreach (var item in UIModelLsit.newLoanPersonHouseTypeList)
                {
                    if (item.HouseTypeID == int.Parse(DocumentUploadObj.HouseTypeID))
                    {
                        pickerHouseType.SelectedIndex = item.Index;
                    }
                }

                if (App.viewsalesnamelist.HouseHoldSize != null)
                    txtNoOfFamily.Text = App.viewsalesnamelist.HouseHoldSize.ToString();

                if (App.viewsalesnamelist.HouseHoldItem != null)
                    txtNoOfFurniture.Text = App.viewsalesnamelist.HouseHoldItem;

                if (App.viewsalesnamelist.CarNo != null)
                {
                    if (App.viewsalesnamelist.CarNo.Value > 0)
                        Loanding.IsVisible = true;

                    await Task.Delay((int)(App.viewsalesnamelist.CarNo.Value * 700));

                    if (App.viewsalesnamelist.CarNo.Value > 0)
                        Loanding.IsVisible = false;

                    txtNoOfCar.Text = App.viewsalesnamelist.CarNo.Value.ToString();
                }
                if (App.viewsalesnamelist.BikeNo != null)
                {
                    if (App.viewsalesnamelist.BikeNo.Value > 0)
                        Loanding.IsVisible = true;

                    await Task.Delay((int)(App.viewsalesnamelist.BikeNo.Value * 700));

                    if (App.viewsalesnamelist.BikeNo.Value > 0)
                        Loanding.IsVisible = false;

                    txtNoOfBike.Text = App.viewsalesnamelist.BikeNo.Value.ToString();
                }
                if (App.viewsalesnamelist.TV != null)
                    txtNoOfTvAndOther.Text = App.viewsalesnamelist.TV;
            }
        }
        #endregion

        #region NRCCamera
        private async void btnFrontNrc_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                StoreCameraMediaOptions objCamera = new StoreCameraMediaOptions();
                objCamera.Directory = "Sample";
                objCamera.Name = "UserFrontNrcImage";
                objCamera.AllowCropping = true;
                objCamera.CompressionQuality = 10;
                objCamera.DefaultCamera = CameraDevice.Front;
                objCamera.PhotoSize = PhotoSize.Small;
                objCamera.SaveToAlbum = true;
                var objFile = await CrossMedia.Current.TakePhotoAsync(objCamera);

                if (objFile != null)
                {
                    var random = new Random();
                    int CurrentUnixTimestamp = ((int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds - 1532437273) + random.Next(1000, 100000);

                    FrontNrcPhotoObj = new MFIHDFileController()
                    {
                        FileName = "NrcFrontPhoto_" + CurrentUnixTimestamp + ".jpeg",
                        FilePath = objFile.AlbumPath,
                        FileType = "jpeg",
                        Base64String = GetImageDecodeBase64(objFile.Path)
                    };
                    imgFrontNrcPhoto.Source = ImageSource.FromStream(objFile.GetStream);
                }
            }
        }
        private async void btnBackNrc_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                StoreCameraMediaOptions objCamera = new StoreCameraMediaOptions();
                objCamera.Directory = "Sample";
                objCamera.Name = "UserBackNrcImage";
                objCamera.AllowCropping = true;
                objCamera.CompressionQuality = 10;
                objCamera.DefaultCamera = CameraDevice.Front;
                objCamera.PhotoSize = PhotoSize.Small;
                objCamera.SaveToAlbum = true;
                var objFile = await CrossMedia.Current.TakePhotoAsync(objCamera);

                if (objFile != null)
                {
                    var random = new Random();
                    int CurrentUnixTimestamp = ((int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds - 1532437273) + random.Next(1000, 100000);

                    BackNrcPhotoObj = new MFIHDFileController()
                    {
                        FileName = "NrcBackPhoto_" + CurrentUnixTimestamp + ".jpeg",
                        FilePath = objFile.AlbumPath,
                        FileType = "jpeg",
                        Base64String = GetImageDecodeBase64(objFile.Path)
                    };
                    imgBackNrcPhoto.Source = ImageSource.FromStream(objFile.GetStream);
                }
            }
        }
        private async void btnSelcaNrc_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                StoreCameraMediaOptions objCamera = new StoreCameraMediaOptions();
                objCamera.Directory = "Sample";
                objCamera.Name = "UserSelcaNrcImage";
                objCamera.AllowCropping = true;
                objCamera.CompressionQuality = 10;
                objCamera.DefaultCamera = CameraDevice.Front;
                objCamera.PhotoSize = PhotoSize.Medium;
                objCamera.SaveToAlbum = true;
                var objFile = await CrossMedia.Current.TakePhotoAsync(objCamera);

                if (objFile != null)
                {
                    var random = new Random();
                    int CurrentUnixTimestamp = ((int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds - 1532437273) + random.Next(1000, 100000);

                    SelcaNrcPhotoObj = new MFIHDFileController()
                    {
                        FileName = "NrcSelcaPhoto_" + CurrentUnixTimestamp + ".jpeg",
                        FilePath = objFile.AlbumPath,
                        FileType = "jpeg",
                        Base64String = GetImageDecodeBase64(objFile.Path)
                    };
                    imgSelcaNrcPhoto.Source = ImageSource.FromStream(objFile.GetStream);
                }
            }
        }
        #endregion

        #region PickerEvents
        private void HouseOwnedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            if (selectedIndex != -1)
            {
                HouseOwnedVal = UIModelLsit.newLoanPersonHouseOwnedList[selectedIndex].HouseOwnedID.ToString();

                if (App.direcjobj.SalePersonId != null)
                {
                    if (App.viewsalesnamelist != null)
                    {
                        App.viewsalesnamelist.DocumentUploadID = HouseOwnedVal;
                    }
                }
            }
        }
        private void HomeIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            if (selectedIndex != -1)
            {
                HouseTypeVal = UIModelLsit.newLoanPersonHouseTypeList[selectedIndex].HouseTypeID.ToString();

                if (App.direcjobj.SalePersonId != null)
                {
                    if (App.viewsalesnamelist != null)
                    {
                        App.viewsalesnamelist.HouseTypeID = HouseTypeVal;
                    }
                }
            }
        }
        #endregion

        #region NoOfCount
        private void LblNoOfChildMinusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfFamily.Text);
            if (CurrentValue > 0)
            {
                int MinusOpration = CurrentValue - 1;
                txtNoOfFamily.Text = MinusOpration.ToString();
            }
        }

        private void LblNoOfChildPlusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfFamily.Text);
            int PlusOpration = CurrentValue + 1;
            txtNoOfFamily.Text = PlusOpration.ToString();
        }

        private void LblNoOfFurnitureMinusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfFurniture.Text);
            if (CurrentValue > 0)
            {
                int MinusOpration = CurrentValue - 1;
                txtNoOfFurniture.Text = MinusOpration.ToString();
            }
        }

        private void LblNoOfFurnitruePlusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfFurniture.Text);
            int PlusOpration = CurrentValue + 1;
            txtNoOfFurniture.Text = PlusOpration.ToString();
        }

        private void LblNoOfCarMinusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfCar.Text);
            if (CurrentValue > 0)
            {
                int MinusOpration = CurrentValue - 1;
                txtNoOfCar.Text = MinusOpration.ToString();
            }
        }

        private void LblNoOfCarPlusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfCar.Text);
            int PlusOpration = CurrentValue + 1;
            txtNoOfCar.Text = PlusOpration.ToString();
        }

        private void LblNoOfBikeMinusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfBike.Text);
            if (CurrentValue > 0)
            {
                int MinusOpration = CurrentValue - 1;
                txtNoOfBike.Text = MinusOpration.ToString();
            }
        }

        private void LblNoOfBikePlusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfBike.Text);
            int PlusOpration = CurrentValue + 1;
            txtNoOfBike.Text = PlusOpration.ToString();
        }

        private void LblNoOfTvAndOtherMinusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfTvAndOther.Text);
            if (CurrentValue > 0)
            {
                int MinusOpration = CurrentValue - 1;
                txtNoOfTvAndOther.Text = MinusOpration.ToString();
            }
        }

        private void LblNoOfTvAndOtherPlusTap(object sender, EventArgs e)
        {
            int CurrentValue = int.Parse(txtNoOfTvAndOther.Text);
            int PlusOpration = CurrentValue + 1;
            txtNoOfTvAndOther.Text = PlusOpration.ToString();
        }
        #endregion

        #region PreviewButtonclick
        private async void btnPreview_Clicked(object sender, EventArgs e)
        {
            if (ValidateControl())
            {
                Loanding.IsVisible = true;

                if (App.direcjobj.SalePersonId != null)
                {
                    if (App.viewsalesnamelist == null)
                    {
                        App.viewsalesnamelist = new ViewSalesNameResponse();
                    }
                    UpdateDocument(App.viewsalesnamelist);
                    UpdateLastApplication(App.viewsalesnamelist);
                    UpdateBanking(App.viewsalesnamelist);

                    await SaveToServer();
                    await Navigation.PushAsync(new UserPreviewPage2());
                }
                else
                {
                    UploadImage();

                    if (App.ViewLoanAppObj != null)
                    {
                        await SaveToServer();
                    }
                    else
                    {
                        App.CurrentControlID = (int)enumLoanApplicationProcessControlID.UserPreview;
                    }

                    await Navigation.PushAsync(new UserPreviewPage2());
                }

                Loanding.IsVisible = false;
            }
        }

        private bool ValidateControl()
        {
            var isCleared = true;

            if (ImageUpLoderClass.GetImageID())
            {
                if (!(App.ViewLoanAppObj != null && App.ViewLoanAppObj.NrcNo != null))
                {
                    if (FrontNrcPhotoObj == null)
                    {
                        UserDialogs.Alert("Front NRC Photo cannot be NULL.");
                        return isCleared = false;
                    }
                    else if (BackNrcPhotoObj == null)
                    {
                        UserDialogs.Alert("Back NRC Photo cannot be NULL.");
                        return isCleared = false;
                    }
                    if (SelcaNrcPhotoObj == null)
                    {
                        UserDialogs.Alert("Selca with NRC Photo cannot be NULL.");
                        return isCleared = false;
                    }
                }
            }

            if (App.viewsalesnamelist != null)
            {
                if (HouseOwnedVal == null && App.viewsalesnamelist.DocumentUploadID == null)
                {
                    UserDialogs.Alert("Please choose House Owned Type.");
                    return isCleared = false;
                }
                else if (HouseTypeVal == null && App.viewsalesnamelist.HouseTypeID == null)
                {
                    UserDialogs.Alert("Please choose House Type.");
                    return isCleared = false;
                }
            }
            return isCleared;
        }
        #endregion

        #region PrivateMethods
        private async Task SaveToServer()
        {
            string JSONParameter;
            string JSONResult;

            if (App.direcjobj.SalePersonId != null)
            {
                JSONParameter = JsonConvert.SerializeObject(App.viewsalesnamelist);
                JSONResult = await RestService.PutUserRequest(App.URI_UpdateLoanApplicationInfo, JSONParameter);
            }
            else if (App.ViewLoanAppObj != null)
            {
                LoanApplicationProcessControlInfo objControlInfo = new LoanApplicationProcessControlInfo();
                objControlInfo.LoanApplicationId = App.CurrentLoanApplicationId;
                objControlInfo.ProcessControlId = (int)enumLoanApplicationProcessControlID.UserPreview;
                objControlInfo.PerformerId = App.ViewLoanAppObj.PerformerID;
                App.CurrentControlID = (int)enumLoanApplicationProcessControlID.UserPreview;

                JSONParameter = JsonConvert.SerializeObject(objControlInfo);
                JSONResult = await RestService.PostUserRequest(App.URI_InsertLoanPersonLoanAppLog, JSONParameter);
            }
        }

        private void UploadImage()
        {
            if (App.direcjobj.SalePersonId != null)
            {
                App.viewsalesnamelist.DocumentUploadID = HouseOwnedVal;
                App.viewsalesnamelist.HouseTypeID = HouseTypeVal;
            }
            else if (App.NewLoanApplicationProcessList != null)
            {
                NewLoanApplicationProcessList.LoanPersonObj.DocumentUpload = stkNoOfCar.IsVisible != false || stkNoOfBike.IsVisible != false
                                                                             || txtNoOfTvAndOther.Text != null
                                                                             || FrontNrcPhotoObj != null || BackNrcPhotoObj != null || SelcaNrcPhotoObj != null
                ? new LoanPersonDocumentUpload()
                : null;
            }
        }

        private void UpdateDocument(ViewSalesNameResponse salesnamelist)
        {
            salesnamelist.IncomeTypeID = UIModelLsit.newLoanPersonLoanInfoObj.IncomeTypeId.ToString();
            salesnamelist.LoanTypeID = UIModelLsit.newLoanPersonLoanInfoObj.LoanTypeId.ToString();
            salesnamelist.NRCNo = UIModelLsit.newLoanPersonObj.NRCNO;

            salesnamelist.DocumentUploadID = HouseOwnedVal;
            salesnamelist.HouseTypeID = HouseTypeVal;

            //House Hold
            if (txtNoOfFamily.Text != null)
                salesnamelist.HouseHoldSize = int.Parse(txtNoOfFamily.Text);

            if (txtNoOfFurniture.Text != null)
                salesnamelist.HouseHoldItem = txtNoOfFurniture.Text;

            if (txtNoOfCar.Text != null)
                salesnamelist.CarNo = decimal.Parse(txtNoOfCar.Text);

            if (txtNoOfBike.Text != null)
                salesnamelist.BikeNo = decimal.Parse(txtNoOfBike.Text);

            if (txtNoOfTvAndOther.Text != null)
                salesnamelist.TV = txtNoOfTvAndOther.Text;

            NewLoanPersonObj.DocumentUpload.NrcFrontMFIHDFileID = FrontNrcPhotoObj != null ? FrontNrcPhotoObj.MFIHDFileID : 0;
            NewLoanPersonObj.DocumentUpload.NrcBackMFIHDFileID = BackNrcPhotoObj != null ? BackNrcPhotoObj.MFIHDFileID : 0;
            NewLoanPersonObj.DocumentUpload.SelfieNrcMFIHDFileID = SelcaNrcPhotoObj != null ? SelcaNrcPhotoObj.MFIHDFileID : 0;
        }

        private void UpdateLastApplication(ViewSalesNameResponse SalesNameListObj)
        {
            NewLoanPersonObj.NRCNO = UIModelLsit.newLoanPersonObj.NRCNO;

            SalesNameListObj.NRCNo = NewLoanPersonObj.NRCNO;

            if (FrontNrcPhotoObj != null)
            {
                SalesNameListObj.FrontNRCFilePath = FrontNrcPhotoObj.FilePath;
                SalesNameListObj.FrontNRCMFIFileName = FrontNrcPhotoObj.FileName;
                SalesNameListObj.FrontNRCMFIHDFileID = FrontNrcPhotoObj.MFIHDFileID;
                SalesNameListObj.FrontNRCFileType = FrontNrcPhotoObj.FileType;
                SalesNameListObj.FrontNRCBase64String = FrontNrcPhotoObj.Base64String;

                App.FrontNRCFilePath = FrontNrcPhotoObj.FilePath;
                App.FrontNRCMFIFileName = FrontNrcPhotoObj.FileName;
                App.FrontNRCMFIHDFileID = FrontNrcPhotoObj.MFIHDFileID;
                App.FrontNRCFileType = FrontNrcPhotoObj.FileType;
                App.FrontNRCBase64String = FrontNrcPhotoObj.Base64String;

                NewLoanPersonObj.FilePath = FrontNrcPhotoObj.FilePath;
                NewLoanPersonObj.ZALMENIXFileName = FrontNrcPhotoObj.FileName;
                NewLoanPersonObj.MFIHDFileID = FrontNrcPhotoObj.MFIHDFileID;
                NewLoanPersonObj.FileType = FrontNrcPhotoObj.FileType;
                NewLoanPersonObj.Base64String = FrontNrcPhotoObj.Base64String;
            }

            if (BackNrcPhotoObj != null)
            {
                SalesNameListObj.BackNRCFilePath = BackNrcPhotoObj.FilePath;
                SalesNameListObj.BackNRCMFIFileName = BackNrcPhotoObj.FileName;
                SalesNameListObj.BackNRCMFIHDFileID = BackNrcPhotoObj.MFIHDFileID;
                SalesNameListObj.BackNRCFileType = BackNrcPhotoObj.FileType;
                SalesNameListObj.BackNRCBase64String = BackNrcPhotoObj.Base64String;

                App.BackNRCFilePath = BackNrcPhotoObj.FilePath;
                App.BackNRCMFIFileName = BackNrcPhotoObj.FileName;
                App.BackNRCMFIHDFileID = BackNrcPhotoObj.MFIHDFileID;
                App.BackNRCFileType = BackNrcPhotoObj.FileType;
                App.BackNRCBase64String = BackNrcPhotoObj.Base64String;

                NewLoanPersonObj.BackFilePath = BackNrcPhotoObj.FilePath;
                NewLoanPersonObj.BackZALMENIXFileName = BackNrcPhotoObj.FileName;
                NewLoanPersonObj.BackMFIHDFileID = BackNrcPhotoObj.MFIHDFileID;
                NewLoanPersonObj.BackFileType = BackNrcPhotoObj.FileType;
                NewLoanPersonObj.BackBase64String = BackNrcPhotoObj.Base64String;
            }

            if (SelcaNrcPhotoObj != null)
            {
                SalesNameListObj.SelfieFilePath = SelcaNrcPhotoObj.FilePath;
                SalesNameListObj.SelfieZALMENIXFileName = SelcaNrcPhotoObj.FileName;
                SalesNameListObj.SelfieMFIHDFileID = SelcaNrcPhotoObj.MFIHDFileID;
                SalesNameListObj.SelfieFileType = SelcaNrcPhotoObj.FileType;
                SalesNameListObj.SelfieBase64String = SelcaNrcPhotoObj.Base64String;

                App.SelfFilePath = SelcaNrcPhotoObj.FilePath;
                App.SelfZALMENIXFileName = SelcaNrcPhotoObj.FileName;
                App.SelfMFIHDFileID = SelcaNrcPhotoObj.MFIHDFileID;
                App.SelfFileType = SelcaNrcPhotoObj.FileType;
                App.SelfBase64String = SelcaNrcPhotoObj.Base64String;

                NewLoanPersonObj.SelfileFilePath = SelcaNrcPhotoObj.FilePath;
                NewLoanPersonObj.SelfileZALMENIXFileName = SelcaNrcPhotoObj.FileName;
                NewLoanPersonObj.SelfileMFIHDFileID = SelcaNrcPhotoObj.MFIHDFileID;
                NewLoanPersonObj.SelfileFileType = SelcaNrcPhotoObj.FileType;
                NewLoanPersonObj.SelfileBase64String = SelcaNrcPhotoObj.Base64String;
            }
        }

        #endregion

        private void UpdateBanking(ViewSalesNameResponse SalesNameListObj)
        {
            SalesNameListObj.LoanPersonBanking.ApplicationDate = DateTime.Now;
        }
    }
}
