// The logged-in home that login, one-time password, notifications and SettingPage open: one tab per home page
using SellaLor.Pages.ZALMENIX;
using Xamarin.Forms;

namespace SellaLor.Pages
{
    public class MainPage : TabbedPage
    {
        public MainPage()
        {
            Children.Add(new LoanType());
            Children.Add(new MFICViewList());
            Children.Add(new LoanPlanCViewList());
            Children.Add(new SettingPage());
        }
    }
}
