/*
 * Shows the members of one customer group and offers group actions that depend on the viewer's
 * role. The constructor takes the member record it is given and copies its group id, leader flag
 * and locked flag into static fields. It localises every text through GlobalFunction.isZawGyi and
 * sets which buttons and swipe actions exist. On appearing, the view model loads the member list
 * and the page keeps a reference to that same collection. Remove, delete and leave each run inside
 * App.ExecuteIfConnected, call GroupLoanService, and turn the returned status string into a
 * message.
 */
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.GroupLoan;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace SellaLor.Pages.GroupLoan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupMember : ContentPage
	{
		/// <summary>
		/// These statics are overwritten by every GroupMember constructed, so the most recently
		/// built page decides what any code reading them sees.
		/// </summary>
		public static CustomerGroupMemberModel CustomerGroupMember = new CustomerGroupMemberModel();
		public static bool isLeader = false;
		public static bool isLoanApplied = false;

		private GroupLoanViewModel GroupLoanView;

		public static long GroupID;

		GroupLoanService GroupService;
		/// <summary>
		/// Starts empty and, after a successful load, refers to the view model's collection itself,
		/// so removals through either name change the same list.
		/// </summary>
		public ObservableCollection<CustomerGroupMemberModel> GroupMemberLst = new ObservableCollection<CustomerGroupMemberModel>();

		string Waloan, OK, Yes, No, Leader;
		string SwitchLeft, RemoveUserAskMsg, RemoveUserMsg, RemoveUserGroupLockedMsg, LeaveGroupAskMsg, LeaveGroupMsg, LeaveGroupGroupLockedMsg, DeleteGroupAskMsg, DeleteGroupMsg, DeleteGroupGroupLockedMsg, PleaseTryAgain;

		private string isZawGyi = GlobalFunction.isZawGyi;

		public GroupMember(CustomerGroupMemberModel item)
		{
			InitializeComponent();

			CustomerGroupMember = item;

			GroupID = CustomerGroupMember.customer_groupid;

			isLeader = CustomerGroupMember.type;
			isLoanApplied = CustomerGroupMember.islocked;

			BindingContext = GroupLoanView = new GroupLoanViewModel(this);
			GroupService = new GroupLoanService();

			// Only the exact value "unicode" uses resource text unchanged; any other value, null
			// included, sends every string through Converter.Uni2ZG.
			if (isZawGyi == "unicode")
			{
				Title = TextResources.Members;
				Waloan = TextResources.WaLoan;
				OK = TextResources.OK;
				Yes = TextResources.Yes;
				No = TextResources.No;
				RemoveUserAskMsg = TextResources.RemoveUser_Ask_Msg;
				RemoveUserMsg = TextResources.RemoveUser_Msg;
				RemoveUserGroupLockedMsg = TextResources.RemoveUser_GroupLocked_Msg;
				DeleteGroupAskMsg = TextResources.DeleteGroup_Ask_Msg;
				DeleteGroupMsg = TextResources.DeleteGroup_Msg;
				DeleteGroupGroupLockedMsg = TextResources.DeleteGroup_GroupLocked_Msg;
				LeaveGroupAskMsg = TextResources.LeaveGroup_Ask_Msg;
				LeaveGroupMsg = TextResources.LeaveGroup_Msg;
				LeaveGroupGroupLockedMsg = TextResources.LeaveGroup_GroupLocked_Msg;
				PleaseTryAgain = TextResources.Please_Try_Again;
				Leader = TextResources.Youre_Leader;
				SwitchLeft = TextResources.SwitchLeft;

				btnInvite.Text = TextResources.Invite;
				btnDelete.Text = TextResources.DeleteGroup;
				btnLeave.Text = TextResources.LeaveGroup;
			}
			else
			{
				Title = Converters.Converter.Uni2ZG(TextResources.Members);
				Waloan = Converters.Converter.Uni2ZG(TextResources.WaLoan);
				OK = Converters.Converter.Uni2ZG(TextResources.OK);
				Yes = Converters.Converter.Uni2ZG(TextResources.Yes);
				No = Converters.Converter.Uni2ZG(TextResources.No);
				RemoveUserAskMsg = Converters.Converter.Uni2ZG(TextResources.RemoveUser_Ask_Msg);
				RemoveUserMsg = Converters.Converter.Uni2ZG(TextResources.RemoveUser_Msg);
				RemoveUserGroupLockedMsg = Converters.Converter.Uni2ZG(TextResources.RemoveUser_GroupLocked_Msg);
				DeleteGroupAskMsg = Converters.Converter.Uni2ZG(TextResources.DeleteGroup_Ask_Msg);
				DeleteGroupMsg = Converters.Converter.Uni2ZG(TextResources.DeleteGroup_Msg);
				DeleteGroupGroupLockedMsg = Converters.Converter.Uni2ZG(TextResources.DeleteGroup_GroupLocked_Msg);
				LeaveGroupAskMsg = Converters.Converter.Uni2ZG(TextResources.LeaveGroup_Ask_Msg);
				LeaveGroupMsg = Converters.Converter.Uni2ZG(TextResources.LeaveGroup_Msg);
				LeaveGroupGroupLockedMsg = Converters.Converter.Uni2ZG(TextResources.LeaveGroup_GroupLocked_Msg);
				PleaseTryAgain = Converters.Converter.Uni2ZG(TextResources.Please_Try_Again);
				Leader = Converters.Converter.Uni2ZG(TextResources.Youre_Leader);
				SwitchLeft = Converters.Converter.Uni2ZG(TextResources.SwitchLeft);

				btnInvite.Text = Converters.Converter.Uni2ZG(TextResources.Invite);
				btnDelete.Text = Converters.Converter.Uni2ZG(TextResources.DeleteGroup);
				btnLeave.Text = Converters.Converter.Uni2ZG(TextResources.LeaveGroup);
			}

			// Leaders get Invite, Delete and row swiping, while others get only Leave. Example:
			// type true with islocked false shows Invite and Delete, hides Leave, and enables
			// swipe.
			GroupLoanView.IsLeader = isLeader;

			btnInvite.IsVisible = isLeader;
			btnDelete.IsVisible = isLeader;

			btnLeave.IsVisible = !isLeader;
			ItemsListView.IsItemSwipeEnabled = isLeader;
			// A locked group overrides the role choice: all three buttons are hidden and swiping
			// is off, so a locked leader has no actions on this page.
			if (isLoanApplied == true)
			{
				btnInvite.IsVisible = false;
				btnDelete.IsVisible = false;
				btnLeave.IsVisible = false;
				ItemsListView.IsItemSwipeEnabled = false;
			}
		}

		public async void ContentPage_Appearing(object sender, EventArgs e)
		{
			// As an Appearing handler it calls base.OnAppearing itself. If loading fails, the
			// error only goes to the console and GroupMemberLst keeps its previous contents.
			base.OnAppearing();
			try
			{
				await GroupLoanView.ExecuteLoadGroupMemberListItemsCommand(GroupID);
				GroupMemberLst = GroupLoanView.CustGroupMemberModel;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void ClickBackIcon(object sender, EventArgs e)
		{
			// Only leaders get the toast; this handler does no navigation itself.
			if (isLeader)
			{
				DependencyService.Get<Toast>().Show(SwitchLeft);
			}
		}

		private async void RemoveUser_Clicked(object sender, EventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			{
				try
				{
					Button item = (Button)sender;
					// The button's CommandParameter must hold the group_memberid as digits; a
					// non-numeric value throws and ends in the catch below. objGP is null when the
					// list has no matching member, for example before the first load finishes.
					var gpmemberid = Convert.ToInt64(item.CommandParameter.ToString());
					var objGP = GroupMemberLst.Where(x => x.group_memberid == gpmemberid).FirstOrDefault();

					if (await DisplayAlert(Waloan, RemoveUserAskMsg, Yes, No))
					{
						if (item != null)
						{
							string a = (string)await GroupService.KickMember(gpmemberid, CustomerGroupMember.customer_groupid);

							// KickMember status "1" means removed, "2" means the group is locked,
							// and anything else is a failure. On success the row disappears with
							// its item; on every other path, including a No answer,
							// EndItemSwipe(false) closes the open swipe.
							if (a == "1")
							{
								GroupLoanView.CustGroupMemberModel.Remove(objGP);
								GroupMemberLst = GroupLoanView.CustGroupMemberModel;
								await DisplayAlert(Waloan, RemoveUserMsg, OK);

							}
							else if (a == "2")
							{
								await DisplayAlert(Waloan, RemoveUserGroupLockedMsg, OK);
								ItemsListView.EndItemSwipe(false);
							}
							else
							{
								//error occured
								await DisplayAlert(Waloan, PleaseTryAgain, OK);
								ItemsListView.EndItemSwipe(false);
							}
						}
					}
					else
					{
						this.ItemsListView.EndItemSwipe(false);
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			});
		}

		public async void OnItemSelected(object sender, ItemTapEventArgs e)
		{
			try
			{
				var item = e.Item as CustomerGroupMemberModel;
				if (item != null)
				{
					// SelectedItem is cleared only after the detail page push completes; a failed
					// push skips the reset.
					await Navigation.PushAsync(new GroupDetail(item));
					this.ItemsListView.SelectedItem = null;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private async void Leader_Clicked(object sender, EventArgs e)
		{
			try
			{
				// The leader's own row offers this action in place of removal; it only shows the
				// message and closes the swipe.
				await DisplayAlert(Waloan, Leader, OK);
				this.ItemsListView.EndItemSwipe(false);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private async void InviteMembers_Clicked(object sender, EventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			{
				try
				{
					// The group is reloaded by its id and the first result is passed on. An empty
					// result makes the index throw, which is caught, so no invite page opens.
					await GroupLoanView.ExecuteLoadGroupByCustGroupIDItemsCommand(CustomerGroupMember.customer_groupid);
					var item = GroupLoanView.CustomerGroupModel[0];
					await Navigation.PushAsync(new GroupInvite(item));
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			});
		}

		private async void DeleteGroup_Clicked(object sender, EventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			{
				try
				{

					if (await DisplayAlert(Waloan, DeleteGroupAskMsg, Yes, No))
					{
						string a = (string)await GroupService.DeleteGroup(CustomerGroupMember.customer_groupid);

						// DeleteGroup signals a locked group with "3", unlike KickMember's "2".
						// Only "1" pops this page after the message.
						if (a == "1")
						{
							await DisplayAlert(Waloan, DeleteGroupMsg, OK);
							await Navigation.PopAsync();
						}
						else if (a == "3")
						{
							await DisplayAlert(Waloan, DeleteGroupGroupLockedMsg, OK);
						}
						else
						{
							await DisplayAlert(Waloan, PleaseTryAgain, OK);
						}
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			});
		}

		private async void LeaveGroup_Clicked(object sender, EventArgs e)
		{
			await App.ExecuteIfConnected(async () =>
			{
				try
				{
					if (await DisplayAlert(Waloan, LeaveGroupAskMsg, Yes, No))
					{
						// The ids all come from the member record passed to the constructor. The
						// same "1" and "3" codes as delete apply, and success pops back.
						string a = (string)await GroupService.LeaveGroup(CustomerGroupMember.group_memberid, CustomerGroupMember.customer_groupid, CustomerGroupMember.customerid);

						if (a == "1")
						{
							await DisplayAlert(Waloan, LeaveGroupMsg, OK);
							await Navigation.PopAsync();
						}
						else if (a == "3")
						{
							await DisplayAlert(Waloan, LeaveGroupGroupLockedMsg, OK);
						}
						else
						{
							await DisplayAlert(Waloan, PleaseTryAgain, OK);
						}
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			});
		}
	}
}
