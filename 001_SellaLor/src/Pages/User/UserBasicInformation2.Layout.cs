/*
 * Builds the whole page in code: InitializeComponent creates each control, keeps in fields the
 * ones the other half of the class changes, and stacks them vertically inside a scroll view. A
 * white loading overlay sits above the scroll view in one absolute layout. Small static helpers
 * make the repeated pieces (photo tiles, house pickers, and minus, value and plus counter rows)
 * and wire each tap or selection to a handler passed in. Many label texts start empty and are
 * filled by the constructor after InitializeComponent returns, so that call must come first.
 */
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

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBasicInformation2 : ContentPage
    {
        //Document
        string HouseOwnedVal;
        string HouseTypeVal;

        /// <summary>
        /// Parameterless constructor that gives the page only its English title; the texts, picker
        /// items and binding context are set by the other constructor.
        /// </summary>
        public UserBasicInformation2()
        {
            InitializeComponent();

            Title = "Applicant Personal Details";
        }

        #region Layout
        /// <summary>
        /// Kept as fields so the constructor can fill texts and hide sections by loan type, and so
        /// the handlers can show photos and read or change counts.
        /// </summary>
        StackLayout stkNetworkStatus, stkHouseOwned, stkHouseType, stkNoOffFamily, stkNoOfFurniture, stkNoOfCar, stkNoOfBike, stkNoOfTvAndOther;
        Label lblNetwork, lblNIRC, txtNIRC, lblNrcFront, lblNrcBack, lblNrcSelca, lblHouseOwned, lblHouseType;
        Label lblNoOfFamily, txtNoOfFamily, lblNoOfFurniture, txtNoOfFurniture, lblNoOfCar, txtNoOfCar;
        Label lblNoOfBike, txtNoOfBike, lblNoOfTvAndOther, txtNoOfTvAndOther, lblLoading;
        Image imgFrontNrcPhoto, imgBackNrcPhoto, imgSelcaNrcPhoto;
        CustomPicker pickerHouseOwned, pickerHouseType;
        Button btnPreview;
        /// <summary>
        /// Full-page overlay whose visibility is bound to IsBusy on whatever binding context the
        /// page gets.
        /// </summary>
        AbsoluteLayout Loanding;

        /// <summary>
        /// Order matters: each row exists before stkMain lists it, and the scroll view and overlay
        /// get proportional bounds (flags All, so a width and height of 1,1 fill the page) before
        /// both go into the root AbsoluteLayout. The overlay is added second, so it draws on top.
        /// The loading stack is centred horizontally at 0.4 of the height and takes a tenth of it.
        /// Appearing is hooked here, so the network banner is refreshed each time the page shows.
        /// </summary>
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
            // The resource dictionary holds plain objects, so the value is cast; the key must name
            // a Style in the application resources.
            return (Style)Application.Current.Resources[key];
        }

        private static Image NrcImage(EventHandler tapped)
        {
            // On Android and iOS the tile shows the CameraBtn image; on any other platform it has
            // no source.
            var image = new Image
            {
                Source = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? ImageSource.FromFile("CameraBtn")
                    : null,
                HeightRequest = 80,
                WidthRequest = 100
            };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The handler passed in opens the camera for this tile; tapping is the only way the
            // page sets that photo.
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
            // OneWay means the view model's SelectedHouseIndex sets the picker, but a choice made
            // in the picker is not written back through this binding; the change handler passed in
            // is what receives it.
            picker.SetBinding(Picker.SelectedIndexProperty, "SelectedHouseIndex", BindingMode.OneWay);
            picker.SelectedIndexChanged += indexChanged;
            return picker;
        }

        private static StackLayout HouseRow(Label label, CustomPicker picker)
        {
            // The label column is fixed at 120 wide and the picker column takes the rest of the
            // row.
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
            // Each counter starts at "0"; this Text is the value the tap handlers parse and the
            // Continue handler saves.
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
            // Only the plus sign is enlarged to 30; its vertical options change only when a value
            // is given, as for the TV row.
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
    }
}
