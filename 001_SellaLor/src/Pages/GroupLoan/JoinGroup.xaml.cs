/*
 * Builds, in code, a page where the user looks up a group by ID, types a numeric passcode, accepts
 * the terms and joins. The layout binds to a JoinGroupViewModel for alert messages, result
 * visibility and the loading overlay, while the click handlers copy field values into that view
 * model, run its commands and read its outcome back. Before joining, the eligible township list
 * for the group's mfiid is fetched and, if non-empty, the user must confirm it. Shown text passes
 * through Text, which converts Unicode to ZawGyi unless the stored setting is "unicode".
 */
using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System;
using System.Text.RegularExpressions;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoinGroup : ContentPage
    {
        Label lblNetwork, lblSearchByID, lblGroupName, lblGroupId, lblZALMENIX, txtGroupName, txtGroupId, txtZALMENIXName, lblPasscode, lblAgree, lblLoading;
        StackLayout stkNetworkStatus;
        Editor group_id, Extra;
        Button btnGroupSearch, btnJoinGroup;
        Grid Grid1;
        Entry passcode;
        Image imgeye;
        Telerik.XamarinForms.Primitives.RadCheckBox telCheckbox;
        JoinGroupViewModel ViewModel;
        EligibilityFormViewModel EligibilityFormViewModel = new EligibilityFormViewModel();
        /// <summary>
        /// Field initializer, so the font setting is read once per page instance; a later change
        /// takes effect only on a new page.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        public JoinGroup()
        {
            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.iOS) Title = Text(TextResources.Join_Group_btn);
            // The view model is set after the view tree exists, so the bindings created in
            // InitializeComponent resolve against it.
            BindingContext = ViewModel = new JoinGroupViewModel(this);
        }

        // the group ID handed on by the group list (empty) or by a group invitation notification
        public JoinGroup(string groupID) : this()
        {
            // Runs after the parameterless constructor, so group_id already exists and its Text
            // binding is live.
            group_id.Text = groupID;
        }

        string Text(string text)
        {
            // Example: with isZawGyi "unicode" the text is returned unchanged; with any other
            // value, including null, it goes through Uni2ZG.
            return isZawGyi == "unicode" ? text : Converter.Uni2ZG(text);
        }

        /// <summary>
        /// The overlay is added to rootLayout after the scroll view, so it draws on top and covers
        /// the form while "Visible" is true.
        /// </summary>
        void InitializeComponent()
        {
            Appearing += ContentPage_Appearing;
            BackgroundColor = Color.White;

            Label InfoLabel(string text, LayoutOptions horizontalOptions)
            {
                return new Label
                {
                    HorizontalOptions = horizontalOptions,
                    Text = text,
                    Style = GetStaticResource<Style>("InfoLabel"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }

            StackLayout CenteredCell(View view)
            {
                var cell = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                cell.Children.Add(view);
                return cell;
            }

            Label AlertLabel(string textPath)
            {
                var label = new Label
                {
                    FontFamily = GetStaticResource<string>("AvenirMedium"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Red
                };
                label.SetBinding(Label.TextProperty, textPath);
                return label;
            }

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(20, 10, 20, 10),
                Orientation = StackOrientation.Vertical
            };
            contentLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgColor");

            // Network status
            lblNetwork = new Label
            {
                Text = "",
                Style = GetStaticResource<Style>("NetworkStatusStyle")
            };
            stkNetworkStatus = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            stkNetworkStatus.Children.Add(lblNetwork);
            contentLayout.Children.Add(stkNetworkStatus);

            // Search by group ID
            var searchLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            lblSearchByID = InfoLabel("Search by ID", LayoutOptions.Start);
            var searchLabelLayout = new StackLayout { WidthRequest = 100 };
            searchLabelLayout.Children.Add(lblSearchByID);
            searchLayout.Children.Add(searchLabelLayout);

            group_id = new Editor
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                Placeholder = "Enter Group ID...",
                MaxLength = 13,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            group_id.SetBinding(Editor.TextProperty, "group_id");
            group_id.SetDynamicResource(Editor.TextColorProperty, "PrimaryColor");

            var groupIdLine = new BoxView
            {
                Margin = new Thickness(0, -1),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Color = Device.RuntimePlatform == Device.iOS ? Color.Gray : Color.Default
            };

            var groupIdLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            groupIdLayout.Children.Add(group_id);
            groupIdLayout.Children.Add(groupIdLine);
            searchLayout.Children.Add(groupIdLayout);

            btnGroupSearch = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Style = GetStaticResource<Style>("TwoButtonStyle"),
                Text = "Search"
            };
            btnGroupSearch.Clicked += OnGroupSearchClicked;
            var searchButtonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            searchButtonLayout.Children.Add(btnGroupSearch);
            searchLayout.Children.Add(searchButtonLayout);
            contentLayout.Children.Add(searchLayout);

            // Search alerts
            var noInputAlert = AlertLabel("NoInputAlertMsg");
            noInputAlert.SetBinding(VisualElement.IsVisibleProperty, "ShowNoInputAlert");
            var noInputAlertLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };
            noInputAlertLayout.Children.Add(noInputAlert);
            contentLayout.Children.Add(noInputAlertLayout);

            var noGroupAlert = AlertLabel("NoGroupMsg");
            var noGroupAlertLayout = new StackLayout { Padding = new Thickness(0, -3, 0, 1) };
            noGroupAlertLayout.Children.Add(noGroupAlert);
            contentLayout.Children.Add(noGroupAlertLayout);

            // Search result
            var resultLayout = new StackLayout();
            resultLayout.SetBinding(VisualElement.IsVisibleProperty, "ResultVisible");

            Grid1 = new Grid();
            Grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            lblGroupName = InfoLabel("Group Name", LayoutOptions.Start);
            lblGroupId = InfoLabel("Group ID", LayoutOptions.Start);
            lblZALMENIX = InfoLabel("ZALMENIX Name", LayoutOptions.Start);
            var captionColumn = new StackLayout();
            captionColumn.Children.Add(CenteredCell(lblGroupName));
            captionColumn.Children.Add(CenteredCell(lblGroupId));
            captionColumn.Children.Add(CenteredCell(lblZALMENIX));
            Grid.SetRow(captionColumn, 0);
            Grid.SetColumn(captionColumn, 0);
            Grid1.Children.Add(captionColumn);

            var separatorColumn = new StackLayout();
            separatorColumn.Children.Add(CenteredCell(InfoLabel("-", LayoutOptions.Center)));
            separatorColumn.Children.Add(CenteredCell(InfoLabel("-", LayoutOptions.Center)));
            separatorColumn.Children.Add(CenteredCell(InfoLabel("-", LayoutOptions.Center)));
            Grid.SetRow(separatorColumn, 0);
            Grid.SetColumn(separatorColumn, 1);
            Grid1.Children.Add(separatorColumn);

            txtGroupName = InfoLabel(null, LayoutOptions.Start);
            txtGroupId = InfoLabel(null, LayoutOptions.Start);
            txtZALMENIXName = InfoLabel(null, LayoutOptions.Start);
            var valueColumn = new StackLayout();
            valueColumn.Children.Add(CenteredCell(txtGroupName));
            valueColumn.Children.Add(CenteredCell(txtGroupId));
            valueColumn.Children.Add(CenteredCell(txtZALMENIXName));
            Grid.SetRow(valueColumn, 0);
            Grid.SetColumn(valueColumn, 2);
            Grid1.Children.Add(valueColumn);

            var resultFrame = new Frame
            {
                Style = GetStaticResource<Style>("ListFrame"),
                Content = Grid1
            };
            resultFrame.SetDynamicResource(Frame.BorderColorProperty, "PrimaryColor");
            resultLayout.Children.Add(resultFrame);

            // Passcode
            var passcodeLayout = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 0),
                Orientation = StackOrientation.Horizontal
            };

            lblPasscode = InfoLabel("Passcode", LayoutOptions.Start);
            var passcodeLabelLayout = new StackLayout { WidthRequest = 100 };
            passcodeLabelLayout.Children.Add(lblPasscode);
            passcodeLayout.Children.Add(passcodeLabelLayout);

            passcode = new Entry
            {
                Margin = new Thickness(0, 13, 0, -3),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                HeightRequest = 40,
                IsPassword = true,
                Keyboard = Keyboard.Numeric,
                MaxLength = 6,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 100
            };
            passcode.SetBinding(Entry.TextProperty, "passcode");
            passcode.TextChanged += Entry_TextChanged;
            passcode.SetDynamicResource(Entry.TextColorProperty, "PrimaryColor");

            imgeye = new Image
            {
                Margin = new Thickness(5, 1),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = ImageSource.FromFile("eye_open"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25
            };
            var eyeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            eyeTap.Tapped += ShowPass;
            imgeye.GestureRecognizers.Add(eyeTap);

            Extra = new Editor
            {
                HeightRequest = 0,
                IsEnabled = false,
                WidthRequest = 0
            };
            Extra.Focused += ExtraText_Focused;

            var passcodeInputLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            passcodeInputLayout.Children.Add(passcode);
            passcodeInputLayout.Children.Add(imgeye);
            passcodeInputLayout.Children.Add(Extra);

            var passcodeFrame = new Frame
            {
                Margin = new Thickness(0, 4, 0, 0),
                Padding = new Thickness(0),
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                Content = passcodeInputLayout
            };
            passcodeFrame.SetDynamicResource(Frame.BorderColorProperty, "FrameBorderColor");
            passcodeLayout.Children.Add(passcodeFrame);
            resultLayout.Children.Add(passcodeLayout);

            // Passcode alerts
            var noPasscodeAlert = AlertLabel("NoPasscodeAlertMsg");
            noPasscodeAlert.SetBinding(VisualElement.IsVisibleProperty, "ShowNoPasscodeAlert");
            var noPasscodeAlertLayout = new StackLayout();
            noPasscodeAlertLayout.Children.Add(noPasscodeAlert);
            resultLayout.Children.Add(noPasscodeAlertLayout);

            var notMatchPasscodeAlert = AlertLabel("NotMatchPasscodeAlertMsg");
            notMatchPasscodeAlert.SetBinding(VisualElement.IsVisibleProperty, "ShowNotMatchPasscodeAlert");
            var notMatchPasscodeAlertLayout = new StackLayout();
            notMatchPasscodeAlertLayout.Children.Add(notMatchPasscodeAlert);
            resultLayout.Children.Add(notMatchPasscodeAlertLayout);

            // Terms and conditions
            var agreeLayout = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Orientation = StackOrientation.Horizontal
            };

            telCheckbox = new Telerik.XamarinForms.Primitives.RadCheckBox
            {
                VerticalOptions = LayoutOptions.Center
            };
            telCheckbox.SetDynamicResource(Telerik.XamarinForms.Primitives.RadCheckBox.UncheckedColorProperty, "ActivityIndicatorColor");
            agreeLayout.Children.Add(telCheckbox);

            lblAgree = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "I agree the terms and conditions of this group.",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lblAgree.SetDynamicResource(Label.TextColorProperty, "BoxViewColor");
            agreeLayout.Children.Add(lblAgree);
            resultLayout.Children.Add(agreeLayout);
            contentLayout.Children.Add(resultLayout);

            btnJoinGroup = new Button
            {
                Style = GetStaticResource<Style>("TwoButtonStyle"),
                Text = "Join Group",
                WidthRequest = 250
            };
            btnJoinGroup.Clicked += OnJoinGroupClicked;
            contentLayout.Children.Add(btnJoinGroup);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentLayout
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            // Loading overlay
            var loadingOverlay = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                Opacity = 0.8
            };
            loadingOverlay.SetBinding(VisualElement.IsVisibleProperty, "Visible");
            AbsoluteLayout.SetLayoutBounds(loadingOverlay, new Xamarin.Forms.Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loadingOverlay, AbsoluteLayoutFlags.All);

            var loadingLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            AbsoluteLayout.SetLayoutBounds(loadingLayout, new Xamarin.Forms.Rectangle(0.5, 0.5, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(loadingLayout, AbsoluteLayoutFlags.All);

            var activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true
            };
            activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            loadingLayout.Children.Add(activityIndicator);

            lblLoading = new Label
            {
                Text = "Loading...",
                Style = GetStaticResource<Style>("LoadingStyle")
            };
            loadingLayout.Children.Add(lblLoading);
            loadingOverlay.Children.Add(loadingLayout);

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(scrollView);
            rootLayout.Children.Add(loadingOverlay);

            Content = rootLayout;
        }

        static T GetStaticResource<T>(string key)
        {
            // Throws if the key is missing from the application resources or the value is not a T.
            return (T)Application.Current.Resources[key];
        }

        void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Checked only when the page appears; the banner does not follow later connectivity
            // changes.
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

        async void OnGroupSearchClicked(System.Object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                // Trimmed so surrounding spaces do not fail the lookup; a null Text stays null.
                ViewModel.group_id = group_id.Text?.Trim();
                ViewModel.LoadGroupItemsCommand.Execute(null);
                // Clearing the passcode on each search keeps one typed for an earlier group from
                // being sent with a new one.
                passcode.Text = "";
                // Read straight after Execute returns; result labels are filled only when the
                // lookup found a group.
                if (ViewModel.ResultVisible)
                {
                    txtGroupName.Text = ViewModel.CustomerGroupModel.customer_group_name;
                    txtGroupId.Text = ViewModel.CustomerGroupModel.groupid;
                    txtZALMENIXName.Text = ViewModel.CustomerGroupModel.mfiname;
                }
            });
        }

        async void OnJoinGroupClicked(System.Object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                if (!ViewModel.ResultVisible)
                {
                    return;
                }
                if (telCheckbox.IsChecked != true)
                {
                    await DisplayAlert(Text(TextResources.WaLoan), lblAgree.Text, Text(TextResources.OK));
                    return;
                }
                // Disabled for the whole join attempt to block repeated taps, and re-enabled at
                // the end.
                btnJoinGroup.IsEnabled = false;
                ViewModel.passcode = passcode.Text;
                // Resetting these stops a previous attempt's result or township answer from
                // leaking into this one; the flag stays true when no confirmation is asked.
                ViewModel.result = null;
                ViewModel.townshipname = "";
                ViewModel.ZalmenixTownshipFlag = true;
                if (!string.IsNullOrEmpty(ViewModel.passcode))
                {
                    await EligibilityFormViewModel.ExecuteGetEligibleTownshipListItemsCommand(ViewModel.CustomerGroupModel.mfiid);
                    foreach (var li in EligibilityFormViewModel.ZALMENIXLicenseArea)
                    {
                        // Example: areas (A, X) and (B, Y) give "\nA - X\nB - Y".
                        ViewModel.townshipname = ViewModel.townshipname + "\n" + li.statename + " - " + li.townshipname;
                    }
                    if (EligibilityFormViewModel.ZALMENIXLicenseArea.Count > 0)
                    {
                        ViewModel.townshipname = Text(ViewModel.townshipname);
                        // Yes stores true and No stores false in the flag used by the join
                        // command.
                        ViewModel.ZalmenixTownshipFlag = await DisplayAlert(Text(TextResources.WaLoan), Text(TextResources.ZALMENIX_Township_Limit_Msg + TextResources.ZALMENIX_Township_Confirm_Msg) + ViewModel.townshipname, Text(TextResources.Yes), Text(TextResources.No));
                    }
                }
                ViewModel.JoinGroupItemsCommand.Execute(null);
                // "1" shows success and leaves the page, "2" reports already joined, any other
                // non-null value asks to retry, and null shows nothing.
                if (ViewModel.result?.ToString() == "1")
                {
                    await DisplayAlert(Text(TextResources.WaLoan), Text(TextResources.You) + " '" + txtGroupName.Text + "' " + Text(TextResources.JoinGroup_Success_Msg), Text(TextResources.OK));
                    await Navigation.PopAsync();
                }
                else if (ViewModel.result?.ToString() == "2")
                {
                    await DisplayAlert(Text(TextResources.WaLoan), Text(TextResources.Already_JoinedGroup_Msg), Text(TextResources.OK));
                }
                else if (ViewModel.result != null)
                {
                    await DisplayAlert(Text(TextResources.WaLoan), Text(TextResources.Please_Try_Again), Text(TextResources.OK));
                }
                btnJoinGroup.IsEnabled = true;
            });
        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Example: "12a3" becomes "123", which passes when TextChanged fires again; a null
                // value throws and is ignored.
                if (!Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    (sender as Entry).Text = Regex.Replace(e.NewTextValue, @"[^0-9]", "");
                }
            }
            catch (Exception)
            {
            }
        }

        void ShowPass(object sender, EventArgs args)
        {
            passcode.IsPassword = !passcode.IsPassword;
            // The open eye shows while the passcode is hidden.
            imgeye.Source = passcode.IsPassword ? "eye_open" : "eye_close";
        }

        void ExtraText_Focused(object sender, FocusEventArgs e)
        {
            // Extra has zero size and is disabled, and any focus it gets is dropped at once.
            Extra.Unfocus();
        }

        async void Edit_Back_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
