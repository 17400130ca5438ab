/*
 * Shows the notification list for the customer whose ID is read from app settings, and opens a
 * page chosen by each tapped notification's type. On every appearance the page resets the
 * back-press counter and shows or hides a no-internet banner. Through App.ExecuteIfConnected it
 * then gives the view model a request with Cur_Row 1, pageSize 10 and the customer ID, and binds
 * the list to NotificationSource once the command finishes. The title is passed through Uni2ZG
 * unless the isZawGyi setting is "unicode".
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Pages;
using SellaLor.Pages.ZALMENIX.PendingList;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Telerik.XamarinForms.DataControls.ListView;

namespace SellaLor.Pages.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : ContentPage
    {
        private NotificationPageViewModel notificationPageViewModel;

        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Back presses since the last appearance or since the last allowed exit;
        /// OnBackButtonPressed lets the page close on the second one.
        /// </summary>
        int Count;
        /// <summary>
        /// Read once, when the page is constructed; Convert.ToInt32 gives 0 for a null setting and
        /// throws for non-numeric text.
        /// </summary>
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string ZALMENIXLoanID = App._MFILOAN_ID;

        string groupID;
        /// <summary>
        /// Set while a tapped notification is being opened, so that further taps return early
        /// instead of pushing a second page.
        /// </summary>
        bool disableMultiClick;
        public NotificationPage()
        {
            InitializeComponent();
            BindingContext = notificationPageViewModel = new NotificationPageViewModel(this);

            if (isZawGyi == "unicode")
            {
                Title = TextResources.Notification_List;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Notification_List);
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            try
            {
                Count = 0;

                // The banner reflects connectivity at appearance time only and is set whether or
                // not the fetch below runs.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    lblNetwork.Text = "";
                    stkNetworkStatus.IsVisible = false;
                }
                else
                {
                    lblNetwork.Text = "No Internet Connection...";
                    stkNetworkStatus.IsVisible = true;
                }

                await App.ExecuteIfConnected(async () =>
                {
                    JObject PostData = new JObject
                    {
                        { "Cur_Row", 1 },
                        { "pageSize", 10 },
                        { "customerid", customerId }
                    };
                    notificationPageViewModel.PostDataObject = PostData;
                    await notificationPageViewModel.ExecuteNotificationListCommand();
                    // Assigned only after the command is awaited, so the list is bound to the
                    // collection the command has just filled.
                    ItemsListView.ItemsSource = notificationPageViewModel.NotificationSource;
                });
            }
            catch (Exception)
            {

            }
        }

        private async void ItemsListView_ItemTapped(object sender, ItemTapEventArgs e)
        {
            try
            {
                await App.ExecuteIfConnected(async () =>
                {
                    SellaLor.Models.NotificationModel itemdata = (SellaLor.Models.NotificationModel)e.Item;
                    if (itemdata != null)
                    {
                        if (disableMultiClick)
                        {
                            return;
                        }
                        // Set before any await, so a tap that arrives while PushAsync is running
                        // sees the flag and returns at the check above.
                        disableMultiClick = true;

                        string msg = itemdata.notificationmessage;
                        // Types 1 to 4 open the pending list; 5, 7 and 8 open the group list; 6
                        // opens the join-group page; 99 opens the main page; 9 and 10 open the
                        // repayment list. Any other type opens nothing and only clears the flag.
                        if (itemdata.notificationtype.Equals(1))
                        {
                            await Navigation.PushAsync(new ZALMENIXPendingList1());
                        }
                        else if (itemdata.notificationtype.Equals(2))
                        {
                            await Navigation.PushAsync(new ZALMENIXPendingList1());
                        }
                        else if (itemdata.notificationtype.Equals(3))
                        {
                            await Navigation.PushAsync(new ZALMENIXPendingList1());
                        }
                        else if (itemdata.notificationtype.Equals(4))
                        {
                            await Navigation.PushAsync(new ZALMENIXPendingList1());
                        }
                        else if (itemdata.notificationtype.Equals(5))
                        {
                            await Navigation.PushAsync(new Pages.GroupLoan.GroupList());
                        }
                        else if (itemdata.notificationtype.Equals(6))
                        {
                            // The group ID is the text between the first two single quotes of the
                            // message, for example "join 'G7' now" gives "G7".
                            groupID = betweenStrings(msg, "'", "'");
                            await Navigation.PushAsync(new Pages.GroupLoan.JoinGroup(groupID));
                        }
                        else if (itemdata.notificationtype.Equals(7))
                        {
                            await Navigation.PushAsync(new Pages.GroupLoan.GroupList());
                        }
                        else if (itemdata.notificationtype.Equals(8))
                        {
                            await Navigation.PushAsync(new Pages.GroupLoan.GroupList());
                        }
                        else if (itemdata.notificationtype.Equals(99))
                        {
                            await Navigation.PushAsync(new MainPage());
                        }
                        else if (itemdata.notificationtype.Equals(9) || itemdata.notificationtype.Equals(10))
                        {
                            await Navigation.PushAsync(new Pages.ZALMENIX.RepaymentList.ZALMENIXRepaymentList());
                        }
                        disableMultiClick = false;
                    }
                });
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>
        /// Finds the text just after the first start and ends it at the first end found from that
        /// point. For "a 'X1' b" with start and end "'": the first quote is at index 2, so p1 = 3,
        /// p2 = 5 and Substring(3, 2) gives "X1".
        /// </summary>
        public static string betweenStrings(string text, string start, string end)
        {
            int p1 = text.IndexOf(start) + start.Length;
            int p2 = text.IndexOf(end, p1);

            // With an empty end, everything after start is returned.
            if (end == "") return (text.Substring(p1));
            else return text.Substring(p1, p2 - p1);
        }

        protected override bool OnBackButtonPressed()
        {
            Count = Count + 1;

            // The first press shows the toast and returns true, which consumes it; the second
            // returns false so the default back action runs, and the counter is reset for next
            // time.
            if (Count == 2)
            {
                Count = 0;
                return false;
            }
            else
            {
                DependencyService.Get<Toast>().Show("Press again to exit");
                return true;
            }
        }
    }
}
