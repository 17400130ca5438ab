/*
 * Shows one branch on a map page. The constructor fills the name, phone and address labels from a
 * Location, centres the map on its coordinates and adds a single pin. Tapping the pin shows its
 * details in an alert, and a tap gesture pops the page.
 */
using SellaLor.Models;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXLoanPlanDetail_Map : ContentPage
    {
        private string isZawGyi = SellaLor.Util.GlobalFunction.isZawGyi;

        public ZALMENIXLoanPlanDetail_Map(Location location)
        {
            InitializeComponent();

            this.branch_name.Text = location.branch_name;
            // Only an empty phone string hides the phone row; the branch_phone label is then left
            // unset.
            if(location.branch_phone == "")
            {
                stackPhone.IsVisible = false;
            }
            else
            {
                this.branch_phone.Text = location.branch_phone;
            }
            
            // Only the "unicode" setting shows the name as stored; any other value converts it
            // with Uni2ZG first.
            if (isZawGyi == "unicode")
            {
                this.location_name.Text = location.location_name;
            }
            else
            {
                this.location_name.Text = Converters.Converter.Uni2ZG(location.location_name);
            }

            double latitude = Convert.ToDouble(location.latitude);
            double longitude = Convert.ToDouble(location.longitude);

            // The view spans a 5 km radius around the branch.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latitude, longitude), Distance.FromKilometers(5)));

            // The pin's address takes the unconverted location_name, not the text shown in the
            // label.
            var pin = new Pin { Position = new Position(latitude, longitude), Label = location.branch_name, Address = location.location_name };
            pin.Clicked += this.pinClicked;
            this.MainMap.Pins.Add(pin);
        }

        private void Pin_Clicked(object sender, EventArgs e)
        {
        }

        private void pinClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                var pin = sender as Pin;
                DisplayAlert(pin?.Label, pin?.Address, "OK");
            }
            catch (Exception){}
        }

        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Returns to the page that pushed this one.
            await Navigation.PopAsync();
        }
    }
}
