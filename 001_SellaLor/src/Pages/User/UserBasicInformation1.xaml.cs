/*
 * Builds the applicant personal-details step of a loan form. The constructor sets every label,
 * picker title and fixed picker item, either as is or passed through Converter.Uni2ZG depending on
 * GlobalFunction.isZawGyi. It then queues a main-thread task that loads states and townships
 * (local database first, view model fetch second) and narrows them into the static StateUZ and
 * TownshipUZ lists using id lists from LoanForm.EligibilityForm. That task also binds the state
 * picker and fills the read-only name from the loaded customer. Choosing a state filters
 * TownshipUZ into the township picker, and the household button keeps a camera photo's path plus a
 * Base64-encoded file name.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBasicInformation1 : ContentPage
    {
        #region variable declaration            

        /// <summary>
        /// The page's BindingContext. It supplies the fetched states, townships and customer
        /// records, and holds the picker selections that the picker handlers read.
        /// </summary>
        private UserBasicInformationViewModel UserBasicInfoViewModel;
        private JObject objAllInfo = new JObject();
        private ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        private JObject UserInfo = new JObject();

        #endregion
        /// <summary>
        /// Read from app settings when the page is created. If the setting comes back null,
        /// Convert.ToInt32 gives 0, and that value is passed as the customer id to the customer
        /// lookup.
        /// </summary>
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        private int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
        /// <summary>
        /// Phone number sent together with customerId to ExecuteLoadCustomerItemsCommand.
        /// </summary>
        private String phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        public ObservableCollection<CustomerModel> _Customer = new ObservableCollection<CustomerModel>();
        Loan_Rule LoanRuleData;
        /// <summary>
        /// Compared against "unicode": that value shows text as is, and any other value routes
        /// every shown string through Converter.Uni2ZG.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// Position of this page within PageList, taken from the constructor argument.
        /// </summary>
        int PageNo = 1;
        bool gender;
        string Your;
        string Please_fill;
        string Current;
        string Photo;
        string Waloan;
        string OK;
        /// <summary>
        /// Set together by btnHousehold_Clicked: the photo path, its extension and the Base64 form
        /// of the generated file name. They stay null until a photo is taken.
        /// </summary>
        string imgHouseHoldPath;
        string imgHouseHoldName;
        string imgHouseHoldExtension;
        string DOB;
        string at;
        string from;
        string must_between;
        string Age;
        bool flag = false;
        /// <summary>
        /// Id lists shared by reference with LoanForm.EligibilityForm. stidlist picks which states
        /// appear, twidlist picks single townships, and allstlist picks states whose townships are
        /// all included. When stidlist is empty all states are offered, and when both township
        /// lists are empty all townships are.
        /// </summary>
        List<long> stidlist, twidlist, allstlist;
        /// <summary>
        /// Expects LoanForm.EligibilityForm to have set its id lists beforehand. Their Count is
        /// read inside the loading task, so a null list throws there and is only logged.
        /// </summary>
        public UserBasicInformation1(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();

            // Holds the rule object the static field referred to at construction; a later
            // reassignment of that field is not seen here.
            LoanRuleData = LoanForm.EligibilityForm.loanRuleData;
            this.objAllInfo = Data;
            this.PageList = PgList;
            this.PageNo = PgNo;
            this.stidlist = LoanForm.EligibilityForm.stidlist;
            this.twidlist = LoanForm.EligibilityForm.twidlist;
            this.allstlist = LoanForm.EligibilityForm.allstlist;

            // Both name fields are read-only; txtUserName is filled from the customer record
            // loaded below.
            txtSpouseName.IsEnabled = false;
            txtUserName.IsEnabled = false;
            // Created before the loading task is queued, so the task and both picker handlers
            // share this one instance.
            BindingContext = UserBasicInfoViewModel = new UserBasicInformationViewModel();
            // Both branches set the same labels, titles and picker items in the same order; the
            // else branch only converts each string with Converter.Uni2ZG first.
            if (isZawGyi == "unicode")
            {
                Title = Localization.TextResources.Applicant_Personal_Details;
                lblLoading.Text = Localization.TextResources.Loading;
                lblName.Text = Localization.TextResources.Name;
                lblSpouseName.Text = Localization.TextResources.Name_of_Wife_Husband;
                lblFatherName.Text = Localization.TextResources.Fater_Name;
                lblEmail.Text = Localization.TextResources.Email;
                lblGender.Text = Localization.TextResources.Gender;                 
                lblDOB.Text = Localization.TextResources.Date_Of_Birth;
                lblHighestEdu.Text = Localization.TextResources.Highest_Education;               
                lblMaritalStatus.Text = Localization.TextResources.Marital_Status;
                pickerMaritalStatus.Title = Localization.TextResources.Marital_Status;
                // Items are appended, so in either branch the marital status indices run 0 Single,
                // 1 Married, 2 Divorced, 3 Widower.
                pickerMaritalStatus.Items.Add(Localization.TextResources.Single);
                pickerMaritalStatus.Items.Add(Localization.TextResources.Married);
                pickerMaritalStatus.Items.Add(Localization.TextResources.Divorced);
                pickerMaritalStatus.Items.Add(Localization.TextResources.Widower);
                lblFullAddress.Text = Localization.TextResources.LoanApply_Address;
                lblResidentialInfo.Text = Localization.TextResources.FullAddress;               
                lblHouseholdList.Text = Localization.TextResources.Household_List;
                lblNext.Text = Localization.TextResources.Continue;                            
                txtAddress.Placeholder = Localization.TextResources.Address;                           
                pickerState.Title = Localization.TextResources.Division_State;
                pickerTownship.Title = Localization.TextResources.Township;
                pickerHighestEducation.Title = Localization.TextResources.Highest_Education;
                // Education indices likewise run 0 to 4, from Primary_School to Post_Granduate.
                pickerHighestEducation.Items.Add(Localization.TextResources.Primary_School);
                pickerHighestEducation.Items.Add(Localization.TextResources.Middle_School);
                pickerHighestEducation.Items.Add(Localization.TextResources.High_School);
                pickerHighestEducation.Items.Add(Localization.TextResources.Granduate);
                pickerHighestEducation.Items.Add(Localization.TextResources.Post_Granduate);
                Your = Localization.TextResources.Your;
                Please_fill = Localization.TextResources.Please_Fill;
                Waloan = Localization.TextResources.WaLoan;
                Photo = Localization.TextResources.Photo;
                OK = Localization.TextResources.OK;
                Current = Localization.TextResources.Current;
                DOB = Localization.TextResources.Date_Of_Birth;
                at = Localization.TextResources.at;
                from = Localization.TextResources.From;
                must_between = Localization.TextResources.Must_between;
                Age = Localization.TextResources.Age;
            }
            else
            {
                Title = Converter.Uni2ZG(Localization.TextResources.Applicant_Personal_Details);
                lblLoading.Text = Converter.Uni2ZG(Localization.TextResources.Loading);
                lblName.Text = Converter.Uni2ZG(Localization.TextResources.Name);
                lblSpouseName.Text = Converter.Uni2ZG(Localization.TextResources.Name_of_Wife_Husband);
                lblFatherName.Text = Converter.Uni2ZG(Localization.TextResources.Fater_Name);
                lblEmail.Text = Converter.Uni2ZG(Localization.TextResources.Email);
                lblGender.Text = Converter.Uni2ZG(Localization.TextResources.Gender);
                lblDOB.Text = Converter.Uni2ZG(Localization.TextResources.Date_Of_Birth);
                lblHighestEdu.Text = Converter.Uni2ZG(Localization.TextResources.Highest_Education);              
                lblMaritalStatus.Text = Converter.Uni2ZG(Localization.TextResources.Marital_Status);
                pickerMaritalStatus.Title = Converter.Uni2ZG(Localization.TextResources.Marital_Status);
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(Localization.TextResources.Single));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(Localization.TextResources.Married));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(Localization.TextResources.Divorced));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(Localization.TextResources.Widower));
                lblFullAddress.Text = Converter.Uni2ZG(Localization.TextResources.LoanApply_Address);
                lblResidentialInfo.Text = Converter.Uni2ZG(Localization.TextResources.FullAddress);
                lblHouseholdList.Text = Converter.Uni2ZG(Localization.TextResources.Household_List);
                lblNext.Text = Converter.Uni2ZG(Localization.TextResources.Continue);

                txtAddress.Placeholder = Converter.Uni2ZG(Localization.TextResources.Address);
                pickerState.Title = Converter.Uni2ZG(Localization.TextResources.Division_State);
                pickerTownship.Title = Converter.Uni2ZG(Localization.TextResources.Township);

                pickerHighestEducation.Title = Converter.Uni2ZG(Localization.TextResources.Highest_Education);
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(Localization.TextResources.Primary_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(Localization.TextResources.Middle_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(Localization.TextResources.High_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(Localization.TextResources.Granduate));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(Localization.TextResources.Post_Granduate));
                Your = Converter.Uni2ZG(Localization.TextResources.Your);
                Please_fill = Converter.Uni2ZG(Localization.TextResources.Please_Fill);
                Waloan = Converter.Uni2ZG(Localization.TextResources.WaLoan);
                Photo = Converter.Uni2ZG(Localization.TextResources.Photo);
                OK = Converter.Uni2ZG(Localization.TextResources.OK);
                Current = Converter.Uni2ZG(Localization.TextResources.Current);
                DOB = Converter.Uni2ZG(Localization.TextResources.Date_Of_Birth);
                at = Converter.Uni2ZG(Localization.TextResources.at);
                from = Converter.Uni2ZG(Localization.TextResources.From);
                must_between = Converter.Uni2ZG(Localization.TextResources.Must_between);
                Age = Converter.Uni2ZG(Localization.TextResources.Age);
            }

            // Loading is queued on the main thread and runs after the constructor returns. The
            // page can therefore appear with Loanding visible while the awaits run, and the picker
            // and text field are set directly from here.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Loanding.IsVisible = true;
                try
                {
                    // The local database is tried first, and the list is fetched through the view
                    // model only when it returns no states. A non-empty result is written back to
                    // the database without awaiting the save; an empty fetch leaves State empty.
                    State = await App.DB.GetStateListAsync();
                    if (State.ToList().Count <= 0)
                    {
                        await UserBasicInfoViewModel.ExecuteLoadAllStateItemsCommand();
                        if (UserBasicInfoViewModel.State.ToList().Count > 0)
                        {
                            State = UserBasicInfoViewModel.State.ToList();
                            App.DB.SaveStateListAsync(UserBasicInfoViewModel.State);
                        }
                    }
                    // Townships follow the same rule as states: local first, then fetch and save
                    // when empty.
                    Township = await App.DB.GetTownshipListAsync();
                    if (Township.ToList().Count <= 0)
                    {
                        await UserBasicInfoViewModel.ExecuteLoadAllTownshipItemsCommand();
                        if (UserBasicInfoViewModel.Township.ToList().Count > 0)
                        {
                            Township = UserBasicInfoViewModel.Township.ToList();
                            App.DB.SaveTownshipListAsync(UserBasicInfoViewModel.Township);
                        }
                    }

                    // The filtered lists are static and persist across instances of this page, so
                    // they are emptied before rebuilding to drop entries from an earlier visit.
                    StateUZ.Clear();
                    TownshipUZ.Clear();

                    #region State List
                    // For each wanted id, the first state with that stateid is taken. StateUZ
                    // therefore follows stidlist order, and ids with no match are skipped. For
                    // example, stidlist [5, 2] over states 2, 5 and 9 gives StateUZ [5, 2].
                    if (stidlist.Count > 0)
                    {
                        foreach (var id in stidlist)
                        {
                            foreach (var x in State)
                            {
                                if (id == x.stateid)
                                {
                                    if (isZawGyi == "unicode")
                                    { 
                                        StateUZ.Add(x);                                        
                                    }
                                    else
                                    {
                                        // The name is overwritten on the shared model object, so
                                        // the matching entry in State carries the converted text
                                        // as well.
                                        x.state_name = Converter.Uni2ZG(x.state_name);
                                        StateUZ.Add(x);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (isZawGyi == "unicode")
                        {
                            // StateUZ now refers to the same list object as State, not to a copy.
                            StateUZ = State;
                        }
                        else
                        {
                            foreach (var x in State)
                            {
                                x.state_name = Converter.Uni2ZG(x.state_name);
                                StateUZ.Add(x);
                            }
                        }
                    }
                    #endregion
                    #region Township List
                    // Townships from twidlist are added first, in twidlist order. If allstlist is
                    // also set, every township of those states is appended after them, with no
                    // check for ones already added. For example, twidlist [10] with township 10 in
                    // state 7, plus allstlist [3] with townships 11 and 12 in state 3, gives [10,
                    // 11, 12]; had township 10 been in state 3, it would appear twice.
                    if (twidlist.Count > 0)
                    {
                        foreach (var id in twidlist)
                        {
                            foreach (var x in Township)
                            {
                                if (id == x.townshipid)
                                {
                                    if (isZawGyi == "unicode")
                                    {  
                                        TownshipUZ.Add(x);                                        
                                    }
                                    else
                                    {
                                        // Converted in place on the shared object, as with state
                                        // names.
                                        x.township_name = Converter.Uni2ZG(x.township_name);
                                        TownshipUZ.Add(x);
                                    }
                                    break;
                                }
                            }
                        }
                        if (allstlist.Count > 0)
                        {
                            foreach (var stateid in allstlist)
                            {
                                foreach (var x in Township)
                                {
                                    if (stateid == x.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            TownshipUZ.Add(x);                                            
                                        }
                                        else
                                        {
                                            x.township_name = Converter.Uni2ZG(x.township_name);
                                            TownshipUZ.Add(x);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without single townships, every township belonging to an allstlist state
                        // is taken, grouped in allstlist order.
                        if (allstlist.Count > 0)
                        {
                            foreach (var stateid in allstlist)
                            {
                                foreach (var x in Township)
                                {
                                    if (stateid == x.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {  
                                            TownshipUZ.Add(x);                                            
                                        }
                                        else
                                        {
                                            x.township_name = Converter.Uni2ZG(x.township_name);
                                            TownshipUZ.Add(x);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With both township lists empty, all townships are offered; in the
                            // unicode case TownshipUZ becomes the same list object as Township.
                            if (isZawGyi == "unicode")
                            {
                                TownshipUZ = Township;
                            }
                            else
                            {
                                foreach (var x in Township)
                                {
                                    x.township_name = Converter.Uni2ZG(x.township_name);
                                    TownshipUZ.Add(x);
                                }
                            }
                        }
                    }
                    #endregion

                    // Only the state picker is filled here; the township picker gets its items
                    // once a state is chosen in OnPickerStateSelectedIndexChanged.
                    pickerState.ItemsSource = StateUZ;


                    // The first customer record returned is taken and also stored in the static
                    // CustomerModel field. An empty result makes the index throw, the catch logs
                    // it, and the name field stays blank.
                    await UserBasicInfoViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno); 
                    _Customer = UserBasicInfoViewModel.CustomerModel;
                    CustomerModel = _Customer[0];
                    if (!string.IsNullOrWhiteSpace(CustomerModel.Name))
                    {
                        if (isZawGyi == "unicode")
                        {
                            txtUserName.Text = CustomerModel.Name;
                        }
                        else
                        {
                            txtUserName.Text = Converter.Uni2ZG(CustomerModel.Name);
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading, such as a null id list or no customer record, is
                    // only written to the console. Whatever was bound before the failure stays in
                    // place.
                    Console.WriteLine(ex.Message);
                }
                finally
                {                    
                    // Runs on success and on failure, so the loading indicator is hidden in both
                    // cases.
                    Loanding.IsVisible = false;
                }
            });              
        }  

        /// <summary>
        /// Handles Appearing: shows a banner when Connectivity reports no internet access and hides
        /// it otherwise. The check runs on each appearance only, not on later connection changes.
        /// </summary>
        void ContentPage_Appearing(System.Object sender, System.EventArgs e)
        {
            base.OnAppearing();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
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

        /// <summary>
        /// When a photo comes back, the preview, path and extension are set. The stored name
        /// becomes Base64 of the UTF-8 bytes of PhotoName.HouseholdImage plus the extension; for
        /// example, a name "a.jpg" would become "YS5qcGc=". A null file leaves earlier values as
        /// they were, and any exception is swallowed.
        /// </summary>
        async void btnHousehold_Clicked(object sender, EventArgs e)
        {
            try
            {
                var file = await TakeAttachFilePhoto();
                if (file == null)
                    return;
                imgHouseHoldPhoto.Source = ImageSource.FromFile(file.Path);
                imgHouseHoldPath = file.Path;
                // GetExtension keeps the leading dot, as in ".jpg".
                imgHouseHoldExtension = System.IO.Path.GetExtension(file.Path);
                imgHouseHoldName = PhotoName.HouseholdImage + imgHouseHoldExtension;
                byte[] byt = System.Text.Encoding.UTF8.GetBytes(imgHouseHoldName);
                imgHouseHoldName = Convert.ToBase64String(byt);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Initialize is awaited before TakePhotoAsync, and the photo is requested at small size
        /// with compression quality 60. Returns the captured file, or null when no photo comes
        /// back, which the caller treats as a cancel.
        /// </summary>
        async Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60,
            });
            
            if (file != null)
            {
                return file;
            }
            else
            {
                return null;
            }            
        }   

        /// <summary>
        /// Reads the selected state from the view model rather than from the picker, then filters
        /// TownshipUZ to that state's townships. The state picker is disabled first and re-enabled
        /// only when the id is positive. A null selection (its exception is swallowed) or a
        /// non-positive id leaves the picker disabled.
        /// </summary>
        private void OnPickerStateSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                pickerState.IsEnabled = false;
                var state = UserBasicInfoViewModel.SelectedState;
                long id = state.stateid;
                if (id > 0)
                {
                    // If swapping the items clears the township selection,
                    // OnPickerTownshipSelectedIndexChanged runs and disables that picker, so it is
                    // re-enabled right after.
                    pickerTownship.ItemsSource = TownshipUZ.Where(x => x.stateid == id).ToList();
                    pickerTownship.IsEnabled = true;
                    pickerState.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Disables the picker, then runs the view model's LoadSelectedTownshipCommand for a real
        /// selection. When the index is -1, as after the items are replaced, the picker stays
        /// disabled until the state handler re-enables it.
        /// </summary>
        private void OnPickerTownshipSelectedIndexChanged(object sender, EventArgs e)
        {
            pickerTownship.IsEnabled = false;
            if (pickerTownship.SelectedIndex != -1)
            {
                UserBasicInfoViewModel.LoadSelectedTownshipCommand.Execute(null);
                pickerTownship.IsEnabled = true;
            }
        }
    }
}
