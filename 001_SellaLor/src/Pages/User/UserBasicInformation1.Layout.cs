/*
 * Builds the applicant personal-details form entirely in code, so the page needs no XAML file.
 * InitializeComponent stacks label and input rows into a scrolling form and hooks the Appearing,
 * picker, gender-tap, household-photo and Next handlers. The marital, education, state and
 * township pickers bind to properties on the page's binding context. A white loading overlay
 * covering the whole page shows while the context's IsBusy is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SellaLor.Models;
using SellaLor.Util;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBasicInformation1 : ContentPage
    {
        #region Controls
        private StackLayout stkNetworkStatus;
        private Label lblNetwork;
        private Label lblName;
        private Editor txtUserName;
        private Label lblFatherName;
        private Editor txtFatherName;
        private Label lblMaritalStatus;
        private CustomPicker pickerMaritalStatus;
        private Label lblSpouseName;
        private Editor txtSpouseName;
        private Label lblEmail;
        private Editor txtEmail;
        private Label lblGender;
        private Image imgGentlemanTap;
        private Image imgLadyTap;
        private Label lblDOB;
        private DatePicker dpkDateOfBirth;
        private Label lblHighestEdu;
        private CustomPicker pickerHighestEducation;
        private Label lblFullAddress;
        private Label lblResidentialInfo;
        /// <summary>
        /// Items come from the context's State list, shown by state_name; both index and item bind
        /// two-way, and index changes raise OnPickerStateSelectedIndexChanged.
        /// </summary>
        private CustomPicker pickerState;
        /// <summary>
        /// Starts disabled when built, and lists the context's Township items by township_name.
        /// </summary>
        private CustomPicker pickerTownship;
        private Editor txtAddress;
        private Label lblHouseholdList;
        private Image imgHouseHoldPhoto;
        private Button lblNext;
        private AbsoluteLayout Loanding;
        private Label lblLoading;
        #endregion

        #region Public Constructors
        public UserBasicInformation1()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Every key passed here must name a Style in the application resources, since the result
        /// is cast straight to Style.
        /// </summary>
        private static Style FindStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Only visible on iOS, so the underline below each input appears on that platform alone.
        /// </summary>
        private static BoxView CreateGrayLine()
        {
            return new BoxView
            {
                Style = FindStyle("GrayBoxView"),
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
        }

        private static CustomPicker CreatePicker()
        {
            return new CustomPicker
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// The root gets the scroll view first and the overlay second, so the overlay is drawn
        /// above the form.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Applicant Personal Details";
            Appearing += ContentPage_Appearing;

            var form = new StackLayout
            {
                Padding = new Thickness(20),
                Orientation = StackOrientation.Vertical
            };

            // Network status
            lblNetwork = new Label { Text = "", Style = FindStyle("NetworkStatusStyle") };
            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            stkNetworkStatus.Children.Add(lblNetwork);
            form.Children.Add(stkNetworkStatus);

            // Name
            lblName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Name",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            txtUserName = new Editor { Margin = new Thickness(0, -5, 0, -5), Style = FindStyle("UserEditor") };
            var nameInput = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            nameInput.Children.Add(txtUserName);
            nameInput.Children.Add(CreateGrayLine());
            var nameRow = new StackLayout { Padding = new Thickness(0, 5, 0, 0), Orientation = StackOrientation.Horizontal };
            nameRow.Children.Add(lblName);
            nameRow.Children.Add(nameInput);
            form.Children.Add(nameRow);

            // Father name
            lblFatherName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Father Name",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            txtFatherName = new Editor { Margin = new Thickness(0, -5, 0, -5), Style = FindStyle("UserEditor") };
            var fatherInput = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            fatherInput.Children.Add(txtFatherName);
            fatherInput.Children.Add(CreateGrayLine());
            var fatherRow = new StackLayout { Padding = new Thickness(0, 5, 0, 0), Orientation = StackOrientation.Horizontal };
            fatherRow.Children.Add(lblFatherName);
            fatherRow.Children.Add(fatherInput);
            form.Children.Add(fatherRow);

            // Marital status
            lblMaritalStatus = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            pickerMaritalStatus = CreatePicker();
            pickerMaritalStatus.SetBinding(Picker.SelectedIndexProperty, "SelectedMaritalStatusIndex", BindingMode.OneWay);
            pickerMaritalStatus.SelectedIndexChanged += HomeMaritalStatusChanged;
            var maritalInput = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            maritalInput.Children.Add(pickerMaritalStatus);
            var maritalRow = new StackLayout { Margin = new Thickness(0, -5, 0, 0), Orientation = StackOrientation.Horizontal };
            maritalRow.Children.Add(lblMaritalStatus);
            maritalRow.Children.Add(maritalInput);
            form.Children.Add(maritalRow);

            // Spouse name
            lblSpouseName = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Spouse Name",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            txtSpouseName = new Editor
            {
                Margin = new Thickness(0, 0, 0, -5),
                HeightRequest = 40,
                Style = FindStyle("UserEditor"),
                VerticalOptions = LayoutOptions.Start
            };
            var spouseInput = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            spouseInput.Children.Add(txtSpouseName);
            spouseInput.Children.Add(CreateGrayLine());
            var spouseRow = new StackLayout { Padding = new Thickness(0, 10, 0, 0), Orientation = StackOrientation.Horizontal };
            spouseRow.Children.Add(lblSpouseName);
            spouseRow.Children.Add(spouseInput);
            form.Children.Add(spouseRow);

            // Email
            lblEmail = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                Text = "Email",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            txtEmail = new Editor
            {
                Margin = new Thickness(0, 0, 0, -5),
                Style = FindStyle("UserEditor"),
                Keyboard = Keyboard.Email,
                MaxLength = 50,
                VerticalOptions = LayoutOptions.Start
            };
            var emailInput = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            emailInput.Children.Add(txtEmail);
            emailInput.Children.Add(CreateGrayLine());
            var emailRow = new StackLayout { Margin = new Thickness(0, -10, 0, 0), Orientation = StackOrientation.Horizontal };
            emailRow.Children.Add(lblEmail);
            emailRow.Children.Add(emailInput);
            form.Children.Add(emailRow);

            // Gender
            lblGender = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Gender",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            var imgMan = new Image { Source = ImageSource.FromFile("single_man.png"), Style = FindStyle("GenderImg") };
            imgGentlemanTap = new Image { Source = ImageSource.FromFile("check_circle_1.png"), Style = FindStyle("GenderImg") };
            var gentlemanTap = new TapGestureRecognizer();
            gentlemanTap.Tapped += GentlemanTap;
            imgGentlemanTap.GestureRecognizers.Add(gentlemanTap);
            var imgWoman = new Image { Source = ImageSource.FromFile("single_woman.png"), Style = FindStyle("GenderImg") };
            imgLadyTap = new Image { Source = ImageSource.FromFile("check_circle.png"), Style = FindStyle("GenderImg") };
            var ladyTap = new TapGestureRecognizer();
            ladyTap.Tapped += LadyTap;
            imgLadyTap.GestureRecognizers.Add(ladyTap);
            var genderChoices = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 25
            };
            genderChoices.Children.Add(imgMan);
            genderChoices.Children.Add(imgGentlemanTap);
            genderChoices.Children.Add(imgWoman);
            genderChoices.Children.Add(imgLadyTap);
            var genderRow = new StackLayout { Padding = new Thickness(0, 10, 0, 0), Orientation = StackOrientation.Horizontal };
            genderRow.Children.Add(lblGender);
            genderRow.Children.Add(genderChoices);
            form.Children.Add(genderRow);

            // Date of birth
            lblDOB = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Date of Birth",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            dpkDateOfBirth = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand, Format = "dd/MMM/yyyy" };
            var dobInput = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            dobInput.Children.Add(dpkDateOfBirth);
            dobInput.Children.Add(CreateGrayLine());
            var dobRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            dobRow.Children.Add(lblDOB);
            dobRow.Children.Add(dobInput);
            form.Children.Add(dobRow);

            // Highest education
            lblHighestEdu = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Highest Education",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            pickerHighestEducation = CreatePicker();
            pickerHighestEducation.Title = "Your Heighest Eudcation";
            pickerHighestEducation.SetBinding(Picker.SelectedIndexProperty, "SelectedHighestEduIndex");
            pickerHighestEducation.SetBinding(Picker.SelectedItemProperty, "SelectedHighestEdu", BindingMode.TwoWay);
            var eduPickerHolder = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            eduPickerHolder.Children.Add(pickerHighestEducation);
            var eduInput = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            eduInput.Children.Add(eduPickerHolder);
            var eduRow = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            eduRow.Children.Add(lblHighestEdu);
            eduRow.Children.Add(eduInput);
            form.Children.Add(eduRow);

            form.Children.Add(new StackLayout { HeightRequest = 10 });

            // Full address header
            lblFullAddress = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Full Address",
                VerticalOptions = LayoutOptions.EndAndExpand,
                Style = FindStyle("InfoLabel")
            };
            var addressHeader = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            addressHeader.Children.Add(lblFullAddress);
            form.Children.Add(addressHeader);

            // State / division
            lblResidentialInfo = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Residential Info",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            pickerState = CreatePicker();
            pickerState.Title = "Division/State";
            pickerState.ItemDisplayBinding = new Binding("state_name");
            pickerState.SetBinding(Picker.ItemsSourceProperty, "State");
            pickerState.SetBinding(Picker.SelectedIndexProperty, "selectedStateIndex", BindingMode.TwoWay);
            pickerState.SelectedIndexChanged += OnPickerStateSelectedIndexChanged;
            pickerState.SetBinding(Picker.SelectedItemProperty, "SelectedState", BindingMode.TwoWay);
            var stateInput = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            stateInput.Children.Add(pickerState);
            var stateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            stateRow.Children.Add(lblResidentialInfo);
            stateRow.Children.Add(stateInput);
            form.Children.Add(stateRow);

            // Township
            var townshipSpacer = new Label
            {
                HeightRequest = 30,
                Text = "   ",
                TextColor = Color.Black,
                WidthRequest = 120
            };
            pickerTownship = CreatePicker();
            pickerTownship.Title = "Township";
            pickerTownship.IsEnabled = false;
            pickerTownship.ItemDisplayBinding = new Binding("township_name");
            pickerTownship.SetBinding(Picker.ItemsSourceProperty, "Township");
            pickerTownship.SetBinding(Picker.SelectedIndexProperty, "SelectedTownshipIndex");
            pickerTownship.SetBinding(Picker.SelectedItemProperty, "SelectedTownship", BindingMode.TwoWay);
            var townshipInput = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            townshipInput.Children.Add(pickerTownship);
            var townshipRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            townshipRow.Children.Add(townshipSpacer);
            townshipRow.Children.Add(townshipInput);
            form.Children.Add(townshipRow);

            // Address
            var addressSpacer = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Text = "   ",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };
            txtAddress = new Editor { Style = FindStyle("AddressEditor"), Placeholder = "Address" };
            var addressInput = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            addressInput.Children.Add(txtAddress);
            addressInput.Children.Add(CreateGrayLine());
            var addressRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            addressRow.Children.Add(addressSpacer);
            addressRow.Children.Add(addressInput);
            form.Children.Add(addressRow);

            // Household photo
            lblHouseholdList = new Label
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Household List",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 200,
                Style = FindStyle("InfoLabel")
            };
            imgHouseHoldPhoto = new Image
            {
                HeightRequest = 100,
                Source = ImageSource.FromFile("CameraBtn"),
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 150
            };
            var householdTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            householdTap.Tapped += btnHousehold_Clicked;
            imgHouseHoldPhoto.GestureRecognizers.Add(householdTap);
            var householdRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            householdRow.Children.Add(lblHouseholdList);
            householdRow.Children.Add(imgHouseHoldPhoto);
            form.Children.Add(householdRow);

            // Next button
            lblNext = new Button
            {
                Margin = new Thickness(10, 5, 10, 0),
                CornerRadius = 20,
                Text = "Next",
                WidthRequest = 200,
                Style = FindStyle("NextButtonStyle")
            };
            lblNext.Clicked += btnNext_Clicked;
            form.Children.Add(lblNext);

            var scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = form
            };
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            // Loading overlay
            var indicator = new ActivityIndicator { IsRunning = true, IsVisible = true };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            lblLoading = new Label { Text = "Loading...", Style = FindStyle("LoadingStyle") };
            var loadingContent = new StackLayout { Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(loadingContent, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(loadingContent, AbsoluteLayoutFlags.All);
            loadingContent.Children.Add(indicator);
            loadingContent.Children.Add(lblLoading);

            Loanding = new AbsoluteLayout { BackgroundColor = Color.White };
            AbsoluteLayout.SetLayoutBounds(Loanding, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loanding, AbsoluteLayoutFlags.All);
            Loanding.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Loanding.Children.Add(loadingContent);

            var root = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(scroll);
            root.Children.Add(Loanding);

            Content = root;
        }
        #endregion
    }
}
