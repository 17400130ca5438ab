/*
 * Builds the photo-upload list for the loan's eligibility rules and handles the company, state and
 * township inputs of the loan application form. showEligibleRuleList turns
 * LoanApplyFormViewModel.LoanEligibleModel into one tappable camera image per rule. It records
 * each rule's ID, message and file path in _eligibleFileListData, and setEligibleFile fills in the
 * path once a photo is taken. The company handlers keep verificationID, blackListStatus,
 * newCompanyflag and the address box consistent with whether the typed name matches a known entry
 * in _Company. Choosing a state refills the township picker, and choosing a township runs the view
 * model's township command.
 */
using dotMorten.Xamarin.Forms;
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Pages;
using Xamarin.Forms.Maps;
using Plugin.DeviceInfo;
using Plugin.Media;
using SellaLor.ViewModels;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyForm : ContentPage
    {
        private void showEligibleRuleList(int showtype = 0)
        {
            // With no rules there is nothing to build, so the earlier list and file data are left
            // as they were.
            if (LoanApplyFormViewModel.LoanEligibleModel.Count <= 0)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Resetting both holders and clearing the container first means a second call
                    // rebuilds from scratch and does not append a duplicate set of rows.
                    _eligibleFileListData = new JArray();
                    _eligibleData = new JObject();
                    stkEligibleRuleList.Children.Clear();

                    var lv = new StackLayout();
                    lv.Orientation = StackOrientation.Vertical;
                    lv.HorizontalOptions = LayoutOptions.FillAndExpand;
                    StackLayout st_root = lv;

                    // Five parallel arrays share one index per rule: image, label, label box,
                    // image box and the row that holds both boxes.
                    var imgAry = new Image[LoanApplyFormViewModel.LoanEligibleModel.Count];
                    var lblAry = new Label[LoanApplyFormViewModel.LoanEligibleModel.Count];
                    var stAry = new StackLayout[LoanApplyFormViewModel.LoanEligibleModel.Count];
                    var stLvAry = new StackLayout[LoanApplyFormViewModel.LoanEligibleModel.Count];
                    var stBtnAry = new StackLayout[LoanApplyFormViewModel.LoanEligibleModel.Count];

                    for (int imgCnt = 0; imgCnt < imgAry.Length; imgCnt++)
                    {
                        var img = new Image
                        {
                            ClassId = imgCnt.ToString() ?? "",
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = 100,
                            WidthRequest = 170,
                            Source = "CameraBtn.png"
                        };

                        var lbl1 = new Label
                        {
                            Text = "",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };
                        var st1 = new StackLayout()
                        {
                            BackgroundColor = Color.White
                        };
                        var lv1 = new StackLayout()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(10, 10, 10, 10)
                        };
                        var btnsv = new StackLayout()
                        {
                            Padding = new Thickness(0, 10, 0, 0)
                        };

                        imgAry[imgCnt] = img;
                        lblAry[imgCnt] = lbl1;
                        stLvAry[imgCnt] = st1;
                        stAry[imgCnt] = lv1;
                        stBtnAry[imgCnt] = btnsv;

                    }
                    int i = 0;
                    foreach (var item in LoanApplyFormViewModel.LoanEligibleModel)
                    {
                        // One entry per rule, in list order, with an empty FilePath until a photo
                        // is attached; setEligibleFile looks entries up by EligibleID.
                        JObject _ff = new JObject();
                        _ff.Add("EligibleID", item.eligibleid);
                        _ff.Add("FilePath", "");

                        // When isZawGyi is anything other than "unicode", text is converted with
                        // Uni2ZG before it is stored or shown; the same check is repeated for the
                        // label and the company address.
                        if (isZawGyi == "unicode") //support Unicode
                        {
                            _ff.Add("Message", item.message);
                        }
                        else
                        {
                            _ff.Add("Message", Converter.Uni2ZG(item.message));
                        }

                        _eligibleFileListData.Add(_ff);

                        // The tap handler reads its row back from ClassId, so the format
                        // "index|eligibleid" must stay in step with the Split('|') below; for
                        // example, rule 2 with ID 15 gets "2|15".
                        imgAry[i].ClassId = i + "|" + item.eligibleid;

                        // label box

                        if (isZawGyi == "unicode") //support Unicode
                        {
                            lblAry[i].Text = item.description;
                        }
                        else
                        {
                            lblAry[i].Text = Converter.Uni2ZG(item.description);
                        }
                                

                        stLvAry[i].Children.Add(lblAry[i]);
                                
                        stAry[i].Children.Add(imgAry[i]);
                        // Each row shows the white label box above the padded image box, in that
                        // order.
                        stBtnAry[i].Children.Add(stLvAry[i]);
                        stBtnAry[i].Children.Add(stAry[i]);
                        
                        var row_select_tap = new TapGestureRecognizer();
                        row_select_tap.CommandParameter = i;
                        row_select_tap.Tapped += (async (s, ee) =>
                        {
                            try //fixed app is closed, when click image again
                            {
                                // The sender is the Image, because the recognizer is attached only
                                // to the image and not to the whole row.
                                var one_grid = (Image)s;

                                var imgID_str = one_grid.ClassId;
                                var strAry = imgID_str.Split('|');

                                var EligibleID = strAry[1].ToString();
                                int imgoptionID = 0;
                                // imgoptionID indexes imgAry, which the closure captures, so the
                                // tapped image gets the preview; "2|15" yields index 2 and
                                // EligibleID "15".
                                int.TryParse(strAry[0].ToString(), out imgoptionID);

                                MediaFile oneImgFile = await TakeAttachFilePhoto();

                                // A null file is returned when no photo was taken, so the stored
                                // path and the preview stay unchanged.
                                if (null == oneImgFile)
                                    return;

                                // The path is recorded before the preview is swapped, so the data
                                // entry and the image both point at the same file.
                                setEligibleFile(EligibleID, oneImgFile.Path);
                                imgAry[imgoptionID].Source = ImageSource.FromFile(oneImgFile.Path);
                            }
                            catch (Exception)
                            {
                            }
                        });


                        var tapImg = imgAry[i];

                        tapImg.GestureRecognizers.Add(row_select_tap);

                        var stackvv_btn = stBtnAry[i];
                        st_root.Children.Add(stackvv_btn);

                        i++;
                    }

                    // The finished column is added only after every row is built, so the page does
                    // not show a half-built list.
                    stkEligibleRuleList.Children.Add(st_root);
                }
                catch (Exception)
                {
                }
            });
        }

        private void OnSuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                // e.DataItem is cast directly to CompanyModel, so the suggestion source must hold
                // CompanyModel items.
                CompanyModel selectedItem = (CompanyModel)e.DataItem;
                
                verificationID = selectedItem.CompanyVerificationID;

                blackListStatus = selectedItem.BlackListStatus;
                // address box
                if (isZawGyi == "unicode") //support Unicode
                {
                    // An empty address shows " - " instead of a blank box.
                    txtCompanyAddress.Text = string.IsNullOrEmpty(selectedItem.Address) ? " - " : selectedItem.Address;
                }
                else
                {
                    txtCompanyAddress.Text = string.IsNullOrEmpty(selectedItem.Address) ? " - " : Converter.Uni2ZG(selectedItem.Address);
                }

                // Picking a company unlocks the address and the employment fields below it.
                txtCompanyAddress.IsEnabled = true;
                
                //other
                txtEnrollNo.IsEnabled = true;
                txtSalary.IsEnabled = true;
                txtDateOfJoin.IsEnabled = true;
            }
            catch (Exception xe)
            {
                System.Console.WriteLine(xe.Message);
            }
        }
        public void Text_Changed(object sender, TextChangedEventArgs e)
        {
            // The name match is done against the text with case and surrounding spaces ignored, so
            // "  Abc Ltd " matches "abc ltd".
            txtCompanyName.Text = e.NewTextValue;
            for (int i = 0; i < _Company.Count; i++)
            {
                // The first match fills the address, verification ID and blacklist flag from the
                // stored company, leaves the address unconverted, clears newCompanyflag and stops
                // the scan.
                if (_Company[i].CompanyName.ToLower().Trim().Equals(txtCompanyName.Text.ToLower().Trim()))
                {
                    txtCompanyAddress.Text = string.IsNullOrEmpty(_Company[i].Address) ? " - " : _Company[i].Address;
                    verificationID = _Company[i].CompanyVerificationID;
                    blackListStatus = _Company[i].BlackListStatus;
                    txtCompanyAddress.IsEnabled = true;
                    newCompanyflag = false;
                    return;
                }
                else
                {
                    // A non-matching entry resets the state to a new company; this is overwritten
                    // if a later entry matches, and with an empty _Company nothing changes.
                    txtCompanyAddress.Text = "";
                    verificationID = "";
                    blackListStatus = false;
                    txtCompanyAddress.IsEnabled = true;
                    newCompanyflag = true;
                }
            }
        }

        private async void SuggestBox_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            AutoSuggestBox box = (AutoSuggestBox)sender;
            // Every text change first drops any earlier selection, so the form treats the name as
            // a new company until a suggestion is chosen or submitted.
            txtCompanyAddress.Text = "";
            verificationID = "";
            blackListStatus = false;
            txtCompanyAddress.IsEnabled = true;
            newCompanyflag = true;
            // Only get results when it was a user typing, 
            // otherwise assume the value got filled in by TextMemberPath 
            // or the handler for SuggestionChosen.
            if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Suggestions start at three characters: "ab" clears the list, while "abc" queries
                // _Company.
                if (string.IsNullOrWhiteSpace(box.Text) || box.Text.Length < 3)
                {
                    box.ItemsSource = null;
                }
                else
                {
                    var suggestions = await GetSuggestions(box.Text);
                    box.ItemsSource = suggestions.ToList();
                }
            }
        }

        async Task<IEnumerable<CompanyModel>> GetSuggestions(string text)
        {
            var result = await Task.Run(() =>
            {
                List<CompanyModel> filteredResults = new List<CompanyModel>();
                // Prefix match ignoring case, run on a worker thread; for example, "sel" matches
                // "Sella Co" but not "Big Sella".
                foreach (var s in _Company.Where(s => s.CompanyName.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)).ToList())
                {
                    filteredResults.Add(s);
                }

                return (IEnumerable<CompanyModel>)filteredResults;
            });

            // A short fixed wait of 100 ms runs after filtering, before the results are returned
            // to the box.
            await Task.Delay(100);
            return result;
        }


        private void SuggestBox_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // Submitting without choosing a suggestion keeps the typed name as a new company with
            // no verification ID.
            if (e.ChosenSuggestion == null)
            {
                txtCompanyAddress.Text = "";
                verificationID = "";
                blackListStatus = false;
                txtCompanyAddress.IsEnabled = true;
                newCompanyflag = true;
            }
            else
            {
                CompanyModel item = (CompanyModel)e.ChosenSuggestion;
                // The address follows the same rules as a selected suggestion: " - " when empty,
                // otherwise converted unless the mode is "unicode".
                txtCompanyAddress.Text = string.IsNullOrEmpty(item.Address) ? " - " : (isZawGyi == "unicode" ? item.Address : Converter.Uni2ZG(item.Address));
                verificationID = item.CompanyVerificationID;
                blackListStatus = item.BlackListStatus;
                txtCompanyAddress.IsEnabled = true;
                newCompanyflag = false;
            }
        }

        void OnPickerStateSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The state picker is disabled while the townships are refilled and is enabled
                // again only inside the stateid > 0 branch.
                pickerState.IsEnabled = false;
                StateModel curState = LoanApplyFormViewModel.SelectedState;
                long selectedIndex = curState.stateid;

                if (selectedIndex > 0)
                {
                    // Only townships whose stateid equals the chosen state are offered; replacing
                    // ItemsSource can clear the township selection.
                    pickerTownship.ItemsSource = TownshipUZ.Where(x => x.stateid == selectedIndex).ToList();
                    pickerTownship.IsEnabled = true;
                    pickerState.IsEnabled = true;
                }

            }
            catch (Exception)
            {
            }
        }
        void OnPickerTownshipSelectedIndexChanged(object sender, EventArgs e)
        {
            pickerTownship.IsEnabled = false;
            // SelectedIndex -1 means no township is chosen, for example after the list was
            // replaced, so the command runs only for a real choice.
            if (pickerTownship.SelectedIndex != -1)
            {
                LoanApplyFormViewModel.LoadSelectedTownshipCommand.Execute(null);
                pickerTownship.IsEnabled = true;
            }
        }
    }
}
