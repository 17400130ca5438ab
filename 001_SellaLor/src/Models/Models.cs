/*
 * Defines data models for phone and password status records, pending loan records, notifications,
 * settings, locations, NRC codes, QR data and user profiles. Most classes are plain property bags.
 * ZALMENIXPending, NotificationModel, SendAdditionalInfoListModel and UserProfileModel add
 * read-only getters that turn raw fields into display strings, visibility flags, colours or
 * images. The text getters read GlobalFunction.isZawGyi at read time and pass text through
 * Converter.Uni2ZG unless that value is "unicode". SettingModel and SearchLoanPlanModel carry
 * SQLite-net PrimaryKey attributes.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using SQLite;
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace SellaLor.Models
{
    /// <summary>
    /// Every field is a settable string except zalmenix_id, which is 64-bit, and StatusCode.
    /// Nothing in this class parses or validates the values.
    /// </summary>
    public class MFIotp
    {
        public string phone { get; set; }
        public string oldphone { get; set; }
        public string password { get; set; }
        public string status { get; set; }
        public string message { get; set; }
        public string IMEI { get; set; }
        public string RegisterStatus { get; set; }
        public string AccessToken { get; set; }
        public string CustomerID { get; set; }
        public Int64 zalmenix_id { get; set; }
        public string ischange { get; set; }
        public string isPhoneChange { get; set; }
        public string isForgetPassword { get; set; }
        public int StatusCode { get; set; }
        public string NRC { get; set; }

    }

    /// <summary>
    /// Mixes raw loan fields with preformatted string copies and computed getters. The numeric raw
    /// fields include loan_type, the amounts, dates and check statuses. The getters below read only
    /// loan_type, customer_groupid, the two decimal amounts, period, MemberType and GroupName.
    /// </summary>
    public class ZALMENIXPending
    {
        public System.Int32 status { get; set; }
        public string statuscheck { get; set; }
        public string statuscheckGPLoan { get; set; }
        public string boxviewColor { get; set; }
        public System.Int32 optionid { get; set; }
        public DateTime transaction_date { get; set; }
        public DateTime modifieddate { get; set; }
        public decimal request_loan_amount { get; set; }

        public string instalment_unit { get; set; }

        public int loan_type { get; set; }
        public string loan_type1 { get; set; }
        public string loan_name { get; set; }
        public string period { get; set; }
        public int frequency { get; set; }
        public int customerid { get; set; }
        public int customer_loanid { get; set; }
        public int customer_groupid { get; set; }
        public int personal_info_check_status_by_zalmenix { get; set; }
        public int income_info_check_status_by_zalmenix { get; set; }
        public int guarantor_info_check_status_by_zalmenix { get; set; }
        public string CustomerName { get; set; }
        public string CustomerNRC { get; set; }
        public string TransactionNo { get; set; }
        public DateTime CustomerDOB { get; set; }
        public int CustomerIsActive { get; set; }
        public int CustomerAccessStatus { get; set; }
        public string IM { get; set; }
        public string Icons { get; set; }
        public string IconsGPLoan { get; set; }
        public string PCheck { get; set; }
        public string ICheck { get; set; }
        public string GCheck { get; set; }

        public string FailMessage { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public int FailCount { get; set; }
        public string Companyname { get; set; }
        public string MFIID { get; set; }
        public string Amount { get; set; }

        public string AppliedDate { get; set; }
        public string AppliedAmount { get; set; }
        public string LoanPeriod { get; set; }
        public string LoanType { get; set; }
        public string LoanName { get; set; }
        public string Status { get; set; }
        public string StatusGPLoan { get; set; }
        public string LastModifiedDate { get; set; }
        public string ZALMENIXLoanID { get; set; }

        public int MemberType { get; set; }

        public string ZALMENIXGroupLoanTransactionNo { get; set; }
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public decimal approve_loan_amount { get; set; }
        /// <summary>
        /// Returns GroupName unchanged when isZawGyi is "unicode", otherwise its Uni2ZG conversion.
        /// An exception from that work is written to the console and the getter yields null. It
        /// also yields null when GroupName is null under "unicode".
        /// </summary>
        public string CustomerGroupName
        {
            get
            {
                try
                {
                    if (GlobalFunction.isZawGyi == "unicode")
                    {
                        return GroupName;
                    }
                    return Converter.Uni2ZG(GroupName);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return null;
                
            }
        }
        public int GroupLoanStatus { get; set; }
        public int MemberApproveStatus { get; set; }

        /// <summary>
        /// Appends the unit to the raw string without parsing it, so period "6" gives "6 Months"
        /// and a null period gives " Months".
        /// </summary>
        public string periodMonth
        {
            get
            {
                return period + " Months";
            }
        }
        public string requestAmountKyat
        {
            get
            {
                // Zero is shown as a dash instead of being formatted, because "#,#" renders zero
                // as an empty string.
                if (request_loan_amount == 0)
                {
                    return " -";
                }
                // The invariant culture keeps the comma as the group separator whatever the device
                // locale. Because "#,#" has no decimal places, 1500000 becomes "1,500,000 Ks" and
                // any fraction is rounded away.
                return request_loan_amount.ToString("#,#", CultureInfo.InvariantCulture) + " Ks";
            }
        }
        public string approvedAmountKyat
        {
            get
            {
                // Unlike requestAmountKyat, the zero case here keeps the currency suffix and gives
                // " - Ks".
                if (approve_loan_amount == 0)
                {
                    return " - Ks";
                }
                return approve_loan_amount.ToString("#,#", CultureInfo.InvariantCulture) + " Ks";
            }
        }
        /// <summary>
        /// True for any non-zero approved amount, including a negative one.
        /// </summary>
        public bool ApprovedAmountVisible
        {
            get
            {
                if (approve_loan_amount == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Codes 1 and 3 get a name only when customer_groupid is non-zero. For example, loan_type
        /// 1 with group id 0 matches no branch and returns an empty string, as do codes 5 and 6 and
        /// any code above 7.
        /// </summary>
        public string LoanTypeDisplay
        {
            get
            {
                if (loan_type == 0)
                {
                    return "Staff Loan";
                }
                else if (loan_type == 1 && customer_groupid != 0)
                {
                    return "Group Loan";
                }
                else if (loan_type == 2)
                {
                    return "SME Loan";
                }
                else if (loan_type == 3 && customer_groupid != 0)
                {
                    return "SME Group Loan";
                }
                else if (loan_type == 4)
                {
                    return "Good Citizen";
                }
                else if (loan_type == 7)
                {
                    return "Kyohtoke";
                }
                return "";
            }
        }
        /// <summary>
        /// Field initializers copy the resource text once, when each instance is created. If
        /// TextResources later returns different text, existing instances keep the old wording.
        /// </summary>
        public string Leader = TextResources.Leader;
        /// <summary>
        /// Member is filled from the Follower resource.
        /// </summary>
        public string Member = TextResources.Follower;
        public string MemberTypeDisplay
        {
            get
            {
                // MemberType 0 maps to the Follower text and 1 to the Leader text, each converted
                // under the same rule as CustomerGroupName. Any other value gives an empty string.
                // There is no try/catch here, so an exception from the conversion leaves the
                // getter.
                switch (MemberType)
                {
                    case 0:
                        if (GlobalFunction.isZawGyi == "unicode")
                        {
                            return Member;
                        }
                        return Converter.Uni2ZG(Member);
                    case 1:
                        if (GlobalFunction.isZawGyi == "unicode")
                        {
                            return Leader;
                        }
                        return Converter.Uni2ZG(Leader);
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// True only for loan_type 1 or 3 with a non-zero customer_groupid; every other case is
        /// false. The result therefore matches GroupStatusVisible case for case.
        /// </summary>
        public bool MTVisible
        {
            get
            {
                if (loan_type == 0)
                {
                    return false;
                }
                else if (loan_type == 1 && customer_groupid != 0)
                {
                   
                    return true;
                }
                else if (loan_type == 2)
                {
                    return false;
                }
                else if (loan_type == 3 && customer_groupid != 0)
                {
                    return true;
                }
                else if (loan_type == 4)
                {
                    return false;
                }
                else if (loan_type == 7)
                {
                    return false;
                }
                else 
                {
                    return false;
                }
            }
        }

        public bool GroupStatusVisible
        {
            get
            {
                if (loan_type == 0)
                {
                    return false;
                }
                else if (loan_type == 1 && customer_groupid != 0)
                {

                    return true;
                }
                else if (loan_type == 2)
                {
                    return false;
                }
                else if (loan_type == 3 && customer_groupid != 0)
                {
                    return true;
                }
                else if (loan_type == 4)
                {
                    return false;
                }
                else if (loan_type == 7)
                {
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True for codes 0, 2, 4 and 7, and false for 1 and 3 whatever the group id. A type 1 or
        /// type 3 loan with group id 0 therefore gets false from all three visibility flags, and
        /// every unlisted code does too.
        /// </summary>
        public bool IndividualStatusVisible
        {
            get
            {
                if (loan_type == 0)
                {
                    return true;
                }
                else if (loan_type == 1 && customer_groupid != 0)
                {

                    return false;
                }
                else if (loan_type == 2)
                {
                    return true;
                }
                else if (loan_type == 3 && customer_groupid != 0)
                {
                    return false;
                }
                else if (loan_type == 4)
                {
                    return true;
                }
                else if (loan_type == 7)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// False for a null or empty GroupName and true for anything else, including text made only
        /// of whitespace.
        /// </summary>
        public bool GroupNameVisible
        {
            get
            {
                if (string.IsNullOrEmpty(GroupName))
                {
                    return false;
                }

                return true;
            }
        }
    }
    /// <summary>
    /// The ids are 64-bit and notificationvalue may be null. The getters below derive a display
    /// time from modifieddate, converted text from notificationmessage and a colour from
    /// notificationtype.
    /// </summary>
    public class NotificationModel
    {
        public Int64 customer_notificationid { get; set; }
        public Int64 customerid { get; set; }
        public DateTime createddate { get; set; }
        public DateTime modifieddate { get; set; }
        public int status { get; set; }
        public Int64 customer_loanid { get; set; }
        public string TransactionNo { get; set; }
        public int notificationtype { get; set; }
        public int? notificationvalue { get; set; }
        public string notificationmessage { get; set; }
        public string notificationtitle { get; set; }

        public string check_datetime {
            get
            {
                // "Yesterday" is tested only for dates before today. A modifieddate later than
                // today skips both special cases and falls through to the full-date format.
                if (modifieddate.Date < DateTime.Now.Date)
                {
                    if (modifieddate.Date.Equals(DateTime.Now.Date.AddDays(-1)))
                    {
                        // These time formats use the current culture, so the AM/PM designator
                        // follows the device settings. For example, a 15:05 entry from the day
                        // before gives "Yesterday at 3:05 PM" under an English culture.
                        return "Yesterday at " + modifieddate.ToString("h:mm tt");
                    }
                }
                if (modifieddate.Date.Equals(DateTime.Now.Date))
                {
                    return "Today at " + modifieddate.ToString("h:mm tt");
                }
                else
                {
                    // Entries two or more days old show the day, abbreviated month, four-digit
                    // year and then the time, such as "9:30 AM" for a 09:30 entry.
                    return modifieddate.ToString("d MMM yyyy h:mm tt");
                }
            }
        }
        public string notification_message
        {
            get
            {
                // Follows the same rule as CustomerGroupName: the raw text under "unicode", Uni2ZG
                // output otherwise, and null after a logged exception.
                try
                {
                    if (GlobalFunction.isZawGyi == "unicode")
                    {
                        return notificationmessage;
                    }
                    return Converter.Uni2ZG(notificationmessage);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return null;
            }
        }
        public string boxviewColor
        {
            get
            {
                // Types 2 and 5 share one colour. Any type outside 1 to 5, including 0, gets the
                // fallback value at the end.
                if (notificationtype.Equals(1))
                {
                    return "#008000"; //Green
                }
                else if (notificationtype.Equals(2))
                {
                    return "#FF0000"; //RED
                }
                else if (notificationtype.Equals(3))
                {
                    return "#FFA500"; //ORANGE
                }
                else if (notificationtype.Equals(4))
                {
                    return "#A47DAA"; //PURPLE
                }
                else if (notificationtype.Equals(5))
                {
                    return "#FF0000"; //RED
                }
                return "#008047";
            }
        }
    }
    public class SettingModel
    {
        /// <summary>
        /// SQLite-net uses SettingName as the key, so the table holds one value per setting name.
        /// </summary>
        [PrimaryKey]
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
    public class SearchLoanPlanModel
    {
        /// <summary>
        /// LoanAmount is the key, so the table keeps at most one row per loan amount. The income,
        /// period and type values belong to that amount.
        /// </summary>
        [PrimaryKey]
        public Double LoanAmount { get; set; }
        public Double IncomeAmount { get; set; }
        public int LoanPeriod { get; set; }
        public int LoanType { get; set; }
    }
    public class StateModel
    {
        public Int64 stateid { get; set; }
        public string state_name { get; set; }
        public bool isactive { get; set; }
    }

    /// <summary>
    /// Carries state_name next to stateid, so a township row holds its state's name as well as its
    /// id.
    /// </summary>
    public class TownshipModel
    {
        public Int64 townshipid { get; set; }
        public string township_name { get; set; }
        public Int64 stateid { get; set; }
        public string state_name { get; set; }
    }

    /// <summary>
    /// Pairs a numeric state number with a township code string. This class holds no link from
    /// nrc_state to StateModel.stateid.
    /// </summary>
    public class NrcModel
    {
        public Int64 nrc_id { get; set; }
        public int nrc_state { get; set; }
        public string nrc_township_code { get; set; }
    }
    public class SendAdditionalInfoListModel
    {
        public int No { get; set; }
        public string ImagePath { get; set; }
        public string SendTitle { get; set; }
        public string SendDescription { get; set; }
        public string BackgroundColor { get; set; }
        /// <summary>
        /// ImagePath is passed to ImageSource.FromFile as a file name. If that call throws, the
        /// message is logged and an empty string is returned, which compiles only through an
        /// implicit conversion from string to ImageSource.
        /// </summary>
        public ImageSource SendImage
        {
            get
            {
                try
                {
                    return ImageSource.FromFile(ImagePath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return "";
                
            }
        }
    }
    public class QRCodeModel
    {
        public int zalmenix_id { get; set; }
        public string qrcode_data { get; set; }
    }
    public class UserProfileModel
    {
        public string Name { get; set; }
        public string NRC { get; set; }
        public string PhoneNo { get; set; }
        public string UserProfilePhotoName { get; set; }
        /// <summary>
        /// Expects a data-URI style value such as "data:image/png;base64,XXXX". The text after the
        /// first ';' is split on ',' and its second piece is Base64-decoded. A null name, a missing
        /// ';' or ',', or bad Base64 throws inside the try, is logged, and yields null.
        /// </summary>
        public ImageSource decodeProfileImage
        {
            get {
                try
                {
                    string imgBase64 = UserProfilePhotoName.Split(';')[1].Split(',')[1];
                    byte[] imageAsBytes = Convert.FromBase64String(imgBase64);
                    // The lambda captures the decoded bytes and builds a fresh MemoryStream each
                    // time it runs, so the image source can open the stream more than once.
                    return ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return null;
            }
        }
    }
}
