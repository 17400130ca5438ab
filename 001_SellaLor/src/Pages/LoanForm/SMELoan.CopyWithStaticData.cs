/*
 * Controls the employment section and two input handlers for the SMELoan page. The employment
 * section is shown only when the stored loan type is not CL. While that section is visible, editor
 * text is checked against letter-only, digit-plus-symbol and amount patterns and is rewritten with
 * regular-expression replacements. Choosing a state rebuilds the township picker from
 * ZALMENIXStaticData.Township; clearing the state empties the township picker.
 */
using SellaLor.Database;
using SellaLor.Models;
using SellaLor.Statics;
using SellaLor.Util;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SMELoan : ContentPage
	{
		/// <summary>
		/// Only loads the XAML; the shared data, localization and async loading done by the JObject
		/// constructor do not run through this one.
		/// </summary>
		public SMELoan ()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			// Rechecked each time the page appears, so it overrides any visibility set earlier.
			stackEmp.IsVisible = ZALMENIXStaticData.LoanInfo.loan_type_name != Constants.LoanType.CL;
		}

		private void Editor_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Edits are left untouched while the employment section is hidden.
			if (stackEmp.IsVisible)
			{
				var searchText = e.NewTextValue;
				// Traced by example: "abc" takes the first branch and stays "abc"; "12#" takes the
				// second branch; "1500.5" (at most nine integer digits and two decimals) takes the
				// third branch, which alone calls Validate after the replacement.
				if (Regex.IsMatch(searchText, "^[a-zA-Z]+$"))
				{
					((Editor)sender).Text = Regex.Replace(((Editor)sender).Text, "[^a-zA-Z]", "");
				}
				else if (Regex.IsMatch(searchText, @"^(?=.*?[0-9])(?=.*?[#?!@$%^&*-])"))
				{
					((Editor)sender).Text = Regex.Replace(((Editor)sender).Text, @"^\d{1,9}(\.\d{0,2})?$", "");
				}
				else if (Regex.IsMatch(searchText, @"^\d{1,9}(\.\d{0,2})?$"))
				{
					((Editor)sender).Text = Regex.Replace(((Editor)sender).Text, @"^\d{1,9}(\.\d{0,2})?$", "");
					Validate();
				}
				else
				{
					((Editor)sender).Text = Regex.Replace(((Editor)sender).Text, @"^\d{1,9}(\.\d{0,2})?$", "");
				}
			}
		}

		#region Select Picker

		void OnPickerCityStateSelectedIndexChanged(object sender, EventArgs e)
		{
			var picker = (Picker)sender;
			// SelectedIndex -1 means the state was cleared, so the township selection and items
			// are dropped as well.
			if (picker.SelectedIndex == -1)
			{
				pickerTownship.SelectedIndex = -1;
				pickerTownship.SelectedItem = null;
				pickerTownship.ItemsSource = null;
			}
			else
			{
				var cityVM = picker.SelectedItem as StateVM;
				// With State_ID 5, only townships whose State_ID is 5 are copied into TownshipVM
				// rows.
				var township = ZALMENIXStaticData.Township.FindAll(x => x.State_ID == cityVM.State_ID);
				var townshipVM = new List<TownshipVM>();
				foreach (var item in township)
				{
					townshipVM.Add(new TownshipVM
					{
						State_ID = item.State_ID,
						Township_ID = item.Township_ID,
						township_name = item.Township_Name
					});
				}
				pickerTownship.ItemsSource = townshipVM;
			}
		}

		#endregion
	}
}
