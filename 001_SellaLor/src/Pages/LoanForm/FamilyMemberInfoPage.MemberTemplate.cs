/*
 * Builds, in code, the list view cell that shows one family member as a bordered card. The card is
 * a one-row, four-column grid holding the member ID, a column of dashes, the bound detail labels,
 * and a remove icon. Label styles are looked up by key through FindStyle, first in the page's
 * resources and then in the application's. Every label binds against the row item, and tapping the
 * remove icon raises btnRemove_Clicked with that item as the recognizer's binding context.
 */
using System;
using System.Collections.ObjectModel;
using SellaLor.Util;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMemberInfoPage : ContentPage
    {
        /// <summary>
        /// Returns a fresh template cell whose view tree is built once per call. Its bindings
        /// resolve only when the list view assigns a row item as binding context.
        /// </summary>
        private ListViewTemplateCell CreateFamilyMemberCell()
        {
            var smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            // May be null if no resource with this key exists. The dash and detail labels then
            // keep default label styling.
            var infoLabelStyle = FindStyle("FamilyInfoLabel");

            var card = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10, 10, 5, 10),
                HasShadow = false
            };
            // Dynamic resources re-resolve when the "BgColor" or "PrimaryColor" entries change, so
            // the card follows theme swaps without being rebuilt.
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgColor");
            card.SetDynamicResource(Frame.BorderColorProperty, "PrimaryColor");

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths 1 : 0.5 : 7.5 : 1 sum to 10. The ID, dash, detail and remove columns get
            // 10%, 5%, 75% and 10% of the star space.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var idStack = new StackLayout();
            var idLabel = new Label { FontSize = smallSize };
            idLabel.SetBinding(Label.TextProperty, "FamilyMemberID");
            idLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            idStack.Children.Add(idLabel);
            Grid.SetRow(idStack, 0);
            Grid.SetColumn(idStack, 0);
            grid.Children.Add(idStack);

            var separatorStack = new StackLayout();
            // The empty header takes the place of the name label in the detail column, so each
            // dash lines up with one detail row.
            var separatorHeader = new Label { Text = "", FontSize = smallSize };
            separatorHeader.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            separatorStack.Children.Add(separatorHeader);
            // Seven dashes, one per entry in detailPaths. Changing either count puts the two
            // columns out of step.
            for (int i = 0; i < 7; i++)
            {
                separatorStack.Children.Add(new Label { Text = "-", Style = infoLabelStyle });
            }
            Grid.SetRow(separatorStack, 0);
            Grid.SetColumn(separatorStack, 1);
            grid.Children.Add(separatorStack);

            var detailStack = new StackLayout();
            var nameLabel = new Label { FontSize = smallSize };
            nameLabel.SetBinding(Label.TextProperty, "FamilyMemberName");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            detailStack.Children.Add(nameLabel);
            // Binding paths are resolved against the row item's properties. A path that matches no
            // property leaves its label blank instead of throwing.
            var detailPaths = new[]
            {
                "FamilyMemberGenderName",
                "FamilyMemberDOB",
                "FamilyMemberNRC",
                "FamilyMemberOccupation",
                "FamilyMemberEconomicRelationName",
                "FamilyMemberRelationship",
                "FamilyMemberPhone"
            };
            foreach (var path in detailPaths)
            {
                var detailLabel = new Label { Style = infoLabelStyle };
                detailLabel.SetBinding(Label.TextProperty, path);
                detailStack.Children.Add(detailLabel);
            }
            Grid.SetRow(detailStack, 0);
            Grid.SetColumn(detailStack, 2);
            grid.Children.Add(detailStack);

            var removeStack = new StackLayout();
            var removeFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Binding "." gives the recognizer the row item itself as context, which is how the
            // tap handler can tell which member's icon was tapped.
            removeTap.SetBinding(BindableObject.BindingContextProperty, ".");
            removeTap.Tapped += btnRemove_Clicked;
            removeFrame.GestureRecognizers.Add(removeTap);
            var removeIcon = new Image
            {
                HeightRequest = 25,
                WidthRequest = 20,
                Source = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? ImageSource.FromFile("feather_square_cross_purple.png")
                    : null
            };
            removeFrame.Content = removeIcon;
            removeStack.Children.Add(removeFrame);
            Grid.SetRow(removeStack, 0);
            Grid.SetColumn(removeStack, 3);
            grid.Children.Add(removeStack);

            card.Content = grid;

            return new ListViewTemplateCell { View = card };
        }

        /// <summary>
        /// Page resources take precedence over application resources. Returns null when the key is
        /// in neither.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                // If the page holds the key but the value is not a Style, this returns null
                // without consulting the application resources.
                return pageValue as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }

            return null;
        }
    }
}
