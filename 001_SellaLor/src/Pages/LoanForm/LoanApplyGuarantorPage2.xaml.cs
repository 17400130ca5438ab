/*
 * Builds the first guarantor's second form page. The constructor sets every label, placeholder,
 * picker title and validation message in one of two text forms, fills the fixed picker choices,
 * and shows or hides the salary, photo and card sections from the current page's pagetype and the
 * loan type in EligibilityForm.loanRuleData. It then sets a new LoanApplyGuarantorViewModel as the
 * binding context and queues work on the main thread. That work reads NRC, state and township
 * lists from App.DB, asks the view model to load any list that comes back empty, and saves what
 * the view model loads back to App.DB. The state and township lists land in the class's static
 * lists and, when isZawGyi is not "unicode", their names go through Converter.Uni2ZG before the
 * ...UZ lists feed the two state pickers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UPICKER = SellaLor.Util.GlobalFunction;
using LC = SellaLor.Localization.TextResources;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantorPage2 : ContentPage
    {
        /// <summary>
        /// Read once when the page is created, so a later change to GlobalFunction.isZawGyi does
        /// not affect this page. The same "unicode" test chooses both the label text and the form
        /// of the state and township names.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Replaced by the constructor's Data argument straight away, so the empty JObject is only
        /// a placeholder until then.
        /// </summary>
        JObject objAllInfo = new JObject();
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();

        /// <summary>
        /// PgNo must be a valid index into PgList, because PageList[PageNo] is read below and an
        /// out-of-range index makes the ObservableCollection indexer throw
        /// ArgumentOutOfRangeException before any of the sections are set up.
        /// </summary>
        public LoanApplyGuarantorPage2(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();
            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;
            // loanType must be set before the pagetype branch below, which reads it to choose the
            // card labels and the staff section for pagetype 2.
            loanType = EligibilityForm.loanRuleData.loan_type;
            LoanRuleData = EligibilityForm.loanRuleData;
            // The spouse name entry starts disabled, and nothing in this constructor enables it.
            txtGuarantor1SpouseName.IsEnabled = false;

            // Both branches assign the same labels, titles and picker items in the same order; the
            // else branch only passes each resource string through Converter.Uni2ZG. A label or
            // picker item added to one branch has to be added to the other, or that form of text
            // will lack it.
            if (isZawGyi == "unicode")
            {
                Title = LC.Guarantor1_Info_2; WaLoan = LC.WaLoan; OK = LC.OK;lblLoading.Text = LC.Loading;
                lblName1.Text = LC.Name; lblFatherName1.Text = LC.Father_Name;FatherName = LC.Father_Name; lblSpouseName1.Text = LC.Name_of_Wife_Husband; SpouseName = LC.Name_of_Wife_Husband;lblGender.Text = LC.Gender; 
                lblEmail.Text = LC.Email; lblCompanyInfo.Text = LC.JobTitle; 
                lblCompanyName1.Text = LC.JobTitleName; lblSalary.Text = LC.Salary; CompanyName = LC.JobTitleName; lblCompanyType1.Text = LC.Job_Position_Type;CompanyType = LC.Job_Position_Type;
                lblCompanyPhone1.Text = LC.Job_PhoneNumber; CompanyPhone = LC.Job_PhoneNumber;
                lblGuarantorCompanyResidentialInfo.Text = LC.Occupation_Address; txtAddress.Placeholder = LC.Address;
                pickerState.Title =  LC.Division_State; pickerTownship.Title = LC.Township;lblResidentialInfo.Text = LC.Residential_Info;
                txtGuarantorCompanyAddress.Placeholder = LC.Address;
                pickerGuarantorCompanyState.Title =  LC.Division_State; pickerGuarantorCompanyTownship.Title = LC.Township;
                LiveProof = LC.Live_Proof;TestimonialPhoto = LC.TestimonialPhoto;BNKTestimonialPhoto = LC.Household;lblPhone1.Text = LC.Phone;
                lblRelationship1.Text = LC.Relationship; lblHouseholdList1.Text = LC.Live_Proof;lblNRCFront1.Text = LC.NRCFront;lblNRCBack1.Text = LC.NRCBack;
                btnNext.Text = LC.Continue;
                PleaseFill = LC.Please_Fill; Guarantor1 = LC.Guarantor1; Guarantor2 = LC.Guarantor2; With_Guarantor1 = LC.Relationship_With_Guarantor1;
                Name = LC.Name; Phone = LC.Phone; RS = LC.Relationship;
                NrcFront = LC.NRCFront; NrcBack = LC.NRCBack; EmpCardFront = LC.EmpCardFront; EmpCardBack = LC.EmpCardBack; HouseOwner = LC.HouseOwner; BusinessOwner = LC.BusinessOwner;
                lblPayslip.Text = LC.PayslipwithLetterHead;lblNRCSelfie.Text = LC.Guarantor1 + LC.SelcaWithNRC;
                Invalid_PhoneNo = LC.Invalid_PhoneNo;nrcTotalNo = LC.nrcTotalNo;
                lblDOB.Text = LC.Date_Of_Birth; lblNIRC.Text = LC.NIRC; lblNrcState.Text = LC.Division_State;lblNrcTownship.Text = LC.Township;lblNrcStatus.Text = LC.Status;lblNrcSerial.Text = LC.Serial;
                NRC = LC.NRC; Your = LC.Your;  PleaseFill = LC.Please_Fill; Photo = LC.Photo;SelectCorrectDOB = LC.Select_Select_Correct_DOB;
                SelectCorrectGuarantorDOB = LC.Select_Select_Correct_Guarantor_DOB;Current = LC.Current;
                lblMaritalStatus.Text = LC.Marital_Status; lblResidentialInfo.Text = LC.Residential_Info;
                lblHouseOwnership.Text = LC.House_Lands_Owned;lblHomeType.Text = LC.House_Type; lblHighestEdu.Text = LC.Highest_Education;
                pickerHighestEducation.Title = LC.Highest_Education;
                    // Items are appended in this order, so SelectedIndex 0 is Primary_School and 4
                    // is Post_Granduate; any use of the selected index depends on this order being
                    // the same in both branches.
                    pickerHighestEducation.Items.Add(LC.Primary_School);
                    pickerHighestEducation.Items.Add(LC.Middle_School);
                    pickerHighestEducation.Items.Add(LC.High_School);
                    pickerHighestEducation.Items.Add(LC.Granduate);
                    pickerHighestEducation.Items.Add(LC.Post_Granduate);
                // Six status items, index 0 for NRC_Citizen through 5 for NRC_Nun, in the same
                // order as in the else branch.
                pickerNrcStatus.Items.Add(LC.NRC_Citizen);
                    pickerNrcStatus.Items.Add(LC.NRC_AssociateCitizen);
                    pickerNrcStatus.Items.Add(LC.NRC_NaturalizedCitizen);
                    pickerNrcStatus.Items.Add(LC.NRC_NationalVerification);
                    pickerNrcStatus.Items.Add(LC.NRC_Monk);
                    pickerNrcStatus.Items.Add(LC.NRC_Nun);                
                pickerMaritalStatus.Title = LC.Marital_Status;
                    // Four items, index 0 Single through 3 Widower.
                    pickerMaritalStatus.Items.Add(LC.Single);
                    pickerMaritalStatus.Items.Add(LC.Married);
                    pickerMaritalStatus.Items.Add(LC.Divorced);
                    pickerMaritalStatus.Items.Add(LC.Widower);
                pickerHouseOwnership.Title = LC.House_Lands_Owned;
                    // Five items, index 0 Private through 4 Other.
                    pickerHouseOwnership.Items.Add(LC.Private);
                    pickerHouseOwnership.Items.Add(LC.Owned_Parent);
                    pickerHouseOwnership.Items.Add(LC.Hired_House);
                    pickerHouseOwnership.Items.Add(LC.Bank_loan);
                    pickerHouseOwnership.Items.Add(LC.Other);
                pickerHomeType.Title = LC.House_Type;
                    // Five items, index 0 Timber_House through 4 Apartment.
                    pickerHomeType.Items.Add(LC.Timber_House);
                    pickerHomeType.Items.Add(LC.Wallpaper_House);
                    pickerHomeType.Items.Add(LC.Wall_House);
                    pickerHomeType.Items.Add(LC.Landed_House);
                    pickerHomeType.Items.Add(LC.Apartment);
                DOB = LC.Date_Of_Birth; at = LC.at; from = LC.From; must_between = LC.Must_between;
                Age = LC.Age;
            }
            else{
                // Same assignments as the branch above, each string converted with
                // Converter.Uni2ZG first.
                Title = Converter.Uni2ZG(LC.Guarantor1_Info_2);WaLoan = Converter.Uni2ZG(LC.WaLoan);OK = Converter.Uni2ZG(LC.OK);lblLoading.Text = Converter.Uni2ZG(LC.Loading);
                lblName1.Text = Converter.Uni2ZG(LC.Name); lblFatherName1.Text = Converter.Uni2ZG(LC.Father_Name); FatherName = Converter.Uni2ZG(LC.Father_Name); lblSpouseName1.Text = Converter.Uni2ZG(LC.Name_of_Wife_Husband); SpouseName = Converter.Uni2ZG(LC.Name_of_Wife_Husband);lblGender.Text = Converter.Uni2ZG(LC.Gender); 
                lblEmail.Text = Converter.Uni2ZG(LC.Email); lblCompanyInfo.Text = Converter.Uni2ZG(LC.JobTitle); 
                lblCompanyName1.Text = Converter.Uni2ZG(LC.JobTitleName); lblSalary.Text = Converter.Uni2ZG(LC.Salary); CompanyName = Converter.Uni2ZG(LC.JobTitleName); lblCompanyType1.Text = Converter.Uni2ZG(LC.Job_Position_Type);CompanyType = Converter.Uni2ZG(LC.Job_Position_Type);
                lblCompanyPhone1.Text = Converter.Uni2ZG(LC.Job_PhoneNumber); CompanyPhone = Converter.Uni2ZG(LC.Job_PhoneNumber);
                lblGuarantorCompanyResidentialInfo.Text = Converter.Uni2ZG(LC.Occupation_Address);txtAddress.Placeholder = Converter.Uni2ZG(LC.Address);
                pickerState.Title = Converter.Uni2ZG(LC.Division_State); pickerTownship.Title = Converter.Uni2ZG(LC.Township);lblResidentialInfo.Text = Converter.Uni2ZG(LC.Residential_Info);
                txtGuarantorCompanyAddress.Placeholder = Converter.Uni2ZG(LC.Address);
                pickerGuarantorCompanyState.Title = Converter.Uni2ZG(LC.Division_State); pickerGuarantorCompanyTownship.Title = Converter.Uni2ZG(LC.Township);
                LiveProof = Converter.Uni2ZG(LC.Live_Proof);TestimonialPhoto = Converter.Uni2ZG(LC.TestimonialPhoto);BNKTestimonialPhoto = Converter.Uni2ZG(LC.Household);lblPhone1.Text = Converter.Uni2ZG(LC.Phone);
                lblRelationship1.Text = Converter.Uni2ZG(LC.Relationship); lblHouseholdList1.Text = Converter.Uni2ZG(LC.Live_Proof); lblNRCFront1.Text = Converter.Uni2ZG(LC.NRCFront); lblNRCBack1.Text = Converter.Uni2ZG(LC.NRCBack);
                btnNext.Text = Converter.Uni2ZG(LC.Continue);
                PleaseFill = Converter.Uni2ZG(LC.Please_Fill); Guarantor1 = Converter.Uni2ZG(LC.Guarantor1); Guarantor2 = Converter.Uni2ZG(LC.Guarantor2); With_Guarantor1 = Converter.Uni2ZG(LC.Relationship_With_Guarantor1);
                Name = Converter.Uni2ZG(LC.Name); Phone = Converter.Uni2ZG(LC.Phone); RS = Converter.Uni2ZG(LC.Relationship);
                NrcFront = Converter.Uni2ZG(LC.NRCFront); NrcBack = Converter.Uni2ZG(LC.NRCBack); EmpCardFront = Converter.Uni2ZG(LC.EmpCardFront); EmpCardBack = Converter.Uni2ZG(LC.EmpCardBack); HouseOwner = Converter.Uni2ZG(LC.HouseOwner); BusinessOwner = Converter.Uni2ZG(LC.BusinessOwner);
                lblPayslip.Text = Converter.Uni2ZG(LC.PayslipwithLetterHead);lblNRCSelfie.Text = Converter.Uni2ZG(LC.Guarantor1) + Converter.Uni2ZG(LC.SelcaWithNRC);
                Invalid_PhoneNo = Converter.Uni2ZG(LC.Invalid_PhoneNo);nrcTotalNo = Converter.Uni2ZG(LC.nrcTotalNo);
                lblDOB.Text = Converter.Uni2ZG(LC.Date_Of_Birth); lblNIRC.Text = Converter.Uni2ZG(LC.NIRC); lblNrcState.Text = Converter.Uni2ZG(LC.Division_State);lblNrcTownship.Text = Converter.Uni2ZG(LC.Township);lblNrcStatus.Text = Converter.Uni2ZG(LC.Status);lblNrcSerial.Text = Converter.Uni2ZG(LC.Serial);
                NRC = Converter.Uni2ZG(LC.NRC); Your = Converter.Uni2ZG(LC.Your);PleaseFill = Converter.Uni2ZG(LC.Please_Fill); Photo = Converter.Uni2ZG(LC.Photo);SelectCorrectDOB = Converter.Uni2ZG(LC.Select_Select_Correct_DOB);
                SelectCorrectGuarantorDOB = Converter.Uni2ZG(LC.Select_Select_Correct_Guarantor_DOB);Current = Converter.Uni2ZG(LC.Current);
                lblMaritalStatus.Text = Converter.Uni2ZG(LC.Marital_Status); lblResidentialInfo.Text = Converter.Uni2ZG(LC.Residential_Info);
                lblHouseOwnership.Text = Converter.Uni2ZG(LC.House_Lands_Owned);lblHomeType.Text = Converter.Uni2ZG(LC.House_Type); lblHighestEdu.Text = Converter.Uni2ZG(LC.Highest_Education);
                pickerHighestEducation.Title = Converter.Uni2ZG(LC.Highest_Education);
                    pickerHighestEducation.Items.Add(Converter.Uni2ZG(LC.Primary_School));
                    pickerHighestEducation.Items.Add(Converter.Uni2ZG(LC.Middle_School));
                    pickerHighestEducation.Items.Add(Converter.Uni2ZG(LC.High_School));
                    pickerHighestEducation.Items.Add(Converter.Uni2ZG(LC.Granduate));
                    pickerHighestEducation.Items.Add(Converter.Uni2ZG(LC.Post_Granduate));
                pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_Citizen));
                    pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_AssociateCitizen));
                    pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_NaturalizedCitizen));
                    pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_NationalVerification));
                    pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_Monk));
                    pickerNrcStatus.Items.Add(Converter.Uni2ZG(LC.NRC_Nun));                
                pickerMaritalStatus.Title = Converter.Uni2ZG(LC.Marital_Status);
                    pickerMaritalStatus.Items.Add(Converter.Uni2ZG(LC.Single));
                    pickerMaritalStatus.Items.Add(Converter.Uni2ZG(LC.Married));
                    pickerMaritalStatus.Items.Add(Converter.Uni2ZG(LC.Divorced));
                    pickerMaritalStatus.Items.Add(Converter.Uni2ZG(LC.Widower));
                pickerHouseOwnership.Title = Converter.Uni2ZG(LC.House_Lands_Owned);
                    pickerHouseOwnership.Items.Add(Converter.Uni2ZG(LC.Private));
                    pickerHouseOwnership.Items.Add(Converter.Uni2ZG(LC.Owned_Parent));
                    pickerHouseOwnership.Items.Add(Converter.Uni2ZG(LC.Hired_House));
                    pickerHouseOwnership.Items.Add(Converter.Uni2ZG(LC.Bank_loan));
                    pickerHouseOwnership.Items.Add(Converter.Uni2ZG(LC.Other));
                pickerHomeType.Title = Converter.Uni2ZG(LC.House_Type);
                    pickerHomeType.Items.Add(Converter.Uni2ZG(LC.Timber_House));
                    pickerHomeType.Items.Add(Converter.Uni2ZG(LC.Wallpaper_House));
                    pickerHomeType.Items.Add(Converter.Uni2ZG(LC.Wall_House));
                    pickerHomeType.Items.Add(Converter.Uni2ZG(LC.Landed_House));
                    pickerHomeType.Items.Add(Converter.Uni2ZG(LC.Apartment));
                    DOB = Converter.Uni2ZG(LC.Date_Of_Birth); at = Converter.Uni2ZG(LC.at); from = Converter.Uni2ZG(LC.From); must_between = Converter.Uni2ZG(LC.Must_between);
                Age = Converter.Uni2ZG(LC.Age);
            }

            // Each message joins its parts with no separator: parts "A", "B" and "C" give "ABC".
            // The parts are class-level fields read through the type name, so they hold whichever
            // branch above ran last.
            Fill_1st_Guarantor_Name = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.Name + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_FatherName = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.FatherName + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_SpouseName = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.SpouseName + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_Phone = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.Phone + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_RS = LoanApplyGuarantorPage2.With_Guarantor1 + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_CompanyName = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.CompanyName + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_CompanyType = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.CompanyType + LoanApplyGuarantorPage2.PleaseFill;
            // Uses lblSalary.Text rather than a stored string, so this line has to stay after the
            // branch above; moved earlier, it would pick up the label's XAML text instead.
            Fill_1st_Guarantor_Salary = LoanApplyGuarantorPage2.Guarantor1 + lblSalary.Text + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_CompanyPhone = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.CompanyPhone + LoanApplyGuarantorPage2.PleaseFill;
            Invalid_1st_Guarantor_CompanyPhone = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.CompanyPhone + LoanApplyGuarantorPage2.Invalid_PhoneNo;
            Fill_1st_Guarantor_HouseHold = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.LiveProof + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_NrcFront = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.NrcFront + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_NrcBack = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.NrcBack + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_ECardFront = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.EmpCardFront + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_ECardBack = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.EmpCardBack + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_HouseOwner = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.HouseOwner + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_BusinessOwner = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.BusinessOwner + LoanApplyGuarantorPage2.PleaseFill;
            // Built from lblPayslip.Text in the same way, so it also relies on the label having
            // been set above.
            Fill_1st_Guarantor_Payslip = LoanApplyGuarantorPage2.Guarantor1 + lblPayslip.Text + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_Testimonial = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.TestimonialPhoto + LoanApplyGuarantorPage2.PleaseFill;
            Fill_1st_Guarantor_BNKTestimonial = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.BNKTestimonialPhoto + LoanApplyGuarantorPage2.PleaseFill;
            // lblNRCSelfie.Text already begins with Guarantor1 (set in both branches above), so no
            // Guarantor1 prefix is added here.
            Fill_1st_Guarantor_NRCSelfie = lblNRCSelfie.Text + LoanApplyGuarantorPage2.PleaseFill;
            // Unlike the Fill_ messages this one has no PleaseFill suffix: it is Guarantor1
            // followed by Invalid_PhoneNo.
            Invalid_1st_Guarantor_Phone = LoanApplyGuarantorPage2.Guarantor1 + LoanApplyGuarantorPage2.Invalid_PhoneNo;
            // pagetype 1 shows all four sections, pagetype 2 shows the BNK photo section and,
            // unless loanType is 2, the staff section, and any other value hides all four. The
            // household label text changes with each case.
            if (PageList[PageNo].pagetype ==1)
            {
                stkSalary.IsVisible = true;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = true;
                stkBNKStaff.IsVisible = true;
                // For pagetype 1 the household label shows the testimonial photo text.
                lblHouseholdList1.Text = LoanApplyGuarantorPage2.TestimonialPhoto;
                lblEmpCardFront.Text = LoanApplyGuarantorPage2.EmpCardFront;
                lblEmpCardBack.Text = LoanApplyGuarantorPage2.EmpCardBack;
            }
            else if (PageList[PageNo].pagetype ==2)
            {
                // Salary and the other photo section are hidden for pagetype 2; only
                // stkBNKPrisPhoto stays visible.
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = true;
                stkPrisPhoto.IsVisible = false;
                // BNKTestimonialPhoto holds the LC.Household text, so the label reads as the
                // household photo for this page type.
                lblHouseholdList1.Text = LoanApplyGuarantorPage2.BNKTestimonialPhoto;
                // loanType 0 and any value other than 2 lead to the same labels and a visible
                // staff section; only loanType 2 changes the card labels to HouseOwner and
                // BusinessOwner and hides the staff section.
                if (loanType == 0)
                {
                    lblEmpCardFront.Text = LoanApplyGuarantorPage2.EmpCardFront;
                    lblEmpCardBack.Text = LoanApplyGuarantorPage2.EmpCardBack;
                    stkBNKStaff.IsVisible = true;
                }
                else if (loanType == 2)
                {
                    // For loanType 2 the two card labels ask for the house owner and business
                    // owner documents instead of the employee card sides.
                    lblEmpCardFront.Text = LoanApplyGuarantorPage2.HouseOwner;
                    lblEmpCardBack.Text = LoanApplyGuarantorPage2.BusinessOwner;
                    stkBNKStaff.IsVisible = false;
                }
                else
                {
                    lblEmpCardFront.Text = LoanApplyGuarantorPage2.EmpCardFront;
                    lblEmpCardBack.Text = LoanApplyGuarantorPage2.EmpCardBack;
                    stkBNKStaff.IsVisible = true;
                }

            }
            else
            {
                // In this case the card labels are not assigned, so they keep the text they
                // already have when the sections are hidden.
                stkSalary.IsVisible = false;
                stkBNKPrisPhoto.IsVisible = false;
                stkPrisPhoto.IsVisible = false;
                stkBNKStaff.IsVisible = false;
                // Other page types fall back to the live-proof text, which is also what both
                // language branches gave this label.
                lblHouseholdList1.Text = LoanApplyGuarantorPage2.LiveProof;
            }
            // One statement sets both the BindingContext and the LoanApplyGuarantorViewModel
            // property. The queued loader below calls commands on this same instance, so the
            // assignment must happen before it is queued.
            BindingContext = LoanApplyGuarantorViewModel = new LoanApplyGuarantorViewModel();

            // The lambda is queued on the main thread, so the constructor returns before any list
            // is loaded and the state pickers stay empty until this work finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The overlay is shown here, and the finally block hides it whether loading
                // succeeds or throws.
                Loading.IsVisible = true;
                try
                {
                    // Each list follows the same steps: read it from App.DB, and if that is empty
                    // run the matching view model load command. When the command yields items, use
                    // them and save them to App.DB. With an empty database, the view model loads
                    // the list and it is saved, so a later page instance finds it in App.DB. If
                    // both sources are empty, the empty database result is kept.
                    Nrc = await App.DB.GetNrcTownshipListAsync();
                    if (Nrc.ToList().Count <= 0)
                    {
                        await LoanApplyGuarantorViewModel.ExecuteLoadNrcTownshipAllCommand();
                        if (LoanApplyGuarantorViewModel.Nrc.ToList().Count > 0)
                        {
                            Nrc = LoanApplyGuarantorViewModel.Nrc.ToList();
                            App.DB.SaveNrcTownshipListAsync(LoanApplyGuarantorViewModel.Nrc);
                        }
                    }
                    // State, like Nrc, goes to a static list, so every instance of this page
                    // shares the last loaded result.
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
                    // CompanyState is read from the same App.DB state list as State and
                    // CompanyTownship from the same township list as Township. Only the fallback
                    // commands differ, and their results are saved to those same stores.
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

                    // The UZ lists are emptied before being refilled. In the "unicode" branch they
                    // are then replaced by the loaded lists themselves, so afterwards each UZ
                    // field and its source refer to the same list object.
                    GuarantorStateUZ.Clear();
                    GuarantorTownshipUZ.Clear();
                    CompanyStateUZ.Clear();
                    CompanyTownshipUZ.Clear();
                    if (isZawGyi == "unicode")
                    {
                        // No copy is made here: GuarantorStateUZ and State become one list, as do
                        // the other three pairs.
                        GuarantorStateUZ = State;
                        GuarantorTownshipUZ = Township;
                        CompanyStateUZ = CompanyState;
                        CompanyTownshipUZ = CompanyTownship;
                    }
                    else
                    {
                        // This loop changes state_name on each StateModel object itself before
                        // adding it. State and GuarantorStateUZ therefore hold the same objects,
                        // both with converted names.
                        foreach (StateModel st in State)
                        {
                            st.state_name = Converter.Uni2ZG(st.state_name);
                            GuarantorStateUZ.Add(st);
                        }
                        foreach (TownshipModel st in Township)
                        {
                            // township_name is converted on the objects themselves in the same
                            // way, so Township shows the converted names as well.
                            st.township_name = Converter.Uni2ZG(st.township_name);
                            GuarantorTownshipUZ.Add(st);
                        }
                        foreach (StateModel st in CompanyState)
                        {
                            st.state_name = Converter.Uni2ZG(st.state_name);
                            CompanyStateUZ.Add(st);
                        }
                        foreach (TownshipModel st in CompanyTownship)
                        {
                            st.township_name = Converter.Uni2ZG(st.township_name);
                            CompanyTownshipUZ.Add(st);
                        }
                    }
                    // The pickers get the UZ lists, so the names they show have already been
                    // converted when isZawGyi is not "unicode". The two township pickers are not
                    // given an ItemsSource in this constructor.
                    pickerState.ItemsSource = GuarantorStateUZ;
                    pickerGuarantorCompanyState.ItemsSource = CompanyStateUZ;

                }

                catch (Exception ee)
                {
                    // The error is only written to the console. If it is thrown before the
                    // ItemsSource assignments, the state pickers are left with no items and the
                    // page stays open.
                    Console.WriteLine(ee.Message);
                }
                finally
                {
                    // Runs on success and on failure, so the overlay never stays on screen after
                    // loading ends.
                    Loading.IsVisible = false;
                }
            });
        }

    }
}
