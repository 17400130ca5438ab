/*
 * Part of a XAML-compiled loan form page that holds static lists of NRC, state and township
 * models. Because the lists are static, every instance of the page shares them, and each starts
 * out empty.
 */
using SellaLor.Models;
using SellaLor.Util;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyFamilyGuarantorPage3 : ContentPage
    {
        #region nrc dropdown variables
        /// <summary>
        /// Static fields live for the whole app domain, so anything added here stays when the page
        /// is recreated.
        /// </summary>
        public static List<NrcModel> Nrc = new List<NrcModel>(); 
        public static List<StateModel> State = new List<StateModel>();
        /// <summary>
        /// Company and family guarantor get their own state and township lists, so filling one does
        /// not change the others.
        /// </summary>
        public static List<StateModel> CompanyState = new List<StateModel>();
        public static List<StateModel> FamilyGuarantorState = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> CompanyTownship = new List<TownshipModel>();
        public static List<TownshipModel> FamilyGuarantorTownship = new List<TownshipModel>();

        /// <summary>
        /// The UZ state and township lists are a separate pair, apart from the lists above.
        /// </summary>
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();
        #endregion

    }
}
