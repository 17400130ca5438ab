/*
 * Adds to the family member info page a static list of NrcModel entries that every instance of the
 * page shares.
 */
using SellaLor.Models;
using SellaLor.Util;
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMemberInfoPage : ContentPage
    {
        /// <summary>
        /// Starts empty, and it is not readonly, so any code can reassign it as well as add to it.
        /// </summary>
        public static List<NrcModel> Nrc = new List<NrcModel>();
    }
}
