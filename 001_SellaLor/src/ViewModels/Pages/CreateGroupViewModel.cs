/*
 * Backs the group-creation page. It loads the ZALMENIX entries for a group type into a bindable
 * collection and asks IJoinGroupService to create a customer group. The outcome is exposed through
 * CustomerGroupModel and resultStatus. Both async methods share the IsBusy guard, so a call made
 * while the other is running returns at once and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class CreateGroupViewModel : BaseViewModel
    {        
        #region for public objects from CreateGroupPage and binding object from Xaml for CreatGroupPage
        public CustomerGroupModel CustomerGroupModel { get; set; }
        public ObservableCollection<ZALMENIXModel> ZALMENIX { get; set; }
        public ZALMENIXModel SelectedZALMENIX { get; set; }
        public Command CreateGroupItemsCommand { get; set; }
        #endregion


        private IJoinGroupService _DataClient;
        string isZawGyi = GlobalFunction.isZawGyi;
        public string selectedZALMENIXName;
        /// <summary>
        /// Read from app settings once, when the instance is built, so a later change to the
        /// setting is not seen by this view model.
        /// </summary>
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");        
        private ZALMENIXViewModel ZALMENIXViewModel;
        Newtonsoft.Json.Linq.JObject PostDataObject = null;


        public int resultStatus;
        /// <summary>
        /// -1 follows the picker convention for nothing selected. The index properties below wrap
        /// these fields with plain setters that raise no change notification.
        /// </summary>
        public int selectedZALMENIXIndex = -1;
        public int selectedGroupTypeIndex = -1;
        private bool visible;

        #region for activity indicator visibole/invisible properties
        /// <summary>
        /// Set through SetProperty so that a bound activity indicator appears and disappears as the
        /// create call starts and ends.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set {SetProperty(ref visible, value); }
        }
        #endregion


       #region for public Selected index
        public int SelectedZALMENIXIndex
        {
            get { return selectedZALMENIXIndex; }
            set { selectedZALMENIXIndex = value; }
        }

        public int SelectedGroupTypeIndex
        {
            get { return selectedGroupTypeIndex; }
            set { selectedGroupTypeIndex = value; }
        }

        #endregion        
        #region main constructor and instantiate objects
        public CreateGroupViewModel() : base(null)
        {
            _DataClient = DependencyService.Get<IJoinGroupService>();
            CustomerGroupModel = new CustomerGroupModel();
            ZALMENIXViewModel = new ZALMENIXViewModel();                        
            ZALMENIX = new ObservableCollection<ZALMENIXModel>();
           
        }
        #endregion

        #region for retrieve all ZALMENIX list function
        public async Task ExecuteLoadSelectedZALMENIXCommand(int gType)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                //Clearing ZALMENIX Collection View
                ZALMENIX.Clear();
                // The service result is taken synchronously. If it throws, the exception is logged
                // below and ZALMENIX stays empty, because it was cleared first.
                var result = _DataClient.GetList(gType).Result;

                if (result != null)
                {
                    foreach (var item in result)
                    {
                        //Checking for Duplicate ZALMENIX list from Database and adding
                        var existingZalmenixItem = ZALMENIX.Where(x => x.zalmenix_id == item.zalmenix_id).FirstOrDefault();
                        if (existingZalmenixItem != null)
                            ZALMENIX.Remove(existingZalmenixItem);
                        
                        ZALMENIX.Add(item);
                        
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString() );
            }
            finally
            {
                IsBusy = false;
            }

        }
        #endregion

        #region function for selecing for group creation
        public async Task ExecuteCreateGroupItemsCommand(int gType, string gName, string pCode, int cID, int selectedMFIid)
        {            
            if (IsBusy)
                return;
            IsBusy = true;
            Visible = true;

            try
            {
                // Result codes are 0 while running and also if the call throws, 2 when the service
                // returns null, and 1 on success. A call dropped by the IsBusy guard leaves the
                // previous value untouched.
                resultStatus = 0;


                CustomerGroupModel = await _DataClient.CreateGroup(gType, gName, pCode, cID, selectedMFIid);



                if (CustomerGroupModel == null)
                {
                    resultStatus = 2;
                    return;
                }

                resultStatus = 1;
                // Only the returned group name is converted, and only when isZawGyi is anything
                // other than "unicode".
                if (isZawGyi != "unicode")
                    CustomerGroupModel.customer_group_name = Converter.Uni2ZG(CustomerGroupModel.customer_group_name);

              

            }
            catch (Exception)
            {
                // The exception is swallowed, but the finally block still hides the indicator and
                // clears IsBusy.
                return;
                
            }
            finally
            {
                Visible = false;
                IsBusy = false;
              

            }
        }
        #endregion




    }
}
