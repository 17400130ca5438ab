/*
 * Loads the payment services for a given id and channel type into PaymentServiceList for binding.
 * ExecuteLoadPaymentServiceItemsCommand clears the list and fetches through IRepaymentService.
 * Unless isZawGyi equals "unicode", it passes each BankName through Converter.Uni2ZG before adding
 * it.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class PaidChannelsViewModel : BaseViewModel
    {
        public ObservableCollection<BankModel> PaymentServiceList { get; set; }
        public BankModel SelectedPaymentService { get; set; }

        /// <summary>
        /// A plain property with no change notification, so changes made in code don't reach
        /// bindings.
        /// </summary>
        public int SelectedPaymentServiceIndex
        {
            get { return selectedPaymentServiceIndex; }
            set { selectedPaymentServiceIndex = value; }
        }
        IRepaymentService _DataClient;
        /// <summary>
        /// Starts at -1, which is outside any index of PaymentServiceList.
        /// </summary>
        public int selectedPaymentServiceIndex = -1;
        string isZawGyi = GlobalFunction.isZawGyi;
        public PaidChannelsViewModel()
            : base(null)
        {
            _DataClient = DependencyService.Get<IRepaymentService>();
            this.SelectedPaymentService = new BankModel();
            this.PaymentServiceList = new ObservableCollection<BankModel>();
        }
        public async Task ExecuteLoadPaymentServiceItemsCommand(string zalmenixId, int ChannelType)
        {
            try
            {
                // Cleared first, so a failed fetch leaves the list empty, and an exception
                // mid-loop leaves it partly filled.
                PaymentServiceList.Clear();
                var items = await _DataClient.GetPaymentServiceList(zalmenixId, ChannelType);
                if (isZawGyi == "unicode")
                {
                    foreach (var it in items){
                        PaymentServiceList.Add(it);
                    }
                }
                else {
                    foreach (var it in items)
                    {
                        // BankName is rewritten in place on the fetched object.
                        it.BankName = Converter.Uni2ZG(it.BankName);
                        PaymentServiceList.Add(it);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
