/*
 * Lets the user answer a notification's request for more information by building a list of entries
 * before submitting. The constructor shows the notification's title and message and fills the
 * localized strings, each either as stored or passed through Converter.Uni2ZG. It then loads the
 * picker's choices through the view model, which is also the BindingContext. A picker choice
 * resets the inputs and shows only the text and photo sections that its AdditionalFieldType uses.
 * The add handler checks those inputs, builds a numbered SendAdditionalInfoListModel and appends
 * it to SendAdditionalInfoList, and the remove handler drops an entry by its number. After either
 * change the whole collection is passed back to the view model so the grid reloads.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using System;
using System.Data;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalInfoPage : ContentPage
    {
        /// <summary>
        /// Entries added but not yet submitted. The add and remove handlers change this collection,
        /// resize the grid from its count and then hand the whole collection to the view model.
        /// </summary>
        public ObservableCollection<SendAdditionalInfoListModel> SendAdditionalInfoList { get; set; }

        /// <summary>
        /// Also set as the page's BindingContext. Its SelectedAdditionalList and
        /// SelectedAdditionalListIndex decide which inputs are shown and which checks the add
        /// handler runs.
        /// </summary>
        private AdditionalInfoPageViewModel AdditionalInfoPageViewModel;

        public SendAdditionalInfoListModel SendAdditionalInfoListModel { get; set; }
        /// <summary>
        /// Resolved through DependencyService when the page is built.
        /// </summary>
        private IMFIPendingListService _DataClient;

        /// <summary>
        /// Localized strings assigned once in the constructor and reused as alert titles, alert
        /// messages, placeholders and button text.
        /// </summary>
        private string Vellelin;
        private string OK;
        private string ZALMENIXTownshipLimitMsg;
        private string ZALMENIXTownshipComfirmMsg;
        private string Yes;
        private string No;
        private string Remove_this_Information;
        private string ChooseMsg;

        /// <summary>
        /// Photo attached to the current entry. Null means there is no photo, and that blocks
        /// adding for field types 2, 4 and 5. It is set back to null on every picker change and
        /// after each entry is added.
        /// </summary>
        private string imgAddPhotoPath;
        private string imgAddPhotoName;
        private string imgAddPhotoExtension;

        private string Enter;
        private string Take;
        private string Titletext;
        private string Description;
        private string Take_Photo;
        private string NRCFront;
        private string NRCBack;
        private string Household_List;
        private string Please_Take_Photo;
        private string Please_Description;
        private string Please_Title;
        private string Please;
        private string Please_Fill;
        private string AdditonalInfoConfirmMsg;
        private string AdditonalInfoSuccessMsg;
        private string AdditonalInfoFailMsg;

        private CustomerNotificationModel customerNotificationModel;

        /// <summary>
        /// Read once when the page is created. Only the exact value "unicode" keeps the resource
        /// strings unconverted; any other value sends every string through Converter.Uni2ZG.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// Number given to the next entry. It becomes the entry's No, which the remove button's
        /// CommandParameter is matched against, and its parity picks the row shade.
        /// </summary>
        private int i = 1;

        public AdditionalInfoPage(CustomerNotificationModel custNotiModel)
        {
            InitializeComponent();
            _DataClient = DependencyService.Get<IMFIPendingListService>();

            SendAdditionalInfoList = new ObservableCollection<SendAdditionalInfoListModel>();
            SendAdditionalInfoList.Clear();

            // A new collection is empty at this point, so submit starts disabled and is enabled
            // only once an entry has been added.
            if (SendAdditionalInfoList.Count == 0)
            {
                btnSubmit.IsEnabled = false;
            }
            else
            {
                btnSubmit.IsEnabled = true;
            }

            // custNotiModel must not be null, because its title and message are read straight
            // away.
            customerNotificationModel = custNotiModel;

            lblTitle.Text = customerNotificationModel.notificationtitle;
            lblMessage.Text = customerNotificationModel.notificationmessage;

            // Each input section and the entries grid start hidden until a picker choice or a
            // first entry makes them visible.
            lblName.IsVisible = false;
            stkText.IsVisible = false;
            stkPhoto.IsVisible = false;
            stkTitleText.IsVisible = false;
            stkTitleDescription.IsVisible = false;
            
            stkAddInfoGrid.IsVisible = false;

            // Both branches assign the same set of strings and control texts; only whether
            // Converter.Uni2ZG is applied differs.
            if (isZawGyi == "unicode")
            {
                Vellelin = TextResources.VelleLin;
                OK = TextResources.OK;

                Title = TextResources.Additional_Information;
                lblTitleLabel.Text = TextResources.Request_reason;
                lblDetailLabel.Text = TextResources.Detail_Info;

                pickerAdditional.Title = TextResources.Resend_Your_Infomation;

                btnAdd.Text = TextResources.Add_to_List;
                btnSubmit.Text = TextResources.Submit;

                Remove_this_Information = TextResources.Remove_this_Information;

                Yes = TextResources.Yes;
                No = TextResources.No;

                ChooseMsg = TextResources.Resend_Your_Infomation;

                Enter = TextResources.Enter;
                Take = TextResources.Take;
                Titletext = TextResources.Title;
                Description = TextResources.Description;
                Take_Photo = TextResources.Take_Photo;
                Household_List = TextResources.Household_List;
                NRCFront = TextResources.NRCFront;
                NRCBack = TextResources.NRCBack;
                Household_List = TextResources.Household_List;
                Please_Take_Photo = TextResources.Please_Take_Photo;
                Please_Description = TextResources.Please_Description;
                Please_Title = TextResources.Please_Title;
                Please_Fill = TextResources.Please_Fill;
                Please = TextResources.Please;

                AdditonalInfoConfirmMsg = TextResources.Addition_Info_Confirm_Msg;
                AdditonalInfoSuccessMsg = TextResources.Addition_Info_Success_Msg;
                AdditonalInfoFailMsg = TextResources.Addition_Info_Fail_Msg;

                lblAdditonInfoTitleLabel.Text = TextResources.Additional_Info_Title;
            }
            else
            {
                // The same resources as the branch above, each passed through Converter.Uni2ZG
                // before use.
                Vellelin = Converter.Uni2ZG(TextResources.VelleLin);
                OK = Converter.Uni2ZG(TextResources.OK);

                Title = Converter.Uni2ZG(TextResources.Additional_Information);
                lblTitleLabel.Text = Converter.Uni2ZG(TextResources.Request_reason);
                lblDetailLabel.Text = Converter.Uni2ZG(TextResources.Detail_Info);

                pickerAdditional.Title = Converter.Uni2ZG(TextResources.Resend_Your_Infomation);

                btnAdd.Text = Converter.Uni2ZG(TextResources.Add_to_List);
                btnSubmit.Text = Converter.Uni2ZG(TextResources.Submit);

                Remove_this_Information = Converter.Uni2ZG(TextResources.Remove_this_Information);

                Yes = Converter.Uni2ZG(TextResources.Yes);
                No = Converter.Uni2ZG(TextResources.No);

                ChooseMsg = Converter.Uni2ZG(TextResources.Resend_Your_Infomation);

                Enter = Converter.Uni2ZG(TextResources.Enter);
                Take = Converter.Uni2ZG(TextResources.Take);
                Titletext = Converter.Uni2ZG(TextResources.Title);
                Description = Converter.Uni2ZG(TextResources.Description);
                Take_Photo = Converter.Uni2ZG(TextResources.Take_Photo);
                Household_List = Converter.Uni2ZG(TextResources.Household_List);
                NRCFront = Converter.Uni2ZG(TextResources.NRCFront);
                NRCBack = Converter.Uni2ZG(TextResources.NRCBack);
                Household_List = Converter.Uni2ZG(TextResources.Household_List);
                Please_Take_Photo = Converter.Uni2ZG(TextResources.Please_Take_Photo);
                Please_Description = Converter.Uni2ZG(TextResources.Please_Description);
                Please_Title = Converter.Uni2ZG(TextResources.Please_Title);
                Please_Fill = Converter.Uni2ZG(TextResources.Please_Fill);
                Please = Converter.Uni2ZG(TextResources.Please);

                AdditonalInfoConfirmMsg = Converter.Uni2ZG(TextResources.Addition_Info_Confirm_Msg);
                AdditonalInfoSuccessMsg = Converter.Uni2ZG(TextResources.Addition_Info_Success_Msg);
                AdditonalInfoFailMsg = Converter.Uni2ZG(TextResources.Addition_Info_Fail_Msg);

                lblAdditonInfoTitleLabel.Text = Converter.Uni2ZG(TextResources.Additional_Info_Title);
            }
            // The view model has to exist before the load below runs and before the selection
            // handler reads from it.
            BindingContext = AdditionalInfoPageViewModel = new AdditionalInfoPageViewModel();

            // Queued to the main thread so the constructor returns first. The picker stays
            // disabled while its list loads, so nothing can be chosen from a partly filled list. A
            // load error is only written to the console, and the picker is enabled again either
            // way.
            Device.BeginInvokeOnMainThread(async () =>
            {
                pickerAdditional.IsEnabled = false;
                try
                {
                    await AdditionalInfoPageViewModel.ExecuteLoadAdditionalListCommand();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                pickerAdditional.IsEnabled = true;
            });
        }

        /// <summary>
        /// Runs on each picker selection change, including the one ResetData causes by setting
        /// SelectedIndex to -1. It clears every input and then shows the sections for the chosen
        /// field type. If the selection cannot be read, the exception is logged and the rest of the
        /// method does not run.
        /// </summary>
        private void OnPickerAdditionInfoSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.pickerAdditional.IsEnabled = false;
                // Clears text and photo left from the previous choice, so values typed for one
                // kind are not carried into the entry for another.
                lblName.Text = "";
                lblName.IsVisible = false;
                txtTitleText.Text = "";
                txtTitleDescription.Text = "";
                imgAddPhoto.Source = "CameraBtn.png";
                imgAddPhoto.BackgroundColor = Color.White;
                imgAddPhotoPath = null;

                var selcted = AdditionalInfoPageViewModel.SelectedAdditionalList;

                // Decides which sections are visible. Type 1 shows a description box labelled with
                // the item's Description. Type 2 shows only the photo. Type 3 shows title and
                // description, type 4 shows title and photo, and type 5 shows all three. Any other
                // value hides everything.
                int currentAdditionalFieldType = selcted.AdditionalFieldType;
                
                if (currentAdditionalFieldType == 1)
                {
                    stkText.IsVisible = true;
                    stkTitleDescription.IsVisible = true;
                    stkPhoto.IsVisible = false;
                    stkTitleText.IsVisible = false;
                    lblName.IsVisible = true;
                    lblName.Text = selcted.Description;
                    // For example, the placeholder becomes the item's Description, a space, and
                    // the localized Enter word.
                    txtTitleDescription.Placeholder = selcted.Description + " " + Enter;
                }
                else if (currentAdditionalFieldType == 2)
                {
                    stkPhoto.IsVisible = true;
                    stkText.IsVisible = false;
                    stkTitleText.IsVisible = false;
                    stkTitleDescription.IsVisible = false;
                    lblName.IsVisible = false;
                    lblAddPhoto.Text = Take_Photo;
                }
                else if (currentAdditionalFieldType == 3)
                {
                    stkText.IsVisible = true;
                    stkTitleText.IsVisible = true;
                    stkTitleDescription.IsVisible = true;
                    stkPhoto.IsVisible = false;
                    lblName.IsVisible = false;
                    txtTitleText.Placeholder = Title + " " + Enter;
                    txtTitleDescription.Placeholder = Description + " " + Enter;
                }
                else if (currentAdditionalFieldType == 4)
                {
                    stkPhoto.IsVisible = true;
                    stkText.IsVisible = true;
                    stkTitleText.IsVisible = true;
                    stkTitleDescription.IsVisible = false;
                    lblName.IsVisible = false;
                    txtTitleText.Placeholder = Title + " " + Enter;
                    lblAddPhoto.Text = Take_Photo;
                }
                else if (currentAdditionalFieldType == 5)
                {
                    stkText.IsVisible = true;
                    stkPhoto.IsVisible = true;
                    stkTitleText.IsVisible = true;
                    stkTitleDescription.IsVisible = true;
                    lblName.IsVisible = false;
                    txtTitleText.Placeholder = Title + " " + Enter;
                    txtTitleDescription.Placeholder = Description + " " + Enter;
                    lblAddPhoto.Text = Take_Photo;
                }
                else
                {
                    stkText.IsVisible = false;
                    stkPhoto.IsVisible = false;
                    stkTitleText.IsVisible = false;
                    stkTitleDescription.IsVisible = false;
                    lblName.IsVisible = false;
                }
                pickerAdditional.IsEnabled = true;

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Checks connectivity once each time the page appears. The banner is shown only when there
        /// is no Internet access, and it is not refreshed while the page stays on screen.
        /// </summary>
        public void ContentPage_Appearing(object sender, EventArgs e)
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
        }

        /// <summary>
        /// Validates the inputs for the chosen field type, appends a numbered entry, reloads the
        /// grid and then clears the form. Any failure shows an alert and adds nothing.
        /// </summary>
        private async void btnAddToList_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnAdd.IsEnabled = false;

                // Uses the count from before this add. When the list is empty, numbering restarts
                // at 1, so a new list always begins at 1.
                if (SendAdditionalInfoList.Count == 0)
                {
                    btnSubmit.IsEnabled = false;
                    stkAddInfoGrid.IsVisible = false;
                    i = 1;
                }
                else
                {
                    btnSubmit.IsEnabled = true;
                    stkAddInfoGrid.IsVisible = true;
                }


                // An index of -1 means nothing is chosen, so the user is asked to make a choice
                // first.
                if (AdditionalInfoPageViewModel.SelectedAdditionalListIndex == -1)
                {
                    await DisplayAlert(Vellelin, ChooseMsg, OK);
                }
                else
                {
                    if (AdditionalInfoPageViewModel.SelectedAdditionalListIndex != -1)
                    {
                        var selcted = AdditionalInfoPageViewModel.SelectedAdditionalList;

                        int currentAdditionalFieldType = selcted.AdditionalFieldType;


                        // Checks run in order and the first one that fails shows its alert. For
                        // example, type 5 with a title filled in but an empty description shows
                        // Please_Description, and the photo is not checked on that press.
                        if ((currentAdditionalFieldType == 1) &&
                            string.IsNullOrEmpty(txtTitleDescription.Text))
                        {
                            await DisplayAlert(Vellelin, Please + " " + selcted.Description + Please_Fill, OK);
                        }
                        else if ((currentAdditionalFieldType == 2) &&
                                    imgAddPhotoPath == null)
                        {
                            await DisplayAlert(Vellelin, Please_Take_Photo, OK);
                        }
                        else if ((currentAdditionalFieldType == 3) &&
                                    string.IsNullOrEmpty(txtTitleText.Text))
                        {
                            await DisplayAlert(Vellelin, Please_Title, OK);
                        }
                        else if ((currentAdditionalFieldType == 3) &&
                                  string.IsNullOrEmpty(txtTitleDescription.Text))
                        {
                            await DisplayAlert(Vellelin, Please_Description, OK);
                        }
                        else if ((currentAdditionalFieldType == 4) &&
                                    string.IsNullOrEmpty(txtTitleText.Text))
                        {
                            await DisplayAlert(Vellelin, Please_Title, OK);
                        }
                        else if ((currentAdditionalFieldType == 4) &&
                                 imgAddPhotoPath == null)
                        {
                            await DisplayAlert(Vellelin, Please_Take_Photo, OK);
                        }
                        else if ((currentAdditionalFieldType == 5) &&
                                     string.IsNullOrEmpty(txtTitleText.Text))
                        {
                            await DisplayAlert(Vellelin, Please_Title, OK);
                        }
                        else if ((currentAdditionalFieldType == 5) &&
                                     string.IsNullOrEmpty(txtTitleDescription.Text))
                        {
                            await DisplayAlert(Vellelin, Please_Description, OK);
                        }
                        else if ((currentAdditionalFieldType == 5) &&
                                     imgAddPhotoPath == null)
                        {
                            await DisplayAlert(Vellelin, Please_Take_Photo, OK);
                        }
                        else
                        {

                            SendAdditionalInfoListModel = new SendAdditionalInfoListModel();
                            SendAdditionalInfoListModel.No = i;
                            // Types 1 and 2 have no title box, so the chosen item's Description
                            // becomes the title; the other types use the typed title.
                            if (currentAdditionalFieldType == 1 || currentAdditionalFieldType == 2)
                            {
                                SendAdditionalInfoListModel.SendTitle = selcted.Description;
                            }
                            else
                            {
                                SendAdditionalInfoListModel.SendTitle = txtTitleText.Text;
                            }

                            // The description and photo path are copied as they are, so for types
                            // that hide those inputs they can be empty or null.
                            SendAdditionalInfoListModel.SendDescription = txtTitleDescription.Text;
                            SendAdditionalInfoListModel.ImagePath = imgAddPhotoPath;
                            // Alternates the shade by number. For example, entries 1, 2 and 3 get
                            // #d6d6d6, #bebebe and #d6d6d6.
                            if (i % 2 == 0)
                            {
                                SendAdditionalInfoListModel.BackgroundColor = "#bebebe";
                            }
                            else
                            {
                                SendAdditionalInfoListModel.BackgroundColor = "#d6d6d6";
                            }
                            i = i + 1;

                            SendAdditionalInfoList.Add(SendAdditionalInfoListModel);
                            // The grid grows by 50 for each entry, so three entries give a height
                            // of 150.
                            SendAddInfo.HeightRequest = SendAdditionalInfoList.Count * 50;

                            // Passes the whole collection so the view model can rebuild the list
                            // the grid shows.
                            await AdditionalInfoPageViewModel.
                                    ExecuteLoadSendAdditionalListCommand(SendAdditionalInfoList);

                            stkAddInfoGrid.IsVisible = true;
                            btnSubmit.IsEnabled = true;

                            // Only reached after a successful add. It clears the choice and inputs
                            // so the next entry starts blank.
                            ResetData();
                        }
                    }
                }
                // Re-enabled after any alert has been dismissed. The catch block does the same, so
                // an exception cannot leave the button disabled.
                btnAdd.IsEnabled = true;
            }
            catch (Exception ex)
            {
                btnAdd.IsEnabled = true;
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the input area to how it looked before any choice: no selection, empty text, the
        /// camera placeholder image, no photo and every section hidden.
        /// </summary>
        private void ResetData()
        {
            pickerAdditional.SelectedIndex = -1;
            txtTitleText.Text = "";
            txtTitleDescription.Text = "";
            imgAddPhoto.Source = "CameraBtn.png";
            imgAddPhotoPath = null;

            stkText.IsVisible = false;
            stkPhoto.IsVisible = false;
            stkTitleText.IsVisible = false;
            stkTitleDescription.IsVisible = false;
            lblName.IsVisible = false;
            // Set after the SelectedIndex change, so the picker ends up enabled whatever the
            // selection handler did.
            this.pickerAdditional.IsEnabled = true;
        }

        /// <summary>
        /// Asks for confirmation, then finds the entry whose No matches the pressed button's
        /// CommandParameter, removes it, resizes the grid and reloads the view model's list.
        /// </summary>
        async void btnRemove_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Uses the count from before any removal.
                if (SendAdditionalInfoList.Count == 0)
                {
                    btnSubmit.IsEnabled = false;
                    stkAddInfoGrid.IsVisible = false;
                }
                else
                {
                    btnSubmit.IsEnabled = true;
                    stkAddInfoGrid.IsVisible = true;
                }

                var SendAdditionalInfoAnswer = await DisplayAlert(Vellelin, Remove_this_Information, Yes, No);

                if (SendAdditionalInfoAnswer)
                {
                    // Removing the last entry hides the grid and disables submit until a new entry
                    // is added.
                    if (SendAdditionalInfoList.Count == 1)
                    {
                        btnSubmit.IsEnabled = false;
                        stkAddInfoGrid.IsVisible = false;
                        SendAdditionalInfoList.Clear();
                    }

                    Button button = (Button)sender;

                    // CommandParameter must hold an integer as text; otherwise Convert throws, and
                    // the handler logs the error without removing anything.
                    var number = Convert.ToInt32(button.CommandParameter.ToString());

                    // No values stay distinct within the list, because i only increases and
                    // restarts at 1 only when add is pressed on an empty list.
                    var item = SendAdditionalInfoList.Where(x => x.No == number)?.FirstOrDefault();

                    SendAdditionalInfoList.Remove(item);

                    // Shrinks the grid by 50 for each entry removed, matching the height set when
                    // adding.
                    SendAddInfo.HeightRequest = SendAdditionalInfoList.Count * 50;

                    await AdditionalInfoPageViewModel.ExecuteLoadSendAdditionalListCommand(SendAdditionalInfoList).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
