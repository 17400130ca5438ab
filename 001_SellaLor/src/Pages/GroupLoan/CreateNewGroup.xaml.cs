/*
 * Creates a new loan group. The constructor fills the prompt strings and labels from
 * TextResources, either as they are when isZawGyi is "unicode" or passed through Converter.Uni2ZG.
 * It also adds two loan types to the picker and builds the three view models. Choosing a loan type
 * sets gType and reloads data in CreateGroupViewModel. The create button checks the inputs,
 * fetches the licensed township list and asks the user to confirm it. It then sends gType, the
 * name, the passcode and customerId to CreateGroupViewModel and reports the outcome from
 * resultStatus.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewGroup: ContentPage
    {
        CreateGroupViewModel CreateGroupViewModel;
        EligibilityFormViewModel EligibilityFormViewModel;
        UserBasicInformationViewModel UserBasicInfoViewModel;
        /// <summary>
        /// Alert titles, messages and button captions, all set once in the constructor and then
        /// used by the alerts in OnCreateGroupClicked.
        /// </summary>
        string Waloan, OK, Yes, No, You, PleaseTryAgain, ZALMENIXTownshipLimitMsg, ZALMENIXTownshipComfirmMsg, GroupCreate_ZALMENIXName_Confirm_Msg, GroupCreate_Create_Msg, GroupCreate_NoteGroupID_Msg, GroupCreate_DuplicateGroupName_Msg, GroupName_Request_Msg, GroupPasscode_Request_Msg, GroupZALMENIX_Choose_Msg,GroupPasscode_limited_Msg,Choose_LoanType_Msg;
        public ObservableCollection<CustomerGroupModel> _CustomerGroup = new ObservableCollection<CustomerGroupModel>();
        /// <summary>
        /// Read once when the page is built. When it is "unicode", text is shown and sent as it is;
        /// otherwise shown text goes through Uni2ZG and the typed group name through ZG2Uni.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Read from app settings while the page is constructed, so a CustomerID value that is not
        /// numeric makes Convert.ToInt32 throw before the page exists.
        /// </summary>
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        public ObservableCollection<CustomerModel> Customer = new ObservableCollection<CustomerModel>();
        string townshipname;
        /// <summary>
        /// Set to true when the township list is empty or the user answers Yes to the limit prompt;
        /// only then is the group created.
        /// </summary>
        bool ZalmenixTownshipFlag;
        /// <summary>
        /// Starts at 1, the value for picker index 0, so a create request before any picker change
        /// sends type 1.
        /// </summary>
        int gType = 1;
        /// <summary>
        /// Static, so one instance is shared by every CreateNewGroup page.
        /// </summary>
        public static CustomerModel CustomerModel = new CustomerModel();

        public CreateNewGroup()
        {
            // Must run first, because the branches below write to the labels, button and picker it
            // creates.
            InitializeComponent();
            // A fallback only; both branches below replace it with the localized title.
            Title = "Create Group";
            if (isZawGyi == "unicode")
            {
                Title = TextResources.CreateGroup;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                ZALMENIXTownshipLimitMsg = TextResources.ZALMENIX_Township_Limit_Msg;
                ZALMENIXTownshipComfirmMsg = TextResources.ZALMENIX_Township_Confirm_Msg;
                Yes = TextResources.Yes;
                No = TextResources.No;
                GroupCreate_ZALMENIXName_Confirm_Msg = TextResources.GroupCreate_ZALMENIXName_Confirm_Msg;
                GroupCreate_Create_Msg = TextResources.GroupCreate_Create_Msg;
                PleaseTryAgain = TextResources.Please_Try_Again;
                GroupCreate_NoteGroupID_Msg = TextResources.GroupCreate_NoteGroupID_Msg;
                GroupCreate_DuplicateGroupName_Msg = TextResources.GroupCreate_DuplicateGroupName_Msg;
                GroupName_Request_Msg = TextResources.GroupName_Request_Msg;
                GroupPasscode_Request_Msg = TextResources.GroupPasscode_Request_Msg;
                GroupZALMENIX_Choose_Msg = TextResources.GroupZALMENIX_Choose_Msg;
                GroupPasscode_limited_Msg = TextResources.Password_Policy_Message;
                You = TextResources.You;
                lblGroupName.Text = TextResources.GroupName;
                lblPasscode.Text = TextResources.GroupPasscode;
                btnCreateGroup.Text = TextResources.Create;
                lblLoading.Text = TextResources.Loading;
                lblGroupType.Text = TextResources.Applied_Loan_Type;
                Choose_LoanType_Msg = TextResources.Choose_LoanType_Msg;
                pickerGroupType.Title = TextResources.Choose_Loan_Type;
                // The order of these two items fixes the indexes that
                // OnPickerGroupTypeSelectedIndexChanged maps: 0 gives gType 1 and 1 gives gType 3.
                pickerGroupType.Items.Add(TextResources.StaffLoan);
                pickerGroupType.Items.Add(TextResources.SMELoan);
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.CreateGroup);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                ZALMENIXTownshipLimitMsg =Converter.Uni2ZG(TextResources.ZALMENIX_Township_Limit_Msg);
                ZALMENIXTownshipComfirmMsg = Converter.Uni2ZG(TextResources.ZALMENIX_Township_Confirm_Msg);
                Yes = Converter.Uni2ZG(TextResources.Yes);
                No = Converter.Uni2ZG(TextResources.No);
                GroupCreate_ZALMENIXName_Confirm_Msg = Converter.Uni2ZG(TextResources.GroupCreate_ZALMENIXName_Confirm_Msg);
                GroupCreate_Create_Msg = Converter.Uni2ZG(TextResources.GroupCreate_Create_Msg);
                PleaseTryAgain = Converter.Uni2ZG(TextResources.Please_Try_Again);
                GroupCreate_NoteGroupID_Msg = Converter.Uni2ZG(TextResources.GroupCreate_NoteGroupID_Msg);                
                GroupCreate_DuplicateGroupName_Msg = Converter.Uni2ZG(TextResources.GroupCreate_DuplicateGroupName_Msg);
                GroupName_Request_Msg = Converter.Uni2ZG(TextResources.GroupName_Request_Msg);
                GroupPasscode_Request_Msg = Converter.Uni2ZG(TextResources.GroupPasscode_Request_Msg);
                GroupPasscode_limited_Msg = Converter.Uni2ZG(TextResources.Password_Policy_Message);
                GroupZALMENIX_Choose_Msg = Converter.Uni2ZG(TextResources.GroupZALMENIX_Choose_Msg);
                You = Converter.Uni2ZG(TextResources.You);
                lblGroupName.Text = Converter.Uni2ZG(TextResources.GroupName);
                lblPasscode.Text = Converter.Uni2ZG(TextResources.GroupPasscode);                
                btnCreateGroup.Text = Converter.Uni2ZG(TextResources.Create);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                lblGroupType.Text = Converter.Uni2ZG(TextResources.Applied_Loan_Type);
                Choose_LoanType_Msg = Converter.Uni2ZG(TextResources.Choose_LoanType_Msg);
                pickerGroupType.Title = Converter.Uni2ZG(TextResources.Choose_Loan_Type);
                pickerGroupType.Items.Add(Converter.Uni2ZG(TextResources.StaffLoan));
                pickerGroupType.Items.Add(Converter.Uni2ZG(TextResources.SMELoan));
            }
            // The same CreateGroupViewModel instance supplies SelectedGroupTypeIndex for
            // validation and resultStatus after creation.
            BindingContext = CreateGroupViewModel = new CreateGroupViewModel();
            EligibilityFormViewModel = new EligibilityFormViewModel();
            UserBasicInfoViewModel = new UserBasicInformationViewModel();
        }

        /// <summary>
        /// Connectivity is checked only when the page appears, so the banner does not change if the
        /// network drops or returns while the page stays open.
        /// </summary>
        void ContentPage_Appearing(object sender, System.EventArgs e)
        {
            base.OnAppearing();
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {                
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
            else
            {                
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;
            }
        }

        async void OnCreateGroupClicked(object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // Disabled during checks and server calls so repeated taps cannot send
                    // duplicate requests; it is enabled again after any branch below and in the
                    // catch.
                    btnCreateGroup.IsEnabled = false;
                    if (string.IsNullOrEmpty(groupname.Text))
                    {
                        await DisplayAlert(Waloan, GroupName_Request_Msg, OK);
                    }
                    else if (string.IsNullOrEmpty(passcode.Text))
                    {
                        await DisplayAlert(Waloan, GroupPasscode_Request_Msg, OK);
                    }
                    else if (passcode.Text.Length < 6)
                    {
                        await DisplayAlert(Waloan, GroupPasscode_limited_Msg, OK);
                    }
                    else if (CreateGroupViewModel.SelectedGroupTypeIndex < 0)
                    {
                        await DisplayAlert(Waloan, Choose_LoanType_Msg, OK);
                    }
                    else
                    {
                        ZalmenixTownshipFlag = false;
                        await EligibilityFormViewModel.ExecuteGetEligibleTownshipListItemsCommand(10);
                        townshipname = "";
                        // i holds the stateid of the last heading written. Consecutive entries in
                        // the same state are joined with "၊ ". A new stateid adds a blank line,
                        // the state name and the township. For example (1, A, t1), (1, A, t2), (2,
                        // B, t3) gives "\n \nA\nt1၊ t2\n \nB\nt3". Because i starts at 0, a first
                        // entry whose stateid is 0 gets no state heading.
                        long i = 0;   
                        if(EligibilityFormViewModel.ZALMENIXLicenseArea.Count > 0)
                        {
                            foreach(var li in EligibilityFormViewModel.ZALMENIXLicenseArea)
                            {
                                if (li.stateid.Equals(i))
                                {
                                    townshipname = townshipname + "၊ " + li.townshipname;
                                }
                                else
                                {
                                    i = li.stateid;
                                    townshipname = townshipname + "\n \n" +li.statename + "\n" + li.townshipname;
                                }
                            }
                            // The whole list is converted in one pass after it is built, since the
                            // state and township names are joined as Unicode.
                            if (!isZawGyi.Equals("unicode"))
                            {
                                townshipname = Converter.Uni2ZG(townshipname);
                            }
                            // With two buttons, DisplayAlert returns true for Yes and false for
                            // No.
                            ZalmenixTownshipFlag = await DisplayAlert(Waloan, ZALMENIXTownshipLimitMsg + ZALMENIXTownshipComfirmMsg + townshipname, Yes, No);
                        }
                        else
                        {
                            // An empty licensed area list puts no limit on creation, so the group
                            // is created without asking.
                            ZalmenixTownshipFlag = true;
                        }
                        if (ZalmenixTownshipFlag)
                        {
                            string gpname = "";
                            if (isZawGyi == "unicode")
                            {
                                gpname = groupname.Text;
                            }
                            else
                            {
                                // The server gets the name in Unicode, so Zawgyi input is
                                // converted back before sending.
                                gpname = Converter.ZG2Uni(groupname.Text);
                            }
                            // resultStatus 0 shows nothing and only enables the button again. 1
                            // shows the new name and groupid and closes the page. 2 reports a
                            // duplicate name. Any other value asks the user to retry.
                            await CreateGroupViewModel.ExecuteCreateGroupItemsCommand(gType, gpname, passcode.Text, customerId, Convert.ToInt32(10));
                            if (CreateGroupViewModel.resultStatus != 0)
                            {
                                if (CreateGroupViewModel.resultStatus == 1)
                                {
                                    CreateGroupViewModel.SelectedZALMENIXIndex = -1;
                                    CreateGroupViewModel.SelectedGroupTypeIndex = -1;
                                    await DisplayAlert(Waloan, You + " '" + CreateGroupViewModel.CustomerGroupModel.customer_group_name + "'" + GroupCreate_Create_Msg + "'" + CreateGroupViewModel.CustomerGroupModel.groupid + "' " + GroupCreate_NoteGroupID_Msg, OK);
                                    await Navigation.PopAsync();
                                }
                                else if (CreateGroupViewModel.resultStatus == 2)
                                {
                                    CreateGroupViewModel.SelectedZALMENIXIndex = -1;
                                    CreateGroupViewModel.SelectedGroupTypeIndex = -1;
                                    await DisplayAlert(Waloan, GroupCreate_DuplicateGroupName_Msg, OK);
                                }
                                else
                                {
                                    CreateGroupViewModel.SelectedZALMENIXIndex = -1;
                                    CreateGroupViewModel.SelectedGroupTypeIndex = -1;
                                    await DisplayAlert(Waloan, PleaseTryAgain, OK);
                                }
                            }
                        }
                        else
                        {
                            // Shown when the user answers No. It repeats the limit message with
                            // the same township list and does not create a group.
                            await DisplayAlert(Waloan, ZALMENIXTownshipLimitMsg + townshipname, OK);
                        }
                    }
                    // Reached after every validation or server branch that does not throw, so the
                    // button is usable again.
                    btnCreateGroup.IsEnabled = true;
                }
                catch (Exception ee)
                {
                    // Any failure during the checks or the calls also enables the button again and
                    // shows the retry message.
                    Console.WriteLine(ee.Message.ToString());
                    btnCreateGroup.IsEnabled = true;
                    await DisplayAlert(Waloan, PleaseTryAgain, OK);
                } return;
            });              
        }

        /// <summary>
        /// Maps the picker index to gType and reloads CreateGroupViewModel data for that type. The
        /// picker is disabled while loading so a second choice cannot start a parallel load. The
        /// typed name and passcode are saved first and written back after the load. An index other
        /// than 0 or 1 keeps the previous gType but still triggers the reload. Errors are only
        /// logged.
        /// </summary>
        private async void OnPickerGroupTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string gname = "", gpasscode = "";
                gname = groupname.Text;
                gpasscode = passcode.Text;
                pickerGroupType.IsEnabled = false;
                if (pickerGroupType.SelectedIndex == 0)
                {
                    gType = 1;
                }
                else if(pickerGroupType.SelectedIndex == 1)
                {
                    gType = 3;
                }
                await CreateGroupViewModel.ExecuteLoadSelectedZALMENIXCommand(gType);
                pickerGroupType.IsEnabled = true;
                groupname.Text = gname;
                passcode.Text = gpasscode;
            }
            catch (Exception ee)
            {
                System.Console.WriteLine(ee.Message);
            }
        }

        private void ExtraText_Focused(object sender, FocusEventArgs e)
        {
            // Drops focus as soon as the field gets it, so the user cannot type into Extra.
            Extra.Unfocus();
        }

        /// <summary>
        /// Keeps only digits in the editor, so "12a3" becomes "123". Setting Text fires this
        /// handler again with digits only, and that value passes the check. A null NewTextValue
        /// makes Regex throw, and the empty catch ignores it.
        /// </summary>
        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Editor).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty); ;
                }
            }
            catch (Exception) { }
        }
    }
}
