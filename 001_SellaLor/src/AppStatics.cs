/*
 * Gives the whole app one set of static values on App and reads named styles out of the
 * application's resource dictionary. Each style property calls AppStyle on every read instead of
 * caching, so it returns whatever App.xaml's resources hold at that moment. It only works once
 * Application.Current exists and its resources are loaded.
 */
using System.Collections.Generic;
using SellaLor.Models;
using Xamarin.Forms;

namespace SellaLor
{
    // values pages, services and the Android head hand each other through App
    public partial class App
    {
        public static string _DEVICE_ID = "";
        public static string _NOTI_TOKEN = "";
        public static string _PAGE = "";
        public static string _MFILOAN_ID = "";
        /// <summary>
        /// Unlike the string fields above, which start empty, this one starts null.
        /// </summary>
        public static string ImageLocation;
        /// <summary>
        /// One list object shared by every reader; code that replaces it rather than clearing it
        /// leaves older references on the previous list.
        /// </summary>
        public static List<CustomerGroupMemberModel> CustomerGroupMemberIDList = new List<CustomerGroupMemberModel>();

        // styles of the pages built in code, kept in App.xaml
        public static Style ListViewStyle => AppStyle("ListViewStyle");
        public static Style LoanTitleStyle => AppStyle("LoanTitleStyle");
        public static Style LoanPlanCountStyle => AppStyle("LoanPlanCountStyle");
        public static Style SeeAllStyle => AppStyle("SeeAllStyle");
        public static Style SeeAllIconStyle => AppStyle("SeeAllIconStyle");
        public static Style DescriptionStyle => AppStyle("DescriptionStyle");
        public static Style CollectionViewHStyle => AppStyle("CollectionViewHStyle");
        public static Style CollectionViewLoanPlanStyle => AppStyle("CollectionViewLoanPlanStyle");
        public static Style LabelEmptyStyle => AppStyle("LabelEmptyStyle");
        public static Style ZALMENIXLogoStyle => AppStyle("ZALMENIXLogoStyle");
        public static Style NoOfPlansBranchesStyle => AppStyle("NoOfPlansBranchesStyle");
        public static Style LabelOfPlansBranchesStyle => AppStyle("LabelOfPlansBranchesStyle");
        public static Style ZALMENIXNameStyle => AppStyle("ZALMENIXNameStyle");
        public static Style FrameStyle => AppStyle("FrameStyle");
        public static Style FrameLoanPlanStyle => AppStyle("FrameLoanPlanStyle");
        public static Style AvatarBorderStyle => AppStyle("AvatarBorderStyle");
        public static Style SeperatorStyle => AppStyle("SeperatorStyle");
        public static Style LoanAmountLabelStyle => AppStyle("LoanAmountLabelStyle");

        static Style AppStyle(string key)
        {
            // A key absent from Resources makes the indexer throw, and a resource that is not a
            // Style makes the cast throw, so a renamed key in App.xaml fails at the first read
            // rather than giving null.
            return (Style)Current.Resources[key];
        }
    }
}
