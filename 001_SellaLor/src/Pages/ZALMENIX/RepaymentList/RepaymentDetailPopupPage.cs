/*
 * Lays out one "caption : value" label for each of six fields of a LoanRepaymentModel, in a fixed
 * order, then an OK button that closes the popup. Captions pass through the Zawgyi conversion
 * unless isZawGyi is "unicode". Values are shown as the model gives them.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    // One instalment of the repayment schedule: due date, amounts, status and what was paid.
    public class RepaymentDetailPopupPage : PopupPage
    {
        public RepaymentDetailPopupPage(LoanRepaymentModel item, int loanType)
        {
            var rows = new StackLayout();
            // The local function appends to the shared stack, so the order of the calls below is
            // the order on screen; e.g. the Status caption and the value "Paid" make "Status :
            // Paid".
            void Row(string caption, string value)
            {
                caption = GlobalFunction.isZawGyi == "unicode" ? caption : Converter.Uni2ZG(caption);
                rows.Children.Add(new Label { Text = caption + " : " + value, Style = (Style)Application.Current.Resources["InfoLabel"] });
            }
            Row(TextResources.Number, item.InstallmentMonth);
            Row(TextResources.DueDate, item.RepaymentDueDate);
            Row(TextResources.Repayment_Amount, item.TotalRepaymentAmountText);
            Row(TextResources.Status, item.RepaymentStatusName);
            Row(TextResources.Paid_Date, item.PaidDate);
            Row(TextResources.Paid_Amount, item.PaidAmount);
            var btnClose = new Button { Text = TextResources.OK, Style = (Style)Application.Current.Resources["TwoButtonStyle"] };
            btnClose.Clicked += async (sender, e) => await PopupNavigation.Instance.PopAsync();
            // Added after all six rows, so the button sits last, below the paid amount.
            rows.Children.Add(btnClose);
            Content = new Frame { Margin = new Thickness(30), VerticalOptions = LayoutOptions.Center, Content = rows };
        }
    }
}
