/*
 * Builds in code the row template for a notification list. Each row is a ViewCell holding a
 * three-column grid: a number cell, a title and date block, and a "Check" button, all bound to
 * properties of the row's item. FindStyle resolves styles by looking through parentValues before
 * falling back to the application's resources. The button's Clicked event goes to root's handler,
 * so root must be set before LoadDataTemplate runs.
 */
using SellaLor.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    public partial class ZALMENIXPendingDetail : ContentPage
    {
        private sealed partial class NotificationTemplate
        {
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                var grid = new Grid
                {
                    ColumnSpacing = 1d,
                    RowSpacing = 1d
                };
                // The single row is fixed at 70 units, and the info stack's HeightRequest matches
                // it.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70d) });
                // Star widths split the space 1:7:2 after spacing. For example, 300 units minus
                // two 1-unit gaps leaves 298, giving columns of 29.8, 208.6 and 59.6.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7d, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });

                var numberStack = new StackLayout();
                Grid.SetColumn(numberStack, 0);
                // Each of the three stacks binds BackgroundColor on its own so the row takes the
                // item's colour. The grid itself is unbound, so the 1-unit gaps show the grid's
                // background.
                numberStack.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var numberLabel = new Label
                {
                    Style = FindStyle("AdditionInfoLabel"),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                numberLabel.SetBinding(Label.TextProperty, "No");
                numberStack.Children.Add(numberLabel);
                grid.Children.Add(numberStack);

                var infoStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HeightRequest = 70d
                };
                Grid.SetColumn(infoStack, 1);
                infoStack.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var titleLabel = new MultiLineLabel
                {
                    FontSize = 13d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5d, 5d, 0d, 0d)
                };
                // The two-line limit, together with tail truncation, keeps long titles inside the
                // 70-unit row.
                titleLabel.SetValue(MultiLineLabel.LinesProperty, 2);
                titleLabel.SetBinding(Label.TextProperty, "notificationtitle");
                infoStack.Children.Add(titleLabel);

                var dateLabel = new Label
                {
                    FontSize = 10d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(5d, 0d, 0d, 5d)
                };
                // The format applies only when createddate is a formattable date value, and it
                // puts two spaces between the date and the time. A string value would pass through
                // unchanged.
                dateLabel.SetBinding(Label.TextProperty, "createddate", stringFormat: "{0:MMM dd, yyyy  hh:mm tt}");
                infoStack.Children.Add(dateLabel);
                grid.Children.Add(infoStack);

                var buttonStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(buttonStack, 2);
                buttonStack.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var btnView = new Button
                {
                    StyleId = "btnView",
                    FontSize = 10d,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 60d,
                    Text = "Check",
                    Style = FindStyle("TwoButtonStyle")
                };
                // Every row shares the page's single handler, which can only tell rows apart
                // through the CommandParameter bound below.
                btnView.Clicked += root.btnViewDetail_Clicked;
                btnView.SetBinding(Button.CommandParameterProperty, "customer_notificationid");
                buttonStack.Children.Add(btnView);
                grid.Children.Add(buttonStack);

                // Each cell gets its own name scope, so every row can register "btnView" without
                // the names clashing across rows.
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);
                ((INameScope)nameScope).RegisterName("btnView", btnView);

                viewCell.View = grid;
                return viewCell;
            }

            private Style FindStyle(string key)
            {
                // The first parent whose resources contain the key wins. A matching resource that
                // is not a Style makes the cast throw.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return (Style)value;
                    }
                }

                // This fallback needs Application.Current to be set. A key that is missing here
                // throws instead of returning null.
                return (Style)Application.Current.Resources[key];
            }
        }
    }
}
