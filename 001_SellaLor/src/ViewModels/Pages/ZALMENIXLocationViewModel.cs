/*
 * Loads the branch locations for one id when the view model is built and sets the flags that show
 * or hide parts of the page. The constructor starts InitializeAsync and keeps its task in
 * Initialization, so a page can await it before reading Location. LoadData keeps the fetched
 * dictionary in LocationList and flattens each of its lists into Location, converting four name
 * fields with Converter.Uni2ZG unless isZawGyi is "unicode". When nothing is added, Visible turns
 * on and NoRecord gets the no-record text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Converters;
using SellaLor.Util;
using static SellaLor.Util.GlobalFunction;
using SellaLor.ViewModels.Base;
using SellaLor.Localization;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXLocationViewModel : BaseViewModel
    {
        private IMFILoanPlanDetail_LocationService _DataClient;

        /// <summary>
        /// visible and lblnorecord are static, so the Visible and NoRecord values are shared by
        /// every instance, while locationVisible belongs to each instance.
        /// </summary>
        static bool visible = false;
        private bool locationVisible = false;
        static string lblnorecord = "";

        public ObservableCollection<Location> Location { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Task Initialization { get; private set; }
        public bool Visible
        {
            get { return visible; }
            set { SetProperty<bool>(ref visible, value); }
        }
        public bool LocationVisible
        {
            get { return locationVisible; }
            set { SetProperty<bool>(ref locationVisible, value); }
        }
        public string NoRecord
        {
            get { return lblnorecord; }
            set { SetProperty<string>(ref lblnorecord, value); }
        }
        public ObservableCollection<String> Location_Branch { get; set; }
        public Dictionary<String, List<Location>> LocationList { get; set; }

        private string isZawGyi = GlobalFunction.isZawGyi;
        public ZALMENIXLocationViewModel(int zalmenix_id)
            : base(null)
        {
            _DataClient = DependencyService.Get<IMFILoanPlanDetail_LocationService>();
            Location = new ObservableCollection<Location>();
            Initialization = InitializeAsync(zalmenix_id);
        }

        async Task InitializeAsync(int zalmenix_id)
        {
            await LoadData(zalmenix_id);
            await Task.Delay(100);
        }

        async Task LoadData(int zalmenix_id)
        {

            // There is no try/catch here, so a failing GetLocation call faults the Initialization
            // task instead of being swallowed.
            var Data = await _DataClient.GetLocation(zalmenix_id);
            LocationList = Data;
            // Cleared before the lists are read, so a reload that does find data hides the
            // no-record message left over from earlier.
            Visible = false;

            foreach (KeyValuePair<string,List<Location>> keyValuePair in Data)
            {
                if (isZawGyi == "unicode")
                {
                    foreach (Location location in keyValuePair.Value)
                    {
                        // LocationVisible is overwritten for each location, so it ends up
                        // reflecting only the last one added; for names "A" then "" it ends false.
                        if(string.IsNullOrEmpty(location.location_name))
                        {
                            LocationVisible = false;
                        }
                        else
                        {
                            LocationVisible = true;
                        }
                        Location.Add(location);

                    }
                }
                else
                {
                    foreach (Location location in keyValuePair.Value)
                    {
                        if (string.IsNullOrEmpty(location.location_name))
                        {
                            LocationVisible = false;
                        }
                        else
                        {
                            LocationVisible = true;
                        }
                        // The conversion comes after the emptiness check, so visibility depends on
                        // the unconverted location_name.
                        location.branch_name = Converter.Uni2ZG(location.branch_name);
                        location.location_name = Converter.Uni2ZG(location.location_name);
                        location.township_name = Converter.Uni2ZG(location.township_name);
                        location.state_name = Converter.Uni2ZG(location.state_name);
                        Location.Add(location);

                    }
                }
            }
            // True both for an empty dictionary and for a dictionary whose lists are all empty.
            if (Location.Count == 0)
            {
                Visible = true;
                if (isZawGyi == "unicode")
                {
                    NoRecord = TextResources.No_Record;
                }
                else
                {
                    NoRecord = Converter.Uni2ZG(TextResources.No_Record);
                }

            }            
        }
    }
}
