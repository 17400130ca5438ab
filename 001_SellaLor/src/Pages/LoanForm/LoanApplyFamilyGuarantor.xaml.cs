/*
 * Holds static lists of NRC, state and township models for the loan family guarantor page.
 * Separate state and township lists are kept for company, family guarantor and UZ entries.
 */
using SellaLor.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyFamilyGuarantor : ContentPage
    {
        /// <summary>
        /// These static fields start empty and are shared by every instance of this page for the
        /// app's lifetime, so their contents persist when the page is recreated.
        /// </summary>
        public static List<NrcModel> Nrc = new List<NrcModel>();
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> CompanyState = new List<StateModel>();
        public static List<StateModel> FamilyGuarantorState = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> CompanyTownship = new List<TownshipModel>();
        public static List<TownshipModel> FamilyGuarantorTownship = new List<TownshipModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();
    }
}
