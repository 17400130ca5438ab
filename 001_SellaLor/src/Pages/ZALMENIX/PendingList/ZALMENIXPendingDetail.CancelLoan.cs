/*
 * Cancels a pending loan from its detail page through App.ExecuteIfConnected: it asks the user to
 * confirm, runs the view model's cancel command, then reads its cancelResult to report success and
 * pop to the root page, or to report failure.
 */
using System;
using SellaLor.ViewModels.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using Xamarin.Forms.Maps;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
	public partial class ZALMENIXPendingDetail : ContentPage
    {
        async void CancelLoanClicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
            {
                // Disabled first so repeated taps cannot start overlapping cancels.
                btnCancelLoan.IsEnabled = false;
                var ans = await DisplayAlert(Waloan, CancelLoanConfirmMsg, "Yes", "No");

                if (ans)
                {
                    ZALMENIXPendView.LoadCancelLoanCommand.Execute(null);
                    if (ZALMENIXPendView.cancelResult != null)
                    {
                        // Only "1" counts as success, and a null result shows no message.
                        if (ZALMENIXPendView.cancelResult.ToString() == "1")
                        {
                            await DisplayAlert(Waloan, CancelLoanSuccessMsg, OK);
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await DisplayAlert(Waloan, CancelLoanFailMsg, OK);
                        }
                    }
                }
                btnCancelLoan.IsEnabled = true;
            }
                catch (Exception ex)
                {
                    // Re-enabled here too, so an exception does not leave the button disabled.
                    btnCancelLoan.IsEnabled = true;
                    System.Console.WriteLine(ex.Message);
                }
                return;
            });
        }
    }
}
