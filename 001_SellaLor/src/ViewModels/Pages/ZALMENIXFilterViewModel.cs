/*
 * Drives a cascading state, township and location filter and a list of ZALMENIXModel items for a
 * page. Each command runs an async loader that awaits a service call, fills one
 * ObservableCollection and, when isZawGyi is not "unicode", rewrites a name field of each item
 * with Converter.Uni2ZG before adding it. The township loader reads SelectedState, and the
 * location and branch loaders read both SelectedState and SelectedTownship, so the page must set
 * those before running them. Every loader except the state loader shares the IsBusy flag, so a
 * command started while another is running returns without loading anything.
 */
using SellaLor.Models;
using SellaLor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using SellaLor.Util;
using static SellaLor.Util.GlobalFunction;
using SellaLor.ViewModels.Base;
using SellaLor.Converters;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXFilterViewModel : BaseViewModel
    {
        private IMFIListService _DataClient;
        /// <summary>
        /// Backing field for SelectedStateIndex; its setter assigns directly with no change
        /// notification, and ExecuteLoadItemsCommand puts it back to 0 after a successful load.
        /// </summary>
        public int selectedStateIndex = 0;
        public ObservableCollection<StateModel> State { get; set; }
        public ObservableCollection<TownshipModel> Township { get; set; }
        public ObservableCollection<Location> Location { get; set; }
        private IMFILoanPlanDetail_LocationService LocationService;
        /// <summary>
        /// Backing field for entry_company; its current value, null if never set, is sent as the
        /// name filter in ExecuteLoadZALMENIXBranchCommand.
        /// </summary>
        public String filter_name;
        public Location SelectedBranch { get; set; }
        public StateModel SelectedState { get; set; }
        public TownshipModel SelectedTownship { get; set; }
        public int SelectedStateIndex
        {
            get { return selectedStateIndex; }
            set { selectedStateIndex = value; }
        }
        public string entry_company
        {
            get { return filter_name; }
            set { filter_name = value; }
        }
        public ObservableCollection<Contact> Source { get; set; }
        public ObservableCollection<ZALMENIXModel> ZALMENIX { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadStateItemsCommand { get; set; }
        public Command LoadSelectedStateCommand { get; set; }
        public Command LoadSelectedTownshipCommand { get; set; }
        public Command LoadZALMENIXBranchCommand { get; set; }

        /// <summary>
        /// Read once when the instance is built, so a later change to GlobalFunction.isZawGyi does
        /// not alter which branch the loaders take for this instance.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;

        public ZALMENIXFilterViewModel()
            : base(null)
        {
            _DataClient = DependencyService.Get<IMFIListService>();
            ZALMENIX = new ObservableCollection<ZALMENIXModel>();

            LocationService = DependencyService.Get<IMFILoanPlanDetail_LocationService>();
            State = new ObservableCollection<StateModel>();
            Township = new ObservableCollection<TownshipModel>();
            Location = new ObservableCollection<Location>();
            // Each Command wraps its loader in an async lambda, so the view fires the load without
            // waiting for it to finish.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            LoadStateItemsCommand = new Command(async () => await ExecuteLoadStateItemsCommand());
            LoadSelectedStateCommand = new Command(async () => await ExecuteLoadSelectedStateCommand());
            LoadZALMENIXBranchCommand = new Command(async () => await ExecuteLoadZALMENIXBranchCommand());
            LoadSelectedTownshipCommand = new Command(async () => await ExecuteLoadSelectedTownshipCommand());

            // Ten fixed Contact entries that are built here and not touched by any loader.
            Source = new ObservableCollection<Contact>
            {
                new Contact("Contact One", "contact1@mail.example", "aeon.png"),
                new Contact("Contact Two", "contact2@mail.example", "aeon.png"),
                new Contact("Contact Three", "contact3@mail.example", "aeon.png"),
                new Contact("Contact Four", "contact4@mail.example", "aeon.png"),
                new Contact("Contact Five", "contact5@mail.example", "aeon.png"),
                new Contact("Contact Six", "contact6@mail.example", "aeon.png"),
                new Contact("Contact Seven", "contact7@mail.example", "aeon.png"),
                new Contact("Contact Eight", "contact8@mail.example", "aeon.png"),
                new Contact("Contact Nine", "contact9@mail.example", "aeon.png"),
                new Contact("Contact Ten", "contact10@mail.example", "aeon.png")
            };
        }

        /// <summary>
        /// Unlike the other loaders, this one neither checks IsBusy nor clears State, so it can
        /// overlap them and adds the returned states after whatever State already holds.
        /// </summary>
        async Task ExecuteLoadStateItemsCommand()
        {
            try
            {

                var states = await LocationService.GetState();
                if (isZawGyi == "unicode")
                {
                    foreach (StateModel state in states)
                    {
                        State.Add(state);
                    }
                }
                else
                {
                    foreach (StateModel state in states)
                    {
                        // The conversion changes state_name on the returned object itself, so any
                        // other holder of that object sees the converted name too.
                        state.state_name = Converter.Uni2ZG(state.state_name);
                        State.Add(state);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }



        async Task ExecuteLoadZALMENIXBranchCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                ZALMENIX.Clear();
                // Both selections must be set and their ids must convert to int; otherwise the
                // exception ends the load with ZALMENIX already cleared, and finally still resets
                // IsBusy.
                var state = Convert.ToInt32(SelectedState.stateid);
                var township = Convert.ToInt32(SelectedTownship.townshipid);
                // Branches are filtered by state id, township id and the typed name together, and
                // the result replaces the whole ZALMENIX list.
                var mFIs = await LocationService.GetBranchWithZALMENIX(state, township, filter_name);



                if (isZawGyi == "unicode")
                {
                    foreach (ZALMENIXModel zalmenix in mFIs)
                    {
                        ZALMENIX.Add(zalmenix);
                    }
                }
                else
                {
                    foreach (ZALMENIXModel zalmenix in mFIs)
                    {
                        zalmenix.company_name = Converter.Uni2ZG(zalmenix.company_name);
                        ZALMENIX.Add(zalmenix);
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
        async Task ExecuteLoadSelectedStateCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Only Township is cleared here; Location keeps the entries from the previously
                // chosen township until the location loader runs again.
                Township.Clear();
                var townships = await LocationService.GetTownshipState(SelectedState.stateid);

                if (isZawGyi == "unicode")
                {
                    foreach (TownshipModel township in townships)
                    {
                        Township.Add(township);
                    }
                }
                else
                {
                    foreach (TownshipModel township in townships)
                    {
                        township.township_name =  Converter.Uni2ZG(township.township_name);
                        Township.Add(township);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is written to the console, and Township stays empty because it was
                // cleared before the fetch.
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }
        async Task ExecuteLoadSelectedTownshipCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Location.Clear();
                // The ids are passed as they stand here, with no Convert.ToInt32 as in the branch
                // loader.
                var locations = await LocationService.GetLocationState(SelectedState.stateid,SelectedTownship.townshipid);

                if (isZawGyi == "unicode")
                {
                    foreach (Location location in locations)
                    {
                        Location.Add(location);
                    }
                }
                else
                {
                    foreach (Location location in locations)
                    {
                        location.location_name = Converter.Uni2ZG(location.location_name);
                        Location.Add(location);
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
        /// Fills ZALMENIX from the unfiltered GetList call, replacing any filtered branch results
        /// from ExecuteLoadZALMENIXBranchCommand.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                ZALMENIX.Clear();
                IEnumerable<ZALMENIXModel> items = await _DataClient.GetList();

                if(isZawGyi == "unicode")
                {
                    foreach (ZALMENIXModel item in items)
                    {
                        ZALMENIX.Add(item);
                    }
                }
                else
                {
                    foreach (ZALMENIXModel item in items)
                    {
                        item.company_name = Converter.Uni2ZG(item.company_name);
                        ZALMENIX.Add(item);
                    }
                }
                // Reached only when the list loads without an exception, so a failed load leaves
                // the previous index.
                SelectedStateIndex = 0;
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
