/*
 * Collects the choices for a loan guarantor screen: state, township and location lists for the
 * guarantor's address, separate state and township lists for a company and a family guarantor, NRC
 * townships, and customer records. The lists come from IMFILoanPlanDetail_LocationService and
 * IUserBasicInformationService and are copied into ObservableCollections so bound views update,
 * while the Selected* and *Index properties hold the current choices. Several loaders share
 * BaseViewModel.IsBusy as one gate, so while one runs the others return at once without loading.
 * State-filtered township and location names pass through Converter.Uni2ZG unless
 * GlobalFunction.isZawGyi is "unicode".
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class LoanApplyGuarantorViewModel : Base.BaseViewModel
    {
        public ObservableCollection<StateModel> State { get; set; }
        /// <summary>
        /// Townships of SelectedState, refilled by ExecuteLoadSelectedStateCommand or
        /// ExecuteTownshipCommand, or replaced with every township by
        /// ExecuteLoadAllTownshipItemsCommand.
        /// </summary>
        public ObservableCollection<TownshipModel> Township { get; set; }
        /// <summary>
        /// Locations for SelectedState and SelectedTownship, filled by
        /// ExecuteLoadSelectedTownshipCommand.
        /// </summary>
        public ObservableCollection<Location> Location { get; set; }
        /// <summary>
        /// NRC townships for one NRC state or for all of them; every NRC loader clears it before
        /// filling it.
        /// </summary>
        public ObservableCollection<NrcModel> Nrc { get; set; }
        public ObservableCollection<CustomerModel> CustomerModel { get; set; }
        /// <summary>
        /// Company and family guarantor lists are separate collections filled from the same service
        /// calls, so each address section keeps its own items and selection.
        /// </summary>
        public ObservableCollection<StateModel> CompanyState { get; set; }
        public ObservableCollection<TownshipModel> CompanyTownship { get; set; }
        public ObservableCollection<StateModel> FamilyGuarantorState { get; set; }
        public ObservableCollection<TownshipModel> FamilyGuarantorTownship { get; set; }
        public ObservableCollection<NrcModel> FamilyGuarantorNrc { get; set; }
        /// <summary>
        /// Read by ExecuteLoadSelectedStateCommand and ExecuteLoadSelectedTownshipCommand; while it
        /// is null both throw inside their try and only log the exception.
        /// </summary>
        public StateModel SelectedState { get; set; }
        public StateModel SelectedCompanyState { get; set; }
        public StateModel SelectedFamilyGuarantorState { get; set; }
        
        /// <summary>
        /// Starts as an empty TownshipModel rather than null, so reading
        /// SelectedTownship.townshipid before a choice does not throw and yields whatever a new
        /// TownshipModel holds.
        /// </summary>
        public TownshipModel _selectedTownship = new TownshipModel();
        public TownshipModel SelectedTownship
        {
            get { return _selectedTownship; }
            set { _selectedTownship = value; }
        }

        public TownshipModel _selectedCompanyTownship = new TownshipModel();
        public TownshipModel SelectedCompanyTownship
        {
            get { return _selectedCompanyTownship; }
            set { _selectedCompanyTownship = value; }
        }

        public TownshipModel _selectedFamilyGuarantorTownship = new TownshipModel();
        public TownshipModel SelectedFamilyGuarantorTownship
        {
            get { return _selectedFamilyGuarantorTownship; }
            set { _selectedFamilyGuarantorTownship = value; }
        }

        public Location SelectedLocation { get; set; }
        public NrcModel SelectedNrcTownship { get; set; }

        /// <summary>
        /// Used for the customer, NRC township and NRC check calls; resolved once in the
        /// constructor.
        /// </summary>
        private IUserBasicInformationService _DataClient;
        /// <summary>
        /// Used for the state, township and location lists.
        /// </summary>
        private IMFILoanPlanDetail_LocationService LocationService;
        
        /// <summary>
        /// customer_id and phone_no are read when LoadCustomerItemsCommand runs, not when it is
        /// built, so they must be set before the command executes.
        /// </summary>
        public int customer_id;
        public string phone_no = "";
        /// <summary>
        /// stid and nrcstid are compared against before townships are reloaded; both start at -1,
        /// so the first comparison differs for any id other than -1.
        /// </summary>
        public long stid = -1;
        public long nrcstid = -1;

        public int resultStatus;

        /// <summary>
        /// The index properties are plain wrappers over the fields declared further down, which
        /// start at -1; the setters raise no change notification, so a value set from code does not
        /// reach a bound view by itself.
        /// </summary>
        public int SelectedStateIndex
        {
            get
            {
                return selectedStateIndex;
            }

            set
            {
                selectedStateIndex = value;
            }
        }

        public int SelectedTownshipIndex
        {
            get
            {
                return selectedTownshipIndex;
            }

            set
            {
                selectedTownshipIndex = value;
            }
        }

        /// <summary>
        /// Zero-based; ExecuteLoadSelectedNrcCommand adds one to turn it into the NRC state number
        /// it requests.
        /// </summary>
        public int SelectedNrcStateIndex
        {
            get
            {
                return selectedNrcStateIndex;
            }

            set
            {
                selectedNrcStateIndex = value;
            }
        }

        public int SelectedNrcTownshipIndex
        {
            get
            {
                return selectedNrcTownshipIndex;
            }

            set
            {
                selectedNrcTownshipIndex = value;
            }
        }

        public int SelectedNrcStatusIndex
        {
            get
            {
                return selectedNrcStatusIndex;
            }

            set
            {
                selectedNrcStatusIndex = value;
            }
        }

        public int SelectedEmployedOtherIndex
        {
            get
            {
                return selectedEmployedOtherIndex;
            }

            set
            {
                selectedEmployedOtherIndex = value;
            }
        }

        public int SelectedHighestEduIndex
        {
            get
            {
                return selectedHighestEduIndex;
            }
            set
            {
                selectedHighestEduIndex = value;
            }
        }

        /// <summary>
        /// Text of the chosen option, set independently of SelectedHighestEduIndex; the same holds
        /// for the marital status, house ownership and home type pairs below.
        /// </summary>
        public string selectedHighestEdu;
        public string SelectedHighestEdu
        {
            get
            {
                return selectedHighestEdu;
            }
            set
            {
                selectedHighestEdu = value;
            }
        }

        public int SelectedMaritalStatusIndex
        {
            get
            {
                return selectedMaritalStatusIndex;
            }
            set
            {
                selectedMaritalStatusIndex = value;
            }
        }

        public string selectedMaritalStatus;
        public string SelectedMaritalStatus
        {
            get
            {
                return selectedMaritalStatus;
            }
            set
            {
                selectedMaritalStatus = value;
            }
        }

        public int SelectedHouseOwnershipIndex
        {
            get
            {
                return selectedHouseOwnershipIndex;
            }
            set
            {
                selectedHouseOwnershipIndex = value;
            }
        }

        public string selectedHouseOwnership;
        public string SelectedHouseOwnership
        {
            get
            {
                return selectedHouseOwnership;
            }
            set
            {
                selectedHouseOwnership = value;
            }
        }

        public int SelectedHomeTypeIndex
        {
            get
            {
                return selectedHomeTypeIndex;
            }
            set
            {
                selectedHomeTypeIndex = value;
            }
        }

        public string selectedHomeType;
        public string SelectedHomeType
        {
            get
            {
                return selectedHomeType;
            }
            set
            {
                selectedHomeType = value;
            }
        }

        /// <summary>
        /// Sent to CheckNRCValidate by LoadValidateNRCCommand; starts as an empty string rather
        /// than null.
        /// </summary>
        public string number_NRC= "";
        public string Number_NRC
        {
            get
            {
                return number_NRC;
            }
            set
            {
                number_NRC = value;
            }
        }

        public int SelectedCompanyStateIndex
        {
            get
            {
                return selectedCompanyStateIndex;
            }

            set
            {
                selectedCompanyStateIndex = value;
            }
        }

        public int SelectedCompanyTownshipIndex
        {
            get
            {
                return selectedCompanyTownshipIndex;
            }

            set
            {
                selectedCompanyTownshipIndex = value;
            }
        }

        public int SelectedFamilyGuarantorStateIndex
        {
            get
            {
                return selectedFamilyGuarantorStateIndex;
            }

            set
            {
                selectedFamilyGuarantorStateIndex = value;
            }
        }

        public int SelectedFamilyGuarantorTownshipIndex
        {
            get
            {
                return selectedFamilyGuarantorTownshipIndex;
            }

            set
            {
                selectedFamilyGuarantorTownshipIndex = value;
            }
        }

        public Command LoadCustomerItemsCommand { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadStateItemsCommand { get; set; }
        public Command LoadSelectedStateCommand { get; set; }
        public Command LoadSelectedTownshipCommand { get; set; }
        public Command LoadCompanyStateItemsCommand { get; set; }
        public Command LoadFamilyGuarantorStateItemsCommand { get; set; }
        public Command LoadSelectedNrcCommand { get; set; }
        public Command LoadValidateNRCCommand { get; set; }

        /// <summary>
        /// Backing fields for the index properties above; every one starts at -1.
        /// </summary>
        public int selectedStateIndex = -1;
        public int selectedTownshipIndex = -1;
        public int selectedNrcStateIndex = -1;
        public int selectedNrcTownshipIndex = -1;
        public int selectedNrcStatusIndex = -1;
        public int selectedEmployedOtherIndex = -1;
        public int selectedHighestEduIndex = -1;
        public int selectedMaritalStatusIndex = -1;
        public int selectedHouseOwnershipIndex = -1;
        public int selectedHomeTypeIndex = -1;
        public int selectedCompanyStateIndex = -1;
        public int selectedCompanyTownshipIndex = -1;
        public int selectedFamilyGuarantorStateIndex = -1;
        public int selectedFamilyGuarantorTownshipIndex = -1;
        /// <summary>
        /// Copied once per instance when the object is built, so a later change to
        /// GlobalFunction.isZawGyi does not affect this view model.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Resolves both services through DependencyService and creates every collection before
        /// building the commands, so bound views see empty collections rather than null. Each
        /// command wraps an async method in an async lambda, so executing it returns at the first
        /// await and the method's own catch handles its errors.
        /// </summary>
        public LoanApplyGuarantorViewModel()
            : base(null)
        {
            _DataClient = DependencyService.Get<IUserBasicInformationService>();
            LocationService = DependencyService.Get<IMFILoanPlanDetail_LocationService>();

            CustomerModel = new ObservableCollection<CustomerModel>();
            State = new ObservableCollection<StateModel>();
            Township = new ObservableCollection<TownshipModel>();
            Location = new ObservableCollection<Models.Location>();
            Nrc = new ObservableCollection<NrcModel>();
            CompanyState = new ObservableCollection<StateModel>();
            CompanyTownship = new ObservableCollection<TownshipModel>();
            FamilyGuarantorState = new ObservableCollection<StateModel>();
            FamilyGuarantorTownship = new ObservableCollection<TownshipModel>();
            FamilyGuarantorNrc = new ObservableCollection<NrcModel>();

            LoadCustomerItemsCommand = new Command(async () => await ExecuteLoadCustomerItemsCommand(customer_id, phone_no));
            LoadStateItemsCommand = new Command(async () => await ExecuteLoadAllStateItemsCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
            LoadSelectedTownshipCommand = new Command(async () => await ExecuteLoadSelectedTownshipCommand());
            LoadSelectedNrcCommand = new Command(async () => await ExecuteLoadSelectedNrcCommand());
            LoadCompanyStateItemsCommand = new Command(async () => await ExecuteLoadAllCompanyStateItemsCommand());
            LoadFamilyGuarantorStateItemsCommand = new Command(async () => await ExecuteLoadAllFamilyGuarantorStateItemsCommand());
            LoadValidateNRCCommand = new Command(async () => await ExecuteLoadValidateNRCCommand());
        }

        /// <summary>
        /// Sends Number_NRC to CheckNRCValidate under the IsBusy gate; IsBusy is reset in finally
        /// whether the call succeeds or throws.
        /// </summary>
        async Task ExecuteLoadValidateNRCCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var res = await _DataClient.CheckNRCValidate(Number_NRC);
            }
            catch(Exception e) { }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Refills Township with the townships of SelectedState when its stateid differs from stid.
        /// Example: stid is -1 and the chosen state has stateid 3, so 3 != -1 and Township is
        /// cleared and loaded from GetTownshipState(3); a state whose id equals stid leaves
        /// Township as it is.
        /// </summary>
        public async Task ExecuteLoadSelectedStateCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if ( SelectedState.stateid != stid)
                {
                    // Cleared before the await, so the previous state's townships are gone even if
                    // the service call then throws.
                    Township.Clear();

                    JObject stateID = new JObject();
                    stateID.Add("state_id", this.SelectedState.stateid);

                    var township = await LocationService.GetTownshipState(SelectedState.stateid);

                    // Names are kept as returned when isZawGyi is "unicode"; any other value, null
                    // included, rewrites township_name on each returned item with Converter.Uni2ZG
                    // before it is added.
                    if(isZawGyi=="unicode")
                    {
                        foreach (var item in township)
                        {
                            Township.Add(item);
                        }
                    }
                    else
                    {
                        foreach (var item in township)
                        {
                            item.township_name = Converters.Converter.Uni2ZG(item.township_name);
                            Township.Add(item);
                        }
                    }
                    
                }
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads townships for an explicit state id with no IsBusy check and no stid comparison, so
        /// every call clears and refills Township; it still sets IsBusy and resets it in finally.
        /// </summary>
        public async Task ExecuteTownshipCommand(int stateid)
        {
            IsBusy = true;
            int state_id = stateid;
            try
            {
                Township.Clear();

                JObject stateID = new JObject();
                stateID.Add("state_id", state_id);

                var township = await LocationService.GetTownshipState(state_id);

                if (isZawGyi == "unicode")
                {
                    foreach (var item in township)
                    {
                        Township.Add(item);
                    }
                }
                else
                {
                    foreach (var item in township)
                    {
                        item.township_name = Converters.Converter.Uni2ZG(item.township_name);
                        Township.Add(item);
                    }
                }
                
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads NRC townships for the NRC state chosen by index. Example: SelectedNrcStateIndex 4
        /// gives nrcst 5, which differs from nrcstid -1, so Nrc is cleared and filled from
        /// GetNrcTownship(5). With the index still at -1, nrcst is 0 and a request for 0 is made.
        /// </summary>
        async Task ExecuteLoadSelectedNrcCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                long nrcst = SelectedNrcStateIndex + 1;
                if (nrcst != nrcstid)
                {
                    Nrc.Clear();

                    var nrctownship = await _DataClient.GetNrcTownship(nrcst);
                    foreach (var item in nrctownship)
                    {
                        Nrc.Add(item);
                    }


                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Replaces Nrc with every NRC township from GetAllNrcTownship, under the IsBusy gate.
        /// </summary>
        public async Task ExecuteLoadNrcTownshipAllCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Nrc.Clear();

                var items = await _DataClient.GetAllNrcTownship();
                foreach (var item in items)
                {
                    Nrc.Add(item);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Overload taking the NRC state number directly: it skips the nrcstid comparison and
        /// always reloads, but like the others returns without loading while IsBusy is set.
        /// </summary>
        public async Task ExecuteLoadSelectedNrcCommand(long nrcst)
        {
            if (IsBusy)
                return;

            IsBusy = true;


            try
            {
                Nrc.Clear();

                var nrctownship = await _DataClient.GetNrcTownship(nrcst);
                foreach (var item in nrctownship)
                {
                    Nrc.Add(item);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// This and the other ExecuteLoadAll* methods neither check nor set IsBusy, so they can run
        /// alongside a guarded command; their exceptions are dropped without logging and names are
        /// added without Uni2ZG conversion.
        /// </summary>
        public async Task ExecuteLoadAllStateItemsCommand()

        {
            try
            {
                // Cleared before the await, so a failed call leaves State empty rather than
                // holding the old list.
                State.Clear();

                var items = await LocationService.GetState();
                foreach (var item in items)
                {
                    State.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills Township with every township from GetTownshipAll, replacing any state-filtered
        /// list.
        /// </summary>
        public async Task ExecuteLoadAllTownshipItemsCommand()
        {
            try
            {
                Township.Clear();

                var items = await LocationService.GetTownshipAll();
                foreach (var item in items)
                {
                    Township.Add(item);
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills Location for SelectedState.stateid and SelectedTownship.townshipid. Both should be
        /// chosen first: until then the service receives the townshipid of the initial empty
        /// TownshipModel, and a null SelectedState throws and is only logged.
        /// </summary>
        async Task ExecuteLoadSelectedTownshipCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Location.Clear();

                var locations = await LocationService.GetLocationState(SelectedState.stateid, SelectedTownship.townshipid);

                // Same rule as for townships: location_name is rewritten with Uni2ZG unless
                // isZawGyi is "unicode".
                if(isZawGyi=="unicode")
                {
                    foreach (var item in locations)
                    {
                        Location.Add(item);
                    }
                }
                else
                {
                    foreach (var item in locations)
                    {
                        item.location_name = Converters.Converter.Uni2ZG(item.location_name);
                        Location.Add(item);
                    }
                }
                
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same as ExecuteLoadAllStateItemsCommand but fills CompanyState, so the company state
        /// list stays independent of State.
        /// </summary>
        public async Task ExecuteLoadAllCompanyStateItemsCommand()
        {
            try
            {
                CompanyState.Clear();

                var items = await LocationService.GetState();
                foreach (var item in items)
                {
                    CompanyState.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills CompanyTownship with all townships; the list is not filtered by
        /// SelectedCompanyState.
        /// </summary>
        public async Task ExecuteLoadAllCompanyTownshipItemsCommand()
        {
            try
            {
                CompanyTownship.Clear();

                var items = await LocationService.GetTownshipAll();
                foreach (var item in items)
                {
                    CompanyTownship.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills FamilyGuarantorState with all states from the same GetState call used for State
        /// and CompanyState.
        /// </summary>
        public async Task ExecuteLoadAllFamilyGuarantorStateItemsCommand()
        {
            try
            {
                FamilyGuarantorState.Clear();

                var items = await LocationService.GetState();
                foreach (var item in items)
                {
                    FamilyGuarantorState.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills FamilyGuarantorTownship with all townships; the list is not filtered by
        /// SelectedFamilyGuarantorState.
        /// </summary>
        public async Task ExecuteLoadAllFamilyGuarantorTownshipItemsCommand()
        {
            try
            {
                FamilyGuarantorTownship.Clear();

                var items = await LocationService.GetTownshipAll();
                foreach (var item in items)
                {
                    FamilyGuarantorTownship.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Replaces CustomerModel with the records GetCustomer returns for the given id and phone
        /// number; the parameters shadow the fields of the same names, and LoadCustomerItemsCommand
        /// passes those fields in.
        /// </summary>
        public async Task ExecuteLoadCustomerItemsCommand(int customer_id, string phone_no)
        {
            if (IsBusy)
                return;

            IsBusy = true;


            try
            {
                CustomerModel.Clear();
                var items = await _DataClient.GetCustomer(customer_id, phone_no);
                foreach (var item in items)
                {
                    CustomerModel.Add(item);
                }
            }

            catch (Exception e)
            {

                // Returning here still runs finally, so IsBusy is cleared after a failed call, and
                // CustomerModel stays empty because it was cleared before the await.
                return;
            }

            finally
            {
                IsBusy = false;
            }
        }
    }

}
