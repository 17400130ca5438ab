/*
 * Shows one customer group's details to the current member and routes them to the member list,
 * invitations, loan plans, or leaving or deleting the group. The constructor sets which controls
 * are visible from two facts: whether the member leads the group and whether the group is locked
 * by an applied loan. It then fills the labels and resets the global loan-flow flags.
 * ContentPage_Appearing refreshes the member count and fetches a status code for the member's
 * chosen loan into appliedresult. TapSelectedLoanPlan branches on that code, and the loan plan
 * taps read the view model's loaded plans through _LoanPlan, so both depend on Appearing having
 * run first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Services;
using SellaLor.Services.GroupLoan;
using SellaLor.ViewModels.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.GroupLoan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupDetail : ContentPage
	{
		GroupLoanViewModel GroupViewModel;
		GroupLoanService GroupService;
		IMFIDetail_LoanRuleService IMFIDetail_LoanRuleService;

		string isZawGyi = Util.GlobalFunction.isZawGyi;
		bool loanTypeFlag = Util.GlobalFunction.loan_type_flag;

		/// <summary>
		/// Static, so every GroupDetail instance shares it; each new page overwrites it with its
		/// own group member.
		/// </summary>
		public static CustomerGroupMemberModel CustomerGroupMember = new CustomerGroupMemberModel();

		/// <summary>
		/// Starts as an empty collection. ContentPage_Appearing points it at the view model's
		/// LoanOptionList, after which plans loaded by the view model commands show up here.
		/// </summary>
		public ObservableCollection<Loan_Option> _LoanPlan = new ObservableCollection<Loan_Option>();

		/// <summary>
		/// Holds the chosen-loan status code from the service: "1" lets the member apply, "3" means
		/// they already applied, and any other value is treated as a failure. It stays empty until
		/// ContentPage_Appearing finishes.
		/// </summary>
		public string appliedresult = "";

		public static bool isLeader = false;
		public static bool isLoanApplied = false;
		Loan_Option loanOptionItem = new Loan_Option();

		public GroupDetail(CustomerGroupMemberModel item)
		{
			InitializeComponent();

			CustomerGroupMember = item;

			isLeader = CustomerGroupMember.type;
			isLoanApplied = CustomerGroupMember.islocked;

			// A leader gets invite, delete and the plan list; any other member gets only Leave.
			stkGroupInvite.IsVisible = isLeader;
			btnDelete.IsVisible = isLeader;
			btnLeave.IsVisible = !isLeader;
			stkLoanPlanList.IsVisible = isLeader;
			// A locked group hides every management control whatever the role, and shows only the
			// selected plan panel.
			if(isLoanApplied == true)
			{
				btnDelete.IsVisible = false;
				btnLeave.IsVisible = false;
				stkGroupInvite.IsVisible = false;
				stkLoanPlanList.IsVisible = false;

				stkSelectedLoanPlan.IsVisible = true;

				txtSelectedLoanMsg.Text = "You can now apply " + CustomerGroupMember.selected_loan_plan + ".";
			}
			
			BindingContext = GroupViewModel = new GroupLoanViewModel(this);

			GroupService = new GroupLoanService();
			IMFIDetail_LoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();

			// Any setting other than "unicode" converts the text labels to Zawgyi; the numeric
			// labels are the same either way.
			if (isZawGyi == "unicode")
			{
				lblGroupName.Text = CustomerGroupMember.customer_group_name;
				lblGroupID.Text = CustomerGroupMember.groupid;
				lblZALMENIXName.Text = CustomerGroupMember.mfiname;
				lblMember.Text = CustomerGroupMember.no_of_member.ToString();
				lblLoanHistory.Text = CustomerGroupMember.no_of_loan.ToString();
				lblLoanPlanList.Text = CustomerGroupMember.no_of_zalmenix_loan.ToString();
				lblSelectedLoanPlan.Text = CustomerGroupMember.selected_loan_plan == null ? "" : CustomerGroupMember.selected_loan_plan;
			}
			else
			{
				lblGroupName.Text = Converters.Converter.Uni2ZG(CustomerGroupMember.customer_group_name);
				lblGroupID.Text = Converters.Converter.Uni2ZG(CustomerGroupMember.groupid);
				lblZALMENIXName.Text = Converters.Converter.Uni2ZG(CustomerGroupMember.mfiname);
				lblMember.Text = CustomerGroupMember.no_of_member.ToString();
				lblLoanHistory.Text = CustomerGroupMember.no_of_loan.ToString();
				lblLoanPlanList.Text = CustomerGroupMember.no_of_zalmenix_loan.ToString();
				lblSelectedLoanPlan.Text = CustomerGroupMember.selected_loan_plan == null ? "" : Converters.Converter.Uni2ZG(CustomerGroupMember.selected_loan_plan);
			}

				// Stores the group id and clears all three loan flags, so a new visit starts with
				// no plan selection carried over. The save is not awaited here.
				Util.GlobalFunction.WriteAppSetting("groupid", CustomerGroupMember.groupid);
				Util.GlobalFunction.loan_type_flag = false;
				Util.GlobalFunction.select_loan_plan_flag = false;

				Util.GlobalFunction.loanapply_grouplist_flag = false;

				Application.Current.SavePropertiesAsync();

		}

		public async void ContentPage_Appearing(object sender, EventArgs e)
		{
			base.OnAppearing();

			_LoanPlan = GroupViewModel.LoanOptionList;
			await GroupViewModel.ExecuteLoadGroupMemberListItemsCommand(CustomerGroupMember.customer_groupid);
			// The count of the freshly loaded member list replaces the no_of_member value shown by
			// the constructor.
			var member_count = GroupViewModel.CustGroupMemberModel.Count();
			lblMember.Text = member_count.ToString();
			appliedresult = (string)await GroupService.GetGroupMemberChosenLoan(CustomerGroupMember.loanplanid, CustomerGroupMember.customerid, CustomerGroupMember.customer_groupid);
			// Codes other than "1" and "3" leave the message unchanged.
			if(appliedresult == "1")
			{
				txtSelectedLoanMsg.Text = "You can now apply " + CustomerGroupMember.selected_loan_plan + ".";
			}
			else if(appliedresult == "3")
			{
				txtSelectedLoanMsg.Text = "You have applied " + CustomerGroupMember.selected_loan_plan + ".";
			}
		}

		async void TapMember(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new GroupMember(CustomerGroupMember));
		}

		async void TapLoanPlanList(object sender, EventArgs e)
		{
			await GroupViewModel.ExecuteLoadLoanPlanFromGroupItemsCommand(CustomerGroupMember.mfiid, CustomerGroupMember.group_loan_type);

			// Navigation and the flag update happen only when the load produced at least one plan.
			// The member count is saved for the plan search flow.
			if (_LoanPlan.Count != 0)
			{
				await Navigation.PushAsync(new SearchLoanPlanResult(_LoanPlan));

				Util.GlobalFunction.loan_type_flag = true;
				Util.GlobalFunction.select_loan_plan_flag = true;

				Util.GlobalFunction.loanapply_grouplist_flag = false;

				Util.GlobalFunction.groupmembercount = CustomerGroupMember.no_of_member;
				await Application.Current.SavePropertiesAsync();
			}
		}

		async void TapSelectedLoanPlan(object sender, EventArgs e)
		{
			// With code "1", this loads the member's chosen plan and takes its first entry to
			// fetch the loan rule. It then sets loan_type_flag true, select_loan_plan_flag false
			// and loanapply_grouplist_flag true before opening the rule page.
			if(appliedresult == "1")
			{
				await GroupViewModel.ExecuteLoadSelectedLoanPlanItemsCommand(CustomerGroupMember.mfiid, CustomerGroupMember.loanplanid);

				if (_LoanPlan.Count != 0)
				{
					loanOptionItem = _LoanPlan[0];
					Loan_Rule model = await IMFIDetail_LoanRuleService.GetLoanRule(loanOptionItem);
					Util.GlobalFunction.WriteAppSetting("groupid", CustomerGroupMember.groupid);
					Util.GlobalFunction.loan_type_flag = true;
					Util.GlobalFunction.select_loan_plan_flag = false;
					Util.GlobalFunction.loanapply_grouplist_flag = true;
					await Application.Current.SavePropertiesAsync();
					await Navigation.PushAsync(new ZALMENIXLoanRule(model, loanOptionItem, CustomerGroupMember));
				}
			}
			else if(appliedresult == "3")
			{
				await DisplayAlert("Waloan", "You already applied " + CustomerGroupMember.selected_loan_plan + ".", "OK");
			}
			else
			{
				await DisplayAlert("Waloan", "Please try again!", "OK");
			}
		}

		async void TapGroupInvite(object sender, EventArgs e)
		{
			await GroupViewModel.ExecuteLoadGroupByCustGroupIDItemsCommand(CustomerGroupMember.customer_groupid);
			// Opens the invite page for the first group returned by the load.
			await Navigation.PushAsync(new GroupInvite(GroupViewModel.CustomerGroupModel[0]));
		}

		async void LeaveGroup_Clicked(object sender, EventArgs e)
		{
			var result = await DisplayAlert("Waloan", "Are you sure you want to leave this group?", "Yes", "No");
			if (result == true)
			{
				// This local variable shadows the appliedresult field, so leaving does not change
				// the code that TapSelectedLoanPlan reads.
				string appliedresult = (string)await GroupService.LeaveGroup(CustomerGroupMember.group_memberid, CustomerGroupMember.customer_groupid, CustomerGroupMember.customerid);
				if (appliedresult == "1")
				{
					await DisplayAlert("Waloan", "You have left this group.", "OK");
					// After a successful leave, the page pops back to the previous page.
					await Navigation.PopAsync();
				}
				else if (appliedresult == "3")
				{
					await DisplayAlert("Waloan", "This group is locked now, you cannot leave.", "OK");
				}
				else
				{
					await DisplayAlert("Waloan", "Leave group failed! Please try again.", "OK");
				}
			}

		}

		async void DeleteGroup_Clicked(object sender, EventArgs e)
		{
			var result = await DisplayAlert("Waloan", "Are you sure you want to delete this group?", "Yes", "No");
			if (result == true)
			{
				// Codes are read as in LeaveGroup_Clicked: "1" means deleted and "3" means the
				// group is locked.
				string appliedresult = (string)await GroupService.DeleteGroup(CustomerGroupMember.customer_groupid);
				if (appliedresult == "1")
				{
					await DisplayAlert("Waloan", "You have deleted this group.", "OK");
					await Navigation.PopAsync();
				}
				else if (appliedresult == "3")
				{
					await DisplayAlert("Waloan", "This group is locked now, you cannot delete.", "OK");
				}
				else
				{
					await DisplayAlert("Waloan", "Delete group failed! Please try again.", "OK");
				}
			}
		}
	}
}
