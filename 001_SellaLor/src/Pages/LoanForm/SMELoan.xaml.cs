/*
 * Builds the SMELoan form page from data shared by EligibilityForm: the loan rule and lists of
 * allowed state, township and whole-state ids. The constructor picks localized text, using Unicode
 * when isZawGyi is "unicode" and Converter.Uni2ZG output otherwise. It then queues async work on
 * the main thread that loads eligible file rules, the customer, and state and township lists.
 * Those lists are filtered into StateUZ and TownshipUZ, and StateUZ feeds pickerState.
 * ContentPage_Appearing refreshes the network banner and copies the stored ids into the view
 * model. A JArray of eligible files is updated by id through setEligibleFile, and
 * checkEligibleFile reports the first entry that has no file.
 */
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SMELoan : ContentPage
	{
		/// <summary>
		/// Also serves as the page's BindingContext; it is assigned at the end of the constructor.
		/// </summary>
		SellaLor.ViewModels.Pages.LoanApplyFormViewModel LoanApplyFormViewModel;

		/// <summary>
		/// Any value other than "unicode" sends every displayed string through Converter.Uni2ZG.
		/// </summary>
		string isZawGyi = GlobalFunction.isZawGyi;
		int i = 1, k = 1;

		public ObservableCollection<CustomerModel> _Customer = new ObservableCollection<CustomerModel>();

		string imgAddFlvPath=null;
		string imgAddFlvExtension=null;

		ILoanApplyFormService LoanApplyFormService;

		public SendAdditionalInfoListModel SendAdditionalInfoListModel { get; set; }
		public ObservableCollection<SendAdditionalInfoListModel> SendAdditionalInfoList { get; set; }

		public SendAdditionalInfoListModel SendHouseOwnerInfoListModel { get; set; }
		public ObservableCollection<SendAdditionalInfoListModel> SendHouseOwnerInfoList { get; set; }

		public LoanApplyModel LoanApplyModel { get; set; }

		public CompanyModel MyCompanyModel { get; set; }

		/// <summary>
		/// These settings are read once, when the page object is created, so later changes to them
		/// are not seen by this instance.
		/// </summary>
		bool loanTypeFlag = GlobalFunction.loan_type_flag;
		int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
		string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
		int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

		ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
		/// <summary>
		/// These lists are copied from EligibilityForm; an empty list means that kind of filter is
		/// not applied.
		/// </summary>
		List<long> stidlist;
		List<long> twidlist;
		List<long> allstlist;
		int PageNo;
		JObject objAllInfo;
		Loan_Rule loanRuleData;
		/// <summary>
		/// Passed as the plan id when requesting the file-type eligible rules.
		/// </summary>
		long LoanPlanID;
		string Waloan, OK, Yes, No, DeletePhoto_Msg;
		string Fill_Business_Address, Fill_Business_Branch, Fill_Business_EmpCount, Fill_Business_RegNo, Fill_Business_StartDate, Fill_BusinessInfo,
			Fill_BusinessName, Fill_Business_Type, Fill_House_Own_Info,Your,Please_fill,Current;

		public SMELoan (JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
		{
			InitializeComponent ();

			// EligibilityForm.loanRuleData must already be set, because its option_id is read a
			// few lines below.
			loanRuleData = EligibilityForm.loanRuleData;
			objAllInfo = Data;
			PageList = PgList;
			PageNo = PgNo;
			stidlist = EligibilityForm.stidlist;
			twidlist = EligibilityForm.twidlist;
			allstlist = EligibilityForm.allstlist;
			LoanPlanID = loanRuleData.option_id;

			if (isZawGyi == "unicode") {
				Title = TextResources.SME_Loan_Title;
				Waloan = TextResources.WaLoan;
				OK = TextResources.OK;
				Yes = TextResources.Yes;
				No = TextResources.No;
				DeletePhoto_Msg = TextResources.DeletePhoto_Msg;
				Fill_Business_Address = TextResources.Fill_Business_Address;
				Fill_Business_Branch = TextResources.Fill_Business_Branch;
				Fill_Business_EmpCount = TextResources.Fill_Business_EmpCount;
				Fill_Business_RegNo = TextResources.Fill_Business_RegNo;
				Fill_Business_StartDate = TextResources.Fill_Business_StartDate;
				Fill_BusinessInfo = TextResources.Fill_BusinessInfo;
				Fill_BusinessName = TextResources.Fill_BusinessName;
				Fill_Business_Type = TextResources.Fill_Business_Type;
				Fill_House_Own_Info = TextResources.Fill_House_Own_Info;
				Your = TextResources.Your;
				Please_fill = TextResources.Please_Fill;
				Current = TextResources.Current;

				btnNext.Text = TextResources.Continue;
				lblBusinessName.Text = TextResources.BusinessName;
				lblBusinessType.Text = TextResources.Business_Type;
				lblStartDate.Text = TextResources.Business_StartDate;
				lblRegNo.Text = TextResources.Business_RegNo;
				lblAddress.Text = TextResources.Business_Address;
				lblEmpCount.Text = TextResources.Business_EmpCount;
				lblBranch.Text = TextResources.Business_Branch;
				lblFlvList.Text = TextResources.BusinessInfo;
				lblFlvHouseOwner.Text = TextResources.House_Own_Info;
				lblFullAddress.Text = TextResources.Address;
				lblState.Text = TextResources.Division_State;
				lblTownship.Text = TextResources.Township;
				pickerState.Title = TextResources.Division_State;
				pickerTownship.Title = TextResources.Township;
			}
			else {
				// The inner assignment first sets the Unicode title, which is then replaced by the
				// converted text.
				Title = Converter.Uni2ZG(Title = TextResources.SME_Loan_Title);
				Waloan = Converter.Uni2ZG(TextResources.WaLoan);
				OK = Converter.Uni2ZG(TextResources.OK);
				Yes = Converter.Uni2ZG(TextResources.Yes);
				No = Converter.Uni2ZG(TextResources.No);
				DeletePhoto_Msg = Converter.Uni2ZG(TextResources.DeletePhoto_Msg);
				Fill_Business_Address = Converter.Uni2ZG(TextResources.Fill_Business_Address);
				Fill_Business_Branch = Converter.Uni2ZG(TextResources.Fill_Business_Branch);
				Fill_Business_EmpCount = Converter.Uni2ZG(TextResources.Fill_Business_EmpCount);
				Fill_Business_RegNo = Converter.Uni2ZG(TextResources.Fill_Business_RegNo);
				Fill_Business_StartDate = Converter.Uni2ZG(TextResources.Fill_Business_StartDate);
				Fill_BusinessInfo = Converter.Uni2ZG(TextResources.Fill_BusinessInfo);
				Fill_BusinessName = Converter.Uni2ZG(TextResources.Fill_BusinessName);
				Fill_Business_Type = Converter.Uni2ZG(TextResources.Fill_Business_Type);
				Fill_House_Own_Info = Converter.Uni2ZG(TextResources.Fill_House_Own_Info);
				Your = Converter.Uni2ZG(TextResources.Your);
				Please_fill = Converter.Uni2ZG(TextResources.Please_Fill);
				Current = Converter.Uni2ZG(TextResources.Current);

				btnNext.Text = Converter.Uni2ZG(TextResources.Continue);
				lblBusinessName.Text = Converter.Uni2ZG(TextResources.BusinessName);
				lblBusinessType.Text = Converter.Uni2ZG(TextResources.Business_Type);
				lblStartDate.Text = Converter.Uni2ZG(TextResources.Business_StartDate);
				lblRegNo.Text = Converter.Uni2ZG(TextResources.Business_RegNo);
				lblAddress.Text = Converter.Uni2ZG(TextResources.Business_Address);
				lblEmpCount.Text = Converter.Uni2ZG(TextResources.Business_EmpCount);
				lblBranch.Text = Converter.Uni2ZG(TextResources.Business_Branch);
				lblFlvList.Text = Converter.Uni2ZG(TextResources.BusinessInfo);
				lblFlvHouseOwner.Text = Converter.Uni2ZG(TextResources.House_Own_Info);
				lblFullAddress.Text = Converter.Uni2ZG(TextResources.Address);
				lblState.Text = Converter.Uni2ZG(TextResources.Division_State);
				lblTownship.Text = Converter.Uni2ZG(TextResources.Township);
				pickerState.Title = Converter.Uni2ZG(TextResources.Division_State);
				pickerTownship.Title = Converter.Uni2ZG(TextResources.Township);

			}

			// The device identifier is stored on App for use outside this page.
			DependencyService.Get<SellaLor.Services.IDeviceInfo>().RequestAndroidPermission(3);
			App._DEVICE_ID = DependencyService.Get<SellaLor.Services.IDeviceInfo>().GetIdentifier();

			LoanApplyFormService = DependencyService.Get<ILoanApplyFormService>();

			LoanApplyModel = new LoanApplyModel();

			SendAdditionalInfoList = new ObservableCollection<SendAdditionalInfoListModel>();
			SendAdditionalInfoList.Clear();

			SendHouseOwnerInfoList = new ObservableCollection<SendAdditionalInfoListModel>();
			SendHouseOwnerInfoList.Clear();

			// The constructor returns before any data arrives. Any exception ends this work
			// without a message, so pickerState gets no items if something fails before the last
			// step.
			Device.BeginInvokeOnMainThread(async () => {
				try {
					// Only when rules exist does Employment choose the list: false shows list 0
					// and the employment section, true shows list 1 and hides it.
					await LoanApplyFormViewModel.ExecuteGetEligibleRuleListItemsCommand(LoanPlanID, EligibleValueType.File);
					if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0) {
						_reLoadEligibleRuleList = false;
						_eligibleData = new JObject();
						if (!CustomerModel.Employment) {
							showEligibleRuleList(0);
							stackEmp.IsVisible = true;
						} else {
							showEligibleRuleList(1);
							stackEmp.IsVisible = false;
						}
					}
					// The first customer record returned is copied into the static
					// LoanApplyForm.CustomerModel.
					await LoanApplyFormViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
					if (LoanApplyFormViewModel.CustomerModel.Count > 0) {
						LoanApplyForm.CustomerModel = LoanApplyFormViewModel.CustomerModel[0];
                    }
					// The local database is tried first. The service is called only when the
					// database has no states, and the fetched list is saved without awaiting, so
					// loading continues while the save runs.
					State = await App.DB.GetStateListAsync();

					if (State.ToList().Count <= 0)
					{
						await LoanApplyFormViewModel.ExecuteLoadAllStateItemsCommand();
						if (LoanApplyFormViewModel.State.ToList().Count > 0)
						{
							State = LoanApplyFormViewModel.State.ToList();
							App.DB.SaveStateListAsync(LoanApplyFormViewModel.State);
						}
					}

					Township = await App.DB.GetTownshipListAsync();

					if (Township.ToList().Count <= 0)
					{
						await LoanApplyFormViewModel.ExecuteLoadAllTownshipItemsCommand();
						if (LoanApplyFormViewModel.Township.ToList().Count > 0)
						{
							Township = LoanApplyFormViewModel.Township.ToList();
							App.DB.SaveTownshipListAsync(LoanApplyFormViewModel.Township);
						}
					}

                    // Both lists are emptied before refilling so that entries are not added twice.
                    StateUZ.Clear();
					TownshipUZ.Clear();

					// States follow the order of stidlist, and break keeps only the first match
					// per id; for example, ids [5,2] give state 5 and then state 2.
					if (stidlist.Count > 0)
					{
						foreach (var v in stidlist)
						{
							foreach (var n in State)
							{
								if (v == n.stateid)
								{
									if (isZawGyi == "unicode")
										StateUZ.Add(n);
									else {
										// The name is overwritten in place on the loaded object,
										// so the State entry itself now holds Zawgyi text.
										n.state_name = Converter.Uni2ZG(n.state_name);
										StateUZ.Add(n);
									}
									break;
								}
							}
						}
					}
					else {
						if (isZawGyi == "unicode")
						{
							// With no filter in Unicode mode, StateUZ becomes the same list object
							// as State.
							StateUZ = State;
						}
						else {
							foreach (var a in State)
							{
								a.state_name = Converter.Uni2ZG(a.state_name);
								StateUZ.Add(a);
							}
						}
					}

					// Townships listed by id come first. Every township of each state in allstlist
					// is then appended, so a township matched both ways is added once for each
					// match.
					if (twidlist.Count > 0)
					{
						foreach (var v in twidlist)
						{
							foreach (var n in Township)
							{
								if (v == n.townshipid)
								{
									if (isZawGyi == "unicode")
										TownshipUZ.Add(n);
									else {
										n.township_name = Converter.Uni2ZG(n.township_name);
										TownshipUZ.Add(n);
									}
									break;
								}
							}
						}
						if (allstlist.Count > 0)
						{
							foreach (var v in allstlist)
							{
								foreach (var n in Township)
								{
									if (v == n.stateid)
									{
										if (isZawGyi == "unicode")
											TownshipUZ.Add(n);
										else {
											n.township_name = Converter.Uni2ZG(n.township_name);
											TownshipUZ.Add(n);
										}
									}
								}
							}
						}
					}
					else {
						// With no township ids, whole states from allstlist decide the townships;
						// when both lists are empty, every township is used.
						if (allstlist.Count > 0)
						{
							foreach (var v in allstlist)
							{
								foreach (var n in Township)
								{
									if (v == n.stateid)
									{
										if (isZawGyi == "unicode")
											TownshipUZ.Add(n);
										else {
											n.township_name = Converter.Uni2ZG(n.township_name);
											TownshipUZ.Add(n);
										}
									}
								}
							}
						}
						else {
							if (isZawGyi == "unicode")
							{
								TownshipUZ = Township;
							}
							else {
								foreach (var a in Township)
								{
									a.township_name = Converter.Uni2ZG(a.township_name);
									TownshipUZ.Add(a);
								}
							}
						}
					}

					// Only the state picker is filled here. The township picker is filled by the
					// state selection handler from ZALMENIXStaticData.Township.
					pickerState.ItemsSource = StateUZ;
				}
				catch (Exception ex)
				{
				}
			});

			BindingContext = LoanApplyFormViewModel = new LoanApplyFormViewModel();
		}

		private void ContentPage_Appearing(object sender, EventArgs e)
		{
			// Runs the OnAppearing override, which resets stackEmp visibility from the loan type.
			OnAppearing();

			// Only NetworkAccess.Internet counts as online; any other state, such as Local or
			// ConstrainedInternet, shows the banner.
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
			// The ids are pushed again on every appearance, so the view model always has the
			// values read when the page was created.
			LoanApplyFormViewModel.zalmenixId = zalmenixId;
			LoanApplyFormViewModel.customer_id = customerId;
			LoanApplyFormViewModel.phone_no = phoneno;
		}

		/// <summary>
		/// _eligibleData is replaced with an empty JObject whenever eligible rules load. The array
		/// entries carry EligibleID, FilePath and Message.
		/// </summary>
		JObject _eligibleData;
		JArray _eligibleFileListData;
		/// <summary>
		/// Every entry whose EligibleID string equals id gets the path, and an id with no match
		/// changes nothing. Errors such as a null array or a missing key are ignored, so the call
		/// returns without any change or report.
		/// </summary>
		void setEligibleFile(string id, string val)
		{
			try
			{
				foreach (var item in _eligibleFileListData)
				{
					if (item["EligibleID"].ToString() == id)
					{
						item["FilePath"] = val;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Returns the Message of the first entry whose FilePath is empty, "" when every entry has
		/// a path, or the exception text on failure. For example, entries with paths "a.jpg" and ""
		/// return the second entry's Message, and a null array returns a non-empty error text,
		/// which callers cannot tell apart from a missing file.
		/// </summary>
		string checkEligibleFile()
		{
			try
			{
				foreach (var item in _eligibleFileListData)
				{
					if (item["FilePath"].ToString() == "") {
						return item["Message"].ToString();
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
