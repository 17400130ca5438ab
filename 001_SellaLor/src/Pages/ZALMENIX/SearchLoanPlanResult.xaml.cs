/*
 * Shows a list of loan options supplied by the caller, flags missing internet access when the page
 * is built, and sets the title in Unicode or Zawgyi form depending on a global setting. On each
 * appearance the list is bound to the list view. Selecting or tapping an item goes through
 * App.ExecuteIfConnected, fetches that option's loan rule from a dependency service and pushes a
 * ZALMENIXLoanRule page. The list view stays disabled during each fetch and is re-enabled
 * afterwards, since exceptions are caught and logged.
 */
using System;
using System.Collections.ObjectModel;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels;
using SellaLor.ViewModels.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchLoanPlanResult : ContentPage
	{
		SearchLoanPlanListViewModel SearchLoanPlanListViewModel;
		IMFIDetail_LoanRuleService IMFIDetail_LoanRuleService;

		public ObservableCollection<Loan_Option> _LoanPlan = new ObservableCollection<Loan_Option>();

        string isZawGyi = GlobalFunction.isZawGyi;

		public SearchLoanPlanResult(ObservableCollection<Loan_Option> listItem)
		{
			InitializeComponent();

			IMFIDetail_LoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();

			// The view model gets this page, and the same instance becomes the binding context.
			this.BindingContext = SearchLoanPlanListViewModel = new SearchLoanPlanListViewModel(this);

			// Connectivity is checked only here, so the banner keeps its first state while the
			// page stays open.
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				lblNetwork.Text = "";
				stkNetworkStatus.IsVisible = false;
			}
			else
			{
				lblNetwork.Text = "No Internet Connection...";
				stkNetworkStatus.IsVisible = true;
			}

			// The caller's collection replaces the empty one created at the field.
			_LoanPlan = listItem;

			// Any value other than "unicode" leads to the Zawgyi-converted title.
			if (isZawGyi == "unicode")
			{
				Title = TextResources.Loan_Search_Page_Title;
			}
			else
			{
				Title = Converter.Uni2ZG(TextResources.Loan_Search_Page_Title);
			}

		}
       
		void ContentPage_Appearing(object sender, EventArgs e)
		{
			OnAppearing();
			// The items source is assigned on each appearance rather than in the constructor.
			loanlist.ItemsSource = _LoanPlan;
		}

		async void TapGestureRecognizer_Tapped(object sender, SelectedItemChangedEventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			 {
				 loanlist.IsEnabled = false;
				 try
				 {
					 var item = e.SelectedItem as Loan_Option;
					 if (item != null)
					 {
						 var lr = await this.IMFIDetail_LoanRuleService.GetLoanRule(item);
						 await Navigation.PushAsync(new ZALMENIXLoanRule(lr, item, null));
					 }
					 // Clearing the selection lets the same item be chosen again, and a null
					 // selected item is skipped by the check above.
					 this.loanlist.SelectedItem = null;
				 }
				 catch (Exception ex)
				 {
					 System.Console.WriteLine(ex.Message);
				 }
				 loanlist.IsEnabled = true;
			 });
		}

		/// <summary>
		/// Same flow as the handler above, but the item comes from ItemTappedEventArgs.
		/// </summary>
		async void TapGestureRecognizer_Tapped1(object sender, ItemTappedEventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			{
				loanlist.IsEnabled = false;
				try
				{
					var item = e.Item as Loan_Option;
					if (item != null)
					{
						var lr = await this.IMFIDetail_LoanRuleService.GetLoanRule(item);
						await Navigation.PushAsync(new ZALMENIXLoanRule(lr, item, null));
					}
					this.loanlist.SelectedItem = null;
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex.Message);
				}
				loanlist.IsEnabled = true;
			});
		}

	}
}
