/*
 * Builds a loan-application confirmation page entirely in code. The constructor first calls
 * InitializeComponent, which creates the controls and wires their events. It then fills the
 * read-only rows from its arguments. The form sits in a scrolling frame. A semi-transparent white
 * overlay with a spinner shares the same root absolute layout and starts hidden.
 */
using SellaLor.Pages.LoanForm;
using SellaLor.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyConfirm : ContentPage
    {
        private int isLoading = 1;
        private string resBanks;
        private bool isLoadHistory = false;

        private StackLayout stkNetworkStatus;
        private Label lblNetwork;
        private StackLayout stkZALMENIX;
        private Label lblZALMENIX;
        private Label txtZALMENIXName;
        private StackLayout stkLoanType;
        private Label lblAppliedLoanType;
        private Label txtApplyLoanType;
        private StackLayout stkInstallment;
        private Label lblInstallmentUnit;
        private Label txtInstalment;
        private StackLayout stkPeriod;
        private Label lblPeriod;
        private Label txtPeriod;
        private StackLayout stkAmountRange;
        private Label lblAmountRange;
        private Label txtAmountRange;
        private Label lblApplyAmount;
        private Editor txtApplyAmount;
        private Label lblBankName;
        private CustomPicker pickerBank;
        private Label lblBankAccountNo;
        private Editor txtBankAccountNo;
        private Label lblBankAccountName;
        private Editor txtBankAccountName;
        private Label lblLoanReason;
        private Editor txtLoanReason;
        private Editor ExtraApplyText;
        private Label lblShareHistoryInfo;
        private Telerik.XamarinForms.Primitives.RadCheckBox telShareCheckbox;
        private Label lblShareHistory;
        private Telerik.XamarinForms.Primitives.RadCheckBox telCheckbox;
        private Label lblCertified;
        private Label lblShowHistory;
        private Button btnSubmit;
        private AbsoluteLayout absLayout;
        private Label lblLoading;

        public LoanApplyConfirm(string zalmenixId, int loanTypeId, string loanType, int installmentUnitId, string installmentUnit, int installmentTypeId, 
                                            string periodType, string minAmount, string maxAmount)
        {
            // Must run first: it creates every control that the following lines assign to.
            InitializeComponent();

            isLoading = 1;
            stkNetworkStatus.IsVisible = false;
            txtZALMENIXName.Text = zalmenixId;
            // The ZALMENIX row gets its text but is collapsed to zero height.
            stkZALMENIX.HeightRequest = 0;

            txtApplyLoanType.Text = loanType;

            // Only an exactly empty string collapses the row. A null unit is not equal to "", so
            // it still shows the row at 90.
            if (installmentUnit != "")
            {
                stkInstallment.HeightRequest = 90;
            }
            else
            {
                stkInstallment.HeightRequest = 0;
            }

            txtInstalment.Text = installmentUnit;

            txtPeriod.Text = periodType;

            // For example, "100" and "500" display as "100 - 500".
            txtAmountRange.Text = minAmount  + " - " + maxAmount;
        }

        /// <summary>
        /// The overlay is added to the root after the scroll view so that it draws on top of the
        /// form when shown. Both fill the page through proportional bounds.
        /// </summary>
        private void InitializeComponent()
        {
            Appearing += ContentPage_Appearing;

            var formContent = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Vertical
            };

            lblNetwork = new Label
            {
                Text = "",
                Style = GetStaticStyle("NetworkStatusStyle")
            };
            stkNetworkStatus = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { lblNetwork }
            };
            formContent.Children.Add(stkNetworkStatus);

            lblZALMENIX = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "ZALMENIX:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtZALMENIXName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            stkZALMENIX = new StackLayout
            {
                Padding = new Thickness(5, 15, 5, 5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblZALMENIX } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { txtZALMENIXName, new BoxView { Style = GetStaticStyle("UserBoxView") } }
                    }
                }
            };
            formContent.Children.Add(stkZALMENIX);

            lblAppliedLoanType = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Applied Loan Type:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtApplyLoanType = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkLoanType = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblAppliedLoanType } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { txtApplyLoanType, new BoxView { Style = GetStaticStyle("UserBoxView") } }
                    }
                }
            };
            formContent.Children.Add(stkLoanType);

            lblInstallmentUnit = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Installment Unit:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtInstalment = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkInstallment = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblInstallmentUnit } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { txtInstalment, new BoxView { Style = GetStaticStyle("UserBoxView") } }
                    }
                }
            };
            formContent.Children.Add(stkInstallment);

            lblPeriod = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Period:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtPeriod = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkPeriod = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblPeriod } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { txtPeriod, new BoxView { Style = GetStaticStyle("UserBoxView") } }
                    }
                }
            };
            formContent.Children.Add(stkPeriod);

            lblAmountRange = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Amount Range:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtAmountRange = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkAmountRange = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblAmountRange } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { txtAmountRange, new BoxView { Style = GetStaticStyle("UserBoxView") } }
                    }
                }
            };
            formContent.Children.Add(stkAmountRange);

            lblApplyAmount = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Applied Amount:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtApplyAmount = new Editor
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                MaxLength = 9
            };
            txtApplyAmount.TextChanged += Editor_TextChanged;
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblApplyAmount } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            txtApplyAmount,
                            new BoxView { Style = GetStaticStyle("GrayBoxView"), IsVisible = Device.RuntimePlatform == Device.iOS }
                        }
                    }
                }
            });

            lblBankName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Bank Name:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            pickerBank = new CustomPicker
            {
                Title = "Select Bank",
                HeightRequest = 45,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("BankName")
            };
            pickerBank.SetBinding(Picker.ItemsSourceProperty, new Binding("BankList"));
            pickerBank.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedBankIndex", BindingMode.TwoWay));
            pickerBank.SelectedIndexChanged += OnPickerBankSelectedIndexChanged;
            pickerBank.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedBank", BindingMode.TwoWay));
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblBankName } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { pickerBank }
                    }
                }
            });

            lblBankAccountNo = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Bank Account No:",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtBankAccountNo = new Editor
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                MaxLength = 20
            };
            txtBankAccountNo.TextChanged += Editor_TextChanged;
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblBankAccountNo } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            txtBankAccountNo,
                            new BoxView { Style = GetStaticStyle("GrayBoxView"), IsVisible = Device.RuntimePlatform == Device.iOS }
                        }
                    }
                }
            });

            lblBankAccountName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Bank Account Name:   ",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtBankAccountName = new Editor
            {
                Margin = new Thickness(0),
                Style = GetStaticStyle("UserEditor")
            };
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblBankAccountName } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            txtBankAccountName,
                            new BoxView { Style = GetStaticStyle("GrayBoxView"), IsVisible = Device.RuntimePlatform == Device.iOS }
                        }
                    }
                }
            });

            lblLoanReason = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Loan Reason:   ",
                Style = GetStaticStyle("InfoLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            txtLoanReason = new Editor
            {
                Margin = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MaxLength = 150
            };
            ExtraApplyText = new Editor
            {
                HeightRequest = 0,
                IsEnabled = false,
                WidthRequest = 0
            };
            ExtraApplyText.Focused += ExtraApplyText_Focused;
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { WidthRequest = 120, Children = { lblLoanReason } },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            txtLoanReason,
                            new BoxView { Style = GetStaticStyle("GrayBoxView"), IsVisible = Device.RuntimePlatform == Device.iOS },
                            ExtraApplyText
                        }
                    }
                }
            });

            lblShareHistoryInfo = new Label
            {
                Margin = new Thickness(5, 0, 5, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "Sharing your loan history with the Microfinance Institute will benefit you with more transparency and efficiency when applying for your present and future loans.",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lblShareHistoryInfo.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            formContent.Children.Add(lblShareHistoryInfo);

            telShareCheckbox = new Telerik.XamarinForms.Primitives.RadCheckBox { IsChecked = true };
            telShareCheckbox.IsCheckedChanged += Handle_IsCheckedChanged;
            telShareCheckbox.SetDynamicResource(Telerik.XamarinForms.Primitives.RadCheckBox.UncheckedColorProperty, "ActivityIndicatorColor");
            telShareCheckbox.SetDynamicResource(Telerik.XamarinForms.Primitives.RadCheckBox.CheckedColorProperty, "ActivityIndicatorColor");
            telShareCheckbox.VerticalOptions = LayoutOptions.Center;
            lblShareHistory = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "Would you like to share your Loan history information with the Microfinance Institute you have applied?",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lblShareHistory.SetDynamicResource(Label.TextColorProperty, "BoxViewColor");
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Orientation = StackOrientation.Horizontal,
                Children = { telShareCheckbox, lblShareHistory }
            });

            telCheckbox = new Telerik.XamarinForms.Primitives.RadCheckBox { IsChecked = true };
            telCheckbox.SetDynamicResource(Telerik.XamarinForms.Primitives.RadCheckBox.UncheckedColorProperty, "ActivityIndicatorColor");
            telCheckbox.SetDynamicResource(Telerik.XamarinForms.Primitives.RadCheckBox.CheckedColorProperty, "ActivityIndicatorColor");
            telCheckbox.VerticalOptions = LayoutOptions.Center;
            lblCertified = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "Certified that all above information are accurate.",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lblCertified.SetDynamicResource(Label.TextColorProperty, "BoxViewColor");
            formContent.Children.Add(new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Orientation = StackOrientation.Horizontal,
                Children = { telCheckbox, lblCertified }
            });

            lblShowHistory = new Label
            {
                Margin = new Thickness(40, 0, 0, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Click here to view your Loan history..."
            };
            lblShowHistory.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var showHistoryTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            showHistoryTap.Tapped += OnShowHistoryTapped;
            lblShowHistory.GestureRecognizers.Add(showHistoryTap);
            formContent.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { lblShowHistory }
            });

            btnSubmit = new Button
            {
                Margin = new Thickness(10, 5, 10, 0),
                Text = "Submit",
                WidthRequest = 200,
                Style = GetStaticStyle("NextButtonStyle")
            };
            btnSubmit.Clicked += btnApplyNow_Clicked;
            formContent.Children.Add(btnSubmit);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new Frame
                {
                    Style = GetStaticStyle("FormFrame"),
                    Content = formContent
                }
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            var loadingIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true
            };
            loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
            lblLoading = new Label
            {
                Text = "Loading...",
                Style = GetStaticStyle("LoadingStyle")
            };
            var loadingStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { loadingIndicator, lblLoading }
            };
            AbsoluteLayout.SetLayoutBounds(loadingStack, new Rectangle(0.5, 0.4, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(loadingStack, AbsoluteLayoutFlags.All);

            absLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                Opacity = 0.8
            };
            AbsoluteLayout.SetLayoutBounds(absLayout, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(absLayout, AbsoluteLayoutFlags.All);
            absLayout.Children.Add(loadingStack);

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(scrollView);
            rootLayout.Children.Add(absLayout);

            Content = rootLayout;
        }

        private static Style GetStaticStyle(string key)
        {
            // The cast throws if the resource under this key is not a Style.
            return (Style)Application.Current.Resources[key];
        }
    }
}
