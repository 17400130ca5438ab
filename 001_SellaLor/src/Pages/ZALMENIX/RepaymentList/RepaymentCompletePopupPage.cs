/*
 * Builds a centred popup with one message and an OK button that closes it. Status 9 picks the
 * default message, and every other status picks the completion message. Both the message and the
 * button text are converted to Zawgyi unless isZawGyi is "unicode".
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    // Shown over the repayment schedule of a loan that is fully repaid or, status 9, in default.
    public class RepaymentCompletePopupPage : PopupPage
    {
        public RepaymentCompletePopupPage(int status)
        {
            string message = status == 9 ? TextResources.Repayment_Default_Msg : TextResources.Repayment_Complete_Msg;
            string ok = TextResources.OK;
            if (GlobalFunction.isZawGyi != "unicode")
            {
                message = Converter.Uni2ZG(message);
                ok = Converter.Uni2ZG(ok);
            }
            // The styles are looked up by key in the application resources, so TwoButtonStyle and
            // InfoLabel must exist there before this popup is built; a missing key throws.
            var btnClose = new Button { Text = ok, Style = (Style)Application.Current.Resources["TwoButtonStyle"] };
            btnClose.Clicked += async (sender, e) => await PopupNavigation.Instance.PopAsync();
            Content = new Frame
            {
                Margin = new Thickness(30),
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Children = { new Label { Text = message, Style = (Style)Application.Current.Resources["InfoLabel"] }, btnClose }
                }
            };
        }
    }
}
