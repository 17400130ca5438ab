/*
 * Builds the payment page's view tree in code: a network status label, a row of four tappable
 * payment-channel tiles, and a scrolling form for date, amount, channel code, payment service,
 * officer name, transaction ID and receipt photo, ending in a send button. InitializeComponent
 * wires the tiles, photo buttons, picker and send button to handlers elsewhere in the class, and
 * small helpers build the repeated pieces from styles in the application resources. The fields
 * keep references to controls so other members can reach them after construction.
 */
namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
	using SellaLor.Statics;
	using SellaLor.Util;
	using Newtonsoft.Json;
	using Plugin.LatestVersion;
	using Rg.Plugins.Popup.Services;
	using System;
	using System.Threading.Tasks;
	using Telerik.XamarinForms.Primitives;
	using Xamarin.Forms;

	public partial class PaidChannelsPage : ContentPage
	{
        private StackLayout stkNetworkStatus;
        private Label lblNetwork;
        private Frame frameCounter;
        private Image imgCounter;
        private Label lblCounter;
        private Frame frameBT;
        private Image imgBankTransfer;
        private Label lblBankTransfer;
        private Frame frameEwallet;
        private Image imgEWallet;
        private Label lblEWallet;
        private Frame frameOutlet;
        private Image imgOutlet;
        private Label lblOutlet;
        private StackLayout stkPaymentData;
        private Label lblPaymentDate;
        private DatePicker dpkDateOfPayment;
        private Label lblPaymentPaidAmount;
        private Entry txtPaymentPaidAmount;
        private StackLayout stkPaidChannelCode;
        private Label lblPaidChannelCode;
        private Entry txtPaidChannelCode;
        private StackLayout stkPaymentPicker;
        private Label lblPaymentServiceList;
        private CustomPicker pickerPaymentService;
        private StackLayout stkLoanOfficer;
        private Label lblLoanOfficerName;
        private Entry txtLoanOfficerName;
        private StackLayout stkPaidTransactionID;
        private Label lblPaidTransactionID;
        private Entry txtPaidTransactionID;
        private StackLayout stkPaidReceiptPhoto;
        private Label lblPaidReceiptPhoto;
        private Image imgPaymentReceiptPhoto;
        private Button btnTakeCamera;
        private Button btnPickPhoto;
        private Button btnSendPaymentData;

        /// <summary>
        /// Each call subscribes Appearing and every handler again, so it should run once. The
        /// channel row has eight star columns alternating 7 and 0.1, and tiles sit in columns 0, 2,
        /// 4 and 6, leaving odd columns as thin gaps; each tile gets 7 of 28.4 parts, about 24.6%
        /// of the width.
        /// </summary>
        private void InitializeComponent()
        {
            Appearing += ContentPage_Appearing;
            BackgroundColor = Color.White;

            lblNetwork = new Label { Text = "", Style = GetStyle("NetworkStatusStyle") };
            stkNetworkStatus = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Children = { lblNetwork }
            };

            var channelGrid = new Grid { RowSpacing = 1, ColumnSpacing = 1 };
            channelGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            for (int column = 0; column < 4; column++)
            {
                channelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
                channelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            }
            channelGrid.Children.Add(CreatePaidChannel("Counter", Counter_Clicked, out frameCounter, out imgCounter, out lblCounter), 0, 0);
            channelGrid.Children.Add(CreatePaidChannel("Bank Transfer", BankTransfer_Clicked, out frameBT, out imgBankTransfer, out lblBankTransfer), 2, 0);
            channelGrid.Children.Add(CreatePaidChannel("EWallet", EWallet_Clicked, out frameEwallet, out imgEWallet, out lblEWallet), 4, 0);
            channelGrid.Children.Add(CreatePaidChannel("Outlet", Outlet_Clicked, out frameOutlet, out imgOutlet, out lblOutlet), 6, 0);

            var separator = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Gray,
                HeightRequest = 0.3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var channelStack = new StackLayout { Children = { channelGrid, separator } };

            lblPaymentDate = CreateInfoLabel();
            dpkDateOfPayment = new DatePicker
            {
                HeightRequest = Device.RuntimePlatform == Device.Android ? 40 : Device.RuntimePlatform == Device.iOS ? 36.5 : -1,
                Margin = new Thickness(15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Format = "dd/MMM/yyyy"
            };
            dpkDateOfPayment.FontSize = Device.GetNamedSize(NamedSize.Small, dpkDateOfPayment);
            var dateFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(5, 0, 5, 3) : new Thickness(0),
                BorderColor = Color.Gray,
                HasShadow = false,
                Content = dpkDateOfPayment
            };
            var dateStack = new StackLayout { Children = { lblPaymentDate, dateFrame } };

            lblPaymentPaidAmount = CreateInfoLabel();
            txtPaymentPaidAmount = CreatePaymentEntry(9, Keyboard.Numeric);
            var amountStack = new StackLayout { Children = { lblPaymentPaidAmount, CreateEntryFrame(txtPaymentPaidAmount) } };

            var paymentGrid = CreateTwoColumnGrid(75);
            paymentGrid.Children.Add(dateStack, 0, 0);
            paymentGrid.Children.Add(amountStack, 2, 0);

            lblPaidChannelCode = CreateInfoLabel();
            txtPaidChannelCode = CreatePaymentEntry(20, Keyboard.Numeric);
            stkPaidChannelCode = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { lblPaidChannelCode, CreateEntryFrame(txtPaidChannelCode) }
            };

            lblPaymentServiceList = CreateInfoLabel();
            pickerPaymentService = new CustomPicker
            {
                HeightRequest = 40,
                Margin = new Thickness(15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            pickerPaymentService.FontSize = Device.GetNamedSize(NamedSize.Small, pickerPaymentService);
            pickerPaymentService.ItemDisplayBinding = new Binding("BankName");
            pickerPaymentService.SetBinding(Picker.ItemsSourceProperty, "PaymentServiceList");
            pickerPaymentService.SetBinding(Picker.SelectedIndexProperty, "SelectedPaymentServiceIndex", BindingMode.TwoWay);
            pickerPaymentService.SelectedIndexChanged += OnPickerPaymentServiceSelectedIndexChanged;
            pickerPaymentService.SetBinding(Picker.SelectedItemProperty, "SelectedPaymentService", BindingMode.TwoWay);
            var pickerFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(5, 8, 5, 5) : new Thickness(0),
                BorderColor = Color.Gray,
                HasShadow = false,
                Content = pickerPaymentService
            };
            stkPaymentPicker = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { lblPaymentServiceList, pickerFrame }
            };

            lblLoanOfficerName = CreateInfoLabel();
            txtLoanOfficerName = CreatePaymentEntry(60, Keyboard.Default);
            stkLoanOfficer = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { lblLoanOfficerName, CreateEntryFrame(txtLoanOfficerName) }
            };

            lblPaidTransactionID = CreateInfoLabel();
            txtPaidTransactionID = CreatePaymentEntry(30, Keyboard.Default);
            stkPaidTransactionID = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { lblPaidTransactionID, CreateEntryFrame(txtPaidTransactionID) }
            };

            lblPaidReceiptPhoto = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Payment Receipt Photo",
                Style = GetStyle("InfoLabel")
            };
            var receiptTitleStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { lblPaidReceiptPhoto }
            };

            imgPaymentReceiptPhoto = new Image
            {
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "CameraBtn.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 160
            };
            var receiptImageStack = new StackLayout { Children = { imgPaymentReceiptPhoto } };

            btnTakeCamera = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                Style = GetStyle("TwoButtonStyle"),
                WidthRequest = 150,
                HeightRequest = 40
            };
            btnTakeCamera.FontSize = Device.GetNamedSize(NamedSize.Micro, btnTakeCamera);
            btnTakeCamera.Clicked += BtnTakeCameraClicked;

            btnPickPhoto = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                Style = GetStyle("TwoButtonStyle"),
                HeightRequest = 40,
                WidthRequest = 150
            };
            btnPickPhoto.FontSize = Device.GetNamedSize(NamedSize.Micro, btnPickPhoto);
            btnPickPhoto.Clicked += BtnPickPhotoClicked;

            var photoButtonStack = new StackLayout { Children = { btnTakeCamera, btnPickPhoto } };

            var photoGrid = CreateTwoColumnGrid(100);
            photoGrid.Children.Add(receiptImageStack, 0, 0);
            photoGrid.Children.Add(photoButtonStack, 2, 0);

            var photoStack = new StackLayout
            {
                Padding = new Thickness(5),
                Children = { photoGrid }
            };

            stkPaidReceiptPhoto = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { receiptTitleStack, photoStack }
            };

            stkPaymentData = new StackLayout
            {
                Children = { paymentGrid, stkPaidChannelCode, stkPaymentPicker, stkLoanOfficer, stkPaidTransactionID, stkPaidReceiptPhoto }
            };

            var paymentSection = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Children = { stkPaymentData }
            };

            btnSendPaymentData = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                Style = GetStyle("TwoButtonStyle"),
                WidthRequest = 200
            };
            btnSendPaymentData.Clicked += SendPaymentDataClicked;

            var mainStack = new StackLayout
            {
                Padding = new Thickness(15, 5, 15, 10),
                Children = { stkNetworkStatus, channelStack, paymentSection, btnSendPaymentData }
            };

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mainStack
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Children = { scrollView }
            };

            Content = rootLayout;
        }

        /// <summary>
        /// The resource dictionary indexer throws when a key is absent, so every style named here
        /// must already be defined in the application resources.
        /// </summary>
        private static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Only the frame gets the single-tap recognizer, so tapping the caption label does
        /// nothing. The image is created without a Source, and the out parameters hand back the
        /// frame, image and label for the caller to keep in fields.
        /// </summary>
        private StackLayout CreatePaidChannel(string text, EventHandler tapped, out Frame frame, out Image image, out Label label)
        {
            image = new Image { HeightRequest = 50, WidthRequest = 50 };

            frame = new Frame { Style = GetStyle("PaidFrame"), Content = image };
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.Tapped += tapped;
            frame.GestureRecognizers.Add(tapGesture);

            label = new Label
            {
                Text = text,
                Style = GetStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            return new StackLayout { Children = { frame, label } };
        }

        /// <summary>
        /// The star widths 4.9, 0.1 and 5 sum to 10, so content in columns 0 and 2 gets 49% and 50%
        /// of the width, with column 1 as a 1% gap.
        /// </summary>
        private static Grid CreateTwoColumnGrid(double rowHeight)
        {
            var grid = new Grid { RowSpacing = 1, ColumnSpacing = 1 };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.9, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            return grid;
        }

        private static Label CreateInfoLabel()
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = GetStyle("InfoLabel")
            };
        }

        /// <summary>
        /// The font size is set after construction because GetNamedSize takes the entry itself;
        /// MaxLength caps how many characters can be entered.
        /// </summary>
        private static Entry CreatePaymentEntry(int maxLength, Keyboard keyboard)
        {
            var entry = new Entry { Margin = new Thickness(15, 0) };
            entry.FontSize = Device.GetNamedSize(NamedSize.Small, entry);
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.VerticalOptions = LayoutOptions.CenterAndExpand;
            entry.Keyboard = keyboard;
            entry.MaxLength = maxLength;
            return entry;
        }

        /// <summary>
        /// HeightRequest and BorderColor are set directly, so they take precedence over any values
        /// the PaidFrame2 style sets for them.
        /// </summary>
        private static Frame CreateEntryFrame(Entry entry)
        {
            return new Frame
            {
                Style = GetStyle("PaidFrame2"),
                HeightRequest = 30,
                BorderColor = Color.Gray,
                Content = entry
            };
        }
    }
}
