/*
 * Builds the additional-information page in code. A scrolling form holds network status, a detail
 * frame, a picker with name and description entries, a photo tap target, an add button and a
 * document list; a submit bar sits below it and a loading overlay covers both. The picker, list
 * and overlay bind to AdditionalList, SendAdditionalInfoList and IsBusy on the binding context.
 */
using SellaLor.Statics;
using SellaLor.Util;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalInfoPage : ContentPage
    {
        StackLayout stkNetworkStatus;
        Label lblNetwork;
        Label lblTitleLabel;
        Label lblTitle;
        Label lblDetailLabel;
        Label lblMessage;
        Label lblAdditonInfoTitleLabel;
        CustomPicker pickerAdditional;
        StackLayout stkText;
        Label lblName;
        Frame stkTitleText;
        Entry txtTitleText;
        Frame stkTitleDescription;
        Entry txtTitleDescription;
        StackLayout stkPhoto;
        Image imgAddPhoto;
        StackLayout stkLblAddPhoto;
        Label lblAddPhoto;
        StackLayout stkAddNew;
        Button btnAdd;
        StackLayout stkAddInfoGrid;
        Label labelNo;
        Label labelImage;
        Label labelInformation;
        Label labelAction;
        ListView SendAddInfo;
        Button btnSubmit;
        AbsoluteLayout Loading;
        Label lblLoading;

        public AdditionalInfoPage()
        {
            InitializeComponent();
        }

        #region Layout
        /// <summary>
        /// Loading is added to root last so it draws above the scroll view (top 90%) and the submit
        /// bar (bottom 10%) whenever IsBusy is true.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            Appearing += ContentPage_Appearing;
            BackgroundColor = Color.White;

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 0.9));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            var stkContent = new StackLayout { Padding = new Thickness(10, 10) };

            // network status
            lblNetwork = new Label { Style = (Style)resources["NetworkStatusStyle"] };
            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            stkNetworkStatus.Children.Add(lblNetwork);
            stkContent.Children.Add(stkNetworkStatus);

            // detail frame
            var frameDetail = new Frame
            {
                Style = (Style)resources["ListFrame"],
                Margin = new Thickness(4, 5, 4, 5),
                Padding = new Thickness(10, 10, 10, 10),
                CornerRadius = 5,
                HasShadow = true
            };
            var stkDetail = new StackLayout();

            lblTitleLabel = new Label { FontAttributes = FontAttributes.Bold };
            lblTitleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var stkTitleLabel = new StackLayout();
            stkTitleLabel.Children.Add(lblTitleLabel);
            stkDetail.Children.Add(stkTitleLabel);

            lblTitle = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Please resend the following information",
                TextColor = Color.Black
            };
            var stkTitle = new StackLayout { Padding = new Thickness(15, 0, 0, 0) };
            stkTitle.Children.Add(lblTitle);
            stkDetail.Children.Add(stkTitle);

            var boxLine = new BoxView
            {
                Style = (Style)resources["GrayBoxView"],
                Color = Color.LightGray
            };
            stkDetail.Children.Add(boxLine);

            lblDetailLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = "Detail Description"
            };
            lblDetailLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var stkDetailLabel = new StackLayout();
            stkDetailLabel.Children.Add(lblDetailLabel);
            stkDetail.Children.Add(stkDetailLabel);

            lblMessage = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Message",
                TextColor = Color.Black
            };
            var stkMessage = new StackLayout { Padding = new Thickness(15, 0, 0, 0) };
            stkMessage.Children.Add(lblMessage);
            stkDetail.Children.Add(stkMessage);

            frameDetail.Content = stkDetail;
            stkContent.Children.Add(frameDetail);

            // additional information frame
            var frameAdditional = new Frame
            {
                Style = (Style)resources["ListFrame"],
                Margin = new Thickness(4, 5, 4, 5),
                Padding = new Thickness(10, 10, 10, 10),
                HasShadow = true,
                CornerRadius = 5
            };
            var stkAdditional = new StackLayout();

            lblAdditonInfoTitleLabel = new Label { FontAttributes = FontAttributes.Bold };
            lblAdditonInfoTitleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var stkAdditonInfoTitle = new StackLayout();
            stkAdditonInfoTitle.Children.Add(lblAdditonInfoTitleLabel);
            stkAdditional.Children.Add(stkAdditonInfoTitle);

            pickerAdditional = new CustomPicker
            {
                FontFamily = "Avenir-Light",
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            pickerAdditional.ItemDisplayBinding = new Binding("Description");
            pickerAdditional.SetBinding(Picker.ItemsSourceProperty, "AdditionalList");
            pickerAdditional.SetBinding(Picker.SelectedIndexProperty, "SelectedAdditionalListIndex", BindingMode.TwoWay);
            pickerAdditional.SelectedIndexChanged += OnPickerAdditionInfoSelectedIndexChanged;
            pickerAdditional.SetBinding(Picker.SelectedItemProperty, "SelectedAdditionalList", BindingMode.TwoWay);

            var stkPickerInner = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
            stkPickerInner.Children.Add(pickerAdditional);
            var stkPickerMiddle = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkPickerMiddle.Children.Add(stkPickerInner);
            var stkPicker = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            stkPicker.Children.Add(stkPickerMiddle);
            stkAdditional.Children.Add(stkPicker);

            var stkInput = new StackLayout { Padding = new Thickness(0, 5, 0, 0) };

            stkText = new StackLayout { Orientation = StackOrientation.Vertical };

            lblName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Name",
                Style = (Style)resources["InfoLabel"]
            };
            stkText.Children.Add(lblName);

            txtTitleText = new Entry
            {
                Margin = new Thickness(15, 3),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Name...",
                MaxLength = 60
            };
            stkTitleText = new Frame
            {
                Margin = new Thickness(0, 3, 0, 0),
                Padding = new Thickness(0),
                BorderColor = Color.Gray,
                HasShadow = false,
                Content = txtTitleText
            };
            stkText.Children.Add(stkTitleText);

            txtTitleDescription = new Entry
            {
                Margin = new Thickness(15, 3),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MaxLength = 150,
                Placeholder = "Name"
            };
            stkTitleDescription = new Frame
            {
                Margin = new Thickness(0, 3, 0, 0),
                Padding = new Thickness(0),
                BorderColor = Color.Gray,
                HasShadow = false,
                Content = txtTitleDescription
            };
            stkText.Children.Add(stkTitleDescription);
            stkInput.Children.Add(stkText);

            stkPhoto = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };

            imgAddPhoto = new Image
            {
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "CameraBtn.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 160
            };
            var tapAddPhoto = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapAddPhoto.Tapped += btnAddPhotoCamera_Clicked;
            imgAddPhoto.GestureRecognizers.Add(tapAddPhoto);
            stkPhoto.Children.Add(imgAddPhoto);

            lblAddPhoto = new Label
            {
                Text = "NRC Photo",
                Style = (Style)resources["InfoLabel"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 150
            };
            stkLblAddPhoto = new StackLayout();
            stkLblAddPhoto.Children.Add(lblAddPhoto);
            stkPhoto.Children.Add(stkLblAddPhoto);
            stkInput.Children.Add(stkPhoto);
            stkAdditional.Children.Add(stkInput);

            btnAdd = new Button
            {
                BackgroundColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 20,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                FontFamily = (string)resources["AvenirLight"]
            };
            btnAdd.SetDynamicResource(Button.BorderColorProperty, "ActivityIndicatorColor");
            btnAdd.Clicked += btnAddToList_Clicked;
            stkAddNew = new StackLayout();
            stkAddNew.Children.Add(btnAdd);
            stkAdditional.Children.Add(stkAddNew);

            frameAdditional.Content = stkAdditional;
            stkContent.Children.Add(frameAdditional);

            // document list
            stkAddInfoGrid = new StackLayout();

            var lblDocumentLists = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Document Lists"
            };
            stkAddInfoGrid.Children.Add(lblDocumentLists);

            var gridHeader = new Grid
            {
                Padding = new Thickness(0, 0, 0, -5),
                ColumnSpacing = 1,
                RowSpacing = 30
            };
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = 30 });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.7, GridUnitType.Star) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.5, GridUnitType.Star) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            Label CreateHeaderLabel(string text) => new Label
            {
                FontSize = 13,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };

            void AddHeaderCell(Label label, int column)
            {
                var cell = new StackLayout { Orientation = StackOrientation.Horizontal };
                cell.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
                cell.Children.Add(label);
                gridHeader.Children.Add(cell, column, 0);
            }

            labelNo = CreateHeaderLabel("No");
            AddHeaderCell(labelNo, 0);
            labelImage = CreateHeaderLabel("Photo");
            AddHeaderCell(labelImage, 1);
            labelInformation = CreateHeaderLabel("Information");
            AddHeaderCell(labelInformation, 2);
            labelAction = CreateHeaderLabel("Action");
            AddHeaderCell(labelAction, 3);

            var stkHeader = new StackLayout { Margin = new Thickness(5, 0, 5, 5) };
            stkHeader.Children.Add(gridHeader);
            stkAddInfoGrid.Children.Add(stkHeader);

            SendAddInfo = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.Default
            };
            SendAddInfo.SetBinding(ListView.ItemsSourceProperty, "SendAdditionalInfoList");
            SendAddInfo.ItemTemplate = new DataTemplate(LoadDataTemplate);

            var stkList = new StackLayout { Margin = new Thickness(5, -10, 5, 10) };
            stkList.Children.Add(SendAddInfo);
            stkAddInfoGrid.Children.Add(stkList);
            stkContent.Children.Add(stkAddInfoGrid);

            scrollView.Content = stkContent;
            root.Children.Add(scrollView);

            // submit
            var stkSubmit = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(stkSubmit, new Rectangle(0, 1, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(stkSubmit, AbsoluteLayoutFlags.All);

            btnSubmit = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                WidthRequest = 200,
                Style = (Style)resources["NextButtonStyle"]
            };
            btnSubmit.Clicked += btnSubmit_Clicked;
            stkSubmit.Children.Add(btnSubmit);
            root.Children.Add(stkSubmit);

            // loading
            Loading = new AbsoluteLayout { BackgroundColor = Color.White };
            AbsoluteLayout.SetLayoutBounds(Loading, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loading, AbsoluteLayoutFlags.All);
            Loading.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var stkLoading = new StackLayout { Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(stkLoading, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(stkLoading, AbsoluteLayoutFlags.All);

            var indicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            stkLoading.Children.Add(indicator);

            lblLoading = new Label
            {
                Text = "Loading...",
                Style = (Style)resources["NetworkStatusStyle"]
            };
            stkLoading.Children.Add(lblLoading);

            Loading.Children.Add(stkLoading);
            root.Children.Add(Loading);

            Content = root;
        }
        #endregion
    }
}
