/*
 * Builds the staff-loan application page and fills its pickers and eligibility sections from data
 * the eligibility step left behind. The constructor copies the loan rule and the state, township
 * and state-of-townships id lists from EligibilityForm's static fields, localizes every label in
 * Unicode or Zawgyi, and queues an async load on the main thread. That load fetches the file-type
 * eligibility rules, the company list and the customer record, reads states and townships from the
 * local database, and downloads and caches them if the database is empty. It then filters them by
 * the id lists into StateUZ and TownshipUZ. The Appearing handler repeats the same load after
 * re-reading EligibilityForm's fields, so returning to the page picks up changed rules. Two
 * helpers record and check uploaded file paths in _eligibleFileListData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using dotMorten.Xamarin.Forms;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using static SellaLor.Models.CompanyModel;
using static SellaLor.Util.GlobalFunction;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyForm : ContentPage
    {
        /// <summary>
        /// Created and set as BindingContext at the end of the constructor; every queued load below
        /// calls through it, so it must be assigned before that work runs.
        /// </summary>
        private LoanApplyFormViewModel LoanApplyFormViewModel;
        /// <summary>
        /// Resolved through DependencyService in the constructor.
        /// </summary>
        private ILoanApplyFormService LoanApplyFormService;

        /// <summary>
        /// Replaced with a fresh instance in each constructor call.
        /// </summary>
        public LoanApplyModel LoanApplyModel { get; set; }
        public CompanyModel CompanyModel { get; set; }
        public CompanyModel MyCompanyModel { get; set; }

        /// <summary>
        /// Holds a salary value as a whole number; this part of the class only declares it.
        /// </summary>
        private long salary;

        /// <summary>
        /// Public, initialized once and never reassigned here, so bindings to it keep pointing at
        /// the same collection.
        /// </summary>
        public ObservableCollection<CustomerModel> _Customer = new ObservableCollection<CustomerModel>();

        private ZXingScannerPage scanPage;

        /// <summary>
        /// Set from the constructor's Data argument, and replaced by EligibilityForm.objAllInfo
        /// each time the page appears.
        /// </summary>
        private JObject objAllInfo;
        /// <summary>
        /// Reset to an empty JObject whenever file-type eligibility rules are found for the plan.
        /// </summary>
        private JObject _eligibleData;
        /// <summary>
        /// Each entry is read by EligibleID, FilePath and Message; setEligibleFile writes paths
        /// into it and checkEligibleFile scans it for empty ones.
        /// </summary>
        private JArray _eligibleFileListData;

        /// <summary>
        /// These public strings start empty.
        /// </summary>
        public string companyname = "";
        public string verificationID = "";
        public string employeeName = "";
        public string nrc = "";
        public string qrResult = "";
        /// <summary>
        /// Position of this page within PageList; refreshed from EligibilityForm.PageNo on every
        /// appearance.
        /// </summary>
        private int PageNo;
        private ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();

        /// <summary>
        /// Taken from EligibilityForm.loanRuleData; min_income, option_id and
        /// zalmenix_waloanverifycompanystatus are read from it here.
        /// </summary>
        Loan_Rule loanRuleData;

        /// <summary>
        /// Compared with the literal "unicode"; any other value sends every displayed string
        /// through Converter.Uni2ZG.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// Copied once when the page is created, so later changes to the global flag do not reach
        /// this instance.
        /// </summary>
        private bool loanTypeFlag = GlobalFunction.loan_type_flag;

        /// <summary>
        /// Field initializers run before the constructor body. Convert.ToInt32 turns a null setting
        /// into 0 but throws FormatException on non-numeric text, which would stop the page from
        /// being built.
        /// </summary>
        int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        /// <summary>
        /// Passed with phoneno to load the customer record.
        /// </summary>
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

        private bool blackListStatus = false;
        private bool QRblackListStatus = false;
        /// <summary>
        /// Loan plan id, taken from loanRuleData.option_id; it selects which eligibility rules are
        /// fetched.
        /// </summary>
        private long LoanPlanID = 0;

        /// <summary>
        /// State ids allowed in the state picker; when empty, all states are offered.
        /// </summary>
        List<long> stidlist;
        /// <summary>
        /// Township ids offered one by one, in addition to whole states listed in allstlist.
        /// </summary>
        List<long> twidlist;
        /// <summary>
        /// State ids whose townships are all offered.
        /// </summary>
        List<long> allstlist;

        /// <summary>
        /// Localized message texts, filled by the constructor in either Unicode or Zawgyi form for
        /// later alerts.
        /// </summary>
        string Waloan, OK, FillCompanyName, InvalidCompanyName, FillEnrollNo,
               InvalidDOJ, FillSalary, SalaryNotCompatible, FillCurrentDesignation, FillCompanyAddress,
               FillJobTitle, Your, Please_fill, Current, InvalidDOJob, FillIncomeAmount, IncomeAmountNotCompatible, FillJobAddress,
               AlreadyScannedQRCode, ScanQRCode, WrongQRCode, FillPayslip, InvalidBlackListStatus;
        /// <summary>
        /// Copied from loanRuleData.zalmenix_waloanverifycompanystatus in the constructor and on
        /// every appearance.
        /// </summary>
        int NCFlag;
        bool newCompanyflag = false;

        /// <summary>
        /// Data, PgList and PgNo seed objAllInfo, PageList and PageNo. ContentPage_Appearing later
        /// overwrites them from EligibilityForm's static fields.
        /// </summary>
        public LoanApplyForm(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            // Must run first, because the rest of the constructor writes to named controls such as
            // txtQRstatus and pickerState.
            InitializeComponent();
            // EligibilityForm.loanRuleData must already be set; loanRuleData is dereferenced on
            // the following lines.
            loanRuleData = EligibilityForm.loanRuleData;
            objAllInfo = Data;
            PageList = PgList;
            PageNo = PgNo;
            stidlist = EligibilityForm.stidlist;
            twidlist = EligibilityForm.twidlist;
            allstlist = EligibilityForm.allstlist;
            NCFlag = loanRuleData.zalmenix_waloanverifycompanystatus;
            LoanPlanID = loanRuleData.option_id;

            // Both branches set the same labels and messages from TextResources. The else branch
            // converts each string with Uni2ZG so it shows correctly when the device uses Zawgyi.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.StaffLoan;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                txtQRstatus.Text = TextResources.Scan_Your_QRCode_Payslip;
                lblOr.Text = TextResources.OR;
                lblEnrollNo.Text = TextResources.EnrollmentNo;
                lblJoinedOn.Text = TextResources.Joined_On;
                lblSalary.Text = TextResources.Salary;
                lblDesignation1.Text = TextResources.Designation;
                lblCompanyAddress.Text = TextResources.CompanyAddress;
                lblUploadRequirement1.Text = TextResources.Upload_Requirement;
                btnNext1.Text = TextResources.Continue;

                lblAddress.Text = TextResources.Address;
                lblState.Text = TextResources.Division_State;
                lblTownship.Text = TextResources.Township;

                pickerState.Title = TextResources.Division_State;
                pickerTownship.Title = TextResources.Township;

                FillCompanyName = TextResources.Fill_Your_Company_Name;
                InvalidCompanyName = TextResources.CompanyName_Invalid;
                FillEnrollNo = TextResources.Fill_Your_EnrollNo;
                InvalidDOJ = TextResources.DateOfJoin_Invalid;
                FillSalary = TextResources.Fill_Your_Salary;
                SalaryNotCompatible = TextResources.Salary_NotCompatible_WithLoanPlan;
                FillCurrentDesignation = TextResources.Fill__Your_Current_Designation;
                FillCompanyAddress = TextResources.Fill_Your_Company_Address;
                FillJobTitle = TextResources.Fill_Your_JobTitle;
                InvalidDOJob = TextResources.StartDateOfJob_Invalid;
                FillIncomeAmount = TextResources.Fill_Your_Income_Amount;
                IncomeAmountNotCompatible = TextResources.IncomeAmount_NotCompatible_WithLoanPlan;
                FillJobAddress = TextResources.Fill_Your_JobAddress;
                AlreadyScannedQRCode = TextResources.You_Have_Scanned_QRCode;
                ScanQRCode = TextResources.Scan_Your_QRCode_Payslip;
                WrongQRCode = TextResources.Scan_QRCode_Again;
                Your = TextResources.Your;
                Please_fill = TextResources.Please_Fill;
                Current = TextResources.Current;
                InvalidBlackListStatus = TextResources.Company_Blacklist_Msg;


            }
            else
            {
                // Every text in this branch goes through Converter.Uni2ZG, matching one-to-one the
                // assignments in the Unicode branch.
                Title = Converter.Uni2ZG(TextResources.StaffLoan);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                txtQRstatus.Text = Converter.Uni2ZG(TextResources.Scan_Your_QRCode_Payslip);
                lblOr.Text = Converter.Uni2ZG(TextResources.OR);
                lblEnrollNo.Text = Converter.Uni2ZG(TextResources.EnrollmentNo);
                lblJoinedOn.Text = Converter.Uni2ZG(TextResources.Joined_On);
                lblSalary.Text = Converter.Uni2ZG(TextResources.Salary);
                lblDesignation1.Text = Converter.Uni2ZG(TextResources.Designation);
                lblCompanyAddress.Text = Converter.Uni2ZG(TextResources.CompanyAddress);
                lblUploadRequirement1.Text = Converter.Uni2ZG(TextResources.Upload_Requirement);
                btnNext1.Text = Converter.Uni2ZG(TextResources.Continue);

                lblAddress.Text = Converter.Uni2ZG(TextResources.Address);
                lblState.Text = Converter.Uni2ZG(TextResources.Division_State);
                lblTownship.Text = Converter.Uni2ZG(TextResources.Township);

                pickerState.Title = Converter.Uni2ZG(TextResources.Division_State);
                pickerTownship.Title = Converter.Uni2ZG(TextResources.Township);

                FillCompanyName = Converter.Uni2ZG(TextResources.Fill_Your_Company_Name);
                InvalidCompanyName = Converter.Uni2ZG(TextResources.CompanyName_Invalid);
                FillEnrollNo = Converter.Uni2ZG(TextResources.Fill_Your_EnrollNo);
                InvalidDOJ = Converter.Uni2ZG(TextResources.DateOfJoin_Invalid);
                FillSalary = Converter.Uni2ZG(TextResources.Fill_Your_Salary);
                SalaryNotCompatible = Converter.Uni2ZG(TextResources.Salary_NotCompatible_WithLoanPlan);
                FillCurrentDesignation = Converter.Uni2ZG(TextResources.Fill__Your_Current_Designation);
                FillCompanyAddress = Converter.Uni2ZG(TextResources.Fill_Your_Company_Address);
                FillJobTitle = Converter.Uni2ZG(TextResources.Fill_Your_JobTitle);
                InvalidDOJob = Converter.Uni2ZG(TextResources.StartDateOfJob_Invalid);
                FillIncomeAmount = Converter.Uni2ZG(TextResources.Fill_Your_Income_Amount);
                IncomeAmountNotCompatible = Converter.Uni2ZG(TextResources.IncomeAmount_NotCompatible_WithLoanPlan);
                FillJobAddress = Converter.Uni2ZG(TextResources.Fill_Your_JobAddress);
                AlreadyScannedQRCode = Converter.Uni2ZG(TextResources.You_Have_Scanned_QRCode);
                ScanQRCode = Converter.Uni2ZG(TextResources.Scan_Your_QRCode_Payslip);
                WrongQRCode = Converter.Uni2ZG(TextResources.Scan_QRCode_Again);
                Your = Converter.Uni2ZG(TextResources.Your);
                Please_fill = Converter.Uni2ZG(TextResources.Please_Fill);
                Current = Converter.Uni2ZG(TextResources.Current);
                InvalidBlackListStatus = Converter.Uni2ZG(TextResources.Company_Blacklist_Msg);


            }
            // Asks the platform service for a permission by code 3 before the device identifier is
            // read on the next line.
            DependencyService.Get<IDeviceInfo>().RequestAndroidPermission(3);
            // Stored on the App class, so the identifier is shared app-wide and not just with this
            // page.
            App._DEVICE_ID = DependencyService.Get<IDeviceInfo>().GetIdentifier();

            LoanApplyFormService = DependencyService.Get<ILoanApplyFormService>();
            LoanApplyModel = new LoanApplyModel();
            CompanyModel = new CompanyModel();

            // A zero minimum leaves the placeholder empty. Without this branch the "#,#" format
            // would turn 0 into an empty string and show only " kyats (Minimum)".
            if (loanRuleData.min_income == 0)
            {
                txtSalary.Placeholder = "";
            }
            else
            {
                // The invariant culture fixes the comma as group separator: a min_income of 300000
                // becomes "300,000 kyats (Minimum)".
                txtSalary.Placeholder = loanRuleData.min_income.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture) + " kyats (Minimum)";
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Loads the plan's eligibility rules of the File kind into LoanEligibleModel.
                    await LoanApplyFormViewModel.ExecuteGetEligibleRuleListItemsCommand(LoanPlanID, EligibleValueType.File);
                    if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0)
                    {
                        // Clears the reload flag and starts a fresh _eligibleData before the rule
                        // list is drawn.
                        _reLoadEligibleRuleList = false;
                        _eligibleData = new JObject();

                        // Picks the rule list by employment. 0 is shown, with the employment stack
                        // visible, when CustomerModel.Employment is false; 1 is shown and the
                        // stack hidden otherwise.
                        if (!CustomerModel.Employment)
                        {
                            showEligibleRuleList(0);
                            stackEmp.IsVisible = true;
                        }
                        else
                        {
                            showEligibleRuleList(1);
                            stackEmp.IsVisible = false;
                        }
                    }

                    // The view model receives the same customer identifiers that were read from
                    // app settings.
                    LoanApplyFormViewModel.zalmenixId = zalmenixId;
                    LoanApplyFormViewModel.customer_id = customerId;
                    LoanApplyFormViewModel.phone_no = phoneno;

                    // Cleared before the reload so that entries from an earlier load are not shown
                    // twice.
                    LoanApplyFormViewModel.PublicCompanyModelList.Clear();

                    // Fetches companies for zalmenixId, then copies them one by one into
                    // PublicCompanyModelList, the list the page exposes.
                    await LoanApplyFormViewModel.ExecuteLoadCompanyItemsCommand(zalmenixId);
                    _Company = LoanApplyFormViewModel.CompanyModelList;
                    foreach (var i in _Company)
                    {
                        LoanApplyFormViewModel.PublicCompanyModelList.Add(i);
                    }

                    // Only the first returned customer is used. When none come back, CustomerModel
                    // keeps its previous value.
                    await LoanApplyFormViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
                    if (LoanApplyFormViewModel.CustomerModel.Count > 0)
                    {
                        CustomerModel = LoanApplyFormViewModel.CustomerModel[0];
                    }

                    //GetState
                    State = await App.DB.GetStateListAsync();
                    // An empty local table triggers a download. The fetched list is used right
                    // away and also written to the database for later visits.
                    if (State.ToList().Count <= 0)
                    {
                        await LoanApplyFormViewModel.ExecuteLoadAllStateItemsCommand();
                        if (LoanApplyFormViewModel.State.ToList().Count > 0)
                        {
                            State = LoanApplyFormViewModel.State.ToList();
                            // The save is started without await, so filtering continues with the
                            // downloaded list while the write runs.
                            App.DB.SaveStateListAsync(LoanApplyFormViewModel.State);
                        }
                    }

                    //GetTownship
                    Township = await App.DB.GetTownshipListAsync();
                    // Townships follow the same rule: local database first, download and cache
                    // only when the table is empty.
                    if (Township.ToList().Count <= 0)
                    {
                        await LoanApplyFormViewModel.ExecuteLoadAllTownshipItemsCommand();
                        if (LoanApplyFormViewModel.Township.ToList().Count > 0)
                        {
                            Township = LoanApplyFormViewModel.Township.ToList();
                            App.DB.SaveTownshipListAsync(LoanApplyFormViewModel.Township);
                        }
                    }

                    // Both filtered lists are emptied before they are rebuilt from the id lists
                    // below.
                    StateUZ.Clear();
                    TownshipUZ.Clear();

                    // With state ids given, states are added in stidlist order and only those
                    // whose stateid matches. The break stops at the first match for each id. An id
                    // with no matching state adds nothing.
                    if (stidlist.Count > 0)
                    {
                        foreach (var i in stidlist)
                        {
                            foreach (var k in State)
                            {
                                if (i == k.stateid)
                                {
                                    if (isZawGyi == "unicode")
                                    {
                                        StateUZ.Add(k);
                                    }
                                    else
                                    {
                                        // The conversion overwrites state_name on the item itself,
                                        // so the Zawgyi text is what the picker shows.
                                        k.state_name = Converter.Uni2ZG(k.state_name);
                                        StateUZ.Add(k);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (isZawGyi == "unicode")
                        {
                            // StateUZ is then the State list itself, not a copy.
                            StateUZ = State;
                        }
                        else
                        {
                            foreach (var k in State)
                            {
                                // Without a state filter, every state is converted to Zawgyi and
                                // added, in database order.
                                k.state_name = Converter.Uni2ZG(k.state_name);
                                StateUZ.Add(k);
                            }
                        }
                    }

                    // Townships are added for each id in twidlist at its first match, then for
                    // every township whose stateid is in allstlist. A township matching both lists
                    // is therefore added twice.
                    if (twidlist.Count > 0)
                    {
                        foreach (var i in twidlist)
                        {
                            foreach (var k in Township)
                            {
                                if (i == k.townshipid)
                                {
                                    if (isZawGyi == "unicode")
                                    {
                                        TownshipUZ.Add(k);
                                    }
                                    else
                                    {
                                        k.township_name = Converter.Uni2ZG(k.township_name);
                                        TownshipUZ.Add(k);
                                    }
                                    break;
                                }
                            }
                        }
                        // Adds every township of each state in allstlist, with no break, so each
                        // state contributes all of its townships.
                        if (allstlist.Count > 0)
                        {
                            foreach (var i in allstlist)
                            {
                                foreach (var k in Township)
                                {
                                    if (i == k.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            TownshipUZ.Add(k);
                                        }
                                        else
                                        {
                                            k.township_name = Converter.Uni2ZG(k.township_name);
                                            TownshipUZ.Add(k);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // Without individual township ids, the township list comes only from whole
                        // states in allstlist. If that list is empty too, every township is used.
                        if (allstlist.Count > 0)
                        {
                            foreach (var i in allstlist)
                            {
                                foreach (var k in Township)
                                {
                                    if (i == k.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            TownshipUZ.Add(k);
                                        }
                                        else
                                        {
                                            k.township_name = Converter.Uni2ZG(k.township_name);
                                            TownshipUZ.Add(k);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            if (isZawGyi == "unicode")
                            {
                                // As with states, TownshipUZ becomes the same list as Township.
                                TownshipUZ = Township;
                            }
                            else
                            {
                                foreach (var k in Township)
                                {
                                    k.township_name = Converter.Uni2ZG(k.township_name);
                                    TownshipUZ.Add(k);
                                }
                            }
                        }
                    }

                    // Only the state picker gets its source here. Its Title was localized in the
                    // constructor.
                    pickerState.ItemsSource = StateUZ;

                }
                catch (Exception e)
                {
                    // Any failure in the queued load, such as a failed fetch or a null list, is
                    // only written to the console and the page stays as far as it got.
                    Console.WriteLine(e.Message);
                }
            });
            BindingContext = (LoanApplyFormViewModel = new LoanApplyFormViewModel());
        }

        /// <summary>
        /// Handles the page's Appearing event. It redoes the constructor's loading, first
        /// re-reading EligibilityForm's static fields so changes made on that page are picked up.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            // Posted to the main thread like the constructor's load, so it runs after the handler
            // returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // All rule-derived fields are refreshed here. PageList and PageNo come from
                    // EligibilityForm's PageStatusList and PageNo, not from the constructor
                    // arguments.
                    loanRuleData = EligibilityForm.loanRuleData;
                    objAllInfo = EligibilityForm.objAllInfo;
                    PageList = EligibilityForm.PageStatusList;
                    PageNo = EligibilityForm.PageNo;
                    stidlist = EligibilityForm.stidlist;
                    twidlist = EligibilityForm.twidlist;
                    allstlist = EligibilityForm.allstlist;
                    NCFlag = loanRuleData.zalmenix_waloanverifycompanystatus;
                    LoanPlanID = loanRuleData.option_id;

                    // Same eligibility-rule fetch and layout choice as in the constructor, now
                    // using the refreshed LoanPlanID.
                    await LoanApplyFormViewModel.ExecuteGetEligibleRuleListItemsCommand(LoanPlanID, EligibleValueType.File);
                    if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0)
                    {
                        _reLoadEligibleRuleList = false;
                        _eligibleData = new JObject();

                        if (!CustomerModel.Employment)
                        {
                            showEligibleRuleList(0);
                            stackEmp.IsVisible = true;
                        }
                        else
                        {
                            showEligibleRuleList(1);
                            stackEmp.IsVisible = false;
                        }
                    }
                    LoanApplyFormViewModel.zalmenixId = zalmenixId;
                    LoanApplyFormViewModel.customer_id = customerId;
                    LoanApplyFormViewModel.phone_no = phoneno;
                    LoanApplyFormViewModel.PublicCompanyModelList.Clear();

                    await LoanApplyFormViewModel.ExecuteLoadCompanyItemsCommand(zalmenixId);
                    _Company = LoanApplyFormViewModel.CompanyModelList;
                    foreach (var i in _Company)
                    {
                        LoanApplyFormViewModel.PublicCompanyModelList.Add(i);
                    }

                    await LoanApplyFormViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
                    if (LoanApplyFormViewModel.CustomerModel.Count > 0)
                    {
                        CustomerModel = LoanApplyFormViewModel.CustomerModel[0];
                    }

                    //GetState
                    State = await App.DB.GetStateListAsync();
                    if (State.ToList().Count <= 0)
                    {
                        await LoanApplyFormViewModel.ExecuteLoadAllStateItemsCommand();
                        if (LoanApplyFormViewModel.State.ToList().Count > 0)
                        {
                            State = LoanApplyFormViewModel.State.ToList();
                            App.DB.SaveStateListAsync(LoanApplyFormViewModel.State);
                        }
                    }

                    //GetTownship
                    Township = await App.DB.GetTownshipListAsync();
                    if (Township.ToList().Count <= 0)
                    {
                        await LoanApplyFormViewModel.ExecuteLoadAllTownshipItemsCommand();
                        if (LoanApplyFormViewModel.Township.ToList().Count > 0)
                        {
                            Township = LoanApplyFormViewModel.Township.ToList();
                            App.DB.SaveTownshipListAsync(LoanApplyFormViewModel.Township);
                        }
                    }

                    // Both lists are rebuilt from scratch on each appearance, so repeated visits
                    // do not pile up entries.
                    StateUZ.Clear();
                    TownshipUZ.Clear();

                    // States are matched exactly as in the constructor: stidlist order, first
                    // match per id.
                    if (stidlist.Count > 0)
                    {
                        foreach (var i in stidlist)
                        {
                            foreach (var k in State)
                            {
                                if (i == k.stateid)
                                {
                                    if (isZawGyi == "unicode")
                                    {
                                        StateUZ.Add(k);
                                    }
                                    else
                                    {
                                        k.state_name = Converter.Uni2ZG(k.state_name);
                                        StateUZ.Add(k);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (isZawGyi == "unicode")
                        {
                            StateUZ = State;
                        }
                        else
                        {
                            foreach (var k in State)
                            {
                                k.state_name = Converter.Uni2ZG(k.state_name);
                                StateUZ.Add(k);
                            }
                        }
                    }

                    // In this loop there is no break after a match, so every township whose
                    // townshipid equals an id in twidlist is added.
                    if (twidlist.Count > 0)
                    {
                        foreach (var i in twidlist)
                        {
                            foreach (var k in Township)
                            {
                                if (i == k.townshipid)
                                {
                                    if (isZawGyi == "unicode")
                                    {
                                        TownshipUZ.Add(k);
                                    }
                                    else
                                    {
                                        k.township_name = Converter.Uni2ZG(k.township_name);
                                        TownshipUZ.Add(k);
                                    }
                                }
                            }
                        }
                        // Then all townships of each state listed in allstlist are appended, again
                        // converted when Zawgyi is in use.
                        if (allstlist.Count > 0) 
                        {
                            foreach (var i in allstlist)
                            {
                                foreach (var k in Township)
                                {
                                    if (i == k.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            TownshipUZ.Add(k);
                                        }
                                        else
                                        {
                                            k.township_name = Converter.Uni2ZG(k.township_name);
                                            TownshipUZ.Add(k);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // Same fallback as in the constructor: townships come from whole states in
                        // allstlist, or all townships when that list is empty.
                        if (allstlist.Count > 0)
                        {
                            foreach (var i in allstlist)
                            {
                                foreach (var k in Township)
                                {
                                    if (i == k.stateid)
                                    {
                                        if (isZawGyi == "unicode")
                                        {
                                            TownshipUZ.Add(k);
                                        }
                                        else
                                        {
                                            k.township_name = Converter.Uni2ZG(k.township_name);
                                            TownshipUZ.Add(k);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            if (isZawGyi == "unicode")
                            {
                                TownshipUZ = Township;
                            }
                            else
                            {
                                foreach (var k in Township)
                                {
                                    k.township_name = Converter.Uni2ZG(k.township_name);
                                    TownshipUZ.Add(k);
                                }
                            }
                        }                        
                    }

                    // The state picker's source is replaced with the newly built list on every
                    // appearance.
                    pickerState.ItemsSource = StateUZ;

                }
                catch (Exception ex)
                {
                    // Errors are logged to the console only; the page is left with whatever had
                    // loaded before the failure.
                    Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Stores val as the FilePath of every entry whose EligibleID, compared as a string, equals
        /// id. If no entry matches, nothing changes.
        /// </summary>
        private void setEligibleFile(string id, string val)
        {
            // Any exception is swallowed, including a null _eligibleFileListData, so a failed
            // update leaves the data as it was with no signal to the caller.
            try
            {
                // JToken entries are changed in place, so the new path is visible to
                // checkEligibleFile through the same JArray.
                foreach (JToken item in _eligibleFileListData)
                {
                    if (item["EligibleID"].ToString() == id)
                    {
                        item["FilePath"] = val;
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Returns the Message of the first entry whose FilePath is empty. An empty return means
        /// every required file has a path.
        /// </summary>
        private string checkEligibleFile()
        {
            try
            {
                // Entries are checked in array order: with the first and third paths empty, the
                // first entry's Message is returned.
                foreach (JToken item in _eligibleFileListData)
                {
                    if (item["FilePath"].ToString() == "")
                    {
                        return item["Message"].ToString();
                    }
                }

                // Reached only when no entry has an empty FilePath, including when the array has
                // no entries.
                return "";
            }
            catch (System.Exception r)
            {
                // On an exception, such as a null list or an entry without FilePath, its message
                // is returned. Callers see a non-empty string either way and treat it as not
                // ready.
                return r.Message;
            }

        }
    }
}
