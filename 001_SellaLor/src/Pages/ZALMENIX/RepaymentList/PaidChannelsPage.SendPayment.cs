/*
 * Handles the send button for a repayment: it checks the fields the chosen paid channel requires,
 * asks for confirmation, then posts the collected payment through RepaymentService. The selected
 * channel number picks one of four validation sequences, and each reports the first missing value
 * in an alert and stops there. After confirmation, GetPaymentData fills PaymentData, which
 * SendPaymentData then reads. A status code of "1" in the response's data object closes the page.
 * The button is disabled while this runs and re-enabled afterwards, whether the attempt succeeds,
 * is declined or throws.
 */
using SellaLor.Models;
using System;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    public partial class PaidChannelsPage : ContentPage
    {	
		//Paid Channel btn button Click
		private async void SendPaymentDataClicked(object sender, EventArgs e)
		{	
			// The whole handler runs only through App.ExecuteIfConnected, which decides what
			// happens when offline.
			await App.ExecuteIfConnected(async () =>
			{
				try
				{
					// Disabling first stops a second tap from starting a parallel send while
					// alerts or the request are awaited.
					btnSendPaymentData.IsEnabled = false;
					#region Get Entered Data
					// Zero means no channel is chosen yet; a value above four matches no branch,
					// so nothing is shown and the button is just re-enabled.
					if (SelectedPaidChannel == 0)
						await DisplayAlert(Waloan, Fill_PaymentMethod, OK);
					#region Counter
					else if (SelectedPaidChannel == 1)
					{
						// Checks run in order and only the first failing one is reported; for
						// example, an empty officer name is shown even when the receipt photo is
						// also missing. Whitespace-only text counts as empty.
						if (PaidChannelsViewModel.SelectedPaymentService == null)
							await DisplayAlert(Waloan, Fill_CounterBranchCode, OK);
						else if (txtLoanOfficerName.Text == null || txtLoanOfficerName.Text.Trim() == "")
							await DisplayAlert(Waloan, Fill_LoanOfficerName, OK);
						else if (txtPaidTransactionID.Text == null || txtPaidTransactionID.Text.Trim() == "")
							await DisplayAlert(Waloan, Fill_CounterReceiptNo, OK);
						else if (imgPaymentReceiptPath == null)
							await DisplayAlert(Waloan, Fill_CounterReceiptPhoto, OK);
						else
						{
							// Answering "No" sends nothing and leaves the entered values as they
							// are.
							if (await DisplayAlert(Waloan, SendConfirmMsg, "Yes", "No"))
							{
								// Must run before the send, because SendPaymentData is passed the
								// PaymentData this call prepares.
								GetPaymentData();
								dynamic sendPaymentResponse = await RepaymentService.SendPaymentData(PaymentData);
								if(sendPaymentResponse != null)
								{
									// The response is read dynamically as data.statuscode; any
									// code other than the string "1" shows the failure alert and
									// keeps the page open.
									if (sendPaymentResponse["data"]["statuscode"].ToString() == "1")
									{
										await DisplayAlert(Waloan, SendSuccessMsg, OK);
										// Popping returns to the previous page, so the re-enable
										// below applies to a page already left.
										await Navigation.PopAsync();
									}
									else
										await DisplayAlert(Waloan, SendFailMsg, OK);
								}
							}
						}
					}
					#endregion
					#region BTOnline
					else if (SelectedPaidChannel == 2)
					{
						// Same flow as the Counter region, but without the loan officer name
						// check.
						if (PaidChannelsViewModel.SelectedPaymentService == null)
							await DisplayAlert(Waloan, Fill_BTBankCode, OK);
						else if (txtPaidTransactionID.Text == null || txtPaidTransactionID.Text.Trim() == "")
							await DisplayAlert(Waloan, Fill_BTTransactionNo, OK);
						else if (imgPaymentReceiptPath == null)
							await DisplayAlert(Waloan, Fill_BTReceiptPhoto, OK);
						else
						{
							if (await DisplayAlert(Waloan, SendConfirmMsg, "Yes", "No"))
							{
								GetPaymentData();
								dynamic sendPaymentResponse = await RepaymentService.SendPaymentData(PaymentData);
								if (sendPaymentResponse != null)
								{
									if (sendPaymentResponse["data"]["statuscode"].ToString() == "1")
									{
										await DisplayAlert(Waloan, SendSuccessMsg, OK);
										await Navigation.PopAsync();
									}
									else
										await DisplayAlert(Waloan, SendFailMsg, OK);
								}
							}
						}

					}
					#endregion
					#region EwalletOnline
					else if (SelectedPaidChannel == 3)
					{
						if (PaidChannelsViewModel.SelectedPaymentService == null)
							await DisplayAlert(Waloan, Fill_EWBankCode, OK);
						else if (txtPaidTransactionID.Text == null || txtPaidTransactionID.Text.Trim() == "")
							await DisplayAlert(Waloan, Fill_EWTransactionNo, OK);
						else if (imgPaymentReceiptPath == null)
							await DisplayAlert(Waloan, Fill_EWReceiptPhoto, OK);
						else
						{
							if (await DisplayAlert(Waloan, SendConfirmMsg, "Yes", "No"))
							{
								GetPaymentData();
								dynamic sendPaymentResponse = await RepaymentService.SendPaymentData(PaymentData);
								if (sendPaymentResponse != null)
								{
									if (sendPaymentResponse["data"]["statuscode"].ToString() == "1")
									{
										await DisplayAlert(Waloan, SendSuccessMsg, OK);
										await Navigation.PopAsync();
									}
									else
										await DisplayAlert(Waloan, SendFailMsg, OK);
								}
							}
						}

					}
					#endregion
					#region Outlet
					else if (SelectedPaidChannel == 4)
					{
						if (PaidChannelsViewModel.SelectedPaymentService == null)
							await DisplayAlert(Waloan, Fill_OutletCode, OK);
						else if (txtPaidTransactionID.Text == null || txtPaidTransactionID.Text.Trim() == "")
							await DisplayAlert(Waloan, Fill_OutletReceiptNo, OK);
						else if (imgPaymentReceiptPath == null)
							await DisplayAlert(Waloan, Fill_OutletReceiptPhoto, OK);
						else
						{
							if (await DisplayAlert(Waloan, SendConfirmMsg, "Yes", "No"))
							{
								GetPaymentData();
								dynamic sendPaymentResponse = await RepaymentService.SendPaymentData(PaymentData);
								if (sendPaymentResponse != null)
								{
									if (sendPaymentResponse["data"]["statuscode"].ToString() == "1")
									{
										await DisplayAlert(Waloan, SendSuccessMsg, OK);
										await Navigation.PopAsync();
									}
									else
										await DisplayAlert(Waloan, SendFailMsg, OK);
								}
							}
						}

					}
					#endregion
					#endregion

					btnSendPaymentData.IsEnabled = true;
				}
				catch (Exception ex)
				{
					// Any thrown error lands here, including a response without the data or
					// statuscode keys; it is only written to the console, so no alert is shown.
					btnSendPaymentData.IsEnabled = true;
					Console.WriteLine(ex.Message);
				}
			});
		}
	}

    
}
