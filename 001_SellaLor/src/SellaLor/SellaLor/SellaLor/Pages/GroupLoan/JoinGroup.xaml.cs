using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoinGroup : ContentPage
    {
        public JoinGroup()
        {
            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.iOS) Title = Constant.GROUP;
        }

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
            return (T)Application.Current.Resources[key];
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (await DevicePermissionManager.CheckCameraPermission())
            {
                CustomScanner();
            }
            else
            {
                await NetworkTool.DisplayToast("Please grant camera permission to continue scan this group id.");
                await Navigation.PopAsync();
            }
        }



        async void OnGroupSearchClicked(System.Object sender, System.EventArgs e)
        {
            bool IsConnected = await NetworkTool.ShowNoNetworkMsgToast();
            if (IsConnected)
            {
                ShowLoading = true;
                ViewModel.ResultVisible = false;
                if (string.IsNullOrEmpty(ViewModel.group_id))
                {
                    await NetworkTool.DisplayToast(Constant.GROUP_ID_REQUIRE);
                    ViewModel.ResultVisible = false;
                    ShowLoading = false;
                    return;
                }
                JoinGroupRequest request = new JoinGroupRequest
                {
                    group_id = ViewModel.group_id,
                };
                GetGroupByIdRequestModel requestmodel = new GetGroupByIdRequestModel
                {
                    group_id = request.group_id
                };

                GetGroupByIdResponseModel ResponseModel = await new GetGroupByIdAPI().GetGroupByID(requestmodel);
                if (ResponseModel == null)
                {
                    GetGroupByIdResponseModel getGroupByIdResponseModel = new GetGroupByIdAPILocal().GetResponseModel(requestmodel);
                    ResponseModel = getGroupByIdResponseModel;
                }
                if (ResponseModel.status.Equals("0000"))
                {

                    if (ResponseModel.code.Equals("0000"))
                    {
                        ViewModel.ResultVisible = true;
                        ViewModel.txtGroupName = ResponseModel.group_name;
                        ViewModel.txtZALMENIXName = ResponseModel.zalmenix_name;
                        ViewModel.txtGroupId = ResponseModel.group_id;
                        ViewModel.ShowNoInputAlert = false;
                        ViewModel.group_id = "";

                    }
                    else if (ResponseModel.code.Equals("6003"))
                    {
                        ViewModel.ResultVisible = false;
                        ViewModel.ShowNoGroupAlert = true;
                        ViewModel.NoGroupMsg = Constant.NO_GROUP;
                    }
                    else
                    {
                        ViewModel.ResultVisible = false;
                        ViewModel.ShowNoGroupAlert = true;
                        ViewModel.NoGroupMsg = ResponseModel.message;
                    }
                }
                else
                {
                    ViewModel.ResultVisible = false;
                    ViewModel.ShowNoGroupAlert = true;
                    ViewModel.NoGroupMsg = ResponseModel.message;
                }
            }
            ShowLoading = false;
        }

        async void OnJoinGroupClicked(System.Object sender, System.EventArgs e)
        {

            if (string.IsNullOrEmpty(ViewModel.passcode))
            {
                ViewModel.ShowNoPasscodeAlert = true;
                ViewModel.NoPasscodeAlertMsg = Constant.PASSCODE_REQUIRE;
                return;
            }

            else if (ViewModel.passcode.Length < 6)
            {
                ViewModel.ShowNotMatchPasscodeAlert = true;
                ViewModel.NotMatchPasscodeAlertMsg = Constant.PIN_LENGTH;
                return;
            }
            else
            {
                ViewModel.ShowNotMatchPasscodeAlert = false;
                ViewModel.ShowNoPasscodeAlert = false;
                ViewModel.NoPasscodeAlertMsg = "";
                ViewModel.NotMatchPasscodeAlertMsg = "";
            }

            if (telCheckbox.IsChecked == true)
            {
                bool IsConnected = await NetworkTool.ShowNoNetworkMsgToast();
                if (IsConnected)
                {
                    ShowLoading = true;
                    JoinGroupRequest request = new JoinGroupRequest
                    {
                        group_id = txtGroupId.Text,
                        passcode = passcode.Text,
                    };

                    JoinGroupResponse responseModel = await new JoinGroupAPI().JoinGroup(request);

                    if (responseModel == null)
                    {
                        JoinGroupResponse joinGroupResponse = new JoinGroupAPILocal().GetJoinGroupResponseModel(request);
                        responseModel = joinGroupResponse;
                    }

                    if (responseModel.status.Equals("0000"))
                    {
                        if (responseModel.code.Equals("0000"))
                        {
                            await new GroupDAO().InsertGroupInfo(new AddLoanGroupRequestModel
                            {
                                group_id = txtGroupId.Text,
                                group_name = txtGroupName.Text,
                                passcode = passcode.Text,
                                zalmenix_id = txtZALMENIXName.Text,
                                debilibrium_info_type = responseModel.debilibrium_info_type,
                                debilibrium_info_phone_no = responseModel.debilibrium_info_phone_no,
                                phone_no = responseModel.phone_no,
                                address = responseModel.address
                            });

                            if (SettingUtils.SelectGroup != null)
                            {
                                SettingUtils.AllViewUpdate = true;
                            }
                            else
                            {
                                SettingUtils.AllViewUpdate = false;
                            }

                            loanGroupViewModel.AddGroup(txtGroupName.Text);
                            JoinGroupPopUp joinGroupPopUp = new JoinGroupPopUp();
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(joinGroupPopUp);
                        }
                       
                        else if (responseModel.code.Equals("1900"))
                        {
                            ViewModel.ShowNotMatchPasscodeAlert = true;
                            ViewModel.NotMatchPasscodeAlertMsg = responseModel.message;
                        }
                        else
                        {
                            await NetworkTool.DisplayToast(responseModel.message);
                        }
                    }
                    else
                    {
                        await NetworkTool.DisplayToast(responseModel.message);
                    }
                }
                ShowLoading = false;
            }
            else
            {
                await NetworkTool.DisplayToast(Constant.ACCEPT_GROUP_TC);
            }


        }
        async void Edit_Back_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void CustomScanner()
        {
            string config_array_json = await SQLite_App.Getdb().GetConfigValueByConfigKeyAsync("group_id_scan_length");
            ObservableCollection<int> config_array = new ObservableCollection<int>();
            if (!string.IsNullOrEmpty(config_array_json))
                config_array = JsonConvert.DeserializeObject<ObservableCollection<int>>(config_array_json);

            Device.BeginInvokeOnMainThread(async () =>
            {
                var scanPage = new CustomCaptureScanPage(config_array, true, Constant.GROUP_SCAN_TITLE, Constant.GROUP_ID_NOT_FOUND, "", "", HandleResult);
                await Navigation.PushAsync(scanPage, true);
            });
        }

        void HandleResult(string v)
        {
            group_id.Text = v;
            ViewModel.group_id = v;
            OnGroupSearchClicked(this, null);
        }
    }
}
