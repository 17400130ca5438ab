/*
 * Fills three bindable lists for the eligibility form from ILoanEligibleService: the eligibility
 * rule questions for a loan plan, the licensed-area townships for an MFI id, and the loan pages
 * for an option. Each method clears its list, fetches the data, then appends the items one by one
 * in the service's order. All three share the IsBusy guard, so a second call made while one is
 * running returns immediately and leaves its list untouched. Failures are swallowed, and the list
 * cleared at the start stays empty.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class EligibilityFormViewModel : BaseViewModel
    {
        #region for public objects from EligibilityFormPage and binding object from Xaml for EligibilityFormPage
        public ObservableCollection<LoanEligibleModel> LoanEligibleQuestionModel { get; set; }
        public ObservableCollection<ZALMENIXLicenseAreaModel> ZALMENIXLicenseArea { get; set; }
        public Command LoadExecuteGetEligibleRuleListItemsCommand { get; set; }
        public ObservableCollection<LoanPlanPage> PageList { get; set; }
        private ILoanEligibleService LoanEligibleService;
        #endregion

        string isZawGyi = Util.GlobalFunction.isZawGyi;
        public EligibilityFormViewModel() : base(null)
        {
            LoanEligibleQuestionModel = new ObservableCollection<LoanEligibleModel>();
            LoanEligibleService = DependencyService.Get<ILoanEligibleService>();
            ZALMENIXLicenseArea = new ObservableCollection<ZALMENIXLicenseAreaModel>();
            PageList = new ObservableCollection<LoanPlanPage>();
        }

        #region function for retrieve eligible question list
        public async Task ExecuteGetEligibleRuleQuestionListItemsCommand(long LoanPlanID, EligibleValueType EligibleValueType)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {

                LoanEligibleQuestionModel.Clear();

                // Items are added as returned under either isZawGyi setting, so no text conversion
                // is applied to this list.
                var result = await LoanEligibleService.GetEligibleRuleList(LoanPlanID, EligibleValueType);                
                if (isZawGyi == "unicode")
                {
                    foreach (var item in result)
                    {
                        LoanEligibleQuestionModel.Add(item);
                    }
                }
                else
                {
                    foreach (var item in result)
                    {
                        LoanEligibleQuestionModel.Add(item);
                    }
                }
              
            }
            catch (Exception)
            {
                // A null result or a service failure ends up here. The list stays cleared and
                // IsBusy is still reset in finally.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

       #region for retrieve ZALMENIX Licensed townshop
        public async Task ExecuteGetEligibleTownshipListItemsCommand(long MFIID)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {

                ZALMENIXLicenseArea.Clear();

                // The townships are appended in the order the service returns them, so the bound
                // view shows them in that order.
                var result = await LoanEligibleService.GetZALMENIXLicenseAreaTownship(MFIID);
                foreach (var item in result)
                {
                    ZALMENIXLicenseArea.Add(item);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region for retrieve pages function
        public async Task ExecuteLoanPageItemsCommand(int optionid)
        {
            if (IsBusy)
                return;
            IsBusy = true;



            try
            {

                PageList.Clear();
                // The page list is taken synchronously through .Result. A failure surfaces as an
                // AggregateException, which the general handler below catches.
                var result = LoanEligibleService.GetPageList(optionid).Result;


                foreach (var item in result)
                {
                    PageList.Add(item);
                }



            }
            catch (Exception)
            {
                return;
            }
            finally
            {

                // Cleared in finally so that an exception or early return does not block later
                // calls.
                IsBusy = false;
            }
        }
        #endregion





    }
}
