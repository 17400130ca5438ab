/*
 * Lists the branch locations of one loan plan and opens a map page for a tapped branch that has
 * coordinates. The constructor picks the title and alert strings as Unicode or converted through
 * Converter.Uni2ZG, shows a no-internet banner from the current connectivity, and binds the page
 * to a view model built from the item's id. Both tap handlers run their work through
 * App.ExecuteIfConnected, lock the list while busy, then show an alert or push the map page. Each
 * time the page appears, the banner is refreshed.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Statics;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Location = SellaLor.Models.Location;


namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXLoanPlanDetail_Location : ContentPage
    {
        int zalmenix_id;
        public static string ICONST = "";
        ZALMENIXLocationViewModel ZALMENIXLocationViewModel;
        public ObservableCollection<Location> _Location = new ObservableCollection<Location>();

        private string Waloan;
        private string OK;
        /// <summary>
        /// Read once when the page is created, so a later change to GlobalFunction.isZawGyi does
        /// not affect this page.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;

        public ZALMENIXLoanPlanDetail_Location(int zalmenixId,ZALMENIXModel item)
        {
            InitializeComponent();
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
            // Any value other than "unicode" makes all three strings go through Uni2ZG, so Title,
            // Waloan and OK always use the same encoding.
            if (isZawGyi == "unicode")
            {
                this.Title = TextResources.BRANCHES;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                
            }
            else
            {
                this.Title = Converter.Uni2ZG(TextResources.BRANCHES);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
            }
            
                zalmenix_id = Convert.ToInt32(item.zalmenix_id);
                // The same view model instance is kept in the field and used as the binding
                // source, built from the id taken from item.
                BindingContext = ZALMENIXLocationViewModel = new ZALMENIXLocationViewModel(zalmenix_id);
        }

        /// <summary>
        /// Handles a selection change and does the same check and navigation as
        /// ListView_ItemTapped_1, reading the row from e.SelectedItem.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, SelectedItemChangedEventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // The list is disabled before any await so a second tap cannot open another
                    // alert or map page while this one is pending.
                    List.IsEnabled = false;
                    Location selectedItem = e.SelectedItem as Location;
                    // A missing or empty longitude or latitude makes the branch unmappable, so the
                    // user gets an alert and no navigation happens.
                    if (string.IsNullOrEmpty(selectedItem.longitude)||string.IsNullOrEmpty(selectedItem.latitude))
                    {
                        await DisplayAlert(Waloan, "GPS Location is not available for this branch...", OK);
                        List.IsEnabled = true;
                    }
                    else
                    {
                        await Navigation.PushAsync(new ZALMENIXLoanPlanDetail_Map(selectedItem));
                        // The list is re-enabled after PushAsync completes, so it is usable again
                        // when the user returns from the map.
                        List.IsEnabled = true;
                    }
                    
                }
                catch (Exception)
                {

                }
            });
        }

        private async void ListView_ItemTapped_1(object sender, ItemTappedEventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    List.IsEnabled = false;
                    // The tapped row comes from e.Item, cast to Location with as.
                    Location selectedItem = e.Item as Location;
                    if (string.IsNullOrEmpty(selectedItem.longitude) || string.IsNullOrEmpty(selectedItem.latitude))
                    {
                        await DisplayAlert(Waloan, "GPS Location is not available for this branch...", OK);
                        List.IsEnabled = true;
                    }
                    else
                    {
                        await Navigation.PushAsync(new ZALMENIXLoanPlanDetail_Map(selectedItem));
                        List.IsEnabled = true;
                    }

                }
                catch (Exception)
                {

                }
            });
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();


            // Connectivity is checked again here because it may have changed since the constructor
            // ran or while another page was shown.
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

        private void ContentPage_Disappearing3(object sender, EventArgs e)
        {
            base.OnDisappearing();
            // The page icon is set to "branches.png" each time the page disappears.
            Icon = "branches.png";
        }

       
    }
}
