using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using System.Net.Http;

#region Platform Specific

using SellaLor.Util;
using Plugin.Media.Abstractions;
using Plugin.Media;

#if __ANDROID__
using Application = Xamarin.Forms.Application;
using Activity = Android.App.Activity;
using Android.Content.PM;
using Plugin.CurrentActivity;
#endif
#if __IOS__

#endif

#endregion
namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyGuarantorPage2 : ContentPage
    {
        public static List<NrcModel> Nrc = new List<NrcModel>();
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> CompanyState = new List<StateModel>();
        public static List<StateModel> FamilyGuarantorState = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> CompanyTownship = new List<TownshipModel>();
        public static List<TownshipModel> FamilyGuarantorTownship = new List<TownshipModel>();
        public static List<StateModel> GuarantorStateUZ = new List<StateModel>();
        public static List<TownshipModel> GuarantorTownshipUZ = new List<TownshipModel>();
        public static List<StateModel> CompanyStateUZ = new List<StateModel>();
        public static List<TownshipModel> CompanyTownshipUZ = new List<TownshipModel>();
    }
}
