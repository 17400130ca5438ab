/*
 * Collects the employment details for a loan advance, checks them against the current loan plan,
 * and attaches the result to the shared application object before moving to the next page in the
 * loan flow. The constructor starts several async loads on the main thread: the plan's required
 * eligibility files, the customer record and the list of companies. Entering a company code fills
 * in the company, its advance percentage and the days since its last payroll settlement. Typing a
 * salary then derives a daily rate and the maximum advance amount. Each eligibility rule gets a
 * tappable camera image whose photo path is stored in a JSON array. Continue validates everything
 * in a fixed order and then builds the "LoanAdvanceInfo" payload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
using SellaLor.Util;
using SellaLor.Services;
using Plugin.Media;
using SellaLor.ViewModels.Pages;
using SellaLor.Localization;
using System.Threading.Tasks;
using SellaLor.Converters;
using Telerik.XamarinForms.Primitives;
using SellaLor.Models;
using Telerik.XamarinForms.Input;
using static Xamarin.Essentials.Permissions;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanAdvance : ContentPage
    {
        /// <summary>
        /// CompanyModel is created empty in the constructor and is not read again here; the chosen
        /// company's values are kept in companyid, percent and PSDate instead.
        /// </summary>
        public LoanAdvanceCompanyModel CompanyModel { get; set; }
        public LoanAdvanceCompanyModel MyCompanyModel { get; set; }
        /// <summary>
        /// Static fields like this one are shared by every LoanAdvance instance, so a page opened
        /// later sees the lists and customer left behind by an earlier one until its own loads
        /// replace them.
        /// </summary>
        public static ObservableCollection<LoanAdvanceCompanyModel> _Company = new ObservableCollection<LoanAdvanceCompanyModel>();
        public static ObservableCollection<DepartmentModel> _Department = new ObservableCollection<DepartmentModel>();
        public string companyname = "";
        /// <summary>
        /// Static, so the Employment check in the constructor reads whatever customer was stored
        /// before this page's own customer load finishes.
        /// </summary>
        public static CustomerModel CustomerModel = new CustomerModel();
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();
        /// <summary>
        /// Holds the display-encoding mode. "unicode" shows text as stored; any other value passes
        /// displayed text through Converter.Uni2ZG and user input back through Converter.ZG2Uni
        /// before it is sent.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        /// <summary>
        /// These three values are read from app settings once, when the page is built, and are
        /// passed to the view-model loads and the payload.
        /// </summary>
        int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));

        /// <summary>
        /// Set to the selected company's payroll settlement date in CompanyCode_Click and sent as
        /// "PayrollSettlementDate"; until a company is chosen it holds the page's creation time.
        /// </summary>
        DateTime PSDate = DateTime.Now;

        public ObservableCollection<Models.CustomerModel> _Customer = new ObservableCollection<Models.CustomerModel>();

        private LoanApplyFormViewModel LoanApplyFormViewModel;
        private UserBasicInformationViewModel UserBasicInfoViewModel;

        /// <summary>
        /// companyid stays 0 until a company code is matched, and the salary handler and Continue
        /// both refuse to proceed while it is 0 or less.
        /// </summary>
        long salary = 0, companyid = 0, dailyrate = 0;
        /// <summary>
        /// days counts the days since the company's last payroll settlement, and percent is the
        /// company's advance percentage; both feed the maximum-amount formula.
        /// </summary>
        int days = 0, percent = 0;
        JObject objAllInfo;
        /// <summary>
        /// Cleared once the eligibility rule list has been loaded and shown.
        /// </summary>
        public static bool _reLoadEligibleRuleList = false;

        /// <summary>
        /// One JSON object per eligibility rule, with EligibleID, FilePath (empty until a photo is
        /// taken) and Message. It is rebuilt in showEligibleRuleList and sent as "eligibleFiles".
        /// </summary>
        JArray _eligibleFileListData;

        /// <summary>
        /// The page sequence of the loan flow and this page's position in it; Continue navigates to
        /// PageNo + 1.
        /// </summary>
        ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        int PageNo = 0;
        /// <summary>
        /// Last computed maximum advance, kept in step with GlobalFunction.maxAmount and sent as
        /// "maxLoanAmount".
        /// </summary>
        long maxLoanAmount = 0;
        Loan_Rule loanRuleData;

        /// <summary>
        /// Localized messages are picked once in the constructor, so later alerts reuse them
        /// without converting again.
        /// </summary>
        string Waloan, OK, FillCompanyName, InvalidCompanyName, FillEnrollNo, InvalidDOJ, FillSalary, LoanAdvanceFormula1, LoanAdvanceFormula2, FillDailyRate,
            SalaryNotCompatible, FillCurrentDesignation, FillCompanyAddress, Your, Please_fill, Current;

        long LoanPlanID = 0;
        /// <summary>
        /// Data is the application object built by earlier pages and is extended with
        /// "LoanAdvanceInfo"; PgList and PgNo locate this page in the flow.
        /// </summary>
        public LoanAdvance(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();

            // The loan rule comes from EligibilityForm's static field, so that page must have set
            // it before this one is built; its option_id selects the eligibility rules and its
            // min_income sets the salary floor.
            loanRuleData = EligibilityForm.loanRuleData;

            objAllInfo = Data;
            PageList = PgList;
            PageNo = PgNo;

            // The same view model is the binding context, so the XAML pickers and lists bound to
            // it, such as Department, share the collections filled here.
            BindingContext = LoanApplyFormViewModel = new LoanApplyFormViewModel();

            UserBasicInfoViewModel = new UserBasicInformationViewModel();

            LoanPlanID = loanRuleData.option_id;

            // Both branches set the same labels and messages. The else branch converts each
            // resource, and the customer's NRC, with Uni2ZG so that non-"unicode" mode shows
            // converted text.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Kyohtoke;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                LoanAdvanceFormula1 = TextResources.LoanAdvanceFormula1;
                LoanAdvanceFormula2 = TextResources.LoanAdvanceFormula2;
                lblName.Text = TextResources.Name;
                txtNIRC.Text = EligibilityForm.Customer.NRC;
                lblNIRC.Text = TextResources.NIRC;
                lblJoinedOn.Text = TextResources.Joined_On;
                lblSalary.Text = TextResources.Salary;
                lblDailyRate.Text = TextResources.DailyRate;
                lblDesignation1.Text = TextResources.Designation;
                lblDepartment.Text = TextResources.Department;
                lblMaxAllowAmount.Text = TextResources.MaxAllowAmount;
                btnNext1.Text = TextResources.Continue;

                FillCompanyName = TextResources.Fill_Your_Company_Name;
                InvalidCompanyName = TextResources.CompanyName_Invalid;

                FillEnrollNo = TextResources.Fill_Your_EnrollNo;
                InvalidDOJ = TextResources.DateOfJoin_Invalid;

                FillSalary = TextResources.Fill_Your_Salary;

                FillDailyRate = TextResources.DailyRate + TextResources.Please_Fill;

                SalaryNotCompatible = TextResources.Salary_NotCompatible_WithLoanPlan;

                FillCurrentDesignation = TextResources.Fill__Your_Current_Designation;

                FillCompanyAddress = TextResources.Fill_Your_Company_Address;

                Your = TextResources.Your;
                Please_fill = TextResources.Please_Fill;
                Current = TextResources.Current;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Kyohtoke);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                LoanAdvanceFormula1 = Converter.Uni2ZG(TextResources.LoanAdvanceFormula1);
                LoanAdvanceFormula2 = Converter.Uni2ZG(TextResources.LoanAdvanceFormula2);
                lblName.Text = Converter.Uni2ZG(TextResources.Name);
                txtNIRC.Text = Converter.Uni2ZG(EligibilityForm.Customer.NRC);
                lblNIRC.Text = Converter.Uni2ZG(TextResources.NIRC);
                lblJoinedOn.Text = Converter.Uni2ZG(TextResources.Joined_On);
                lblSalary.Text = Converter.Uni2ZG(TextResources.Salary);
                lblDailyRate.Text = Converter.Uni2ZG(TextResources.DailyRate);
                lblDesignation1.Text = Converter.Uni2ZG(TextResources.Designation);
                lblDepartment.Text = Converter.Uni2ZG(TextResources.Department);
                lblMaxAllowAmount.Text = Converter.Uni2ZG(TextResources.MaxAllowAmount);
                btnNext1.Text = Converter.Uni2ZG(TextResources.Continue);

                FillCompanyName = Converter.Uni2ZG(TextResources.Fill_Your_Company_Name);
                InvalidCompanyName = Converter.Uni2ZG(TextResources.CompanyName_Invalid);

                FillEnrollNo = Converter.Uni2ZG(TextResources.Fill_Your_EnrollNo);
                InvalidDOJ = Converter.Uni2ZG(TextResources.DateOfJoin_Invalid);

                FillSalary = Converter.Uni2ZG(TextResources.Fill_Your_Salary);

                FillDailyRate = Converter.Uni2ZG(TextResources.DailyRate + TextResources.Please_Fill);

                SalaryNotCompatible = Converter.Uni2ZG(TextResources.Salary_NotCompatible_WithLoanPlan);

                FillCurrentDesignation = Converter.Uni2ZG(TextResources.Fill__Your_Current_Designation);

                FillCompanyAddress = Converter.Uni2ZG(TextResources.Fill_Your_Company_Address);

                Your = Converter.Uni2ZG(TextResources.Your);
                Please_fill = Converter.Uni2ZG(TextResources.Please_Fill);
                Current = Converter.Uni2ZG(TextResources.Current);
            }

            // Asks the platform service for a permission and stores the device identifier on App
            // before any data loads start.
            DependencyService.Get<IDeviceInfo>().RequestAndroidPermission(3);
            App._DEVICE_ID = DependencyService.Get<IDeviceInfo>().GetIdentifier();

            CompanyModel = new LoanAdvanceCompanyModel();

            // A zero minimum income leaves the salary box without a hint. Otherwise, for example,
            // 150000 shows as "150,000 kyats (Minimum)" through the invariant "#,#" format.
            if(loanRuleData.min_income == 0)
            {
                txtSalary.Placeholder = "";
            }
            else
            {
                txtSalary.Placeholder = loanRuleData.min_income.ToString("#,#", CultureInfo.InvariantCulture) + " kyats (Minimum)";
            }

             // The loads run in order inside one main-thread callback. Any exception is only
             // written to the console, so a failed step leaves the later fields and lists
             // unfilled.
             Device.BeginInvokeOnMainThread(async () =>
             {

                 try
                 {
                     // Loads only the File-type eligibility rules of this plan; an empty result
                     // leaves the rule area and stackEmp as they are.
                     await LoanApplyFormViewModel.ExecuteGetEligibleRuleListItemsCommand(LoanPlanID, EligibleValueType.File);

                     if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0)
                     {
                         _reLoadEligibleRuleList = false;
                         // Customers without the Employment flag see the employment section
                         // (stackEmp); employed customers have it hidden. Both get the photo list.
                         if (!CustomerModel.Employment)
                         {
                             showEligibleRuleList();
                             stackEmp.IsVisible = true;
                         }
                         else
                         {
                             showEligibleRuleList(1);
                             stackEmp.IsVisible = false;
                         }
                     }

                     // Loads the customer by id and phone. If nothing comes back, the static
                     // CustomerModel keeps its previous value, and the name and NRC boxes are only
                     // overwritten when that model has non-blank values.
                     await UserBasicInfoViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
                     _Customer = UserBasicInfoViewModel.CustomerModel;

                     if (_Customer.Count > 0)
                     {
                         CustomerModel = _Customer[0];
                     }

                     if (!String.IsNullOrWhiteSpace(CustomerModel.Name))
                     {
                         if(isZawGyi == "unicode")
                         {
                             txtUserName.Text = CustomerModel.Name;
                         }
                         else
                         {
                             txtUserName.Text = Converter.Uni2ZG(CustomerModel.Name);
                         }
                     }

                     if (!String.IsNullOrWhiteSpace(CustomerModel.NRC))
                     {
                         if (isZawGyi == "unicode")
                         {
                             txtNIRC.Text = CustomerModel.NRC;
                         }
                         else
                         {
                             txtNIRC.Text = Converter.Uni2ZG(CustomerModel.NRC);
                         }
                     }


                     LoanApplyFormViewModel.zalmenixId = zalmenixId;
                     LoanApplyFormViewModel.customer_id = customerId;
                     LoanApplyFormViewModel.phone_no = phoneno;

                     // The public list is cleared before refilling so that repeated loads don't
                     // duplicate companies in the bound list; _Company keeps a reference to the
                     // loaded list for code lookup.
                     LoanApplyFormViewModel.PublicLoanAdvanceCompanyModelList.Clear();

                     await LoanApplyFormViewModel.ExecuteLoadLoanAdvanceCompanyItemsCommand(zalmenixId);
                     _Company = LoanApplyFormViewModel.LoanAdvanceCompanyModelList;
                     foreach (var x in _Company)
                     {
                         LoanApplyFormViewModel.PublicLoanAdvanceCompanyModelList.Add(x);
                     }

                     // With ConfigureAwait(false) the remainder of this callback may continue off
                     // the main thread; only CustomerModel is assigned after it, and no UI is
                     // touched.
                     await LoanApplyFormViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno)
                     .ConfigureAwait(false);

                     if (LoanApplyFormViewModel.CustomerModel.Count > 0)
                     {
                         CustomerModel = LoanApplyFormViewModel.CustomerModel[0];
                     }
                 }
                 catch (Exception ex)
                 {
                     Console.WriteLine(ex.Message);
                 }
             });

        }

        /// <summary>
        /// Updates the offline banner each time the page appears: hidden when the device has
        /// internet access, shown with a message otherwise.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        lblNetwork.Text = "";
                        stkNetworkStatus.IsVisible = false;
                    }
                    else
                    {
                        lblNetwork.Text = "No Internet Connection...";
                        stkNetworkStatus.IsVisible = true;
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Stores a photo path on every rule object whose EligibleID matches id as a string.
        /// Errors, such as the array not being built yet, are swallowed, and nothing is recorded
        /// then.
        /// </summary>
        void setEligibleFile(string id, string val)
        {
            try
            {
                foreach (var item in _eligibleFileListData)
                {
                    if (item["EligibleID"].ToString() == id)
                    {
                        item["FilePath"] = val;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the Message of the first rule that still has an empty FilePath, or "" once every
        /// rule has a photo. An exception returns its message, which is non-empty and so also stops
        /// Continue.
        /// </summary>
        string checkEligibleFile()
        {
            try
            {
                foreach (var item in _eligibleFileListData)
                {
                    if (item["FilePath"].ToString() == "")
                    {
                        return item["Message"].ToString();
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                // Any thrown error, such as iterating a list that was never built, yields a
                // non-empty string, so Continue treats it as a missing attachment.
                return ex.Message;
            }
        }

        /// <summary>
        /// Rebuilds the attachment UI and _eligibleFileListData from LoanEligibleModel; with no
        /// rules it returns at once and leaves the previous UI and array untouched.
        /// </summary>
        void showEligibleRuleList(int showtype = 0)
        {
            if (LoanApplyFormViewModel.LoanEligibleModel.Count <= 0)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Starting a new array here drops any photo paths recorded earlier, so
                    // reloading the list means taking every photo again.
                    _eligibleFileListData = new JArray();
                    stkEligibleRuleList.Children.Clear();

                    StackLayout stkMain = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // The arrays are sized from the count read here, and the loop below indexes
                    // them by position. The rule list must not change between these two steps.
                    var cnt = LoanApplyFormViewModel.LoanEligibleModel.Count;

                    Image[] imgAry = new Image[cnt];

                    Label[] lblAry = new Label[cnt];

                    StackLayout[] stkAry = new StackLayout[cnt];
                    StackLayout[] stkAryImage = new StackLayout[cnt];

                    StackLayout[] stkAryRule = new StackLayout[cnt];

                    // For each rule this creates a camera image, a description label, a white box
                    // for the label, a padded box for the image, and an outer box that stacks the
                    // two.
                    for (int i = 0; i < imgAry.Length; i++)
                    {

                        Image img = new Image
                        {
                            ClassId = i + "",
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = 100,
                            WidthRequest = 170,
                            Source = "CameraBtn.png"
                        };
                        imgAry[i] = img;

                        Label lbl = new Label
                        {
                            Text = "",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            TextColor = Color.Black
                        };
                        lblAry[i] = lbl;

                        StackLayout stkRuleImg = new StackLayout
                        {
                            BackgroundColor = Color.White,
                        };
                        stkAry[i] = stkRuleImg;

                        StackLayout stkRule = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(10, 10, 10, 10),
                        };
                        stkAryImage[i] = stkRule;

                        StackLayout stkS = new StackLayout
                        {
                            Padding = new Thickness(0, 10, 0, 0),
                        };
                        stkAryRule[i] = stkS;
                    }

                    // index matches the array slots made above and becomes the first part of each
                    // image's ClassId.
                    int index = 0;
                    foreach (var item in LoanApplyFormViewModel.LoanEligibleModel)
                    {
                        // Each rule adds one JSON entry. Its Message is converted for display in
                        // non-"unicode" mode because checkEligibleFile shows it in an alert as is.
                        JObject eligible = new JObject();
                        eligible.Add("EligibleID", item.eligibleid);
                        eligible.Add("FilePath", "");
                        if(isZawGyi == "unicode")
                        {
                            eligible.Add("Message", item.message);
                        }
                        else
                        {
                            eligible.Add("Message", Converter.Uni2ZG(item.message));
                        }                        
                        _eligibleFileListData.Add(eligible);

                        // ClassId takes the form "slot|eligibleid", for example "2|17"; the tap
                        // handler splits it to find both the image to update and the rule to
                        // record.
                        imgAry[index].ClassId = index + "|" + item.eligibleid;
                        if(isZawGyi == "unicode")
                        {
                            lblAry[index].Text = item.description;
                        }
                        else
                        {
                            lblAry[index].Text = Converter.Uni2ZG(item.description);
                        }
                        
                        // Builds the layout per rule: the label goes in its white box, the image
                        // in its padded box, and both go into the outer box in that order.
                        stkAry[index].Children.Add(lblAry[index]);

                        stkAryImage[index].Children.Add(imgAry[index]);

                        stkAryRule[index].Children.Add(stkAry[index]);
                        stkAryRule[index].Children.Add(stkAryImage[index]);

                        TapGestureRecognizer tapGestureOption = new TapGestureRecognizer();
                        tapGestureOption.CommandParameter = index;
                        // The handler uses the tapped image's ClassId rather than the loop's
                        // index, so each image updates only its own slot. The recognizer's
                        // CommandParameter is not read here.
                        tapGestureOption.Tapped += async (s, ee) =>
                        {

                            try
                            {
                                // For ClassId "2|17", wordArray[0] is "2", the image slot, and
                                // wordArray[1] is "17", the rule id.
                                string[] wordArray = ((Image)s).ClassId.Split('|');

                                string EligibleID = wordArray[1].ToString();

                                int imgoptionID = 0;
                                int.TryParse(wordArray[0].ToString(), out imgoptionID);

                                Plugin.Media.Abstractions.MediaFile photo = await TakeAttachFilePhoto();
                                // A cancelled camera returns null, which leaves the rule's
                                // FilePath empty and the placeholder image in place.
                                if (photo == null)
                                {
                                    return;
                                }

                                // Records the path first and then shows the photo in the tapped
                                // slot; errors from the camera or the parse are ignored silently.
                                setEligibleFile(EligibleID, photo.Path);

                                imgAry[imgoptionID].Source = ImageSource.FromFile(photo.Path);

                            }
                            catch (Exception)
                            {

                            }

                        };
                        imgAry[index].GestureRecognizers.Add(tapGestureOption);

                        StackLayout stkRule1 = stkAryRule[index];
                        stkMain.Children.Add(stkRule1);
                        index++;
                    }

                    stkEligibleRuleList.Children.Add(stkMain);
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Opens the camera through the Media plugin, which must be initialized before taking a
        /// photo. It asks for a small photo at compression quality 60 and returns the file, or null
        /// when none is taken.
        /// </summary>
        async Task<Plugin.Media.Abstractions.MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();

            var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60,
            });

            if (photo != null)
            {
                return photo;
            }

            return null;
        }

        /// <summary>
        /// Runs on each change to the salary editor. It keeps only digits, then derives the daily
        /// rate as salary / 30 and the maximum advance from days and percent, all with integer
        /// division.
        /// </summary>
        private async void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Stripping non-digits sets Text again. For input like "12a" the editor becomes
                // "12", and the handler runs again for that new text.
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Editor).Text = System.Text.RegularExpressions.Regex.Replace(e.NewTextValue, @"[^0-9]", string.Empty);
                }

                // Without a matched company, percent and days are not known. Each keystroke then
                // only raises the fill-company alert.
                if (companyid <= 0)
                {
                    await DisplayAlert(Waloan, FillCompanyName, OK);
                    return;
                }

                // Empty text makes this conversion throw, and the empty catch then leaves the
                // daily rate and maximum amount at their last values.
                long v = Convert.ToInt64((sender as Editor).Text.Trim());

                txtDailyRate.Text = (v / 30).ToString();

                // Example: salary 300000 gives a daily rate of 10000; with days = 15 and percent =
                // 50 the maximum is 15 * 10000 * 50 / 100 = 75000. Each division truncates, so a
                // salary of 100000 gives a daily rate of 3333.
                GlobalFunction.maxAmount = maxLoanAmount = Convert.ToInt64((days * (v / 30)) * percent / 100);

                txtMaxAllowAmount.Text = Convert.ToInt64((days * (v / 30)) * percent / 100).ToString();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the advance formula by putting the current company percent between the two
        /// localized parts; it shows 0 until a company is matched.
        /// </summary>
        private async void QuestionMark_Click(object sender, EventArgs e)
        {
            await DisplayAlert(Waloan, LoanAdvanceFormula1 + percent + LoanAdvanceFormula2, OK);
        }

        /// <summary>
        /// Looks up the typed company code in the loaded companies, ignoring case, and on a match
        /// sets the company id, percent, displayed name, settlement date, day count and department
        /// list.
        /// </summary>
        private async void CompanyCode_Click(object sender, EventArgs e)
        {
            try
            {
                // If several companies share the code, LastOrDefault picks the last one in the
                // loaded order.
                var result = _Company.Where(s => s.companyCode.Equals(txtCompanyCode.Text, StringComparison.InvariantCultureIgnoreCase)).LastOrDefault();

                if (result != null)
                {
                    companyid = result.CompanyID;
                    percent = result.LoanAdvancePercent;

                    if (isZawGyi == "unicode")
                    {
                        txtCName.Text = result.CompanyName;
                    }
                    else
                    {
                        txtCName.Text = Converter.Uni2ZG(result.CompanyName);
                    }

                    // Only the day of the month of the settlement date is used to count days; its
                    // month and year are not.
                    PSDate = result.PayrollSettlementDate;

                    int paydateorg = result.PayrollSettlementDate.Day;
                    int datenow = DateTime.Now.Day;

                    // Example on the same month side: settlement day 25 and today the 28th gives
                    // days = 3.
                    if (datenow >= paydateorg)
                    {
                        days = datenow - paydateorg;
                    }
                    else
                    {
                        // Today falls before the settlement day, so the count runs from that day
                        // in the previous month. Example: settlement day 25, today the 10th, and a
                        // 30-day previous month give 30 - 25 + 10 = 15. The local names month and
                        // year hold the year and the month, in that order, which is the order
                        // DaysInMonth takes them.
                        DateTime now = DateTime.Now.AddMonths(-1);
                        int month = now.Year;
                        int year = now.Month;
                        int daysInMonth = DateTime.DaysInMonth(month, year);

                        days = daysInMonth - paydateorg + datenow;
                    }


                    // The department picker is enabled before the load, and its bound list is
                    // cleared and refilled so that it shows only the departments of the selected
                    // company.
                    pickerDepartment.IsEnabled = true;
                    LoanApplyFormViewModel.PublicDepartmentModelList.Clear();

                    await LoanApplyFormViewModel.ExecuteLoadDepartmentItemsCommand(zalmenixId, companyid);
                    _Department = LoanApplyFormViewModel.DepartmentModelList;
                    foreach (var x in _Department)
                    {
                        LoanApplyFormViewModel.PublicDepartmentModelList.Add(x);
                    }
                }
                else
                {
                    await DisplayAlert(Waloan, "Company Not Found!", OK);
                    return;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(Waloan, ex.Message, OK);
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Continue handler. The work runs through App.ExecuteIfConnected, and the button stays
        /// disabled while it runs.
        /// </summary>
        private async void btnContinueEmp_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => {

                try
                {

                    // Disabling the button guards against a second tap while alerts or navigation
                    // are pending. The finally block re-enables it after every early return as
                    // well.
                    btnNext1.IsEnabled = false;

                    // A non-numeric salary or daily rate makes the conversion throw. That is only
                    // logged, so the field keeps the value from an earlier attempt, or 0.
                    try
                    {
                        if (txtSalary.Text == null || txtSalary.Text == "")
                        {
                            salary = 0;
                        }
                        else
                        {
                            salary = Convert.ToInt64(txtSalary.Text);
                        }

                        if (txtDailyRate.Text == null || txtDailyRate.Text == "")
                        {
                            dailyrate = 0;
                        }
                        else
                        {
                            dailyrate = Convert.ToInt64(txtDailyRate.Text);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }


                    // The attachment check runs before validation, but its message is only used
                    // when the plan has eligibility rules.
                    string checkFileAttachment = checkEligibleFile();
                    string checkFileMsg = "";

                    checkFileMsg = checkFileAttachment;

                    // Checks run in a fixed order and stop at the first failure: company, date of
                    // joining, salary present, salary at least min_income, designation,
                    // department, then attachments.
                    if (companyid <= 0)
                    {
                        await DisplayAlert(Waloan, FillCompanyName, OK);
                        return;
                    }
                    else if (txtDateOfJoin.Date >= DateTime.Now.Date)
                    {
                        // The joining date must be strictly before today, so a date of today is
                        // rejected.
                        await DisplayAlert(Waloan, InvalidDOJ, OK);
                        return;
                    }
                    else if (txtSalary.Text == null || txtSalary.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, FillSalary, OK);
                        return;
                    }
                    else if (salary < loanRuleData.min_income)
                    {
                        // The salary compared here is the parsed value above. A minimum income of
                        // 0 accepts any salary, including 0.
                        await DisplayAlert(Waloan, SalaryNotCompatible, OK);
                        return;
                    }
                    else if (txtCurrentDesignation.Text == null || txtCurrentDesignation.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, FillCurrentDesignation, OK);
                        return;
                    }
                    else if (LoanApplyFormViewModel.Department == null)
                    {
                        await DisplayAlert(Waloan, Your + lblDepartment.Text + Please_fill, OK);
                        return;
                    }
                    else if ((LoanApplyFormViewModel.LoanEligibleModel.Count > 0) && (checkFileAttachment != ""))
                    {
                        // Shows the Message of the first rule that still lacks a photo.
                        await DisplayAlert(Waloan, checkFileMsg, OK);
                        return;
                    }
                    else
                    {
                        // All values are collected into a new object. The date of joining is
                        // written as "yyyy-MM-dd", and salary and daily rate are sent as the text
                        // typed in the boxes rather than as numbers.
                        JObject loanadvance = new JObject();
                        if (loanadvance["CustomerId"] == null)
                            loanadvance.Add("CustomerId", customerId);
                        else
                            loanadvance["CustomerId"] = customerId;

                        if (loanadvance["CompanyID"] == null)
                            loanadvance.Add("CompanyID", companyid);
                        else
                            loanadvance["CompanyID"] = companyid;

                        if (loanadvance["Period"] == null)
                            loanadvance.Add("Period", 1);
                        else
                            loanadvance["Period"] = 1;

                        if (loanadvance["DepartmentID"] == null)
                            loanadvance.Add("DepartmentID", LoanApplyFormViewModel.Department.DepartmentID);
                        else
                            loanadvance["DepartmentID"] = LoanApplyFormViewModel.Department.DepartmentID;

                        if (loanadvance["maxLoanAmount"] == null)
                            loanadvance.Add("maxLoanAmount", maxLoanAmount);
                        else
                            loanadvance["maxLoanAmount"] = maxLoanAmount;

                        if (loanadvance["DOE"] == null)
                            loanadvance.Add("DOE", txtDateOfJoin.Date.ToString("yyyy-MM-dd"));
                        else
                            loanadvance["DOE"] = txtDateOfJoin.Date.ToString("yyyy-MM-dd");

                        if (loanadvance["PayrollSettlementDate"] == null)
                            loanadvance.Add("PayrollSettlementDate", PSDate);
                        else
                            loanadvance["PayrollSettlementDate"] = PSDate;

                        // The eligibility array itself is placed in the payload, so photo paths
                        // recorded later would also show up in it.
                        if (loanadvance["eligibleFiles"] == null)
                            loanadvance.Add("eligibleFiles", _eligibleFileListData);
                        else
                            loanadvance["eligibleFiles"] = _eligibleFileListData;

                        if (loanadvance["Salary"] == null)
                            loanadvance.Add("Salary", txtSalary.Text);
                        else
                            loanadvance["Salary"] = txtSalary.Text;

                        if (loanadvance["DailyRate"] == null)
                            loanadvance.Add("DailyRate", txtDailyRate.Text);
                        else
                            loanadvance["DailyRate"] = txtDailyRate.Text;

                        if (isZawGyi == "unicode")
                        {
                            if (loanadvance["Designation"] == null)
                                loanadvance.Add("Designation", txtCurrentDesignation.Text);
                            else
                                loanadvance["Designation"] = txtCurrentDesignation.Text;

                            if (loanadvance["CompanyName"] == null)
                                loanadvance.Add("CompanyName", txtCName.Text);
                            else
                                loanadvance["CompanyName"] = txtCName.Text;
                        }
                        else
                        {
                            // In non-"unicode" mode the designation and company name are converted
                            // back with ZG2Uni, so the payload holds the same encoding as
                            // "unicode" mode.
                            if (loanadvance["Designation"] == null)
                                loanadvance.Add("Designation", Converter.ZG2Uni(txtCurrentDesignation.Text));
                            else
                                loanadvance["Designation"] = Converter.ZG2Uni(txtCurrentDesignation.Text);

                            if (loanadvance["CompanyName"] == null)
                                loanadvance.Add("CompanyName", Converter.ZG2Uni(txtCName.Text));
                            else
                                loanadvance["CompanyName"] = Converter.ZG2Uni(txtCName.Text);
                        }

                        // Adds or replaces LoanAdvanceInfo on the shared application object, so
                        // going back and continuing again overwrites the earlier details instead
                        // of adding a second copy.
                        if (objAllInfo["LoanAdvanceInfo"] == null)
                            objAllInfo.Add(new JProperty("LoanAdvanceInfo", loanadvance));
                        else
                            objAllInfo["LoanAdvanceInfo"] = loanadvance;

                        // Hands the extended object to PageDynamic, which opens the next page of
                        // PageList.
                        PageDynamic action_loan_navigate = new PageDynamic(Navigation);
                        action_loan_navigate.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // Runs after both success and every validation return, so the button is always
                    // usable again.
                    btnNext1.IsEnabled = true;
                }
            });


        }
    }
}
