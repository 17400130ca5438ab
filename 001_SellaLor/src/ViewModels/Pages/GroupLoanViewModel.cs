/*
 * Drives the group-loan pages. From IGroupLoanService it loads a customer's groups, one group by
 * id, the members of a group, and the loan plans or loan options for a ZALMENIX id. Text is
 * converted with Converter.Uni2ZG when isZawGyi is not "unicode". Tapping a member toggles it as a
 * guarantor, records the choice in the shared App.CustomerGroupMemberIDList, and enforces the loan
 * rule's guarantor limit with alerts on the supplied page. The loaders share IsBusy, so a call
 * made while another runs is dropped, and every failure is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Pages.LoanForm;
using SellaLor.Services;
using SellaLor.ViewModels.Base;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class GroupLoanViewModel : BaseViewModel
    {
        #region for public objects from BackgroundPage and binding object from Xaml for BackgroundPage
        public ObservableCollection<CustomerGroupMemberModel> CustGroupMemberModel { get; set; }
        public ObservableCollection<CustomerGroupModel> CustomerGroupModel { get; set; }
        public ObservableCollection<Loan_Option> LoanOptionList { get; set; }
        public Command LoadLoanPlanFromGroupItemsCommand { get; set; }
        public Command<CustomerGroupMemberModel> KickCommand { get; private set; }
        public Command<CustomerGroupMemberModel> TapCommand { get; }
        private bool isLoadOnDemand = true;
        public bool IsLoadOnDemand
        {
            get { return isLoadOnDemand; }
            set { SetProperty(ref isLoadOnDemand, value); }
        }
        private IGroupLoanService _DataClient;
        #endregion

        private Page myPage;
        private Loan_Rule loanRuleData;
        public int customer_id;
        string isZawGyi = Util.GlobalFunction.isZawGyi;
        /// <summary>
        /// Read once at construction and compared with each member's customerid to mark or refuse
        /// the current customer's own row.
        /// </summary>
        int customerId = Convert.ToInt32(Util.GlobalFunction.ReadAppSetting("CustomerID"));
        public string members = "";
        public string Loan_Apply = "";
        public string Group_Photo = "";
        public string Choose_Loan = "";
        private long zalmenixId;
        private bool loantype;
        private long loanoptionid;

        string Waloan;
        string OK;
        string Cant_Choose_Guarantor_Count_Limit;
        string You_Cannot_Choose_Yourself_Your_Grarantor;

        private bool isLeader;
        public bool IsLeader
        {
            get
            {
                return isLeader;
            }
            set { SetProperty(ref isLeader, value); }
        }

        public GroupLoanViewModel(Page myPage) : base(null)
        {
            this.myPage = myPage;
            // Copies the reference held in EligibilityForm.loanRuleData at construction. If that
            // static field is reassigned later, this instance keeps the rule it saw here.
            loanRuleData = EligibilityForm.loanRuleData;
            _DataClient = DependencyService.Get<IGroupLoanService>();
            CustGroupMemberModel = new ObservableCollection<CustomerGroupMemberModel>();
            CustomerGroupModel = new ObservableCollection<CustomerGroupModel>();
            LoanOptionList = new ObservableCollection<Loan_Option>();
            // The lambda reads the zalmenixId and loanoptionid fields when the command runs, not
            // when it is built.
            LoadLoanPlanFromGroupItemsCommand = new Command(async () => await ExecuteLoadSelectedLoanPlanItemsCommand(zalmenixId, loanoptionid));
            KickCommand = new Command<CustomerGroupMemberModel>(OnDelete);
            TapCommand = new Command<CustomerGroupMemberModel>(OnTapCommand);

            // The alert title and messages are prepared once here, converted when the app is not
            // in "unicode" mode, so that OnTapCommand can show them directly.
            if (isZawGyi == "unicode")
            {
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                Cant_Choose_Guarantor_Count_Limit = TextResources.Guarantor_Limit;
                You_Cannot_Choose_Yourself_Your_Grarantor = TextResources.You_Cannot_Choose_Yourself_Your_Grarantor;

            }
            else
            {
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                Cant_Choose_Guarantor_Count_Limit = Converter.Uni2ZG(TextResources.Guarantor_Limit);
                You_Cannot_Choose_Yourself_Your_Grarantor = Converter.Uni2ZG(TextResources.You_Cannot_Choose_Yourself_Your_Grarantor);

            }
        }


        /// <summary>
        /// Checks run in a fixed order. A tap on the current customer's own row shows the
        /// self-selection alert. Any other member is toggled only while used_member_guarantor_count
        /// is below the rule's allow_used_member_guarantor_count. With an allowance of 2, a count
        /// of 1 toggles and a count of 2 shows the limit alert. The limit check applies to
        /// deselecting as well as selecting.
        /// </summary>
        private async void OnTapCommand(CustomerGroupMemberModel obj)
        {
            // The method is async void, so exceptions cannot reach the caller. The empty catch
            // absorbs any exception, including one from a null loanRuleData.
            try
            {
                int allowMemberGuarantorCount = loanRuleData.allow_used_member_guarantor_count;
                if (customerId != obj.customerid)
                {
                    if (obj.used_member_guarantor_count < allowMemberGuarantorCount)
                    {
                        obj.IsSelected = !obj.IsSelected;

                        if (obj.IsSelected == true)
                        {
                            App.CustomerGroupMemberIDList.Add(obj);
                        }
                        else
                        {
                            // The matching entry is found by customerid. SingleOrDefault throws if
                            // more than one entry has that id, and the catch swallows that
                            // exception.
                            var itemToRemove = App.CustomerGroupMemberIDList.Where(x => x.customerid == obj.customerid).SingleOrDefault();
                            App.CustomerGroupMemberIDList.Remove(itemToRemove);
                        }
                    }
                    else
                    {
                        await myPage.DisplayAlert(Waloan, Cant_Choose_Guarantor_Count_Limit, OK);
                    }
                }
                else
                {
                    await myPage.DisplayAlert(Waloan, You_Cannot_Choose_Yourself_Your_Grarantor, OK);
                }


            }
            catch(Exception)
            {

            }




        }


        

        /// <summary>
        /// The customer_id parameter shadows the public field of the same name, and only the
        /// parameter is sent to the service.
        /// </summary>
        public async Task ExecuteLoadGroupListItemsCommand(int customer_id, long mfiid)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CustGroupMemberModel.Clear();

                var result = await _DataClient.GetGroupList(customer_id, mfiid);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in result)
                    {
                        CustGroupMemberModel.Add(item);

                    }
                }
                else
                    foreach (var item in result)
                    {
                        // The reason is converted only when present, because it may be null.
                        if (item.reason != null)
                            item.reason = Converter.Uni2ZG(item.reason);
                        CustGroupMemberModel.Add(item);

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

        public async Task ExecuteLoadGroupByCustGroupIDItemsCommand(long customer_groupid)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CustomerGroupModel.Clear();

                var result = await _DataClient.GetGroupByCustGroupID(customer_groupid);
                if (isZawGyi == "unicode")
                {
                    CustomerGroupModel.Add(result);
                }
                else
                {
                    // In this branch a null result throws when its name is converted and ends in
                    // the catch. The unicode branch adds whatever is returned as it is.
                    result.customer_group_name = Converter.Uni2ZG(result.customer_group_name);
                    CustomerGroupModel.Add(result);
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


        private void OnItemSelected()
        {
        }

        public async Task ExecuteLoadGroupMemberListItemsCommand(long customer_groupid)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                CustGroupMemberModel.Clear();

                var result = await _DataClient.GetGroupMemberList(customer_groupid);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in result)
                    {
                        // In unicode mode every member starts unchecked, and isBoxCheck is false
                        // only for the current customer's own row and true for every other row.
                        // The other branch leaves both flags as returned.
                        item.isChecked = false;

                        if (customerId == item.customerid)
                        {
                            item.isBoxCheck = false;
                        }
                        else
                        {
                            item.isBoxCheck = true;
                        }
                        CustGroupMemberModel.Add(item);

                    }
                }
                else
                    foreach (var item in result)
                    {
                        // Each member's PropertyChanged is routed to OnPropertyChanged so that
                        // IsSelected changes reach OnItemSelected. Only this branch subscribes.
                        item.PropertyChanged += OnPropertyChanged;
                        item.customer_group_name = Converter.Uni2ZG(item.customer_group_name);

                        if (item.reason != null)
                            item.reason = Converter.Uni2ZG(item.reason);

                        if (item.member_name != null)
                            item.member_name = Converter.Uni2ZG(item.member_name);

                        if (item.member_nrc != null)
                            item.member_nrc = Converter.Uni2ZG(item.member_nrc);

                        CustGroupMemberModel.Add(item);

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

        public async Task ExecuteLoadLoanPlanFromGroupItemsCommand(long zalmenixId, int loantype)
        {
            // The list is cleared before the IsBusy check, so a call dropped by the guard still
            // empties it.
            LoanOptionList.Clear();

            try
            {
                if (IsBusy)
                    return;
                IsBusy = true;

                var result = await _DataClient.GetGroupLoanPlanList(zalmenixId, loantype);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in result)
                    {
                        LoanOptionList.Add(item);
                    }
                }
                else
                {
                    foreach (var item in result)
                    {
                        // Both display strings of each option are converted before it is added, so
                        // the bound list never shows unconverted text in this mode.
                        item.loan_name = Converter.Uni2ZG(item.loan_name);
                        item.instalment_uint = Converter.Uni2ZG(item.instalment_uint);

                        LoanOptionList.Add(item);
                    }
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

        /// <summary>
        /// Fetches the options for one ZALMENIX id and loan option id.
        /// LoadLoanPlanFromGroupItemsCommand calls it with the current field values. It follows the
        /// same clear-then-guard order as the plan loader above.
        /// </summary>
        public async Task ExecuteLoadSelectedLoanPlanItemsCommand(long zalmenix_id, long loanoption_id)
        {
            LoanOptionList.Clear();

            try
            {
                if (IsBusy)
                    return;
                IsBusy = true;

                var result = await _DataClient.SelectedLoanOption(zalmenix_id, loanoption_id);
                if (isZawGyi == "unicode")
                {
                    foreach (var item in result)
                    {
                        LoanOptionList.Add(item);
                    }
                }
                else
                {
                    foreach (var item in result)
                    {
                        item.loan_name = Converter.Uni2ZG(item.loan_name);
                        item.instalment_uint = Converter.Uni2ZG(item.instalment_uint);

                        LoanOptionList.Add(item);
                    }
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


        /// <summary>
        /// Removes the member from the displayed list only. App.CustomerGroupMemberIDList is not
        /// touched, so a guarantor selected earlier stays recorded there.
        /// </summary>
        private void OnDelete(CustomerGroupMemberModel item)
        {
            CustGroupMemberModel.Remove(item);
        }

        /// <summary>
        /// Only changes to IsSelected are passed on to OnItemSelected, and all other property
        /// changes are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName == nameof(CustomerGroupMemberModel.IsSelected))
            {
                OnItemSelected();
            }
        }

    }
}
