/*
 * Builds the family-member loan form page in code: input rows for member details and NRC parts, an
 * add button, a list grouped by FamilyMemberType, a next button, and a loading overlay shown while
 * IsBusy. Styles and templates come from the lookup helper.
 */
using SellaLor.Models;
using SellaLor.Pages;
using SellaLor.Statics;
using SellaLor.Util;
using System.Linq;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMemberInfoPage : ContentPage
    {
        public FamilyMemberInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Page Resources must be assigned before the list view reads its item and group header
        /// templates, which only this dictionary holds.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "ListViewItemTemplate", new DataTemplate(CreateFamilyMemberCell) },
                { "ListViewGroupHeaderTemplate", new DataTemplate(new GroupHeaderTemplate().LoadDataTemplate) }
            };
            Appearing += ContentPage_Appearing;

            var rootLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            var formFrame = new Frame { Style = FindStaticResource<Style>("FormFrame") };

            var formStack = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Vertical
            };

            // Network status
            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            lblNetwork = new Label
            {
                Text = "",
                Style = FindStaticResource<Style>("NetworkStatusStyle")
            };
            stkNetworkStatus.Children.Add(lblNetwork);
            formStack.Children.Add(stkNetworkStatus);

            var fieldsStack = new StackLayout { Orientation = StackOrientation.Vertical };

            // Name
            var nameRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblName = new Label
            {
                Text = "Name",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            nameRow.Children.Add(lblName);
            var nameInput = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFamilyMemberName = new Editor
            {
                Margin = new Thickness(0, -5, 0, -5),
                Style = FindStaticResource<Style>("UserEditor")
            };
            nameInput.Children.Add(txtFamilyMemberName);
            nameInput.Children.Add(CreateUnderline());
            nameRow.Children.Add(nameInput);
            fieldsStack.Children.Add(nameRow);

            // Gender
            var genderRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            var genderLabelStack = new StackLayout { Padding = new Thickness(0, 5, 0, 0) };
            lblGender = new Label
            {
                HeightRequest = 30,
                Text = "Gender",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            genderLabelStack.Children.Add(lblGender);
            genderRow.Children.Add(genderLabelStack);

            var genderChoice = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            genderChoice.Children.Add(new Image
            {
                Source = "single_man.png",
                Style = FindStaticResource<Style>("GenderImg")
            });
            imgGentlemanTap = new Image
            {
                Margin = new Thickness(10, 0, 10, 0),
                Source = "check_circle_1.png",
                Style = FindStaticResource<Style>("GenderImg")
            };
            var gentlemanTapRecognizer = new TapGestureRecognizer();
            gentlemanTapRecognizer.Tapped += GentlemanTap;
            imgGentlemanTap.GestureRecognizers.Add(gentlemanTapRecognizer);
            genderChoice.Children.Add(imgGentlemanTap);
            genderChoice.Children.Add(new Image
            {
                Source = "single_woman.png",
                Style = FindStaticResource<Style>("GenderImg")
            });
            imgLadyTap = new Image
            {
                Margin = new Thickness(10, 0, 10, 0),
                Source = "check_circle.png",
                Style = FindStaticResource<Style>("GenderImg")
            };
            var ladyTapRecognizer = new TapGestureRecognizer();
            ladyTapRecognizer.Tapped += LadyTap;
            imgLadyTap.GestureRecognizers.Add(ladyTapRecognizer);
            genderChoice.Children.Add(imgLadyTap);
            genderRow.Children.Add(genderChoice);
            fieldsStack.Children.Add(genderRow);

            // Date of birth
            var dobRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblDOB = new Label
            {
                HeightRequest = 30,
                Text = "Date of Birth",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            dobRow.Children.Add(lblDOB);
            var dobInput = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            dpkDateOfBirth = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MMM/yyyy"
            };
            dobInput.Children.Add(dpkDateOfBirth);
            dobRow.Children.Add(dobInput);
            fieldsStack.Children.Add(dobRow);

            // NRC caption
            var nrcCaptionRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblNIRC = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "NIRC",
                Style = FindStaticResource<Style>("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nrcCaptionRow.Children.Add(lblNIRC);
            fieldsStack.Children.Add(nrcCaptionRow);

            // NRC parts
            var nrcRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };

            var nrcStateStack = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            pickerNrcState = new CustomPicker { HeightRequest = 40 };
            pickerNrcState.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedNrcStateIndex", BindingMode.TwoWay));
            pickerNrcState.SelectedIndexChanged += OnPickerNrcStateSelectedIndexChanged;
            pickerNrcState.WidthRequest = 20;
            for (int state = 1; state <= 14; state++)
            {
                pickerNrcState.Items.Add(state.ToString());
            }
            nrcStateStack.Children.Add(pickerNrcState);
            lblNrcState = CreateHiddenInfoLabel("State", 50);
            nrcStateStack.Children.Add(lblNrcState);
            nrcRow.Children.Add(nrcStateStack);

            var nrcTownshipStack = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            pickerNrcTownship = new CustomPicker
            {
                HeightRequest = 40,
                IsEnabled = false,
                ItemDisplayBinding = new Binding("nrc_township_code")
            };
            pickerNrcTownship.SetBinding(Picker.ItemsSourceProperty, new Binding("Nrc"));
            pickerNrcTownship.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedNrcTownshipIndex", BindingMode.TwoWay));
            pickerNrcTownship.SelectedIndexChanged += OnPickerNrcTownshipSelectedIndexChanged;
            pickerNrcTownship.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedNrcTownship", BindingMode.TwoWay));
            pickerNrcTownship.WidthRequest = 50;
            nrcTownshipStack.Children.Add(pickerNrcTownship);
            lblNrcTownship = CreateHiddenInfoLabel("Township", 65);
            nrcTownshipStack.Children.Add(lblNrcTownship);
            nrcRow.Children.Add(nrcTownshipStack);

            var nrcStatusStack = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            pickerNrcStatus = new CustomPicker { HeightRequest = 40 };
            pickerNrcStatus.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedNrcStatusIndex", BindingMode.TwoWay));
            pickerNrcStatus.SelectedIndexChanged += OnPickerNrcStatusSelectedIndexChanged;
            pickerNrcStatus.WidthRequest = 40;
            pickerNrcStatus.SelectedIndex = 0;
            nrcStatusStack.Children.Add(pickerNrcStatus);
            lblNrcStatus = CreateHiddenInfoLabel("Status", 60);
            nrcStatusStack.Children.Add(lblNrcStatus);
            nrcRow.Children.Add(nrcStatusStack);

            var nrcNumberStack = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            txtNrcNo = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Keyboard = Keyboard.Numeric,
                MaxLength = 6
            };
            txtNrcNo.TextChanged += Entry_TextChanged;
            nrcNumberStack.Children.Add(txtNrcNo);
            nrcNumberStack.Children.Add(new BoxView
            {
                Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, -3.5) : new Thickness(0),
                Style = FindStaticResource<Style>("GrayBoxView")
            });
            lblNrcSerial = CreateHiddenInfoLabel("Serial", 50);
            nrcNumberStack.Children.Add(lblNrcSerial);
            nrcRow.Children.Add(nrcNumberStack);
            fieldsStack.Children.Add(nrcRow);

            // Economic relation
            var economicRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            lblEconomicRelation = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 45,
                Text = "Economic Relation",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            economicRow.Children.Add(lblEconomicRelation);
            var economicInput = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            pickerEconomicRelation = new CustomPicker
            {
                Title = "Economic Relation",
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            pickerEconomicRelation.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedEconomicRelationIndex"));
            pickerEconomicRelation.SelectedIndexChanged += OnPickerEconomicRelationSelectedIndexChanged;
            pickerEconomicRelation.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedEconomicRelation", BindingMode.TwoWay));
            economicInput.Children.Add(pickerEconomicRelation);
            economicRow.Children.Add(economicInput);
            fieldsStack.Children.Add(economicRow);

            // Occupation
            var occupationRow = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblOccupation = new Label
            {
                Text = "Occupation",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            occupationRow.Children.Add(lblOccupation);
            var occupationInput = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFamilyMemberOccupation = new Editor
            {
                Margin = new Thickness(0, -5, 0, -5),
                Style = FindStaticResource<Style>("UserEditor")
            };
            occupationInput.Children.Add(txtFamilyMemberOccupation);
            occupationInput.Children.Add(CreateUnderline());
            occupationRow.Children.Add(occupationInput);
            fieldsStack.Children.Add(occupationRow);

            // Relationship
            var relationshipRow = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblRelationship = new Label
            {
                Text = "Relationship",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            relationshipRow.Children.Add(lblRelationship);
            var relationshipInput = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFamilyMemberRelationship = new Editor
            {
                Margin = new Thickness(0, -5, 0, -5),
                Style = FindStaticResource<Style>("UserEditor")
            };
            relationshipInput.Children.Add(txtFamilyMemberRelationship);
            relationshipInput.Children.Add(CreateUnderline());
            relationshipRow.Children.Add(relationshipInput);
            fieldsStack.Children.Add(relationshipRow);

            // Phone
            var phoneRow = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            lblPhone = new Label
            {
                Text = "Phone",
                Style = FindStaticResource<Style>("GuarantorLabel")
            };
            phoneRow.Children.Add(lblPhone);
            var phoneInput = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFamilyMemberPhone = new Editor
            {
                Style = FindStaticResource<Style>("AllEditor"),
                Keyboard = Keyboard.Telephone,
                MaxLength = 20
            };
            txtFamilyMemberPhone.TextChanged += Editor_TextChanged;
            phoneInput.Children.Add(txtFamilyMemberPhone);
            phoneInput.Children.Add(CreateUnderline());
            phoneRow.Children.Add(phoneInput);
            fieldsStack.Children.Add(phoneRow);

            ExtraApplyText = new Editor();
            ExtraApplyText.Focused += ExtraApplyText_Focused;
            ExtraApplyText.HeightRequest = 0;
            ExtraApplyText.IsEnabled = false;
            ExtraApplyText.WidthRequest = 0;
            fieldsStack.Children.Add(ExtraApplyText);
            formStack.Children.Add(fieldsStack);

            // Add button
            var addStack = new StackLayout();
            btnAdd = new Button();
            btnAdd.Clicked += btnAddToList_Clicked;
            btnAdd.HorizontalOptions = LayoutOptions.End;
            btnAdd.IsVisible = true;
            btnAdd.Style = FindStaticResource<Style>("NextButtonStyle");
            addStack.Children.Add(btnAdd);
            formStack.Children.Add(addStack);

            // Family member list
            stkFamilyMember = new StackLayout();
            listViewFamilyInfo = new RadListView();
            listViewFamilyInfo.SetBinding(RadListView.ItemsSourceProperty, new Binding("FamilyMemberInfoList"));
            listViewFamilyInfo.ItemTemplate = FindStaticResource<DataTemplate>("ListViewItemTemplate");
            listViewFamilyInfo.GroupHeaderTemplate = FindStaticResource<DataTemplate>("ListViewGroupHeaderTemplate");
            listViewFamilyInfo.GroupDescriptors.Add(new PropertyGroupDescriptor { PropertyName = "FamilyMemberType" });
            stkFamilyMember.Children.Add(listViewFamilyInfo);
            formStack.Children.Add(stkFamilyMember);

            // Next button
            btnNext = new Button { Margin = new Thickness(0, 5, 0, 0) };
            btnNext.Clicked += btnContinueFamilyMember_Clicked;
            btnNext.Text = "Next";
            btnNext.WidthRequest = 200;
            btnNext.Style = FindStaticResource<Style>("NextButtonStyle");
            formStack.Children.Add(btnNext);

            formFrame.Content = formStack;
            scrollView.Content = formFrame;
            rootLayout.Children.Add(scrollView);

            // Loading overlay
            Loading = new AbsoluteLayout { BackgroundColor = Color.White };
            AbsoluteLayout.SetLayoutBounds(Loading, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loading, AbsoluteLayoutFlags.All);
            Loading.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));

            var loadingStack = new StackLayout { Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(loadingStack, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(loadingStack, AbsoluteLayoutFlags.All);

            var activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true
            };
            activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            loadingStack.Children.Add(activityIndicator);

            lblLoading = new Label
            {
                Text = "Loading...",
                Style = FindStaticResource<Style>("LoadingStyle")
            };
            loadingStack.Children.Add(lblLoading);
            Loading.Children.Add(loadingStack);
            rootLayout.Children.Add(Loading);

            Content = rootLayout;
        }

        /// <summary>
        /// Visible only on iOS.
        /// </summary>
        private BoxView CreateUnderline()
        {
            return new BoxView
            {
                Style = FindStaticResource<Style>("GrayBoxView"),
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
        }

        private Label CreateHiddenInfoLabel(string text, double width)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Text = text,
                Style = FindStaticResource<Style>("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = width
            };
        }

        /// <summary>
        /// Page resources win over application resources. A key found with the wrong type yields
        /// null without trying the application dictionary.
        /// </summary>
        private T FindStaticResource<T>(string key) where T : class
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as T;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as T;
            }
            return null;
        }
    }
}
