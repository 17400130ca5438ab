/*
 * Holds the lookup lists that the guarantor page fills from the local database or its view model.
 * Because the fields are static, every instance of the page shares them and they stay filled after
 * the page is gone.
 */
using SellaLor.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoanApplyGuarantor : ContentPage
	{
		#region DataSource
		public static List<NrcModel> Nrc = new List<NrcModel>();
		public static List<StateModel> State = new List<StateModel>();
		public static List<StateModel> CompanyState = new List<StateModel>();
		public static List<StateModel> FamilyGuarantorState = new List<StateModel>();
		public static List<TownshipModel> Township = new List<TownshipModel>();
		public static List<TownshipModel> CompanyTownship = new List<TownshipModel>();
		public static List<TownshipModel> FamilyGuarantorTownship = new List<TownshipModel>();

		/// <summary>
		/// The UZ lists are what the state pickers display: the loaded lists themselves in Unicode
		/// mode, or the same items with their names converted to Zawgyi.
		/// </summary>
		public static List<StateModel> GuarantorStateUZ = new List<StateModel>();
		public static List<TownshipModel> GuarantorTownshipUZ = new List<TownshipModel>();
		public static List<StateModel> CompanyStateUZ = new List<StateModel>();
		public static List<TownshipModel> CompanyTownshipUZ = new List<TownshipModel>();
		#endregion

	}
}
