/*
 * Lets a group loan applicant pick guarantors from their group's members and passes the choice on
 * to the next page of a paged loan form. The constructor takes the current member, loan rule and
 * customer from static fields on EligibilityForm, builds the view model and sets label text either
 * as stored or converted with Uni2ZG. On appearing, the page clears the selection list shared
 * through App and loads the group's members for GroupID. The Next handler checks the selection
 * count against the rule's guarantor_count, writes the chosen ids into the shared JObject and
 * moves to the next page.
 */
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Pages.LoanForm;
using SellaLor.Services.GroupLoan;
using SellaLor.Statics;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Converters;
using static SellaLor.Converters.Converter;



namespace SellaLor.Pages.GroupLoan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuarantorMemberPage : ContentPage
	{
        /// <summary>
        /// Static, so every instance shares it, and each constructor overwrites it with the member
        /// from EligibilityForm.
        /// </summary>
        public static CustomerGroupMemberModel CustomerGroupMember = new CustomerGroupMemberModel();
        public CustomerModel CustomerModel { get; set; }

        /// <summary>
        /// Read once, when the page is built; Convert.ToInt32 gives 0 for a null setting and throws
        /// for non-numeric text.
        /// </summary>
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        private ViewModels.Pages.GroupLoanViewModel GroupLoanView;
        public ObservableCollection<CustomerGroupMemberModel> GroupMemberLst = new ObservableCollection<CustomerGroupMemberModel>();
        public static long GroupID;
        JObject objAllInfo = new JObject();
        private GroupLoanService GroupService;
        Models.Loan_Rule loanRuleData;

        public static bool isLeader = false;
        public static bool isLoanApplied = false;
        string isZawGyi = GlobalFunction.isZawGyi;

        public long g1, g2, g3;

        private int PageNo;
        private ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();

        string Waloan, OK, Yes, No, You_Cannot_Choose_Yourself_Your_Grarantor, Please_Choose_Member_Your_Guarantor, Do_You_Want_to_choose_this_Member_Your_Guarantor,Cant_Choose_Guarantor_Count_Limit,
            Guarantor_Choose1,  Guarantor_Choose2,  Guarantor_Choose3,  Guarantor_Choose4;

        public GuarantorMemberPage (JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
		{
            this.InitializeComponent();

            // EligibilityForm's static fields must be set before this page is built; a null
            // loanRuleData would throw at the guarantor count text below.
            CustomerGroupMember = EligibilityForm.CGModel;
            loanRuleData = EligibilityForm.loanRuleData;
            CustomerModel = EligibilityForm.Customer;
            // The same JObject the caller passed in, so properties added to it in the Next handler
            // are seen by anyone holding that reference.
            objAllInfo = Data;
            PageNo = PgNo;
            PageList = PgList;

            GroupID = CustomerGroupMember.customer_groupid;

            isLeader = CustomerGroupMember.type;
            isLoanApplied = CustomerGroupMember.islocked;

            this.BindingContext = GroupLoanView = new ViewModels.Pages.GroupLoanViewModel(this);
            GroupService = new GroupLoanService();

            // Only the exact value "unicode" uses the resources unchanged; any other setting runs
            // every string through Uni2ZG.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Grarantor_Choose_Title;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                Yes = TextResources.Yes;
                No = TextResources.No;
                lblNext.Text = TextResources.Continue;
                Cant_Choose_Guarantor_Count_Limit = TextResources.Guarantor_Limit;
                Guarantor_Choose1 = TextResources.Guarantor_Choose1;
                Guarantor_Choose2 = TextResources.Guarantor_Choose2;
                Guarantor_Choose3 = TextResources.Guarantor_Choose3;
                Guarantor_Choose4 = TextResources.Guarantor_Choose4;
                HeaderText.Text = TextResources.ChooseGroupLoanGuarantor;
                You_Cannot_Choose_Yourself_Your_Grarantor = TextResources.You_Cannot_Choose_Yourself_Your_Grarantor;
                Please_Choose_Member_Your_Guarantor = TextResources.Please_Choose_Member_Your_Guarantor;
                Do_You_Want_to_choose_this_Member_Your_Guarantor = TextResources.Do_You_Want_to_choose_this_Member_Your_Guarantor;
            }
            else
            {
                Title = Uni2ZG(TextResources.Grarantor_Choose_Title);
                Waloan = Uni2ZG(TextResources.WaLoan);
                OK = Uni2ZG(TextResources.OK);
                Yes = Uni2ZG(TextResources.Yes);
                No = Uni2ZG(TextResources.No);
                lblNext.Text = Uni2ZG(TextResources.Continue);
                Cant_Choose_Guarantor_Count_Limit = Uni2ZG(TextResources.Guarantor_Limit);
                Guarantor_Choose1 = Uni2ZG(TextResources.Guarantor_Choose1);
                Guarantor_Choose2 = Uni2ZG(TextResources.Guarantor_Choose2);
                Guarantor_Choose3 = Uni2ZG(TextResources.Guarantor_Choose3);
                Guarantor_Choose4 = Uni2ZG(TextResources.Guarantor_Choose4);
                HeaderText.Text = Uni2ZG(TextResources.ChooseGroupLoanGuarantor);
                You_Cannot_Choose_Yourself_Your_Grarantor = Uni2ZG(TextResources.You_Cannot_Choose_Yourself_Your_Grarantor);
                Please_Choose_Member_Your_Guarantor = Uni2ZG(TextResources.Please_Choose_Member_Your_Guarantor);
                Do_You_Want_to_choose_this_Member_Your_Guarantor = Uni2ZG(TextResources.Do_You_Want_to_choose_this_Member_Your_Guarantor);
            }

            // With guarantor_count 2 the label reads Guarantor_Choose1 + " (2) " +
            // Guarantor_Choose2.
            GuarantorCountText.Text = Guarantor_Choose1 + " (" + loanRuleData.guarantor_count.ToString() + ") " + Guarantor_Choose2;
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            try
            {
                // Empties the shared selection so members ticked on an earlier visit are not
                // counted again.
                App.CustomerGroupMemberIDList.Clear();

                // If loading fails, the exception is caught and ignored, and GroupMemberLst keeps
                // its previous contents.
                await GroupLoanView.ExecuteLoadGroupMemberListItemsCommand(GroupID);
                GroupMemberLst = GroupLoanView.CustGroupMemberModel;

            }
            catch(Exception ex)
            {

            }
        }

        private async void btnNext_Clicked(object sender, EventArgs e)
        {
            string Members_Id = string.Empty;
            try
            {
                // This is the App list itself, not a copy, so clearing it later also clears this
                // variable.
                List<CustomerGroupMemberModel> selectedCustomerGroupMember = App.CustomerGroupMemberIDList;
                
                if (selectedCustomerGroupMember.Count <= 0)
                {
                    await DisplayAlert(Waloan, Please_Choose_Member_Your_Guarantor, OK);
                    return;
                }

                // Rejects any count other than guarantor_count; with a rule of 2 and 3 members
                // ticked, the alert shows "(2)" and the handler returns.
                if (selectedCustomerGroupMember.Count < loanRuleData.guarantor_count || selectedCustomerGroupMember.Count > loanRuleData.guarantor_count)
                {
                    await DisplayAlert(Waloan, Guarantor_Choose3 + " (" + loanRuleData.guarantor_count.ToString() + ") " + Guarantor_Choose4, OK);
                    return;
                }
                

                // Both earlier checks returned on a mismatch, so this test holds whenever
                // execution reaches it.
                if (selectedCustomerGroupMember.Count.Equals(loanRuleData.guarantor_count))
                {   

                    foreach (CustomerGroupMemberModel item in selectedCustomerGroupMember)
                    {
                        Members_Id = Members_Id + Convert.ToString(item.customerid) + ",";
                    }

                    // Drops the trailing comma: customers 5 and 9 build "5,9," and become "5,9";
                    // the guard keeps Substring from getting a negative length on an empty string.
                    Members_Id = Members_Id.Substring(0, Members_Id.LastIndexOf(",") < 0 ? 0 : Members_Id.LastIndexOf(","));

                    JObject GuarantorMember = new JObject();

                    // GuarantorMember was just created, so the key is absent and the Add branch
                    // runs.
                    if (GuarantorMember["GuarantorMemberID"] == null)
                    {
                        GuarantorMember.Add("GuarantorMemberID", Members_Id);
                    }
                    else
                    {
                        GuarantorMember["GuarantorMemberID"] = Members_Id;
                    }

                    // Replaces any earlier GuarantorMember entry, so going back and choosing again
                    // leaves one current value.
                    if (objAllInfo["GuarantorMember"] == null)
                    {
                        objAllInfo.Add(new JProperty("GuarantorMember", GuarantorMember));
                    }
                    else
                    {
                        objAllInfo["GuarantorMember"] = GuarantorMember;
                    }
                    
                    var nextpage = new PageDynamic(Navigation); 
                    // Goes to the page at index PageNo + 1 in PageList, carrying the updated
                    // objAllInfo.
                    nextpage.NavigatePage(objAllInfo, PageList, PageNo + 1 );

                    // Clears the selection after navigating, so a return to this page starts empty
                    // even before Appearing clears it again.
                    App.CustomerGroupMemberIDList.Clear();

                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
