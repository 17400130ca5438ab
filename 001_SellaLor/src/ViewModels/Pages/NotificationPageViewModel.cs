/*
 * Drives a paged notification list and a loan detail view. ExecuteNotificationListCommand loads
 * the first page into NotificationSource with Cur_Row set to 1. The load-on-demand callback built
 * in the constructor raises Cur_Row and fetches each later page, so PostDataObject must be
 * assigned before either runs, and both share it and ret_object1. Caption strings are worked out
 * once in the constructor, and ExecuteLoadPendingDetailItemsCommand stamps them onto the fetched
 * detail model before storing it in ZALMENIXPendingModel.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Services.Notification;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class NotificationPageViewModel: BaseViewModel
    {
        string NoNotification;
        /// <summary>
        /// Request body for GetNotificationList; its Cur_Row entry is the page cursor, and both
        /// loaders rewrite it.
        /// </summary>
        private JObject postDataObject;
		public JObject PostDataObject
        {
            get => postDataObject;
            set => SetProperty(ref postDataObject, value);
        }

		/// <summary>
		/// Set true when the first page loads and false once a later page comes back empty, which
		/// tells the list to stop asking for more.
		/// </summary>
		private bool isLoadOnDemand;
		public bool IsLoadOnDemand
		{
			get => isLoadOnDemand;
			set => SetProperty(ref isLoadOnDemand, value);
		}

        /// <summary>
        /// Dropped to false at the start of each on-demand request and raised again two seconds
        /// later by a background task, or at once when no more rows come back.
        /// </summary>
        private bool isLoad = true;
        public bool IsLoad
        {
            get => isLoad;
            set => SetProperty(ref isLoad, value);
        }

        private bool busyLoading = true;
        public bool BusyLoading
        {
            get => busyLoading;
            set => SetProperty(ref busyLoading, value);
        }

        string lblNoRecord = "";
		public string LblNoRecord
		{
			get => lblNoRecord;
			set => SetProperty(ref lblNoRecord, value);
		}

		bool isLblHide = false;
		public bool IsLblHide
		{
			get => isLblHide;
			set => SetProperty(ref isLblHide, value);
		}

        /// <summary>
        /// The first page is added directly by ExecuteNotificationListCommand; later pages are the
        /// lists returned by the constructor's callback.
        /// </summary>
        public ListViewLoadOnDemandCollection NotificationSource
        {
            get;
            set;
        }

        public ObservableCollection<NotificationModel> NotificationModelList { get; set; }
        Page myPage;
        public NotificationPageViewModel(Page myPage)
          : base(null)
        {
            try{
            this.myPage = myPage;
            ZALMENIXPendingModel = new ZALMENIXPending();
            _DataClient = DependencyService.Get<INotificationService>();
            PendingListService = DependencyService.Get<IMFIPendingListService>();
			// Runs each time the list asks for more rows and returns the batch to append; on any
			// failure it returns an empty batch.
			this.NotificationSource = new ListViewLoadOnDemandCollection(cancelationToken =>
			{
				var itemsToAdd = new List<NotificationModel>();
				// Not awaited, so it runs alongside the fetch; if the token is cancelled during
				// the delay, Task.Delay throws inside the task and IsLoad is left false.
				Task.Run(async () =>
				{
                    IsLoad = false;
                    await Task.Delay(2000,cancelationToken);
					IsLoad = true;
				});
                try
                {
                    // A cancelled request ends up in the catch below and returns the empty batch.
                    cancelationToken.ThrowIfCancellationRequested();
                    // Example: the first page set Cur_Row to 1, so the first on-demand call asks
                    // for row 2 and the next for 3.
                    var curRow = (int)PostDataObject["Cur_Row"];
                    curRow += 1;
                    PostDataObject["Cur_Row"] = curRow;
                    // The call returns a task; reading Result below blocks this callback until it
                    // completes.
                    var returnobject = _DataClient.GetNotificationList(PostDataObject);

                    // An empty page ends paging by turning IsLoadOnDemand off and restoring IsLoad
                    // at once.
                    if (returnobject.Result.Count() <= 0)
                    {
                        IsLoadOnDemand = false;
                        IsLoad = true;
                        return itemsToAdd;
                    }
                    // The cast needs the result to be a List<NotificationModel> at runtime, or it
                    // throws into the catch; each item goes to both the batch and ret_object1, so
                    // ret_object1 keeps every row loaded so far.
                    foreach (var item in (List<NotificationModel>)returnobject.Result)
                    {
                        itemsToAdd.Add(item);
                        ret_object1.Add(item);
                    }
                    return itemsToAdd;
                }
                catch (Exception ex)
                {
                    return itemsToAdd;
                }
			});
            
            // Captions are used as stored when isZawGyi equals "unicode", and otherwise pass
            // through Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                NoNotification = TextResources.No_Notification;
                Amount = TextResources.Amount;
                AppliedAmount = TextResources.Applied_Amount;
                LoanPeriod = TextResources.Loan_Period;
                AppliedDate = TextResources.applied_date;
                LoanPlan = TextResources.LOAN_PLAN;
                LoanName = TextResources.Loan_Name;
                Status1 = TextResources.Status;
                Status2 = TextResources.Status;
                LastModifiedDate = TextResources.last_modified_date;
            }
            else
            {
                NoNotification = Converter.Uni2ZG(TextResources.No_Notification);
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
            NotificationModelList = new ObservableCollection<NotificationModel>();
            }catch(Exception ex){
                
            }
        }
		public async Task ExecuteNotificationListCommand()
		{
            if (IsBusy) { return;}
            BusyLoading = true;
            IsLoadOnDemand = true;
            IsBusy = true;

			try
			{
				// Clearing the source and resetting Cur_Row to 1 restarts paging from the first
				// page.
				this.NotificationSource.Clear();
				PostDataObject["Cur_Row"] = 1;
				var retobj = await _DataClient.GetNotificationList(PostDataObject);
                if (retobj != null)
				{
					// ret_object1 is replaced by the first page's list, so on-demand pages are
					// appended after it.
					ret_object1 = retobj;
					// An empty first page shows NoNotification through LblNoRecord with IsLblHide
					// true; a null result leaves the labels as they were.
					if (retobj.Count() <= 0)
					{
						LblNoRecord = NoNotification;
						IsLblHide = true;
					}
					else {
						IsLblHide = false;
						foreach (var item in ret_object1)
						{
							NotificationSource.Add(item);
						}
					}
				}
			}
			catch (Exception ex)
			{
                
			}
            finally { IsBusy = false; }
            // The catch doesn't rethrow, so this also runs after a failed fetch.
            BusyLoading = false;
		}

        /// <summary>
        /// Fetches one pending loan's detail by id and fills its caption fields from the strings
        /// prepared in the constructor.
        /// </summary>
        public async Task ExecuteLoadPendingDetailItemsCommand(string ZALMENIXLoanID) { 
            try
            {
                ZALMENIXPending model = new ZALMENIXPending();
                model = await PendingListService.GetPendingDetail(ZALMENIXLoanID);
                // Both branches set the same captions, which the constructor has already
                // converted; the else branch also converts three text fields of the fetched model.
                if (isZawGyi == "unicode") {
                    model.Amount = Amount;
                    model.AppliedDate = AppliedDate;
                    model.AppliedAmount = AppliedAmount;
                    model.LoanPeriod = LoanPeriod;
                    model.LoanType = LoanPlan;
                    model.LoanName = LoanName;
                    model.Status = Status1;
                    model.StatusGPLoan = Status2;
                    model.LastModifiedDate = LastModifiedDate;
                }
                else{
                    model.Amount = Amount;
                    model.AppliedDate = AppliedDate;
                    model.AppliedAmount = AppliedAmount;
                    model.LoanPeriod = LoanPeriod;
                    model.LoanType = LoanPlan;
                    model.LoanName = LoanName;
                    model.Status = Status1;
                    model.StatusGPLoan = Status2;
                    model.LastModifiedDate = LastModifiedDate;
                    model.loan_name = Converter.Uni2ZG(model.loan_name);
                    model.Companyname = Converter.Uni2ZG(model.Companyname);
                    model.loan_type1 = Converter.Uni2ZG(model.loan_type1);
                }
				// A plain field, so this assignment raises no change notification; if the fetch
				// throws, the previous model stays.
				ZALMENIXPendingModel = model;
            }
            catch (Exception ex)
            { 
                
            }
        }
        public string test = "";

        public ZALMENIXPending ZALMENIXPendingModel;
		/// <summary>
		/// Caption strings, filled once in the constructor.
		/// </summary>
		public string Amount;
		public string AppliedAmount;
		public string LoanPeriod;
		public string AppliedDate;
		public string LoanPlan;
		public string LoanName;
		public string Status1;
		public string Status2;
		public string LastModifiedDate;
        INotificationService _DataClient;
        IMFIPendingListService PendingListService;
        /// <summary>
        /// Read from GlobalFunction when the instance is created; later changes to
        /// GlobalFunction.isZawGyi don't reach this instance.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public List<NotificationModel> ret_object1 = new List<NotificationModel>();
    }
}
