/*
 * Carries one customer's membership in a customer group, along with group-level counts, loan-plan
 * details and base64 photos, and turns that raw data into values a bound view can show. The photo
 * getters decode data-URI style strings into stream-backed ImageSource objects. The label getters
 * pick a localized resource and pass it through Converters.Converter.Uni2ZG unless
 * Util.GlobalFunction.isZawGyi is "unicode". The flag getters derive which action applies from
 * type and islocked. Getters that parse or convert text catch their own exceptions, log the
 * message to the console and return a fallback instead of throwing.
 */
using System;
using System.IO;
using Xamarin.Forms;
using SellaLor.ViewModels;

namespace SellaLor.Models
{
    /// <summary>
    /// Derives from BindableBase so that IsSelected can call OnPropertyChanged; every other
    /// property here is a plain auto-property or a computed getter that raises no notification of
    /// its own.
    /// </summary>
    public class CustomerGroupMemberModel : BindableBase
    {
        public long group_memberid { get; set; }
        public long customer_groupid { get; set; }
        public long customerid { get; set; }
        /// <summary>
        /// True marks a leader and false a follower; typeName, typeColor, reverse_type,
        /// chooseloanplan and loanapply are all derived from this flag.
        /// </summary>
        public Boolean type { get; set; }
        public int status { get; set; }
        public string reason { get; set; }
        public DateTime? create_date { get; set; }
        public DateTime? last_modified_date { get; set; }
        public Boolean isactive { get; set; }
        public int no_of_member { get; set; }
        public int no_of_pending { get; set; }
        public int no_of_loan { get; set; }
        public string customer_group_name { get; set; }
        public int passcode { get; set; }
        public string groupid { get; set; }
        public long mfiid { get; set; }
        public string mfiname { get; set; }
        public int no_of_zalmenix_loan { get; set; }
        public bool leader_loan_approve_status { get; set; }
        public bool islocked { get; set; }
        public string member_name { get; set; }
        public string member_phoneno { get; set; }
        public string member_nrc { get; set; }
        public long loanplanid { get; set; }
        public string selected_loan_plan { get; set; }
        public string member_photo { get; set; }
        public string GroupPhoto { get; set; }
        public int group_loan_type { get; set; }
        public int used_member_guarantor_count { get; set; }
        public bool isChecked { get; set; }
        public bool isBoxCheck { get; set; }
        /// <summary>
        /// Private backing store for IsSelected; the public setter compares against it before
        /// assigning.
        /// </summary>
        bool isSelected { get; set; }
        public bool IsSelected {
            get => isSelected;
            set {
                // Notifies only on a real change, so assigning the same value twice raises a
                // single PropertyChanged.
                if(isSelected != value) {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        public int period { get; set; }

        /// <summary>
        /// Decodes GroupPhoto on every read; nothing is cached, so each binding pass repeats the
        /// base64 work.
        /// </summary>
        public ImageSource groupPhoto {
            get {
                try {
                    // Expects a data-URI shaped string: for "data:image/png;base64,PAYLOAD" the
                    // split on ';' gives "base64,PAYLOAD" at index 1, and the split on ',' gives
                    // "PAYLOAD". A null GroupPhoto, a missing ';' or ',' or invalid base64 throws
                    // and lands in the catch below.
                    String base64 = GroupPhoto.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    // The factory opens a fresh MemoryStream over the one decoded array each time
                    // it is invoked, so the image source can be read more than once.
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch(Exception ex) { Console.WriteLine(ex.Message); }
                // Reached only after an exception has been logged.
                return null;
            }
        }
        /// <summary>
        /// Same decoding and failure rules as groupPhoto, applied to member_photo.
        /// </summary>
        public ImageSource Member_Photo {
            get {
                try {
                    String base64 = member_photo.Split(';')[1].Split(',')[1];
                    Byte[] bytes = System.Convert.FromBase64String(base64);
                    return ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        /// <summary>
        /// Picks the Leader or Follower resource text from type. It returns that text unchanged
        /// when Util.GlobalFunction.isZawGyi is "unicode" and otherwise passes it through
        /// Converters.Converter.Uni2ZG; any exception yields an empty string.
        /// </summary>
        public string typeName {
            get {
                try {
                    String name = "";
                    if (type)
                        name = Localization.TextResources.Leader;
                    else
                        name = Localization.TextResources.Follower;
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return name;
                    else
                        return Converters.Converter.Uni2ZG(name);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
        /// <summary>
        /// Color name keyed on type: false gives "Orange", true gives "Green".
        /// </summary>
        public string typeColor {
            get {
                if (!type)
                    return "Orange";
                else
                    return "Green";
            }
        }
        /// <summary>
        /// Always the negation of type.
        /// </summary>
        public Boolean reverse_type {
            get {
                if (!type)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// True only for a leader (type true) whose group is not locked.
        /// </summary>
        public Boolean chooseloanplan {
            get {
                if (type) {
                    if (!islocked)
                        return true;
                    else return false;
                } else return false;
            }
        }
        /// <summary>
        /// Exact complement of chooseloanplan: followers always get true, and leaders get true only
        /// once islocked is set. Example: type true with islocked false gives chooseloanplan true
        /// and loanapply false; setting islocked to true flips both.
        /// </summary>
        public Boolean loanapply {
            get {
                if (!type) return true;
                else {
                    if (islocked) return true;
                    else return false;
                }
            }
        }
        /// <summary>
        /// The four btn getters share one pattern: a fixed localized resource, passed through
        /// Uni2ZG unless the setting is "unicode", with an empty string on failure.
        /// </summary>
        public string btnMembers {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return Localization.TextResources.Members ;
                    else
                        return Converters.Converter.Uni2ZG(Localization.TextResources.Members );
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
        public string btnChooseLoan {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return Localization.TextResources.Choose_Loan;
                    else
                        return Converters.Converter.Uni2ZG(Localization.TextResources.Choose_Loan);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
        public string btnGroupPhoto {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return Localization.TextResources.Group_Photo;  
                    else
                        return Converters.Converter.Uni2ZG(Localization.TextResources.Group_Photo);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
        public string btnLoanApply {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return Localization.TextResources.Loan_Apply;
                    else
                        return Converters.Converter.Uni2ZG(Localization.TextResources.Loan_Apply);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return "";
            }
        }
        /// <summary>
        /// Unlike the button labels, this getter and the next two return null on failure. A null
        /// mfiname in unicode mode is also returned as null directly.
        /// </summary>
        public string ZALMENIXName {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return mfiname;
                    else
                        return Converters.Converter.Uni2ZG(mfiname);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        public string LoanPlan {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return selected_loan_plan;
                    else
                        return Converters.Converter.Uni2ZG(selected_loan_plan);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        public string GroupName {
            get {
                try {
                    if (Util.GlobalFunction.isZawGyi == "unicode")
                        return customer_group_name;
                    else
                        return Converters.Converter.Uni2ZG(customer_group_name);
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                return null;
            }
        }
        /// <summary>
        /// Replaces the first three characters of member_phoneno with "09": "xyz4567" becomes
        /// "094567", and a value of exactly three characters becomes just "09".
        /// </summary>
        public string PhoneNo {
            get {
                try {
                    return "09" + member_phoneno.Substring(3);
                }
                catch (Exception ex) {
                    Console.WriteLine(ex.Message);
                }
                // Fallback for a null number or one shorter than three characters, where Substring
                // throws; the raw value, possibly null, is returned.
                return member_phoneno;
            }
        }
    }
}
