/*
 * Placeholder page that shows the Coming_Soon text as both its title and a centred label.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using Xamarin.Forms;

namespace SellaLor.Pages.ZALMENIX
{
    // the page of a feature not offered yet
    public class ComingSoon : ContentPage
    {
        public ComingSoon()
        {
            // The resource text is used as is only when isZawGyi equals "unicode"; any other
            // value, null included, gets the Zawgyi conversion.
            string text = GlobalFunction.isZawGyi == "unicode" ? TextResources.Coming_Soon : Converter.Uni2ZG(TextResources.Coming_Soon);
            Title = text;
            Content = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }
    }
}
