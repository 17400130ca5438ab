/*
 * Handles the add and remove buttons of the family-member list. btnAddToList_Clicked checks the
 * form fields in a fixed order and builds a FamilyMemberModel that holds its NRC text in two
 * forms. It appends the model to FamilyMemberModelList, hands the whole list to the view model,
 * and then ResetData clears the form for the next entry. btnRemove_Clicked asks for confirmation,
 * finds the row by FamilyMemberID and passes the shortened list to the view model in the same way.
 * Both handlers share the counter i, which numbers rows and picks their colour, and they use the
 * page fields set up in the constructor.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class FamilyMemberInfoPage : ContentPage
    {
        /// <summary>
        /// Runs only through App.ExecuteIfConnected. btnAdd is disabled for the whole attempt so a
        /// second tap cannot add the same member twice, and it is turned back on at both exits,
        /// including the catch.
        /// </summary>
        private async void btnAddToList_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    btnAdd.IsEnabled = false;

                    // An empty list restarts numbering at 1, so IDs and row colours start over
                    // once every row has been removed.
                    if (FamilyMemberModelList.Count == 0)
                    {
                        btnNext.IsEnabled = false;
                        i = 1;
                    }
                    else
                    {
                        btnNext.IsEnabled = true;
                        listViewFamilyInfo.IsVisible = true;
                        stkFamilyMember.IsVisible = true;
                    }

                    // The checks form one chain, so each tap reports only the first missing or
                    // invalid field, and nothing is added until all of them pass. Whitespace-only
                    // text counts as empty for name, occupation, relationship and phone.
                    if (txtFamilyMemberName.Text == null || txtFamilyMemberName.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_Family_Member_Name, OK);
                    }
                    else if (dpkDateOfBirth.Date >= DateTime.Now.Date)
                    {
                        // A birth date of today or later is rejected, so the date has to be
                        // strictly in the past.
                        await DisplayAlert(WaLoan, FamilyMember + lblDOB.Text + PleaseFill, OK);
                    }
                    else if (FamilyMemberInfoViewModel.SelectedNrcStateIndex == -1)
                    {
                        // Index -1 means the picker has no selection, and ResetData sets every
                        // picker back to -1.
                        await DisplayAlert(WaLoan, FamilyMember + NRC + lblNrcState.Text + PleaseFill, OK);
                    }
                    else if (FamilyMemberInfoViewModel.SelectedNrcTownship == null)
                    {
                        // The township is checked as a selected object on the view model, not by
                        // its index.
                        await DisplayAlert(WaLoan, FamilyMember + NRC + lblNrcTownship.Text + PleaseFill, OK);
                    }
                    else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == -1)
                    {
                        await DisplayAlert(WaLoan, FamilyMember + NRC + lblNrcStatus.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text == null)
                    {
                        await DisplayAlert(WaLoan, FamilyMember + NRC + lblNrcSerial.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text.Length < 6)
                    {
                        // Serials shorter than 6 characters are rejected. Longer ones pass here
                        // because only the lower bound is checked.
                        await DisplayAlert(WaLoan,FamilyMember+" "+NRC+ lblNrcSerial.Text+" "+ nrcTotalNo, OK);
                    }
                    else if (FamilyMemberInfoViewModel.SelectedEconomicRelationIndex == -1)
                    {
                        await DisplayAlert(WaLoan, FamilyMember + lblEconomicRelation.Text + PleaseFill, OK);
                    }
                    else if (txtFamilyMemberOccupation.Text == null || txtFamilyMemberOccupation.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, FamilyMember + lblOccupation.Text + PleaseFill, OK);
                    }
                    else if (txtFamilyMemberRelationship.Text == null || txtFamilyMemberRelationship.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_Family_Member_RS, OK);
                    }
                    else if (txtFamilyMemberPhone.Text == null || txtFamilyMemberPhone.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_Family_Member_Phone, OK);
                    }
                    else if (txtFamilyMemberPhone.Text.Length < minPhone || txtFamilyMemberPhone.Text.Length > maxPhone)
                    {
                        // The length must lie between minPhone and maxPhone, 7 to 20 inclusive. A
                        // 6-digit number is rejected, while 7 and 20 digits pass.
                        await DisplayAlert(WaLoan, Invalid_Family_Member_Phone, OK);
                    }
                    else
                    {
                        // Maps the status picker index to the same TextResources text the
                        // constructor put into pickerNrcStatus, in the same order from 0 to 5.
                        if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 0)
                        { NrcStatus = TextResources.NRC_Citizen; }
                        else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 1)
                        { NrcStatus = TextResources.NRC_AssociateCitizen; }
                        else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 2)
                        { NrcStatus = TextResources.NRC_NaturalizedCitizen; }
                        else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 3)
                        { NrcStatus = TextResources.NRC_NationalVerification; }
                        else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 4)
                        { NrcStatus = TextResources.NRC_Monk; }
                        else if (FamilyMemberInfoViewModel.SelectedNrcStatusIndex == 5)
                        { NrcStatus = TextResources.NRC_Nun; }

                        string nrcNo = "";
                        string nrcNoUni = "";

                        // nrcNoUni always uses the TextResources text directly, and the state
                        // number is the picker index plus one. For example, index 11 with township
                        // code T, status S and serial 123456 gives "12/" followed by T, S and
                        // "123456".
                        nrcNoUni = Convert.ToString(FamilyMemberInfoViewModel.SelectedNrcStateIndex + 1) + "/" +
                        (FamilyMemberInfoViewModel.SelectedNrcTownship.nrc_township_code + NrcStatus + txtNrcNo.Text);

                        // nrcNo is the form shown in the list. Outside "unicode" mode the township
                        // code and status are passed through Converter.Uni2ZG, while nrcNoUni
                        // keeps the form that btnContinueFamilyMember_Clicked sends.
                        if (isZawGyi == "unicode")
                        {
                            nrcNo = Convert.ToString(FamilyMemberInfoViewModel.SelectedNrcStateIndex + 1) + "/" +
                       (FamilyMemberInfoViewModel.SelectedNrcTownship.nrc_township_code + NrcStatus + txtNrcNo.Text);
                        }
                        else
                        {
                            nrcNo = Convert.ToString(FamilyMemberInfoViewModel.SelectedNrcStateIndex + 1) + "/" + (Converter.Uni2ZG
                                (FamilyMemberInfoViewModel.SelectedNrcTownship.nrc_township_code) + Converter.Uni2ZG(NrcStatus) + txtNrcNo.Text);
                        }

                        FamilyMemberModel = new FamilyMemberModel();

                        // The ID comes from i, and btnRemove_Clicked later uses that ID to find
                        // the row to delete.
                        FamilyMemberModel.FamilyMemberID = i;
                        FamilyMemberModel.FamilyMemberName = txtFamilyMemberName.Text;
                        FamilyMemberModel.FamilyMemberGender = gender;

                        if (!gender)
                        {
                            FamilyMemberModel.FamilyMemberGenderName = GenderMale;
                        }
                        else
                        {
                            FamilyMemberModel.FamilyMemberGenderName = GenderFemale;
                        }

                        FamilyMemberModel.FamilyMemberEconomicRelation = FamilyMemberInfoViewModel.SelectedEconomicRelationIndex;

                        // An index other than 0 or 1 leaves the name unset, but the constructor
                        // fills pickerEconomicRelation with only those two items.
                        if (FamilyMemberInfoViewModel.SelectedEconomicRelationIndex == 0)
                        {
                            FamilyMemberModel.FamilyMemberEconomicRelationName = EconomicRelationDependent;
                        }
                        else if (FamilyMemberInfoViewModel.SelectedEconomicRelationIndex == 1)
                        {
                            FamilyMemberModel.FamilyMemberEconomicRelationName = EconomicRelationIndependent;
                        }

                        // Stored as text in dd-MMM-yyyy form, and the month abbreviation follows
                        // the current culture.
                        FamilyMemberModel.FamilyMemberDOB = dpkDateOfBirth.Date.ToString("dd-MMM-yyyy");
                        FamilyMemberModel.FamilyMemberRelationship = txtFamilyMemberRelationship.Text;
                        FamilyMemberModel.FamilyMemberNRC = nrcNo;
                        FamilyMemberModel.FamilyMemberNRCUni = nrcNoUni;
                        FamilyMemberModel.FamilyMemberOccupation = txtFamilyMemberOccupation.Text;
                        FamilyMemberModel.FamilyMemberPhone = txtFamilyMemberPhone.Text;
                        FamilyMemberModel.FamilyMemberType = FamilyMemberInfo;

                        // Rows alternate colour by ID: i = 1 gives #d6d6d6 and i = 2 gives
                        // #bebebe.
                        if (i % 2 == 0)
                        {
                            FamilyMemberModel.BackgroundColor = "#bebebe";
                        }
                        else
                        {
                            FamilyMemberModel.BackgroundColor = "#d6d6d6";
                        }

                        // The counter goes up only after the model is built, so the next member
                        // gets the next ID.
                        i = i + 1;

                        FamilyMemberModelList.Add(FamilyMemberModel);

                        // The whole list, not just the new member, is passed to the view model
                        // after each add.
                        await FamilyMemberInfoViewModel.ExecuteLoadSendFamilyMemberInfoListCommand(FamilyMemberModelList);

                        listViewFamilyInfo.IsVisible = true;
                        stkFamilyMember.IsVisible = true;

                        btnNext.IsEnabled = true;
                        // The form is cleared only after a successful add, so a failed check keeps
                        // what the user typed.
                        ResetData();
                    }
                    btnAdd.IsEnabled = true;
                }
                catch (Exception ex)
                {
                    btnAdd.IsEnabled = true;
                    System.Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Returns the form to its empty state: gentleman selected, text fields blank and every
        /// picker at -1. The birth date is set to today, which fails the date check until the user
        /// changes it.
        /// </summary>
        private void ResetData()
        {
            txtFamilyMemberName.Text = "";
            gender = false;
            imgGentlemanTap.Source = "/Resources/dawrable/check_circle_1.png";
            imgLadyTap.Source = "/Resources/dawrable/check_circle.png";

            dpkDateOfBirth.Date = DateTime.Now;
            pickerEconomicRelation.Title = lblEconomicRelation.Text;
            pickerNrcState.SelectedIndex = -1;
            pickerNrcTownship.SelectedIndex = -1;
            pickerNrcStatus.SelectedIndex = -1;
            txtNrcNo.Text = "";
            pickerEconomicRelation.SelectedIndex = -1;
            txtFamilyMemberRelationship.Text = "";
            txtFamilyMemberOccupation.Text = "";
            txtFamilyMemberPhone.Text = "";
        }

        /// <summary>
        /// disableMultiClick drops taps that arrive while a removal is still waiting on the
        /// confirmation dialog or the view model. It is cleared both on normal exit and in the
        /// catch.
        /// </summary>
        private async void btnRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick)
                {
                    return;
                }

                disableMultiClick = true;

                if (FamilyMemberModelList.Count == 0)
                {
                    btnNext.IsEnabled = false;
                    listViewFamilyInfo.IsVisible = false;
                    stkFamilyMember.IsVisible = false;
                }
                else
                {
                    btnNext.IsEnabled = true;
                    listViewFamilyInfo.IsVisible = true;
                    stkFamilyMember.IsVisible = true;
                }

                // Nothing changes unless the user answers Yes.
                if (await DisplayAlert(WaLoan, Remove_this_Information, Yes, No))
                {
                    // Removing the last row hides the list and disables btnNext.
                    if (FamilyMemberModelList.Count == 1)
                    {
                        btnNext.IsEnabled = false;

                        listViewFamilyInfo.IsVisible = false;
                        stkFamilyMember.IsVisible = false;

                        FamilyMemberModelList.Clear();
                    }

                    // The tapped Frame carries the row's FamilyMemberModel as its BindingContext,
                    // and that model's ID picks the entry to remove.
                    var grid = sender as Frame;
                    var bindingContext = grid.BindingContext as FamilyMemberModel;
                    var number = Convert.ToInt32(bindingContext.FamilyMemberID.ToString());
                    // IDs come from the counter i, which only grows while the list has rows, so
                    // IDs in the list are unique and FirstOrDefault matches at most one row.
                    var _lstTasks = FamilyMemberModelList.Where(x => (x.FamilyMemberID == number)).FirstOrDefault();
                    FamilyMemberModelList.Remove(_lstTasks);

                    await FamilyMemberInfoViewModel.ExecuteLoadSendFamilyMemberInfoListCommand(FamilyMemberModelList).ConfigureAwait(false);
                }

                disableMultiClick = false;
            }
            catch (Exception ex)
            {
                disableMultiClick = false;
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Focus on ExtraApplyText is dropped as soon as it arrives, so the field cannot take typed
        /// input.
        /// </summary>
        private void ExtraApplyText_Focused(object sender, FocusEventArgs e)
        {
            ExtraApplyText.Unfocus();
        }
    }
}
