/*
 * Builds the rows of a list of items that each show a number, an image, a title and a Remove
 * button, and starts loading that list through the page's view model. LoadAdditionalList fires the
 * view model's load command, and LoadDataTemplate creates the cell for one item, with bindings
 * that pull values from that item.
 */
using System;
using SellaLor.Pages.ZALMENIX.PendingList;
using SellaLor.Statics;
using SellaLor.Util;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalInfoPage : ContentPage
    {
        /// <summary>
        /// Runs the load command with no parameter. Any exception thrown while Execute runs is
        /// printed and swallowed, so the caller goes on as if loading succeeded.
        /// </summary>
        private async void LoadAdditionalList()
        {
            try
            {
                AdditionalInfoPageViewModel.LoadAdditionalListCommand.Execute(null);
            }
            catch (Exception te)
            {
                Console.WriteLine(te.Message);
            }
        }




        /// <summary>
        /// The signature fits the Func&lt;object&gt; that a Xamarin.Forms DataTemplate accepts.
        /// Each call builds a new set of controls, so no two rows share a view.
        /// </summary>
        private object LoadDataTemplate()
        {
            RowDefinition myRow = new RowDefinition();
            ColumnDefinition myNoColumn = new ColumnDefinition();
            ColumnDefinition myImageColumn = new ColumnDefinition();
            ColumnDefinition myInfoColumn = new ColumnDefinition();
            ColumnDefinition myActionColumn = new ColumnDefinition();
            Grid grid = new Grid();
            grid.RowSpacing = 30;
            grid.ColumnSpacing = 1;

            // The grid has a single row with a fixed height of 50 units.
            myRow.Height = new GridLength(50, GridUnitType.Absolute);
            grid.RowDefinitions.Add(myRow);
            // The star weights add up to 10, so the columns get 8%, 17%, 55% and 20% of the width
            // left over after the three 1-unit gaps. For example, a width of 303 leaves 300, which
            // splits into 24, 51, 165 and 60.
            myNoColumn.Width = new GridLength(0.8, GridUnitType.Star);
            grid.ColumnDefinitions.Add(myNoColumn);
            myImageColumn.Width = new GridLength(1.7, GridUnitType.Star);
            grid.ColumnDefinitions.Add(myImageColumn);
            myInfoColumn.Width = new GridLength(5.5, GridUnitType.Star);
            grid.ColumnDefinitions.Add(myInfoColumn);
            myActionColumn.Width = new GridLength(2, GridUnitType.Star);
            grid.ColumnDefinitions.Add(myActionColumn);


            StackLayout stkNo = new StackLayout();
            Grid.SetColumn(stkNo, 0);
            // Each column's StackLayout binds to the item's BackgroundColor, so the whole row is
            // tinted per item while the grid gaps are not.
            stkNo.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            Label lblNo = new Label() { FontSize = 13, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
            lblNo.SetBinding(Label.TextProperty, new Binding("No"));
            stkNo.Children.Add(lblNo);
            grid.Children.Add(stkNo);

            StackLayout stkImage = new StackLayout();
            Grid.SetColumn(stkImage, 1);
            stkImage.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            Image imgOpenImage = new Image();
            imgOpenImage.HeightRequest = 40;
            imgOpenImage.HorizontalOptions = LayoutOptions.CenterAndExpand;
            // The image requests a fixed 50×40 size and is centred in its column.
            imgOpenImage.SetBinding(Image.SourceProperty, "SendImage");
            imgOpenImage.VerticalOptions = LayoutOptions.CenterAndExpand;
            imgOpenImage.WidthRequest = 50;
            stkImage.Children.Add(imgOpenImage);
            grid.Children.Add(stkImage);


            StackLayout stkInfo = new StackLayout();
            Grid.SetColumn(stkInfo, 2);
            stkInfo.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // Tail truncation keeps a long title on one line ending in an ellipsis, so the text
            // stays within the fixed row height.
            Label lblInfo = new Label() { FontSize = 13, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
            lblInfo.SetBinding(Label.TextProperty, new Binding("SendTitle"));
            stkInfo.Children.Add(lblInfo);
            grid.Children.Add(stkInfo);

            StackLayout stkRemove = new StackLayout { Orientation = StackOrientation.Horizontal};
            Grid.SetColumn(stkRemove, 3);
            stkRemove.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // The resource indexer throws if "NextButtonStyle" is missing from the application
            // resources.
            Button btnRemoveSubmit = new Button { FontSize = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, Style = (Style)Application.Current.Resources["NextButtonStyle"], Text = "Remove", VerticalOptions = LayoutOptions.Center , WidthRequest = 60};
            // No Command is set. Binding CommandParameter to No lets the Clicked handler find
            // which row's button sent the click.
            btnRemoveSubmit.SetBinding(Button.CommandParameterProperty, new Binding("No"));
            btnRemoveSubmit.Clicked += btnRemove_Clicked;
            stkRemove.Children.Add(btnRemoveSubmit);

            grid.Children.Add(stkRemove);

            ViewCell viewCell = new ViewCell { View = grid };

            return viewCell;
        }
    }



}
