/*
 * Declares the first guarantor page's state and text fields and handles its three pickers. The
 * state and company-state pickers pass the view model's selection and a township list to
 * GuarantorPicker.ShowTownships, while the NRC state picker filters Nrc by its own index.
 */
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // What LoanApplyGuarantor's pieces use and no piece declares: its state, its texts, and the picker handlers of its XAML.
    public partial class LoanApplyGuarantor : ContentPage
    {
        int PageNo;
        int loanType;
        bool gender;
        Loan_Rule LoanRuleData;
        LoanApplyGuarantorViewModel LoanApplyGuarantorViewModel;
        /// <summary>
        /// Each photo slot keeps a path and a name, in the order GuarantorPicker.TakePhoto returns
        /// them; only this page also keeps Extension fields.
        /// </summary>
        string imgBNKTestimonialName, imgBNKTestimonialPath, imgEmpCardBackExtension, imgEmpCardBackName,
            imgEmpCardBackPath, imgEmpCardFrontExtension, imgEmpCardFrontName, imgEmpCardFrontPath,
            imgHouseHoldExtension, imgHouseHoldName, imgHouseHoldPath, imgNRCBackExtension, imgNRCBackName,
            imgNRCBackPath, imgNRCFrontExtension, imgNRCFrontName, imgNRCFrontPath, imgNRCSelfieExtension,
            imgNRCSelfieName, imgNRCSelfiePath, imgPayslipExtension, imgPayslipName, imgPayslipPath,
            imgQTestimonialName, imgQTestimonialPath;
        /// <summary>
        /// These are instance fields here, whereas page 2 declares the same list static.
        /// </summary>
        string Age, BNKTestimonialPhoto, BusinessOwner, CompanyName, CompanyPhone, CompanyType, Current, DOB,
            EmpCardBack, EmpCardFront, FatherName, Fill_1st_Guarantor_BNKTestimonial,
            Fill_1st_Guarantor_BusinessOwner, Fill_1st_Guarantor_CompanyName, Fill_1st_Guarantor_CompanyPhone,
            Fill_1st_Guarantor_CompanyType, Fill_1st_Guarantor_ECardBack, Fill_1st_Guarantor_ECardFront,
            Fill_1st_Guarantor_FatherName, Fill_1st_Guarantor_HouseHold, Fill_1st_Guarantor_HouseOwner,
            Fill_1st_Guarantor_NRCSelfie, Fill_1st_Guarantor_Name, Fill_1st_Guarantor_NrcBack,
            Fill_1st_Guarantor_NrcFront, Fill_1st_Guarantor_Payslip, Fill_1st_Guarantor_Phone,
            Fill_1st_Guarantor_RS, Fill_1st_Guarantor_Salary, Fill_1st_Guarantor_SpouseName,
            Fill_1st_Guarantor_Testimonial, Guarantor1, Guarantor1Title, Guarantor2, GuarantorTitle, HouseOwner,
            Invalid_1st_Guarantor_CompanyPhone, Invalid_1st_Guarantor_Phone, Invalid_PhoneNo, LiveProof, NRC,
            Name, NrcBack, NrcFront, NrcStatus, OK, Phone, Photo, PleaseFill, RS, SelectCorrectDOB,
            SelectCorrectGuarantorDOB, SpouseName, TestimonialPhoto, WaLoan, With_Guarantor1, Your, at, from,
            must_between, nrcTotalNo;

        /// <summary>
        /// ShowTownships does nothing while no state is selected, so the township picker keeps its
        /// last list and enabled state. Once a state is selected, the picker shows only the
        /// townships with that stateid and becomes enabled.
        /// </summary>
        void OnPickerStateSelectedIndexChanged(object sender, EventArgs e)
        {
            GuarantorPicker.ShowTownships(pickerTownship, LoanApplyGuarantorViewModel.SelectedState, GuarantorTownshipUZ);
        }

        void OnPickerCompanyStateSelectedIndexChanged(object sender, EventArgs e)
        {
            GuarantorPicker.ShowTownships(pickerGuarantorCompanyTownship, LoanApplyGuarantorViewModel.SelectedCompanyState, CompanyTownshipUZ);
        }

        void OnPickerNrcStateSelectedIndexChanged(object sender, EventArgs e)
        {
            // Picker positions are taken to follow nrc_state numbering, so index 0 shows nrc_state
            // 1. A cleared selection has index -1 and filters on 0.
            pickerNrcTownship.ItemsSource = Nrc.Where(x => x.nrc_state == pickerNrcState.SelectedIndex + 1).ToList();
        }
    }
}
