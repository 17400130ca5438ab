/*
 * Builds a loan-form page entirely in code: a network status banner, a family income row, a hidden
 * business income section and family expenditure rows, all scrolling above a fixed Next button,
 * with a hidden loading overlay on top. CreateInputRow pairs each label with a numeric Editor and
 * wires it to Editor_TextChanged, which strips non-digits and rewrites the text with thousands
 * separators. On each appearance the banner text follows ConnectionData.HasInternetConnection.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Diagnostics;
using SellaLor.Statics;

namespace SellaLor.Pages.LoanForm
{
    public partial class FamilyDataPage : ContentPage
    {
        public FamilyDataPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Appearing += ContentPage_Appearing;

            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            lblNetwork = new Label { Text = "", Style = GetResourceStyle("NetworkStatusStyle") };
            stkNetworkStatus.Children.Add(lblNetwork);

            stackFamily = new StackLayout { Orientation = StackOrientation.Vertical };
            titleFamilyIncome = CreateTitleLabel();
            stackFamily.Children.Add(titleFamilyIncome);
            lblTotalFamilyIncome = new Label { Text = "Enrollment No" };
            entryTotalFamilyIncome = new Editor();
            stackFamily.Children.Add(CreateInputRow(lblTotalFamilyIncome, entryTotalFamilyIncome));

            stackBusiness = new StackLayout { IsVisible = false, Orientation = StackOrientation.Vertical };
            businessIncome = CreateTitleLabel();
            stackBusiness.Children.Add(businessIncome);
            lblTotalBusinessIncome = new Label();
            entryTotalBusinessIncome = new Editor();
            stackBusiness.Children.Add(CreateInputRow(lblTotalBusinessIncome, entryTotalBusinessIncome));
            lblCapitalRaw = new Label { Text = "Enrollment No" };
            entryCapitalRaw = new Editor();
            stackBusiness.Children.Add(CreateInputRow(lblCapitalRaw, entryCapitalRaw));
            lblOtherCost = new Label { Text = "Enrollment No" };
            entryOtherCost = new Editor();
            stackBusiness.Children.Add(CreateInputRow(lblOtherCost, entryOtherCost));
            lblBusinessNetProfit = new Label { Text = "Enrollment No" };
            entryBusinessNetProfit = new Editor();
            stackBusiness.Children.Add(CreateInputRow(lblBusinessNetProfit, entryBusinessNetProfit));

            stackFamilyExpenditure = new StackLayout { Orientation = StackOrientation.Vertical };
            familyExpenditure = CreateTitleLabel();
            stackFamilyExpenditure.Children.Add(familyExpenditure);
            lblFood = new Label();
            entryFood = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblFood, entryFood));
            lblEducationMedical = new Label();
            entryEducationMedical = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblEducationMedical, entryEducationMedical));
            lblClothing = new Label();
            entryClothing = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblClothing, entryClothing));
            lblLightingWater = new Label();
            entryLightingWater = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblLightingWater, entryLightingWater));
            lblHouseRent = new Label();
            entryHouseRent = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblHouseRent, entryHouseRent));
            lblMiscellaneous = new Label();
            entryMiscellaneous = new Editor();
            stackFamilyExpenditure.Children.Add(CreateInputRow(lblMiscellaneous, entryMiscellaneous));

            ExtraApplyText = new Editor
            {
                HeightRequest = 0,
                IsEnabled = false,
                Keyboard = Keyboard.Numeric,
                WidthRequest = 0
            };
            ExtraApplyText.Focused += ExtraApplyText_Focused;
            var extraStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            extraStack.Children.Add(ExtraApplyText);
            extraStack.Children.Add(CreateUnderline());
            stackFamilyExpenditure.Children.Add(extraStack);

            var formStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 30 };
            formStack.Children.Add(stkNetworkStatus);
            formStack.Children.Add(stackFamily);
            formStack.Children.Add(stackBusiness);
            formStack.Children.Add(stackFamilyExpenditure);

            var formFrame = new Frame { Style = GetResourceStyle("FormFrame"), Content = formStack };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = formFrame
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 0.9));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            btnNext = new Button
            {
                Margin = new Thickness(10, 5, 10, 0),
                Style = GetResourceStyle("NextButtonStyle"),
                WidthRequest = 200,
                VerticalOptions = LayoutOptions.End
            };
            btnNext.Clicked += BtnContinue_Clicked;
            var buttonStack = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(buttonStack, new Rectangle(0, 1, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(buttonStack, AbsoluteLayoutFlags.All);
            buttonStack.Children.Add(btnNext);

            var indicator = new ActivityIndicator { IsRunning = true, IsVisible = true };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            lblLoading = new Label { Text = "Loading...", Style = GetResourceStyle("LoadingStyle") };
            var loadingStack = new StackLayout { Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(loadingStack, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(loadingStack, AbsoluteLayoutFlags.All);
            loadingStack.Children.Add(indicator);
            loadingStack.Children.Add(lblLoading);

            loading = new AbsoluteLayout { BackgroundColor = Color.White, IsVisible = false };
            AbsoluteLayout.SetLayoutBounds(loading, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loading, AbsoluteLayoutFlags.All);
            loading.Children.Add(loadingStack);

            var rootLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(scrollView);
            rootLayout.Children.Add(buttonStack);
            rootLayout.Children.Add(loading);

            Content = rootLayout;
        }

        private Style GetResourceStyle(string key)
        {
            // Page-level styles win; otherwise the application's resources are used.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (Style)value;
            }
            return (Style)Application.Current.Resources[key];
        }

        private Label CreateTitleLabel()
        {
            return new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black
            };
        }

        private BoxView CreateUnderline()
        {
            return new BoxView
            {
                Style = GetResourceStyle("GrayBoxView"),
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
        }

        private StackLayout CreateInputRow(Label label, Editor editor)
        {
            label.HorizontalOptions = LayoutOptions.Start;
            label.Style = GetResourceStyle("InfoLabel");
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            var labelStack = new StackLayout { WidthRequest = 170 };
            labelStack.Children.Add(label);

            editor.Keyboard = Keyboard.Numeric;
            editor.TextChanged += Editor_TextChanged;
            editor.Style = GetResourceStyle("EntryEditor");
            var editorStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            editorStack.Children.Add(editor);
            editorStack.Children.Add(CreateUnderline());

            var row = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(labelStack);
            row.Children.Add(editorStack);
            return row;
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (ConnectionData.HasInternetConnection)
            {
                stkNetworkStatus.Style = GetResourceStyle("NetworkStatusStyle");
                lblNetwork.Text = "Network Available";
            }
            else
            {
                stkNetworkStatus.Style = GetResourceStyle("NetworkStatusStyle");
                lblNetwork.Text = "Network Not Available";
            }
        }
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue != null)
                {
                    Editor editor = (Editor)sender;
                    string removeComma = RemoveNonNumericCharacters(e.NewTextValue);
                    // If no digits remain, or the number exceeds the int range,
                    // RemoveNonNumericCharacters returns an empty string, this parse throws, and
                    // the catch leaves the text as typed.
                    string addComma = AddComma(int.Parse(removeComma));
                    //validate numeric qty value
                    if (addComma == "0" || addComma == "-0")
                    {
                        // A zero amount clears the field rather than showing "0".
                        editor.Text = string.Empty;
                    }
                    else
                    {
                        editor.Text = addComma;
                    }
                }
            }
            catch { }
        }
        private string RemoveNonNumericCharacters(string input)
        {
            try
            {
                // Parsing drops leading zeros, so "007" becomes "7".
                return int.Parse(new string(input?.Where(char.IsDigit).ToArray())).ToString();
            }
            catch { }
            return string.Empty;
        }
        private string AddComma(int value)
        {
            try
            {
                return value.ToString("#,##0");
            }
            catch { }
            return string.Empty;
        }
        private void ExtraApplyText_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var TextFocus = ExtraApplyText as Editor;
                // This editor has zero size and is disabled; any focus it gets is dropped at once.
                TextFocus.Unfocus();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        private void BtnContinue_Clicked(object sender, EventArgs e)
        {
        }
    }
}
