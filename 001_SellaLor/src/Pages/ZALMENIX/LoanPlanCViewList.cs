/*
 * Shows loan plan groups and their loan options on a Xamarin.Forms page whose body is built in
 * code once data has loaded. The constructor picks display strings, either as they are or through
 * Converter.Uni2ZG. It resolves the loan rule service, makes a new view model the binding context
 * and queues navigation to App._PAGE. On each appearance, if connected, two view-model load
 * commands run, DynamicUI rebuilds one block per plan-view entry, and the installed version is
 * checked against the store and the server. List taps, the "Detail" label and collection selection
 * each load data and push a page. Enable flags and disableMultiClick block repeat taps.
 */
using System;

using SellaLor.ViewModels.Pages;
using SellaLor.Util;

using Xamarin.Forms;
using SellaLor.Models;
using System.Collections.Generic;
using SellaLor.Services;
using SellaLor.Converters;
using System.Linq;
using SellaLor.Localization;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Plugin.LatestVersion;
using FFImageLoading.Forms;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanPlanCViewList : ContentPage
    {
        /// <summary>
        /// Single view model shared by every handler: DynamicUI reads its lists, the tap handlers
        /// read ZALMENIXDetail after loading it, and the version check reads Version.
        /// </summary>
        MFICViewListViewModel MFICViewListViewModel = null;
        /// <summary>
        /// Holds the option from the most recent collection selection, overwritten each time
        /// CVSelectionChanged runs.
        /// </summary>
        Loan_Option Loan_Option = null;
        /// <summary>
        /// zalmenixCollectionView is reassigned for every group in DynamicUI, so afterwards it
        /// refers only to the last group's view; cv holds whichever view last raised
        /// SelectionChanged.
        /// </summary>
        CollectionView zalmenixCollectionView,cv;
        /// <summary>
        /// zalmenixLoanplanListView is likewise reassigned per group; lv holds the ListView that
        /// raised the latest ItemTapped so the handler can re-enable it.
        /// </summary>
        ListView zalmenixLoanplanListView,lv;
        /// <summary>
        /// Display strings filled once in the constructor in the chosen encoding and reused by the
        /// alerts in ContentPage_Appearing.
        /// </summary>
        string Vellelin,OK,Yes,No, NewVersionAvaliable, VersionOutOfDate;

        /// <summary>
        /// Back-button presses counted by OnBackButtonPressed; it returns to zero only on the
        /// second press.
        /// </summary>
        int Count;
        /// <summary>
        /// One gate shared by the "Detail" labels of all groups, so only one detail load can run at
        /// a time across the whole page.
        /// </summary>
        bool disableMultiClick;

        // For Zawgyi
        String isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// Sets up strings, the service and the binding context; data loading and UI building wait
        /// until the page appears.
        /// </summary>
        public LoanPlanCViewList()
        {
            InitializeComponent();

            // Runs before the strings are set, but it only queues the push through
            // Device.BeginInvokeOnMainThread rather than navigating inline.
            OpenTargetPage(App._PAGE);

            // Only the exact value "unicode" keeps resources unchanged; any other value converts
            // every string below. Hard-coded texts such as "Detail", "Min" or "Months" are never
            // converted.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Choose_Loan_Type;
                Vellelin = TextResources.VelleLin;
                Yes = TextResources.Yes;
                No = TextResources.No;
                OK = TextResources.OK;
                NewVersionAvaliable = TextResources.NewVersionAvaliable_Msg;
                VersionOutOfDate = TextResources.Version_OutOfDate_Msg;

                lblLoading.Text = TextResources.Loading;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Choose_Loan_Type);

                Vellelin = Converter.Uni2ZG(TextResources.VelleLin);
                Yes = Converter.Uni2ZG(TextResources.Yes);
                No = Converter.Uni2ZG(TextResources.No);
                OK = Converter.Uni2ZG(TextResources.OK);
                NewVersionAvaliable = Converter.Uni2ZG(TextResources.NewVersionAvaliable_Msg);
                VersionOutOfDate = Converter.Uni2ZG(TextResources.Version_OutOfDate_Msg);

                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
            }

            // Resolved once here and used only by CVSelectionChanged to fetch the loan rule before
            // navigating.
            IMFIDetail_LoanRuleService = DependencyService.Get<IMFIDetail_LoanRuleService>();

            // The same instance is both the binding context and the field the handlers use, so
            // bound XAML values and code-read lists stay in step.
            BindingContext = MFICViewListViewModel = new MFICViewListViewModel();
        }

        /// <summary>
        /// Rebuilds dynamicStack from the view model's lists: for each entry it creates a ListView
        /// of matching plan-view rows, a CollectionView of loan options and a separator. Any
        /// exception, such as a bad id, ends the loop silently and keeps the groups already added.
        /// </summary>
        private  void DynamicUI()
        {
            try
            {
                // Cleared first because the page can appear many times; without it each appearance
                // would append another full copy of the groups.
                dynamicStack.Children.Clear();

                int count = 0;
                foreach (var item in MFICViewListViewModel.ZALMENIXLoanPlanViewList)
                {
                    zalmenixLoanplanListView = new ListView
                    {
                        Style = (Style)App.ListViewStyle
                    };
                    // Every entry with the same loanplanviewid is shown, the current one included;
                    // if two entries share id 5, each of their two groups lists both rows.
                    IEnumerable<ZALMENIXLoanPlanModel>  LoanPlanViewDetail = MFICViewListViewModel.ZALMENIXLoanPlanViewList.Where(x => x.loanplanviewid == item.loanplanviewid);
                    zalmenixLoanplanListView.ItemsSource = LoanPlanViewDetail;

                    // Ids arrive as comma-separated text, e.g. "3,7" becomes {3, 7}. An empty
                    // piece, as in "3,,7" or a trailing comma, makes long.Parse throw and stops
                    // the whole build.
                    string[] zalmenix_ids = item.zalmenix_ids.Split(',').ToArray();
                    long[] long_zalmenixList_array = Array.ConvertAll(zalmenix_ids, s => long.Parse(s));
                    
                    string[] loan_ids = item.loanplanids.Split(',').ToArray();
                    long[] long_loanList_array = Array.ConvertAll(loan_ids, s => long.Parse(s));
                    
                    // The two id lists are tested separately, not as pairs: with zalmenix_ids
                    // "1,2" and loanplanids "10,20", an option with zalmenix_id 2 and optionid 10
                    // is also kept. The query is lazy and runs when the CollectionView reads it.
                    IEnumerable<Loan_Option> LoanPlanList = MFICViewListViewModel.LoanPlanList.Where(x =>long_zalmenixList_array.Contains(x.zalmenix_id) && long_loanList_array.Contains(x.optionid));


                    zalmenixLoanplanListView.ItemTapped += LoanName_Tapped;

                    // Row template for the plan-view list: a bound name with a "Detail" link on
                    // one line and the bound description below, inside a cell 85 units tall.
                    zalmenixLoanplanListView.ItemTemplate = new DataTemplate(() =>
                    {
                        Label lblName = new Label
                        {
                            Style = (Style)App.LoanTitleStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblName.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                        lblName.SetBinding(Label.TextProperty, "name");

                        
                        Label lblDetail1 = new Label
                        {
                            Text = "Detail",
                            Style = (Style)App.SeeAllStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblDetail1.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        // The group's loan_type is captured when the template runs, so each
                        // "Detail" link carries the value of the group it was built for.
                        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer
                        {
                            CommandParameter = item.loan_type
                        };
                        // The gate is set before the connectivity check and cleared on success and
                        // on failure, so an exception cannot leave every "Detail" link blocked.
                        tapGestureRecognizer.Tapped += async (s, e) =>
                        {
                            try
                            {
                                if (disableMultiClick)
                                    return;
                                disableMultiClick = true;

                                await App.ExecuteIfConnected(async () =>
                                {
                                    Label lbl = s as Label;
                                    // Reads back the first recognizer, which is the one added to
                                    // this label below, and converts its parameter to int; a
                                    // non-numeric loan_type throws and ends up in the catch.
                                    if (lbl.GestureRecognizers.Count > 0)
                                    {
                                        int loan_type = Convert.ToInt32((((TapGestureRecognizer)lbl.GestureRecognizers[0]).CommandParameter).ToString());
                                        // Detail data must be loaded before the push, because the
                                        // new page is given the view model's ZALMENIXDetail as it
                                        // stands after this call.
                                        await MFICViewListViewModel.ExecuteLoadZALMENIXDetailItemsCommand();
                                        await Navigation.PushAsync(new ZALMENIXDetail(MFICViewListViewModel.ZALMENIXDetail));
                                    }
                                });

                                disableMultiClick = false;
                            }
                            catch (Exception ex)
                            {
                                disableMultiClick = false;
                                System.Console.WriteLine(ex.Message);
                            }
                        };
                        tapGestureRecognizer.NumberOfTapsRequired = 1;
                        lblDetail1.GestureRecognizers.Add(tapGestureRecognizer);

                        // CachedImage comes from FFImageLoading; the arrow sits beside the
                        // "Detail" text inside the fixed 60-wide right-aligned stack.
                        CachedImage imgLoan = new CachedImage()
                        {
                            Source = "zalmenix_next.png",
                            Style = (Style)App.SeeAllIconStyle
                        };
                        StackLayout stkLoan = new StackLayout()
                        {
                            Children = { lblDetail1, imgLoan },
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            WidthRequest = 60,
                        };
                        Label lblDescription = new Label
                        {
                            Style = (Style)App.DescriptionStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                        };
                        lblDescription.SetDynamicResource(Label.TextColorProperty, "lbl1Color");

                        lblDescription.SetBinding(Label.TextProperty, "description");
                        StackLayout lblStack = new StackLayout
                        {
                            Children = { lblName, stkLoan },
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        StackLayout desStack = new StackLayout
                        {
                            Children = { lblDescription },
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        StackLayout mainStack = new StackLayout
                        {
                            Children = { lblStack, desStack },
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = 85,
                        };

                        return new ViewCell { View = mainStack };
                    });

                    // Becomes the collection's EmptyView below, so it shows when the filtered
                    // option list yields nothing.
                    Label lblEmpty = new Label
                    {
                        Text = "No Loan Plans...",
                        Style = (Style)App.LabelEmptyStyle
                    };


                    // One column with mandatory single snap points aligned to the start, so
                    // scrolling settles with an item's start at the start of the view.
                    zalmenixCollectionView = new CollectionView
                    {
                        Style=(Style)App.CollectionViewLoanPlanStyle,
                        ItemsLayout = new GridItemsLayout(1,ItemsLayoutOrientation.Vertical)
                        {
                            SnapPointsType=SnapPointsType.MandatorySingle,
                            SnapPointsAlignment=SnapPointsAlignment.Start
                        },
                    };

                    zalmenixCollectionView.ItemsSource = LoanPlanList;
                    zalmenixCollectionView.SelectionChanged += CVSelectionChanged;
                    // The loan_type is attached as the selection parameter, but CVSelectionChanged
                    // reads the chosen item from the event arguments.
                    zalmenixCollectionView.SelectionChangedCommandParameter = item.loan_type;
                    // Card template for each Loan_Option: name, amount range, then interest rate
                    // and period split by a thin divider.
                    zalmenixCollectionView.ItemTemplate = new DataTemplate(() =>
                    {

                        Label lblloanTitle = new Label
                        {
                            Style = (Style)App.ZALMENIXNameStyle,
                            FontSize = 16,
                        };
                        lblloanTitle.SetDynamicResource(Label.TextColorProperty, "lbl1Color");

                        lblloanTitle.SetBinding(Label.TextProperty, "loan_name");

                        Label lblloanLessThan = new Label
                        {
                            Text = "Min",
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))

                        };
                        lblloanLessThan.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        // Visibility of the Min, Max, "-" and "Ks" labels and of both amounts
                        // comes from boolean properties on the option, so the model decides which
                        // range form is shown.
                        lblloanLessThan.SetBinding(Label.IsVisibleProperty, "min_amount_is");

                        Label lblloanGreaterThan = new Label
                        {
                            Text = "Max",
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblloanGreaterThan.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        lblloanGreaterThan.SetBinding(Label.IsVisibleProperty, "max_amount_is");

                        Label lblMinimum = new Label
                        {
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))

                        };
                        lblMinimum.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                        lblMinimum.SetBinding(Label.IsVisibleProperty, "minimum_show");
                        // "{0:#,#}" adds group separators, e.g. 1500000 shows as "1,500,000"; a
                        // value of 0 gives an empty string because the format has no mandatory
                        // digit.
                        lblMinimum.SetBinding(Label.TextProperty, "min_amount", stringFormat: "{0:#,#}");

                        Label lblNoTo = new Label
                        {
                            Text = "-",
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblNoTo.SetDynamicResource(Label.TextColorProperty, "lbl3Color");

                        lblNoTo.SetBinding(Label.IsVisibleProperty, "to_show");

                        Label lblMaximum = new Label
                        {
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblMaximum.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        lblMaximum.SetBinding(Label.IsVisibleProperty, "maximum_show");
                        lblMaximum.SetBinding(Label.TextProperty, "max_amount", stringFormat: "{0:#,#}");

                        Label lblKyat = new Label
                        {
                            Text = "Ks",
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        };
                        lblKyat.SetDynamicResource(Label.TextColorProperty, "lbl3Color");

                        lblKyat.SetBinding(Label.IsVisibleProperty, "kyat_show");

                        Label lblInterestRate = new Label
                        {
                            Text = "Interest rate",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        };
                        lblInterestRate.SetDynamicResource(Label.TextColorProperty, "lbl3Color");

                        Label lblInterestRateValue = new Label
                        {
                            Style = (Style)App.LoanAmountLabelStyle,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblInterestRateValue.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        lblInterestRateValue.SetBinding(Label.TextProperty, "interestRateFormat");

                        Label lblPeriod = new Label
                        {
                            Text = "Period",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        };
                        lblPeriod.SetDynamicResource(Label.TextColorProperty, "lbl3Color");

                        Label lblPeriodValue = new Label
                        {
                            Style = (Style)App.LoanAmountLabelStyle,
                            LineBreakMode=LineBreakMode.NoWrap,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        lblPeriodValue.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        
                        lblPeriodValue.SetBinding(Label.TextProperty, "period");

                        Label lblPMonth = new Label
                        {
                            Text=" Months",
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                            WidthRequest=70
                        };
                        lblPMonth.SetDynamicResource(Label.TextColorProperty, "lbl3Color");


                        // Star widths 4, .01 and 5.99 add up to 10, so the columns take 40%, 0.1%
                        // and 59.9% of the card width.
                        var loanplan = new Grid
                        {
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(.01, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(5.99, GridUnitType.Star) },
                            }
                        };

                        var dividerLine = new BoxView
                        {
                            WidthRequest=.01,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        dividerLine.SetDynamicResource(VisualElement.BackgroundColorProperty,"lbl3Color");

                        // Children.Add(view, column, row): interest rate in column 0, divider in
                        // column 1, period with " Months" in column 2, all on row 0.
                        loanplan.Children.Add(new StackLayout() { Children = { lblInterestRate, lblInterestRateValue } }, 0, 0);
                        loanplan.Children.Add(dividerLine, 1, 0);
                        loanplan.Children.Add(new StackLayout() {
                            Children = { lblPeriod,new StackLayout()
                            {
                                Children = {lblPeriodValue,lblPMonth},
                                Orientation=StackOrientation.Horizontal
                            } } }, 2, 0);

                        Frame LoanPlanFrame = new Frame { Style = (Style)App.FrameLoanPlanStyle, Content = (new StackLayout() {
                            Children = {
                            new StackLayout() {
                            Children= { lblloanTitle },
                            VerticalOptions = LayoutOptions.CenterAndExpand
                            },
                            new StackLayout { Children = { lblMinimum, lblloanLessThan, lblloanGreaterThan, lblMaximum, lblNoTo, lblKyat }, Orientation=StackOrientation.Horizontal },
                            new StackLayout { Children = { loanplan} }
                        }
                        }) };
                        LoanPlanFrame.SetDynamicResource(Frame.BorderColorProperty,"PrimaryColor");

                        return new StackLayout
                        { Children = { LoanPlanFrame } };
                    });
                    //Separator
                    var sep = new BoxView { Style = (Style)App.SeperatorStyle };
   
                    // Separator between groups; the padding adds 15 above and 10 below the line.
                    var stack = new StackLayout
                    {
                        Padding = new Thickness(0, 15, 0, 10),
                        Children = { sep }
                    };

                    // Hides the separator only for the entry whose first position is the last
                    // index, so there is no line after the final group.
                    if (MFICViewListViewModel.ZALMENIXLoanPlanViewList.IndexOf(item) == (MFICViewListViewModel.ZALMENIXLoanPlanViewList.Count - 1))
                    {
                        stack.IsVisible = false;
                    }                   
                    zalmenixCollectionView.EmptyView = new StackLayout() { Children = { lblEmpty } };

                    // Group order on screen: plan-view rows first, then the option cards, then the
                    // separator.
                    StackLayout zalmenixNameStack = new StackLayout
                    {
                        Children = {zalmenixLoanplanListView, new StackLayout { Children =
                            {zalmenixCollectionView }
                        }, stack }
                    };
                    dynamicStack.Children.Add(zalmenixNameStack);
                    count++;
                }
            }
            catch (Exception ex)
            {

            }


        }

        /// <summary>
        /// Handles the page's Appearing event. The network banner is set first, then loading, UI
        /// build and version checks run only inside ExecuteIfConnected.
        /// </summary>
        async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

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

                await App.ExecuteIfConnected(async () =>
                {
                    Loading.IsVisible = true;
                    // Both load commands are awaited before DynamicUI because it reads
                    // ZALMENIXLoanPlanViewList and LoanPlanList from the view model.
                    await MFICViewListViewModel.ExecuteLoadZALMENIXLoanPlanListItemsCommand();
                    await MFICViewListViewModel.ExecuteLoadPristineListItemsCommand();

                    DynamicUI();
                    // A short 100 ms pause after building the views before the loading indicator
                    // is hidden.
                    await Task.Delay(100);
                    Loading.IsVisible = false;

                    var isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
                    var installedVersionString = CrossLatestVersion.Current.InstalledVersionNumber;
                    // new Version throws on text that is not dotted numbers; that jumps to the
                    // catch, which hides the loading indicator and skips both version checks.
                    Version installedVersion = new Version(installedVersionString);

                    // The store check is optional: declining the alert leaves the app running.
                    if (isLatest == false)
                    {
                        var answer = await DisplayAlert(Vellelin, NewVersionAvaliable, Yes, No);
                        if (answer)
                        {
                            await CrossLatestVersion.Current.OpenAppInStore();
                        }
                    }


                    // ConfigureAwait(false) lets the rest run off the UI thread, which is why the
                    // forced-update alert below is marshalled with BeginInvokeOnMainThread.
                    await MFICViewListViewModel.ExecuteLoadVersion().ConfigureAwait(false);

                    // Version compares each number separately, so "1.2.10" is newer than "1.2.9",
                    // which plain string ordering would get wrong.
                    Version serverVersion = new Version(MFICViewListViewModel.Version.ToString().Trim());

                    // Forced update: when the server version is higher, the user is alerted, sent
                    // to the store and the process is then killed.
                    if (installedVersion < serverVersion)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(Vellelin, VersionOutOfDate, OK);
                            await CrossLatestVersion.Current.OpenAppInStore();
                            System.Diagnostics.Process.GetCurrentProcess().Kill();
                        });
                    }

                });
                // Hides the indicator also on the path where ExecuteIfConnected did not run the
                // load.
                Loading.IsVisible = false;
            }
            catch (Exception ex)
            {
                Loading.IsVisible = false;
            }
        }
        
        /// <summary>
        /// Row tap on a plan-view list: the sender is disabled while the detail loads so a second
        /// tap cannot push a second page.
        /// </summary>
        async void LoanName_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                lv = sender as ListView;

                await App.ExecuteIfConnected(async () =>
                {
                    lv.IsEnabled = false;

                    // Only ZALMENIXLoanPlanModel rows navigate; any other item type just
                    // re-enables the list.
                    if (e.Item is ZALMENIXLoanPlanModel)
                    {
                        await MFICViewListViewModel.ExecuteLoadZALMENIXDetailItemsCommand();
                        await Navigation.PushAsync(new ZALMENIXDetail(MFICViewListViewModel.ZALMENIXDetail));
                    }
                });

                // Clearing the selection removes the row highlight, and re-enabling lets the list
                // take taps again.
                lv.SelectedItem = null;
                lv.IsEnabled = true;

            }
            catch (Exception ex)
            {
                lv.IsEnabled = true;
                lv.SelectedItem = null;
                System.Console.WriteLine(ex.Message);
            }
        }

        private IMFIDetail_LoanRuleService IMFIDetail_LoanRuleService;
        /// <summary>
        /// Card selection: fetches the option's loan rule and opens the rule page. Clearing
        /// SelectedItem raises SelectionChanged again; the null check below makes that second call
        /// only reset the view.
        /// </summary>
        async void CVSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                cv = sender as CollectionView;

                cv.IsEnabled = false;

                if (cv.SelectedItem != null)
                {
                    await App.ExecuteIfConnected(async () =>
                    {
                        // The first item of the new selection; the collection uses single
                        // selection through its style, so this is normally the card just tapped.
                        Loan_Option = e.CurrentSelection.FirstOrDefault() as Loan_Option;

                        // The rule is fetched through the service resolved in the constructor and
                        // passed with the option to the new page.
                        Loan_Rule Loan_Rule = await IMFIDetail_LoanRuleService.GetLoanRule(Loan_Option);

                        if (Loan_Option != null)
                            await Navigation.PushAsync(new ZALMENIXLoanRule(Loan_Rule, Loan_Option, null));

                    });

                    cv.IsEnabled = true;
                    cv.SelectedItem = null;
                }

                cv.IsEnabled = true;
                cv.SelectedItem = null;
            }
            catch (Exception ex)
            {
                cv.IsEnabled = true;
                cv.SelectedItem = null;
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens a page by type name: Type.GetType returns null for an unknown name and nothing
        /// happens. A found type must have a public constructor taking one string, which gets "";
        /// otherwise Activator throws and the message is only logged.
        /// </summary>
        public void OpenTargetPage(string TargetPage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Type targetType = Type.GetType(TargetPage);

                    if (targetType != null)
                    {
                        object[] param = new object[] { "" };

                        Page targetPage = Activator.CreateInstance(targetType, param) as Page;

                        await Navigation.PushAsync(targetPage);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }

            });
        }

        /// <summary>
        /// Exit needs two presses: the first shows a toast and returns true to consume the press;
        /// the second resets Count and returns false so default back handling runs. No time limit
        /// applies, so the presses may be far apart.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Count++;

            if (Count == 2)
            {
                Count = 0;
                return false;
            }
            else
            {
                DependencyService.Get<Toast>().Show("Press again to exit");
            }

            return true;
        }
    }
}
