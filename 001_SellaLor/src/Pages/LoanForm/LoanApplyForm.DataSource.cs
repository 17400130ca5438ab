/*
 * Keeps lookup data in static fields shared by every LoanApplyForm instance, and shows or hides a
 * no-internet banner based on the current Xamarin.Essentials connectivity state.
 */
using dotMorten.Xamarin.Forms;
using SellaLor.Models;
using SellaLor.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyForm : ContentPage
    {
        /// <summary>
        /// These fields are static, so their contents outlive any single page instance and every
        /// instance sees the same data.
        /// </summary>
        public static ObservableCollection<CompanyModel> _Company = new ObservableCollection<CompanyModel>();
        public static CustomerModel CustomerModel = new CustomerModel();

        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();

        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();

        public static bool _reLoadEligibleRuleList = false;
        private async void CheckNetworkConnection()
        {
            try
            {
                // Only NetworkAccess.Internet counts as online; any other value, including local
                // or constrained access, shows the banner.
                switch (Connectivity.NetworkAccess)
                {
                    case NetworkAccess.Internet:
                        this.lblNetwork.Text = "";
                        this.stkNetworkStatus.IsVisible = false;
                        break;
                    default:
                        this.lblNetwork.Text = "No Internet Connection...";
                        this.stkNetworkStatus.IsVisible = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, so the banner keeps whatever state it
                // had before the check.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
