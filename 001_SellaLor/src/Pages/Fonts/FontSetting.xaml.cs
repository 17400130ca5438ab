/*
 * Page that switches the app's text between Unicode and Zawgyi rendering. Toggling the switch
 * writes the choice to app settings and to the shared GlobalFunction.isZawGyi flag, retitles the
 * page and rebuilds the side menu for the logged-in or logged-out state. When the page appears,
 * the switch is synced to the current flag. Leaving with the back button takes two presses.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models.Local;
using SellaLor.Util;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace SellaLor.Pages.Fonts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontSetting : ContentPage
    {
        #region Defind Object
        int Count = 0;
        /// <summary>
        /// Captured once at construction; later toggles update GlobalFunction.isZawGyi but not this
        /// field, so only the constructor relies on it.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        ObservableCollection<ApplicationMenuGroup> AppMenu;
        #endregion

        #region Constructor
        public FontSetting()
        {
            InitializeComponent();
            // Any value other than "unicode" is treated as Zawgyi, so the title is converted from
            // the Unicode resource.
            if (isZawGyi == "unicode")
            {
                Title = TextResources.Font_Setting;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Font_Setting);
            }
        }
        #endregion

        public void SwitchToggled(object sender, ToggledEventArgs e)
        {
            //true value: font to Unicode
            if (e.Value == true)
            {
                // The setting and the static flag change together, so stored and in-memory state
                // match.
                GlobalFunction.WriteAppSetting("fontsetting", "unicode");
                GlobalFunction.isZawGyi = "unicode";
                Title = TextResources.Font_Setting;
            }
            else
            {
                GlobalFunction.WriteAppSetting("fontsetting", "zawgyi");
                GlobalFunction.isZawGyi = "zawgyi";
                Title = Converter.Uni2ZG(TextResources.Font_Setting);
            }

            string IsLogin = GlobalFunction.ReadAppSetting("IsLogin");
            // A new MenuPage over a fresh RootPage is built just to run its menu-building methods,
            // and AppMenu is replaced with an empty collection on each toggle.
            MenuPage menusettPage = new MenuPage(new RootPage());
            // For Reload the side menu items
            AppMenu = new ObservableCollection<ApplicationMenuGroup>();

            // Only the exact string "Yes" counts as logged in; a missing or other value builds the
            // logged-out menu.
            if (IsLogin == "Yes")
                menusettPage.CreateUserLevelMenu1(AppMenu);
            else
                menusettPage.LogoutFunction(AppMenu);
        }

        #region FontPage Appearing
        private void FontPage_Appearing(object sender, EventArgs e)
        {
            // Resets the back-press counter, so presses from an earlier visit don't count toward
            // leaving.
            Count = 0;
            if (GlobalFunction.isZawGyi == "unicode")
            {
                SwitchFont.IsToggled = true;
            }
            else
            {
                SwitchFont.IsToggled = false;
            }
        }
        #endregion

        #region BackButtonPressed
        protected override bool OnBackButtonPressed()
        {
            Count++;
            // The first press shows a toast and returns true, which consumes the event; the second
            // resets Count and returns false, so the default back navigation goes ahead.
            if (Count == 2)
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
        #endregion

    }
}
