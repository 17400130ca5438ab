using SellaLor.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // What SMELoan's pieces use and no piece declares; the customer is the one they load into LoanApplyForm.CustomerModel.
    public partial class SMELoan : ContentPage
    {
        public static bool _reLoadEligibleRuleList = false;
        /// <summary>
        /// Expression-bodied, so every read returns LoanApplyForm.CustomerModel as it is at that
        /// moment, including after it is replaced.
        /// </summary>
        static CustomerModel CustomerModel => LoanApplyForm.CustomerModel;
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();
    }
}
