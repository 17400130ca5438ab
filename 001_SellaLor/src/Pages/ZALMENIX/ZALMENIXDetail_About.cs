/*
 * Shows the "about" text of a ZALMENIXModel item and offers contact actions for it. The item is
 * stored in the constructor, and the call, link and mail handlers read their targets from it. The
 * about text can be expanded or collapsed either by a button or by a vertical drag. Each time the
 * page appears it shows or hides a no-internet banner. Text goes through Converter.Uni2ZG unless
 * the global encoding setting is "unicode".
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.Statics;
using SellaLor.ViewModels;
using SellaLor.ViewModels.Pages;
using Plugin.Messaging;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SellaLor.Models;


namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ZALMENIXDetail_About : ContentPage
    {

        /// <summary>
        /// Integer form of the item's zalmenix_id, passed together with the model to the location
        /// page.
        /// </summary>
        int mID;
        ZALMENIXModel zalmenixModel;
        public static string ICONST="";
        ZALMENIXAboutViewModel ZALMENIXAboutViewModel;

        IMFILoanPlanDetail_LocationService _DataClient;
        /// <summary>
        /// Shared by the four contact handlers. Each sets it before acting and clears it
        /// afterwards, in the catch as well, so a handler that throws does not block the others.
        /// </summary>
        private bool disableMultiClick = false;

        /// <summary>
        /// Read once when the page is built. Any value other than "unicode" sends displayed text
        /// through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;

        public ZALMENIXDetail_About(ZALMENIXModel item)
        {
            InitializeComponent();

            if (isZawGyi == "unicode")
            {
                Title = TextResources.INFORMATION;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.INFORMATION);
            }

            _DataClient = DependencyService.Get<IMFILoanPlanDetail_LocationService>();

            var addtapgestureReg = new TapGestureRecognizer();
            addtapgestureReg.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri(((Label)s).Text));
            };

            var ectapgestureReg = new TapGestureRecognizer();
            ectapgestureReg.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri("mailto:" + ((Label)s).Text));
            };

            // The button text doubles as the expand state. The handler and OnPanUpdated compare
            // and assign these exact literals, so the strings must stay identical.
            btnReadMore.Text = "Read More...";
            btnReadMore.Clicked += delegate (object sender, EventArgs e)
            {
                // The first click turns "Read More..." into "Collapse", shows the full label and
                // hides the short one. The next click reverses this.
                if (btnReadMore.Text.Equals("Read More..."))
                {
                    btnReadMore.Text = "Collapse";
                    lblSample.IsVisible = false;
                    lblAboutUs.IsVisible = true;
                }
                else
                {
                    btnReadMore.Text = "Read More...";
                    lblSample.IsVisible = true;
                    lblAboutUs.IsVisible = false;
                }
            };

            // The quoted slashes keep a literal '/' even in cultures whose date separator differs,
            // giving day/month/four-digit year.
            TodayDate.Text = DateTime.Now.ToString("dd'/'MM'/'yyyy");

            // Each layout gets its own recognizer, but both feed OnPanUpdated, so dragging on
            // either area has the same effect.
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;

            var pan2 = new PanGestureRecognizer();
            pan2.PanUpdated += OnPanUpdated;

            baseLayout.GestureRecognizers.Add(pan);
            detailLayout.GestureRecognizers.Add(pan2);
            mID = Convert.ToInt32(item.zalmenix_id);
            this.zalmenixModel = item;

            if (item != null)
            {
                if (isZawGyi == "unicode")
                {
                    // Both labels get the same text. Only their visibility decides which one is
                    // shown.
                    lblSample.Text = item.aboutus;
                    lblAboutUs.Text = item.aboutus;
                }
                else
                {
                    lblSample.Text = Converter.Uni2ZG(item.aboutus);
                    lblAboutUs.Text = Converter.Uni2ZG(item.aboutus);
                }

            }

            this.BindingContext = ZALMENIXAboutViewModel = new ZALMENIXAboutViewModel();
        }

        /// <summary>
        /// Runs on every appearance, so the banner reflects the connection state at that moment.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;
            }
            else
            {
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Running)
            {
                // TotalY is cumulative from the start of the pan. Dragging down more than 20 units
                // expands the text and dragging up more than 20 collapses it. Between -20 and 20
                // nothing changes. Because this runs on each Running update, a crossing takes
                // effect mid-drag.
                if (e.TotalY> 20)
                {
                    lblAboutUs.IsVisible = true;
                    lblSample.IsVisible = false;
                    btnReadMore.Text = "Collapse";
                 
                }
                if (e.TotalY < -20)
                {
                    lblAboutUs.IsVisible = false;
                    lblSample.IsVisible =true;
                    btnReadMore.Text = "Read More...";
                }


            }
        }

        async void BranchLocation_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ZALMENIXLoanPlanDetail_Location(this.mID, this.zalmenixModel));
        }

        void phonecall(object sender, EventArgs e)
        {
            // Only the first comma-separated entry is dialled. For example, "0911,0922" dials
            // "0911", and a value without commas is dialled whole.
            string[] phone = zalmenixModel.phone.Split(',');

            try
            {
                if (disableMultiClick) return;
                disableMultiClick = true;
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // When the device cannot place calls, nothing happens and the flag is simply
                // cleared.
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(phone[0]);

                }

                disableMultiClick = false;
            }
            catch (Exception exx)
            {
                disableMultiClick = false;
                Console.WriteLine(exx.Message);
            }
        }

        void facebook(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick) return;
                disableMultiClick = true;
                
                // A malformed or relative URL makes the Uri constructor throw. The catch logs the
                // message and resets the flag.
                Device.OpenUri(new System.Uri(zalmenixModel.facebookurl));

                disableMultiClick = false;
            }
            catch (Exception exx)
            {
                disableMultiClick = false;
                Console.WriteLine(exx.Message);
            }
        }

        void website(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick) return;
                disableMultiClick = true;

                Device.OpenUri(new Uri(zalmenixModel.website_link));

                disableMultiClick = false;
            }
            catch (Exception exx)
            {
                disableMultiClick = false;
                Console.WriteLine(exx.Message);
            }
        }

        void mailto(object sender, EventArgs e)
        {
            try
            {
                if (disableMultiClick) return;
                disableMultiClick = true;

                // The stored address is prefixed with the mailto scheme so the platform opens a
                // mail composer.
                Device.OpenUri(new Uri("mailto:" + zalmenixModel.email));

                disableMultiClick = false;
            }
            catch (Exception exx)
            {
                disableMultiClick = false;
                Console.WriteLine(exx.Message);
            }
        }

        /// <summary>
        /// Handler for the page's Disappearing event that forwards to the base OnDisappearing.
        /// </summary>
        void ContentPage_Disappearing1(object sender, EventArgs e)
        {
            base.OnDisappearing();

        }

    }
}
