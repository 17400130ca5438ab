/*
 * Loads the customer notifications for the pending-detail page and decides whether the
 * notification grid is shown. The list is bound and sized from the view model's collection. The
 * grid is hidden when the list is empty or the status is approved, rejected or cancelled; for
 * group customers, an approved or rejected group loan status also hides it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList

{
    public partial class ZALMENIXPendingDetail : ContentPage

    {

        private async void LoadWithdrawItems()

        {

            try

            {

                // The load command runs first so the binding and count checks below read the
                // collection after it has been invoked.
                ZALMENIXPendView.LoadNotiItemCommand.Execute(null);

                CustNoti.ItemsSource = ZALMENIXPendView.CustomerNotificationList;

                // Each row gets 70 units, so 3 notifications give a height of 210 and an empty
                // list gives 0.
                CustNoti.HeightRequest = ZALMENIXPendView.CustomerNotificationList.Count * 70;

                if (ZALMENIXPendView.CustomerNotificationList.Count == 0)

                {

                    stkNotiGrid.IsVisible = false;

                }

                else

                {

                    // A group id of 0 takes the individual path, which checks only the record's
                    // own status. Any other id checks the group loan status before the record's
                    // status.
                    if (Up.customer_groupid == 0)

                    {

                        if (Up.status == rejectStatus)

                        {

                            stkNotiGrid.IsVisible = false;

                        }

                        else if (Up.status == approveStatus)

                        {

                            stkNotiGrid.IsVisible = false;

                        }

                        else if (Up.status == cancelStatus)

                        {

                            stkNotiGrid.IsVisible = false;

                        }

                        else

                        {

                            // The grid stays visible only when the status is none of reject,
                            // approve or cancel.
                            stkNotiGrid.IsVisible = true;

                        }

                    }

                    else if (Up.GroupLoanStatus == approveStatus)

                    {

                        stkNotiGrid.IsVisible = false;

                    }

                    else if (Up.GroupLoanStatus == rejectStatus)

                    {

                        stkNotiGrid.IsVisible = false;

                    }

                    else if (Up.status == approveStatus)

                    {

                        stkNotiGrid.IsVisible = false;

                    }

                    else if (Up.status == rejectStatus)

                    {

                        stkNotiGrid.IsVisible = false;

                    }

                    else if (Up.status == cancelStatus)

                    {

                        stkNotiGrid.IsVisible = false;

                    }

                    else

                    {

                        stkNotiGrid.IsVisible = true;

                    }

                    

                }





            }

            catch (Exception ex)

            {

                // A failure while loading or binding is only written to the console, and the page
                // stays as it was.
                Console.WriteLine(ex.Message);

            }

        }

    }



}
