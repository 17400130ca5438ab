/*
 * Sets up the app. On construction it chooses the alert title and button text, either as-is or
 * converted by Uni2ZG depending on GlobalFunction.isZawGyi, then initializes the flow list view,
 * shows RootPage and sets the default thread culture to en-US. ExecuteIfConnected runs a task only
 * when Internet access is reported and otherwise shows an alert built from those strings, so it
 * relies on the constructor having run. DB lazily opens one shared SQLite database file in local
 * application data.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Localization;
using SellaLor.Util;
using System.Threading.Tasks;
using System.IO;
using SellaLor.DataBase;
using SellaLor.ViewModels.Pages;
using SellaLor.Pages;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using SellaLor.Converters;

namespace SellaLor
{
	public partial class App : Application
	{
        public static ImageSource IMG;
        private ZALMENIXViewModel ZALMENIXViewModel;
        public static SQLLiteModelDataBase _DB;
        private string isZawGyi = GlobalFunction.isZawGyi;
        public static string Waloan;
        public static string OK;
        public App()
        {
            InitializeComponent();
            // Any value other than exactly "unicode" takes the Uni2ZG conversion path.
            if (isZawGyi == "unicode")
            {
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
            }
            else { 
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
            }

            DLToolkit.Forms.Controls.FlowListView.Init();
            MainPage = new RootPage();
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        }

        public static async Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await actionToExecuteIfConnected();
            }
            else
            {
                await ShowNetworkConnectionAlert();
            }
        }

        private static async Task ShowNetworkConnectionAlert()
        {
            // Only the title and button text come from the strings chosen in the constructor; the
            // message is a fixed English literal and is never converted.
            await Current.MainPage.DisplayAlert(Waloan, "Please check your Internet Connection!", OK);
        }
        public static SQLLiteModelDataBase DB
        {
            get
            {
                // The first read creates the database object, and later reads return that same
                // instance.
                if (_DB == null)
                {
                    _DB = new SQLLiteModelDataBase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WaLoan.db3"));
                }
                return _DB;
            }
        }

        protected override void OnStart ()
		{
        }

        protected override void OnSleep ()
		{
        }

		protected override void OnResume ()
		{
        }
	}
}
