/*
 * Describes one loan option and derives display text and visibility flags from it. The logo getter
 * decodes icon_path as a data URI, and LoanType and the interest getters turn codes and rates into
 * labels. A group of Boolean getters reads min_amount, max_amount and the applicant counts to
 * decide which parts of the amount and member ranges to show. All derived values are recomputed on
 * each read.
 */
using System;
using Xamarin.Forms;
using SellaLor.Localization;
using System.IO;

namespace SellaLor.Models
{
    public class Loan_Option
    {
        public long optionid { get; set; }
        public long zalmenix_id { get; set; }
        public string loan_name { get; set; }
        public long loan_type { get; set; }
        public string period { get; set; }
        public string instalment_uint { get; set; }
        public int frequency { get; set; }
        public decimal max_amount { get; set; }
        public decimal min_amount { get; set; }
        public decimal interest_rate { get; set; }
        public Boolean interest_type { get; set; }
        public Boolean isactive { get; set; }
        public string zalmenix_name { get; set; }
        public Boolean interest_format { get; set; }
        public string icon_path { get; set; }
        public int? min_applicants { get; set; }
        public int? max_applicants { get; set; }
        public string loan_description { get; set; }
        /// <summary>
        /// Settable logo kept apart from ZALMENIXCompanyLogo, which is computed from icon_path
        /// instead.
        /// </summary>
        public ImageSource ZALMENIXLogo { get; set; }
        public ImageSource ZALMENIXCompanyLogo {
            get {
                try {
                    // Same data-URI split as elsewhere: the payload after the first ';' and then
                    // after the first ','. A null icon_path, a missing separator or bad base64
                    // falls to the catch.
                    String base64 = icon_path.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch(Exception ex) { Console.WriteLine(ex.Message); }
                // Returns the empty string on failure, which compiles only through the
                // Xamarin.Forms implicit string-to-ImageSource conversion, so callers get an
                // ImageSource object rather than null.
                return "";
            }
        }
        public string LoanType {
            get {
                // Compares the long loan_type against LoanType values cast to int. An unmatched
                // code falls out of the switch and, like a Staff match, yields "Staff".
                switch (loan_type) {
                    case (int)Models.LoanType.Staff: return "Staff"; 
                    case (int)Models.LoanType.Group: return "Group"; 
                    case (int)Models.LoanType.SME: return "SME"; 
                    case (int)Models.LoanType.SMEGroup: return "SME Group"; 
                    case (int)Models.LoanType.GoodCitizen: return "Good Citizen"; 
                }
                return "Staff";
            }
        }
        public string interestRateType {
            get {
                String Straight = TextResources.Straight;
                // A false interest_type gives the literal "Decline" and true gives
                // TextResources.Straight, so only the straight label comes from localized
                // resources.
                if (!interest_type)
                    return "Decline";
                else return Straight;
            }
        }
        public string interestFormat { 
            get {
                if (interest_format)
                    return "Interest(P.M)";
                else return "Interest(P.A)";
            } 
        }
        /// <summary>
        /// Appends the suffix to the decimal's ToString, which keeps its stored scale and uses the
        /// current culture: interest_rate 2.50 with interest_format true gives "2.50% (P.M)".
        /// </summary>
        public string interestRateFormat {
            get {
                if (interest_format)
                    return interest_rate.ToString() + "% (P.M)";
                else return interest_rate.ToString() + "% (P.A)";
            }
        }

        /// <summary>
        /// minimum_show and maximum_show are each true when their own amount is non-zero.
        /// </summary>
        public Boolean minimum_show {
            get {
                if (min_amount == (decimal)0.0m)
                    return false;
                else return true;
            }
        }
        public Boolean maximum_show {
            get {
                if (max_amount == (decimal)0.0m)
                    return false;
                else return true;
            }
        }
        /// <summary>
        /// to_show, kyat_show and hide_range_amount all compute the same thing: true unless both
        /// amounts are zero, so hide_range_amount is also true whenever either amount is non-zero.
        /// </summary>
        public Boolean to_show {
            get {
                if (min_amount == (decimal)0.0m && max_amount == (decimal)0.0m)
                    return false;
                else return true;
            }
        }
        /// <summary>
        /// min_amount_is and max_amount_is flag a one-sided range. Example: min 0 and max 500000
        /// gives max_amount_is true, min_amount_is false and to_show true; with both non-zero, both
        /// flags are false.
        /// </summary>
        public Boolean min_amount_is {
            get {
                if (max_amount == (decimal)0.0m && min_amount != (decimal)0.0m)
                    return true;
                else
                    return false;
            }
        }
        public Boolean max_amount_is {
            get {
                if (min_amount == (decimal)0.0m && max_amount != (decimal)0.0m)
                    return true;
                else
                    return false;
            }
        }
        public Boolean kyat_show {
            get {
                if (min_amount != (decimal)0.0m || max_amount != (decimal)0.0m)
                    return true;
                else
                    return false;
            }
        }
        public Boolean hide_range_amount {
            get {
                if (min_amount == (decimal)0.0m && max_amount == (decimal)0.0m)
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// True only when both applicant bounds have values; a missing bound on either side makes
        /// it false.
        /// </summary>
        public Boolean hide_members {
            get {
                if (!(min_applicants.HasValue && max_applicants.HasValue))
                    return false;
                else
                    return true;
            }
        }
        public Boolean hide_min_members {
            get {
                // Uses lifted nullable equality: equal counts such as 5 and 5, or both null, give
                // false; 3 and 10, or one null and one set, give true.
                if (min_applicants == max_applicants)
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// Always the fixed text "3,6,9,12"; it does not read the period property.
        /// </summary>
        public string period_st {
            get {
                return "3,6,9,12";
            }
        }
    }
}
