/*
 * File name stems for the photos the app uploads: the customer's profile, household and NRC
 * photos, the guarantor's household, NRC, employee card, payslip and testimonial photos, and the
 * payment receipt and additional information photos. Each stem is unique, so one customer's photos
 * of different kinds do not share a name.
 */
namespace SellaLor.Util
{
    // name of each uploaded photo, before its extension
    public static class PhotoName
    {
        public const string ProfileImage = "UserProfilePhoto";
        public const string HouseholdImage = "HouseholdPhoto";
        public const string FrontNrcImage = "FrontNrcPhoto";
        public const string BackNrcImage = "BackNrcPhoto";
        public const string SelcaNrcImage = "SelcaNrcPhoto";
        public const string GHouseHoldImage = "GuarantorHouseholdPhoto";
        public const string GNRCFrontImage = "GuarantorNrcFrontPhoto";
        public const string GNRCBackImage = "GuarantorNrcBackPhoto";
        public const string GECardFrontImage = "GuarantorEmpCardFrontPhoto";
        public const string GECardBackImage = "GuarantorEmpCardBackPhoto";
        public const string GPayslipImage = "GuarantorPayslipPhoto";
        public const string GQTestimonialImage = "GuarantorTestimonialPhoto";
        public const string PaymentReceiptImage = "PaymentReceiptPhoto";
        public const string AddInfoImage = "AdditionalInfoPhoto";
    }
}
