/*
 * Turns a position in a loan plan's ordered page list into the page to push next. Each pageid from
 * 1 to 10 maps to one form page, and every page receives the same allInfo object, the list and its
 * own position. Ids outside that range are skipped by moving on to the next position. A position
 * at or past the end opens LoanApplyConfirm. Every push goes to the INavigation given at
 * construction.
 */
using SellaLor.Models;
using SellaLor.Pages.GroupLoan;
using SellaLor.Pages.LoanForm;
using SellaLor.Pages.User;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SellaLor.Pages
{
    // Opens the loan application page that the plan's page list (server, GetPageList) names at pageNo; after the last one LoanApplyConfirm.
    public class PageDynamic
    {
        private INavigation Navigation;

        public PageDynamic(INavigation navigation)
        {
            Navigation = navigation;
        }

        /// <summary>
        /// pageNo is a zero-based index into pageList; e.g. with 3 entries, pageNo 3 opens
        /// LoanApplyConfirm.
        /// </summary>
        public async void NavigatePage(JObject allInfo, ObservableCollection<LoanPlanPage> pageList, int pageNo)
        {
            Page page;
            if (pageNo >= pageList.Count)
            {
                page = new LoanApplyConfirm(allInfo, pageList, pageNo);
            }
            else
            {
                // Only the entry's pageid selects the page; srno and any other field are not
                // consulted here.
                switch (pageList[pageNo].pageid)
                {
                    case 1: page = new UserBasicInformation1(allInfo, pageList, pageNo); break;
                    case 2:
                        // The statics are set before LoanApplyForm is built, so EligibilityForm
                        // holds this call's info, list and position whenever anything reads them
                        // afterwards.
                        EligibilityForm.objAllInfo = allInfo;
                        EligibilityForm.PageStatusList = pageList;
                        EligibilityForm.PageNo = pageNo;
                        page = new LoanApplyForm(allInfo, pageList, pageNo);
                        break;
                    case 3: page = new SMELoan(allInfo, pageList, pageNo); break;
                    case 4: page = new LoanAdvance(allInfo, pageList, pageNo); break;
                    case 5: page = new Pinkslip(allInfo, pageList, pageNo); break;
                    case 6: page = new FamilyMemberInfoPage(allInfo, pageList, pageNo); break;
                    case 7: page = new GuarantorMemberPage(allInfo, pageList, pageNo); break;
                    case 8: page = new LoanApplyGuarantor(allInfo, pageList, pageNo); break;
                    case 9: page = new LoanApplyGuarantorPage2(allInfo, pageList, pageNo); break;
                    case 10: page = new LoanApplyGuarantorPage3(allInfo, pageList, pageNo); break;
                    default:
                        // An unknown id moves to the next index; e.g. ids {1, 12, 5} at pageNo 1
                        // skip 12 and open Pinkslip at index 2. If every remaining id is unknown,
                        // the calls run to the end of the list and open LoanApplyConfirm.
                        NavigatePage(allInfo, pageList, pageNo + 1);
                        return;
                }
            }
            // Reached only with page assigned; the skip branch returns above, leaving the push to
            // the inner call.
            await Navigation.PushAsync(page);
        }
    }
}
