/*
 * Builds a tabbed detail page for one company record. It publishes the logo through App.IMG, shows
 * the company name in the navigation bar, either as stored or converted with Uni2ZG depending on
 * GlobalFunction.isZawGyi, and adds About, location and loan-plan tabs. A page-change handler
 * swaps the icons of the first two tabs.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXDetail : TabbedPage
    {
        int mID;
        string isZawGyi = GlobalFunction.isZawGyi;
        public ZALMENIXDetail(ZALMENIXModel item)
        {
            ZALMENIXModel m = item;
            ImageSource source = item.ZALMENIXLogo;
            App.IMG = source;
            mID = Convert.ToInt32(item.zalmenix_id);
            string ZALMENIXName = "";
            // Only the exact value "unicode" keeps the stored name; any other setting converts it.
            if (isZawGyi == "unicode")
            {
                ZALMENIXName = item.company_name;
            }
            else
            {
                ZALMENIXName = Converter.Uni2ZG(item.company_name);
            }

            InitializeComponent();
            ZALMENIXDetail_About zalmeNixDetail_About = new ZALMENIXDetail_About(m);

            #region Navigation Bar
            TitleIcon.Source = source;            
            TitleText.Text = ZALMENIXName;
            #endregion

            this.Children.Add(new ZALMENIXDetail_About(m) { IconImageSource = "information_purple.png" });
            this.Children.Add(new ZALMENIXLoanPlanDetail_Location(mID, m));
            // Adds one loan-plan tab per type with a positive count, so counts {2,0,1,0} add tabs
            // for types 0 and 2 at indices 2 and 3.
            decimal[] plansOfType = { item.no_of_loan_plan_0, item.no_of_loan_plan_1, item.no_of_loan_plan_2, item.no_of_loan_plan_3 };
            for (int loanType = 0; loanType < plansOfType.Length; loanType++)
                if (plansOfType[loanType] > 0)
                    this.Children.Add(new ZALMENIXDetail_LoanPlan(m, loanType));
            CurrentPageChanged += (sender, e) =>
            {
                // Tabs 0 and 1 are added before the loop, so tabs[0] and tabs[1] always exist;
                // selecting a loan-plan tab matches no case and leaves the icons unchanged.
                int currentIndex = Children.IndexOf(CurrentPage);
                var tabs = Children.ToList();
                App.ImageLocation = "location_black.png";
                switch (currentIndex)
                {
                    case 0:
                        CurrentPage.IconImageSource = "information_purple.png";
                        tabs[1].IconImageSource = "location_black.png";
                        break;
                    case 1:
                        CurrentPage.IconImageSource = "location_purple.png";
                        tabs[0].IconImageSource = "infomation_black.png";
                        break;
                }

            };




        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Returns to the root of the navigation stack, not just the previous page.
            await Navigation.PopToRootAsync();
        }
    }
}
