/*
 * Loads the loan options for one id and loan type from IMFIDetail_LoanPlanService into LoanPlan
 * and sets Visible to report whether any were found. The constructor stores both values, and
 * LoadItemsCommand passes them to InitializeAsync, which stamps each option with App.IMG and,
 * unless GlobalFunction.isZawGyi is "unicode", rewrites loan_name and instalment_uint with
 * Converter.Uni2ZG.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.ViewModels.Base;
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using SellaLor.Util;
using System.Collections.ObjectModel;
using SellaLor.Converters;

namespace SellaLor.ViewModels.Pages
{
    public class LoanPlanViewModel : Base.BaseViewModel
    {
        private bool visible;
        
        private IMFIDetail_LoanPlanService _DataClient;

        public ObservableCollection<Loan_Option> LoanPlan { get; set; }
        public Command LoadItemsCommand { get; }
        public Task Initialization { get; private set; }
        public int zalmenix_id;
        public  int loanType;

        public bool Visible
        {
            get => visible;
            // SetProperty notifies bound views when InitializeAsync changes the value.
            set => SetProperty(ref visible, value);
        }

        string isZawGyi = GlobalFunction.isZawGyi;

        public LoanPlanViewModel(int id, int loan_type)
            : base(null)
        {
            zalmenix_id = id;
            loanType = loan_type;
            _DataClient = DependencyService.Get<IMFIDetail_LoanPlanService>();
            LoanPlan = new ObservableCollection<Loan_Option>();
        
            LoadItemsCommand = new Command(async () => await InitializeAsync(zalmenix_id, loanType));


        }

        
        public async Task InitializeAsync(int zalmenix_id, int loan_type)
        {
            // Cleared before the IsBusy check, so a call that returns early because another load
            // is running still empties the list.
            LoanPlan.Clear();
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                var items = await this._DataClient.GetList(zalmenix_id, loan_type);

                if(isZawGyi=="unicode")
                {
                    foreach (var item in items)
                    {
                        item.ZALMENIXLogo = App.IMG;
                        LoanPlan.Add(item);
                    }
                }
                else
                {
                    foreach (var item in items)
                    {
                        item.ZALMENIXLogo = App.IMG;
                        item.loan_name = Converter.Uni2ZG(item.loan_name);
                        item.instalment_uint = Converter.Uni2ZG(item.instalment_uint);
                        LoanPlan.Add(item);
                    }
                }

                // Visible becomes true when no option was added, for example after an empty
                // result, and false once at least one option is listed.
                if (LoanPlan.Count == 0 || items == null)
                {
                    LoanPlan.Clear();
                    Visible = true;
                }
                else
                {
                    Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Returning still runs finally, so IsBusy is reset, and Visible keeps its previous
                // value.
                return;
            }
            finally
            {
                IsBusy = false;
            }

        }
    }
}
