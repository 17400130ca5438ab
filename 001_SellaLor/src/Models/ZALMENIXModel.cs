/*
 * Stores a record keyed by zalmenix_id in a SQLite table and derives display values from it.
 * ZALMENIXLogo decodes icon_path as a data URI. ZALMENIXName passes company_name through
 * Converters.Converter.Uni2ZG unless Util.GlobalFunction.isZawGyi is "unicode". str_no_of_branch
 * picks a singular or plural word from no_of_branch.
 */
using System;
using SQLite;
using Xamarin.Forms;
using System.IO;

namespace SellaLor.Models
{
    public class ZALMENIXModel
    {
        /// <summary>
        /// sqlite-net primary key, so a table holds at most one row per zalmenix_id.
        /// </summary>
        [PrimaryKey]
        public long zalmenix_id { get; set; }
        public string register_name { get; set; }
        public string company_name { get; set; }
        public string loginname { get; set; }
        public string license { get; set; }
        public string facebookurl { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string aboutus { get; set; }
        public string saving_description { get; set; }
        public decimal service_fees_rate { get; set; }
        public decimal social_fees_rate { get; set; }
        public decimal saving_fees_rate { get; set; }
        public decimal fine_per_month { get; set; }
        public Boolean interest_type { get; set; }
        public Boolean isactive { get; set; }
        public string icon_path { get; set; }
        public int min_age { get; set; }
        public int max_age { get; set; }
        public ImageSource ZALMENIXLogo {
            get {
                try {
                    // Takes the payload after the first ';' and then after the first ','; a null
                    // icon_path, a missing separator or invalid base64 throws into the catch.
                    String base64 = icon_path.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch(Exception ex) { Console.WriteLine(ex.Message); }
                // On failure, the logged exception is followed by an empty string, turned into an
                // ImageSource through the implicit string conversion.
                return "";
            }
        } 
        public string business_type { get; set; }
        public string website_link { get; set; }
        public decimal no_of_loan_plan { get; set; }
        public decimal no_of_loan_plan_0 { get; set; }
        public decimal no_of_loan_plan_1 { get; set; }
        public decimal no_of_loan_plan_2 { get; set; }
        public decimal no_of_loan_plan_3 { get; set; }
        public decimal no_of_branch { get; set; }
        public decimal no_of_zalmenix_group_loan { get; set; }
        public decimal no_of_zalmenix_individual_loan { get; set; }
        public decimal no_of_commingsoon { get; set; }
        public int order { get; set; }
        /// <summary>
        /// Returns null if the conversion throws; a null company_name in unicode mode also comes
        /// back as null directly.
        /// </summary>
        public string ZALMENIXName {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return company_name;
                    else
                        return Converters.Converter.Uni2ZG(company_name);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        /// <summary>
        /// Settable, unlike str_no_of_branch, so its text is assigned rather than derived from
        /// no_of_loan_plan.
        /// </summary>
        public string str_no_of_loan_plan { get; set; }
        public string str_no_of_branch {
            get {
                try {
                    // Any value up to 1, including 0 and negatives, gives "Branch"; 2, or a
                    // fractional 1.5, gives "Branches". The word is English and is not passed
                    // through Uni2ZG.
                    if (no_of_branch <= 1)
                        return "Branch";
                    else return "Branches";
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
    }
}
