/*
 * Event handlers for the household part of the page: a plus tap adds one to the count typed in an
 * entry, and two picker changes copy the chosen index into UserBasicInfoViewModel. Each handler
 * swallows any exception.
 */
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.User
{
    public partial class UserBasicInformation2 : ContentPage
    {
        private void LblNoOfTvAndOtherPlusTap(object sender, EventArgs e)
        {
            try
            {
                // A null text converts to 0, so the field becomes 1; text outside the Int16 range
                // or not a whole number throws, and the field keeps its old text.
                int i = Convert.ToInt16(txtNoOfTvAndOther.Text) + 1;
                txtNoOfTvAndOther.Text = i.ToString();
            }
            catch (Exception) { }
        }

        private void HouseOwnedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen, and that value is passed on
                // unchanged.
                int i = pickerHouseOwned.SelectedIndex;
                UserBasicInfoViewModel.SelectedHouseOwnedIndex = i;
            }
            catch (Exception) { }
        }

        private void HomeIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int i = pickerHouseType.SelectedIndex;
                UserBasicInfoViewModel.SelectedHouseTypeIndex = i;
            }
            catch (Exception) { }
        }

    }
}
