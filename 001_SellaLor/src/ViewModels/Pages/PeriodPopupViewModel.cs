/*
 * Pushes the loan rule page for a chosen loan rule and option onto the navigation stack given at
 * construction.
 */
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.ViewModels.Base;
using Xamarin.Forms;
namespace SellaLor.ViewModels.Pages
{
    public class PeriodPopupViewModel : BaseViewModel
    {
        public INavigation Navigation;
        public PeriodPopupViewModel(INavigation navigation)
             : base(null)
        {
            Navigation = navigation;
        }

        /// <summary>
        /// async void, so callers can't await the push or catch its exceptions.
        /// </summary>
        public async void PeriodPopup(Loan_Rule LR,Loan_Option LO)
        {
            await Navigation.PushAsync(new ZALMENIXLoanRule(LR, LO, null));
        }
    }
}
