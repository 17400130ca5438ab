/*
 * Backs a page that lists a customer's pending loan items and their notifications, all fetched
 * through IMFIPendingListService. ExecuteLoadItemsCommand loads the first page described by
 * PostDataObject. The LeaveApproveSource callback then pulls further pages, raising Cur_Row by one
 * each time, until the service returns nothing. TapCommand reloads a short list filtered by
 * status, ExecuteLoadNotiItemCommand fills CustomerNotificationList, and
 * ExecuteLoadCancelLoanCommand sends a cancel request for the constructor's item. Label strings
 * are chosen once in the constructor and stamped onto each loaded item, converted with
 * Converter.Uni2ZG unless the global setting reads "unicode". PostDataObject must be assigned
 * before any load, and IsBusy keeps the command methods from overlapping.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using SellaLor.Localization;
using SellaLor.Services.ZALMENIXPendingList;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXPendingListViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for PostDataObject, the request shared by the first-page load and the
        /// on-demand callback. The callback writes the advanced Cur_Row back into it.
        /// </summary>
        JObject postDataObject, att_req_json;
        public JObject PostDataObject
        {
            get { return postDataObject; }
            set { SetProperty(ref postDataObject, value); }
        }
        private IMFIPendingListService _DataClient;

        /// <summary>
        /// Starts true. The on-demand callback sets it false when a page comes back empty, and both
        /// reload methods set it true again.
        /// </summary>
        private bool isLoadOnDemand = true;
        public bool IsLoadOnDemand
        {
            get { return isLoadOnDemand; }
            set { SetProperty(ref isLoadOnDemand, value); }
        }
        public ListViewLoadOnDemandCollection LeaveApproveSource { get; set; }
        /// <summary>
        /// Set from the constructor argument. The notification and cancel commands act on this
        /// item.
        /// </summary>
        public ZALMENIXPending Pend;
        public ListViewLoadOnDemandCollection LoanPendingSource { get; set; }
        public ObservableCollection<ZALMENIXPending> ZALMENIXPend { get; set; }
        public ObservableCollection<CustomerNotificationModel> CustomerNotificationList { get; set; }
        public ObservableCollection<CalculatorModel> CashRepaymentModelList { get; set; }
        public CustomerNotificationModel CustomerNotificationModel { get; set; }
        public ListViewLoadOnDemandCollection Pednignsource { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadTapCommand { get; set; }
        public Command LoadNotiItemCommand { get; set; }
        public Command LoadCancelLoanCommand { get; set; }
        /// <summary>
        /// Receives the message of any exception thrown inside the on-demand callback.
        /// </summary>
        public string test;
        /// <summary>
        /// Static, so Visible is shared by every instance: setting it on one view model changes
        /// what all of them read.
        /// </summary>
        private static bool visible;


        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }
        public string totalInterestToPay = "";
        public string totalRepaymentToPay = "";
        /// <summary>
        /// Captured when the instance is built, so each instance keeps the setting it saw at
        /// construction.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        public string Amount;
        public string AppliedAmount;
        public string LoanPeriod;
        public string AppliedDate;
        public string LoanPlan;
        public string LoanName;
        public string Status1;
        public string Status2;
        public string LastModifiedDate;
        public object cancelResult;

        public ZALMENIXPendingListViewModel(ZALMENIXPending Pend1)
            : base(null)
        {
            // Each label is either the resource text as is or its Uni2ZG conversion. Status1 and
            // Status2 both come from the same Status resource.
            if (isZawGyi == "unicode")
            {
                Amount = TextResources.Amount;
                AppliedAmount = TextResources.Applied_Amount;
                LoanPeriod = TextResources.Loan_Period;
                AppliedDate = TextResources.applied_date;
                LoanPlan = TextResources.LOAN_PLAN;
                LoanName = TextResources.Loan_Name;
                Status1 = TextResources.Status;
                Status2 = TextResources.Status;
                LastModifiedDate= TextResources.last_modified_date;
            }
            else
            {
                Amount = Converter.Uni2ZG(TextResources.Amount);
                AppliedAmount = Converter.Uni2ZG(TextResources.Applied_Amount);
                LoanPeriod = Converter.Uni2ZG(TextResources.Loan_Period);
                AppliedDate = Converter.Uni2ZG(TextResources.applied_date);
                LoanPlan = Converter.Uni2ZG(TextResources.LOAN_PLAN);
                LoanName = Converter.Uni2ZG(TextResources.Loan_Name);
                Status1 = Converter.Uni2ZG(TextResources.Status);
                Status2 = Converter.Uni2ZG(TextResources.Status);
                LastModifiedDate = Converter.Uni2ZG(TextResources.last_modified_date);
            }
            Pend = Pend1;
            // There is no fallback here. If no implementation is registered, _DataClient is null
            // and each service call throws into the surrounding catch.
            _DataClient = DependencyService.Get<IMFIPendingListService>();
            ZALMENIXPend = new ObservableCollection<ZALMENIXPending>();
            // This source's callback always yields an empty list, so it never supplies items.
            LoanPendingSource = new ListViewLoadOnDemandCollection(cancelationToken =>
            {
                return new List<ZALMENIXPending>();
            });
            CustomerNotificationList = new ObservableCollection<CustomerNotificationModel>();
            CashRepaymentModelList = new ObservableCollection<CalculatorModel>();
            CustomerNotificationModel = new CustomerNotificationModel();

            // These lambdas read PostDataObject and Pend when the command runs, not when it is
            // created, so they see values assigned after construction.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(PostDataObject));
            LoadTapCommand = new Command(async () => await TapCommand(PostDataObject));
            LoadNotiItemCommand = new Command(async () => await ExecuteLoadNotiItemCommand(Pend));
            LoadCancelLoanCommand = new Command(async () => await ExecuteLoadCancelLoanCommand(Pend));

            // The list control invokes this delegate when it wants more rows, and the delegate
            // returns the next batch of items.
            LeaveApproveSource = new ListViewLoadOnDemandCollection((cancelationToken) =>
                {
                    List<ZALMENIXPending> list = new List<ZALMENIXPending>();
                    try
                    {
                        cancelationToken.ThrowIfCancellationRequested();
                        // customerid always comes from the constructor's item and overrides any
                        // value already in PostDataObject. If PostDataObject is null or lacks
                        // Cur_Row, these lines throw and the callback returns an empty list with
                        // loading still enabled.
                        PostDataObject["customerid"] = Pend1.customerid;
                        // Advancing Cur_Row in the shared object is what moves paging forward.
                        // After a first load with Cur_Row 1, the first callback requests 2, the
                        // next requests 3, and so on, with pageSize unchanged.
                        PostDataObject["Cur_Row"] = (int)PostDataObject["Cur_Row"] + 1;

                        PostDataObject["pageSize"] = (int)PostDataObject["pageSize"];
                        PostDataObject["Change"] = PostDataObject["Change"];
                        PostDataObject["Status"] = PostDataObject["Status"];

                        // .Result blocks this callback until the service task finishes. An
                        // exception from the task arrives wrapped in an AggregateException and
                        // lands in the catch below.
                        var items = _DataClient.GetPendingList(PostDataObject).Result;
                        // An empty page ends paging: IsLoadOnDemand goes false, so the list asks
                        // for no more.
                        if (items.Count() == 0)
                        {
                            IsLoadOnDemand = false;
                            return list;
                        }
                        if (isZawGyi == "unicode")
                        {
                            foreach (var item in items)
                            {

                                item.Amount = Amount;
                                item.AppliedDate = AppliedDate;
                                item.AppliedAmount = AppliedAmount;
                                item.LoanPeriod = LoanPeriod;
                                item.LoanType = LoanPlan;
                                item.LoanName = LoanName;
                                item.Status = Status1;
                                item.StatusGPLoan = Status2;
                                item.LastModifiedDate = LastModifiedDate;

                                list.Add(item);
                                // Each item goes both to the batch returned to the list and to
                                // ZALMENIXPend, which therefore accumulates every page loaded
                                // since it was last cleared.
                                ZALMENIXPend.Add(item);

                            }
                        }
                        else
                        {
                            foreach (var item in items)
                            {
                                item.Amount = Amount;
                                item.AppliedDate = AppliedDate;
                                item.AppliedAmount = AppliedAmount;
                                item.LoanPeriod = LoanPeriod;
                                item.LoanType = LoanPlan;
                                item.LoanName = LoanName;
                                item.Status = Status1;
                                item.StatusGPLoan = Status2;
                                item.LastModifiedDate = LastModifiedDate;
                                // Only these three item fields are converted here. The labels
                                // above were already converted in the constructor.
                                item.loan_name = Converter.Uni2ZG(item.loan_name);
                                item.Companyname = Converter.Uni2ZG(item.Companyname);
                                item.loan_type1 = Converter.Uni2ZG(item.loan_type1);

                                list.Add(item);
                                ZALMENIXPend.Add(item);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Items added before the exception are still returned, so a partial page
                        // can appear.
                        test = ex.Message;
                    }
                      return list;


                });






        }



        /// <summary>
        /// Sends the identifiers of the given item to CancelLoan and stores the reply in
        /// cancelResult. If the call throws, cancelResult keeps its previous value.
        /// </summary>
        public async Task ExecuteLoadCancelLoanCommand(ZALMENIXPending ZALMENIXPend)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {

                cancelResult = await _DataClient.CancelLoan(ZALMENIXPend.customerid, ZALMENIXPend.customer_loanid, ZALMENIXPend.MFIID, ZALMENIXPend.ZALMENIXGroupLoanTransactionNo, ZALMENIXPend.ZALMENIXLoanID);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds CustomerNotificationList for the given item, numbering rows from 1 and
        /// alternating two background colours.
        /// </summary>
        public async Task ExecuteLoadNotiItemCommand(ZALMENIXPending ZALMENIXPend)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // Cleared before the fetch, so the list stays empty if the service call throws.
                CustomerNotificationList.Clear();

                // The single CustomerNotificationModel instance is overwritten on each call, so it
                // always reflects the last item requested.
                CustomerNotificationModel.customerid = ZALMENIXPend.customerid;
                CustomerNotificationModel.TransactionNo = ZALMENIXPend.TransactionNo;
                CustomerNotificationModel.customer_loanid = ZALMENIXPend.customer_loanid;

                var items = await _DataClient.GetCustomerNotification(CustomerNotificationModel);

                int i = 0;

                if (isZawGyi == "unicode")
                {
                    foreach (var item in items)
                    {
                        // Even counts get the first colour. Items seen at i values 0, 1 and 2 get
                        // #bebebe, #d6d6d6 and #bebebe, with No values 1, 2 and 3.
                        if (i % 2 == 0)
                        {
                            item.BackgroundColor = "#bebebe";
                        }
                        else
                        {

                            item.BackgroundColor = "#d6d6d6";
                        }
                        i++;
                        item.No = i;
                        CustomerNotificationList.Add(item);
                    }
                }
                else
                {
                    foreach (var item in items)
                    {
                        if (i % 2 == 0)
                        {
                            item.BackgroundColor = "#bebebe";
                        }
                        else
                        {

                            item.BackgroundColor = "#d6d6d6";
                        }
                        i++;
                        item.No = i;
                        // In the non-unicode case, title and message are the only fields
                        // converted.
                        item.notificationtitle = Converter.Uni2ZG(item.notificationtitle);
                        item.notificationmessage = Converter.Uni2ZG(item.notificationmessage);
                        CustomerNotificationList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        public async Task ExecuteLoadItemsCommand(JObject PostDataObject)
        {
            // These run before the busy check. A call made while busy still empties the list and
            // re-enables on-demand loading, but fetches nothing.
            IsLoadOnDemand = true;
            LeaveApproveSource.Clear();

            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                ZALMENIXPend.Clear();


                // A fresh object is sent, so this request uses Cur_Row as it stands; only the
                // on-demand callback advances the value kept in PostDataObject. A missing Cur_Row
                // or pageSize makes the int casts throw into the catch.
                JObject postDataObject1 = new JObject();
                postDataObject1["customerid"] = PostDataObject["customerid"];
                postDataObject1["Cur_Row"] = (int)PostDataObject["Cur_Row"];
                postDataObject1["pageSize"] = (int)PostDataObject["pageSize"];
                postDataObject1["Change"] = PostDataObject["Change"];
                postDataObject1["Status"] = PostDataObject["Status"];

                var items = await _DataClient.GetPendingList(postDataObject1);

                // A null reply sets Visible, but the foreach below then throws on null and the
                // catch ends the method. Visible therefore stays true and the list stays empty.
                if (items == null)
                {
                    LeaveApproveSource.Clear();
                    Visible = true;
                }
                if (isZawGyi == "unicode")
                {
                    foreach (var item in items)
                    {

                        item.Amount = Amount;
                        item.AppliedDate = AppliedDate;
                        item.AppliedAmount = AppliedAmount;
                        item.LoanPeriod = LoanPeriod;
                        item.LoanType = LoanPlan;
                        item.LoanName = LoanName;
                        item.Status = Status1;
                        item.StatusGPLoan = Status2;
                        item.LastModifiedDate = LastModifiedDate;
                        LeaveApproveSource.Add(item);
                        ZALMENIXPend.Add(item);

                    }
                }
                else
                {
                    foreach (var item in items)
                    {

                        item.Amount = Amount;
                        item.AppliedDate = AppliedDate;
                        item.AppliedAmount = AppliedAmount;
                        item.LoanPeriod = LoanPeriod;
                        item.LoanType = LoanPlan;
                        item.LoanName = LoanName;
                        item.Status = Status1;
                        item.StatusGPLoan = Status2;
                        item.LastModifiedDate = LastModifiedDate;
                        item.loan_name = Converter.Uni2ZG(item.loan_name);
                        item.Companyname = Converter.Uni2ZG(item.Companyname);
                        item.loan_type1 = Converter.Uni2ZG(item.loan_type1);
                        LeaveApproveSource.Add(item);
                        ZALMENIXPend.Add(item);

                    }

                }
                // When a load completes, Visible is true if nothing was loaded and false
                // otherwise.
                if (LeaveApproveSource.Count == 0 || items == null)
                {
                    LeaveApproveSource.Clear();
                    Visible = true;
                }
                else
                {
                    Visible = false;
                }

            }
            catch (Exception ex)
            {


            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends one fixed request (Cur_Row 1, pageSize 3) and shows only the items whose status
        /// equals the requested Status.
        /// </summary>
        public async Task TapCommand(JObject PostDataObject)
        {
            // Read outside the try, so a null PostDataObject or a missing or non-numeric Status
            // throws to the caller before anything is cleared.
            int Status = (int)PostDataObject["Status"];
            IsLoadOnDemand = true;
            LeaveApproveSource.Clear();
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // ZALMENIXPend is emptied here but not refilled by this method.
                ZALMENIXPend.Clear();


                JObject postDataObject = new JObject();
                postDataObject["customerid"] = PostDataObject["customerid"];
                postDataObject["Cur_Row"] = 1;
                postDataObject["pageSize"] = 3;
                postDataObject["Change"] = PostDataObject["Change"];

                postDataObject["Status"] = PostDataObject["Status"];

                var items = await _DataClient.GetPendingList(postDataObject);

                foreach (var item in items)
                {

                    // Only some of the labels are stamped here, and no item text is converted.
                    item.Amount = Amount;
                    item.AppliedDate = AppliedDate;
                    item.LoanType = LoanPlan;
                    item.LoanName = LoanName;
                    item.Status = Status1;
                    item.StatusGPLoan = Status2;
                    item.LastModifiedDate = LastModifiedDate;

                    // For example, with Status 2 requested, an item whose status is 1 is skipped,
                    // so the list may show fewer items than the service returned.
                    if (Status == item.status)
                    {

                        LeaveApproveSource.Add(item);
                    }

                }
                if (LeaveApproveSource.Count == 0 || items == null)
                {
                    LeaveApproveSource.Clear();
                    Visible = true;
                }
                else
                {
                    Visible = false;
                }

            }
            catch (Exception ex)
            {


            }
            finally
            {
                IsBusy = false;
            }
        }



    }
}
