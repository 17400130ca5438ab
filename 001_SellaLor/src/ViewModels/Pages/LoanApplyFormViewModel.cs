/*
 * A view model for the loan application form. It fills observable lists for companies,
 * loan-advance companies, departments, customers, eligibility rules, states, townships and
 * locations, using services resolved through DependencyService. Nearly every loader clears its
 * list, gets data from a service, and then either adds the items unchanged when isZawGyi equals
 * "unicode" or first passes their text fields through Converter.Uni2ZG. Most loaders share the
 * inherited IsBusy flag, so only one of them runs at a time and a call made meanwhile returns
 * without loading. Location data is loaded in order: choose SelectedState before townships, then
 * SelectedTownship before locations.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class LoanApplyFormViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Supplies state, township and location lists. Like the two services below, it is resolved
        /// once in the constructor through Xamarin.Forms DependencyService.
        /// </summary>
        readonly IMFILoanPlanDetail_LocationService LocationService;
        readonly ILoanEligibleService LoanEligibleService;
        readonly ILoanApplyFormService LoanApplyFormService;
        /// <summary>
        /// Copied from GlobalFunction.isZawGyi when the instance is created, so later changes to
        /// the global are not seen here. Each loader compares it with "unicode", and any other
        /// value, null included, takes the Converter.Uni2ZG branch.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Read and converted once at construction. A null setting gives 0 through Convert.ToInt32,
        /// and a non-numeric string throws FormatException from the constructor.
        /// LoadCompanyItemsCommandNotAwait passes this value as the mfiid.
        /// </summary>
        public int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
        /// <summary>
        /// This field and phone_no are read by LoadCustomerItemsCommandNotAwait at the moment it
        /// runs, so set both before executing that command.
        /// </summary>
        public int customer_id = 0;
        public int selectedStateIndex;
        public string phone_no = "";
        public ObservableCollection<CompanyModel> PublicCompanyModelList { get; set; }
        public ObservableCollection<LoanAdvanceCompanyModel> PublicLoanAdvanceCompanyModelList { get; set; }
        public ObservableCollection<DepartmentModel> PublicDepartmentModelList { get; set; }
        public ObservableCollection<CompanyModel> CompanyModelList { get; set; }
        public ObservableCollection<LoanAdvanceCompanyModel> LoanAdvanceCompanyModelList { get; set; }
        public ObservableCollection<DepartmentModel> DepartmentModelList { get; set; }
        public ObservableCollection<CustomerModel> CustomerModel { get; set; }
        public ObservableCollection<LoanEligibleModel> LoanEligibleModel { get; set; }
        public Command LoadCustomerItemsCommandNotAwait { get; set; }
        public Command LoadCompanyItemsCommandNotAwait { get; set; }
        public ObservableCollection<SendAdditionalInfoListModel> SendAdditionalInfoList { get; set; }
        public ObservableCollection<SendAdditionalInfoListModel> SendHouseOwnerInfoList { get; set; }
        public ObservableCollection<StateModel> State { get; set; }
        public ObservableCollection<TownshipModel> Township { get; set; }
        public ObservableCollection<Models.Location> Location { get; set; }

        public StateModel SelectedState { get; set; }
        /// <summary>
        /// Starts at -1, the index a Xamarin.Forms Picker uses for no selection.
        /// </summary>
        public int SelectedTownshipIndex { get; set; } = -1;
        public string EnrollNumber { get; set; }
        /// <summary>
        /// Created up front so bindings to its members have an object from the start.
        /// </summary>
        public LoanApplyModel LoanApplyModel { get; set; } = new LoanApplyModel();
        public DepartmentModel Department { get; set; }
        public TownshipModel _selectedTownship = new TownshipModel();
        /// <summary>
        /// The setter only stores the value. ExecuteLoadSelectedTownshipCommand reads townshipid
        /// from it together with SelectedState.stateid. Until a township is assigned it holds a
        /// fresh TownshipModel rather than null.
        /// </summary>
        public TownshipModel SelectedTownship
        {
            get { return _selectedTownship; }
            set
            {
                _selectedTownship = value;
            }
        }

        public Command LoadStateItemsCommand { get; set; }
        public Command LoadSelectedStateCommand { get; set; }
        public Command LoadSelectedTownshipCommand { get; set; }

        /// <summary>
        /// Compared with SelectedState.stateid in ExecuteLoadSelectedStateCommand. Townships are
        /// reloaded only when the two differ, and the starting value of -1 differs from any
        /// non-negative state id.
        /// </summary>
        public long stid = -1;

        /// <summary>
        /// Every collection is created here before any command can run, so the loaders can call
        /// Clear on them without a null check.
        /// </summary>
        public LoanApplyFormViewModel() : base()
        {
            LoanApplyFormService = DependencyService.Get<ILoanApplyFormService>();
            LoanEligibleService = DependencyService.Get<ILoanEligibleService>();
            CompanyModelList = new ObservableCollection<CompanyModel>();
            LoanAdvanceCompanyModelList = new ObservableCollection<LoanAdvanceCompanyModel>();
            DepartmentModelList = new ObservableCollection<DepartmentModel>();
            PublicCompanyModelList = new ObservableCollection<CompanyModel>();
            PublicLoanAdvanceCompanyModelList = new ObservableCollection<LoanAdvanceCompanyModel>();
            PublicDepartmentModelList = new ObservableCollection<DepartmentModel>();
            CustomerModel = new ObservableCollection<CustomerModel>();
            LoanEligibleModel = new ObservableCollection<LoanEligibleModel>();
            SendAdditionalInfoList = new ObservableCollection<SendAdditionalInfoListModel>();
            SendHouseOwnerInfoList = new ObservableCollection<SendAdditionalInfoListModel>();

            // Both lambdas read the fields when the command executes, not when it is built. The
            // blocking NotAwait loaders run on whichever thread calls Execute.
            LoadCustomerItemsCommandNotAwait = new Command(() => ExecuteLoadCustomerItemsCommandNotAwait(customer_id, phone_no));
            LoadCompanyItemsCommandNotAwait = new Command(() => ExecuteLoadCompanyItemsCommandNotWait(zalmenixId));

            LocationService = DependencyService.Get<IMFILoanPlanDetail_LocationService>();
            State = new ObservableCollection<StateModel>();
            Township = new ObservableCollection<TownshipModel>();
            Location = new ObservableCollection<Models.Location>();
            // Each async lambda lets Execute return at the first await, so the collection keeps
            // filling after the command call has returned.
            LoadStateItemsCommand = new Command(async () => await ExecuteLoadAllStateItemsCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
            LoadSelectedTownshipCommand = new Command(async () => await ExecuteLoadSelectedTownshipCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
        }

        #region LoadCompanyItemsCommandNotWait
        /// <summary>
        /// The blocking variant of ExecuteLoadCompanyItemsCommand. It starts the service task and
        /// waits on it synchronously, so the caller's thread is held until the company list
        /// arrives.
        /// </summary>
        public void ExecuteLoadCompanyItemsCommandNotWait(int mfiid)
        {
            // Shared guard: if any guarded loader is already running, this returns at once and
            // CompanyModelList keeps its current contents.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // Cleared before the fetch, so if the service call fails the exception is caught
                // and discarded and the list stays empty.
                CompanyModelList.Clear();
                var Companys = LoanApplyFormService.GetList(mfiid);
                // Wait blocks until the task completes. A fault in the task surfaces here as an
                // AggregateException, which the catch below takes.
                Companys.Wait();
                if (isZawGyi == "unicode")
                {
                    foreach (var _com in Companys.Result)
                    {
                        CompanyModelList.Add(_com);
                    }
                }
                else
                {
                    foreach (var _com in Companys.Result)
                    {

                        // The name is converted in place on the returned object before it is
                        // added, so the bound item holds only the converted text.
                        _com.CompanyName = Converter.Uni2ZG(_com.CompanyName);
                        CompanyModelList.Add(_com);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs on success and on failure alike, so the next guarded loader can proceed.
                IsBusy = false;
            }
        }
        #endregion LoadCustomerItemsCommandNotWait

        /// <summary>
        /// Awaiting version of the company load. It follows the same clear, fetch and convert steps
        /// without blocking the caller.
        /// </summary>
        public async Task ExecuteLoadCompanyItemsCommand(int mfiid)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CompanyModelList.Clear();
                var Companys = await LoanApplyFormService.GetList(mfiid);

                if (isZawGyi == "unicode")
                {
                    foreach (var _com in Companys)
                    {

                        CompanyModelList.Add(_com);
                    }
                }
                else
                {
                    foreach (var _com in Companys)
                    {

                        _com.CompanyName = Converter.Uni2ZG(_com.CompanyName);
                        CompanyModelList.Add(_com);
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

        #region LoadCustomerItemsCommand
        /// <summary>
        /// Blocking customer load with the same guard and Wait pattern as the company loader. It is
        /// reached through LoadCustomerItemsCommandNotAwait using the customer_id and phone_no
        /// fields.
        /// </summary>
        public void ExecuteLoadCustomerItemsCommandNotAwait(int customer_id,string phone_no)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CustomerModel.Clear();

                var Customers = LoanApplyFormService.GetCustomer( customer_id , phone_no );
                Customers.Wait();
                if (isZawGyi == "unicode")
                {
                    foreach (var cus in Customers.Result)
                    {
                        CustomerModel.Add(cus);
                    }
                }
                else
                {
                    foreach (var cus in Customers.Result)
                    {

                        // In the conversion branch four text fields are converted per customer:
                        // Name, FatherName, Address and NRC. Other fields are added unchanged.
                        cus.Name = Converter.Uni2ZG(cus.Name);

                        cus.FatherName = Converter.Uni2ZG(cus.FatherName);
                        cus.Address = Converter.Uni2ZG(cus.Address);

                        cus.NRC = Converter.Uni2ZG(cus.NRC);
                        CustomerModel.Add(cus);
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
        #endregion LoadCustomerItemsCommand

        /// <summary>
        /// Awaiting version of the customer load. Its parameters shadow the customer_id and
        /// phone_no fields, so only the passed values reach the service.
        /// </summary>
        public async Task ExecuteLoadCustomerItemsCommand(int customer_id, string phone_no)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CustomerModel.Clear();

                var Customers = await LoanApplyFormService.GetCustomer( customer_id , phone_no );

                if (isZawGyi == "unicode")
                {
                    foreach (var cus in Customers)
                    {

                        CustomerModel.Add(cus);
                    }
                }
                else
                {
                    foreach (var cus in Customers)
                    {

                        cus.Name = Converter.Uni2ZG(cus.Name);

                        cus.FatherName = Converter.Uni2ZG(cus.FatherName);
                        cus.Address = Converter.Uni2ZG(cus.Address);
                        cus.NRC = Converter.Uni2ZG(cus.NRC);
                        CustomerModel.Add(cus);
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



        //Eligibel Rule Loan Plan
        #region EligibleRuleListPlanValue
        public async Task ExecuteGetEligibleRuleListItemsCommand(long LoanPlanID, EligibleValueType EligibleValueType)
        {
            // Shares the same IsBusy guard, so if a company or customer load is still running this
            // returns without loading any rules.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                LoanEligibleModel.Clear();
                var loanEligible = await LoanEligibleService.GetEligibleRuleList(LoanPlanID, EligibleValueType);

                // Both branches add the rules unchanged, so the isZawGyi setting does not change
                // the result here.
                if (isZawGyi == "unicode")
                {
                    foreach (var loan in loanEligible)
                    {
                        LoanEligibleModel.Add(loan);
                    }
                }
                else
                {
                    foreach (var loan in loanEligible)
                    {
                        LoanEligibleModel.Add(loan);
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
        #endregion EligibleRuleListPlanValue

        //Customer Infomration
        public async Task ExecuteLoadSendAddFlvListCommand(ObservableCollection<SendAdditionalInfoListModel> sendAdditionInfos)
        {
            // Copies the caller's items into SendAdditionalInfoList without awaiting anything, so
            // it completes synchronously. If the argument is SendAdditionalInfoList itself, Clear
            // empties it first and nothing is added. A null argument throws inside the try, the
            // error is printed, and the list is left empty.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                SendAdditionalInfoList.Clear();

                foreach (var cus in sendAdditionInfos)
                {
                    SendAdditionalInfoList.Add(cus);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Same copy as the method above, but into SendHouseOwnerInfoList, and with the same
        /// behaviour when the argument is that list itself or null.
        /// </summary>
        public async Task ExecuteLoadSendAddHouseOwnerCommand(ObservableCollection<SendAdditionalInfoListModel> sendAdditionInfos)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                SendHouseOwnerInfoList.Clear();

                foreach (var cus in sendAdditionInfos)
                {
                    SendHouseOwnerInfoList.Add(cus);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        //
        //Location 
        //
        public async Task ExecuteLoadAllStateItemsCommand()
        {

            // No IsBusy check, so this can run while a guarded loader is active. States are added
            // unconverted whatever the isZawGyi value, and a failed fetch leaves State empty.
            try
            {
                State.Clear();

                var states = await LocationService.GetState();
                foreach (var cmt in states)
                {
                    State.Add(cmt);
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }
        }

        /// <summary>
        /// Loads townships for every state with no guard and no text conversion. Its result
        /// replaces whatever ExecuteLoadSelectedStateCommand or ExecuteTownshipCommand put in
        /// Township.
        /// </summary>
        public async Task ExecuteLoadAllTownshipItemsCommand()
        {
            try
            {
                Township.Clear();

                var township = await LocationService.GetTownshipAll();
                foreach (var cmt in township)
                {
                    Township.Add(cmt);
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }
        }


        /// <summary>
        /// Needs SelectedState to be set. If it is null, the exception is caught and printed, and
        /// IsBusy is reset in finally.
        /// </summary>
        public async Task ExecuteLoadSelectedStateCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Example: with stid at -1 and a selected state whose stateid is 3, the test
                // passes and townships for state 3 are fetched. When the ids are equal, Township
                // is left as it is.
                if (SelectedState.stateid != stid)
                {
                    // Cleared only inside the branch, so the old townships are removed only when a
                    // different state triggers a reload.
                    Township.Clear();
                    var stobj = new JObject();

                    stobj.Add("state_id", SelectedState.stateid);
                    var township = await LocationService.GetTownshipState(SelectedState.stateid);

                    if (isZawGyi == "unicode")
                    {
                        foreach (var cmt in township)
                        {
                            Township.Add(cmt);
                        }
                    }
                    else
                    {
                        foreach (var cmt in township)
                        {
                            // Township names are converted in place before being added in the
                            // conversion branch.
                            cmt.township_name = Converter.Uni2ZG(cmt.township_name);
                            Township.Add(cmt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }


        }

        /// <summary>
        /// Private, so it is reached only through LoadSelectedTownshipCommand. Locations are
        /// filtered by both the selected state and the selected township.
        /// </summary>
        private async Task ExecuteLoadSelectedTownshipCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                Location.Clear();

                // Both selections are read here. With SelectedTownship still the initial empty
                // TownshipModel, its default townshipid is sent, while a null SelectedState
                // throws, is printed, and leaves Location empty.
                var locs = await LocationService.GetLocationState(SelectedState.stateid, SelectedTownship.townshipid);

                if (isZawGyi == "unicode")
                {
                    foreach (var cmt in locs)
                    {
                        Location.Add(cmt);
                    }
                }
                else
                {
                    foreach (var cmt in locs)
                    {

                        // Location names are converted in place before being added in the
                        // conversion branch.
                        cmt.location_name = Converter.Uni2ZG(cmt.location_name);
                        Location.Add(cmt);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads townships for an explicit state id. Unlike ExecuteLoadSelectedStateCommand, it
        /// does not compare the id with stid and always clears and reloads.
        /// </summary>
        public async Task ExecuteTownshipCommand(int stateid)
        {
            // Sets IsBusy without checking it first, so this runs even while another loader holds
            // the flag, and its finally then sets the flag back to false.
            IsBusy = true;
            int tempid = stateid;
            try
            {
                Township.Clear();
                var stobj = new JObject();

                stobj.Add("state_id", tempid);

                // Uses the copied id rather than SelectedState, so it works before any state has
                // been chosen.
                var township = await LocationService.GetTownshipState(tempid);

                if (isZawGyi == "unicode")
                {
                    foreach (var cmt in township)
                    {
                        Township.Add(cmt);
                    }
                }
                else
                {
                    foreach (var cmt in township)
                    {
                        // Township names are converted in place before being added in the
                        // conversion branch.
                        cmt.township_name = Converter.Uni2ZG(cmt.township_name);
                        Township.Add(cmt);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }


        //End Location

        public async Task ExecuteLoadLoanAdvanceCompanyItemsCommand(int mfiid)
        {
            // Guarded like the other list loaders. It fills LoanAdvanceCompanyModelList from a
            // separate service call rather than from CompanyModelList.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                LoanAdvanceCompanyModelList.Clear();
                // A failure here is caught and discarded without output, leaving
                // LoanAdvanceCompanyModelList empty because it was cleared just above.
                var Companys = await LoanApplyFormService.GetLoanAdvanceCompanyList(mfiid);

                if (isZawGyi == "unicode")
                {
                    foreach (var _com in Companys)
                    {

                        LoanAdvanceCompanyModelList.Add(_com);
                    }
                }
                else
                {
                    foreach (var _com in Companys)
                    {
                        // Company names are converted in place before being added in the
                        // conversion branch.
                        _com.CompanyName = Converter.Uni2ZG(_com.CompanyName);
                        LoanAdvanceCompanyModelList.Add(_com);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Loads the departments of one company for the given mfiid. Run it after a company has
        /// been chosen, and only when no other guarded loader is busy, or it returns without
        /// loading.
        /// </summary>
        public async Task ExecuteLoadDepartmentItemsCommand(int mfiid, long companyid)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                DepartmentModelList.Clear();


                var Departments = await LoanApplyFormService.GetDepartmentList(mfiid, companyid);
                if (isZawGyi == "unicode")
                {
                    foreach (var _dep in Departments)
                    {

                        DepartmentModelList.Add(_dep);
                    }
                }
                else
                {
                    foreach (var _dep in Departments)
                    {
                        // Department names are converted in place before being added in the
                        // conversion branch.
                        _dep.DepartmentName = Converter.Uni2ZG(_dep.DepartmentName);
                        DepartmentModelList.Add(_dep);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
