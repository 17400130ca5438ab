/*
 * Shows a loan rule's eligibility questions as Yes/No toggles, has the user confirm the rule's
 * licensed townships, and on Continue requires every answer to be Yes before the OTP confirmation
 * and navigation to the plan's pages. The constructor localizes texts, masks the phone number and
 * posts work to the main thread that loads townships and questions when the static reload flag is
 * set, then completes licenseAreaLoaded. The Appearing handler loads the page list and awaits that
 * signal before asking about townships. Answers live in a JArray that the segment handler updates
 * and the Continue button reads.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using Xamarin.Essentials;

namespace SellaLor.Pages.LoanForm
{
    using SegmentedControl.FormsPlugin.Abstractions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EligibilityForm : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance; each constructor overwrites it and the
        /// Appearing handler reads its option_id.
        /// </summary>
        public static Loan_Rule loanRuleData = new Loan_Rule();
        public ObservableCollection<CustomerModel> CustomerList = new ObservableCollection<CustomerModel>();
        public ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        public static CustomerGroupMemberModel CGModel = new CustomerGroupMemberModel();
        long LoanPlanID;
        /// <summary>
        /// Only when this is true does the constructor load townships and questions. It is reset to
        /// false only after at least one question has loaded, so a load with no questions is
        /// retried on the next construction.
        /// </summary>
        public static bool _reLoadEligibleRuleList = false;
        public static CustomerModel Customer = new CustomerModel();
        public static JObject objAllInfo = new JObject();
        public static ObservableCollection<LoanPlanPage> PageStatusList = new ObservableCollection<LoanPlanPage>();
        public static int PageNo;
        /// <summary>
        /// Read once at field initialization; Convert.ToInt32 throws during construction if the
        /// stored setting is not numeric.
        /// </summary>
        private int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        /// <summary>
        /// Built in the constructor from OTPAlert1, the masked phone and OTPAlert2, without
        /// OTPAlert3, and used as the text of the confirm alert in btnNext_Clicked.
        /// </summary>
        string msg = "";
        private EligibilityFormViewModel EligibilityFormViewModel;
        private UserBasicInformationViewModel UserBasicInfoViewModel;
        int loanoptionid;
        string Waloan;
        string OK;
        string Elig;
        string ZALMENIXTownshipLimitMsg;
        string ZALMENIXTownshipComfirmMsg;
        /// <summary>
        /// True means either that the rule has no license area or that the user accepted the
        /// township limit; false when Appearing runs triggers the confirmation alert.
        /// </summary>
        bool ZalmenixTownshipFlag;
        /// <summary>
        /// Lets ContentPage_Appearing wait until the constructor's main-thread work has finished,
        /// so the township text and flag are set before they are used.
        /// </summary>
        readonly TaskCompletionSource<bool> licenseAreaLoaded = new TaskCompletionSource<bool>();
        string townshipname;
        /// <summary>
        /// Distinct consecutive state ids from the license area; twidlist holds specific township
        /// ids and allstlist holds states whose entry has township 0.
        /// </summary>
        public static List<long> stidlist = new List<long>();
        public static List<long> twidlist = new List<long>();
        public static List<long> allstlist = new List<long>();
        string OTPAlert1;
        string OTPAlert2;
        string OTPAlert3;
        /// <summary>
        /// One object per question with EligibleID, Status ("Yes" or "No") and Message, in the same
        /// order as the on-screen controls.
        /// </summary>
        private JArray _eligibleQuestionListData;
        string isZawGyi = GlobalFunction.isZawGyi;
        public EligibilityForm(Loan_Rule lrData,CustomerGroupMemberModel cgData)
        {
            InitializeComponent();
            CGModel = cgData;
            
            // "unicode" uses the resource strings as they are; any other value converts each one
            // with Uni2ZG before display.
            if (isZawGyi == "unicode")
            {
                this.Title = TextResources.EligibilityForm_Title;
                lblLoading.Text = TextResources.Loading;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                btnEligibility.Text = TextResources.Continue;
                Elig = TextResources.Answer_Eligibility_Question;
                ZALMENIXTownshipLimitMsg = TextResources.ZALMENIX_Township_Limit_Msg;
                ZALMENIXTownshipComfirmMsg = TextResources.ZALMENIX_Township_Confirm_Msg;
                lblAggrement.Text = TextResources.Confirm_Message; 
                OTPAlert1 = TextResources.OTPAlert1;
                OTPAlert2 = TextResources.OTPAlert2;
                OTPAlert3 = TextResources.OTPAlert3;
            }
            else
            {
                this.Title = Converter.Uni2ZG(TextResources.EligibilityForm_Title);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                btnEligibility.Text = Converter.Uni2ZG(TextResources.Continue);
                Elig = Converter.Uni2ZG(TextResources.Answer_Eligibility_Question);
                ZALMENIXTownshipLimitMsg = Converter.Uni2ZG(TextResources.ZALMENIX_Township_Limit_Msg);
                ZALMENIXTownshipComfirmMsg = Converter.Uni2ZG(TextResources.ZALMENIX_Township_Confirm_Msg);
                lblAggrement.Text = Converter.Uni2ZG(TextResources.Confirm_Message);
                OTPAlert1 = Converter.Uni2ZG(TextResources.OTPAlert1);
                OTPAlert2 = Converter.Uni2ZG(TextResources.OTPAlert2);
                OTPAlert3 = Converter.Uni2ZG(TextResources.OTPAlert3);
            }

            UserBasicInfoViewModel = new UserBasicInformationViewModel();
            BindingContext = EligibilityFormViewModel= new EligibilityFormViewModel();
            

            // Drops the first three characters, then masks all but the last three. For example
            // "abc12345678" gives "12345678", count 8, and "XXXXX678". The phone setting needs at
            // least six characters, or Substring or the string constructor throws here, where
            // nothing catches it.
            string shortphono = phoneno.Substring(3);
            int count = shortphono.Length;
            string maskphoneno = new string('X', count - 3)+shortphono.Substring(count-3);
            msg = OTPAlert1+ maskphoneno + OTPAlert2;
            lblOTPPhoneAlert.Text = OTPAlert1 + maskphoneno + OTPAlert2+OTPAlert3;

            loanRuleData = lrData;
            // Persists the rule's zalmenix id as an app setting, which is then available to other
            // code through ReadAppSetting.
            GlobalFunction.WriteAppSetting("zalmenix_id", lrData.zalmenix_id.ToString());
            LoanPlanID = lrData.option_id;
          
         
            // The async lambda is queued, so the constructor returns before townships and
            // questions are loaded.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                  if (_reLoadEligibleRuleList)
                  {
                      // Starts false, so a non-empty license area always leads to the confirmation
                      // prompt in Appearing.
                      ZalmenixTownshipFlag = false;
                      await EligibilityFormViewModel.ExecuteGetEligibleTownshipListItemsCommand(lrData.zalmenix_id);
                      townshipname = "";
                      long stateid = 0;
                      stidlist.Clear();
                      twidlist.Clear();
                      allstlist.Clear();
                      // Groups items into text blocks by state. A new stateid starts a block with
                      // its state name, and repeats append "၊ township". For example
                      // (S1,A),(S1,B),(S2,C) gives "\n \nS1\nA၊ B\n \nS2\nC". Grouping assumes
                      // items arrive ordered by state; a state that reappears later gets a second
                      // header.
                      if (EligibilityFormViewModel.ZALMENIXLicenseArea.Count > 0)
                      {
                          foreach (var item in EligibilityFormViewModel.ZALMENIXLicenseArea)
                          {
                              if (item.township != 0)
                              {
                                  twidlist.Add(item.township);
                              }
                              else
                              {
                                  allstlist.Add(item.stateid);
                              }
                              if (item.stateid.Equals(stateid))
                              {
                                  townshipname = townshipname + "၊ " + item.townshipname; 
                              }
                              else
                              {
                                  stidlist.Add(item.stateid);
                                  stateid = item.stateid;
                                  townshipname = townshipname + "\n \n" + item.statename + "\n" + item.townshipname;
                              }
                              
                          }
                          if (!isZawGyi.Equals("unicode"))
                          {
                              townshipname = Converter.Uni2ZG(townshipname);
                          }
                      }
                      else
                      {
                          // An empty license area means no township restriction, so Appearing
                          // skips the prompt and shows the button.
                          ZalmenixTownshipFlag = true;
                      }

                      // Only questions of the Boolean value type are requested, which matches the
                      // Yes/No controls built later.
                      await EligibilityFormViewModel.ExecuteGetEligibleRuleQuestionListItemsCommand(LoanPlanID, EligibleValueType.Boolean);
                      if (EligibilityFormViewModel.LoanEligibleQuestionModel.Count > 0)
                      {
                          _reLoadEligibleRuleList = false;
                          showEligibleRuleQuestionList();
                      }
                  }
              }
             catch (Exception ex)
             {
                 Console.WriteLine(ex.Message);
             }
             // Runs after success, after a caught exception, and when the reload flag was false.
             // In that last case the flag stays false and Appearing prompts with an empty township
             // list.
             licenseAreaLoaded.TrySetResult(true);
          });
    
        }
        /// <summary>
        /// Calls OnAppearing itself, then loads the plan's pages. The network check only shows or
        /// hides a banner; loading does not depend on it.
        /// </summary>
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                OnAppearing();
                var current = Connectivity.NetworkAccess;
                loanoptionid = Convert.ToInt32(loanRuleData.option_id);
                await EligibilityFormViewModel.ExecuteLoanPageItemsCommand(loanoptionid);
                PageList = EligibilityFormViewModel.PageList;

                if (current == NetworkAccess.Internet)
                {
                    lblNetwork.Text = "";
                    stkNetworkStatus.IsVisible = false;
                }
                else
                {
                    lblNetwork.Text = "No Internet Connection...";
                    stkNetworkStatus.IsVisible = true;
                }

                // Blocks until the constructor's queued work has completed (see
                // licenseAreaLoaded).
                await licenseAreaLoaded.Task;
                if(!ZalmenixTownshipFlag)
                {
                   
                    // The Yes/No answer overwrites the flag, so accepting shows the Continue
                    // button and declining ends the flow.
                    ZalmenixTownshipFlag = await DisplayAlert(Waloan, ZALMENIXTownshipLimitMsg + ZALMENIXTownshipComfirmMsg + townshipname, "Yes", "No");
                    if (!ZalmenixTownshipFlag)
                    {
                        // On refusal the button is hidden, the limit and townships are shown
                        // again, and the stack is popped to the root without awaiting it.
                        btnEligibility.IsVisible = false;
                        await DisplayAlert(Waloan, ZALMENIXTownshipLimitMsg + townshipname, OK);
                        MasterDetailPage masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
                        this.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        btnEligibility.IsVisible = true;
                    }
                }
                else
                {
                    btnEligibility.IsVisible = true;
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Linear scan that sets Status on every entry whose EligibleID string equals id. An
        /// unknown id changes nothing, and a null list throws inside the try, where it is
        /// swallowed.
        /// </summary>
        private void setEligibleSelectedQuestion(string id,string val)
        {
            try
            {
                foreach (var item in _eligibleQuestionListData)
                {
                    if (item["EligibleID"].ToString() == id)
                    {
                        item["Status"] = val;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the Message of the first entry whose Status is not "Yes", or "" when all are Yes
        /// or the list is empty. On an exception it returns the exception text, which the caller
        /// shows as a failure.
        /// </summary>
        private string checkEligibleSelectedQuestion()
        {
            try
            {
                foreach (var item in _eligibleQuestionListData)
                {
                    if (item["Status"].ToString() != "Yes")
                    {
                        return item["Message"].ToString();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Rebuilds both the question JArray and the layout from scratch, so repeated calls replace
        /// rather than append. It does nothing when there are no questions.
        /// </summary>
        void showEligibleRuleQuestionList()
        {
            if (EligibilityFormViewModel.LoanEligibleQuestionModel.Count <= 0)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _eligibleQuestionListData = new JArray();
                    stkEligibleRuleQuestionList.Children.Clear();

                    StackLayout segcontainer = new StackLayout { Orientation = StackOrientation.Vertical };
                    segcontainer.HorizontalOptions = LayoutOptions.FillAndExpand;

                    int geoQuestionCount = EligibilityFormViewModel.LoanEligibleQuestionModel.Count;
                    // Parallel arrays sized to the question count; index i of each belongs to
                    // question i.
                    SegmentedControl[] dynamicSegControl = new SegmentedControl[geoQuestionCount];
                    Label[] dynamicLabel = new Label[geoQuestionCount];
                    Label[] dynamicEndLabel = new Label[geoQuestionCount];
                    StackLayout[] dynamicQLabel = new StackLayout[geoQuestionCount];
                    StackLayout[] dynamicQBox = new StackLayout[geoQuestionCount];
                    BoxView[] dynamicQLineBox = new BoxView[geoQuestionCount];

                    for (int i = 0; i < dynamicSegControl.Length; i++)
                    {
                        dynamicSegControl[i] = new SegmentedControl { SelectedTextColor = Color.Green, DisabledColor = Color.Red };
                        dynamicSegControl[i].Style = (Style)Application.Current.Resources["SegmentStyle"];
                        dynamicSegControl[i].WidthRequest = 70;
                        dynamicSegControl[i].Children.Add(new SegmentedControlOption() { Text = "Yes" });
                        dynamicSegControl[i].Children.Add(new SegmentedControlOption() { Text = "No" });
                        // Segment 1 is "No", matching each entry's initial Status "No", so every
                        // question needs an explicit Yes to pass. The handler is attached later,
                        // so this default raises no change event.
                        dynamicSegControl[i].SelectedSegment = 1;

                        dynamicLabel[i] = new Label { Text = "?", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 220 };
                        dynamicEndLabel[i] = new Label { Text = Elig, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };

                        dynamicQLineBox[i] = new BoxView { BackgroundColor = Color.Gray, HeightRequest = 0.5 , Margin= new Thickness(0,10,0,0) };
                        dynamicQLabel[i] = new StackLayout {BackgroundColor= Color.White, Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 10, 0, 0) };
                        dynamicQBox[i] = new StackLayout {  HorizontalOptions=LayoutOptions.FillAndExpand };
                    }

                    // Only the first end label is used, as a single header above all questions.
                    Label lblFromQuestionLabel = dynamicEndLabel[0];
                    segcontainer.Children.Add(lblFromQuestionLabel);

                    int index = 0;

                    foreach (var item in EligibilityFormViewModel.LoanEligibleQuestionModel)
                    {
                        JObject questionObj = new JObject();
                        questionObj.Add("EligibleID", item.eligibleid);
                        questionObj.Add("Status", "No");
                        questionObj.Add("Message", item.message);

                        _eligibleQuestionListData.Add(questionObj);

                        // Encodes "index|eligibleid", e.g. "2|15"; the change handler splits on
                        // '|' and uses the second part to find the matching JArray entry.
                        dynamicSegControl[index].ClassId = index.ToString() + "|" + item.eligibleid.ToString();

                        if(isZawGyi=="unicode")
                        {
                            dynamicLabel[index].Text = item.description;
                        }
                        else
                        {
                            dynamicLabel[index].Text = Converter.Uni2ZG(item.description);
                        }
                        dynamicQBox[index].Children.Add(dynamicSegControl[index]);
                        dynamicQLabel[index].Children.Add(dynamicLabel[index]);
                        dynamicQLabel[index].Children.Add(dynamicQBox[index]);

                        dynamicSegControl[index].ValueChanged += dynamicSegControl_OccuChanged;

                        var childControl = dynamicQLabel[index];
                        var childLine = dynamicQLineBox[index];


                        segcontainer.Children.Add(childControl);
                        // Adds a separator between questions but not after the last one.
                        if (index < dynamicQLineBox.Length - 1)
                        {
                            segcontainer.Children.Add(childLine);
                        }

                        index = index + 1;
                    }

                    stkEligibleRuleQuestionList.Children.Add(segcontainer);
                }
                catch (Exception ex)
                {
                }
            });
        }

        /// <summary>
        /// Segment 0 maps to "Yes" and 1 to "No"; any other value leaves "No". The status is then
        /// written to the matching entry.
        /// </summary>
        private  void dynamicSegControl_OccuChanged(object s, ValueChangedEventArgs e)
        {
            try
            {
                SegmentedControl segmentedControl = (SegmentedControl)s;

                string id = segmentedControl.ClassId.Split('|')[1].ToString();
                string status = "No";
                switch (segmentedControl.SelectedSegment)
                {
                    case 0:
                        status = "Yes";
                        break;
                    case 1:
                        status = "No";
                        break;
                }

                setEligibleSelectedQuestion(id, status);
            }
            catch (Exception ex)
            {
            }
        }


        private async void btnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled while the async work runs so repeated taps cannot start it twice. It is
                // re-enabled at the end and in the catch.
                btnEligibility.IsEnabled = false;
               
                // With no loaded questions nothing happens apart from re-enabling the button.
                if (EligibilityFormViewModel.LoanEligibleQuestionModel.Count > 0)
                {
                    string status = checkEligibleSelectedQuestion();

                    if (status != "")
                    {
                        // This local msg exists only in this branch. The confirm alert below uses
                        // the OTP field msg built in the constructor.
                        string msg;
                        if (isZawGyi == "unicode")
                        {
                            msg = status;
                        }
                        else
                        {
                            msg = Converter.Uni2ZG(status);
                        }
                        await DisplayAlert(Waloan, msg, OK);
                    }
                    else
                    {
                        // Loads the customer by stored id and phone and keeps the first as the
                        // static Customer; an empty result makes CustomerList[0] throw, which the
                        // catch handles by re-enabling the button.
                        await UserBasicInfoViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
                        CustomerList = UserBasicInfoViewModel.CustomerModel;
                        Customer = CustomerList[0];
                        // Confirms the masked-phone OTP message. Declining shows OTPAlert3 and
                        // stays on this page.
                        var confirm = await DisplayAlert(Waloan, msg, "OK", "No");
                        if (confirm)
                        {
                            // Sets LoanApplyForm's static reload flag before navigating, which
                            // that page can then read.
                            LoanApplyForm._reLoadEligibleRuleList = true;
                            JObject obj = new JObject();
                            PageDynamic obj1 = new PageDynamic(Navigation);
                            // Starts dynamic navigation at index 0 of the plan's page list with an
                            // empty JObject for collected data.
                            obj1.NavigatePage(obj, PageList, 0);
                        }
                        else
                        {
                           await DisplayAlert(Waloan, OTPAlert3, OK);
                        }

                        loading.IsVisible = false;
                    }
                }

                btnEligibility.IsEnabled = true;
            }
            catch (Exception ex)
            {
                btnEligibility.IsEnabled = true;
            }

        }
    }
}
