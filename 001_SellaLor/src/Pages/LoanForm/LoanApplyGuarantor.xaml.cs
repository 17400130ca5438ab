/*
 * Builds the guarantor step of the loan form. It first picks Unicode or Zawgyi text for every
 * label, picker item and validation message, then shows or hides document sections according to
 * the current page's type and the loan type. The caller supplies the page list and index, and the
 * loan rules come from the static loanRuleData on EligibilityForm. After binding a fresh view
 * model, it loads the NRC, state and township lists on the main thread. Each list comes from the
 * local database first, with the view model's load commands as a fallback whose results are cached
 * back to the database. The state lists, converted to Zawgyi when needed, become the sources of
 * the two state pickers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyGuarantor : ContentPage
    {
        /// <summary>
        /// Form data handed in by the caller; the constructor replaces this empty object with the
        /// passed one.
        /// </summary>
        JObject objAllInfo = new JObject();
        /// <summary>
        /// Read once from GlobalFunction when the page is created; the value "unicode" selects
        /// plain resource text, and anything else selects Zawgyi conversion for both the labels and
        /// the state and township names loaded later.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Pages of the loan flow; the entry at PageNo decides which sections this page shows, and
        /// the whole list decides the page title.
        /// </summary>
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        /// <summary>
        /// PgNo must be a valid index into PgList, because PageList[PageNo] is read directly; an
        /// out-of-range index throws before the data load is queued.
        /// </summary>
        public LoanApplyGuarantor(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            // Must run first: every lbl, txt, picker and stk control used below is created by it.
            InitializeComponent();
            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;
            // Loan type and rules come from the static loanRuleData on EligibilityForm, so that
            // form must have set it before this page is built; loanType later chooses the document
            // labels for page type 2.
            loanType = EligibilityForm.loanRuleData.loan_type;
            LoanRuleData = EligibilityForm.loanRuleData;
            // The spouse name entry starts disabled, and nothing in this constructor enables it.
            txtGuarantor1SpouseName.IsEnabled = false;

            // The Unicode branch assigns resource strings as they are; the else branch sets the
            // same members from the same resources passed through Converter.Uni2ZG. A change to
            // one branch needs the matching change in the other, or one encoding shows stale or
            // XAML-default text.
            if (isZawGyi == "unicode")
            {
              
                GuarantorTitle = TextResources.Guarantor_Info;
                Guarantor1Title = TextResources.Guarantor1_Info;
                WaLoan = TextResources.WaLoan;
                OK = TextResources.OK;
                lblLoading.Text = TextResources.Loading;
                lblName1.Text = TextResources.Name;
                lblFatherName1.Text = TextResources.Father_Name;
                FatherName = TextResources.Father_Name;
                lblSpouseName1.Text = TextResources.Name_of_Wife_Husband;
                SpouseName = TextResources.Name_of_Wife_Husband;
                lblGender.Text = TextResources.Gender;
                lblEmail.Text = TextResources.Email;
                lblCompanyInfo.Text = TextResources.JobTitle;
                lblCompanyName1.Text = TextResources.JobTitleName;
                CompanyName = TextResources.JobTitleName;
                lblCompanyType1.Text = TextResources.Job_Position_Type;
                lblSalary.Text = TextResources.Salary;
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
                BNKTestimonialPhoto = TextResources.Household;
                lblPhone1.Text = TextResources.Phone;
                lblRelationship1.Text = TextResources.Relationship;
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
                NrcFront = TextResources.NRCFront;
                NrcBack = TextResources.NRCBack;
                EmpCardFront = TextResources.EmpCardFront;
                EmpCardBack = TextResources.EmpCardBack;
                HouseOwner = TextResources.HouseOwner;
                BusinessOwner = TextResources.BusinessOwner;
                lblPayslip.Text = TextResources.PayslipwithLetterHead;
                // The selfie label is the Guarantor1 prefix followed by the selfie text; it is
                // reused below as the start of the selfie validation message.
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

                // Picker items are appended in a fixed order that both branches repeat item for
                // item, so a picker's SelectedIndex means the same choice in either encoding;
                // reordering or inserting here shifts those indices for every item after it.
                pickerHighestEducation.Title = TextResources.Highest_Education;
                pickerHighestEducation.Items.Add(TextResources.Primary_School);
                pickerHighestEducation.Items.Add(TextResources.Middle_School);
                pickerHighestEducation.Items.Add(TextResources.High_School);
                pickerHighestEducation.Items.Add(TextResources.Granduate);
                pickerHighestEducation.Items.Add(TextResources.Post_Granduate);

                // The NRC status picker gets six items but no Title in either branch.
                pickerNrcStatus.Items.Add(TextResources.NRC_Citizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_AssociateCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NaturalizedCitizen);
                pickerNrcStatus.Items.Add(TextResources.NRC_NationalVerification);
                pickerNrcStatus.Items.Add(TextResources.NRC_Monk);
                pickerNrcStatus.Items.Add(TextResources.NRC_Nun);

                pickerMaritalStatus.Title = TextResources.Marital_Status;
                pickerMaritalStatus.Items.Add(TextResources.Single);
                pickerMaritalStatus.Items.Add(TextResources.Married);
                pickerMaritalStatus.Items.Add(TextResources.Divorced);
                pickerMaritalStatus.Items.Add(TextResources.Widower);

                pickerHouseOwnership.Title = TextResources.House_Lands_Owned;
                pickerHouseOwnership.Items.Add(TextResources.Private);
                pickerHouseOwnership.Items.Add(TextResources.Owned_Parent);
                pickerHouseOwnership.Items.Add(TextResources.Hired_House);
                pickerHouseOwnership.Items.Add(TextResources.Bank_loan);
                pickerHouseOwnership.Items.Add(TextResources.Other);

                pickerHomeType.Title = TextResources.House_Type;
                pickerHomeType.Items.Add(TextResources.Timber_House);
                pickerHomeType.Items.Add(TextResources.Wallpaper_House);
                pickerHomeType.Items.Add(TextResources.Wall_House);
                pickerHomeType.Items.Add(TextResources.Landed_House);
                pickerHomeType.Items.Add(TextResources.Apartment);

                // These fragments are only stored; no message in this constructor combines them.
                DOB = TextResources.Date_Of_Birth;
                at = TextResources.at;
                from = TextResources.From;
                must_between = TextResources.Must_between;
                Age = TextResources.Age;
            }
            else
            {
                // Same assignments as the Unicode branch, with each resource converted to Zawgyi
                // first.
                GuarantorTitle = Converter.Uni2ZG( TextResources.Guarantor_Info);
                Guarantor1Title = Converter.Uni2ZG(TextResources.Guarantor1_Info);
                WaLoan = Converter.Uni2ZG( TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                lblName1.Text = Converter.Uni2ZG(TextResources.Name);
                lblFatherName1.Text = Converter.Uni2ZG(TextResources.Father_Name);
                FatherName = Converter.Uni2ZG(TextResources.Father_Name);
                lblSpouseName1.Text = Converter.Uni2ZG(TextResources.Name_of_Wife_Husband);
                SpouseName = Converter.Uni2ZG(TextResources.Name_of_Wife_Husband);
                lblGender.Text = Converter.Uni2ZG(TextResources.Gender);
                lblEmail.Text = Converter.Uni2ZG(TextResources.Email);
                lblCompanyInfo.Text = Converter.Uni2ZG(TextResources.JobTitle);
                lblCompanyName1.Text = Converter.Uni2ZG(TextResources.JobTitleName);
                CompanyName = Converter.Uni2ZG(TextResources.JobTitleName);
                lblCompanyType1.Text = Converter.Uni2ZG(TextResources.Job_Position_Type);
                lblSalary.Text = Converter.Uni2ZG(TextResources.Salary);
                CompanyType = Converter.Uni2ZG(TextResources.Job_Position_Type);
                lblCompanyPhone1.Text = Converter.Uni2ZG(TextResources.Job_PhoneNumber);
                CompanyPhone = Converter.Uni2ZG(TextResources.Job_PhoneNumber);
                lblGuarantorCompanyResidentialInfo.Text = Converter.Uni2ZG(TextResources.Occupation_Address);
                txtAddress.Placeholder = Converter.Uni2ZG(TextResources.Address);
                pickerState.Title = Converter.Uni2ZG(TextResources.Division_State);
                pickerTownship.Title = Converter.Uni2ZG(TextResources.Township);
                lblResidentialInfo.Text = Converter.Uni2ZG(TextResources.Residential_Info);
                txtGuarantorCompanyAddress.Placeholder = Converter.Uni2ZG(TextResources.Address);
                pickerGuarantorCompanyState.Title = Converter.Uni2ZG(TextResources.Division_State);
                pickerGuarantorCompanyTownship.Title = Converter.Uni2ZG(TextResources.Township);
                LiveProof = Converter.Uni2ZG(TextResources.Live_Proof);
                TestimonialPhoto = Converter.Uni2ZG(TextResources.TestimonialPhoto);
                BNKTestimonialPhoto = Converter.Uni2ZG(TextResources.Household);
                lblPhone1.Text = Converter.Uni2ZG(TextResources.Phone);
                lblRelationship1.Text = Converter.Uni2ZG(TextResources.Relationship);
                lblNRCFront1.Text = Converter.Uni2ZG(TextResources.NRCFront);
                lblNRCBack1.Text = Converter.Uni2ZG(TextResources.NRCBack);
                btnNext.Text = Converter.Uni2ZG(TextResources.Continue);
                PleaseFill = Converter.Uni2ZG(TextResources.Please_Fill);
                Guarantor1 = Converter.Uni2ZG(TextResources.Guarantor1);
                Guarantor2 = Converter.Uni2ZG(TextResources.Guarantor2);
                With_Guarantor1 = Converter.Uni2ZG(TextResources.Relationship_With_Guarantor1);
                Name = Converter.Uni2ZG(TextResources.Name);
                Phone = Converter.Uni2ZG(TextResources.Phone);
                RS = Converter.Uni2ZG(TextResources.Relationship);
                NrcFront = Converter.Uni2ZG(TextResources.NRCFront);
                NrcBack = Converter.Uni2ZG(TextResources.NRCBack);
                EmpCardFront = Converter.Uni2ZG(TextResources.EmpCardFront);
                EmpCardBack = Converter.Uni2ZG(TextResources.EmpCardBack);
                HouseOwner = Converter.Uni2ZG(TextResources.HouseOwner);
                BusinessOwner = Converter.Uni2ZG(TextResources.BusinessOwner);
                lblPayslip.Text = Converter.Uni2ZG(TextResources.PayslipwithLetterHead);
                // Each part is converted separately and then joined, so the result matches the
                // Unicode branch's concatenation once converted.
                lblNRCSelfie.Text = Converter.Uni2ZG(TextResources.Guarantor1) + Converter.Uni2ZG(TextResources.SelcaWithNRC);
                Invalid_PhoneNo = Converter.Uni2ZG(TextResources.Invalid_PhoneNo);

                nrcTotalNo = Converter.Uni2ZG(TextResources.nrcTotalNo);

                lblDOB.Text = Converter.Uni2ZG(TextResources.Date_Of_Birth);
                lblNIRC.Text = Converter.Uni2ZG(TextResources.NIRC);
                lblNrcState.Text = Converter.Uni2ZG(TextResources.Division_State);
                lblNrcTownship.Text = Converter.Uni2ZG(TextResources.Township);
                lblNrcStatus.Text = Converter.Uni2ZG(TextResources.Status);
                lblNrcSerial.Text = Converter.Uni2ZG(TextResources.Serial);
                NRC = Converter.Uni2ZG(TextResources.NRC);
                Your = Converter.Uni2ZG(TextResources.Your);
                PleaseFill = Converter.Uni2ZG(TextResources.Please_Fill);
                Photo = Converter.Uni2ZG(TextResources.Photo);
                SelectCorrectDOB = Converter.Uni2ZG( TextResources.Select_Select_Correct_DOB);
                SelectCorrectGuarantorDOB = Converter.Uni2ZG(TextResources.Select_Select_Correct_Guarantor_DOB);
                Current = Converter.Uni2ZG(TextResources.Current);

                lblMaritalStatus.Text = Converter.Uni2ZG(TextResources.Marital_Status);
                lblResidentialInfo.Text = Converter.Uni2ZG(TextResources.Residential_Info);
                lblHouseOwnership.Text = Converter.Uni2ZG(TextResources.House_Lands_Owned);
                lblHomeType.Text = Converter.Uni2ZG(TextResources.House_Type);
                lblHighestEdu.Text = Converter.Uni2ZG(TextResources.Highest_Education);

                pickerHighestEducation.Title= Converter.Uni2ZG(TextResources.Highest_Education);
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(TextResources.Primary_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(TextResources.Middle_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(TextResources.High_School));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(TextResources.Granduate));
                pickerHighestEducation.Items.Add(Converter.Uni2ZG(TextResources.Post_Granduate));

                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Citizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_AssociateCitizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_NaturalizedCitizen));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_NationalVerification));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Monk));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(TextResources.NRC_Nun));

                pickerMaritalStatus.Title= Converter.Uni2ZG(TextResources.Marital_Status);
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(TextResources.Single));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(TextResources.Married));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(TextResources.Divorced));
                pickerMaritalStatus.Items.Add(Converter.Uni2ZG(TextResources.Widower));

                pickerHouseOwnership.Title = Converter.Uni2ZG(TextResources.House_Lands_Owned);
                pickerHouseOwnership.Items.Add(Converter.Uni2ZG(TextResources.Private));
                pickerHouseOwnership.Items.Add(Converter.Uni2ZG(TextResources.Owned_Parent));
                pickerHouseOwnership.Items.Add(Converter.Uni2ZG(TextResources.Hired_House));
                pickerHouseOwnership.Items.Add(Converter.Uni2ZG(TextResources.Bank_loan));
                pickerHouseOwnership.Items.Add(Converter.Uni2ZG(TextResources.Other));

                pickerHomeType.Title= Converter.Uni2ZG(TextResources.House_Type);
                pickerHomeType.Items.Add(Converter.Uni2ZG(TextResources.Timber_House));
                pickerHomeType.Items.Add(Converter.Uni2ZG(TextResources.Wallpaper_House));
                pickerHomeType.Items.Add(Converter.Uni2ZG(TextResources.Wall_House));
                pickerHomeType.Items.Add(Converter.Uni2ZG(TextResources.Landed_House));
                pickerHomeType.Items.Add(Converter.Uni2ZG(TextResources.Apartment));

                DOB = Converter.Uni2ZG(TextResources.Date_Of_Birth);
                at = Converter.Uni2ZG(TextResources.at);
                from = Converter.Uni2ZG(TextResources.From);
                must_between = Converter.Uni2ZG(TextResources.Must_between);
                Age = Converter.Uni2ZG(TextResources.Age);
            }
            // Validation messages are composed after the branch so they use its encoding; for
            // example, Guarantor1 + Name + PleaseFill joins the guarantor prefix, the field name
            // and the please-fill text with no separator between them.
            Fill_1st_Guarantor_Name = Guarantor1 + Name + PleaseFill;
            Fill_1st_Guarantor_FatherName = Guarantor1 + FatherName + PleaseFill;
            Fill_1st_Guarantor_SpouseName = Guarantor1 + SpouseName + PleaseFill;
            Fill_1st_Guarantor_Phone = Guarantor1 + Phone + PleaseFill;
            // The relationship message uses the relationship-with-guarantor text alone, without
            // the Guarantor1 prefix that the other messages start with.
            Fill_1st_Guarantor_RS = With_Guarantor1 + PleaseFill;
            Fill_1st_Guarantor_CompanyName = Guarantor1 + CompanyName + PleaseFill;
            Fill_1st_Guarantor_CompanyType = Guarantor1 + CompanyType + PleaseFill;
            // The salary and payslip messages read label text, so they rely on lblSalary and
            // lblPayslip having been set in the branch above; moving these lines above it would
            // build them from the labels' XAML text.
            Fill_1st_Guarantor_Salary= Guarantor1 + lblSalary.Text + PleaseFill;
            Fill_1st_Guarantor_CompanyPhone = Guarantor1 + CompanyPhone + PleaseFill;
            // The invalid company phone message puts CompanyPhone between the prefix and the
            // invalid-number text, while the personal phone message below has the prefix and that
            // text only.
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

            // No Guarantor1 prefix is added because lblNRCSelfie.Text already begins with it.
            Fill_1st_Guarantor_NRCSelfie = lblNRCSelfie.Text + PleaseFill;
            Invalid_1st_Guarantor_Phone = Guarantor1 + Invalid_PhoneNo;
            // Page type 1 shows every optional section: salary, both testimonial photo stacks and
            // the staff documents, with employee card labels on the two card slots.
            if (PageList[PageNo].pagetype == 1)
            {
                stkSalary.IsVisible = true;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = true;
                stkBNKStaff.IsVisible = true;
                // The household photo slot is named per page type: testimonial photo for type 1,
                // the BNK household text for type 2, and live proof for any other type.
                lblHouseholdList1.Text = TestimonialPhoto;
                lblEmpCardFront.Text = EmpCardFront;
                lblEmpCardBack.Text = EmpCardBack;
            }
            else if (PageList[PageNo].pagetype == 2)
            {
                // Page type 2 keeps only the BNK testimonial photo stack, and hides salary and the
                // other photo stack.
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = false;
                lblHouseholdList1.Text = BNKTestimonialPhoto;
                // Loan type 2 relabels the two card slots as house owner and business owner and
                // hides the staff block; loan type 0 and every other loan type keep employee card
                // labels with the staff block shown.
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
                // Any other page type hides all four sections; the card labels are not touched and
                // keep whatever XAML set.
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = false;
                stkPrisPhoto.IsVisible = false;
                stkBNKStaff.IsVisible = false;
                lblHouseholdList1.Text = LiveProof;
            }
            // Title becomes Guarantor1Title if any page in the list has pageid 9 or 10, otherwise
            // GuarantorTitle. For pageids 3, 9, 5, the first pass sets GuarantorTitle, and the
            // second sets Guarantor1Title and stops. With an empty list, Title is left as it was.
            foreach (var item in PageList)
            {
                if (item.pageid == 9 || item.pageid == 10)
                {
                    Title = Guarantor1Title;
                    break;
                }
                else
                {
                    Title = GuarantorTitle;
                }
            }
            // Each page instance gets a new view model, which serves both as the binding context
            // and as the remote source of lists when the local database has none.
            BindingContext = LoanApplyGuarantorViewModel = new LoanApplyGuarantorViewModel();
            // Loading is queued on the main thread, so the constructor returns before any list is
            // read, and the state pickers have no items until this block reaches its end.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Loading.IsVisible = true;
                try
                {
                    // Each lookup list follows the same pattern. It is read from App.DB; if that
                    // yields nothing, the view model's load command runs, and only when the
                    // command returns items is its list adopted and written back to the database.
                    // If both come back empty, the static list stays empty.
                    Nrc = await App.DB.GetNrcTownshipListAsync();
                    if (Nrc.ToList().Count <= 0)
                    {
                        // The command fills the view model's Nrc collection, which is then checked
                        // and copied into the static list.
                        await LoanApplyGuarantorViewModel.ExecuteLoadNrcTownshipAllCommand();
                        if (LoanApplyGuarantorViewModel.Nrc.ToList().Count > 0)
                        {
                            Nrc = LoanApplyGuarantorViewModel.Nrc.ToList();
                            App.DB.SaveNrcTownshipListAsync(LoanApplyGuarantorViewModel.Nrc);
                        }
                    }
                    State = await App.DB.GetStateListAsync();
                    if (State.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllStateItemsCommand();
                        if (LoanApplyGuarantorViewModel.State.ToList().Count > 0)
                        {
                            State = LoanApplyGuarantorViewModel.State.ToList();
                            App.DB.SaveStateListAsync(LoanApplyGuarantorViewModel.State);
                        }
                    }
                    Township = await App.DB.GetTownshipListAsync();
                    if (Township.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllTownshipItemsCommand();
                        if (LoanApplyGuarantorViewModel.Township.ToList().Count > 0)
                        {
                            Township = LoanApplyGuarantorViewModel.Township.ToList();
                            App.DB.SaveTownshipListAsync(LoanApplyGuarantorViewModel.Township);
                        }
                    }
                    // Company states come from a second call to the same GetStateListAsync used
                    // for State, and fall back to the view model's company-state command only when
                    // that read is empty.
                    CompanyState = await App.DB.GetStateListAsync();
                    if (CompanyState.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllCompanyStateItemsCommand();
                        if (LoanApplyGuarantorViewModel.CompanyState.ToList().Count > 0)
                        {
                            CompanyState = LoanApplyGuarantorViewModel.CompanyState.ToList();
                            App.DB.SaveStateListAsync(LoanApplyGuarantorViewModel.CompanyState);
                        }
                    }
                    // Company townships likewise come from a second GetTownshipListAsync read,
                    // with the company-township command as the fallback.
                    CompanyTownship = await App.DB.GetTownshipListAsync();
                    if (CompanyTownship.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadAllCompanyTownshipItemsCommand();
                        if (LoanApplyGuarantorViewModel.CompanyTownship.ToList().Count > 0)
                        {
                            CompanyTownship = LoanApplyGuarantorViewModel.CompanyTownship.ToList();
                            App.DB.SaveTownshipListAsync(LoanApplyGuarantorViewModel.CompanyTownship);
                        }
                    }
                    // The UZ lists are emptied before refilling because the Zawgyi branch appends
                    // to these static lists; without clearing, a second page instance would list
                    // every name twice.
                    GuarantorStateUZ.Clear();
                    GuarantorTownshipUZ.Clear();
                    CompanyStateUZ.Clear();
                    CompanyTownshipUZ.Clear();
                    
                    if (isZawGyi == "unicode")
                    {
                        // In Unicode mode the UZ fields point at the loaded lists themselves, not
                        // at copies.
                        GuarantorStateUZ = State;
                        GuarantorTownshipUZ = Township;
                        CompanyStateUZ = CompanyState;
                        CompanyTownshipUZ = CompanyTownship;
                    }
                    else
                    {

                        // Names are converted in place, so the objects in State, Township,
                        // CompanyState and CompanyTownship also carry Zawgyi text afterwards; each
                        // UZ list holds those same objects.
                        foreach (var item in State)
                        {
                            item.state_name = Converter.Uni2ZG(item.state_name);
                            GuarantorStateUZ.Add(item);
                        }
                        foreach (var item in Township)
                        {
                            item.township_name = Converter.Uni2ZG(item.township_name);
                            GuarantorTownshipUZ.Add(item);
                        }
                        foreach (var item in CompanyState)
                        {
                            item.state_name = Converter.Uni2ZG(item.state_name);
                            CompanyStateUZ.Add(item);
                        }
                        foreach (var item in CompanyTownship)
                        {
                            item.township_name = Converter.Uni2ZG(item.township_name);
                            CompanyTownshipUZ.Add(item);
                        }

                    }

                    // Only the two state pickers get sources here; the township lists stay in the
                    // static fields.
                    pickerState.ItemsSource = GuarantorStateUZ;
                    pickerGuarantorCompanyState.ItemsSource = CompanyStateUZ;
                }
                catch(Exception ee)
                {
                    // Any failure in the loads or the conversion is only written to the console;
                    // lists read before the failure keep their values, and the pickers assigned
                    // last may stay without items.
                    System.Console.WriteLine(ee.Message);
                }
                finally
                {
                    // Runs whether loading succeeded or threw, so the loading overlay is hidden
                    // once this block ends either way.
                    Loading.IsVisible = false;
                }
            });
        }
    }
}
