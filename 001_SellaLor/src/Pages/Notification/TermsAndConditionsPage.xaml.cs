/*
 * Fills the page title and terms labels from localized resources, passing each string through
 * Converter.Uni2ZG unless the global text setting reads "unicode". Tapping the website label opens
 * a fixed web address. Leaving by the back button takes two presses, counted in a field that is
 * cleared whenever the page appears.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsPage : ContentPage
    {
        string Waloan, OK;
        string Terms_Conditions_Title;
        /// <summary>
        /// Read once per instance as the page is built, so a later change to
        /// GlobalFunction.isZawGyi only affects pages created afterwards.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public TermsAndConditionsPage()
        {
            InitializeComponent();
            // Only the exact string "unicode" keeps resources unchanged; any other value, null
            // included, takes the conversion branch.
            if (isZawGyi == "unicode")
            {
                //Title
                Title = TextResources.Terms_and_Conditions;
                lblwebsite.Text = TextResources.More_info_Website;
                Terms_Conditions_Title = TextResources.Terms_Conditions_Title;
                lblTermsConditions1.Text = TextResources.Terms_Conditions_1;
                lblTermsConditions2.Text = TextResources.Terms_Conditions_2;
                lblTermsConditions3.Text = TextResources.Terms_Conditions_3;
                lblTermsConditions4.Text = TextResources.Terms_Conditions_4;
                lblTermsConditions5.Text = TextResources.Terms_Conditions_5;
                lblTermsConditions6.Text = TextResources.Terms_Conditions_6;
            }
            else
            {
                //Title
                Title = Converter.Uni2ZG(TextResources.Terms_and_Conditions);
                lblwebsite.Text = Converter.Uni2ZG(TextResources.More_info_Website);
                Terms_Conditions_Title = Converter.Uni2ZG(TextResources.Terms_Conditions_Title);
                lblTermsConditions1.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_1);
                lblTermsConditions2.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_2);
                lblTermsConditions3.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_3);
                lblTermsConditions4.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_4);
                lblTermsConditions5.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_5);
                lblTermsConditions6.Text = Converter.Uni2ZG(TextResources.Terms_Conditions_6);
            }
            // Assigned after both branches so the one title string, converted or not, reaches the
            // label in either case.
            lblTermsConditionsTitle.Text = Terms_Conditions_Title;
        }

        public async void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();
            // Clearing the count here stops presses from an earlier visit from counting toward
            // exit.
            Count = 0;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("https://website.example/"));
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Back presses since the page last appeared or since the last allowed exit.
        /// </summary>
        int Count = 0;
        protected override bool OnBackButtonPressed()
        {
            // Example: the first press makes Count 1, shows the toast and returns true to swallow
            // the press; the second makes it 2, resets it to 0 and returns false so default back
            // handling runs.
            Count++;
            if (Count==2)
            {
                Count = 0;
                return false;
            }
            else
            {
                DependencyService.Get<Toast>().Show("Press again to exit");
                return true;

            }

            
        }
    }
}
