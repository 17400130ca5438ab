/*
 * Builds a guarantor details form page for a loan application and fills it with the data it needs.
 * The constructor runs in a fixed order. It sets every label, placeholder, picker title and picker
 * item from TextResources, using Uni2ZG unless isZawGyi is "unicode". It then joins those texts
 * into the validation messages and shows or hides sections by the current page's pagetype and the
 * loan type. Last, it queues a main-thread task that loads the NRC township, state and township
 * lists. Each list comes from App.DB, or from the view model when the database has none, in which
 * case the result is saved back. The state lists are then bound to the two state pickers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SellaLor.Util.GlobalFunction;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantorPage3 : ContentPage
    {
        /// <summary>
        /// Read once when the page is created; both the constructor and the loading task compare it
        /// to "unicode" to choose between raw resource strings and Uni2ZG-converted ones.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// The constructor replaces this with the caller's JObject, so the page holds the same
        /// object the caller passed in, not a copy.
        /// </summary>
        JObject objAllInfo = new JObject ();
        /// <summary>
        /// Replaced by the caller's collection; PageNo indexes into it to read pagetype, so PageNo
        /// must be a valid index or the lookup in the constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();

        /// <summary>
        /// Data, PgList and PgNo are stored before any text is set because the later pagetype check
        /// needs PageList[PageNo]; the loan rule data comes from the static
        /// EligibilityForm.loanRuleData, which must already be filled when this page is built.
        /// </summary>
        public LoanApplyGuarantorPage3(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            // Must run first: every named label, entry and picker used below is created here, and
            // touching them earlier would dereference null.
            InitializeComponent();
            
            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;
            // loanType is read here and checked again further down to choose the employment card
            // labels for pagetype 2.
            loanType = EligibilityForm.loanRuleData.loan_type;
            LoanRuleData = EligibilityForm.loanRuleData;
            // The spouse name entry starts disabled whatever marital status is later picked.
            txtGuarantor1SpouseName.IsEnabled = false;
            // Both branches set the same controls and fields; the only difference is whether each
            // resource string goes through Uni2ZG, so a text added to one branch must be added to
            // the other or it stays unset in that mode.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Guarantor1_Info_3;
                WaLoan = TextResources.WaLoan;
                OK = TextResources.OK;
                lblLoading.Text = TextResources.Loading;
                lblName1.Text = TextResources.Name;
                lblFatherName1.Text = TextResources.Father_Name;
                // Label texts are also kept in plain string fields so the "please fill" messages
                // can be composed from them after this branch.
                FatherName = TextResources.Father_Name;
                lblSpouseName1.Text = TextResources.Name_of_Wife_Husband;
                SpouseName = TextResources.Name_of_Wife_Husband;
                lblGender.Text = TextResources.Gender;
                lblEmail.Text = TextResources.Email;
                lblCompanyInfo.Text = TextResources.JobTitle;
                lblCompanyName1.Text = TextResources.JobTitleName;
                lblSalary.Text = TextResources.Salary;
                CompanyName = TextResources.JobTitleName;
                lblCompanyType1.Text = TextResources.Job_Position_Type;
                CompanyType = TextResources.Job_Position_Type;
                lblCompanyPhone1.Text = TextResources.Job_PhoneNumber;
                CompanyPhone = TextResources.Job_PhoneNumber;
                lblGuarantorCompanyResidentialInfo.Text = TextResources.Occupation_Address;
                txtAddress.Placeholder = TextResources.Address;
                pickerState.Title = TextResources.Division_State;
                pickerTownship.Title = TextResources.Township;
                lblResidentialInfo.Text = TextResources.Residential_Info;
                txtGuarantorCompanyAddress.Placeholder = TextResources.Address;
                pickerGuarantorCompanyState.Title = TextResources.Division_State;
                pickerGuarantorCompanyTownship.Title = TextResources.Township;

                LiveProof = TextResources.Live_Proof;
                TestimonialPhoto = TextResources.TestimonialPhoto;
                // BNKTestimonialPhoto takes the Household resource; it becomes the household list
                // label when pagetype is 2.
                BNKTestimonialPhoto = TextResources.Household;
                lblPhone1.Text = TextResources.Phone;
                lblRelationship1.Text = TextResources.Relationship;
                // Always overwritten later, because every pagetype branch assigns
                // lblHouseholdList1.Text again (TestimonialPhoto, BNKTestimonialPhoto or
                // LiveProof).
                lblHouseholdList1.Text = TextResources.Live_Proof;
                lblNRCFront1.Text = TextResources.NRCFront;
                lblNRCBack1.Text = TextResources.NRCBack;
                btnNext.Text = TextResources.Continue;

                PleaseFill = TextResources.Please_Fill;
                Guarantor1 = TextResources.Guarantor1;
                Guarantor2 = TextResources.Guarantor2;
                With_Guarantor1 = TextResources.Relationship_With_Guarantor1;
                Name = TextResources.Name;
                Phone = TextResources.Phone;
                RS = TextResources.Relationship;
                HouseHold = TextResources.Household_List;
                NrcFront = TextResources.NRCFront;
                NrcBack = TextResources.NRCBack;
                EmpCardFront = TextResources.EmpCardFront;
                EmpCardBack = TextResources.EmpCardBack;
                HouseOwner = TextResources.HouseOwner;
                BusinessOwner = TextResources.BusinessOwner;
                lblPayslip.Text = TextResources.PayslipwithLetterHead;
                // Joins Guarantor1 and SelcaWithNRC with no separator; the joined text is reused
                // unchanged as the start of Fill_1st_Guarantor_NRCSelfie.
                lblNRCSelfie.Text = TextResources.Guarantor1 + TextResources.SelcaWithNRC;

                Invalid_PhoneNo = TextResources.Invalid_PhoneNo;
                nrcTotalNo = TextResources.nrcTotalNo;

                lblDOB.Text = TextResources.Date_Of_Birth;
                lblNIRC.Text = TextResources.NIRC;
                lblNrcState.Text = TextResources.Division_State;
                lblNrcTownship.Text = TextResources.Township;
                lblNrcStatus.Text = TextResources.Status;
                lblNrcSerial.Text = TextResources.Serial;
                NRC = TextResources.NRC;
                Your = TextResources.Your;
                PleaseFill = TextResources.Please_Fill;
                Photo = TextResources.Photo;
                SelectCorrectDOB = TextResources.Select_Select_Correct_DOB;
                SelectCorrectGuarantorDOB = TextResources.Select_Select_Correct_Guarantor_DOB;
                Current = TextResources.Current;
                lblMaritalStatus.Text = TextResources.Marital_Status;

                lblResidentialInfo.Text = TextResources.Residential_Info;
                lblHouseOwnership.Text = TextResources.House_Lands_Owned;
                lblHomeType.Text = TextResources.House_Type;
                lblHighestEdu.Text = TextResources.Highest_Education;
                pickerHighestEducation.Title = TextResources.Highest_Education;
                // Items are appended in this order, so a picker's SelectedIndex maps to position:
                // 0 Primary_School, 1 Middle_School, 2 High_School, 3 Granduate, 4 Post_Granduate;
                // the other language branch adds them in the same order.
                pickerHighestEducation.Items.Add(TextResources.Primary_School);
                pickerHighestEducation.Items.Add(TextResources.Middle_School);
                pickerHighestEducation.Items.Add(TextResources.High_School);
                pickerHighestEducation.Items.Add(TextResources.Granduate);
                pickerHighestEducation.Items.Add(TextResources.Post_Granduate);
                // Six NRC status items at indexes 0 to 5 (Citizen through Nun); no Title is set on
                // this picker in either branch.
                pickerNrcStatus.Items.Add(TextResources.NRC_Citizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_AssociateCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NaturalizedCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NationalVerification);
                pickerNrcStatus.Items.Add(TextResources.NRC_Monk);
                pickerNrcStatus.Items.Add(TextResources.NRC_Nun);

                pickerMaritalStatus.Title = TextResources.Marital_Status;
                // Marital status indexes: 0 Single, 1 Married, 2 Divorced, 3 Widower.
                pickerMaritalStatus.Items.Add(TextResources.Single);
                pickerMaritalStatus.Items.Add(TextResources.Married);
                pickerMaritalStatus.Items.Add(TextResources.Divorced);
                pickerMaritalStatus.Items.Add(TextResources.Widower);

                pickerHouseOwnership.Title = TextResources.House_Lands_Owned;
                // House ownership indexes: 0 Private, 1 Owned_Parent, 2 Hired_House, 3 Bank_loan,
                // 4 Other.
                pickerHouseOwnership.Items.Add(TextResources.Private);
                pickerHouseOwnership.Items.Add(TextResources.Owned_Parent);
                pickerHouseOwnership.Items.Add(TextResources.Hired_House);
                pickerHouseOwnership.Items.Add(TextResources.Bank_loan);
                pickerHouseOwnership.Items.Add(TextResources.Other);

                pickerHomeType.Title = TextResources.House_Type;
                // Home type indexes: 0 Timber_House, 1 Wallpaper_House, 2 Wall_House, 3
                // Landed_House, 4 Apartment.
                pickerHomeType.Items.Add(TextResources.Timber_House);
                pickerHomeType.Items.Add(TextResources.Wallpaper_House);
                pickerHomeType.Items.Add(TextResources.Wall_House);
                pickerHomeType.Items.Add(TextResources.Landed_House);
                pickerHomeType.Items.Add(TextResources.Apartment);
                // These pieces are only stored in fields here, not shown on any control in this
                // constructor.
                DOB = TextResources.Date_Of_Birth;
                at = TextResources.at;
                from = TextResources.From;
                must_between = TextResources.Must_between;
                Age = TextResources.Age;
            }
            else
            {
                // Non-"unicode" mode: the same assignments as above, each resource string passed
                // through Uni2ZG first.
                Title = TextResources.Guarantor1_Info_3.Uni2ZG ();
                WaLoan = TextResources.WaLoan.Uni2ZG ();
                OK = TextResources.OK.Uni2ZG ();
                lblLoading.Text = TextResources.Loading.Uni2ZG ();
                lblName1.Text = TextResources.Name.Uni2ZG ();
                lblFatherName1.Text = TextResources.Father_Name.Uni2ZG ();
                FatherName = TextResources.Father_Name.Uni2ZG ();
                lblSpouseName1.Text = TextResources.Name_of_Wife_Husband.Uni2ZG ();
                SpouseName = TextResources.Name_of_Wife_Husband.Uni2ZG ();
                lblGender.Text = TextResources.Gender.Uni2ZG ();
                lblEmail.Text = TextResources.Email.Uni2ZG ();
                lblCompanyInfo.Text = TextResources.JobTitle.Uni2ZG ();
                lblCompanyName1.Text = TextResources.JobTitleName.Uni2ZG ();
                CompanyName = TextResources.JobTitleName.Uni2ZG ();
                lblCompanyType1.Text = TextResources.Job_Position_Type.Uni2ZG ();
                lblSalary.Text = TextResources.Salary.Uni2ZG ();
                CompanyType = TextResources.Job_Position_Type.Uni2ZG ();
                lblCompanyPhone1.Text = TextResources.Job_PhoneNumber.Uni2ZG ();
                CompanyPhone = TextResources.Job_PhoneNumber.Uni2ZG ();
                lblGuarantorCompanyResidentialInfo.Text = TextResources.Occupation_Address.Uni2ZG ();
                txtAddress.Placeholder = TextResources.Address.Uni2ZG ();
                pickerState.Title = TextResources.Division_State.Uni2ZG ();
                pickerTownship.Title = TextResources.Township.Uni2ZG ();
                lblResidentialInfo.Text = TextResources.Residential_Info.Uni2ZG ();
                txtGuarantorCompanyAddress.Placeholder = TextResources.Address.Uni2ZG ();
                pickerGuarantorCompanyState.Title = TextResources.Division_State.Uni2ZG ();
                pickerGuarantorCompanyTownship.Title = TextResources.Township.Uni2ZG ();

                LiveProof = TextResources.Live_Proof.Uni2ZG ();
                TestimonialPhoto = TextResources.TestimonialPhoto.Uni2ZG ();
                BNKTestimonialPhoto = TextResources.Household.Uni2ZG ();
                lblPhone1.Text = TextResources.Phone.Uni2ZG ();
                lblRelationship1.Text = TextResources.Relationship.Uni2ZG ();
                lblHouseholdList1.Text = TextResources.Live_Proof.Uni2ZG ();
                lblNRCFront1.Text = TextResources.NRCFront.Uni2ZG ();
                lblNRCBack1.Text = TextResources.NRCBack.Uni2ZG ();
                btnNext.Text = TextResources.Continue.Uni2ZG ();

                PleaseFill = TextResources.Please_Fill.Uni2ZG ();
                Guarantor1 = TextResources.Guarantor1.Uni2ZG ();
                Guarantor2 = TextResources.Guarantor2.Uni2ZG ();
                With_Guarantor1 = TextResources.Relationship_With_Guarantor1.Uni2ZG ();
                Name = TextResources.Name.Uni2ZG ();
                Phone = TextResources.Phone.Uni2ZG ();
                RS = TextResources.Relationship.Uni2ZG ();
                NrcFront = TextResources.NRCFront.Uni2ZG ();
                NrcBack = TextResources.NRCBack.Uni2ZG ();
                EmpCardFront = TextResources.EmpCardFront.Uni2ZG ();
                EmpCardBack = TextResources.EmpCardBack.Uni2ZG ();
                HouseOwner = TextResources.HouseOwner.Uni2ZG ();
                BusinessOwner = TextResources.BusinessOwner.Uni2ZG ();
                lblPayslip.Text = TextResources.PayslipwithLetterHead.Uni2ZG ();

                // Each part is converted separately and then joined, matching the unicode branch's
                // join of Guarantor1 and SelcaWithNRC.
                lblNRCSelfie.Text = TextResources.Guarantor1.Uni2ZG () + TextResources.SelcaWithNRC.Uni2ZG ();

                Invalid_PhoneNo = TextResources.Invalid_PhoneNo.Uni2ZG ();
                nrcTotalNo = TextResources.nrcTotalNo.Uni2ZG ();

                lblDOB.Text = TextResources.Date_Of_Birth.Uni2ZG ();
                lblNIRC.Text = TextResources.NIRC.Uni2ZG ();
                lblNrcState.Text = TextResources.Division_State.Uni2ZG ();
                lblNrcTownship.Text = TextResources.Township.Uni2ZG ();
                lblNrcStatus.Text = TextResources.Status.Uni2ZG ();
                lblNrcSerial.Text = TextResources.Serial.Uni2ZG ();
                NRC = TextResources.NRC.Uni2ZG ();
                Your = TextResources.Your.Uni2ZG ();
                PleaseFill = TextResources.Please_Fill.Uni2ZG ();
                Photo = TextResources.Photo.Uni2ZG ();
                SelectCorrectDOB = TextResources.Select_Select_Correct_DOB.Uni2ZG ();
                SelectCorrectGuarantorDOB = TextResources.Select_Select_Correct_Guarantor_DOB.Uni2ZG ();
                Current = TextResources.Current.Uni2ZG ();
                lblMaritalStatus.Text = TextResources.Marital_Status.Uni2ZG ();

                lblResidentialInfo.Text = TextResources.Residential_Info.Uni2ZG ();
                lblHouseOwnership.Text = TextResources.House_Lands_Owned.Uni2ZG ();
                lblHomeType.Text = TextResources.House_Type.Uni2ZG ();
                lblHighestEdu.Text = TextResources.Highest_Education.Uni2ZG ();
                pickerHighestEducation.Title = TextResources.Highest_Education.Uni2ZG ();
                // Same item order as the unicode branch, so SelectedIndex values mean the same
                // thing in both modes.
                pickerHighestEducation.Items.Add(TextResources.Primary_School.Uni2ZG ());
                pickerHighestEducation.Items.Add(TextResources.Middle_School.Uni2ZG ());
                pickerHighestEducation.Items.Add(TextResources.High_School.Uni2ZG ());
                pickerHighestEducation.Items.Add(TextResources.Granduate.Uni2ZG ());
                pickerHighestEducation.Items.Add(TextResources.Post_Granduate.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_Citizen.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_AssociateCitizen.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_NaturalizedCitizen.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_NationalVerification.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_Monk.Uni2ZG ());
                pickerNrcStatus.Items.Add(TextResources.NRC_Nun.Uni2ZG ());

                pickerMaritalStatus.Title = TextResources.Marital_Status.Uni2ZG ();
                pickerMaritalStatus.Items.Add(TextResources.Single.Uni2ZG ());
                pickerMaritalStatus.Items.Add(TextResources.Married.Uni2ZG ());
                pickerMaritalStatus.Items.Add(TextResources.Divorced.Uni2ZG ());
                pickerMaritalStatus.Items.Add(TextResources.Widower.Uni2ZG ());

                pickerHouseOwnership.Title = TextResources.House_Lands_Owned.Uni2ZG ();
                pickerHouseOwnership.Items.Add(TextResources.Private.Uni2ZG ());
                pickerHouseOwnership.Items.Add(TextResources.Owned_Parent.Uni2ZG ());
                pickerHouseOwnership.Items.Add(TextResources.Hired_House.Uni2ZG ());
                pickerHouseOwnership.Items.Add(TextResources.Bank_loan.Uni2ZG ());
                pickerHouseOwnership.Items.Add(TextResources.Other.Uni2ZG ());

                pickerHomeType.Title = TextResources.House_Type.Uni2ZG ();
                pickerHomeType.Items.Add(TextResources.Timber_House.Uni2ZG ());
                pickerHomeType.Items.Add(TextResources.Wallpaper_House.Uni2ZG ());
                pickerHomeType.Items.Add(TextResources.Wall_House.Uni2ZG ());
                pickerHomeType.Items.Add(TextResources.Landed_House.Uni2ZG ());
                pickerHomeType.Items.Add(TextResources.Apartment.Uni2ZG ());
                DOB = TextResources.Date_Of_Birth.Uni2ZG ();
                at = TextResources.at.Uni2ZG ();
                from = TextResources.From.Uni2ZG ();
                must_between = TextResources.Must_between.Uni2ZG ();
                Age = TextResources.Age.Uni2ZG ();
            }

            // Must come after the language branch so the parts already hold the chosen text; each
            // message is plain concatenation with no separator, e.g. Guarantor1 + Name +
            // PleaseFill.
            Fill_1st_Guarantor_Name = Guarantor1 + Name + PleaseFill;
            Fill_1st_Guarantor_FatherName = Guarantor1 + FatherName + PleaseFill;
            Fill_1st_Guarantor_SpouseName = Guarantor1 + SpouseName + PleaseFill;
            Fill_1st_Guarantor_Phone = Guarantor1 + Phone + PleaseFill;
            // The relationship message has no Guarantor1 prefix because With_Guarantor1 already
            // names the guarantor.
            Fill_1st_Guarantor_RS = With_Guarantor1 + PleaseFill;
            Fill_1st_Guarantor_CompanyName = Guarantor1 + CompanyName + PleaseFill;
            Fill_1st_Guarantor_CompanyType = Guarantor1 + CompanyType + PleaseFill;
            // Salary and payslip messages read the label's Text directly, so they depend on those
            // labels having been set in the branch above.
            Fill_1st_Guarantor_Salary = Guarantor1 + lblSalary.Text + PleaseFill;
            Fill_1st_Guarantor_CompanyPhone = Guarantor1 + CompanyPhone + PleaseFill;
            // Same prefix as the company phone "please fill" message, but ending with
            // Invalid_PhoneNo instead of PleaseFill.
            Invalid_1st_Guarantor_CompanyPhone = Guarantor1 + CompanyPhone + Invalid_PhoneNo;
            Fill_1st_Guarantor_HouseHold = Guarantor1 + LiveProof + PleaseFill;
            Fill_1st_Guarantor_NrcFront = Guarantor1 + NrcFront + PleaseFill;
            Fill_1st_Guarantor_NrcBack = Guarantor1 + NrcBack + PleaseFill;
            Fill_1st_Guarantor_ECardFront = Guarantor1 + EmpCardFront + PleaseFill;
            Fill_1st_Guarantor_ECardBack = Guarantor1 + EmpCardBack + PleaseFill;
            Fill_1st_Guarantor_HouseOwner = Guarantor1 + HouseOwner + PleaseFill;
            Fill_1st_Guarantor_BusinessOwner = Guarantor1 + BusinessOwner + PleaseFill;
            Fill_1st_Guarantor_Payslip = Guarantor1 + lblPayslip.Text + PleaseFill;
            Fill_1st_Guarantor_Testimonial = Guarantor1 + TestimonialPhoto + PleaseFill;
            Fill_1st_Guarantor_BNKTestimonial = Guarantor1 + BNKTestimonialPhoto + PleaseFill;
            // No Guarantor1 prefix here since lblNRCSelfie.Text already starts with it.
            Fill_1st_Guarantor_NRCSelfie = lblNRCSelfie.Text + PleaseFill;
            // Plain Guarantor1 + Invalid_PhoneNo, without the Phone label text in between.
            Invalid_1st_Guarantor_Phone = Guarantor1 + Invalid_PhoneNo;

            // pagetype 1 shows salary, both photo sections and the staff section; pagetype 2 shows
            // only the BNK photo section and picks card labels by loanType; any other value hides
            // all four sections and uses the live proof label.
            if (PageList[PageNo].pagetype == 1)
            {
                // Employment card labels are set in this branch, next to the testimonial photo
                // text used for the household list label.
                stkSalary.IsVisible = true;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = true;
                stkBNKStaff.IsVisible = true;
                lblHouseholdList1.Text = TestimonialPhoto;
                lblEmpCardFront.Text = EmpCardFront;
                lblEmpCardBack.Text = EmpCardBack;
            }
            else if (PageList[PageNo].pagetype == 2)
            {
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = false;
                // Example: pagetype 2 with loanType 2 shows the Household label here and, below,
                // HouseOwner/BusinessOwner card labels with the staff section hidden.
                lblHouseholdList1.Text = BNKTestimonialPhoto;

                // Only loanType 2 differs; loanType 0 and every other value get the same
                // employment card labels with the staff section visible.
                if (loanType == 0)
                {
                    lblEmpCardFront.Text = EmpCardFront;
                    lblEmpCardBack.Text = EmpCardBack;
                    stkBNKStaff.IsVisible = true;
                }
                else if (loanType == 2)
                {
                    lblEmpCardFront.Text = HouseOwner;
                    lblEmpCardBack.Text = BusinessOwner;
                    stkBNKStaff.IsVisible = false;
                }
                else
                {
                    lblEmpCardFront.Text = EmpCardFront;
                    lblEmpCardBack.Text = EmpCardBack;
                    stkBNKStaff.IsVisible = true;
                }
            }
            else
            {
                // The employment card labels are not set in this branch, so they keep whatever
                // text they already had.
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = false;
                stkPrisPhoto.IsVisible = false;
                stkBNKStaff.IsVisible = false;
                lblHouseholdList1.Text = LiveProof;
            }

            // The chained assignment stores one new view model both as the page's BindingContext
            // and in LoanApplyGuarantorViewModel, which the loading task calls.
            BindingContext = LoanApplyGuarantorViewModel = new LoanApplyGuarantorViewModel();
            // BeginInvokeOnMainThread queues the async work, so the constructor returns before any
            // list is loaded and the state pickers stay empty until the task reaches its binding
            // step.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The loading overlay is shown while the lists load; the finally block hides it
                // whether or not loading succeeded.
                Loading.IsVisible = true;
                try
                {
                    // Cache first: read from the local database and only fetch through the view
                    // model when nothing is stored; a non-empty fetched result replaces Nrc and is
                    // saved for next time.
                    Nrc = await App.DB.GetNrcTownshipListAsync();
                    // If the view model also returns nothing, Nrc stays the empty list read from
                    // the database.
                    if (Nrc.ToList().Count <= 0)
                        {
                            await LoanApplyGuarantorViewModel.ExecuteLoadNrcTownshipAllCommand ();
                            if (LoanApplyGuarantorViewModel.Nrc.ToList().Count > 0)
                            {
                                Nrc = LoanApplyGuarantorViewModel.Nrc.ToList();
                                App.DB.SaveNrcTownshipListAsync (LoanApplyGuarantorViewModel.Nrc);
                            }
                        }
                    // Same cache-first pattern for the guarantor state list, using the state
                    // table.
                    State = await App.DB.GetStateListAsync();
                    if (State.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllStateItemsCommand ();
                        if (LoanApplyGuarantorViewModel.State.ToList().Count > 0)
                            {
                                State = LoanApplyGuarantorViewModel.State.ToList();
                                App.DB.SaveStateListAsync (LoanApplyGuarantorViewModel.State);
                            }
                    }
                    // Same pattern for the guarantor township list.
                    Township = await App.DB.GetTownshipListAsync();
                    if (Township.ToList().Count <= 0)
                        {
                            await LoanApplyGuarantorViewModel.ExecuteLoadAllTownshipItemsCommand ();
                            if (LoanApplyGuarantorViewModel.Township.ToList().Count > 0)
                            {
                                Township = LoanApplyGuarantorViewModel.Township.ToList();
                                App.DB.SaveTownshipListAsync (LoanApplyGuarantorViewModel.Township);
                            }
                        }
                    // Reads the same state table as State, so when State was just filled and saved
                    // this usually finds rows; only when it is still empty does the
                    // company-specific command run, and its result is saved into that same state
                    // table.
                    CompanyState = await App.DB.GetStateListAsync();
                    if (CompanyState.ToList().Count <= 0)
                        {
                            await LoanApplyGuarantorViewModel.ExecuteLoadAllCompanyStateItemsCommand ();
                            if (LoanApplyGuarantorViewModel.CompanyState.ToList().Count > 0)
                            {
                                CompanyState = LoanApplyGuarantorViewModel.CompanyState.ToList();
                                App.DB.SaveStateListAsync (LoanApplyGuarantorViewModel.CompanyState);
                            }
                        }
                    // Same as the company state step, for the township table.
                    CompanyTownship = await App.DB.GetTownshipListAsync();
                    if (CompanyTownship.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllCompanyTownshipItemsCommand ();
                        if (LoanApplyGuarantorViewModel.CompanyTownship.ToList().Count > 0)
                        {
                            CompanyTownship = LoanApplyGuarantorViewModel.CompanyTownship.ToList();
                            App.DB.SaveTownshipListAsync (LoanApplyGuarantorViewModel.CompanyTownship);
                        }
                    }
                    
                    // The four display collections are emptied before refilling; in "unicode" mode
                    // they are then replaced outright by the loaded lists.
                    GuarantorStateUZ.Clear();
                    GuarantorTownshipUZ.Clear();
                    CompanyStateUZ.Clear();
                    CompanyTownshipUZ.Clear();
                    // In "unicode" mode the display collections reference the same lists as State,
                    // Township, CompanyState and CompanyTownship; otherwise items are converted
                    // and copied in one by one.
                    if (isZawGyi == "unicode")
                    {
                        GuarantorStateUZ = State;
                        GuarantorTownshipUZ = Township;
                        CompanyStateUZ = CompanyState;
                        CompanyTownshipUZ = CompanyTownship;
                    }
                    else
                    {
                        // Names are overwritten in place with Uni2ZG, so the objects in State also
                        // hold the converted names afterwards.
                        foreach (var s in State)
                        {
                            s.state_name = s.state_name.Uni2ZG();
                            GuarantorStateUZ.Add(s);
                        }
                        foreach (var t in Township)
                        {
                            t.township_name = t.township_name.Uni2ZG();
                            GuarantorTownshipUZ.Add(t);
                        }
                        // CompanyState was read separately, so its items get their own conversion
                        // here rather than reusing the converted guarantor states.
                        foreach (var s in CompanyState)
                        {
                            s.state_name = s.state_name.Uni2ZG();
                            CompanyStateUZ.Add(s);
                        }
                        foreach (var t in CompanyTownship)
                        {
                            t.township_name = t.township_name.Uni2ZG();
                            CompanyTownshipUZ.Add(t);
                        }
                    }

                    // Only the two state pickers get an ItemsSource here; the township display
                    // collections are filled but not bound to a picker in this task.
                    pickerState.ItemsSource = GuarantorStateUZ;
                    pickerGuarantorCompanyState.ItemsSource = CompanyStateUZ;
                } catch (Exception ee) { Console.WriteLine (ee.Message); } finally { Loading.IsVisible = false; }
            });
        }
    }
}
