/*
 * Backs a page that shows a list of additional-information entries fetched from the pending-list
 * service, plus a second list filled from a caller's collection. Both loaders share the IsBusy
 * flag, so while one runs, a call to either returns at once and does nothing. Depending on the
 * isZawGyi setting, loaded descriptions are kept as fetched or passed through Converter.Uni2ZG.
 */
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Essentials;
using Xamarin.Forms;
using SellaLor.Converters;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SellaLor.ViewModels.Pages
{
    public class AdditionalInfoPageViewModel : BaseViewModel
    {        
        /// <summary>
        /// Resolved from DependencyService in the constructor, so an implementation must be
        /// registered before this view model is built.
        /// </summary>
        IMFIPendingListService _DataClient;

        public ObservableCollection<AdditionalListModel> AdditionalList { get; set; }
        public AdditionalListModel SelectedAdditionalList { get; set; }
        public Command LoadAdditionalListCommand { get; set; }

        public ObservableCollection<SendAdditionalInfoListModel> SendAdditionalInfoList { get; set; }

        string isZawGyi = GlobalFunction.isZawGyi;
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        public int resultStatus = 0;

        private bool visible = false;
        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }

        public AdditionalInfoPageViewModel() : base(null)
        {
            _DataClient = DependencyService.Get<IMFIPendingListService>();
            SelectedAdditionalList = new AdditionalListModel();
            AdditionalList = new ObservableCollection<AdditionalListModel>();
            LoadAdditionalListCommand = new Command(async () => await ExecuteLoadAdditionalListCommand());
            SendAdditionalInfoList = new ObservableCollection<SendAdditionalInfoListModel>();
        }

        /// <summary>
        /// Starts at -1, and the setter stores the value without any change notification.
        /// </summary>
        public int selectedAdditionalListIndex = -1;
        public int SelectedAdditionalListIndex
        {
            get { return selectedAdditionalListIndex; }
            set
            {
                selectedAdditionalListIndex = value;
            }
        }

        public async Task ExecuteLoadAdditionalListCommand()
        {
            // Guards against overlapping loads: a call made while busy is dropped, not queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Cleared before the fetch, so if the service throws, the list stays empty and the
                // error only reaches the console.
                AdditionalList.Clear();
                var additionalInfoLists = await _DataClient.GetAdditionalLists();

                // When the setting equals "unicode", descriptions are added as returned; any other
                // value, including null, routes each one through Converter.Uni2ZG.
                bool zg = (isZawGyi == "unicode") ? true : false;

                if (zg)
                {
                    foreach (var info in additionalInfoLists)
                    {
                        AdditionalList.Add(info);
                    }
                }
                else
                {
                    foreach (var info in additionalInfoLists)
                    {
                        // Description is overwritten on the fetched object itself before it enters
                        // AdditionalList.
                        info.Description = Converter.Uni2ZG(info.Description);
                        AdditionalList.Add(info);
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

        public async Task ExecuteLoadSendAdditionalListCommand(ObservableCollection<SendAdditionalInfoListModel> sendAdditionInfos)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Replaces rather than appends: the previous contents are dropped, then each
                // incoming item is added in order.
                SendAdditionalInfoList.Clear();

                foreach (var info in sendAdditionInfos)
                {
                    SendAdditionalInfoList.Add(info);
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
    }
}
