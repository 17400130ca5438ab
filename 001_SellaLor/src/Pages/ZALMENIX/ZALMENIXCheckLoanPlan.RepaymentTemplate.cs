/*
 * Builds a list cell in code for a loan repayment plan. The cell is a four-column grid: a period
 * label, then three amount columns, each followed by a "Ks" currency label. Every label and
 * background is bound to a property of the row's binding context. Styles are looked up first in
 * the resources of the elements in parentValues, then in the application resources. parentValues
 * must be set before LoadDataTemplate runs for the parent lookup to take effect.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class ZALMENIXCheckLoanPlan : ContentPage
    {
        public ZALMENIXCheckLoanPlan()
        {
            InitializeComponent();
        }

        private sealed partial class RepaymentItemTemplate
        {
            internal ZALMENIXCheckLoanPlan root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid
                {
                    RowSpacing = 1d,
                    ColumnSpacing = 1d
                };
                // A single star row fills the cell height. The columns split 1.6:2.8:2.8:2.8 out
                // of 10 stars, so the period gets 16% of the width and each amount column 28%.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.8, GridUnitType.Star) });

                var periodLayout = new StackLayout { HeightRequest = 35d };
                Grid.SetColumn(periodLayout, 0);
                // Every cell in a row binds BackgroundColor on the item, so the whole row takes
                // the item's color.
                periodLayout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
                var periodLabel = new Label
                {
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                periodLabel.SetBinding(Label.TextProperty, "Periods");
                periodLabel.Style = FindStyle("LoanPlanLabel");
                periodLayout.Children.Add(periodLabel);
                grid.Children.Add(periodLayout);

                grid.Children.Add(CreateAmountColumn(1, "Principle"));
                grid.Children.Add(CreateAmountColumn(2, "InterestForMonth"));
                grid.Children.Add(CreateAmountColumn(3, "Repayment"));

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// The amount label's text binds to path, and a fixed "Ks" label follows it in a
            /// horizontal stack. The cell has the same 35 height and background binding as the
            /// period cell.
            /// </summary>
            private StackLayout CreateAmountColumn(int column, string path)
            {
                var layout = new StackLayout
                {
                    HeightRequest = 35d,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(layout, column);
                layout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var amountLabel = new Label { TextColor = Color.Black };
                amountLabel.SetBinding(Label.TextProperty, path);
                amountLabel.Style = FindStyle("LoanPlanLabel");
                layout.Children.Add(amountLabel);

                var currencyLabel = new Label { Text = "Ks" };
                currencyLabel.Style = FindStyle("KsLabel");
                layout.Children.Add(currencyLabel);

                return layout;
            }

            private Style FindStyle(string key)
            {
                if (parentValues != null)
                {
                    // Parents are searched in array order, and the first element whose resources
                    // hold key wins. A null array goes straight to the application resources.
                    foreach (object parent in parentValues)
                    {
                        // The value found is cast to Style, so a resource of another type under
                        // key throws instead of being skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return (Style)value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return (Style)appValue;
                // Thrown when neither the parents nor the application have the key, so building
                // the cell fails rather than producing unstyled labels.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
