/*
 * Main part of the family-member page in the loan form. The constructor stores the shared JObject,
 * the page list and this page's number, fills labels, pickers and message texts from
 * TextResources, and loads the NRC township list from App.DB or the view model. Picker handlers
 * copy their selected index into FamilyMemberInfoViewModel, where the add handler reads it, and
 * the state picker also filters the township picker. btnContinueFamilyMember_Clicked turns the
 * view model's member list into JSON under objAllInfo["FamilyMemberInfo"] and moves to the next
 * page through PageDynamic. Text filters keep numeric fields to digits only.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.Localization;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using SellaLor.Converters;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMemberInfoPage : ContentPage
    {
        /// <summary>
        /// Also the page's BindingContext, and it holds the picker selections that the add handler
        /// checks.
        /// </summary>
        FamilyMemberInfoViewModel FamilyMemberInfoViewModel;

        /// <summary>
        /// Working list that the add and remove handlers edit before handing it to the view model.
        /// </summary>
        public ObservableCollection<FamilyMemberModel> FamilyMemberModelList { get; set; }
        public FamilyMemberModel FamilyMemberModel { get; set; }

        /// <summary>
        /// Collected answers of the whole form, passed in through the constructor and handed on to
        /// the next page with this page's section added.
        /// </summary>
        JObject objAllInfo = new JObject();

        string VelleLin, OK, Yes, No, Remove_this_Information, ChooseMsg;
        string Fill_Family_Member_Name, Fill_Family_Member_Phone, Fill_Family_Member_RS, Invalid_Family_Member_Phone, With_Family_Member;
        string PleaseFill, FamilyMember, Name, Phone, RS, Invalid_PhoneNo, Your;
        string Photo;

        string SelectCorrectDOB;
        string NRC, NrcStatus, nrcTotalNo;
        private bool gender; // true = lady, false = gentleman
        string GenderMale, GenderFemale;

        string EconomicRelationDependent, EconomicRelationIndependent;

        /// <summary>
        /// Read once when the page is created. Any value other than "unicode" selects the
        /// Converter.Uni2ZG and Converter.ZG2Uni paths throughout the page.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// minPhone and maxPhone bound the phone length inclusively, and i is the next member ID,
        /// starting at 1.
        /// </summary>
        int minPhone = 7, maxPhone = 20, i = 1;

        string FamilyMemberInfo;
        int PageNo;
        /// <summary>
        /// Set while btnRemove_Clicked is running so that repeated taps are ignored.
        /// </summary>
        bool disableMultiClick;
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();

        /// <summary>
        /// PgList and PgNo place this page in the loan plan, and Continue moves to PgNo + 1.
        /// </summary>
        public FamilyMemberInfoPage(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();

            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;
            stkFamilyMember.IsVisible = true;

            FamilyMemberModelList = new ObservableCollection<FamilyMemberModel>();
            FamilyMemberModelList.Clear();

            // The list was just created, so the count is 0 here and btnNext starts disabled.
            if (FamilyMemberModelList.Count == 0)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }

            // Both branches set the fields in the same order, and the second passes each text
            // through Converter.Uni2ZG. Picker item order matters: pickerNrcStatus indexes 0 to 5
            // must match the NrcStatus mapping in btnAddToList_Clicked, and pickerEconomicRelation
            // indexes 0 and 1 match Dependent and Independent.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Family_Member_Info;
                VelleLin = TextResources.VelleLin;
                OK = TextResources.OK;
                lblLoading.Text = TextResources.Loading;
                lblName.Text = TextResources.Name;
                lblGender.Text = TextResources.Gender;
                lblDOB.Text = TextResources.Date_Of_Birth;
                lblNIRC.Text = TextResources.NIRC;
                lblNrcState.Text = TextResources.Division_State;
                lblNrcTownship.Text = TextResources.Township;
                lblNrcStatus.Text = TextResources.Status;
                lblNrcSerial.Text = TextResources.Serial;
                NRC = TextResources.NRC;
                pickerNrcStatus.Items.Add(TextResources.NRC_Citizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_AssociateCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NaturalizedCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NationalVerification);
                pickerNrcStatus.Items.Add(TextResources.NRC_Monk);
                pickerNrcStatus.Items.Add(TextResources.NRC_Nun);
                lblEconomicRelation.Text = TextResources.Economic_Relation;
                pickerEconomicRelation.Title = TextResources.Economic_Relation;
                pickerEconomicRelation.Items.Add(TextResources.Dependent);
                pickerEconomicRelation.Items.Add(TextResources.Independent);
                GenderMale = TextResources.Male;
                GenderFemale = TextResources.Female;
                EconomicRelationDependent = TextResources.Dependent;
                EconomicRelationIndependent = TextResources.Independent;
                FamilyMemberInfo = TextResources.Family_Member_Info;

                lblPhone.Text = TextResources.Phone;
                lblRelationship.Text = TextResources.Relationship;
                lblOccupation.Text = TextResources.JobTitleName;
                FamilyMember = TextResources.Family_Member_Is;
                With_Family_Member = TextResources.Relationship_with_Family_Member;
                btnAdd.Text = TextResources.Add_to_List;
                btnNext.Text= TextResources.Continue;

                PleaseFill = TextResources.Please_Fill;
                Name = TextResources.Name;
                Phone = TextResources.Phone;
                RS = TextResources.Relationship;
                Invalid_PhoneNo = TextResources.Invalid_PhoneNo;
                nrcTotalNo = TextResources.nrcTotalNo;
                PleaseFill = TextResources.Please_Fill;
                SelectCorrectDOB = TextResources.Select_Select_Correct_DOB;
                Remove_this_Information = TextResources.Remove_this_Information;
                Yes = TextResources.Yes;
                No = TextResources.No;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Family_Member_Info);
                VelleLin = Converter.Uni2ZG(TextResources.VelleLin);
                OK = Converter.Uni2ZG(TextResources.OK);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                lblName.Text = Converter.Uni2ZG(TextResources.Name);
                lblGender.Text = Converter.Uni2ZG(TextResources.Gender);
                lblDOB.Text = Converter.Uni2ZG(TextResources.Date_Of_Birth);
                lblNIRC.Text = Converter.Uni2ZG(TextResources.NIRC);
                lblNrcState.Text = Converter.Uni2ZG(TextResources.Division_State);
                lblNrcTownship.Text = Converter.Uni2ZG(TextResources.Township);
                lblNrcStatus.Text = Converter.Uni2ZG(TextResources.Status);
                lblNrcSerial.Text = Converter.Uni2ZG(TextResources.Serial);
                NRC = Converter.Uni2ZG(TextResources.NRC);
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Citizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_AssociateCitizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_NaturalizedCitizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_NationalVerification));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Monk));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Nun));
                lblEconomicRelation.Text = Converter.Uni2ZG(TextResources.Economic_Relation);
                pickerEconomicRelation.Title = Converter.Uni2ZG(TextResources.Economic_Relation);
                pickerEconomicRelation.Items.Add(Converter.Uni2ZG(TextResources.Dependent));
                pickerEconomicRelation.Items.Add(Converter.Uni2ZG(TextResources.Independent));
                GenderMale = Converter.Uni2ZG(TextResources.Male);
                GenderFemale = Converter.Uni2ZG(TextResources.Female);
                EconomicRelationDependent = Converter.Uni2ZG(TextResources.Dependent);
                EconomicRelationIndependent = Converter.Uni2ZG(TextResources.Independent);
                FamilyMemberInfo = Converter.Uni2ZG(TextResources.Family_Member_Info);

                lblPhone.Text = Converter.Uni2ZG(TextResources.Phone);
                lblRelationship.Text = Converter.Uni2ZG(TextResources.Relationship);
                lblOccupation.Text = Converter.Uni2ZG(TextResources.JobTitleName);
                FamilyMember = Converter.Uni2ZG(TextResources.Family_Member_Is);
                With_Family_Member = Converter.Uni2ZG(TextResources.Relationship_with_Family_Member);
                btnAdd.Text = Converter.Uni2ZG(TextResources.Add_to_List);
                btnNext.Text = Converter.Uni2ZG(TextResources.Continue);

                PleaseFill = Converter.Uni2ZG(TextResources.Please_Fill);
                Name = Converter.Uni2ZG(TextResources.Name);
                Phone = Converter.Uni2ZG(TextResources.Phone);
                RS = Converter.Uni2ZG(TextResources.Relationship);
                Invalid_PhoneNo = Converter.Uni2ZG(TextResources.Invalid_PhoneNo);
                nrcTotalNo = Converter.Uni2ZG(TextResources.nrcTotalNo);
                Your = Converter.Uni2ZG(TextResources.Your);
                PleaseFill = Converter.Uni2ZG(TextResources.Please_Fill);
                SelectCorrectDOB = Converter.Uni2ZG(TextResources.Select_Select_Correct_DOB);
                Remove_this_Information = Converter.Uni2ZG(TextResources.Remove_this_Information);
                Yes = Converter.Uni2ZG(TextResources.Yes);
                No = Converter.Uni2ZG(TextResources.No);
            }
            // These combined messages are built after the branch so that they use whichever text
            // form was chosen. The parts are joined with no separator; for example, the name
            // message is FamilyMember + Name + PleaseFill.
            Fill_Family_Member_Name = FamilyMember + Name + PleaseFill;
            Fill_Family_Member_Phone = FamilyMember + Phone + PleaseFill;
            Fill_Family_Member_RS = With_Family_Member + PleaseFill;
            Invalid_Family_Member_Phone = FamilyMember + Invalid_PhoneNo;

            // The view model must exist before the township load below and before any picker
            // handler runs, because they all write into it.
            BindingContext = FamilyMemberInfoViewModel = new FamilyMemberInfoViewModel();

            // Loading is queued on the main thread, so the constructor returns without waiting.
            // Townships cached in App.DB are used when present. Otherwise the view model fetches
            // them, and if any come back they become Nrc and are saved to App.DB without awaiting
            // that save. Errors are only written to the console, and Nrc then keeps whatever value
            // it had.
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    Nrc = await App.DB.GetNrcTownshipListAsync();
                    if (Nrc.ToList().Count <= 0)
                    {
                        await FamilyMemberInfoViewModel.ExecuteLoadNrcTownshipAllCommand();
                        if (FamilyMemberInfoViewModel.Nrc.ToList().Count > 0)
                        {
                            Nrc = FamilyMemberInfoViewModel.Nrc.ToList();
                            App.DB.SaveNrcTownshipListAsync(FamilyMemberInfoViewModel.Nrc);
                        }
                    }
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Shows the network banner when the device lacks Internet access and hides it otherwise.
        /// The check runs only when the page appears.
        /// </summary>
        void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            NetworkAccess na = Connectivity.NetworkAccess;

            if (na == NetworkAccess.Internet)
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
        /// Removes every non-digit from the entry, so typing 12a3 leaves 123. Text that is already
        /// all digits is left alone, which keeps the rewrite from firing again and again. Empty
        /// text fails the pattern and is replaced with empty text. Exceptions, such as the one
        /// Regex throws for null text, are ignored.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
                try
                {
                    if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                    {
                        (sender as Entry).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty);
                    }
                }
                catch (Exception)
                {
                }
        }
        /// <summary>
        /// Same digit-only filter as Entry_TextChanged, but for Editor controls.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Editor).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// State numbers are 1-based, so picker index 2 shows townships whose nrc_state is 3. With
        /// no selection (index -1, id 0) the index is still recorded, but the township list is not
        /// filtered again.
        /// </summary>
        private void OnPickerNrcStateSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = pickerNrcState.SelectedIndex;
            int id = selectedIndex + 1;
            FamilyMemberInfoViewModel.SelectedNrcStateIndex = pickerNrcState.SelectedIndex;
            if (id > 0)
            {
                pickerNrcTownship.ItemsSource = Nrc.Where(x => x.nrc_state == id).ToList();
                pickerNrcTownship.IsEnabled = true;
            }
        }
        private void OnPickerNrcTownshipSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = pickerNrcTownship.SelectedIndex;
            FamilyMemberInfoViewModel.SelectedNrcTownshipIndex = selectedIndex;
        }
        private void OnPickerNrcStatusSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = pickerNrcStatus.SelectedIndex;
            FamilyMemberInfoViewModel.SelectedNrcStatusIndex = selectedIndex;
        }
        private void OnPickerEconomicRelationSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = pickerEconomicRelation.SelectedIndex;
            FamilyMemberInfoViewModel.SelectedEconomicRelationIndex = selectedIndex;
        }
        /// <summary>
        /// Pops this page without writing the members into objAllInfo, and the returned task is not
        /// awaited.
        /// </summary>
        void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// gender and the two check images must change together, and ResetData restores this
        /// gentleman state.
        /// </summary>
        void GentlemanTap(object sender, EventArgs e)
        {
            gender = false;
            imgGentlemanTap.Source = "check_circle_1.png";
            imgLadyTap.Source = "check_circle.png";
        }
        void LadyTap(object sender, EventArgs e)
        {
            gender = true;
            imgLadyTap.Source = "check_circle_1.png";
            imgGentlemanTap.Source = "check_circle.png";
        }
        /// <summary>
        /// Reads the view model's FamilyMemberInfoList, not FamilyMemberModelList. btnNext is
        /// disabled while the JSON is built so that a double tap cannot navigate twice.
        /// </summary>
        async void btnContinueFamilyMember_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {
                try
                {
                    btnNext.IsEnabled = false;

                    if (FamilyMemberInfoViewModel.FamilyMemberInfoList.Count == 0)
                    {
                        await DisplayAlert(VelleLin, ChooseMsg, OK);
                        return;
                    }

                    JArray FamilyMemberInfoData = new JArray();
                    // Each member becomes one object. Gender is the bool (true for lady) and
                    // EconomicRelation is the picker index. NRC always uses the nrcNoUni form
                    // built in btnAddToList_Clicked. Name, Relationship and Occupation go through
                    // Converter.ZG2Uni outside "unicode" mode.
                    foreach (var member in FamilyMemberInfoViewModel.FamilyMemberInfoList)
                    {
                        JObject FamilyMemberInfoDataObject = new JObject();
                        FamilyMemberInfoDataObject.Add("Gender", member.FamilyMemberGender);
                        FamilyMemberInfoDataObject.Add("DOB", member.FamilyMemberDOB);
                        FamilyMemberInfoDataObject.Add("Phone", member.FamilyMemberPhone);
                        FamilyMemberInfoDataObject.Add("EconomicRelation", member.FamilyMemberEconomicRelation);
                        FamilyMemberInfoDataObject.Add("NRC", member.FamilyMemberNRCUni);
                        if (isZawGyi == "unicode")
                        {
                            FamilyMemberInfoDataObject.Add("Name", member.FamilyMemberName);
                            FamilyMemberInfoDataObject.Add("Relationship", member.FamilyMemberRelationship);
                            FamilyMemberInfoDataObject.Add("Occupation", member.FamilyMemberOccupation);
                        }
                        else
                        {
                            FamilyMemberInfoDataObject.Add("Name", Converter.ZG2Uni(member.FamilyMemberName));
                            FamilyMemberInfoDataObject.Add("Relationship", Converter.ZG2Uni(member.FamilyMemberRelationship));
                            FamilyMemberInfoDataObject.Add("Occupation", Converter.ZG2Uni(member.FamilyMemberOccupation));
                        }

                        FamilyMemberInfoData.Add(FamilyMemberInfoDataObject);
                    }

                    // Resulting shape: objAllInfo["FamilyMemberInfo"] holds an object whose
                    // "FamilyMemberInfoData" key holds the array of members.
                    JObject FamilyMemberInfoDataObject1 = new JObject();
                    if (FamilyMemberInfoDataObject1["FamilyMemberInfoData"] == null)
                    {
                        FamilyMemberInfoDataObject1.Add("FamilyMemberInfoData", FamilyMemberInfoData);
                    }
                    else
                    {
                        FamilyMemberInfoDataObject1["familyMemberInfoData"] = FamilyMemberInfoData;
                    }

                    // Replacing an existing key lets the user return, change the list and continue
                    // again without JObject.Add failing on a duplicate key.
                    if (objAllInfo["FamilyMemberInfo"] == null)
                    {
                        objAllInfo.Add("FamilyMemberInfo", FamilyMemberInfoDataObject1);
                    }
                    else
                    {
                        objAllInfo["FamilyMemberInfo"] = FamilyMemberInfoDataObject1;
                    }

                    // Hands the shared objAllInfo and page list to PageDynamic and asks it for the
                    // page after this one.
                    PageDynamic pageDynamic = new PageDynamic(Navigation);
                    pageDynamic.NavigatePage(objAllInfo, PageList, PageNo + 1);

                    btnNext.IsEnabled = true;
                }
                catch(Exception ex)
                {
                    btnNext.IsEnabled = true;
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
