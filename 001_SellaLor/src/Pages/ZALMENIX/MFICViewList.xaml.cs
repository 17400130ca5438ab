/*
 * Builds a screen of loan-plan sections from two lists that the bound view model loads, then
 * checks whether the installed app version is current. On appearing, the page loads the loan-plan
 * views and then the ZALMENIX records, and DynamicUI rebuilds dynamicStack. It adds one section
 * per loan-plan view: a header row with a "See All (n)" link, then a horizontal card list. Each
 * section's cards are the records whose zalmenix_id appears in that plan's comma-separated
 * zalmenix_ids, sorted by order. Tapping a header or See All pushes MFICViewVerticalList, and
 * selecting a card pushes ZALMENIXDetail. The fields lv, cv and disableMultiClick let the handlers
 * block repeat taps and restore the controls afterwards.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.ViewModels.Pages;
using System.Linq;
using SellaLor.Converters;

namespace SellaLor.Pages.ZALMENIX
{
    public partial class MFICViewList : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; its ZALMENIXLoanPlanViewList and ZALMENIXList must
        /// both be filled before DynamicUI runs, which ContentPage_Appearing ensures by awaiting
        /// both loads first.
        /// </summary>
        private ViewModels.Pages.MFICViewListViewModel MFICViewListViewModel { get; set; }
        /// <summary>
        /// Used here only to fetch the version number compared against the installed version in
        /// ContentPage_Appearing.
        /// </summary>
        private ViewModels.Pages.ZALMENIXViewModel ZALMENIXViewModel { get; set; }

        /// <summary>
        /// Holds the card most recently picked in CVSelectionChanged, which is handed to
        /// ZALMENIXDetail.
        /// </summary>
        private ZALMENIXModel ZALMENIXModel { get; set; }



        /// <summary>
        /// zalmenixCollectionView is replaced for every section DynamicUI builds, so it ends up
        /// referring to the last one; cv keeps the sender of the latest selection event so the
        /// catch block can still re-enable it.
        /// </summary>
        CollectionView zalmenixCollectionView, cv;
        /// <summary>
        /// Same pattern as above: the header list is rebuilt per section, and lv keeps the tapped
        /// list so it can be re-enabled even after an exception.
        /// </summary>
        ListView zalmenixLoanplanListView, lv;

        /// <summary>
        /// Display strings filled once in the constructor, either taken as-is from TextResources or
        /// passed through Converter.Uni2ZG, depending on isZawGyi.
        /// </summary>
        private string Waloan;
        private string OK;
        private string Yes;
        private string No;
        private string NewVersionAvaliable;
        private string VersionOutOfDate;
        private string LoanPlanLabel;
        private string EmptyLabel;

        /// <summary>
        /// Only the exact value "unicode" keeps resource text unchanged; any other value, including
        /// null, sends every string through Uni2ZG.
        /// </summary>
        private readonly string isZawGyi = Util.GlobalFunction.isZawGyi;
        /// <summary>
        /// Back-press counter for OnBackButtonPressed; it is reset only on the second press, so the
        /// two presses may be any time apart.
        /// </summary>
        private int Count = 0;

        public MFICViewList()
        {
            InitializeComponent();

            // Navigation to App._PAGE is queued through Device.BeginInvokeOnMainThread inside
            // OpenTargetPage rather than performed in this constructor call.
            OpenTargetPage(App._PAGE);

            if (isZawGyi == "unicode")
            {
                Title = TextResources.ChooseZALMENIX;
                Waloan = TextResources.WaLoan;
                Yes = TextResources.Yes;
                No = TextResources.No;
                OK = TextResources.OK;
                NewVersionAvaliable = TextResources.NewVersionAvaliable_Msg;
                VersionOutOfDate = TextResources.Version_OutOfDate_Msg;
                EmptyLabel = TextResources.NoZALMENIX;
                lblLoading.Text = TextResources.Loading;
            }
            else
            {
                // Same resource keys as the branch above, each converted by Converter.Uni2ZG
                // before use, including the page title and the loading label.
                Title = Converter.Uni2ZG(TextResources.ChooseZALMENIX);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                Yes = Converter.Uni2ZG(TextResources.Yes);
                No = Converter.Uni2ZG(TextResources.No);
                OK = Converter.Uni2ZG(TextResources.OK);
                NewVersionAvaliable = Converter.Uni2ZG(TextResources.NewVersionAvaliable_Msg);
                VersionOutOfDate = Converter.Uni2ZG(TextResources.Version_OutOfDate_Msg);
                EmptyLabel = Converter.Uni2ZG(TextResources.NoZALMENIX);
                lblLoading.Text = Converter.Uni2ZG(TextResources.Loading);
            }

            // Two separate view models: this one serves only the version check, while the next
            // becomes the binding context whose lists drive DynamicUI.
            ZALMENIXViewModel = new ViewModels.Pages.ZALMENIXViewModel();
            BindingContext = MFICViewListViewModel = new ViewModels.Pages.MFICViewListViewModel();
            
        }

        /// <summary>
        /// Rebuilds the whole section stack; clearing dynamicStack first means each Appearing call
        /// replaces earlier sections instead of appending duplicates. An exception anywhere, such
        /// as a zalmenix_ids value that cannot be parsed, lands in the empty catch and stops the
        /// loop, leaving only the sections already added.
        /// </summary>
        private void DynamicUI()
        {
            try
            {

                dynamicStack.Children.Clear();

                int i = 0;

                foreach (var lpv in MFICViewListViewModel.ZALMENIXLoanPlanViewList)
                {
                    // The header list shows the plan-view entries sharing this lpv's
                    // loanplanviewid, normally just lpv itself as a single row, so the tap handler
                    // receives that entry.
                    zalmenixLoanplanListView = new ListView
                    {
                        Style = App.ListViewStyle,
                        ItemsSource = MFICViewListViewModel.ZALMENIXLoanPlanViewList.Where(x => x.loanplanviewid == lpv.loanplanviewid),
                    };

                    // Turns the id string into numbers; for example "3,7,12" becomes 3, 7, 12. An
                    // empty string splits into one empty piece, and long.Parse throws on it.
                    var zalmenixList_array = lpv.zalmenix_ids.Split(',').ToArray();
                    var long_zalmenixList_array = Array.ConvertAll(zalmenixList_array, long.Parse);

                    // A deferred LINQ query, re-run each time it is enumerated. Count() in the
                    // header template, the CollectionView and the loop in the card template each
                    // evaluate it again. With ids 3, 7, 12 and records 3, 7 and 9, it yields
                    // records 3 and 7 sorted by order.
                    var itemsZALMENIX = MFICViewListViewModel.ZALMENIXList.Where(x => long_zalmenixList_array.Contains(x.zalmenix_id)).OrderBy(x => x.order);

                    zalmenixLoanplanListView.ItemTapped += LoanName_Tapped;

                    // The header template runs for each header row; every label in it binds to the
                    // loan-plan view entry, except the counts, which are fixed text.
                    zalmenixLoanplanListView.ItemTemplate = new DataTemplate(() =>
                    {
                        var nameLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                        nameLabel.Style = App.LoanTitleStyle;
                        nameLabel.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                        nameLabel.SetBinding(Label.TextProperty, "name");


                        // The count is of matching records, not of listed ids; in the example
                        // above, the ids list three but the label reads "(2)".
                        var countLabel = new Label
                        {
                            Text = "(" + itemsZALMENIX.Count().ToString() + ")",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };
                        countLabel.Style = App.LoanPlanCountStyle;
                        countLabel.SetDynamicResource(Label.TextColorProperty, "lbl1Color");

                        var seeAllLabel = new Label
                        {
                            Text = "See All (" + itemsZALMENIX.Count().ToString() + ")",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        };
                        seeAllLabel.Style = App.SeeAllStyle;
                        seeAllLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

                        // The plan-view id is stored on the recognizer so the tap handler can
                        // recover it from the tapped label without capturing lpv.
                        var seeAllTap = new TapGestureRecognizer()
                        {
                            NumberOfTapsRequired = 1,
                            CommandParameter = lpv.loanplanviewid,
                        };

                        seeAllTap.Tapped += async (s, e) =>
                        {

                            try
                            {

                                // disableMultiClick is one field shared by every See All label on
                                // the page, so a second tap anywhere is ignored until the first
                                // navigation completes.
                                if (disableMultiClick)
                                {
                                    return;
                                }

                                disableMultiClick = true;

                                await App.ExecuteIfConnected(async () =>
                                {
                                    // s is the See All label, and its first gesture recognizer is
                                    // seeAllTap, added just below, which carries the plan-view id.
                                    var loanName_Tap = s as Label;
                                    if (loanName_Tap.GestureRecognizers.Count > 0)
                                    {
                                        var loanPlanVIDTmp = ((TapGestureRecognizer)loanName_Tap.GestureRecognizers[0]).CommandParameter.ToString();
                                        int loanPlanVID = Convert.ToInt32(loanPlanVIDTmp);

                                        // Looks the plan up again by id; if none matches,
                                        // LoanPlanItem is null, the Split call throws, and the
                                        // empty catch below swallows it.
                                        var LoanPlanItem = MFICViewListViewModel.ZALMENIXLoanPlanViewList.Where(x => x.loanplanviewid == loanPlanVID).FirstOrDefault();

                                        // Repeats the id parsing and record filtering from the
                                        // section setup, so the pushed page receives the same
                                        // records the section shows.
                                        var zalmenixList_array2 = LoanPlanItem.zalmenix_ids.Split(',').ToArray();
                                        var long_zalmenixList_array2 = Array.ConvertAll(zalmenixList_array2, long.Parse);

                                        var zalmenixMergeList = MFICViewListViewModel.ZALMENIXList.Where(x => long_zalmenixList_array2.Contains(x.zalmenix_id)).OrderBy(x => x.order);

                                        await Navigation.PushAsync(new Pages.ZALMENIX.MFICViewVerticalList(LoanPlanItem, zalmenixMergeList));
                                    }
                                });

                                // Reached only after the awaited block, including PushAsync, has
                                // completed.
                                disableMultiClick = false;

                            }
                            catch (Exception)
                            {
                            }
                        };

                        seeAllLabel.GestureRecognizers.Add(seeAllTap);

                        var rightArrow = new FFImageLoading.Forms.CachedImage { Source = "zalmenix_next.png" };
                        rightArrow.Style = App.SeeAllIconStyle;

                        // Fixed 85-unit width for the "See All" text and arrow, pushed to the
                        // right end of the title row.
                        var contentStack1 = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            WidthRequest = 85,
                            Children =
                            {
                                seeAllLabel,
                                rightArrow,
                            }
                        };

                        var labelDesLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)) };
                        labelDesLabel.Style = App.DescriptionStyle;
                        labelDesLabel.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                        labelDesLabel.SetBinding(Label.TextProperty, "description");

                        var titleStack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children =
                            {
                                nameLabel,
                                contentStack1,
                            }
                        };

                        var contentStack2 = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children =
                            {
                                labelDesLabel,
                            }
                        };

                        // Fixed 75-unit row height; the template stacks the title row over the
                        // description row.
                        var contentStack = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = 75,
                            Children =
                            {
                                titleStack,
                                contentStack2
                            }
                        };

                        return new ViewCell
                        {
                            View = contentStack
                        };

                    });


                    // Horizontal card list for this section's matching records.
                    zalmenixCollectionView = new CollectionView { Style = App.CollectionViewHStyle };

                    Label emptyLabel = new Label
                    {
                        Text = EmptyLabel,
                        Style = App.LabelEmptyStyle
                    };

                    // Shown by the CollectionView when itemsZALMENIX yields no records, for
                    // instance when none of the listed ids match a loaded record.
                    zalmenixCollectionView.EmptyView = new StackLayout
                                                    {
                                                        Children = {
                                                                emptyLabel,
                                                            }
                                                    };

                    // One horizontal row, with mandatory single snapping that centres one card
                    // after each swipe.
                    zalmenixCollectionView.ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Horizontal)
                    {
                        SnapPointsType = SnapPointsType.MandatorySingle,
                        SnapPointsAlignment = SnapPointsAlignment.Center,
                    };


                    zalmenixCollectionView.ItemsSource = itemsZALMENIX;
                    zalmenixCollectionView.SelectionChanged += CVSelectionChanged;
                    // Carries the section's loan_type into CVSelectionChanged, since all sections
                    // share the same handler.
                    zalmenixCollectionView.SelectionChangedCommandParameter = lpv.loan_type;

                    // The card template: logo on the left, branch and plan counts on the right,
                    // company name below, all inside a Frame.
                    zalmenixCollectionView.ItemTemplate = new DataTemplate(() =>
                    {

                        var grid = new Grid();
                        // Star units with a single row and column act only as proportions, so the
                        // one cell fills the whole template.
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(140, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) });

                        var logo = new FFImageLoading.Forms.CachedImage { Style = App.ZALMENIXLogoStyle };
                        logo.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "icon_path");

                        var labelBranches = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                        labelBranches.Style = App.NoOfPlansBranchesStyle;
                        labelBranches.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                        labelBranches.SetBinding(Label.TextProperty, "no_of_branch");


                        // Each time the template runs, it writes the singular or plural suffix
                        // onto every matching record, using the plan count for this section's
                        // loan_type. For example, with loan_type 1, no_of_loan_plan_1 = 1 or 0
                        // gives " Loan Plan" and 3 gives " Loan Plans". A loan_type outside 0 to 3
                        // leaves str_no_of_loan_plan as it was.
                        foreach (ZALMENIXModel zalmenixModel in itemsZALMENIX)
                        {
                            if (lpv.loan_type == 0)
                            {
                                if (zalmenixModel.no_of_loan_plan_0 <= 1)
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plan";
                                }
                                else
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plans";
                                }
                            }
                            else if (lpv.loan_type == 1)
                            {
                                if (zalmenixModel.no_of_loan_plan_1 <= 1)
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plan";
                                }
                                else
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plans";
                                }
                            }
                            else if (lpv.loan_type == 2)
                            {
                                if (zalmenixModel.no_of_loan_plan_2 <= 1)
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plan";
                                }
                                else
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plans";
                                }
                            }
                            else if (lpv.loan_type == 3)
                            {
                                if (zalmenixModel.no_of_loan_plan_3 <= 1)
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plan";
                                }
                                else
                                {
                                    zalmenixModel.str_no_of_loan_plan = " Loan Plans";
                                }
                            }
                        }

                        var labelBranchesDes = new Label { FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)) };
                        labelBranchesDes.Style = App.LabelOfPlansBranchesStyle;
                        labelBranchesDes.SetDynamicResource(Label.TextColorProperty, "lbl3Color");
                        labelBranchesDes.SetBinding(Label.TextProperty, "str_no_of_branch");


                        var labelDes = new Label { FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)) };
                        labelDes.Style = App.LabelOfPlansBranchesStyle;
                        labelDes.SetDynamicResource(Label.TextColorProperty, "lbl3Color");
                        labelDes.SetBinding(Label.TextProperty, "str_no_of_loan_plan");


                        var labelPlans = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                        labelPlans.Style = App.NoOfPlansBranchesStyle;
                        labelPlans.SetDynamicResource(Label.TextColorProperty, "lbl1Color");


                        // The binding path is built from loan_type, so loan_type 2 binds
                        // "no_of_loan_plan_2"; the shown count and the suffix above read the same
                        // numbered field.
                        labelPlans.SetBinding(Label.TextProperty, "no_of_loan_plan_" + lpv.loan_type);


                        var zalmenixNameLabel = new Label();
                        zalmenixNameLabel.Style = App.ZALMENIXNameStyle;
                        zalmenixNameLabel.SetDynamicResource(Label.TextColorProperty, "lbl1Color");
                        zalmenixNameLabel.SetBinding(Label.TextProperty, "company_name");


                        var outerFrame = new Frame();
                        outerFrame.Style = App.FrameStyle;

                        var mainContentView = new StackLayout
                        {
                            Children = {

                                new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Children = {
                                        new StackLayout
                                        {
                                            Children =
                                            {
                                                new Telerik.XamarinForms.Primitives.RadBorder
                                                {
                                                        Style = App.AvatarBorderStyle,
                                                        Content = logo,
                                                }
                                            }
                                        },
                                        new StackLayout
                                        {
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            Children =
                                            {
                                                    new StackLayout
                                                    {
                                                        Orientation = StackOrientation.Horizontal,
                                                        Children = {
                                                           labelBranches, labelBranchesDes
                                                        }
                                                    },
                                                    new StackLayout
                                                    {
                                                        Orientation = StackOrientation.Horizontal,
                                                        Children = {
                                                           labelPlans,  labelDes
                                                        }
                                                    }
                                            }
                                        },
                                    }
                                },

                                new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.EndAndExpand,
                                    HeightRequest = 30,
                                    Children =
                                    {
                                       zalmenixNameLabel
                                    }
                                }




                        },
                        };

                        outerFrame.Content = mainContentView;

                        // The border colour follows the "PrimaryColor" dynamic resource, so it
                        // changes if that resource is replaced at runtime.
                        outerFrame.SetDynamicResource(Frame.BorderColorProperty, "PrimaryColor");

                        var gridlayout = new StackLayout();

                        gridlayout.Children.Add(outerFrame);
                        // Placed at column 0, row 0, the only cell defined.
                        grid.Children.Add(gridlayout, 0, 0);
                        
                        return grid;
                    });


                    BoxView boxView = new BoxView();
                    boxView.Style = App.SeperatorStyle;

                    // Separator between sections; the padding puts 15 units above the line and 10
                    // below.
                    StackLayout sl = new StackLayout()
                    {
                        Padding = new Thickness(0, 15, 0, 10),
                        Children = { boxView }
                    };

                    // IndexOf finds the position of lpv, and only the last section hides its
                    // separator; with three plan views, the ones at index 0 and 1 show it and the
                    // one at index 2 does not.
                    if (MFICViewListViewModel.ZALMENIXLoanPlanViewList.IndexOf(lpv) == MFICViewListViewModel.ZALMENIXLoanPlanViewList.Count - 1)
                    {
                        sl.IsVisible = false;
                    }

                    // Section order: the header row, then the card list, then the separator.
                    StackLayout stackLayout = new StackLayout()
                    {
                        Children = {
                                    
                                    zalmenixLoanplanListView,//loan type
                                    new StackLayout { Children = { zalmenixCollectionView } }, //branch,loanplan,category
                                    sl
                                }
                    };
                    dynamicStack.Children.Add(stackLayout);
                    i++;




                }





            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Runs on every appearance, so returning from a pushed page reloads both lists, rebuilds
        /// the sections and repeats the version checks.
        /// </summary>
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            try
            {

                // The banner is updated from Connectivity before the loading block is handed to
                // App.ExecuteIfConnected.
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

                    // The loan-plan views are loaded before the records, and DynamicUI is called
                    // only after both awaits complete because it reads both lists.
                    await MFICViewListViewModel.ExecuteLoadZALMENIXLoanPlanListItemsCommand();
                    await MFICViewListViewModel.ExecuteLoadZALMENIXListItemsCommand();

                    DynamicUI();

                    //UI refresh for just smooth the compare form fill appear
                    await Task.Delay(100);
                    Loading.IsVisible = false;

                    // Asks the store plugin whether this build is the newest; if not, the user may
                    // choose to open the store and continue afterwards.
                    var latestVersion = await Plugin.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion();
                    var installVersion = Plugin.LatestVersion.CrossLatestVersion.Current.InstalledVersionNumber;

                    // Version parsing needs at least major.minor text; any other format throws,
                    // which the outer catch turns into just hiding the loading indicator.
                    var installedVersion = new Version(installVersion);

                    if (!latestVersion)
                    {
                        var accept = await DisplayAlert(Waloan, NewVersionAvaliable, Yes, No);
                        if (accept)
                        {
                            await Plugin.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();
                        }
                    }

                    await ZALMENIXViewModel.ExecuteLoadVersion();
                    // Version compares part by part: installed 1.2.0 is older than 1.3 because
                    // minor 2 < 3. Installed 1.3.0 is newer than 1.3, whose missing build part
                    // counts as -1. Only the older case forces the alert, opens the store and
                    // kills the process.
                    var getversion = new Version(ZALMENIXViewModel.Version.ToString().Trim());

                    if (installedVersion < getversion)
                    {
                        await DisplayAlert(Waloan, VersionOutOfDate, OK);
                        await Plugin.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();

                        System.Diagnostics.Process.GetCurrentProcess().Kill();

                        return;
                    }

                });

                // Hides the indicator also on paths where the block above never turned it off.
                Loading.IsVisible = false;

            }
            catch (Exception)
            {
                // Any exception from loading or the version checks ends here with the indicator
                // hidden.
                Loading.IsVisible = false;
            }
        }


        /// <summary>
        /// Multi click (view all)
        /// </summary>
        bool disableMultiClick = false;

        /// <summary>
        /// Handles a tap on a section header row. The tapped ListView is stored in lv and disabled
        /// while the pushed page opens, then re-enabled even after an exception.
        /// </summary>
        async void LoanName_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {

                lv = sender as ListView;
                await App.ExecuteIfConnected(async () =>
                {
                    lv.IsEnabled = false;

                    // Only loan-plan entries navigate; an item of any other type just leaves the
                    // list to be re-enabled.
                    if (e.Item is ZALMENIXLoanPlanModel SelectedMFItem)
                    {
                        // Same parse and filter as the section setup: for "3,7,12" with records 3
                        // and 7 loaded, the vertical list receives those two, sorted by order.
                        var zalmenixList_array2 = SelectedMFItem.zalmenix_ids.Split(',').ToArray();
                        var long_zalmenixList_array2 = Array.ConvertAll(zalmenixList_array2, long.Parse);

                        var zalmenixMergeList = MFICViewListViewModel.ZALMENIXList.Where(x => long_zalmenixList_array2.Contains(x.zalmenix_id)).OrderBy(x => x.order);

                        await Navigation.PushAsync(new Pages.ZALMENIX.MFICViewVerticalList(SelectedMFItem, zalmenixMergeList));
                    }
                });

                // Clearing the selection removes the row highlight so the same row can be tapped
                // again later.
                lv.SelectedItem = null;
                lv.IsEnabled = true;
            }
            catch (Exception ex)
            {
                lv.IsEnabled = true;
                lv.SelectedItem = null;
                Console.WriteLine(ex.Message);
                    
                
            }

        }

        /// <summary>
        /// Handles a card selection. Setting SelectedItem to null afterwards raises
        /// SelectionChanged again with no selection; that second call takes the else branch, which
        /// only re-enables the view.
        /// </summary>
        async void CVSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {

                // Get the CollectionView object that the user 
                // has selected.
                cv = sender as CollectionView;
                cv.IsEnabled = false;


                if (cv.SelectedItem != null)
                {

                    await App.ExecuteIfConnected(async () =>
                    {
                        
                        var loanPlanVIDTmp = ((sender as CollectionView).SelectionChangedCommandParameter).ToString();

                        int loanPlanVID = Convert.ToInt32(loanPlanVIDTmp);

                        // Takes the first selected item; if it is not a ZALMENIXModel, nothing is
                        // pushed.
                        ZALMENIXModel = e.CurrentSelection.FirstOrDefault() as ZALMENIXModel;

                        if (ZALMENIXModel != null)
                        {
                            await Navigation.PushAsync(new ZALMENIXDetail(ZALMENIXModel));
                        }

                    });

                    cv.IsEnabled = true;
                    cv.SelectedItem = null;
                }
                else
                {
                    cv.IsEnabled = true;
                    cv.SelectedItem = null;
                }


            }
            catch (Exception ex)
            {
                cv.IsEnabled = true;
                cv.SelectedItem = null;
                Console.WriteLine(ex.Message);
            }

        }


        /// <summary>
        /// Resolves TargetPage as a type name and builds it with one empty-string argument. This
        /// needs a Page type with a constructor that accepts a single string. A null name, an
        /// unknown type or a missing constructor either skips the push or throws, and any exception
        /// is only logged.
        /// </summary>
        public void OpenTargetPage(string TargetPage)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var type = Type.GetType(TargetPage);

                    if (type != null)
                    {
                        var parameters = new object[] { "" };
                        var instanceInvoked = Activator.CreateInstance(type, parameters) as Page;

                        await Navigation.PushAsync(instanceInvoked);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }



        //android back button
        protected override bool OnBackButtonPressed()
        {
            // The first press shows a toast and returns true to stay; the second returns false, so
            // the default back action runs, and resets the counter for the next pair.
            Count++;

            if (Count == 2)
            {
                Count = 0;
                return false; // Pop Of Page
            }
            else
            {
                // Toast is resolved through DependencyService, so a platform implementation must
                // be registered for this call to show anything.
                DependencyService.Get<Toast>().Show("Press again to exit");
            }
            return true; // Stay In The Page
        }

    }

}
