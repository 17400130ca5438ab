/*
 * Holds static state and township lists and a customer record that every instance of the page
 * shares. The constructor's loading task fills them, and the state picker handler filters
 * TownshipUZ.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SellaLor.Util;
using SellaLor.Models;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Device = Xamarin.Forms.Device;
using Plugin.LatestVersion;


namespace SellaLor.Pages.User
{
    public partial class UserBasicInformation1 : ContentPage
    {
        public static CustomerModel CustomerModel = new CustomerModel();
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();
    }
}
