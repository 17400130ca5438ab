/*
 * Shows a page where a loan group member invites another phone number into the group passed to the
 * constructor. The constructor loads the page's prompt and alert texts, converting them with
 * Uni2ZG unless GlobalFunction.isZawGyi is "unicode", and binds a view model over an empty
 * GroupInviteModel. On a tap, the handler checks the number, asks for confirmation, and fills that
 * same model with the group's ids, passcode and the number. It then rebuilds the view model and
 * runs its InviteGroupItemsCommand, and picks an alert from the returned SMSResult.
 * Entry_TextChanged strips non-digits as the user types, so the handler normally sees digits only.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupInvite : ContentPage
    {
        GroupInviteViewModel GroupInviteViewModel;
        /// <summary>
        /// Alert and prompt texts are filled once in the constructor, in the chosen encoding, so
        /// the click handler can use them without converting again.
        /// </summary>
        private string Waloan, OK, PhoneNo, InvalidPhoneNo, Please_enter_your_phone, Send_Invitation_Success, Already_Accepted_Invitation, Send_Invitation_Fail, Group_Already_Joined, InviteGroup_NotRegisteredNo_Msg, InviteGroup_Confirm_Msg1, InviteGroup_Confirm_Msg2;
        private GroupInviteModel groupInviteModel;
        CustomerGroupModel customerGroupModel;
        /// <summary>
        /// Read once when the page is created, so a later change to GlobalFunction.isZawGyi does
        /// not affect an open page; any value other than "unicode" selects Zawgyi conversion.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public GroupInvite(CustomerGroupModel objGroup)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            Title = "Group Invitation";
            customerGroupModel = objGroup;
            BtnInviteGroup.Text = "Invite";

            // Both branches set the same labels and fields from the same resources; the only
            // difference is whether each text passes through Converter.Uni2ZG first.
            if (isZawGyi == "unicode")
            {
                // Myanmar unicode
                lbl1.Text = TextResources.Enter_Invite_Number;
                txtPhoneNoFormat.Text = TextResources.PhoneNo_Format;
                InvalidPhoneNo = TextResources.Invalid_Phone_Number;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                BtnInviteGroup.Text = TextResources.Invite;
                Please_enter_your_phone = TextResources.Please_enter_your_phone;
                Send_Invitation_Success = TextResources.Send_Invitation_Success;
                Already_Accepted_Invitation = TextResources.Already_Accepted_Invitation;
                Send_Invitation_Fail = TextResources.Send_Invitation_Fail;
                Group_Already_Joined = TextResources.Group_Already_Joined;
                InviteGroup_NotRegisteredNo_Msg = TextResources.InviteGroup_NotRegisteredNo_Msg;
                InviteGroup_Confirm_Msg1 = TextResources.InviteGroup_Confirm_Msg1;
                InviteGroup_Confirm_Msg2 = TextResources.InviteGroup_Confirm_Msg2;
            }
            else
            {
                // Zawgyi
                lbl1.Text = Converters.Converter.Uni2ZG(TextResources.Enter_Invite_Number);
                txtPhoneNoFormat.Text = Converters.Converter.Uni2ZG(TextResources.PhoneNo_Format);
                InvalidPhoneNo = Converter.Uni2ZG(TextResources.Invalid_Phone_Number);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                BtnInviteGroup.Text = Converter.Uni2ZG(TextResources.Invite);
                Please_enter_your_phone = Converter.Uni2ZG(TextResources.Please_enter_your_phone);
                Send_Invitation_Success = Converter.Uni2ZG(TextResources.Send_Invitation_Success);
                Already_Accepted_Invitation = Converter.Uni2ZG(TextResources.Already_Accepted_Invitation);
                Send_Invitation_Fail = Converter.Uni2ZG(TextResources.Send_Invitation_Fail);
                Group_Already_Joined = Converter.Uni2ZG(TextResources.Group_Already_Joined);
                InviteGroup_NotRegisteredNo_Msg = Converter.Uni2ZG(TextResources.InviteGroup_NotRegisteredNo_Msg);
                InviteGroup_Confirm_Msg1 = Converter.Uni2ZG(TextResources.InviteGroup_Confirm_Msg1);
                InviteGroup_Confirm_Msg2 = Converter.Uni2ZG(TextResources.InviteGroup_Confirm_Msg2);
            }

            // The click handler later writes the group ids and the phone number into this same
            // instance, so it must exist before the first tap.
            groupInviteModel = new GroupInviteModel();
            BindingContext = GroupInviteViewModel = new GroupInviteViewModel(groupInviteModel);
        }

        /// <summary>
        /// Because this handler is async void, exceptions cannot reach the caller; the catch below
        /// writes their message to the console instead.
        /// </summary>
        private async void OnGroupInviteClicked(object sender, EventArgs e)
        {
            try
            {
                // All of the checks, the request and the control reset run inside the callback
                // passed to App.ExecuteIfConnected.
                await App.ExecuteIfConnected(async () =>
                {
                    App._DEVICE_ID = DependencyService.Get<IDeviceInfo>().GetIdentifier();
                    checklbl.IsVisible = false;
                    loading.IsRunning = true;
                    // The entry and button stay disabled while the alerts and the request are
                    // awaited, so another tap cannot start a second invitation at the same time.
                    InvitePhone.IsEnabled = false;
                    BtnInviteGroup.IsEnabled = false;
                    PhoneNo = InvitePhone.Text;

                    if (string.IsNullOrEmpty(PhoneNo))
                    {
                        await DisplayAlert(Waloan, Please_enter_your_phone, OK);
                    }
                    else
                    {
                        // In .NET, \d matches any Unicode decimal digit, not just 0-9, so this
                        // check is looser than the ASCII filter in Entry_TextChanged.
                        if (Regex.IsMatch(PhoneNo, @"^\d+$") == false)
                        {
                            checklbl.Text = InvalidPhoneNo;
                            checklbl.IsVisible = true;
                            await DisplayAlert(Waloan, Send_Invitation_Fail, OK);
                        }
                        else
                        {
                            checklbl.IsVisible = false;
                            // The user types the number without its leading "09", and the
                            // confirmation shows it with that prefix; for input 123456789 it shows
                            // '09-123456789'.
                            var inviteyesno = await DisplayAlert(Waloan, InviteGroup_Confirm_Msg1 + " '09-" + PhoneNo + "' " + InviteGroup_Confirm_Msg2, "Yes", "No");

                            if (inviteyesno)
                            {
                                groupInviteModel.customer_groupid = customerGroupModel.customer_groupid;
                                groupInviteModel.groupid = customerGroupModel.groupid;
                                groupInviteModel.passcode = customerGroupModel.passcode;
                                // The number is sent with the 959 prefix in place of the leading
                                // 09, so 123456789 is sent as 959123456789.
                                groupInviteModel.Invitephone = "959" + PhoneNo;

                                // A new view model is built over the filled model and rebound, so
                                // the command runs with this invitation's values.
                                BindingContext = GroupInviteViewModel = new GroupInviteViewModel(groupInviteModel);
                                GroupInviteViewModel.InviteGroupItemsCommand.Execute(null);
                                // SMSResult is read as soon as Execute returns, and a null result
                                // is treated as a failed send.
                                if (GroupInviteViewModel.SMSResult != null)
                                {
                                    loading.IsRunning = false;
                                    // Status codes are checked first, in the order 1, 2, 3, 0.
                                    // After that, substrings of the message decide among the
                                    // remaining alerts, and the first match wins.
                                    if (GroupInviteViewModel.SMSResult.statuscode == "1")
                                    {
                                        await DisplayAlert(Waloan, Send_Invitation_Success, OK);
                                        // After the page is popped, the code below still runs and
                                        // resets this page's controls.
                                        await Navigation.PopAsync();
                                    }
                                    else if (GroupInviteViewModel.SMSResult.statuscode == "2")
                                    {
                                        await DisplayAlert(Waloan, Group_Already_Joined, OK);
                                    }
                                    else if (GroupInviteViewModel.SMSResult.statuscode == "3")
                                    {
                                        await DisplayAlert(Waloan, InviteGroup_NotRegisteredNo_Msg, OK);
                                    }
                                    else if (GroupInviteViewModel.SMSResult.statuscode == "0")
                                    {
                                        if (isZawGyi == "unicode")
                                            await DisplayAlert(Waloan, TextResources.ErrorOccured_Please_Reenter_PhoneNo, OK);
                                        else
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(TextResources.ErrorOccured_Please_Reenter_PhoneNo), OK);
                                    }
                                    else if (GroupInviteViewModel.SMSResult.message.Contains("Invalid Input value(http header)"))
                                    {
                                        if (isZawGyi == "unicode")
                                            await DisplayAlert(Waloan, TextResources.Invalid_Input_Value, OK);
                                        else
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(TextResources.Invalid_Input_Value), OK);
                                    }
                                    else if (GroupInviteViewModel.SMSResult.message.Contains("Invalid Input value(parameter)"))
                                    {
                                        if (isZawGyi == "unicode")
                                            await DisplayAlert(Waloan, TextResources.Invalid_Input, OK);
                                        else
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(TextResources.Invalid_Input), OK);
                                    }
                                    else if (GroupInviteViewModel.SMSResult.message.Contains("DeliveryImpossible"))
                                    {
                                        if (isZawGyi == "unicode")
                                            await DisplayAlert(Waloan, TextResources.SMS_Fail, OK);
                                        else
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(TextResources.SMS_Fail), OK);
                                    }
                                    else
                                    {
                                        // Any response that matches none of the codes or message
                                        // texts above gets the same "re-enter phone number" alert
                                        // as status code 0.
                                        if (isZawGyi == "unicode")
                                            await DisplayAlert(Waloan, TextResources.ErrorOccured_Please_Reenter_PhoneNo, OK);
                                        else
                                            await DisplayAlert(Waloan, Converter.Uni2ZG(TextResources.ErrorOccured_Please_Reenter_PhoneNo), OK);
                                    }
                                    // On every server response the entry and button are re-enabled
                                    // and the instruction label lbl1 is hidden.
                                    InvitePhone.IsEnabled = true;
                                    BtnInviteGroup.IsEnabled = true;
                                    lbl1.IsVisible = false;
                                    loading.IsRunning = false;
                                }
                                else
                                {
                                    await DisplayAlert(Waloan, Send_Invitation_Fail, OK);
                                    InvitePhone.Text = "";
                                    InvitePhone.IsEnabled = true;
                                    BtnInviteGroup.IsEnabled = true;
                                    loading.IsRunning = false;
                                }
                            }
                        }
                    }
                    // This reset runs on every path through the callback, including empty input,
                    // invalid input and a declined confirmation, so the entry is always cleared
                    // afterwards.
                    InvitePhone.Text = "";
                    InvitePhone.IsEnabled = true;
                    BtnInviteGroup.IsEnabled = true;
                    loading.IsRunning = false;
                });
            }
            catch (Exception error)
            {
                Console.WriteLine(error.Message);
            }
        }

        /// <summary>
        /// Cleans the entry on each change by removing every character outside 0-9; for example,
        /// "09-12a3" becomes "09123". Setting Text here raises TextChanged again, but the cleaned
        /// value then passes the check and is left as it is. If NewTextValue is null, Regex throws
        /// ArgumentNullException, and the empty catch swallows it.
        /// </summary>
        void Entry_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (!Regex.IsMatch(e.NewTextValue, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Xamarin.Forms.Entry).Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
