/*
 * Builds in code a header row: a grid tinted by the "PrimaryColor" dynamic resource, holding an
 * arrow label that flips when the bound item's IsExpanded matches true, and a title label bound to
 * the whole binding context. Each call returns a new grid, so every header gets its own controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{    
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FamilyMemberInfoPage : ContentPage
	{     
        private sealed class GroupHeaderTemplate
        {
            internal object LoadDataTemplate()
            {
                var headerGrid = new Grid();
                headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Star) });
                // The Auto column fits the arrow, and the default star column gives the title the
                // remaining width.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var expandLabel = new Label
                {
                    Text = "▸",
                    Margin = new Thickness(8, 6, 0, 6),
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };

                // While IsExpanded matches "True", the setter shows the down arrow; once it stops
                // matching, the text falls back to "▸".
                var expandedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsExpanded"),
                    Value = "True"
                };
                expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "▾" });
                expandLabel.Triggers.Add(expandedTrigger);
                headerGrid.Children.Add(expandLabel);

                var titleLabel = new Label
                {
                    Margin = new Thickness(0, 12, 0, 6),
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start
                };
                // The "." path binds the binding context itself, so the title shows that object's
                // text form.
                titleLabel.SetBinding(Label.TextProperty, new Binding("."));
                // The arrow stays in the default column 0, so this puts the title beside it.
                Grid.SetColumn(titleLabel, 1);
                headerGrid.Children.Add(titleLabel);

                return headerGrid;
            }
        }
    }
}
