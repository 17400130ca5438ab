/*
 * Shows a customer's loan applications with tabs for pending, processing, approved-in-principle,
 * approved and rejected. The constructor chooses the caption strings, either as stored or
 * converted with Converter.Uni2ZG depending on GlobalFunction.isZawGyi, then binds a view model
 * seeded with the customer id. On each appearance the page asks the view model to load records
 * into ZALMENIXPend. It then copies the records whose status matches the selected tab into
 * LoanPendingSource, which is the list the user sees. The shared pendingStatus field remembers the
 * selected tab between the tab handlers and later appearances, so the page comes back to that tab.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Statics;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXPendingList1 : ContentPage
    {
        /// <summary>
        /// Counts back presses for the press-twice-to-exit check; it is reset to zero when the page
        /// appears and after the second press.
        /// </summary>
        int Count;
        /// <summary>
        /// Parsed from app settings when the field is initialised, then read again in the
        /// constructor and on every appearance, so a changed CustomerID setting is picked up the
        /// next time the page shows.
        /// </summary>
        int customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
        public IMFIPendingListService _DataClient;
        /// <summary>
        /// After construction this refers to the view model's own ZALMENIXPend collection, so both
        /// names point at the same list of loaded records.
        /// </summary>
        public ObservableCollection<ZALMENIXPending> _ZALMENIXPend = new ObservableCollection<ZALMENIXPending>();
        SellaLor.ViewModels.Pages.ZALMENIXPendingListViewModel ZALMENIXPendingView;
        private string isZawGyi = GlobalFunction.isZawGyi;
        private string PendingTitle, ProcessingTitle, ApproveInPrincipalTitle,ApproveTitle, RejectTitle;
        /// <summary>
        /// Status codes that a record's status is compared with. pendingStatus is reassigned by
        /// every tab handler and holds the code of the tab currently selected, not just the pending
        /// code.
        /// </summary>
        private int pendingStatus = 0, approveStatus = 1, rejectStatus = 2, approveInPrincipalStatus = 4, processingStatus = 6, cancelStatus = 7;
        /// <summary>
        /// Set while a tap is opening a detail page, so further taps that arrive before navigation
        /// finishes are ignored.
        /// </summary>
        private bool disableMultiClick = false;
        public ZALMENIXPendingList1()
        {
            InitializeComponent();
            
            NavigationPage.SetHasNavigationBar(this, false);
            // When the setting equals "unicode" the resource strings are used as they are; any
            // other value runs each caption through Converter.Uni2ZG first.
            if (isZawGyi == "unicode")
            {
                Record.Text = TextResources.PendingList_NoList;
                PendingTitle = TextResources.Pending_List_Menu;
                ProcessingTitle = TextResources.Processing_List;
                ApproveInPrincipalTitle = TextResources.ApproveInPrinciple_List;
                ApproveTitle = TextResources.Approved_List;
                RejectTitle = TextResources.Rejected_List;
                Title = PendingTitle;

            }
            else
            {
                Record.Text = Converter.Uni2ZG(TextResources.PendingList_NoList);
                PendingTitle = Converter.Uni2ZG(TextResources.Pending_List_Menu);
                ProcessingTitle = Converter.Uni2ZG(TextResources.Processing_List);
                ApproveInPrincipalTitle = Converter.Uni2ZG(TextResources.ApproveInPrinciple_List);
                ApproveTitle = Converter.Uni2ZG(TextResources.Approved_List);
                RejectTitle = Converter.Uni2ZG(TextResources.Rejected_List);
                Title = PendingTitle;
            }
            lblTitle.Text = PendingTitle;
            
            // The view model gets a ZALMENIXPending holding only the customer id; the page then
            // reads records from the collections the view model exposes.
            customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
            _DataClient = DependencyService.Get<IMFIPendingListService>();
            ZALMENIXPending ZALMENIXPend = new ZALMENIXPending();
            ZALMENIXPend.customerid = customerid;
            BindingContext = ZALMENIXPendingView = new ZALMENIXPendingListViewModel(ZALMENIXPend);
            this._ZALMENIXPend = ZALMENIXPendingView.ZALMENIXPend;
            // Nothing has been loaded yet, so LoanPendingSource is empty and the no-records state
            // is set at start-up.
            NoPendingList();


            // The selected tab is marked with PrimaryColor and the others with BgColor; each tab
            // handler below repeats this with its own tab highlighted.
            pending.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
            processing.BorderColor = (Color)Application.Current.Resources["BgColor"];
            approveInPrincipal.BorderColor = (Color)Application.Current.Resources["BgColor"];
            approve.BorderColor = (Color)Application.Current.Resources["BgColor"];
            reject.BorderColor = (Color)Application.Current.Resources["BgColor"];
        }
        /// <summary>
        /// Empties the loaded records and asks the view model to fetch them again. The request
        /// keeps the customer id and the status of the selected tab, starts at row 1 and asks for a
        /// page size of 3. It is stored on PostDataObject and also passed to LoadItemsCommand.
        /// </summary>
        public void getPendingList()
        {
            ZALMENIXPendingView.ZALMENIXPend.Clear();
            var request = new JObject()
            {
                { "Cur_Row", 1 },
                { "customerid", customerid}, 
                { "pageSize", 3},
                { "Status",pendingStatus },
                {"Change","False" }
            };
            ZALMENIXPendingView.PostDataObject = request;
            ZALMENIXPendingView.LoadItemsCommand.Execute(request);
        }

        /// <summary>
        /// Only stops the pull-to-refresh indicator; the list contents are left as they are.
        /// </summary>
        public async void RefreshAsync(object sender, PullToRefreshRequestedEventArgs e)
        {
            this.ItemsListView.EndRefresh(false);
        }
        /// <summary>
        /// Selects the pending tab and filters the records already loaded, without a new request.
        /// Example: if ZALMENIXPend holds records with statuses 0, 6 and 0, this shows the two
        /// records with status 0, and the processing tab would show the one with status 6.
        /// </summary>
        public async void RefreshAsyncPending(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // Setting this first means a later appearance reloads and filters for this
                    // same tab.
                    pendingStatus = 0;
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    Title = PendingTitle;
                    lblTitle.Text = PendingTitle;
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == pendingStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    // Runs after the filter loop so the empty-state flag reflects the list that
                    // was just built.
                    NoPendingList();
                    this.ItemsListView.EndRefresh(false);
                    pending.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    processing.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approveInPrincipal.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approve.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    reject.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }
        /// <summary>
        /// Same as the pending handler, but for status 6: it stores 6 as the selected tab, sets the
        /// processing caption and keeps only records with status 6.
        /// </summary>
        async void RefreshAsyncProcessing(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    pendingStatus = 6;
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    Title = ProcessingTitle;
                    lblTitle.Text = ProcessingTitle;
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == processingStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    NoPendingList();
                    this.ItemsListView.EndRefresh(false);
                    pending.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    processing.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    approveInPrincipal.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approve.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    reject.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Selects the approved-in-principle tab with status 4 and shows only records whose status
        /// is 4.
        /// </summary>
        public async void RefreshAsyncApproveInPrincipal(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    pendingStatus = 4;
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    Title = ApproveInPrincipalTitle;
                    lblTitle.Text = ApproveInPrincipalTitle;
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == approveInPrincipalStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    NoPendingList();
                    this.ItemsListView.EndRefresh(false);
                    pending.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    processing.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approveInPrincipal.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    approve.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    reject.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }
        /// <summary>
        /// Selects the approved tab with status 1 and shows only records whose status is 1.
        /// </summary>
        public async void RefreshAsyncApprove(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    pendingStatus = 1;
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    Title = ApproveTitle;
                    lblTitle.Text = ApproveTitle;
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == approveStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    NoPendingList();
                    this.ItemsListView.EndRefresh(false);
                    reject.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    pending.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    processing.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approve.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                    approveInPrincipal.BorderColor = (Color)Application.Current.Resources["BgColor"];
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }
        /// <summary>
        /// Selects the rejected tab with status 2 and shows only records whose status is 2.
        /// </summary>
        public async void RefreshAsyncReject(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    pendingStatus = 2;
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    Title = RejectTitle;
                    lblTitle.Text = RejectTitle;
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == rejectStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    NoPendingList();
                    this.ItemsListView.EndRefresh(false);
                    pending.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    processing.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approve.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    approveInPrincipal.BorderColor = (Color)Application.Current.Resources["BgColor"];
                    reject.BorderColor = (Color)Application.Current.Resources["PrimaryColor"];
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Runs each time the page appears. It updates the network banner straight away, then
        /// reloads and re-filters through App.ExecuteIfConnected.
        /// </summary>
        public async void ContentPage_Appearing(System.Object sender, System.EventArgs e)
        {
            base.OnAppearing();
            try
            {
                #region Network Status
                // The banner is hidden only when Connectivity reports full internet access; any
                // other state, such as limited or unknown access, shows the message.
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
                #endregion

                await App.ExecuteIfConnected(async () => {
                    // The visible list is emptied before reloading so records from an earlier
                    // appearance are not shown twice.
                    ZALMENIXPendingView.LoanPendingSource.Clear();
                    // A new appearance restarts the press-twice-to-exit sequence.
                    Count = 0;
                    customerid = int.Parse(GlobalFunction.ReadAppSetting("CustomerID"));
                    getPendingList();
                    // Picks the caption for the tab remembered in pendingStatus. Any code without
                    // its own branch, such as the cancel code 7, falls back to the pending
                    // caption.
                    if (pendingStatus == 0)
                    {
                        Title = PendingTitle;
                        lblTitle.Text = PendingTitle;
                    }
                    else if (pendingStatus == 1)
                    {
                        Title = ApproveTitle;
                        lblTitle.Text = ApproveTitle;
                    }
                    else if (pendingStatus == 2)
                    {
                        Title = RejectTitle;
                        lblTitle.Text = RejectTitle;
                    }
                    else if (pendingStatus == 4)
                    {
                        Title = ApproveInPrincipalTitle;
                        lblTitle.Text = ApproveInPrincipalTitle;
                    }
                    else if (pendingStatus == 6)
                    {
                        Title = ProcessingTitle;
                        lblTitle.Text = ProcessingTitle;
                    }
                    else
                    {
                        Title = PendingTitle;
                        lblTitle.Text = PendingTitle;
                    }
                    // Filters with the remembered pendingStatus, so the tab chosen before leaving
                    // the page is rebuilt when the user comes back.
                    foreach (var j in ZALMENIXPendingView.ZALMENIXPend)
                    {
                        if (j.status == pendingStatus)
                            ZALMENIXPendingView.LoanPendingSource.Add(j);
                    }
                    NoPendingList();
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the detail page for the tapped record. The flag is set before navigation and
        /// cleared after it, so rapid taps open only one detail page.
        /// </summary>
        public async void OnItemSelected(object sender, ItemTapEventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    await App.ExecuteIfConnected(async () => {
                        if (disableMultiClick) return;
                        disableMultiClick = true;
                        // Taps on items that are not ZALMENIXPending are ignored, apart from
                        // setting and clearing the flag.
                        var pending = e.Item as ZALMENIXPending;
                        if (pending != null)
                        {
                            await Navigation.PushAsync(new ZALMENIXPendingDetail(pending));
                            // Clearing the selection lets the same row fire a tap again when the
                            // user comes back.
                            ItemsListView.SelectedItem = null;
                        }
                        disableMultiClick = false;
                    });
                }
                catch (Exception)
                {
                }
            });

        }
        /// <summary>
        /// Sets the view model's Visible flag to true when the filtered list is empty and false
        /// when it has records.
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
        /// Returning true consumes the back press. Example: the first press raises Count to 1,
        /// shows the toast and stays on the page. The second press raises Count to 2, resets it to
        /// 0 and returns false, so the platform handles back as usual. There is no time limit
        /// between the two presses; the count resets only here or when the page appears.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Count++;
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
