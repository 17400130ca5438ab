/*
 * Builds and drives one step of a multi-page loan application form for a business applicant: a
 * camera-backed list of eligibility documents, a township picker filtered by state, two growable
 * photo galleries, and a digits-only text filter. Photos from TakeAttachFilePhoto go either into
 * the eligibility entries (through setEligibleFile) or into the SendAdditionalInfoList and
 * SendHouseOwnerInfoList collections, which the view model reloads after each change. Text is
 * shown and stored according to isZawGyi: as it is when the value is "unicode", otherwise after
 * passing through the Converter helpers. The Continue handler validates every field in a fixed
 * order, packs the answers and photo paths into a "BusinessInfo" JSON object inside objAllInfo,
 * and hands that on to the next page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class SMELoan : ContentPage
    {
        /// <summary>
        /// Rebuilds the eligibility section from LoanApplyFormViewModel.LoanEligibleModel, with one
        /// row per rule holding a description label above a tappable camera image. In parallel it
        /// rebuilds _eligibleFileListData, with one JSON entry per rule whose FilePath starts
        /// empty. Any paths already chosen are discarded on each call.
        /// </summary>
        private void showEligibleRuleList(int showtype = 0)
        {
            // With no rules the method returns before touching the layout, so whatever the section
            // showed before stays on screen.
            if (LoanApplyFormViewModel.LoanEligibleModel.Count <= 0)
            {
                return;
            }

            // Every step that creates or edits views runs on the UI thread. Errors inside are
            // swallowed, so a failure leaves the section partly built and the file list partly
            // filled.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Both collections are replaced rather than cleared, so the Continue handler
                    // always submits the list built by the most recent call.
                    _eligibleFileListData = new JArray();
                    _eligibleData = new JObject();
                    stkEligibleRuleList.Children.Clear();
                    StackLayout stkfr = new StackLayout { Orientation = StackOrientation.Vertical };
                    stkfr.HorizontalOptions = LayoutOptions.FillAndExpand;
                    StackLayout stk2 = stkfr;
                    // Views are created first, in arrays indexed by rule position, so the tap
                    // handlers below can reach a row's image by index, `imgAry[index]`.
                    int count = LoanApplyFormViewModel.LoanEligibleModel.Count;
                    Image[] imgAry = new Image[count];
                    Label[] lblAry = new Label[count];
                    StackLayout[] subnewstk1 = new StackLayout[count];
                    StackLayout[] subnewstk2 = new StackLayout[count];
                    StackLayout[] subnewstk3 = new StackLayout[count];
                    // The ClassId set here is only a placeholder; the second loop overwrites it
                    // with the position and rule id.
                    for (int j = 0; j < imgAry.Length; j++)
                    {
                        Image img = new Image()
                        {
                            ClassId = j.ToString()??"",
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
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,

                        };
                        StackLayout subnew1 = new StackLayout()
                        {
                            BackgroundColor = Color.White,
                            
                        };
                        StackLayout subnew2 = new StackLayout()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(10, 10, 10, 10)
                        };
                        StackLayout subnew3 = new StackLayout()
                        {
                            Padding = new Thickness(0, 10, 0, 0)
                        };
                        imgAry[j] = img;
                        lblAry[j] = lbl;
                        subnewstk1[j] = subnew1;
                        subnewstk2[j] = subnew2;
                        subnewstk3[j] = subnew3;
                    }
                    // `i` tracks the position of the model in the enumeration, so row i, imgAry[i]
                    // and the i-th entry of _eligibleFileListData all refer to the same rule.
                    int i = 0;
                    foreach (LoanEligibleModel model in LoanApplyFormViewModel.LoanEligibleModel)
                    {
                        JObject fileobj = new JObject();
                        fileobj.Add("EligibleID", model.eligibleid);
                        fileobj.Add("FilePath", "");
                        // The stored Message and the shown description both follow the same
                        // isZawGyi choice: the text as it is for "unicode", otherwise after
                        // Converter.Uni2ZG.
                        if (isZawGyi == "unicode")
                        {
                            fileobj.Add("Message", model.message);
                        }
                        else
                        {
                            fileobj.Add("Message", Converter.Uni2ZG(model.message));
                        }
                        _eligibleFileListData.Add(fileobj);
                        // ClassId carries "position|eligibleid", for example "2|15" for the third
                        // rule with id 15. The tap handler splits it on '|' to find both the image
                        // to update and the rule to attach the file to.
                        imgAry[i].ClassId = i.ToString()+"|"+model.eligibleid.ToString();
                        if (isZawGyi=="unicode")
                        {
                            lblAry[i].Text = model.description;
                        }
                        else
                        {
                            lblAry[i].Text = Converter.Uni2ZG(model.description);
                        }
                        subnewstk1[i].Children.Add(lblAry[i]);
                        subnewstk2[i].Children.Add(imgAry[i]);
                        subnewstk3[i].Children.Add(subnewstk1[i]);
                        subnewstk3[i].Children.Add(subnewstk2[i]);
                        TapGestureRecognizer img_tapGestureRecognizer = new TapGestureRecognizer();
                        // CommandParameter is set but the handler reads the position from ClassId
                        // instead.
                        img_tapGestureRecognizer.CommandParameter = i;
                        img_tapGestureRecognizer.Tapped += async (s, ee) => {
                            try
                            {
                                // The handler parses the sender's ClassId and does not capture
                                // `i`, which keeps counting after the loop; each row therefore
                                // updates its own image. If the position fails to parse,
                                // imgoptionID stays 0.
                                string imgId = ((s as Image).ClassId).ToString();
                                string[] arr = imgId.Split('|');
                                string EligibleID = arr[1].ToString();
                                int imgoptionID = 0;
                                int.TryParse(arr[0].ToString(), out imgoptionID);

                                // A cancelled capture returns null, which leaves both the file
                                // list and the thumbnail as they were.
                                var photo = await TakeAttachFilePhoto();
                                if(photo == null)
                                {
                                    return;
                                }
                                // The path is recorded against the rule id before the thumbnail
                                // swaps from the camera icon to the photo, so what the user sees
                                // matches what will be submitted.
                                setEligibleFile(EligibleID, photo.Path);
                                imgAry[imgoptionID].Source = ImageSource.FromFile(photo.Path);
                            }
                            catch (Exception)
                            {
                            }
                        };
                        // Only the image is tappable; the label and the surrounding containers do
                        // not respond to taps.
                        imgAry[i].GestureRecognizers.Add(img_tapGestureRecognizer);
                        StackLayout stkhs = subnewstk3[i];
                        stk2.Children.Add(stkhs);
                        i++;
                    }
                    // All rows go into one vertical stack, and that stack is the only child of
                    // stkEligibleRuleList after the Clear above.
                    stkEligibleRuleList.Children.Add(stk2);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Restricts the township picker to TownshipUZ entries whose stateid equals the selected
        /// state's id, and enables both pickers. It reads the state from the view model, not from
        /// the picker's index. If no state is selected, or its id is 0 or below, the picker list is
        /// left unchanged. A null SelectedState throws, and the empty catch absorbs it.
        /// </summary>
        private void OnPickerStateSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Despite its name, selectedIndex holds the state's id, which the filter below
                // compares with each township's stateid.
                long selectedIndex = LoanApplyFormViewModel.SelectedState.stateid;
                if (selectedIndex > 0)
                {
                    pickerTownship.ItemsSource = TownshipUZ.Where(x => x.stateid == selectedIndex).ToList();
                    pickerTownship.IsEnabled = true;
                    pickerState.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates the business step and, once every check passes, stores the business data in
        /// objAllInfo and moves on to page PageNo + 1. Each press shows at most one alert: the
        /// first failing check in the order below.
        /// </summary>
        private async void btnContinueEmp_Clicked(object sender, EventArgs e)
        {
            // checkEligibleFile is evaluated before the connectivity wrapper runs, and any
            // non-empty string it returns is the message shown to the user. It is only checked
            // when there is at least one eligibility rule.
            var status = checkEligibleFile();
            var alertStatus = "";
            alertStatus = status;

            // The body runs inside App.ExecuteIfConnected, so validation and navigation both go
            // through that call.
            await App.ExecuteIfConnected(async () =>
            {
                // btnNext stays disabled while the alerts and navigation run, which blocks a
                // second tap from starting another pass. It is re-enabled at the end on every
                // path, because errors are caught inside.
                btnNext.IsEnabled = false;
                try
                {
                    // Text checks treat null, empty and whitespace-only input alike, by trimming
                    // before the comparison with "".
                    if (txtBusinessName.Text == null || txtBusinessName.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_BusinessName, OK);
                    }
                    else if (txtBusinessType.Text == null || txtBusinessType.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Business_Type, OK);
                    }
                    else if (DPickerStartDate.Date >= (DateTime.Now).Date)
                    {
                        // The start date must be strictly before today. For example, if today is
                        // the 10th, a date of the 10th or later is rejected and the 9th is
                        // accepted.
                        await DisplayAlert(Waloan, Fill_Business_StartDate, OK);
                    }
                    else if (txtRegNo.Text == null || txtRegNo.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Business_RegNo, OK);
                    }
                    else if (txtEmpCount.Text == null || txtEmpCount.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Business_EmpCount, OK);
                    }
                    else if (txtBranch.Text == null || txtBranch.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Business_Branch, OK);
                    }
                    else if (LoanApplyFormViewModel.SelectedState == null)
                    {
                        await DisplayAlert(Waloan, Your + Current + pickerState.Title + Please_fill, OK);
                    }
                    else if (LoanApplyFormViewModel.SelectedTownship == null)
                    {
                        await DisplayAlert(Waloan, Your + Current + pickerTownship.Title + Please_fill, OK);
                    }
                    else if (txtAddress.Text == null || txtAddress.Text.Trim() == "")
                    {
                        await DisplayAlert(Waloan, Fill_Business_Address, OK);
                    }
                    else if (LoanApplyFormViewModel.SendAdditionalInfoList.Count == 0)
                    {
                        await DisplayAlert(Waloan, Fill_BusinessInfo, OK);
                    }
                    else if (LoanApplyFormViewModel.SendHouseOwnerInfoList.Count == 0)
                    {
                        await DisplayAlert(Waloan, Fill_House_Own_Info, OK);
                    }
                    else if(LoanApplyFormViewModel.LoanEligibleModel.Count>0 && status != "")
                    {
                        // alertStatus is the same string as status, so the alert text is the
                        // message from checkEligibleFile.
                        await DisplayAlert(Waloan, alertStatus, OK);
                    }
                    else
                    {
                        //Business Data
                        JObject objBusinessData = new JObject();
                        // objBusinessData is created just above, so each of these key checks finds
                        // nothing and takes the Add branch, except the second BusinessAddress
                        // write further down.
                        if (objBusinessData["BusinessStartDate"] == null)
                            objBusinessData.Add("BusinessStartDate", DPickerStartDate.Date.ToString("yyyy-MM-dd"));
                        else
                            objBusinessData["BusinessStartDate"] = DPickerStartDate.Date.ToString("yyyy-MM-dd");

                        if (objBusinessData["SMEType"] == null)
                            objBusinessData.Add("SMEType", 1);
                        else
                            objBusinessData["SMEType"] = 1;


                        // The eligibility list goes in by reference, so it carries whatever
                        // FilePath values setEligibleFile has written into _eligibleFileListData.
                        if (objBusinessData["eligibleFiles"] == null)
                            objBusinessData.Add("eligibleFiles", _eligibleFileListData);
                        else
                            objBusinessData["eligibleFiles"] = _eligibleFileListData;

                        if (objBusinessData["BusinessEmployeeCount"] == null)
                            objBusinessData.Add("BusinessEmployeeCount", txtEmpCount.Text);
                        else
                            objBusinessData["BusinessEmployeeCount"] = txtEmpCount.Text;

                        if (objBusinessData["BusinessBranches"] == null)
                            objBusinessData.Add("BusinessBranches", txtBranch.Text);
                        else
                            objBusinessData["BusinessBranches"] = txtBranch.Text;

                        if (objBusinessData["State"] == null)
                            objBusinessData.Add("State", LoanApplyFormViewModel.SelectedState.state_name.ToString());
                        else
                            objBusinessData["State"] = LoanApplyFormViewModel.SelectedState.state_name.ToString();

                        if (objBusinessData["StateID"] == null)
                            objBusinessData.Add("StateID", LoanApplyFormViewModel.SelectedState.stateid);
                        else
                            objBusinessData["StateID"] = LoanApplyFormViewModel.SelectedState.stateid;

                        if (objBusinessData["TownShip"] == null)
                            objBusinessData.Add("TownShip", LoanApplyFormViewModel.SelectedTownship.township_name.ToString());
                        else
                            objBusinessData["TownShip"] = LoanApplyFormViewModel.SelectedTownship.township_name.ToString();

                        if (objBusinessData["TownShipID"] == null)
                            objBusinessData.Add("TownShipID", LoanApplyFormViewModel.SelectedTownship.townshipid);
                        else
                            objBusinessData["TownShipID"] = LoanApplyFormViewModel.SelectedTownship.townshipid;

                        // Under "unicode" the values are stored as typed. In the other branch each
                        // value goes through Converter.ZG2Uni before it is stored.
                        if (isZawGyi == "unicode")
                        {
                            if (objBusinessData["BusinessName"] == null)
                                objBusinessData.Add("BusinessName", txtBusinessName.Text);
                            else
                                objBusinessData["BusinessName"] = txtBusinessName.Text;

                            if (objBusinessData["BusinessType"] == null)
                                objBusinessData.Add("BusinessType", txtBusinessType.Text);
                            else
                                objBusinessData["BusinessType"] = txtBusinessType.Text;

                            if (objBusinessData["BusinessRegistrationNo"] == null)
                                objBusinessData.Add("BusinessRegistrationNo", txtRegNo.Text);
                            else
                                objBusinessData["BusinessRegistrationNo"] = txtRegNo.Text;

                            if (objBusinessData["BusinessAddress"] == null)
                                objBusinessData.Add("BusinessAddress", txtAddress.Text);
                            else
                                objBusinessData["BusinessAddress"] = txtAddress.Text;

                            // BusinessAddress already exists at this point, so the else branch
                            // runs and the final value is the full address. For example, street
                            // "X", township "T" and state "S" become "X၊T၊S။".
                            if (objBusinessData["BusinessAddress"] == null)
                                objBusinessData.Add("BusinessAddress", txtAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။");
                            else
                                objBusinessData["BusinessAddress"] = txtAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။";
                        }
                        else
                        {
                            // Mirrors the branch above, converting each user-typed value. The
                            // township and state names in the full address pass through ZG2Uni
                            // together with the street text.
                            if (objBusinessData["BusinessName"] == null)
                                objBusinessData.Add("BusinessName", Converter.ZG2Uni(txtBusinessName.Text));
                            else
                                objBusinessData["BusinessName"] = Converter.ZG2Uni(txtBusinessName.Text);

                            if (objBusinessData["BusinessType"] == null)
                                objBusinessData.Add("BusinessType", Converter.ZG2Uni(txtBusinessType.Text));
                            else
                                objBusinessData["BusinessType"] = Converter.ZG2Uni(txtBusinessType.Text);

                            if (objBusinessData["BusinessRegistrationNo"] == null)
                                objBusinessData.Add("BusinessRegistrationNo", Converter.ZG2Uni(txtRegNo.Text));
                            else
                                objBusinessData["BusinessRegistrationNo"] = Converter.ZG2Uni(txtRegNo.Text);

                            if (objBusinessData["BusinessAddress"] == null)
                                objBusinessData.Add("BusinessAddress", Converter.ZG2Uni(txtAddress.Text));
                            else
                                objBusinessData["BusinessAddress"] = Converter.ZG2Uni(txtAddress.Text);

                            // As in the other branch, this replaces the street-only address
                            // written just before it with the combined form.
                            if (objBusinessData["BusinessAddress"] == null)
                                objBusinessData.Add("BusinessAddress", Converter.ZG2Uni(txtAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။"));
                            else
                                objBusinessData["BusinessAddress"] = Converter.ZG2Uni(txtAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။");
                        }


                        //Image List
                        JArray arr = new JArray();
                        // Both galleries are flattened into one array. Type 1 with the
                        // BusinessInfo label marks business photos, and type 2 with the
                        // House_Own_Info label marks house-owner photos; the business photos come
                        // first.
                        foreach (SendAdditionalInfoListModel item in LoanApplyFormViewModel.SendAdditionalInfoList)
                        {
                            JObject obj = new JObject();
                            obj.Add("ImagePath", item.ImagePath);
                            obj.Add("Type", 1);
                            obj.Add("Description", TextResources.BusinessInfo);
                            arr.Add(obj);
                        }

                        // Validation has already made sure both lists hold at least one photo, so
                        // the array always holds entries of both types.
                        foreach (SendAdditionalInfoListModel item in LoanApplyFormViewModel.SendHouseOwnerInfoList)
                        {
                            JObject obj = new JObject();
                            obj.Add("ImagePath", item.ImagePath);
                            obj.Add("Type", 2);
                            obj.Add("Description", TextResources.House_Own_Info);
                            arr.Add(obj);
                        }

                        // BusinessInfoData holds only image paths, with each photo tagged by its
                        // type. It sits inside the business object, which replaces any earlier
                        // "BusinessInfo" in objAllInfo, so coming back to this page and continuing
                        // again overwrites that key.
                        if (objBusinessData["BusinessInfoData"] == null)
                            objBusinessData.Add("BusinessInfoData", arr);
                        else
                            objBusinessData["BusinessInfoData"] = arr;

                        //Add BusinessInfo Object
                        if (objAllInfo["BusinessInfo"] == null)
                            objAllInfo.Add(new JProperty("BusinessInfo", objBusinessData));
                        else
                            objAllInfo["BusinessInfo"] = objBusinessData;

                        // objAllInfo, which carries the data from every page so far, is passed on
                        // with PageList so PageDynamic can open the page after this one.
                        PageDynamic page = new PageDynamic((Navigation));
                        page.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                // Reached whether navigation happened, an alert was shown, or an exception was
                // logged.
                btnNext.IsEnabled = true;
            });
        }

        /// <summary>
        /// After the user confirms, removes a business photo from SendAdditionalInfoList and
        /// reloads the view model list. It also decrements the counter `i` and may shrink the
        /// gallery height.
        /// </summary>
        private async void ClickRemovePhoto(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(Waloan, DeletePhoto_Msg, Yes, No);
            if (answer)
            {
                try
                {
                    var img = (Image)sender;
                    // The photo number is read from the CommandParameter of the image's first
                    // gesture recognizer, so that recognizer must carry the same No that was
                    // assigned when the photo was added.
                    var gestureRecognizer = (TapGestureRecognizer)img.GestureRecognizers[0];

                    int number = Convert.ToInt32(gestureRecognizer.CommandParameter.ToString());

                    // If no entry has that number, first is null, Remove finds nothing, and the
                    // list reloads unchanged. The counter is still decremented.
                    SendAdditionalInfoListModel first = SendAdditionalInfoList.Where(x => x.No == number).FirstOrDefault();

                    SendAdditionalInfoList.Remove(first);

                    await LoanApplyFormViewModel.ExecuteLoadSendAddFlvListCommand(SendAdditionalInfoList);

                    // `i` is the next number to assign, so decrementing it undoes the increment
                    // from the add. The height is recomputed from the new value.
                    i--;

                    var num = i - 1;
                    // The gallery shows 3 photos per row at 126 units per row. For example, i
                    // going from 5 to 4 gives num 3, and the height becomes (3 / 3) * 126 = 126.
                    // Other values leave the height as it is.
                    if (num % 3 == 0)
                    {
                        FlvBusinessOwner.HeightRequest = (num / 3) * 126;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        /// <summary>
        /// The house-owner counterpart of ClickRemovePhoto. It works on SendHouseOwnerInfoList, the
        /// counter `k` and FlvHouseOwner, with the same lookup, reload and height rule.
        /// </summary>
        private async void ClickHouseOwnerRemovePhoto(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(Waloan, DeletePhoto_Msg, Yes, No);
            if (answer)
            {
                try
                {
                    var img = (Image)sender;
                    var gestureRecognizer = (TapGestureRecognizer)img.GestureRecognizers[0];

                    int number = Convert.ToInt32(gestureRecognizer.CommandParameter.ToString());

                    SendAdditionalInfoListModel first = SendHouseOwnerInfoList.Where(x => x.No == number).FirstOrDefault();

                    SendHouseOwnerInfoList.Remove(first);

                    await LoanApplyFormViewModel.ExecuteLoadSendAddHouseOwnerCommand(SendHouseOwnerInfoList);

                    // `k` is decremented even when no entry matched the number.
                    k--;

                    var num = k - 1;
                    if (num % 3 == 0)
                    {
                        FlvHouseOwner.HeightRequest = (num / 3) * 126;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        /// <summary>
        /// Takes a photo and appends it to the business gallery, numbered with the current value of
        /// `i`. It then reloads the view model list, grows the gallery when the new photo starts a
        /// new row, and advances `i`.
        /// </summary>
        private async void FlvListCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;
                // The path and extension are kept in shared fields, and the house-owner handler
                // overwrites the same fields.
                imgAddFlvPath = photo.Path;
                imgAddFlvExtension = Path.GetExtension(photo.Path);
                // A non-null photo has already passed the check above, so this alert branch only
                // runs if the photo's Path is null.
                if (imgAddFlvPath == null)
                {
                    await DisplayAlert(Waloan, "Please take a photo!", OK);
                }
                else
                {
                    SendAdditionalInfoListModel = new SendAdditionalInfoListModel();
                    // No is the key that ClickRemovePhoto later matches against a gesture
                    // recognizer's CommandParameter.
                    SendAdditionalInfoListModel.No = i;
                    SendAdditionalInfoListModel.SendTitle = (lblFlvList).Text;
                    SendAdditionalInfoListModel.ImagePath = imgAddFlvPath;
                    SendAdditionalInfoList.Add(SendAdditionalInfoListModel);
                    await LoanApplyFormViewModel.ExecuteLoadSendAddFlvListCommand(SendAdditionalInfoList);

                    // The height is computed from the counter before it is incremented. For
                    // example, i = 4 gives num 3, 3 % 3 == 0, and the height is ((3 / 3) + 1) *
                    // 126 = 252, making room for two rows.
                    var num = i - 1;
                    if (num % 3 == 0)
                    {
                        FlvBusinessOwner.HeightRequest = ((num / 3) + 1) * 126;
                    }
                    // The counter advances only after a successful add, so a cancelled or failed
                    // capture does not use up a number.
                    i++;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The house-owner counterpart of FlvListCamera_Clicked, numbering entries with `k` and
        /// resizing FlvHouseOwner by the same 3-per-row, 126-per-row rule.
        /// </summary>
        private async void FlvHouseOwneramera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;
                imgAddFlvPath = photo.Path;
                imgAddFlvExtension = Path.GetExtension(photo.Path);
                if (imgAddFlvPath == null)
                {
                    await DisplayAlert(Waloan, "Please take a photo!", OK);
                }
                else
                {
                    SendHouseOwnerInfoListModel = new SendAdditionalInfoListModel();
                    SendHouseOwnerInfoListModel.No = k;
                    // The entry's title is taken from lblFlvList's text, the same label the
                    // business gallery uses.
                    SendHouseOwnerInfoListModel.SendTitle = (lblFlvList).Text;
                    SendHouseOwnerInfoListModel.ImagePath = imgAddFlvPath;
                    SendHouseOwnerInfoList.Add(SendHouseOwnerInfoListModel);
                    await LoanApplyFormViewModel.ExecuteLoadSendAddHouseOwnerCommand(SendHouseOwnerInfoList);

                    // Same arithmetic as the business gallery. For example, k = 1 gives num 0,
                    // which passes the check, and the height becomes 126.
                    var num = k - 1;
                    if (num % 3 == 0)
                    {
                        FlvHouseOwner.HeightRequest = ((num / 3) + 1) * 126;
                    }
                    k++;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the device camera through the Plugin.Media CrossMedia API and returns the captured
        /// file, or null when nothing was taken. Every caller in this class treats null as "do
        /// nothing".
        /// </summary>
        private async Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();
            // Initialize is awaited before the capture. Photos are requested at the small size and
            // JPEG quality 60, which keeps the stored and uploaded files small.
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });

            // The null check returns the same value either way: the photo when one was taken,
            // otherwise null.
            if (photo != null)
            {
                return photo;
            }
            return null;
        }

        /// <summary>
        /// Keeps an Editor numeric by stripping every character that is not 0 to 9. For example,
        /// "12a3" becomes "123".
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Assigning Text raises TextChanged again, but the cleaned value then passes the
                // all-digits test, so the handler does not loop. Empty text fails the test and is
                // replaced by an empty string, so it stays empty. A null NewTextValue throws, and
                // the catch absorbs it.
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Editor).Text = Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
