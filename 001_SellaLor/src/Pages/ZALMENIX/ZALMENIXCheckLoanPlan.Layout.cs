/*
 * Builds the loan-calculator page in code: an amount editor with two buttons, a rate and totals
 * summary, a declined-payment message, a monthly repayment table and a disclaimer. Sections show
 * or hide through bindings to FlatVisible, DeclineVisible, GridVisible and DisclaimerVisible, and
 * table rows come from CalculatorModelList through RepaymentItemTemplate.
 */
using Xamarin.Forms;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class ZALMENIXCheckLoanPlan : ContentPage
    {
        Label labelRange, lblAmountRange, labelKyat, lblNoPay, lblInterestRate, labelTotalInterest, labelTotalRepayment,
            interestRate, myInterest, totalPayment, lblNoOfPay, labelRepayment, labelMonths, labelPrincipal, labelInterest,
            labelInstalment, labelTotal, labelPrincipalTotal, labelInterestTotal, labelInstalmentTotal, disclaimerMsg;
        Editor loan_amount, Extra;
        Button btnReset, btnCalculate;
        StackLayout stackShowRepayment;

        private void InitializeComponent()
        {
            Icon = "calcico.png";
            BackgroundColor = Color.White;

            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(20, 10, 20, 10)
            };

            // Loan amount entry and buttons
            var amountStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var rangeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            labelRange = new Label
            {
                Text = "Loan Amount Range",
                Style = (Style)FindResource("LoanAmountLabel"),
                FontFamily = (string)FindResource("AvenirMedium")
            };
            rangeStack.Children.Add(labelRange);
            lblAmountRange = new Label
            {
                Style = (Style)FindResource("InfoLabel"),
                FontFamily = (string)FindResource("AvenirMedium")
            };
            rangeStack.Children.Add(lblAmountRange);
            amountStack.Children.Add(rangeStack);

            var amountGrid = new Grid { Padding = new Thickness(0) };
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

            var editorStack = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical
            };
            loan_amount = new Editor { Placeholder = "Enter your Amount" };
            loan_amount.SetBinding(Editor.TextProperty, "loan_amount");
            loan_amount.Keyboard = Keyboard.Numeric;
            loan_amount.MaxLength = 9;
            loan_amount.HorizontalOptions = LayoutOptions.FillAndExpand;
            loan_amount.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor));
            editorStack.Children.Add(loan_amount);
            var amountLine = new BoxView
            {
                Style = (Style)FindResource("GrayBoxView"),
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            editorStack.Children.Add(amountLine);
            amountGrid.Children.Add(editorStack, 0, 0);

            Extra = new Editor
            {
                WidthRequest = 0,
                HeightRequest = 0,
                IsEnabled = false
            };
            Extra.Focused += ExtraText_Focused;
            Extra.IsVisible = false;
            amountGrid.Children.Add(Extra);

            var kyatStack = new StackLayout { Padding = new Thickness(0, 15, 0, 0) };
            labelKyat = new Label
            {
                Text = "Ks",
                Style = (Style)FindResource("InfoLabel"),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };
            kyatStack.Children.Add(labelKyat);
            amountGrid.Children.Add(kyatStack, 1, 0);
            amountStack.Children.Add(amountGrid);

            var buttonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            var resetStack = new StackLayout { Orientation = StackOrientation.Vertical };
            btnReset = new Button();
            btnReset.Clicked += OnResetClicked;
            btnReset.Text = "Reset";
            btnReset.WidthRequest = 100;
            btnReset.Style = (Style)FindResource("TwoButtonStyle");
            btnReset.HorizontalOptions = LayoutOptions.End;
            btnReset.Padding = new Thickness(0);
            resetStack.Children.Add(btnReset);
            buttonStack.Children.Add(resetStack);

            var calculateStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            btnCalculate = new Button();
            btnCalculate.Clicked += OnCalculateClicked;
            btnCalculate.Text = "Reset";
            btnCalculate.WidthRequest = 100;
            btnCalculate.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            btnCalculate.SetDynamicResource(Button.TextColorProperty, "lbl2Color");
            btnCalculate.Style = (Style)FindResource("TwoButtonStyle");
            btnCalculate.HorizontalOptions = LayoutOptions.End;
            btnCalculate.Padding = new Thickness(0);
            calculateStack.Children.Add(btnCalculate);
            buttonStack.Children.Add(calculateStack);
            amountStack.Children.Add(buttonStack);
            mainStack.Children.Add(amountStack);

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetDynamicResource(BoxView.ColorProperty, "CheckBoxView");
            mainStack.Children.Add(separator);

            // First payment and rates
            var paymentStack = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };
            paymentStack.SetBinding(VisualElement.IsVisibleProperty, "FlatVisible");

            var firstPaymentStack = new StackLayout();
            var firstPaymentLabel = new Label();
            firstPaymentLabel.SetBinding(Label.TextProperty, "first_payment");
            firstPaymentLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            firstPaymentLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            firstPaymentStack.Children.Add(firstPaymentLabel);

            var noPayStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            lblNoPay = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            lblNoPay.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            noPayStack.Children.Add(lblNoPay);
            firstPaymentStack.Children.Add(noPayStack);
            paymentStack.Children.Add(firstPaymentStack);

            var rateStack = new StackLayout();
            var rateGrid = new Grid();
            rateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            rateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var rateLabelStack = new StackLayout();
            lblInterestRate = new Label { Style = (Style)FindResource("RateLabelStyle") };
            rateLabelStack.Children.Add(lblInterestRate);
            labelTotalInterest = new Label
            {
                Text = "Total Interest:",
                Style = (Style)FindResource("RateLabelStyle")
            };
            rateLabelStack.Children.Add(labelTotalInterest);
            labelTotalRepayment = new Label
            {
                Text = "Total repayment:",
                Style = (Style)FindResource("RateLabelStyle")
            };
            rateLabelStack.Children.Add(labelTotalRepayment);
            rateGrid.Children.Add(rateLabelStack, 0, 0);

            var rateValueStack = new StackLayout();
            interestRate = new Label { Style = (Style)FindResource("RateLabelStyle") };
            interestRate.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            rateValueStack.Children.Add(interestRate);
            myInterest = new Label { Style = (Style)FindResource("RateLabelStyle") };
            myInterest.SetBinding(Label.TextProperty, "my_interest");
            myInterest.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            rateValueStack.Children.Add(myInterest);
            totalPayment = new Label { Style = (Style)FindResource("RateLabelStyle") };
            totalPayment.SetBinding(Label.TextProperty, "total_payment");
            totalPayment.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            rateValueStack.Children.Add(totalPayment);
            rateGrid.Children.Add(rateValueStack, 1, 0);

            rateStack.Children.Add(rateGrid);
            paymentStack.Children.Add(rateStack);
            mainStack.Children.Add(paymentStack);

            // Declined payments
            var declineStack = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };
            declineStack.SetBinding(VisualElement.IsVisibleProperty, "DeclineVisible");
            var declineInnerStack = new StackLayout();
            var declinePayLabel = new Label();
            declinePayLabel.SetBinding(Label.TextProperty, "decline_pay");
            declinePayLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            declinePayLabel.FontSize = 15;
            declinePayLabel.FontFamily = (string)FindResource("AvenirMedium");
            declineInnerStack.Children.Add(declinePayLabel);
            var noOfPayStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            lblNoOfPay = new Label { Style = (Style)FindResource("LoanAmountLabel") };
            noOfPayStack.Children.Add(lblNoOfPay);
            declineInnerStack.Children.Add(noOfPayStack);
            declineStack.Children.Add(declineInnerStack);
            mainStack.Children.Add(declineStack);

            // Repayment table
            var repaymentStack = new StackLayout();
            repaymentStack.SetBinding(VisualElement.IsVisibleProperty, "GridVisible");
            stackShowRepayment = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };

            labelRepayment = new Label { Text = "Loan Repayment by Month" };
            labelRepayment.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
            labelRepayment.FontSize = 15;
            labelRepayment.FontFamily = (string)FindResource("AvenirMedium");
            labelRepayment.HorizontalTextAlignment = TextAlignment.Center;
            stackShowRepayment.Children.Add(labelRepayment);

            var headerStack = new StackLayout();
            var headerGrid = CreatePlanGrid();
            labelMonths = CreatePlanLabel("Months");
            headerGrid.Children.Add(CreatePlanCell(labelMonths), 0, 0);
            labelPrincipal = CreatePlanLabel("Principal");
            headerGrid.Children.Add(CreatePlanCell(labelPrincipal), 1, 0);
            labelInterest = CreatePlanLabel("Interest");
            headerGrid.Children.Add(CreatePlanCell(labelInterest), 2, 0);
            labelInstalment = CreatePlanLabel("Instalment");
            headerGrid.Children.Add(CreatePlanCell(labelInstalment), 3, 0);
            headerStack.Children.Add(headerGrid);
            stackShowRepayment.Children.Add(headerStack);

            var listStack = new StackLayout { Padding = new Thickness(0, 0, 0, -5) };
            var repaymentList = new ListView { HasUnevenRows = true };
            repaymentList.SetBinding(ListView.ItemsSourceProperty, "CalculatorModelList");
            repaymentList.SeparatorVisibility = SeparatorVisibility.None;
            repaymentList.SelectionMode = ListViewSelectionMode.None;
            repaymentList.VerticalOptions = LayoutOptions.Fill;
            var repaymentTemplate = new RepaymentItemTemplate { root = this };
            repaymentList.ItemTemplate = new DataTemplate(repaymentTemplate.LoadDataTemplate);
            listStack.Children.Add(repaymentList);
            stackShowRepayment.Children.Add(listStack);

            var totalStack = new StackLayout();
            var totalGrid = CreatePlanGrid();
            labelTotal = CreatePlanLabel("Total");
            totalGrid.Children.Add(CreatePlanCell(labelTotal), 0, 0);
            labelPrincipalTotal = CreatePlanLabel("-");
            totalGrid.Children.Add(CreatePlanCell(labelPrincipalTotal, CreateKsLabel()), 1, 0);
            labelInterestTotal = CreatePlanLabel("-");
            totalGrid.Children.Add(CreatePlanCell(labelInterestTotal, CreateKsLabel()), 2, 0);
            labelInstalmentTotal = CreatePlanLabel("-");
            totalGrid.Children.Add(CreatePlanCell(labelInstalmentTotal, CreateKsLabel()), 3, 0);
            totalStack.Children.Add(totalGrid);
            stackShowRepayment.Children.Add(totalStack);

            repaymentStack.Children.Add(stackShowRepayment);
            mainStack.Children.Add(repaymentStack);

            // Disclaimer
            var disclaimerStack = new StackLayout();
            disclaimerStack.SetBinding(VisualElement.IsVisibleProperty, "DisclaimerVisible");
            disclaimerMsg = new Label
            {
                FontSize = 12,
                TextColor = Color.Black,
                FontFamily = (string)FindResource("AvenirMedium")
            };
            disclaimerStack.Children.Add(disclaimerMsg);
            mainStack.Children.Add(disclaimerStack);

            Content = mainStack;
        }

        /// <summary>
        /// Returns null when there is no current application, no resource dictionary or no such
        /// key, so a cast like (Style)FindResource gives a null style instead of throwing.
        /// </summary>
        static object FindResource(string key)
        {
            object value = null;
            Application.Current?.Resources?.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Header and total rows share these columns: a 1.6-star first column and three 2.8-star
        /// columns, so months gets 1.6 of 10 shares.
        /// </summary>
        static Grid CreatePlanGrid()
        {
            var grid = new Grid
            {
                ColumnSpacing = 1,
                Padding = new Thickness(0, 0, 0, -5)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) });
            for (int i = 0; i < 3; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.8, GridUnitType.Star) });
            return grid;
        }

        /// <summary>
        /// The horizontal stack puts a value label and its "Ks" label side by side.
        /// </summary>
        static StackLayout CreatePlanCell(params View[] children)
        {
            var cell = new StackLayout();
            cell.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            cell.Orientation = StackOrientation.Horizontal;
            cell.HeightRequest = 100;
            foreach (var child in children)
                cell.Children.Add(child);
            return cell;
        }

        static Label CreatePlanLabel(string text)
        {
            return new Label
            {
                Text = text,
                Style = (Style)FindResource("LoanPlanLabel")
            };
        }

        static Label CreateKsLabel()
        {
            return new Label
            {
                Text = "Ks",
                TextColor = Color.White,
                Style = (Style)FindResource("KsLabel")
            };
        }
    }
}
