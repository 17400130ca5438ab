/*
 * Loads the home view's data: loan plan categories, institutions, every loan plan, the first
 * institution for the banner, and the app version. Each load is a separate call the page makes.
 * The three list loads go through the static Fill, which awaits the service, replaces the
 * collection's contents and writes any error to the console. ExecuteLoadZALMENIXDetailItemsCommand
 * depends on ZALMENIXList and loads it first when it is empty.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Services.ZALMENIXService;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class MFICViewListViewModel : BaseViewModel
    {
        private readonly IMFIListService _DataClient;
        private readonly IMFICViewListService _ViewListClient;
        private readonly IMFIDetail_LoanPlanService _LoanPlanClient;

        public ObservableCollection<ZALMENIXLoanPlanModel> ZALMENIXLoanPlanViewList { get; set; }
        public ObservableCollection<ZALMENIXModel> ZALMENIXList { get; set; }
        public ObservableCollection<Loan_Option> LoanPlanList { get; set; }
        public ZALMENIXModel ZALMENIXDetail { get; set; }
        /// <summary>
        /// A public field, not a property, so setting it raises no change notification.
        /// </summary>
        public string Version = "";

        /// <summary>
        /// There is no Navigation for this view model.
        /// </summary>
        public MFICViewListViewModel()
            : base(null)
        {
            _DataClient = DependencyService.Get<IMFIListService>();
            _ViewListClient = DependencyService.Get<IMFICViewListService>();
            _LoanPlanClient = DependencyService.Get<IMFIDetail_LoanPlanService>();
            ZALMENIXLoanPlanViewList = new ObservableCollection<ZALMENIXLoanPlanModel>();
            ZALMENIXList = new ObservableCollection<ZALMENIXModel>();
            LoanPlanList = new ObservableCollection<Loan_Option>();
        }

        public Task ExecuteLoadZALMENIXLoanPlanListItemsCommand()
        {
            return Fill(ZALMENIXLoanPlanViewList, () => _ViewListClient.GetLoanPlanViewList());
        }

        public Task ExecuteLoadZALMENIXListItemsCommand()
        {
            return Fill(ZALMENIXList, () => _DataClient.GetList());
        }

        // every active loan plan of every institution
        public Task ExecuteLoadPristineListItemsCommand()
        {
            return Fill(LoanPlanList, () => _LoanPlanClient.GetList(0, -1));
        }

        /// <summary>
        /// When load throws, the list is left unchanged. When it returns null, Clear has already
        /// run and the foreach throws, so the list ends up empty. Either way the error is only
        /// written to the console.
        /// </summary>
        static async Task Fill<T>(ObservableCollection<T> list, Func<Task<IEnumerable<T>>> load)
        {
            try
            {
                var items = await load();
                list.Clear();
                foreach (var item in items)
                {
                    // Items are added one at a time, so a bound view gets one change event per
                    // item after the reset from Clear.
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // the lending company of the banner: the first institution of the list
        public async Task ExecuteLoadZALMENIXDetailItemsCommand()
        {
            // The list is loaded only when empty; a filled list is reused without a new request.
            if (ZALMENIXList.Count == 0)
            {
                await ExecuteLoadZALMENIXListItemsCommand();
            }
            // Picks the lowest order; OrderBy is stable, so ties keep list order. An empty list
            // leaves ZALMENIXDetail null. It is a plain auto-property, so setting it notifies no
            // binding.
            ZALMENIXDetail = ZALMENIXList.OrderBy(x => x.order).FirstOrDefault();
        }

        public async Task ExecuteLoadVersion()
        {
            try
            {
                var version = await _DataClient.GetVersion();
                // GetVersion returns null when the request fails, so ToString throws and the catch
                // leaves Version as it was.
                Version = version.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
