/*
 * Declares the second guarantor page's state, text and photo fields and handles its pickers and
 * camera buttons. Each camera handler passes its Image and upload name to
 * GuarantorPicker.TakePhoto. When a photo comes back, the handler stores the path and base64 name
 * in one slot's pair of fields. The household button picks that slot from the current PageList
 * entry, and the picker handlers work as on the first guarantor page.
 */
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // What LoanApplyGuarantorPage2's pieces use and no piece declares: its state, its texts, and the picker handlers of its XAML.
    public partial class LoanApplyGuarantorPage2 : ContentPage
    {
        int PageNo;
        int loanType;
        bool gender;
        Loan_Rule LoanRuleData;
        LoanApplyGuarantorViewModel LoanApplyGuarantorViewModel;
        string imgBNKTestimonialName, imgBNKTestimonialPath, imgEmpCardBackName, imgEmpCardBackPath,
            imgEmpCardFrontName, imgEmpCardFrontPath, imgHouseHoldName, imgHouseHoldPath, imgNRCBackName,
            imgNRCBackPath, imgNRCFrontName, imgNRCFrontPath, imgNRCSelfieName, imgNRCSelfiePath, imgPayslipName,
            imgPayslipPath, imgQTestimonialName, imgQTestimonialPath;
        /// <summary>
        /// Static, so these texts are shared by every instance of this page: whatever one instance
        /// writes, the others read.
        /// </summary>
        static string Age, BNKTestimonialPhoto, BusinessOwner, CompanyName, CompanyPhone, CompanyType, Current, DOB,
            EmpCardBack, EmpCardFront, FatherName, Fill_1st_Guarantor_BNKTestimonial,
            Fill_1st_Guarantor_BusinessOwner, Fill_1st_Guarantor_CompanyName, Fill_1st_Guarantor_CompanyPhone,
            Fill_1st_Guarantor_CompanyType, Fill_1st_Guarantor_ECardBack, Fill_1st_Guarantor_ECardFront,
            Fill_1st_Guarantor_FatherName, Fill_1st_Guarantor_HouseHold, Fill_1st_Guarantor_HouseOwner,
            Fill_1st_Guarantor_NRCSelfie, Fill_1st_Guarantor_Name, Fill_1st_Guarantor_NrcBack,
            Fill_1st_Guarantor_NrcFront, Fill_1st_Guarantor_Payslip, Fill_1st_Guarantor_Phone,
            Fill_1st_Guarantor_RS, Fill_1st_Guarantor_Salary, Fill_1st_Guarantor_SpouseName,
            Fill_1st_Guarantor_Testimonial, Guarantor1, Guarantor2, HouseOwner,
            Invalid_1st_Guarantor_CompanyPhone, Invalid_1st_Guarantor_Phone, Invalid_PhoneNo, LiveProof, NRC,
            Name, NrcBack, NrcFront, NrcStatus, OK, Phone, Photo, PleaseFill, RS, SelectCorrectDOB,
            SelectCorrectGuarantorDOB, SpouseName, TestimonialPhoto, WaLoan, With_Guarantor1, Your, at, from,
            must_between, nrcTotalNo;

        /// <summary>
        /// With no state selected nothing changes; otherwise the township picker is limited to that
        /// state's stateid and enabled.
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
            // Index 0 filters on nrc_state 1, and a cleared picker (index -1) filters on 0.
            pickerNrcTownship.ItemsSource = Nrc.Where(x => x.nrc_state == pickerNrcState.SelectedIndex + 1).ToList();
        }

        /// <summary>
        /// PageList[PageNo].pagetype picks the slot: 1 fills the Q testimonial pair, 2 the BNK
        /// testimonial pair, and any other value the household pair. The type is read before the
        /// camera opens, and all three branches show the photo in imgHouseholdPhoto.
        /// </summary>
        async void btnHouseHoldCamera_Clicked(object sender, EventArgs e)
        {
            if (PageList[PageNo].pagetype == 1)
            {
                var photo = await GuarantorPicker.TakePhoto(imgHouseholdPhoto, PhotoName.GQTestimonialImage);
                // TakePhoto returns null when the camera is cancelled or throws, and then leaves
                // the Image unchanged. The earlier path and name stay as well, so a cancelled
                // retake keeps the last photo.
                if (photo != null) { imgQTestimonialPath = photo[0]; imgQTestimonialName = photo[1]; }
            }
            else if (PageList[PageNo].pagetype == 2)
            {
                var photo = await GuarantorPicker.TakePhoto(imgHouseholdPhoto, PhotoName.GQTestimonialImage);
                if (photo != null) { imgBNKTestimonialPath = photo[0]; imgBNKTestimonialName = photo[1]; }
            }
            else
            {
                var photo = await GuarantorPicker.TakePhoto(imgHouseholdPhoto, PhotoName.GHouseHoldImage);
                if (photo != null) { imgHouseHoldPath = photo[0]; imgHouseHoldName = photo[1]; }
            }
        }

        async void btnNRCFrontCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgNRCFrontPhoto, PhotoName.GNRCFrontImage);
            // The stored name is the base64 of the UTF-8 upload name followed by the photo's file
            // extension; for example, a path ending ".jpg" appends ".jpg" before encoding.
            if (photo != null) { imgNRCFrontPath = photo[0]; imgNRCFrontName = photo[1]; }
        }

        async void btnNRCBackCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgNRCBackPhoto, PhotoName.GNRCBackImage);
            if (photo != null) { imgNRCBackPath = photo[0]; imgNRCBackName = photo[1]; }
        }

        async void btnEmpCardFrontCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgEmpCardFrontPhoto, PhotoName.GECardFrontImage);
            if (photo != null) { imgEmpCardFrontPath = photo[0]; imgEmpCardFrontName = photo[1]; }
        }

        async void btnEmpCardBackCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgEmpCardBackPhoto, PhotoName.GECardBackImage);
            if (photo != null) { imgEmpCardBackPath = photo[0]; imgEmpCardBackName = photo[1]; }
        }

        async void btnPayslipCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgPayslipPhoto, PhotoName.GPayslipImage);
            if (photo != null) { imgPayslipPath = photo[0]; imgPayslipName = photo[1]; }
        }

        async void btnNRCSelfieCamera_Clicked(object sender, EventArgs e)
        {
            var photo = await GuarantorPicker.TakePhoto(imgNRCSelfiePhoto, PhotoName.SelcaNrcImage);
            if (photo != null) { imgNRCSelfiePath = photo[0]; imgNRCSelfieName = photo[1]; }
        }
    }
}
