/*
 * Shows the signed-in customer's loan applications in a popup: a title, a list whose rows show
 * each item's loan_type1 over its statuscheck, and an OK button that closes it. The constructor
 * builds the layout first and queues the data load on the main thread. That load posts a paging
 * request for the customer in the CustomerID setting to IMFIPendingListService.GetPendingList, and
 * its result becomes the list's items. Texts are converted to Zawgyi unless isZawGyi is "unicode".
 */
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Util;
using System;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // "View history" on LoanApplyConfirm: the customer's loan applications (PendingList service), closed with OK.
    public class LoanHistoryPopupPage : PopupPage
    {
        public LoanHistoryPopupPage()
        {
            // The setting is read once, so changing it while the popup is open does not relabel
            // the popup.
            bool isUnicode = GlobalFunction.isZawGyi == "unicode";
            var title = new Label { Text = isUnicode ? TextResources.View_History : Converter.Uni2ZG(TextResources.View_History), FontAttributes = FontAttributes.Bold };
            var history = new ListView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    // Both bindings go by property name; an item without loan_type1 or statuscheck
                    // shows an empty line there, because a Xamarin binding to a missing property
                    // raises no error.
                    cell.SetBinding(TextCell.TextProperty, "loan_type1");
                    cell.SetBinding(TextCell.DetailProperty, "statuscheck");
                    return cell;
                })
            };
            var close = new Button { Text = isUnicode ? TextResources.OK : Converter.Uni2ZG(TextResources.OK) };
            close.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();
            Content = new StackLayout { Padding = new Thickness(20), BackgroundColor = Color.White, Children = { title, history, close } };

            // Queued rather than awaited, because a constructor cannot await; the list stays empty
            // until GetPendingList returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    JObject pend = new JObject();
                    // A CustomerID value that Convert.ToInt32 cannot convert throws here and ends
                    // in the catch below.
                    pend.Add("customerid", Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID")));
                    // Row 1 with page size 100 asks for the first page only, so at most the first
                    // 100 applications are requested.
                    pend.Add("Cur_Row", 1);
                    pend.Add("pageSize", 100);
                    pend.Add("Change", 0);
                    pend.Add("Status", 0);
                    history.ItemsSource = await DependencyService.Get<IMFIPendingListService>().GetPendingList(pend);
                }
                catch (Exception ex)
                {
                    // A failure is only logged: the list stays empty and the user sees no message.
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
