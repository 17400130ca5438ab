/*
 * Holds empty lookup lists of NRC, state and township models for this loan guarantor page. Because
 * they are static, each list is shared by every instance of the page and keeps its contents for
 * the life of the process.
 */
using SellaLor.Util;

using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using SellaLor.Models;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantorPage3 : ContentPage
    {
        /// <summary>
        /// Starts as an empty list rather than null, so code can enumerate it or add to it before
        /// any data is loaded.
        /// </summary>
        public static List<NrcModel> Nrc = new List<NrcModel>();

        public static List<StateModel> State = new List<StateModel>();

        /// <summary>
        /// Is a separate list from State, so replacing its contents leaves State unchanged.
        /// </summary>
        public static List<StateModel> CompanyState = new List<StateModel>();

        public static List<StateModel> FamilyGuarantorState = new List<StateModel>();

        public static List<TownshipModel> Township = new List<TownshipModel>();

        public static List<TownshipModel> CompanyTownship = new List<TownshipModel>();

        public static List<TownshipModel> FamilyGuarantorTownship = new List<TownshipModel>();

        /// <summary>
        /// Each UZ list is its own instance, distinct from the same-typed lists above.
        /// </summary>
        public static List<StateModel> GuarantorStateUZ = new List<StateModel>();

        public static List<TownshipModel> GuarantorTownshipUZ = new List<TownshipModel>();

        public static List<StateModel> CompanyStateUZ = new List<StateModel>();

        public static List<TownshipModel> CompanyTownshipUZ = new List<TownshipModel>();
    }
}
