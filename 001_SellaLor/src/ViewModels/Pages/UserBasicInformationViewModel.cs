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
    /// <summary>
    /// Backs the customer information form: state, township, location and NRC pickers plus the
    /// customer record, each reloaded from the services on selection.
    /// </summary>
    public class UserBasicInformationViewModel : ViewModels.Base.BaseViewModel
    {

        private IUserBasicInformationService _DataClient;
        private IMFILoanPlanDetail_LocationService LocationService;
        public int customer_id = 0;
        public int resultStatus = 0;
        /// <summary>
        /// Starts as a new instance, so SelectedTownship is not null until a caller assigns null.
        /// </summary>
        public TownshipModel _selectedTownship = new TownshipModel();

        public ObservableCollection<StateModel> State { get; set; }
        public ObservableCollection<TownshipModel> Township { get; set; }
        public ObservableCollection<SellaLor.Models.Location> Location { get; set; }
        public ObservableCollection<NrcModel> Nrc { get; set; }
        public ObservableCollection<CustomerModel> CustomerModel { get; set; }
        public StateModel SelectedState { get; set; }
        public TownshipModel SelectedTownship { get { return _selectedTownship; } set { _selectedTownship = value; } }
        public SellaLor.Models.Location SelectedLocation { get; set; }
        public NrcModel SelectedNrcTownship { get; set; }
        public int SelectedHouseOwnedIndex { get { return selectedHouseOwnedIndex; } set { selectedHouseOwnedIndex = value; } }
        public int SelectedHouseTypeIndex { get { return selectedHouseTypeIndex; } set { selectedHouseTypeIndex = value; } }
        public int SelectedMaritalStatusIndex { get { return selectedMaritalStatusIndex; } set { selectedMaritalStatusIndex = value; } }
        public int SelectedStateIndex { get { return selectedStateIndex; } set { selectedStateIndex = value; } }
        /// <summary>
        /// -1 means no picker item is chosen. The indexes that start at 0 default to the first item
        /// instead.
        /// </summary>
        public int SelectedTownshipIndex { get; set; } = -1;
        public int SelectedNrcTownshipIndex { get; set; } = -1;
        public int SelectedNrcStateIndex { get { return selectedNrcStateIndex; } set { selectedNrcStateIndex = value; } }
        public int SelectedNrcStatusIndex { get { return selectedNrcStatusIndex; } set { selectedNrcStatusIndex = value; } }

        public int SelectedEmployedOtherIndex { get { return selectedEmployedOtherIndex; } set { selectedEmployedOtherIndex = value; } }

        public int SelectedHighestEduIndex { get { return selectedHighestEduIndex; } set { selectedHighestEduIndex = value; } }

        public string SelectedHighestEdu { get { return selectedHighestEdu; } set { selectedHighestEdu = value; } }

        public string Number_NRC { get { return number_NRC; } set { number_NRC = value; } }

        /// <summary>
        /// stid and nrcstid are compared with the selected state id to skip a reload. Nothing in
        /// this class assigns them, so they keep -1 unless set from outside.
        /// </summary>
        public long stid = -1;
        public long nrcstid = -1;
        public string msg = "";

        public int selectedHouseOwnedIndex = -1;
        public int selectedHouseTypeIndex = -1;
        public int selectedMaritalStatusIndex = -1;
        public int selectedStateIndex = 0;

        public int selectedNrcStateIndex = -1;
        public int selectedNrcStatusIndex = 0;
        public int selectedEmployedOtherIndex = 0;
        public int selectedHighestEduIndex = -1;
        public string selectedHighestEdu;
        public string number_NRC = "";
        public string phone_no = "";


        public Command LoadCustomerItemsCommand { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadStateItemsCommand { get; set; }
        public Command LoadSelectedStateCommand { get; set; }
        public Command LoadSelectedTownshipCommand { get; set; }
        public Command LoadSelectedNrcCommand { get; set; }
        public Command LoadValidateNRCCommand { get; set; }

        string isZawGyi = GlobalFunction.isZawGyi;

        public UserBasicInformationViewModel() : base()
        {
            _DataClient = DependencyService.Get<IUserBasicInformationService>();
            LocationService = DependencyService.Get<IMFILoanPlanDetail_LocationService>();

            CustomerModel = new ObservableCollection<CustomerModel>();
            State = new ObservableCollection<StateModel>();
            Township = new ObservableCollection<TownshipModel>();
            Location = new ObservableCollection<SellaLor.Models.Location>();
            Nrc = new ObservableCollection<NrcModel>();


            // The lambda passes the customer_id and phone_no fields as they are when the command
            // runs.
            LoadCustomerItemsCommand = new Command(async () => await ExecuteLoadCustomerItemsCommand(customer_id, phone_no));
            LoadStateItemsCommand = new Command(async () => await ExecuteLoadAllStateItemsCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
            LoadSelectedTownshipCommand = new Command(async () => await ExecuteLoadSelectedTownshipCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
            LoadSelectedNrcCommand = new Command(async () => await ExecuteLoadSelectedNrcCommand());
            LoadValidateNRCCommand = new Command(async () => await ExecuteLoadValidateNRCCommand());
        }

        private async Task ExecuteLoadValidateNRCCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                await _DataClient.CheckNRCValidate(Number_NRC);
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
        /// Townships are reloaded only when the selected state id differs from stid. A null
        /// SelectedState throws, and the error is logged to the console.
        /// </summary>
        public async Task ExecuteLoadSelectedStateCommand()
        {

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (SelectedState.stateid != stid)
                {

                    Township.Clear();
                    new JObject().Add("state_id", SelectedState.stateid);
                    var results = await LocationService.GetTownshipState(SelectedState.stateid);

                    if (isZawGyi == "unicode")
                    {
                        foreach (var item in results)
                        {
                            Township.Add(item);
                        }
                    }
                    else
                    {
                        foreach (var item in results)
                        {
                            item.township_name = Converter.Uni2ZG(item.township_name);
                            Township.Add(item);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }

        }


        /// <summary>
        /// Takes the state id directly and skips both the IsBusy check and the stid comparison, so
        /// it always reloads. Its finally still sets IsBusy false.
        /// </summary>
        public async Task ExecuteTownshipCommand(int stateid)
        {
            IsBusy = true;
            try
            {
                Township.Clear();
                new JObject().Add("state_id", stateid);
                var results = await LocationService.GetTownshipState(stateid);

                if (isZawGyi == "unicode")
                {
                    foreach (var item in results)
                    {
                        Township.Add(item);
                    }
                }
                else
                {
                    foreach (var item in results)
                    {
                        item.township_name = Converter.Uni2ZG(item.township_name);
                        Township.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteLoadSelectedNrcCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The NRC state id comes from the zero-based picker index: index 0 gives id 1, and
                // -1 (nothing chosen) gives 0.
                long Selectedstate_id = SelectedNrcStateIndex + 1;
                if (Selectedstate_id != nrcstid)
                {
                    Nrc.Clear();

                    var Results = await _DataClient.GetNrcTownship(Selectedstate_id);

                    foreach (var item in Results)
                    {
                        Nrc.Add(item);
                    }


                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        //get all township
        public async Task ExecuteLoadNrcTownshipAllCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Nrc.Clear();
                var Results = await _DataClient.GetAllNrcTownship();

                foreach (var item in Results)
                {
                    Nrc.Add(item);
                }



            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteLoadNrcTownshipByState(long st)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Nrc.Clear();
                var Results = await _DataClient.GetNrcTownshipByState(st);

                foreach (var item in Results)
                {
                    Nrc.Add(item);
                }



            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// This overload takes the state id directly and always reloads, without the nrcstid
        /// comparison.
        /// </summary>
        public async Task ExecuteLoadSelectedNrcCommand(long nrcst)
        {
            var Selectedstate_id = nrcst;
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Nrc.Clear();
                var Results = await _DataClient.GetNrcTownship(Selectedstate_id);

                foreach (var item in Results)
                {
                    Nrc.Add(item);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Has no IsBusy guard. The list is cleared first, so a failed load leaves it empty, and
        /// the error is swallowed.
        /// </summary>
        public async Task ExecuteLoadAllStateItemsCommand()
        {
            try
            {
                State.Clear();
                var results = await LocationService.GetState();
                foreach (var item in results)
                {
                    State.Add(item);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Like the state load: no IsBusy guard, cleared first, and errors swallowed.
        /// </summary>
        public async Task ExecuteLoadAllTownshipItemsCommand()
        {
            try
            {
                Township.Clear();
                var results = await LocationService.GetTownshipAll();
                foreach (var item in results)
                {
                    Township.Add(item);
                }
            }
            catch (Exception ex)
            { }
        }

        private async Task ExecuteLoadSelectedTownshipCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Location.Clear();

                // Needs both SelectedState and SelectedTownship. If either is null the call throws
                // and the error is logged.
                var results = await LocationService.GetLocationState(SelectedState.stateid, SelectedTownship.townshipid);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in results)
                    {
                        Location.Add(item);
                    }
                }
                else
                {
                    foreach (var item in results)
                    {
                        item.location_name = Converter.Uni2ZG(item.location_name);
                        Location.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The parameters shadow the fields of the same name; the command passes the field values
        /// in.
        /// </summary>
        public async Task ExecuteLoadCustomerItemsCommand(int customer_id, string phone_no)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                CustomerModel.Clear();
                var result = await _DataClient.GetCustomer(customer_id, phone_no);
                foreach (var item in result)
                {
                    CustomerModel.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Returning from the catch still runs the finally, so IsBusy is cleared on failure
                // too.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }


    }
}
