/*
 * Supports the family-member form. It loads NRC townships into Nrc, either for one state or for
 * all states. It sends the typed NRC number to IUserBasicInformationService for validation and
 * copies a supplied family-member list into FamilyMemberInfoList for display. Picker selections
 * are held in public index fields wrapped by properties, with -1 meaning nothing chosen. All
 * loaders share the IsBusy guard, so overlapping calls are dropped rather than queued, and errors
 * are logged to the console or ignored.
 */
using SellaLor.Models;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using SellaLor.ViewModels.Base;
using SellaLor.Services;
using System.Net.Http;
using SellaLor.Converters;

namespace SellaLor.ViewModels.Pages
{
    public class FamilyMemberInfoViewModel : BaseViewModel
    {
        #region for public objects from EligibilityFormPage and binding object from Xaml for EligibilityFormPage
        public ObservableCollection<NrcModel> Nrc { get; set; }
        public NrcModel SelectedNrcTownship { get; set; }
        public ObservableCollection<FamilyMemberModel> FamilyMemberInfoList { get; set; }
        /// <summary>
        /// These properties pass straight through to the public fields below and raise no change
        /// notification, so setting them from code does not refresh the bound pickers.
        /// </summary>
        public int SelectedNrcStateIndex
        {
            get { return selectedNrcStateIndex; }
            set { selectedNrcStateIndex = value; }
        }

        public int SelectedNrcTownshipIndex
        {
            get { return selectedNrcTownshipIndex; }
            set { selectedNrcTownshipIndex = value; }
        }

        public int SelectedNrcStatusIndex
        {
            get { return selectedNrcStatusIndex; }
            set { selectedNrcStatusIndex = value; }
        }

        public string Number_NRC
        {
            get
            {
                return number_NRC;
            }
            set { number_NRC = value; }
        }

        public int SelectedEconomicRelationIndex
        {
            get { return selectedEconomicRelationIndex; }
            set { selectedEconomicRelationIndex = value; }
        }

        public string SelectedEconomicRelation
        {
            get { return selectedEconomicRelation; }
            set { selectedEconomicRelation = value; }
        }

        //Xaml
        public Command LoadSelectedNrcCommand { get; set; }
        public Command LoadValidateNRCCommand { get; set; }
        #endregion

        #region specific variables for Question from Rule
        /// <summary>
        /// Holds the state id that the list is compared against before reloading. Because it starts
        /// at -1, a first selection of any real state triggers a load.
        /// </summary>
        public long nrcstid = -1;
        public int selectedNrcStateIndex = -1;
        public int selectedNrcTownshipIndex = -1;
        public int selectedNrcStatusIndex = -1;
        public int selectedEconomicRelationIndex = -1;
        public string number_NRC = "";
        public string selectedEconomicRelation;
        #endregion

        string isZawGyi = Util.GlobalFunction.isZawGyi;
        private IUserBasicInformationService _DataClient;
        public FamilyMemberInfoViewModel() : base(null)
        {
           _DataClient = DependencyService.Get<IUserBasicInformationService>();
            Nrc = new ObservableCollection<NrcModel>();
            FamilyMemberInfoList = new ObservableCollection<FamilyMemberModel>();
            // The parameterless handlers are wrapped in async lambdas so the commands can be bound
            // from XAML without arguments.
            LoadSelectedNrcCommand = new Command(async () => await ExecuteLoadSelectedNrcCommand());
            LoadValidateNRCCommand = new Command(async () => await ExecuteLoadValidateNRCCommand());
        }

 
        #region for validate NRC function
        private async Task ExecuteLoadValidateNRCCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {

                string sendNRC = Number_NRC;

                // Only completion is awaited here. The returned value is not kept, and any
                // exception is ignored by the empty catch.
                await _DataClient.CheckNRCValidate(sendNRC);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region for pick the NRC Township by selected NRC State/Division
        private async Task ExecuteLoadSelectedNrcCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Turns the zero-based picker index into a one-based state id: index 0 gives 1,
                // index 4 gives 5, and -1 (nothing picked) gives 0.
                long nrcst = SelectedNrcStateIndex + 1;

                // The townships are reloaded only when this id differs from nrcstid. For example,
                // state 3 compared with the initial -1 reloads.
                if (nrcst != nrcstid)
                {
                    Nrc.Clear();

                    var result = await _DataClient.GetNrcTownship(nrcst);
                    foreach (var item in result)
                    {
                        Nrc.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads every township regardless of state and replaces whatever Nrc held. An error is
        /// logged and leaves Nrc empty.
        /// </summary>
        public async Task ExecuteLoadNrcTownshipAllCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                Nrc.Clear();

                var result = await _DataClient.GetAllNrcTownship();
                foreach (var item in result)
                {
                    Nrc.Add(item);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the parameterless overload, this one takes the state id directly and always
        /// reloads, with no comparison against nrcstid.
        /// </summary>
        public async Task ExecuteLoadSelectedNrcCommand(long nrcst)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                Nrc.Clear();

                var result = await _DataClient.GetNrcTownship(nrcst);
                foreach (var item in result)
                {
                    Nrc.Add(item);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region function for send family Member list into Page
        public async Task ExecuteLoadSendFamilyMemberInfoListCommand(ObservableCollection<FamilyMemberModel> sendFamilyMemberInfos)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                
                // The list is replaced, not merged. A null argument throws inside the try, is
                // logged, and leaves the list empty.
                FamilyMemberInfoList.Clear();
                foreach (var item in sendFamilyMemberInfos)
                {
                    FamilyMemberInfoList.Add(item);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion


    }
}
