/*
 * Two tap handlers act as a radio pair: each sets the shared gender field (false for gentleman,
 * true for lady), marks its own icon checked and clears the other.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantorPage2 : ContentPage
    {
        private void GentlemanTap(object sender, EventArgs e)
        {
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

    }
}
