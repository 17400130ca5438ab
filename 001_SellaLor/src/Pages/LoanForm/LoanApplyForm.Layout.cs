/*
 * Builds the employment step of the loan application page in code rather than XAML. It stacks a
 * network status line, a QR payslip scan, a company search with enrollment, join date and salary
 * rows, then designation, state, township and address rows. An upload-requirements list and a Next
 * button follow. Inputs bind to view-model paths, and taps, text changes and picker selections are
 * wired to the page's handlers.
 */
using dotMorten.Xamarin.Forms;
using SellaLor.Converters;
using SellaLor.Util;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyForm : ContentPage
    {
        private StackLayout stkNetworkStatus;
        private Label lblNetwork;
        private StackLayout stackEmp;
        private Image imgScanQRcodeCamera;
        private Label txtQRstatus;
        private StackLayout stackQRdata;
        private Label lblOr;
        private AutoSuggestBox txtCompanyName;
        private Label lblEnrollNo;
        /// <summary>
        /// Numeric keyboard, capped at six characters.
        /// </summary>
        private Editor txtEnrollNo;
        private Label lblJoinedOn;
        private DatePicker txtDateOfJoin;
        private Label lblSalary;
        private Editor txtSalary;
        private Label lblDesignation1;
        private Editor txtCurrentDesignation;
        private Label lblCompanyAddress;
        private StackLayout stackAddress;
        private Label lblState;
        private CustomPicker pickerState;
        private Label lblTownship;
        /// <summary>
        /// Starts disabled; its items bind to "Township".
        /// </summary>
        private CustomPicker pickerTownship;
        private Label lblAddress;
        private Editor txtCompanyAddress;
        private Label lblUploadRequirement1;
        /// <summary>
        /// Created empty with no children.
        /// </summary>
        private StackLayout stkEligibleRuleList;
        private Button btnNext1;

        private static Style FindStyle(string key)
        {
            // The cast fails if the resource under this key is not a Style.
            return (Style)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            bool onIOS = Device.RuntimePlatform == Device.iOS;
            double smallFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Page resources
            var commonButtonStyle = new Style(typeof(Telerik.XamarinForms.Input.RadButton));
            commonButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Accent });
            commonButtonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            commonButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            commonButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 0d });
            commonButtonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Transparent });
            var borderThickness = new OnPlatform<double>();
            borderThickness.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "-1" });
            commonButtonStyle.Setters.Add(new Setter { Property = Telerik.XamarinForms.Input.RadButton.BorderThicknessProperty, Value = borderThickness });

            var resources = new ResourceDictionary();
            resources.Add("NameToAbbreviationConverter", new NameToAbbreviationConverter());
            resources.Add("CommonButtonStyle", commonButtonStyle);
            Resources = resources;

            Appearing += ContentPage_Appearing;

            // Network status
            lblNetwork = new Label
            {
                Text = "",
                Style = FindStyle("NetworkStatusStyle")
            };
            stkNetworkStatus = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stkNetworkStatus.Children.Add(lblNetwork);

            // QR code scan
            imgScanQRcodeCamera = new Image
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "qr_code_scan.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 100
            };
            var scanTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            scanTap.Tapped += btnScanQRcodeCamera_Clicked;
            imgScanQRcodeCamera.GestureRecognizers.Add(scanTap);

            txtQRstatus = new Label
            {
                FontSize = smallFont,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Scan your QRCode Payslip Here!",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtQRstatus.SetDynamicResource(Label.TextColorProperty, "BoxViewColor");

            var stackScan = new StackLayout
            {
                Padding = new Thickness(20, 5, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            stackScan.Children.Add(imgScanQRcodeCamera);
            stackScan.Children.Add(txtQRstatus);

            // Company search
            lblOr = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "OR",
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            txtCompanyName = new AutoSuggestBox
            {
                Margin = new Thickness(10, 0),
                PlaceholderText = "Search by Company Name...",
                DisplayMemberPath = "CompanyName",
                TextMemberPath = "CompanyName",
                HeightRequest = 40
            };
            txtCompanyName.SetBinding(AutoSuggestBox.ItemsSourceProperty, new Binding("PublicCompanyModelList"));
            txtCompanyName.QuerySubmitted += SuggestBox_QuerySubmitted;
            txtCompanyName.TextChanged += SuggestBox_TextChanged;

            var frameCompany = new Frame
            {
                Padding = new Thickness(5, 0, 5, 0),
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = Color.Silver,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = onIOS || Device.RuntimePlatform == Device.Android ? 20f : 0f,
                Content = txtCompanyName
            };

            // Enrollment number
            lblEnrollNo = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Enrollment No",
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var stackEnrollLabel = new StackLayout { WidthRequest = 120 };
            stackEnrollLabel.Children.Add(lblEnrollNo);

            txtEnrollNo = new Editor
            {
                Style = FindStyle("AllEditor"),
                Keyboard = Keyboard.Numeric,
                MaxLength = 6
            };
            txtEnrollNo.SetBinding(Editor.TextProperty, "EnrollNumber", BindingMode.TwoWay);
            txtEnrollNo.TextChanged += Editor_TextChanged;

            var stackEnrollValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stackEnrollValue.Children.Add(txtEnrollNo);
            stackEnrollValue.Children.Add(new BoxView { Style = FindStyle("GrayBoxView"), IsVisible = onIOS });

            var stackEnroll = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            stackEnroll.Children.Add(stackEnrollLabel);
            stackEnroll.Children.Add(stackEnrollValue);

            // Joined date
            lblJoinedOn = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Joined on",
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var stackJoinedLabel = new StackLayout { WidthRequest = 120 };
            stackJoinedLabel.Children.Add(lblJoinedOn);

            txtDateOfJoin = new DatePicker
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker)),
                Format = "dd/MMM/yyyy",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var stackJoinedValue = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            stackJoinedValue.Children.Add(txtDateOfJoin);
            stackJoinedValue.Children.Add(new BoxView { Style = FindStyle("GrayBoxView"), IsVisible = onIOS });

            var stackJoined = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            stackJoined.Children.Add(stackJoinedLabel);
            stackJoined.Children.Add(stackJoinedValue);

            // Salary
            lblSalary = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Salary",
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var stackSalaryLabel = new StackLayout { WidthRequest = 120 };
            stackSalaryLabel.Children.Add(lblSalary);

            txtSalary = new Editor
            {
                Style = FindStyle("EntryEditor"),
                Keyboard = Keyboard.Numeric
            };
            txtSalary.SetBinding(Editor.TextProperty, "LoanApplyModel.Salary", BindingMode.TwoWay);
            txtSalary.TextChanged += Editor_TextChanged;

            var stackSalaryValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stackSalaryValue.Children.Add(txtSalary);
            stackSalaryValue.Children.Add(new BoxView { Style = FindStyle("GrayBoxView"), IsVisible = onIOS });

            var stackSalary = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            stackSalary.Children.Add(stackSalaryLabel);
            stackSalary.Children.Add(stackSalaryValue);

            stackQRdata = new StackLayout();
            stackQRdata.Children.Add(lblOr);
            stackQRdata.Children.Add(frameCompany);
            stackQRdata.Children.Add(stackEnroll);
            stackQRdata.Children.Add(stackJoined);
            stackQRdata.Children.Add(stackSalary);

            // Designation
            lblDesignation1 = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Designation",
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var stackDesignationLabel = new StackLayout { WidthRequest = 120 };
            stackDesignationLabel.Children.Add(lblDesignation1);

            txtCurrentDesignation = new Editor
            {
                Style = FindStyle("AllEditor"),
                MaxLength = 100
            };
            txtCurrentDesignation.SetBinding(Editor.TextProperty, "LoanApplyModel.jobname");

            var stackDesignationValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stackDesignationValue.Children.Add(txtCurrentDesignation);
            stackDesignationValue.Children.Add(new BoxView { Style = FindStyle("GrayBoxView"), IsVisible = onIOS });

            var stackDesignation = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            stackDesignation.Children.Add(stackDesignationLabel);
            stackDesignation.Children.Add(stackDesignationValue);

            // Company address heading
            lblCompanyAddress = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Company Address",
                FontAttributes = FontAttributes.Bold,
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.Start
            };
            var stackCompanyAddressLabel = new StackLayout
            {
                WidthRequest = 120,
                Margin = new Thickness(0, 7, 0, 0)
            };
            stackCompanyAddressLabel.Children.Add(lblCompanyAddress);

            // State
            lblState = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "State  ",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                Style = FindStyle("InfoLabel")
            };

            pickerState = new CustomPicker
            {
                Title = "Division/State",
                HeightRequest = 45,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("state_name")
            };
            pickerState.SetBinding(Picker.ItemsSourceProperty, "State");
            pickerState.SetBinding(Picker.SelectedIndexProperty, "selectedStateIndex", BindingMode.TwoWay);
            pickerState.SelectedIndexChanged += OnPickerStateSelectedIndexChanged;
            pickerState.SetBinding(Picker.SelectedItemProperty, "SelectedState", BindingMode.TwoWay);

            var stackStateValue = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            stackStateValue.Children.Add(pickerState);

            var stackState = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackState.Children.Add(lblState);
            stackState.Children.Add(stackStateValue);

            // Township
            lblTownship = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Township",
                WidthRequest = 120,
                Style = FindStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            pickerTownship = new CustomPicker
            {
                Title = "Township",
                HeightRequest = 45,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                ItemDisplayBinding = new Binding("township_name")
            };
            pickerTownship.SetBinding(Picker.ItemsSourceProperty, "Township");
            pickerTownship.SetBinding(Picker.SelectedIndexProperty, "SelectedTownshipIndex");
            pickerTownship.SetBinding(Picker.SelectedItemProperty, "SelectedTownship", BindingMode.TwoWay);

            var stackTownshipValue = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            stackTownshipValue.Children.Add(pickerTownship);

            var stackTownship = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackTownship.Children.Add(lblTownship);
            stackTownship.Children.Add(stackTownshipValue);

            // Address
            lblAddress = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "CompanyAddress",
                WidthRequest = 120,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = FindStyle("InfoLabel")
            };

            txtCompanyAddress = new Editor
            {
                Style = FindStyle("AddressEditor")
            };

            var stackAddressValue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stackAddressValue.Children.Add(txtCompanyAddress);
            stackAddressValue.Children.Add(new BoxView { Style = FindStyle("GrayBoxView"), IsVisible = onIOS });

            var stackAddressRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackAddressRow.Children.Add(lblAddress);
            stackAddressRow.Children.Add(stackAddressValue);

            stackAddress = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 20),
                Orientation = StackOrientation.Vertical
            };
            stackAddress.Children.Add(stackState);
            stackAddress.Children.Add(stackTownship);
            stackAddress.Children.Add(stackAddressRow);

            // Upload requirements
            lblUploadRequirement1 = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Upload requirements",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            stkEligibleRuleList = new StackLayout
            {
                Padding = new Thickness(1),
                Orientation = StackOrientation.Vertical
            };

            stackEmp = new StackLayout();
            stackEmp.Children.Add(stackScan);
            stackEmp.Children.Add(stackQRdata);
            stackEmp.Children.Add(stackDesignation);
            stackEmp.Children.Add(stackCompanyAddressLabel);
            stackEmp.Children.Add(stackAddress);
            stackEmp.Children.Add(lblUploadRequirement1);
            stackEmp.Children.Add(stkEligibleRuleList);

            // Next button
            btnNext1 = new Button
            {
                Margin = new Thickness(10, 5, 10, 0),
                Text = "Next",
                WidthRequest = 200,
                Style = FindStyle("NextButtonStyle")
            };
            btnNext1.Clicked += btnContinueEmp_Clicked;

            var stackForm = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Vertical
            };
            stackForm.Children.Add(stkNetworkStatus);
            stackForm.Children.Add(stackEmp);
            stackForm.Children.Add(btnNext1);

            var formFrame = new Frame
            {
                Style = FindStyle("FormFrame"),
                Content = stackForm
            };

            var scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = formFrame
            };
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(scroll);

            Content = root;
        }
    }
}
