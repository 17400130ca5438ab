/*
 * Loads companies, customers, NRC townships, states, townships and a paged ZALMENIX list from two
 * services obtained through DependencyService into bindable collections, and reads a version
 * value. Most loaders share the base IsBusy flag: each returns at once if it is set, sets it, and
 * clears it in finally, so a call made while another is running is dropped rather than queued. The
 * ZALMENIX list has its own busy flag and uses a page number held in GlobalFunction, which
 * ExecuteGetModifiedDataCommand resets to 1 when the server's modified date changes. When the
 * captured isZawGyi value is not "unicode", text fields are passed through Converter.Uni2ZG before
 * being added. A failing service call ends a load quietly, leaving the collection as far as it
 * got.
 */
using Microsoft.CSharp.RuntimeBinder;
using SellaLor;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SellaLor.Util.GlobalFunction;
using Application = Xamarin.Forms.Application;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXViewModel : BaseViewModel
    {
        private readonly ILoanApplyFormService LoanApplyFormService;
        public int customer_id;

        private JObject postDataObject;
        private readonly IMFIListService _DataClient;

        private JObject att_req_json;
        /// <summary>
        /// Starts true, so load-on-demand is on until a binding or caller turns it off.
        /// </summary>
        private bool isLoadOnDemand = true;

        private string test;

        public ZALMENIXViewModel() : base()
        {
            _DataClient = DependencyService.Get<IMFIListService>();
            LoanApplyFormService = DependencyService.Get<ILoanApplyFormService>();
            ZALMENIX = new ObservableCollection<ZALMENIXModel>();

            LoadVersion = new Command(async () => await ExecuteLoadVersion());

            CompanyModelList = new ObservableCollection<CompanyModel>();

            CustomerModel = new ObservableCollection<CustomerModel>();

            Nrc = new ObservableCollection<NrcModel>();

            State = new ObservableCollection<StateModel>();

            Township = new ObservableCollection<TownshipModel>();

            // The lambda reads customer_id and phone_no when the command runs, not now, so set
            // both before executing it; phone_no starts as an empty string.
            LoadCustomerItemsCommandNotAwait = new Command(() => ExecuteLoadCustomerItemsCommandNotAwait(customer_id, phone_no));

            // zalmenixId is a field initializer and is already read from app settings before this
            // constructor body runs; Convert.ToInt32 yields 0 for a null value.
            LoadCompanyItemsCommandNotAwait = new Command(() => ExecuteLoadCompanyItemsCommandNotWait(zalmenixId));

            LoadNrcTownshipItemsCommandNotAwait = new Command(() => ExecuteLoadNrcTownshipItemsCommandNotWait());

            LoadStateItemsCommandNotAwait = new Command(() => ExecuteLoadStateItemsCommandNotWait());

            LoadTownshipItemsCommandNotAwait = new Command(() => ExecuteLoadTownshipItemsCommandNotWait());
        }

        public ObservableCollection<CompanyModel> CompanyModelList { get; set; }

        public ObservableCollection<CustomerModel> CustomerModel { get; set; }
        public ObservableCollection<NrcModel> Nrc { get; set; }
        public ObservableCollection<StateModel> State { get; set; }
        public ObservableCollection<TownshipModel> Township { get; set; }

        public Command LoadCustomerItemsCommandNotAwait { get; set; }

        public Command LoadCompanyItemsCommandNotAwait { get; set; }

        public Command LoadNrcTownshipItemsCommandNotAwait { get; set; }

        public Command LoadStateItemsCommandNotAwait { get; set; }

        public Command LoadTownshipItemsCommandNotAwait { get; set; }

        //for Newversion

        public Command LoadVersion { get; set; }

        public bool IsLoadOnDemand
        {
            get { return isLoadOnDemand; }
            // SetProperty stores the value and raises change notification so bound views update.
            set => SetProperty(ref isLoadOnDemand, value);
        }

        public JObject PostDataObject
        {
            get { return postDataObject; }
            set { SetProperty(ref postDataObject, value); }
        }

        public ListViewLoadOnDemandCollection LeaveApproveSource { get; set; }
        /// <summary>
        /// Set by ExecuteLoadVersion; as a plain field it raises no change notification.
        /// </summary>
        public string Version = "";

        public ObservableCollection<ZALMENIXModel> ZALMENIX { get; set; }

        public Command LoadItemsCommand { get; set; }

        public async Task ExecuteGetModifiedDataCommand(int mfiid)
        {
            try
            {
                // ConfigureAwait(false) lets the rest run off the UI thread, which is fine here
                // because only GlobalFunction values and app settings are touched afterwards, not
                // bound collections.
                var modifyDate = await _DataClient.GetCompanyListModifiedDate().ConfigureAwait(false);

                if (modifyDate != null)
                {
                    string ZALMENIXCompanyDateLocal = modifyDate.datachangesCompanyList;
                    // Example: if the stored date is "A" and the server returns "B", the stored
                    // value becomes "B", is persisted, and companyListUpdate is raised; an equal
                    // value changes nothing.
                    if (CompanyListModifiedDate != ZALMENIXCompanyDateLocal)
                    {
                        CompanyListModifiedDate = ZALMENIXCompanyDateLocal;
                        WriteAppSetting("CompanyListModifiedDate", CompanyListModifiedDate);
                        companyListUpdate = true;
                    }

                    string ZALMENIXListDateLocal = modifyDate.datachangesZALMENIXList;

                    if (ZALMENIXListModifiedDate != ZALMENIXListDateLocal)
                    {
                        // Resetting to page 1 makes the next ExecuteLoadItemsCommand clear
                        // ZALMENIX and start over from the first page.
                        ZALMENIXListCurrentPageNumber = 1;
                        ZALMENIXListModifiedDate = ZALMENIXListDateLocal;
                        ZALMENIXActiveListUpdate = true;
                        WriteAppSetting("ZALMENIXListModifiedDate", ZALMENIXListModifiedDate);
                    }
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

        public async Task ExecuteLoadCompanyItemsCommand(int mfiid)
        {
            // Shares IsBusy with the other loaders, so this returns without loading if any of them
            // is still running.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // Cleared before the fetch, so the list is empty while waiting and stays empty if
                // the call throws.
                CompanyModelList.Clear();
                // Awaited without ConfigureAwait, so the adds below resume on the caller's
                // context, which bound ObservableCollections need when called from the UI thread.
                var companyCollection = await _DataClient.GetCompanyList(mfiid);
                // isZawGyi is copied from GlobalFunction when this view model is built, so a later
                // change to the global setting is not seen here.
                if (isZawGyi == "unicode")
                {
                    foreach (var item in companyCollection)
                    {
                        CompanyModelList.Add(item);
                    }
                }
                else
                {
                    foreach (var item in companyCollection)
                    {
                        // Converts in place, changing the objects the service returned rather than
                        // copies.
                        item.CompanyName = Converter.Uni2ZG(item.CompanyName);
                        CompanyModelList.Add(item);
                    }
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
        /// async void so it can back a Command; callers cannot await it, and its exceptions are
        /// caught inside.
        /// </summary>
        public async void ExecuteLoadCompanyItemsCommandNotWait(int mfiid)
        {
            if (IsBusy) return;

            IsBusy = true;
            try
            {
                CompanyModelList.Clear();
                var companyCollection = await _DataClient.GetCompanyList(mfiid);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in companyCollection)
                    {
                        // The list was just cleared, so this only drops duplicates within the
                        // fetched batch, keeping the later one at the end: ids 5, 7, 5 end as 7,
                        // 5.
                        var CompanyLocalList = CompanyModelList.Where(x => x.CompanyVerificationID == item.CompanyVerificationID).FirstOrDefault();
                        if (CompanyLocalList != null)
                        {
                            CompanyModelList.Remove(CompanyLocalList);
                        }
                        CompanyModelList.Add((item));
                    }
                }
                else
                {
                    foreach (var item in companyCollection)
                    {
                        var CompanyLocalList = CompanyModelList.Where(x => x.CompanyVerificationID == item.CompanyVerificationID).FirstOrDefault();
                        if (CompanyLocalList != null)
                        {
                            CompanyModelList.Remove(CompanyLocalList);
                        }
                        item.CompanyName = Converter.Uni2ZG(item.CompanyName);
                        CompanyModelList.Add(item);
                    }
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

        public async Task ExecuteLoadCustomerItemsCommand(int customer_id, string phone_no)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                CustomerModel.Clear();
                // Queries by both the customer id and the phone number passed in, not the fields
                // of the same names.
                var CustomerCollection = await LoanApplyFormService.GetCustomer(customer_id, phone_no);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in CustomerCollection)
                    {
                        CustomerModel.Add((item));
                    }
                }
                else
                {
                    foreach (var item in CustomerCollection)
                    {
                        // Only Name, FatherName, Address and NRC are converted; other text fields
                        // are added unchanged.
                        item.Name = Converter.Uni2ZG(item.Name);
                        item.FatherName = Converter.Uni2ZG(item.FatherName);
                        item.Address = Converter.Uni2ZG(item.Address);
                        item.NRC = Converter.Uni2ZG(item.NRC);
                        CustomerModel.Add(item);
                    }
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
        /// Same body as ExecuteLoadCustomerItemsCommand, as async void for use by
        /// LoadCustomerItemsCommandNotAwait.
        /// </summary>
        public async void ExecuteLoadCustomerItemsCommandNotAwait(int customer_id, string phone_no)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                CustomerModel.Clear();
                var CustomerCollection = await LoanApplyFormService.GetCustomer(customer_id, phone_no);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in CustomerCollection)
                    {
                        CustomerModel.Add((item));
                    }
                }
                else
                {
                    foreach (var item in CustomerCollection)
                    {
                        item.Name = Converter.Uni2ZG(item.Name);
                        item.FatherName = Converter.Uni2ZG(item.FatherName);
                        item.Address = Converter.Uni2ZG(item.Address);
                        item.NRC = Converter.Uni2ZG(item.NRC);
                        CustomerModel.Add(item);
                    }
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

        public async Task ExecuteLoadItemsCommand(int isGLoan)
        {
            // Uses its own flag instead of IsBusy, so a list page can load while another loader
            // holds IsBusy.
            if (IsBusyZALMENIXList) return;

            IsBusyZALMENIXList = true;

            try
            {
                // Cur_Row carries the page number and LoanType the isGLoan argument; this method
                // reads the page number but never changes it.
                var requestData = new JObject();
                {
                    requestData["Cur_Row"] = GlobalFunction.ZALMENIXListCurrentPageNumber;
                    requestData["pageSize"] = GlobalFunction.ZALMENIXListPageSize;
                    requestData["LoanType"] = isGLoan;
                }

                var zalmenixCollection = await _DataClient.GetList(requestData);

                if (zalmenixCollection != null)
                {
                    // Clears only for a non-empty first page, so an empty first-page response
                    // keeps the old items, while later pages add to what is there.
                    if (zalmenixCollection.ToList().Count > 0 && GlobalFunction.ZALMENIXListCurrentPageNumber == 1)
                    {
                        try
                        {
                            ZALMENIX.Clear();
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    foreach (var item in zalmenixCollection)
                    {
                        // Upserts by zalmenix_id: a matching item is removed and the new one
                        // appended, so an updated row moves to the end, e.g. ids 1, 2, 3 plus a
                        // new 2 give 1, 3, 2.
                        var ZALMENIXLocalList = ZALMENIX.Where(x => x.zalmenix_id == item.zalmenix_id).FirstOrDefault();
                        if (ZALMENIXLocalList != null)
                        {
                            ZALMENIX.Remove(ZALMENIXLocalList);
                        }
                        ZALMENIX.Add((item));
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusyZALMENIXList = false;
            }
        }

        //for New Version

        public async Task ExecuteLoadVersion()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // With ConfigureAwait(false), Version may be set off the UI thread; if the result
                // is null, ToString throws, the exception is caught, and Version keeps its old
                // value.
                var versionMessages = await _DataClient.GetVersion().ConfigureAwait(false);
                Version = versionMessages.ToString();
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void ExecuteLoadNrcTownshipItemsCommandNotWait()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Replaces the whole list on each call and applies no text conversion.
                Nrc.Clear();
                var stateCollection = await _DataClient.GetNrcTownshipAll();

                foreach (var item in stateCollection)
                {
                    Nrc.Add((item));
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

        public async void ExecuteLoadStateItemsCommandNotWait()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Same clear-then-fill pattern as the NRC loader, for states.
                State.Clear();
                var stateCollection = await _DataClient.GetStateAll();

                foreach (var item in stateCollection)
                {
                    State.Add((item));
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

        public async void ExecuteLoadTownshipItemsCommandNotWait()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Same clear-then-fill pattern, for townships.
                Township.Clear();
                var townshipCollection = await _DataClient.GetTownshipAll();

                foreach (var item in townshipCollection)
                {
                    Township.Add((item));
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
        /// Read once when the object is built and used as the argument of
        /// LoadCompanyItemsCommandNotAwait, so a later change to the stored setting needs a new
        /// view model or a direct assignment.
        /// </summary>
        public int zalmenixId = Convert.ToInt32(ReadAppSetting("zalmenix_id"));
        public string phone_no = "";
        /// <summary>
        /// Captured at construction; the loaders compare it with "unicode" to decide whether to
        /// convert text.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
    }
}
