/*
 * Shows a customer's repayment records in three tabs, keyed by the status codes 1, 8 and 9. Each
 * tab tap changes the title, the tab border highlight and the filtered list contents. On each
 * appearance the page asks the view model to load records for the approve status, then copies the
 * records matching the current tab into LoanPendingSource. Tab taps re-filter the loaded
 * ZALMENIXPend records in memory without a new request. NoPendingList must run after every filter
 * so the view model's Visible flag matches the result. Tapping a record opens CashRepaymentList,
 * and leaving the page takes two back presses.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Telerik.XamarinForms.DataControls;

using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.ViewModels.Pages;
using SellaLor.Pages.ZALMENIX.PendingList;
using SellaLor.Services.ZALMENIXPendingList;

using Telerik.XamarinForms.DataControls.ListView;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using SellaLor.Models;
using SellaLor.Util;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXRepaymentList : ContentPage
    {
        /// <summary>
        /// Once the constructor runs, this holds the same collection object as the view model's
        /// ZALMENIXPend, so the collection created here is dropped.
        /// </summary>
        public ObservableCollection<ZALMENIXPending> _ZALMENIXPend = new ObservableCollection<ZALMENIXPending>();


        /// <summary>
        /// Back-press counter used by OnBackButtonPressed; reset to 0 on each appearance.
        /// </summary>
        int Count;

        /// <summary>
        /// Read here, again in the constructor and again on each appearance; int.Parse throws if
        /// the stored setting is not an integer string.
        /// </summary>
        int customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
        public IMFIPendingListService _DataClient;
        /// <summary>
        /// Set once in the constructor, in the script chosen by isZawGyi.
        /// </summary>
        String ApproveTitle, CompleteTitle, DefaultTitle;

        ZALMENIXPendingListViewModel ZALMENIXPendingView;
        /// <summary>
        /// Set while OnItemSelected is pushing a page, so further taps in that window are ignored.
        /// </summary>
        bool disableMultiClick;

        String isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// Status of the selected tab. It starts on approve and decides both the title and which
        /// records the filters keep.
        /// </summary>
        int clickStatus = 1;
        /// <summary>
        /// Compared against each record's status field; cancelStatus is declared alongside but
        /// never read.
        /// </summary>
        int approveStatus = 1;
        int cancelStatus = 7;
        int completeStatus = 8;
        int defaultStatus = 9;


        /// <summary>
        /// Builds the page in order: localized titles, data service, view model, then the
        /// empty-state check, with the approve tab highlighted in PrimaryColor.
        /// </summary>
        public ZALMENIXRepaymentList()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Only the exact value "unicode" uses the resource strings unchanged; any other value
            // passes each string through Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                Record.Text = TextResources.PendingList_NoList;
                ApproveTitle = TextResources.Repayment_menu;
                CompleteTitle = TextResources.Received_Title;
                DefaultTitle = TextResources.Default_Title;
                Title = ApproveTitle;
            }
            else
            {
                Record.Text = Converter.Uni2ZG(TextResources.PendingList_NoList);
                ApproveTitle = Converter.Uni2ZG(TextResources.Repayment_menu);
                CompleteTitle = Converter.Uni2ZG(TextResources.Received_Title);
                DefaultTitle = Converter.Uni2ZG(TextResources.Default_Title);
                Title = ApproveTitle;
            }
            lblTitle.Text = ApproveTitle;

            customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
            _DataClient = DependencyService.Get<IMFIPendingListService>();

            ZALMENIXPending zalmenixPend = new ZALMENIXPending();
            zalmenixPend.customerid = customerid;
            // The view model starts from a record carrying only the customer id, and it is also
            // the page's binding context.
            BindingContext = ZALMENIXPendingView = new ZALMENIXPendingListViewModel(zalmenixPend);
            
            this._ZALMENIXPend = ZALMENIXPendingView.ZALMENIXPend;
            // Runs while LoanPendingSource is still empty, so Visible starts out true.
            NoPendingList();
            repayAccept.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
            repayComplete.BorderColor = (Color)Application.Current.Resources["BgColor"];
            repayDefault.BorderColor = (Color)Application.Current.Resources["BgColor"];


        }

        /// <summary>
        /// Clears the loaded records, then requests the first row with page size 3 for
        /// approveStatus, whatever tab is selected. The same request object is stored in
        /// PostDataObject and passed to LoadItemsCommand.
        /// </summary>
        public void getPendingList()
        {

            ZALMENIXPendingView.ZALMENIXPend.Clear();
            JObject requestObj = new JObject
            {
                {"Cur_Row",1 },
                {"customerid",customerid },
                {"pageSize",3 },
                {"Status",approveStatus },
                {"Change","False" }
            };
            ZALMENIXPendingView.PostDataObject = requestObj;
            ZALMENIXPendingView.LoadItemsCommand.Execute(requestObj);
        }

        public async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            try
            {
                // The banner only reports the connection state; the reload below still goes
                // through App.ExecuteIfConnected.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    lblNetwork.Text = "No Internet Connection...";
                    stkNetworkStatus.IsVisible = true;
                }
                else
                {
                    lblNetwork.Text = "";
                    stkNetworkStatus.IsVisible = false;
                }

                await App.ExecuteIfConnected(async () => {
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    // Resetting Count here means a back press made before leaving and returning
                    // does not count toward the exit pair.
                    Count = 0;
                    customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
                    getPendingList();

                    // Restores the title of the last tapped tab; any status other than 8 or 9
                    // falls back to the approve title.
                    if (clickStatus == approveStatus)
                    {
                        Title = ApproveTitle;
                        lblTitle.Text = ApproveTitle;
                    }
                    else if (clickStatus == completeStatus)
                    {
                        Title = CompleteTitle;
                        lblTitle.Text = CompleteTitle;
                    }
                    else if (clickStatus == defaultStatus)
                    {
                        Title = DefaultTitle;
                        lblTitle.Text = DefaultTitle;
                    }
                    else
                    {
                        Title = ApproveTitle;
                        lblTitle.Text = ApproveTitle;
                    }

                    // Filters whatever ZALMENIXPend holds when the loop runs. For example, with
                    // clickStatus 8, only records whose status is 8 are copied.
                    foreach (ZALMENIXPending ln in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (ln.status == clickStatus)
                        {
                            ZALMENIXPendingView.LoanPendingSource.Add(ln);
                        }
                    }

                    NoPendingList();
                });
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }
        }

        /// <summary>
        /// Selects the approve tab and re-filters the loaded records without a server request.
        /// </summary>
        public async void TapAccept(object sender, EventArgs e)
        {
            
            await App.ExecuteIfConnected(async () => {
                try
                {
                    clickStatus = approveStatus;
                    ZALMENIXPendingView.LoanPendingSource.Clear();

                    Title = ApproveTitle;
                    lblTitle.Text = ApproveTitle;

                    foreach (ZALMENIXPending ln in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (ln.status == approveStatus)
                        {
                            ZALMENIXPendingView.LoanPendingSource.Add(ln);
                        }
                    }

                    NoPendingList();
                    // Stops any pull-to-refresh indicator still showing.
                    ItemsListView.EndRefresh(false);

                    // The selected tab's button gets PrimaryColor and the other two get BgColor.
                    repayAccept.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    repayComplete.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    repayDefault.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }
            });

            
        }

        /// <summary>
        /// Same steps as TapAccept, for status 8, with the middle button highlighted.
        /// </summary>
        public async void TapComplete(object sender, EventArgs e)
        {

            await App.ExecuteIfConnected(async () => {
                try
                {
                    clickStatus = completeStatus;
                    ZALMENIXPendingView.LoanPendingSource.Clear();

                    Title = CompleteTitle;
                    lblTitle.Text = CompleteTitle;


                    foreach (ZALMENIXPending ln in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (ln.status == clickStatus)
                        {
                            ZALMENIXPendingView.LoanPendingSource.Add(ln);
                        }
                    }

                    NoPendingList();
                    ItemsListView.EndRefresh(false);

                    repayAccept.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    repayComplete.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    repayDefault.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }
            });
        }

        /// <summary>
        /// Same steps as TapAccept, for status 9, with the third button highlighted.
        /// </summary>
        public async void TapDefault(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    clickStatus = defaultStatus;
                    ZALMENIXPendingView.LoanPendingSource.Clear();

                    Title = DefaultTitle;
                    lblTitle.Text = DefaultTitle;
                    foreach (ZALMENIXPending ln in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (ln.status == clickStatus)
                        {
                            ZALMENIXPendingView.LoanPendingSource.Add(ln);
                        }
                    }

                    NoPendingList();
                    ItemsListView.EndRefresh(false);

                    repayAccept.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    repayComplete.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    repayDefault.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }
            });
        }

        /// <summary>
        /// A pull to refresh only hides the indicator; no data is reloaded.
        /// </summary>
        public void RefreshAsync(object sender, PullToRefreshRequestedEventArgs e)
        {
            ItemsListView.EndRefresh(false);
        }

        /// <summary>
        /// Opens CashRepaymentList for the tapped record. The disableMultiClick flag ignores taps
        /// made while a push is in progress, and exceptions are swallowed.
        /// </summary>
        public async void OnItemSelected(object sender, ItemTapEventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    await App.ExecuteIfConnected(async () =>
                    {
                        if (!disableMultiClick)
                        {
                            disableMultiClick = true;
                            // A tapped item that is not a ZALMENIXPending skips navigation, but
                            // the flag is still cleared.
                            var item = e.Item as ZALMENIXPending;
                            if (null != item)
                            {
                                await Navigation.PushAsync(new CashRepaymentList(item));

                                // Clearing the selection after the push lets the same row be
                                // tapped again.
                                ItemsListView.SelectedItem = null;
                            }
                            disableMultiClick = false;
                        }
                    });
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Sets the view model's Visible flag to true when the filtered source is empty and to
        /// false otherwise. Call it after every change to LoanPendingSource.
        /// </summary>
        public void NoPendingList()
        {
            if (ZALMENIXPendingView.LoanPendingSource.Count == 0)
            {
                ZALMENIXPendingView.Visible = true;
            }
            else
            {
                ZALMENIXPendingView.Visible = false;
            }
        }

        /// <summary>
        /// Needs two presses to leave. The first press sets Count to 1, shows the toast and returns
        /// true, which consumes the press. The second sets Count to 2, resets it to 0 and returns
        /// false, which lets the default back action run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Count++;
            if (Count == 2)
            {
                Count = 0;
                return false;
            }
            DependencyService.Get<Toast>().Show("Press again to exit");
            return true;
        }
    }
}
