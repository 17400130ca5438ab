/*
 * Business section page of the SME loan form. The constructor loads state and township lists from
 * the repositories into static fields, then fills the pickers and editors from the static
 * CustomerModel and LocationInfo, and builds the eligible-rule list. Because the lists and the
 * customer model are static, every instance of the page shares them, and each construction
 * overwrites the lists. GetLocationToPickerItem must run before UIControl, because UIControl reads
 * State[0] and the township lists. Later, picker changes, location fetches, photo taps and the
 * Next button update LocationInfo, rebuild stkEligibleRuleList or navigate through Shell.
 */
using SellaLor.Constants;
using SellaLor.LocalData.Repositories;
using SellaLor.Models.Response.Customer;
using SellaLor.Statics;
using SellaLor.Util;
using SellaLor.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Input.AutoCompleteView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMELoan : ContentPage
    {
        /// <summary>
        /// Static lookup lists shared by every instance of the page; GetLocationToPickerItem
        /// replaces all four each time the page is constructed. The UZ lists are matched by
        /// Description, the others by Name, and the two are linked through Code.
        /// </summary>
        public static List<StateModel> State = new List<StateModel>();
        public static List<StateModel> StateUZ = new List<StateModel>();
        public static List<TownshipModel> Township = new List<TownshipModel>();
        public static List<TownshipModel> TownshipUZ = new List<TownshipModel>();

        /// <summary>
        /// Shared customer record; the constructor binds the photo lists to its collections, and
        /// every ProcessSLRule call reads from it.
        /// </summary>
        public static CustomerModel CustomerModel = new CustomerModel();
        public static bool _reLoadEligibleRuleList = false;

        public SMELoan()
        {
            // InitializeComponent must come first, because the later calls touch the pickers,
            // editors and flow list views it creates.
            InitializeComponent();
            GetLocationToPickerItem();

            FlvBusinessOwner.BindingContext = CustomerModel.BusinessPhotos;
            FlvHouseOwner.BindingContext = CustomerModel.HousePhotos;

            Translation();
            UIControl();
        }


        private void Translation()
        {
            try
            {
                if (CommonConstants.LANGUAGE == "MY")
                {
                }
            }
            catch (Exception ex)
            {
                CommonConstants.MessageAlert(ex.Message);
            }
        }

        /// <summary>
        /// for get location and reload eligible rules
        /// </summary>
        /// <param name="isShowLocationMessage"></param>
        public async void GetLocationAsync(bool isShowLocationMessage)
        {
            // The method is async void, so callers cannot await it; every exception is caught here
            // and shown as an alert.
            try
            {
                string location = await CommonConstants.GetLocation();
                // The rule list is cleared before the location is checked, so an empty location
                // leaves the list empty until it is rebuilt.
                stkEligibleRuleList.Children.Clear();

                if (string.IsNullOrWhiteSpace(location))
                {
                    if (isShowLocationMessage)
                        CommonConstants.MessageAlert(CommonConstants.Translate("Please ON your location"));
                }
                else
                {
                    // Any non-blank result is stored, including the all-zero literal checked
                    // below.
                    Location = location;

                    // For the exact string "(0,0),(0,0),(0,0)", or when messages are off, the
                    // location is stored but no alert is shown, no geocoding runs and the rule
                    // list stays empty.
                    if (location != "(0,0),(0,0),(0,0)" && isShowLocationMessage)
                    {
                        CommonConstants.MessageAlert(
                                    CommonConstants.LANGUAGE == "MY" ? $"အမှတ်စဥ် ({Business.AccNoLength}) ဆိုင်ရှင်နေရပ်လိပ်စာ Information ကို ရယူလိုပါသည်။" : $"Get Data in Location");

                        GeocodeAddressCoordinates(location);

                        stkEligibleRuleList.Children.Clear();

                        // The list is cleared again just before the rules are rebuilt, so entries
                        // added between the two clears do not stay in the list.
                        CommonConstants.SLUtil.ProcessSLRule(true, stkEligibleRuleList, "Business", false, CustomerModel);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonConstants.MessageAlert(ex.Message);
            }
        }

        /// <summary>
        /// UIControl
        /// </summary>
        private void UIControl()
        {
            /// state and township
            List<TownshipModel> township;
            // When LocationInfo.STATE is not State[0].Name, the stored value is matched against
            // StateUZ descriptions; otherwise it is matched against State names. In both cases the
            // matching state's Code filters Township. If nothing matches, FirstOrDefault returns
            // null and reading Code throws, and no handler here catches it.
            if (State[0].Name != LocationInfo.STATE)
                township = Township.Where(item => item.StateCode == StateUZ.Where(it => it.Description == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item).ToList();
            else
                township = Township.Where(item => item.StateCode == State.Where(it => it.Name == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item).ToList();

            // The picker items are State names in State's order, so the index found in State is
            // also the position in pickerState.Items. An index of -1 throws.
            SetItemSource(pickerState, State.Select(item => item.Name).ToList());
            string stateItemLang = pickerState.Items[State.FindIndex(i => i.Name.Equals(LocationInfo.STATE))];
            SetSelectedItem(pickerState, stateItemLang);

            SetItemSource(pickerTownship, township.Select(item => item.Name).ToList());
            string townshipList = pickerTownship.Items[township.FindIndex(i => i.Name.Equals(LocationInfo.TOWNSHIP))];
            SetSelectedItem(pickerTownship, townshipList);

            /// business address
            SetVaueToEditor(txtEmpCount, CustomerModel.Licenses[0] == null ? "" : CustomerModel.Licenses[0].Employees);
            SetVaueToEditor(txtRegNo, CustomerModel.Licenses[0] == null ? "" : CustomerModel.Licenses[0].BRegNo);

            SetVaueToEditor(txtBusinessName, CustomerModel.Licenses[0] == null ? "" : CustomerModel.Licenses[0].BName);
            SetVaueToEditor(txtBusinessType, CustomerModel.BusinessType.Name != "" ? CustomerModel.BusinessType.Name : "");

            SetVaueToEditor(txtAddress, string.IsNullOrWhiteSpace(LocationInfo.ADDRESS) ? "" : LocationInfo.ADDRESS);

            /// flow list view
            if (CustomerModel.BusinessPhotos.Count == 1)
                stackEmp.IsVisible = true;

            // A photo collection with exactly one item makes stackEmp visible.
            if (CustomerModel.HousePhotos.Count == 1)
                stackEmp.IsVisible = true;

            CommonConstants.SLUtil.ProcessSLRule(true, stkEligibleRuleList, "Business", false, CustomerModel);
        }

        private async void ClickRemovePhoto(object sender, EventArgs e)
        {
            // Parameter holds the item's No, bound as CommandParameter in CreatePhotoTemplate; it
            // must parse as an int.
            var no = (e as TappedEventArgs).Parameter;

            // The photo is removed only after the user confirms.
            if (await CommonConstants.ConfirmAlert())
                OpenRemovePhotoForm(int.Parse(no.ToString()));
        }

        protected override bool OnBackButtonPressed()
        {
            ClickBack();
            // Returning true consumes the hardware back press, so ClickBack alone decides what
            // happens next.
            return true;
        }

        private void SelectedItem(string selected)
        {
            var lang = CommonConstants.LANGUAGE == "MY" ? "uni" : "uni";

            // "Uni" shows the Description lists; any other value shows the Name lists.
            if (selected.Equals("Uni"))
            {
                lang = "uni";
            }
            else
            {
                lang = "zg";
            }

            List<TownshipModel> township;
            if (State[0].Name != LocationInfo.STATE)
                township = Township.Where(item => item.StateCode == StateUZ.Where(it => it.Description == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item).ToList();
            else
                township = Township.Where(item => item.StateCode == State.Where(it => it.Name == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item).ToList();

            CommonFun.Change_Translation(pickerState, lang == "uni" ? State.Select(item => item.Description).ToList() : State.Select(item => item.Name).ToList());
            // The lookup uses the index in State on the translated items, so it assumes
            // Change_Translation keeps State's order.
            string stateItemLang = pickerState.Items[State.FindIndex(i => i.Name.Equals(LocationInfo.STATE))];
            SetSelectedItem(pickerState, stateItemLang);

            CommonFun.Change_Translation(pickerTownship, lang == "uni" ? township.Select(item => item.Description).ToList() : township.Select(item => item.Name).ToList());
            string townshipList = pickerTownship.Items[township.FindIndex(i => i.Name.Equals(LocationInfo.TOWNSHIP))];
            SetSelectedItem(pickerTownship, townshipList);
        }

        private async void OpenRemovePhotoForm(int id)
        {
            // For example, id 2 navigates to "RemovePhotoForm?Section=Business&Index=2".
            await Shell.Current.GoToAsync($"{nameof(RemovePhotoForm)}?Section=Business&Index={id}");
        }

        /// <summary>
        /// suggestion item template of company name
        /// </summary>
        /// <param name="companyNameView"></param>
        private DataTemplate CreateCompanySuggestionTemplate(View companyNameView)
        {
            // Each suggestion row shows a vertical purple bar and a label. The label highlights
            // the text typed into companyNameView inside each item's CompanyName, in the view's
            // SuggestionItemTextColor.
            return new DataTemplate(() =>
            {
                var lblSuggestion = new SuggestionItemLabel
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                lblSuggestion.SetBinding(SuggestionItemLabel.HighlightTextProperty, new Binding("Text", source: companyNameView));
                lblSuggestion.SetBinding(SuggestionItemLabel.HighlightTextColorProperty, new Binding("SuggestionItemTextColor", source: companyNameView));
                lblSuggestion.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                lblSuggestion.SetBinding(SuggestionItemLabel.UnformattedTextProperty, "CompanyName");

                var stkSuggestion = new StackLayout
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    HeightRequest = 200,
                    Orientation = StackOrientation.Horizontal
                };
                stkSuggestion.Children.Add(new RadBorder
                {
                    BorderColor = Color.FromHex("#9760FE"),
                    BorderThickness = new Thickness(1.5, 0, 1.5, 0),
                    Margin = new Thickness(0)
                });
                stkSuggestion.Children.Add(lblSuggestion);

                return new ViewCell
                {
                    View = new RadBorder
                    {
                        BorderColor = Color.FromHex("#DBDBDB"),
                        BorderThickness = new Thickness(0),
                        Content = stkSuggestion
                    }
                };
            });
        }

        /// <summary>
        /// photo item template, tap to remove
        /// </summary>
        private DataTemplate CreatePhotoTemplate()
        {
            // Each photo carries a tap recognizer whose CommandParameter is the item's No, which
            // ClickRemovePhoto reads to choose the photo to remove.
            return new DataTemplate(() =>
            {
                var tapRemove = new TapGestureRecognizer();
                tapRemove.SetBinding(TapGestureRecognizer.CommandParameterProperty, "No");
                tapRemove.Tapped += ClickRemovePhoto;

                var imgPhoto = new Image
                {
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                imgPhoto.SetBinding(Image.SourceProperty, "SendImage");
                imgPhoto.GestureRecognizers.Add(tapRemove);

                var stkPhoto = new StackLayout();
                stkPhoto.Children.Add(imgPhoto);
                return stkPhoto;
            });
        }

        #region Accessories
        /// <summary>
        /// for click next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ClickNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                await ValidateCustomerInfo();
            }
            catch (Exception ex)
            {
                // The page is popped first, so the error page, with message and stack trace,
                // replaces it instead of stacking above it.
                await Shell.Current.Navigation.PopAsync();
                await Shell.Current.Navigation.PushAsync(new ErrorPage($"Something went wrong in Business PG! {ex.Message + " " + ex.StackTrace}"));
            }
        }

        /// <summary>
        /// load state and township lists
        /// </summary>
        private void GetLocationToPickerItem()
        {
            // The lists are replaced, not merged, so any earlier Insert into State is discarded.
            State = StateRepo.GetState();
            StateUZ = StateRepo.GetStateUZ();

            Township = TownshipRepo.GetTownship();
            TownshipUZ = TownshipRepo.GetTownshipUZ();
        }

        /// <summary>
        /// when select picker item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PickerIndexChanged(object sender, EventArgs e)
        {
            try
            {
            // Work happens only when neither picker is on the first entry of State or Township.
            if (State[0].Name != pickerState.SelectedItem.ToString() && Township[0].Name != pickerTownship.SelectedItem.ToString())
            {
                // The selected state text is looked up by Description in StateUZ.
                var tmpState = StateUZ.FindIndex(st => st.Description == pickerState.SelectedItem.ToString());

                if (tmpState == 0)
                {
                    // When the selection is StateUZ's first entry, that entry is inserted at the
                    // front of the shared State list. State then grows by one, and later State[0]
                    // comparisons use the inserted entry.
                    State.Insert(0, StateUZ.Where(st => st.Description == pickerState.SelectedItem.ToString()).Select(st => st).FirstOrDefault());
                }
                else
                {
                    ///////////state
                    LocationInfo.STATE = (from a in State
                                          where a.Code == StateUZ.Where(it => it.Description == pickerState.SelectedItem.ToString()).FirstOrDefault().Code
                                          select a.Name).FirstOrDefault();

                    ///////////township
                    var townShip = (from b in TownshipUZ
                                    where b.Description == pickerTownship.SelectedItem.ToString()
                                    select b).FirstOrDefault();

                    // The selected township description is turned into a Township name through the
                    // shared Code. If townShip is null, reading Code throws, and the exception
                    // reaches the catch below.
                    var township = (from a in Township
                                    where a.Code == townShip.Code
                                    select a.Name).FirstOrDefault();

                    // The state picker is refilled with names, and LocationInfo.STATE, now a State
                    // name, is found at the same index.
                    SetItemSource(pickerState, State.Select(item => item.Name).ToList());
                    string stateItemLang = pickerState.Items[State.FindIndex(i => i.Name.Equals(LocationInfo.STATE))];
                    SetSelectedItem(pickerState, stateItemLang);

                    var tmpTownship = TownshipUZ.FindIndex(st => st.Description == pickerTownship.SelectedItem.ToString());
                    if (tmpTownship == 0)
                    {
                        LocationInfo.TOWNSHIP = (from a in Township
                                                 where a.Code == TownshipUZ.Where(st => st.Description == pickerTownship.SelectedItem.ToString()).FirstOrDefault().Code
                                                 select a.Name).FirstOrDefault();
                    }
                    else
                    {
                        LocationInfo.TOWNSHIP = (from a in Township
                                                 where a.Code == townShip.Code
                                                 select a.Name).FirstOrDefault();
                    }

                    SetItemSource(pickerTownship, township == null ? Township.Select(item => item.Name).ToList() : Township.Where(item => item.StateCode == State.Where(it => it.Name == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item.Name).ToList());
                    string townshipItemLang = pickerTownship.Items[township == null ? Township.FindIndex(i => i.Name.Equals(LocationInfo.TOWNSHIP)) : Township.Where(item => item.StateCode == State.Where(it => it.Name == LocationInfo.STATE).FirstOrDefault().Code).Select(item => item).ToList().FindIndex(i => i.Name.Equals(LocationInfo.TOWNSHIP))];
                    SetSelectedItem(pickerTownship, townshipItemLang);
                }

                // The flyout is opened and closed straight away, so it ends up closed.
                Shell.Current.FlyoutIsPresented = true;
                Shell.Current.FlyoutIsPresented = false;
            }
            }
            catch (Exception ex)
            {
                // Failures from the null lookups or out-of-range picker indexes above are shown as
                // an alert instead of ending the handler.
                CommonConstants.MessageAlert(ex.Message);
            }
        }
        #endregion
    }
}
