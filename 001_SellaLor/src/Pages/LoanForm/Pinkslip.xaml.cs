/*
 * Builds the pink-slip photo step of a multi-page loan form. On construction it asks the view
 * model for the eligibility rules of the chosen loan plan and, if any come back, shows one
 * labelled camera tile per rule. Each tile is tied to a JSON entry holding the rule's ID, a file
 * path and a message, and tapping a tile takes a photo and writes its path into the matching
 * entry. The continue handler blocks until every entry has a path, then stores the entries under
 * PinkSlipInfo in the shared form object and hands that object, the page list and the next page
 * number to PageDynamic. The same queued work in the constructor also loads company and customer
 * records into static fields of LoanApplyForm.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pinkslip : ContentPage
    {
        /// <summary>
        /// Public static flag that this page only sets to false, once rules have loaded.
        /// </summary>
        public static bool _reLoadEligibleRuleList = false;
        public static CustomerModel CustomerModel = new CustomerModel();

        /// <summary>
        /// Ordered pages of the loan plan; the constructor replaces it with its argument, and it is
        /// passed on unchanged with PageNo + 1 when moving forward.
        /// </summary>
        private ObservableCollection<LoanPlanPage> PageList = new ObservableCollection<LoanPlanPage>();
        private LoanApplyFormViewModel LoanApplyFormViewModel;

        private Loan_Rule loanRuleData;
        /// <summary>
        /// Accumulated answers from earlier pages; this page adds or overwrites its PinkSlipInfo
        /// key and forwards the same object.
        /// </summary>
        private JObject objAllInfo;
        private int PageNo;
        private long LoanPlanID;
        private JObject _eligibleData = null;
        /// <summary>
        /// One JObject per eligibility rule, in rule order, with EligibleID, FilePath (empty until
        /// a photo is taken) and Message; rebuilt on each showEligibleRuleList run.
        /// </summary>
        private JArray _eligibleFileListData;

        /// <summary>
        /// Read from app settings when the page is built; Convert.ToInt32 yields 0 for a null
        /// string and throws on non-numeric text.
        /// </summary>
        int zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));
        int customerId = Convert.ToInt32(GlobalFunction.ReadAppSetting("CustomerID"));
        string phoneno = GlobalFunction.ReadAppSetting("MyPhone");
        string Waloan;
        string OK;
        /// <summary>
        /// Compared with "unicode" throughout this page; any other value sends every displayed text
        /// through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public Pinkslip(JObject Data, ObservableCollection<LoanPlanPage> PgList, int PgNo)
        {
            InitializeComponent();
            // Rule data comes from a static on EligibilityForm, so that page must have set it
            // before this one is built; its option_id selects the loan plan.
            loanRuleData = EligibilityForm.loanRuleData;
            objAllInfo = Data;
            PageList = PgList;
            PageNo = PgNo;
            _eligibleData = null;
            LoanPlanID = loanRuleData.option_id;

            // page translation
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Pinkslip;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                btnNext.Text = TextResources.Continue;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Pinkslip);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                btnNext.Text = Converter.Uni2ZG(TextResources.Continue);
            }

            //GET Eligible Options
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await LoanApplyFormViewModel.ExecuteGetEligibleRuleListItemsCommand(LoanPlanID, EligibleValueType.Value);
                    // Rules are only rendered when at least one came back; with none, the tile
                    // list stays empty and continue skips the photo check.
                    if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0)
                    {
                        _reLoadEligibleRuleList = false;
                        _eligibleData = new JObject();
                        showEligibleRuleList();
                    }


                    LoanApplyFormViewModel.zalmenixId = zalmenixId;
                    LoanApplyFormViewModel.customer_id = customerId;
                    LoanApplyFormViewModel.phone_no = phoneno;
                    // Cleared before refilling so repeated loads don't pile up duplicates; the
                    // loop then copies each loaded company into the public list.
                    LoanApplyFormViewModel.PublicCompanyModelList.Clear();
                    await LoanApplyFormViewModel.ExecuteLoadCompanyItemsCommand(zalmenixId);
                    LoanApplyForm._Company = LoanApplyFormViewModel.CompanyModelList;
                    foreach(var item in LoanApplyForm._Company)
                    {
                        LoanApplyFormViewModel.PublicCompanyModelList.Add(item);
                    }
                   

                    await LoanApplyFormViewModel.ExecuteLoadCustomerItemsCommand(customerId, phoneno);
                    // Only the first customer record is kept.
                    if (LoanApplyFormViewModel.CustomerModel.Count > 0)
                    {
                        LoanApplyForm.CustomerModel = LoanApplyFormViewModel.CustomerModel[0];
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            });


            // Creates the view model and makes it the binding source for the XAML.
            this.BindingContext = this.LoanApplyFormViewModel = new LoanApplyFormViewModel();
        }

        /// <summary>
        /// Shows or hides the offline banner based on current connectivity each time the page
        /// appears.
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
                    System.Console.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Rebuilds the rule tiles from scratch on the main thread. It first creates parallel
        /// arrays of controls, one slot per rule, then walks the rules in order so slot i pairs
        /// with rule i. Each tile gets a description label above a camera image with a tap handler.
        /// An exception leaves whatever was built so far and is swallowed.
        /// </summary>
        private void showEligibleRuleList()
        {
            if (LoanApplyFormViewModel.LoanEligibleModel.Count <= 0)
                return;


            Device.BeginInvokeOnMainThread(() =>
           {
               try
               {
                   // Resetting here means any paths chosen before a rebuild are dropped and must
                   // be taken again.
                   _eligibleFileListData = new JArray();
                   _eligibleData = new JObject();
                   stkEligibleRuleList.Children.Clear();
                   StackLayout slv = new StackLayout
                   {
                       Orientation = StackOrientation.Vertical
                   };
                   slv.HorizontalOptions = LayoutOptions.FillAndExpand;

                   int count = LoanApplyFormViewModel.LoanEligibleModel.Count;

                   Image[] imgAry = new Image[count];
                   Label[] lblAry = new Label[count];
                   StackLayout[] svAry = new StackLayout[count];
                   StackLayout[] myIconSV = new StackLayout[count];
                   StackLayout[] myIconSV2 = new StackLayout[count];

                   // First pass only allocates controls; content and layout are filled in by the
                   // second pass below.
                   for (int i = 0; i < imgAry.Length; i++)
                   {
                       Image img = new Image()
                       {
                           ClassId = i.ToString(),
                           HorizontalOptions = LayoutOptions.CenterAndExpand,
                           VerticalOptions = LayoutOptions.CenterAndExpand,
                           HeightRequest = 100,
                           WidthRequest = 170,
                           Source = "CameraBtn.png"
                       };
                       Label lbl = new Label()
                       {
                           Text = "",
                           FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                           HorizontalOptions = LayoutOptions.CenterAndExpand,
                           TextColor = Color.Black
                       };

                       StackLayout iStackView = new StackLayout { BackgroundColor = Color.White };

                       StackLayout myStackContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 10, 10, 10) };

                       StackLayout myIconSVtmp = new StackLayout { Padding = new Thickness(0, 10, 0, 0) };


                       imgAry[i] = img;
                       lblAry[i] = lbl;
                       svAry[i] = iStackView;
                       myIconSV[i] = myStackContainer;
                       myIconSV2[i] = myIconSVtmp;

                   };
                   int indexId = 0;
                   foreach (var option in LoanApplyFormViewModel.LoanEligibleModel)
                   {
                       JObject fileobj = new JObject();
                       fileobj.Add("EligibleID", option.eligibleid);
                       fileobj.Add("FilePath", "");
                       if (isZawGyi == "unicode")
                       {
                           fileobj.Add("Message", option.message);
                       }
                       else
                       {
                           fileobj.Add("Message", Converter.Uni2ZG(option.message));
                       }

                       _eligibleFileListData.Add(fileobj);


                       // ClassId encodes "index|eligibleid", e.g. the third rule with eligible ID
                       // 15 gives "2|15"; the tap handler splits it to find both the image slot
                       // and the JSON entry.
                       imgAry[indexId].ClassId = indexId.ToString() + "|" + option.eligibleid.ToString();
                       if (isZawGyi == "unicode")
                       {
                           lblAry[indexId].Text = option.description;
                       }
                       else
                       {
                           lblAry[indexId].Text = Converter.Uni2ZG(option.description);
                       }

                       svAry[indexId].Children.Add(lblAry[indexId]);
                       myIconSV[indexId].Children.Add(imgAry[indexId]);

                       // Each tile stacks the white label box above the padded image container.
                       myIconSV2[indexId].Children.Add(svAry[indexId]);
                       myIconSV2[indexId].Children.Add(myIconSV[indexId]);

                       TapGestureRecognizer imgTab = new TapGestureRecognizer();
                       imgTab.CommandParameter = indexId;
                       imgTab.Tapped += async (s, ee) =>
                         {
                             try
                             {
                                 // The sender is the tapped Image, since the recognizer is
                                 // attached to that image.
                                 Image img = (Image)s;

                                 string[] args = img.ClassId.Split('|');
                                 string EligibleID = args[1].ToString();

                                 int imgoptionID = 0;
                                 // TryParse leaves 0 if the index part is not numeric.
                                 int.TryParse(args[0].ToString(), out imgoptionID);


                                 MediaFile userimage = await TakeAttachFilePhoto();

                                 // A cancelled capture leaves the rule's path empty and the tile
                                 // image unchanged.
                                 if (userimage == null)
                                     return;

                                 setEligibleFile(EligibleID, userimage.Path);

                                 // Shows the captured photo in place of the camera icon.
                                 imgAry[imgoptionID].Source = (ImageSource)ImageSource.FromFile(userimage.Path);
                             }
                             catch (Exception ex)
                             {

                             }
                         };
                       imgAry[indexId].GestureRecognizers.Add(imgTab);

                       StackLayout stackView = myIconSV2[indexId];
                       slv.Children.Add(stackView);
                       indexId++;
                   }

                   stkEligibleRuleList.Children.Add(slv);
               }
               catch (Exception ex)
               {

               }
           });

        }

        /// <summary>
        /// Runs only when App.ExecuteIfConnected allows it; the button is disabled for the duration
        /// to block double taps, and re-enabled after success, a validation failure or an
        /// exception.
        /// </summary>
        async void btnContinue_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>  //check internet connection
            {
                try
                {
                    btnNext.IsEnabled = false;
                    string epmsg = checkEligibleFile();
                    string epmsg2 = "";
                    epmsg2 = epmsg;
                    // A missing photo only blocks progress when rules exist; the alert shows that
                    // rule's message.
                    if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0 && epmsg.ToString() != "")
                    {
                        await
                        DisplayAlert(Waloan, epmsg2, OK);
                    }
                    else
                    {
                        // Builds PinkSlipInfo as { PinkSlipFileID: [entries] } and replaces any
                        // previous PinkSlipInfo, so coming back to this page and continuing again
                        // overwrites the earlier data.
                        JObject objP1 = new JObject();
                        if (objP1["PinkSlipFileID"] == null)
                        {
                            objP1.Add("PinkSlipFileID", _eligibleFileListData);
                        }
                        else
                        {
                            objP1["PinkSlipFileID"] = _eligibleFileListData;
                        }

                        if (objAllInfo["PinkSlipInfo"] == null)
                        {
                            objAllInfo.Add(new JProperty("PinkSlipInfo", objP1));
                        }
                        else
                        {
                            objAllInfo["PinkSlipInfo"] = objP1;
                        }

                        // Hands the updated shared object to the next page in the list.
                        PageDynamic p1 = new PageDynamic(Navigation);
                        p1.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }

                btnNext.IsEnabled = true;
            });
        }

        /// <summary>
        /// Writes the path into every entry whose EligibleID text equals id; with duplicate IDs all
        /// matches get the same photo, and with no match nothing changes.
        /// </summary>
        void setEligibleFile(string id, string val)
        {
            try
            {
                foreach (var r in _eligibleFileListData)
                {
                    if (r["EligibleID"].ToString() == id)
                    {
                        r["FilePath"] = val;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Returns the Message of the first entry, in rule order, whose FilePath is empty, or ""
        /// when all have photos; an exception's message is returned as the result, which the caller
        /// treats like a missing photo.
        /// </summary>
        string checkEligibleFile()
        {
            try
            {
                foreach (var r in _eligibleFileListData)
                {
                    if (r["FilePath"].ToString() == "")
                    {
                        return r["Message"].ToString();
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
        /// Initializes the media plugin before each capture and takes a small photo at compression
        /// quality 60; returns null when no photo is produced, such as when the user cancels.
        /// </summary>
        async Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });
            if (file != null)
            {
                return file;
            }
            return null;
        }


    }
}
