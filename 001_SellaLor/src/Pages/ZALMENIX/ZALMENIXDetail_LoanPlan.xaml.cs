/*
 * Shows the loan plans of one ZALMENIXModel record, filtered to the loan type code passed to the
 * constructor, and opens the rule page for a chosen plan. The constructor gets the two services
 * from DependencyService, sets the title and creates a LoanPlanViewModel as binding context. It
 * also keeps that view model's LoanPlan collection in _LoanPlan. Each time the page appears, it
 * updates a network banner and resets shared GlobalFunction flags. If the view model has no plans
 * yet, it loads them, copies the plans of the matching type into _LoanPlan1, and shows a notice
 * when none match. Selecting or tapping a plan fetches its Loan_Rule and pushes ZALMENIXLoanRule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;

using SellaLor.Services;

using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Xamarin.Essentials;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXDetail_LoanPlan : ContentPage
    {
        private IMFIDetail_LoanRuleService IMFIDetail_LoanRuleService;
        private IMFIDetail_LoanPlanService IMFIDetail_LoanPlanService;
        private bool loanType = false;
        ZALMENIXModel MFIdata;



        public static List<string> periodlst = new List<string>();
        Loan_Option LP;
        LoanPlanViewModel LoanPlanViewModel;

        /// <summary>
        /// isGpLoan is a code from 0 to 3 that is later compared with each plan's loan_type. No
        /// other value matches any plan.
        /// </summary>
        public ZALMENIXDetail_LoanPlan(ZALMENIXModel item, int isGpLoan)
        {

            var icon = item.ZALMENIXLogo;
            InitializeComponent();
            this.MFIdata = item;


            isGroupLoan = isGpLoan;

            IMFIDetail_LoanPlanService = DependencyService.Get<IMFIDetail_LoanPlanService>();
            IMFIDetail_LoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();
            // isZawGyi is a field initializer, so it is already set from GlobalFunction here. Any
            // value other than "unicode" converts the title with Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                string title = TextResources.LOAN_PLAN;
                Title = title;
            }
            else
            {
                string title = TextResources.LOAN_PLAN;
                Title = Converter.Uni2ZG(title);
            }

            zalmenix_id = Convert.ToInt32(item.zalmenix_id);



            lblNoILoanPlan.IsVisible = false;

            lblNoGLoanPlan.IsVisible = false;

            // The view model gets the same id and type code that the appearing handler later uses
            // for filtering.
            BindingContext = LoanPlanViewModel = new LoanPlanViewModel(zalmenix_id, isGroupLoan);

            // _LoanPlan keeps the collection the view model exposes at this point, and the
            // appearing handler reads it after loading.
            _LoanPlan = LoanPlanViewModel.LoanPlan;

        }

        public static string ICONST = "";
        int zalmenix_id, isGroupLoan;
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            // This handler is attached to the page's Appearing event, and from here it also calls
            // the base OnAppearing.
            base.OnAppearing();


            // Check internet connection
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                // Connection to internet is available                    
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
            else
            {
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;

            }


            // CLEAR GROUPID 
            GlobalFunction.WriteAppSetting("groupid", "");
            // These shared flags are reset on every appearance. Only the group-loan branch below
            // can set loan_type_flag back to true.
            GlobalFunction.loan_type_flag = false;
            GlobalFunction.select_loan_plan_flag = false;
            GlobalFunction.loanapply_grouplist_flag = false;
            // This persists Application.Current.Properties, so the cleared groupid is saved before
            // the plans load.
            await Application.Current.SavePropertiesAsync();

            try
            {

                // Loading and filtering run only while the view model's list is empty. Once plans
                // exist, later appearances keep the current list and labels as they are.
                if (LoanPlanViewModel.LoanPlan.Count == 0)
                {
                    if (_LoanPlan.Count <= 0)
                    {
                        await Task.Run(() =>
                        {
                            LoanPlanViewModel.LoadItemsCommand.Execute(null);
                        });
                    }
                    _LoanPlan1.Clear();
                    // This keeps only the plans whose loan_type equals the page's code. For
                    // example, with isGroupLoan 2 and plans of types 0, 2 and 2, _LoanPlan1 ends
                    // up with the two type-2 plans.
                    foreach (var item in _LoanPlan)
                    {
                        if (isGroupLoan == 0)
                        {
                            if (item.loan_type == 0)
                                _LoanPlan1.Add(item);
                        }
                        else if (isGroupLoan == 1)
                        {
                            if (item.loan_type == 1)
                                _LoanPlan1.Add(item);
                        }
                        else if (isGroupLoan == 2)
                        {
                            if (item.loan_type == 2)
                                _LoanPlan1.Add(item);
                        }
                        else if (isGroupLoan == 3)
                        {
                            if (item.loan_type == 3)
                                _LoanPlan1.Add(item);
                        }

                    }

                    this.loanlist.ItemsSource = _LoanPlan1;
                    // When nothing matches, code 1 shows lblNoGLoanPlan and sets loan_type_flag to
                    // true. Codes 0, 2 and 3 show lblNoILoanPlan with the text set just before it.
                    if (_LoanPlan1.Count == 0)
                    {
                        if (isGroupLoan == 0)
                        {
                            lblNoILoanPlan.Text = "No Staff Loan...";
                            lblNoILoanPlan.IsVisible = true;
                            lblNoGLoanPlan.IsVisible = false;
                            GlobalFunction.loan_type_flag = false;
                            await Application.Current.SavePropertiesAsync();
                        }
                        else if (isGroupLoan == 1)
                        {
                            lblNoILoanPlan.Text = "No Staff Group Loan...";
                            lblNoILoanPlan.IsVisible = false;
                            lblNoGLoanPlan.IsVisible = true;
                            GlobalFunction.loan_type_flag = true;
                            await Application.Current.SavePropertiesAsync();
                        }
                        else if (isGroupLoan == 2)
                        {
                            lblNoILoanPlan.Text = "No SME Loan...";
                            lblNoILoanPlan.IsVisible = true;
                            lblNoGLoanPlan.IsVisible = false;
                            GlobalFunction.loan_type_flag = false;
                            await Application.Current.SavePropertiesAsync();
                        }
                        else if (isGroupLoan == 3)
                        {
                            lblNoILoanPlan.Text = "No SME Group Loan...";
                            lblNoILoanPlan.IsVisible = true;
                            lblNoGLoanPlan.IsVisible = false;
                            GlobalFunction.loan_type_flag = false;
                            await Application.Current.SavePropertiesAsync();
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // A failure while loading is only logged. The list keeps whatever _LoanPlan1
                // already holds.
                Console.WriteLine("not found loan plan" + ex.StackTrace);
            }

        }

        public ObservableCollection<Loan_Option> _LoanPlan = new ObservableCollection<Loan_Option>();
        public ObservableCollection<Loan_Option> _LoanPlan1 = new ObservableCollection<Loan_Option>();

        public IEnumerable<Loan_Option> _LoanPlanOne = new List<Loan_Option>();

        string isZawGyi = GlobalFunction.isZawGyi;
        List<Loan_Option> lstList = new List<Loan_Option>();
        /// <summary>
        /// This handles a selection change on the list, using SelectedItemChangedEventArgs.
        /// </summary>
        async void TapGestureRecognizer_Tapped(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {

            // The list is disabled so that repeated selections cannot start a second rule fetch
            // and push while one is in progress. It is enabled again after the catch, even when an
            // error occurs.
            loanlist.IsEnabled = false;
            try
            {
                Loan_Option item = e.SelectedItem as Loan_Option;
                // Clearing the selection below raises the selection event again with no item, and
                // this check makes that second call do nothing.
                if (item != null)
                {
                    // The plan is passed to the rule service, and the rule it returns goes to the
                    // rule page together with the plan.
                    Loan_Rule lr = await IMFIDetail_LoanRuleService.GetLoanRule(item);
                    await Navigation.PushAsync(new ZALMENIXLoanRule(lr, item, null));
                }
                // Clearing the selection lets the user choose the same plan again after coming
                // back from the rule page.
                loanlist.SelectedItem = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            loanlist.IsEnabled = true;

        }

        /// <summary>
        /// This tap handler does the same fetch and push as the selection handler, but runs its
        /// body through App.ExecuteIfConnected.
        /// </summary>
        async void TapGestureRecognizer_Tapped1(object sender, ItemTappedEventArgs e)
        {

            await App.ExecuteIfConnected(async () =>
            {
                loanlist.IsEnabled = false;

                try
                {
                    Loan_Option item = e.Item as Loan_Option;


                    if (item != null)
                    {
                        Loan_Rule lr = await IMFIDetail_LoanRuleService.GetLoanRule(item);
                        await Navigation.PushAsync(new ZALMENIXLoanRule(lr, item, null));
                    }

                    // The selection is cleared here too, so a tapped row does not stay highlighted
                    // and can be chosen again.
                    loanlist.SelectedItem = null;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                loanlist.IsEnabled = true;

            });
        }
    }
}
