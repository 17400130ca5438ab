/*
 * Builds the loan detail page in code: a bound loan summary, a document request list and two
 * initially hidden buttons, all inside a scroll view that fills the page.
 */
using System;
using SellaLor.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXPendingDetail : ContentPage
    {
        Label lblNetwork, status_message, LoanType, GroupName, GroupMemberType, installmentunit, appliedamount, approveamount, loanperiod, labelNo, labelTitle, labelAction;
        StackLayout stkNetworkStatus, stkNotiGrid, stkRepaymentGrid;
        Image status_image;
        ListView CustNoti;
        Button btnCancelLoan, btnViewRepayment;

        private sealed partial class NotificationTemplate
        {
            internal ZALMENIXPendingDetail root;
            object[] parentValues;
        }

        /// <summary>
        /// Caption and value columns are separate stacks lined up only by row position, so a row
        /// added to one needs a matching row in the other.
        /// </summary>
        private void InitializeComponent()
        {
            Style GetStyle(string key) => (Style)Application.Current.Resources[key];

            StackLayout Row(params View[] views)
            {
                var row = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                foreach (var view in views)
                    row.Children.Add(view);
                return row;
            }

            Label CaptionLabel()
            {
                return new Label
                {
                    FontFamily = "Avenir-Light",
                    WidthRequest = 150,
                    Style = GetStyle("LoanAmountLabel")
                };
            }

            Label ValueLabel(string path)
            {
                var label = new Label
                {
                    FontFamily = "Avenir-Light",
                    WidthRequest = 150,
                    Style = GetStyle("InfoLabel"),
                    HorizontalTextAlignment = TextAlignment.End
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            StackLayout HeaderCell(Label label, int column)
            {
                var cell = new StackLayout { Orientation = StackOrientation.Horizontal };
                cell.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
                Grid.SetColumn(cell, column);
                label.Style = GetStyle("AdditionInfoLabel");
                cell.Children.Add(label);
                return cell;
            }

            Title = "Loan Detail";
            Appearing += ContentPage_Appearing;
            BackgroundColor = new Color(1, 1, 1, 1);

            lblNetwork = new Label { Text = "", Style = GetStyle("NetworkStatusStyle") };
            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.Center };
            stkNetworkStatus.Children.Add(lblNetwork);

            var individualIcon = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Start };
            individualIcon.SetBinding(VisualElement.IsVisibleProperty, "IndividualStatusVisible");
            individualIcon.SetBinding(Image.SourceProperty, "Icons");

            var groupIcon = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Start };
            groupIcon.SetBinding(VisualElement.IsVisibleProperty, "GroupStatusVisible");
            groupIcon.SetBinding(Image.SourceProperty, "IconsGPLoan");

            var loanName = new Label { FontFamily = "Avenir-Light", FontSize = 15, VerticalOptions = LayoutOptions.CenterAndExpand };
            loanName.SetBinding(Label.TextProperty, "loan_name");
            loanName.SetDynamicResource(Label.TextColorProperty, "lbl1Color");

            var loanHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            loanHeader.Children.Add(individualIcon);
            loanHeader.Children.Add(groupIcon);
            loanHeader.Children.Add(loanName);

            status_image = new Image { HeightRequest = 20, WidthRequest = 25, VerticalOptions = LayoutOptions.Start };
            status_message = new Label { FontFamily = "Avenir-Light", FontSize = 13, VerticalOptions = LayoutOptions.CenterAndExpand };

            var statusRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            statusRow.Children.Add(status_image);
            statusRow.Children.Add(status_message);

            var loanIdCaption = CaptionLabel();
            loanIdCaption.Text = "Loan ID";

            LoanType = CaptionLabel();
            LoanType.SetBinding(Label.TextProperty, "LoanType");

            GroupName = CaptionLabel();
            GroupName.SetBinding(VisualElement.IsVisibleProperty, "GroupNameVisible");
            GroupName.Text = "Group Name";

            GroupMemberType = CaptionLabel();
            GroupMemberType.SetBinding(VisualElement.IsVisibleProperty, "MTVisible");
            GroupMemberType.Text = "Group Member Type";

            installmentunit = CaptionLabel();
            installmentunit.SetBinding(Label.TextProperty, "installmentunit1");

            appliedamount = CaptionLabel();
            appliedamount.SetBinding(Label.TextProperty, "appliedamount1");

            approveamount = CaptionLabel();
            approveamount.SetBinding(VisualElement.IsVisibleProperty, "ApprovedAmountVisible");

            loanperiod = CaptionLabel();
            loanperiod.SetBinding(Label.TextProperty, "loanperiod1");

            var captionColumn = new StackLayout();
            Grid.SetRow(captionColumn, 0);
            Grid.SetColumn(captionColumn, 0);
            captionColumn.Children.Add(Row(loanIdCaption));
            captionColumn.Children.Add(Row(LoanType));
            captionColumn.Children.Add(Row(GroupName, GroupMemberType));
            captionColumn.Children.Add(Row(installmentunit));
            captionColumn.Children.Add(Row(appliedamount));
            captionColumn.Children.Add(Row(approveamount));
            captionColumn.Children.Add(Row(loanperiod));

            var groupNameValue = ValueLabel("CustomerGroupName");
            groupNameValue.SetBinding(VisualElement.IsVisibleProperty, "GroupNameVisible");

            var memberTypeValue = ValueLabel("MemberTypeDisplay");
            memberTypeValue.SetBinding(VisualElement.IsVisibleProperty, "MTVisible");

            var approvedAmountValue = ValueLabel("approvedAmountKyat");
            approvedAmountValue.SetBinding(VisualElement.IsVisibleProperty, "ApprovedAmountVisible");

            var valueColumn = new StackLayout { HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(valueColumn, 0);
            Grid.SetColumn(valueColumn, 1);
            valueColumn.Children.Add(Row(ValueLabel("ZALMENIXLoanID")));
            valueColumn.Children.Add(Row(ValueLabel("LoanTypeDisplay")));
            valueColumn.Children.Add(Row(groupNameValue, memberTypeValue));
            valueColumn.Children.Add(Row(ValueLabel("instalment_unit")));
            valueColumn.Children.Add(Row(ValueLabel("requestAmountKyat")));
            valueColumn.Children.Add(Row(approvedAmountValue));
            valueColumn.Children.Add(Row(ValueLabel("periodMonth")));

            var infoGrid = new Grid { Margin = new Thickness(0, 0, 0, 0) };
            Grid.SetRow(infoGrid, 0);
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.5, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
            infoGrid.Children.Add(captionColumn);
            infoGrid.Children.Add(valueColumn);

            var detailGrid = new Grid { Padding = new Thickness(0, 0) };
            detailGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgColor");
            for (int i = 0; i < 5; i++)
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.Children.Add(infoGrid);

            var detailFrame = new Frame
            {
                Style = GetStyle("ListFrame"),
                Padding = new Thickness(10, 10, 10, 10),
                HasShadow = true,
                CornerRadius = 5,
                Content = detailGrid
            };

            var documentTitle = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Document Request Lists"
            };

            labelNo = new Label { Text = "No" };
            labelTitle = new Label { LineBreakMode = LineBreakMode.TailTruncation, Text = "Title" };
            labelAction = new Label { Text = "Action" };

            var documentHeader = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
            documentHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            documentHeader.Children.Add(HeaderCell(labelNo, 0));
            documentHeader.Children.Add(HeaderCell(labelTitle, 1));
            documentHeader.Children.Add(HeaderCell(labelAction, 2));

            CustNoti = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new NotificationTemplate { root = this }.LoadDataTemplate)
            };
            CustNoti.SetBinding(ListView.ItemsSourceProperty, "CustomerNotificationList");

            var documentListHolder = new StackLayout { Margin = new Thickness(0, -5, 0, 0) };
            documentListHolder.Children.Add(CustNoti);

            var documentSection = new StackLayout();
            documentSection.Children.Add(documentHeader);
            documentSection.Children.Add(documentListHolder);

            stkNotiGrid = new StackLayout();
            stkNotiGrid.Children.Add(documentTitle);
            stkNotiGrid.Children.Add(documentSection);

            var mainColumn = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            mainColumn.Children.Add(stkNetworkStatus);
            mainColumn.Children.Add(loanHeader);
            mainColumn.Children.Add(statusRow);
            mainColumn.Children.Add(detailFrame);
            mainColumn.Children.Add(stkNotiGrid);

            var mainRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            mainRow.Children.Add(mainColumn);

            btnCancelLoan = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                Style = GetStyle("TwoButtonStyle"),
                IsVisible = false,
                WidthRequest = 250
            };
            btnCancelLoan.Clicked += CancelLoanClicked;

            btnViewRepayment = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                Style = GetStyle("TwoButtonStyle"),
                Text = "View your Repayment history",
                IsVisible = false,
                WidthRequest = 250
            };
            btnViewRepayment.Clicked += btnViewRepaymentClicked;

            stkRepaymentGrid = new StackLayout();
            stkRepaymentGrid.Children.Add(btnViewRepayment);

            var buttonArea = new StackLayout();
            buttonArea.Children.Add(btnCancelLoan);
            buttonArea.Children.Add(stkRepaymentGrid);

            var pageStack = new StackLayout { Padding = new Thickness(15, 15) };
            pageStack.Children.Add(mainRow);
            pageStack.Children.Add(buttonArea);

            var scroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = pageStack
            };
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            root.Children.Add(scroll);

            Content = root;
        }

#region Mofifications
	public void ZALMENIXHeaderClicked(){

        }

        public void ZALMENIXMoreInformationClicked(){

		}
#endregion
	}
}
