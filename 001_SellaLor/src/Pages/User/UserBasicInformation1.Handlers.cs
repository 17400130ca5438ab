/*
 * Backs the first basic-information page. The Next handler checks the form fields in a fixed
 * order, writes them into the shared UserInfo JSON object, attaches that to objAllInfo and opens
 * UserBasicInformation2 with the same objAllInfo, PageList and PageNo. The other handlers keep the
 * view model, the gender flag and the spouse field in step with the picker and tap input that Next
 * later reads.
 */
namespace SellaLor.Pages.User
{
	using global::System;
	using global::System.Threading.Tasks;
	using global::Newtonsoft.Json.Linq;
	using global::Xamarin.Forms;
	using global::SellaLor.Converters;
	using global::SellaLor.Util;
	
	
	public partial class UserBasicInformation1 : global::Xamarin.Forms.ContentPage
	{
		
		private async void btnNext_Clicked(object sender, EventArgs e)
		{
			try
			{
				// The whole check-and-save body runs through App.ExecuteIfConnected. lblNext is
				// disabled while it runs and re-enabled at the end, and the catch re-enables it if
				// anything throws.
				await App.ExecuteIfConnected(new Func<Task>(async () =>
				{
					lblNext.IsEnabled = false;
					int age = DateOfBirthValidating.CalculateAge(dpkDateOfBirth.Date);
					string message = null;

					// Because this is one else-if chain, only the first failing check sets
					// message, so the user sees one problem at a time, in this order.
					if (string.IsNullOrEmpty(txtFatherName.Text?.Trim()))
						message = Your + lblFatherName.Text + Please_fill;
					else if (UserBasicInfoViewModel.SelectedMaritalStatusIndex == -1)
						message = Your + lblMaritalStatus.Text + Please_fill;
					else if (string.IsNullOrEmpty(txtEmail.Text?.Trim()))
						message = Your + lblEmail.Text + Please_fill;
					else if (dpkDateOfBirth.Date == DateTime.Now.Date)
						message = Your + lblDOB.Text + Please_fill;
					else if (age < LoanRuleData.min_age || age > LoanRuleData.max_age)
						message = DOB + at + " " + Age + " " + LoanRuleData.min_age.ToString() + " " + from + " " + LoanRuleData.max_age.ToString() + " " + must_between;
					else if (UserBasicInfoViewModel.SelectedHighestEduIndex == -1)
						message = Your + lblHighestEdu.Text + Please_fill;
					else if (UserBasicInfoViewModel.SelectedState == null)
						message = Your + Current + pickerState.Title + Please_fill;
					else if (UserBasicInfoViewModel.SelectedTownship == null)
						message = Your + Current + pickerTownship.Title + Please_fill;
					else if (string.IsNullOrEmpty(txtAddress.Text?.Trim()))
						message = Your + Current + txtAddress.Placeholder + Please_fill;
					else if (imgHouseHoldPath == null && !flag)
						message = Your + lblHouseholdList.Text + Photo + Please_fill;

					if (message != null)
					{
						await DisplayAlert(Waloan, message, OK);
					}
					else
					{
						// Replaces an existing key and adds a missing one, so a repeated run
						// overwrites earlier values instead of adding the same key twice, which
						// JObject.Add rejects.
						void SetUserInfo(string key, JToken value)
						{
							if (UserInfo[key] == null)
								UserInfo.Add(key, value);
							else
								UserInfo[key] = value;
						}

						bool isUnicode = isZawGyi == "unicode";
						// Free-text fields go through Converter.ZG2Uni unless isZawGyi equals
						// "unicode". IDs, indexes and picker names are stored as they are, except
						// inside Address.
						Func<string, string> toUnicode = text => isUnicode ? text : Converter.ZG2Uni(text);

						string stateName = UserBasicInfoViewModel.SelectedState.state_name.ToString();
						string townshipName = UserBasicInfoViewModel.SelectedTownship.township_name.ToString();

						SetUserInfo("Phone", phoneno);
						SetUserInfo("Period", LoanRuleData.loan_type_maturity);
						SetUserInfo("CustomerId", customerId);
						SetUserInfo("HouseholdPhotoPath", imgHouseHoldPath);
						SetUserInfo("HouseholdPhotoName", imgHouseHoldName);
						SetUserInfo("Gender", gender);
						// Stores the date as text in day-month-year form, such as "05-Mar-1990".
						SetUserInfo("DOB", dpkDateOfBirth.Date.ToString("dd-MMM-yyyy"));
						SetUserInfo("HighestEudcation", UserBasicInfoViewModel.SelectedHighestEduIndex);
						SetUserInfo("MaritalStatus", UserBasicInfoViewModel.SelectedMaritalStatusIndex);
						SetUserInfo("State", stateName);
						SetUserInfo("StateID", UserBasicInfoViewModel.SelectedState.stateid);
						SetUserInfo("TownShip", townshipName);
						SetUserInfo("TownShipID", UserBasicInfoViewModel.SelectedTownship.townshipid);
						SetUserInfo("NRC", CustomerModel.NRC);
						SetUserInfo("Name", CustomerModel.Name);
						SetUserInfo("FatherName", toUnicode(txtFatherName.Text));
						SetUserInfo("Email", toUnicode(txtEmail.Text));
						// Address is the typed text followed by the township and the state, joined
						// with the separators shown and converted as one string.
						SetUserInfo("Address", toUnicode(txtAddress.Text + "၊" + townshipName + "၊" + stateName + "။"));

						// An empty or null spouse name is stored as an empty string, without
						// conversion.
						if (string.IsNullOrEmpty(txtSpouseName.Text))
							SetUserInfo("ApplicantSpouseName", "");
						else
							SetUserInfo("ApplicantSpouseName", toUnicode(txtSpouseName.Text));

						// Uses the same add-or-replace rule for the UserInfo entry in objAllInfo.
						if (objAllInfo["UserInfo"] == null)
							objAllInfo.Add(new JProperty("UserInfo", UserInfo));
						else
							objAllInfo["UserInfo"] = UserInfo;

						await Navigation.PushAsync(new UserBasicInformation2(objAllInfo, PageList, PageNo));
					}
					lblNext.IsEnabled = true;
				}));
			}
			catch (Exception)
			{
				lblNext.IsEnabled = true;
			}
		}
		
		private void BackArrow_Tapped(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}
		
		private void HomeMaritalStatusChanged(object sender, EventArgs e)
		{
			int index = pickerMaritalStatus.SelectedIndex;
			UserBasicInfoViewModel.SelectedMaritalStatusIndex = index;
			// The spouse name is editable for every index except 0, including -1 when nothing is
			// selected.
			txtSpouseName.IsEnabled = !index.Equals(0);
		}
		
		private void GentlemanTap(object sender, EventArgs e)
		{
			// gender is false for this choice and true for the lady choice. The check_circle_1
			// image marks whichever option is selected.
			gender = false;
			imgGentlemanTap.Source = "check_circle_1.png";
			imgLadyTap.Source = "check_circle.png";
		}
		
		private void LadyTap(object sender, EventArgs e)
		{
			gender = true;
			imgLadyTap.Source = "check_circle_1.png";
			imgGentlemanTap.Source = "check_circle.png";
		}
		
		public void myPickerSelectedIndexChanged(object sender, EventArgs e)
		{
			_ = pickerHighestEducation.Items[global::SellaLor.Pages.LoanForm.LoanApplyForm.CustomerModel.HighestEudcation];
		}
	}
}
