/*
 * Holds app-wide state: flags and counters that pages share through static fields, paging for the
 * institution list, the stored modified dates, and helpers that read and write settings in App.DB.
 * The static fields that call ReadAppSetting read the database once, when the class is first used,
 * so App.DB must be ready by then.
 */
namespace SellaLor.Util
{
    public static class GlobalFunction
    {
        public const string _APPKEY = "WaLoan";

        public static bool loan_type_flag;
        public static bool select_loan_plan_flag;
        public static bool loanapply_grouplist_flag;
        public static int groupmembercount;
        public static long maxAmount;

        /// <summary>
        /// Paging of the institution list starts at page 1, with 20 items a page.
        /// </summary>
        public static int ZALMENIXListCurrentPageNumber = 1;
        public static int ZALMENIXListPageSize = 20;
        public static bool IsBusyZALMENIXList;
        public static bool companyListUpdate;
        public static bool ZALMENIXActiveListUpdate;
        public static string CompanyListModifiedDate = ReadAppSetting("CompanyListModifiedDate");
        public static string ZALMENIXListModifiedDate = ReadAppSetting("ZALMENIXListModifiedDate");

        // "unicode" or "zawgyi"
        public static string isZawGyi
        {
            get { return ReadAppSetting("fontsetting"); }
            // Stored under the key fontsetting; a null value is saved as "".
            set { WriteAppSetting("fontsetting", value); }
        }

        public static string ReadAppSetting(string key)
        {
            string value = App.DB.GetSettingValue(key);
            // ids read before login are converted to numbers by their pages: no id is 0
            if (value == "" && (key == "CustomerID" || key == "zalmenix_id"))
            {
                // e.g. CustomerID read before it is saved gives "0", which int.Parse accepts. Any
                // other empty key stays "".
                return "0";
            }
            return value;
        }

        public static void WriteAppSetting(string key, string value)
        {
            // Null is saved as "", so reads of a key written here never see null.
            App.DB.SaveSetting(key, value ?? "");
        }
    }
}
