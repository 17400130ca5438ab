/*
 * Drives a page that finds a customer group by its ID and then joins the current customer to it
 * with a passcode. LoadGroupItemsCommand searches through the IJoinGroupService taken from
 * DependencyService, keeps the found group in CustomerGroupModel and sets the alert flags and
 * messages the view binds to. JoinGroupItemsCommand then sends the customer ID, that group's ID
 * and the passcode. The search has to run first, because the join reads the group ID and the lock
 * flag from the model the search fills in. Both commands share IsBusy, so a command started while
 * the other is still running returns at once.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.ViewModels.Pages
{
    public class JoinGroupViewModel : BaseViewModel
    {
        public Command LoadGroupItemsCommand { get; set; }
        public Command JoinGroupItemsCommand { get; set; }
        public ObservableCollection<CustomerGroupModel> CustomerGroupModelList { get; set; }
        public CustomerGroupModel CustomerGroupModel { get; set; }

        /// <summary>
        /// Resolved once in the constructor; both the search and the join go through this service.
        /// </summary>
        private IJoinGroupService _DataClient;

        /// <summary>
        /// Compared with "unicode" to decide whether display text is converted with
        /// Converter.Uni2ZG before use.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Read once when the view model is built, so a later change to the CustomerID setting is
        /// not seen by this instance.
        /// </summary>
        private Int32 customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        /// <summary>
        /// Appended to the township limit alert; it is set from outside this class.
        /// </summary>
        public String townshipname = "";
        /// <summary>
        /// Holds the group ID typed in for the search; the view reaches it through group_id.
        /// </summary>
        public String groupID;
        public String passCode;

        private String Waloan;
        private string OK;
        private string noInputAlertMessage = "";
        private string noGroupMessage = "";
        private string noPasscodeAlertMessage = "";
        private string notMatchPasscodeAlertMessage = "";

        private string ZALMENIXTownshipLimitMsg;
        /// <summary>
        /// A join is refused with an alert unless this flag is true; it starts false and is set
        /// from outside this class.
        /// </summary>
        public bool ZalmenixTownshipFlag;
        private string You;
        private string JoinSuccess;
        private string Joined;
        private string GroupLocked;

        /// <summary>
        /// The Msg properties hold the text shown right now, while the matching Message fields hold
        /// the localized text picked in the constructor.
        /// </summary>
        private string noInputAlertMsg = "";
        public string NoInputAlertMsg
        {
            get { return noInputAlertMsg; }
            set { SetProperty(ref noInputAlertMsg, value); }
        }

        private string noGroupMsg = "";
        public string NoGroupMsg
        {
            get { return noGroupMsg; }
            set { SetProperty(ref noGroupMsg, value); }
        }

        private string noPasscodeAlertMsg = "";
        public string NoPasscodeAlertMsg
        {
            get { return noPasscodeAlertMsg; }
            set { SetProperty(ref noPasscodeAlertMsg, value); }
        }

        private string notMatchPasscodeAlertMsg = "";
        public string NotMatchPasscodeAlertMsg
        {
            get { return notMatchPasscodeAlertMsg; }
            set { SetProperty(ref notMatchPasscodeAlertMsg, value); }
        }

        private Page page;

        /// <summary>
        /// Holds the raw JoinGroup response for other code to read; it is cleared to null when the
        /// server reports a wrong passcode.
        /// </summary>
        public object result;

        private bool resultVisible;
        public bool ResultVisible
        {
            get { return resultVisible; }
            set { SetProperty(ref resultVisible, value); }

        }

        private bool showNoInputAlert;
        public bool ShowNoInputAlert
        {
            get { return showNoInputAlert; }
            set { SetProperty(ref showNoInputAlert, value); }

        }

        private bool showNoPasscodeAlert;
        public bool ShowNoPasscodeAlert
        {
            get { return showNoPasscodeAlert; }
            set { SetProperty(ref showNoPasscodeAlert, value); }

        }



        private bool showNotMatchPasscodeAlert;
        public bool ShowNotMatchPasscodeAlert
        {
            get { return showNotMatchPasscodeAlert; }
            set { SetProperty(ref showNotMatchPasscodeAlert, value); }

        }

        private bool visible;
        /// <summary>
        /// True while either command runs and reset in its finally block, so the view can show a
        /// busy state.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }

        }

        /// <summary>
        /// Unlike the other properties, group_id and passcode assign the field without SetProperty,
        /// so their setters raise no change notification.
        /// </summary>
        public string group_id
        {
            get { return groupID; }
            set
            {
                groupID = value;
            }
        }

        public string passcode
        {
            get { return passCode; }
            set
            {
                passCode = value;
            }
        }

        /// <summary>
        /// The command lambdas read groupID, passCode and CustomerGroupModel when they run, not
        /// when the constructor runs, so they pick up whatever the last search and input left in
        /// place.
        /// </summary>
        public JoinGroupViewModel(Page page) : base(null)
        {
            this.page = page;
            _DataClient = DependencyService.Get<IJoinGroupService>();

            CustomerGroupModel = new CustomerGroupModel();

            LoadGroupItemsCommand = new Command(async () => await ExecuteLoadGroupItemsCommand(groupID));
            JoinGroupItemsCommand = new Command(async () => await ExecuteJoinGroupItemsCommand(customerId, CustomerGroupModel.customer_groupid, passCode));

            // Each message is either kept as Unicode or converted to Zawgyi here, once, so every
            // alert after this uses the chosen encoding.
            if (isZawGyi == "unicode")
            {
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                ZALMENIXTownshipLimitMsg = TextResources.Group_Limited_Township_Msg;
                noGroupMessage = TextResources.NoGroup_Found;
                notMatchPasscodeAlertMessage = TextResources.Wrong_Password;
                You = TextResources.You;
                JoinSuccess = TextResources.JoinGroup_Success_Msg;
                Joined = TextResources.Already_JoinedGroup_Msg;
                noPasscodeAlertMessage = TextResources.Enter_Password;
                noInputAlertMessage = TextResources.Enter_GroupID;
                GroupLocked = TextResources.Group_Locked_Msg;
            }
            else
            {
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                ZALMENIXTownshipLimitMsg = Converter.Uni2ZG(TextResources.Group_Limited_Township_Msg);
                noGroupMessage = Converter.Uni2ZG(TextResources.NoGroup_Found);
                notMatchPasscodeAlertMessage = Converter.Uni2ZG(TextResources.Wrong_Password);
                You = Converter.Uni2ZG(TextResources.You);
                JoinSuccess = Converter.Uni2ZG(TextResources.JoinGroup_Success_Msg);
                Joined = Converter.Uni2ZG(TextResources.Already_JoinedGroup_Msg);
                noPasscodeAlertMessage = Converter.Uni2ZG(TextResources.Enter_Password);
                noInputAlertMessage = Converter.Uni2ZG(TextResources.Enter_GroupID);
                GroupLocked = Converter.Uni2ZG(TextResources.Group_Locked_Msg);
            }
        }

       

        /// <summary>
        /// Checks run in order: empty passcode, township flag, locked group, and only then the
        /// server call. Every early return still passes through the finally block, which clears
        /// Visible and IsBusy.
        /// </summary>
        private async Task ExecuteJoinGroupItemsCommand(Int32 cID, long gID, String pCode)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Visible = true;
            try
            {
                if (String.IsNullOrEmpty(pCode))
                {
                    ShowNoPasscodeAlert = true;
                    ShowNotMatchPasscodeAlert = false;
                    NoPasscodeAlertMsg = noPasscodeAlertMessage;
                    return;
                }
                else if (!ZalmenixTownshipFlag)
                {
                    ShowNoPasscodeAlert = false;
                    ShowNotMatchPasscodeAlert = false;
                    // The township name and the Myanmar sentence ending are appended to the
                    // localized limit message.
                    await page.DisplayAlert(Waloan, ZALMENIXTownshipLimitMsg + townshipname + "။", OK);
                    return;
                }
                else if (CustomerGroupModel.islocked)
                {
                    ShowNoPasscodeAlert = false;
                    ShowNotMatchPasscodeAlert = false;
                    await page.DisplayAlert(Waloan, GroupLocked, OK);
                    return;
                }
                else
                {
                    ShowNoPasscodeAlert = false;
                    ShowNotMatchPasscodeAlert = false;
                    // The key names here are the ones the service request carries: customerid,
                    // customer_groupid and passcode.
                    var datas = new JObject();
                    datas.Add("customerid", cID);
                    datas.Add("customer_groupid", gID);
                    datas.Add("passcode", pCode);
                    result = await _DataClient.JoinGroup(datas);
                    // the server checks the passcode; a wrong one (3) is shown under the passcode, not as a result
                    if (result?.ToString() == "3")
                    {
                        // The passcode alert is shown and result is cleared, so a wrong passcode
                        // is not treated as a join result.
                        ShowNotMatchPasscodeAlert = true;
                        NotMatchPasscodeAlertMsg = notMatchPasscodeAlertMessage;
                        result = null;
                    }
                }

            }
            catch (Exception )
            {
               
            }

            finally
            {
                Visible = false;
                IsBusy = false;
            }

        }

        /// <summary>
        /// The gID argument is the same groupID field, passed in by the command lambda.
        /// </summary>
        private async Task ExecuteLoadGroupItemsCommand(string gID)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Visible = true;

            try
            {
                // Clears the passcode and hides the earlier alerts and results, so a passcode
                // typed for one group is not sent when joining the next one.
                passCode = "";
                ShowNoPasscodeAlert = false;
                ShowNotMatchPasscodeAlert = false;
                ResultVisible = false;

                // An empty or null ID shows the input alert and never calls the service.
                if (groupID == null || groupID == "")
                {
                    ShowNoInputAlert = true;
                    NoInputAlertMsg = noInputAlertMessage;
                }
                else
                {
                    ShowNoInputAlert = false;
                    // The model from the search replaces the default one built in the constructor.
                    CustomerGroupModel = await _DataClient.SearchGroup(gID);
                    // A null result is taken to mean no group was found, so the not-found message
                    // is shown and the result stays hidden.
                    if (CustomerGroupModel == null)
                    {
                        NoGroupMsg = noGroupMessage;
                        NoInputAlertMsg = "";
                    }
                    else
                    {
                        NoGroupMsg = "";
                        NoInputAlertMsg = "";
                        ResultVisible = true;

                        // The group name is converted in place, so the model now holds the Zawgyi
                        // text the view displays.
                        if(isZawGyi != "unicode")
                        {
                            CustomerGroupModel.customer_group_name = Converter.Uni2ZG(CustomerGroupModel.customer_group_name);
                        }
                    }
                }
            }
            catch (Exception )
            {
            }

            finally
            {
                // Runs on success, on early return and on a swallowed exception alike, so the page
                // never stays busy.
                Visible = false;
                IsBusy = false;
            }

        }
    }
}
