/*
 * Checks how the app starts and behaves on the device: start menu, tapped and data-only
 * notifications, push token refresh, device identifier, and the custom entry and label renderers.
 * Each test starts the app with an empty data directory and with stderr redirected into log, so
 * Android log lines can be asserted. Show places views built in the test on a page pushed over the
 * current one and waits for the UI loop, so their renderers can be read. Shown turns expected text
 * into Zawgyi unless the app's font setting is "unicode".
 */
using Android.App;
using Android.Graphics;
using Firebase.Iid;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Pages;
using SellaLor.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace SellaLor.Tests
{
    // Jobs A1 and D1–D5: the app started and used as the device starts and uses it, on a fresh phone.
    [Collection("Device")]
    public class AndroidHeadTests : IDisposable, IClassFixture<ServerFixture>
    {
        // What the app logged (Android's Log writes to stderr).
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Kept so Dispose can give stderr back after the app stops.
        /// </summary>
        readonly TextWriter stderr = Console.Error;

        public AndroidHeadTests(ServerFixture server)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            App._DB = null;
            // Redirected before Program.Start so the token line logged at start-up is caught.
            Console.SetError(log);
            Program.Start();
        }

        public void Dispose()
        {
            Program.Stop();
            Console.SetError(stderr);
        }

        static string Shown(string text)
        {
            // Matches the app's font setting: "unicode" leaves the text as is, any other value
            // converts it to Zawgyi.
            return GlobalFunction.isZawGyi == "unicode" ? text : Converter.Uni2ZG(text);
        }

        [Fact]
        public void StartShowsAskLoginWithTheLoggedOutMenu()
        {
            Program.Run("menu");

            var screen = Program.Screen();
            Assert.StartsWith("page AskLogin", screen);
            // Only the part from "menu:" on is checked, so page text can't satisfy the menu
            // asserts; without that marker Substring would throw.
            var menu = screen.Substring(screen.IndexOf("menu:"));
            Assert.Contains(Shown(TextResources.User_Login), menu);
            Assert.Contains(Shown(TextResources.User_Registeration), menu);
            Assert.DoesNotContain(Shown(TextResources.Logout), menu);
        }

        [Fact]
        public void TappedNotificationOpensTheNamedPage()
        {
            Program.Run("notify title=WaLoan body=Invitation page_name=SellaLor.Pages.GroupLoan.JoinGroup ZALMENIXLoanID=7");
            Assert.Contains("notification: WaLoan: Invitation", Program.Screen());

            Program.Run("open-notification");

            Assert.StartsWith("page JoinGroup", Program.Screen());
            // The ZALMENIXLoanID field of the notification data lands in App._MFILOAN_ID.
            Assert.Equal("7", App._MFILOAN_ID);

            // logged in, on the home page: the page opens over the home
            var phone = GroupAndRepaymentTests.Register("Aung").Phone;
            foreach (var command in new[] { "menu User login", "type PhoneNo2 " + phone, "tap BtnContinue", "type Passcode 123456", "tap btnContinue" })
            {
                Program.Run(command);
            }
            Assert.StartsWith("page LoanType", Program.Screen());
            Program.Run("notify title=WaLoan body=Invitation page_name=SellaLor.Pages.GroupLoan.JoinGroup");
            Program.Run("open-notification");
            Assert.StartsWith("page JoinGroup", Program.Screen());

            // a message with data only still reaches the app
            Program.Run("notify page_name=SellaLor.Pages.GroupLoan.JoinGroup ZALMENIXLoanID=9");
            Assert.Equal("9", App._MFILOAN_ID);
        }

        [Fact]
        public void PushTokenReachesTheApp()
        {
            Assert.Contains("Refreshed token: " + FirebaseInstanceId.Instance.Token, log.ToString());
            Assert.Equal(FirebaseInstanceId.Instance.Token, App._NOTI_TOKEN);

            // A later token refresh replaces the token App holds.
            FirebaseInstanceId.Refresh("refreshed-token");

            Assert.Equal("refreshed-token", App._NOTI_TOKEN);
        }

        [Fact]
        public void PhoneCheckReadsTheDeviceIdentifier()
        {
            Environment.SetEnvironmentVariable("ANDROID_IMEI", "490154203237518");
            Environment.SetEnvironmentVariable("ANDROID_IMEI2", "490154203237526");
            Environment.SetEnvironmentVariable("ANDROID_SERIAL", "SERIAL1");

            Program.Run("tap btnLogin");

            Assert.StartsWith("page ZALMENIXPhoneCheck", Program.Screen());
            // Both IMEIs and the serial are joined with hyphens, in that order.
            Assert.Equal("490154203237518-490154203237526-SERIAL1", App._DEVICE_ID);
        }

        static void Show(params View[] views)
        {
            var layout = new StackLayout();
            foreach (var view in views)
            {
                layout.Children.Add(view);
            }
            // The push runs on the UI loop and assumes the main page is a RootPage.
            UiLoop.Run(() => ((RootPage)Application.Current.MainPage).CurrentPage.Navigation.PushAsync(new ContentPage { Content = layout }));
            // Waiting for idle means the renderers exist before the test reads them.
            UiLoop.WaitIdle();
        }

        [Fact]
        public void FormattedNumberEntryShowsThousandsSeparators()
        {
            var entry = new FormattedNumberEntry { StyleId = "amount" };
            Show(entry);

            Program.Run("type amount 1234567");

            // Typing 1234567 shows "1,234,567" in both the Forms entry and its native control.
            Assert.Equal("1,234,567", entry.Text);
            Assert.Equal("1,234,567", ((EntryRenderer)Platform.GetRenderer(entry)).Control.Text);
        }

        [Fact]
        public void LabelRenderersApplyLinesAndUnderlineAndBackAtTheRootShowsTheToast()
        {
            var about = new MultiLineLabel { Text = "About", Lines = 4 };
            var link = new HyperlinkLabel { Text = "https://website.example/", IsUnderline = "True" };
            Show(about, link);

            Assert.Equal(4, ((LabelRenderer)Platform.GetRenderer(about)).Control.Lines);
            Assert.True(((LabelRenderer)Platform.GetRenderer(link)).Control.PaintFlags.HasFlag(PaintFlags.UnderlineText));

            Program.Run("back");
            // The first back popped the test page; this one, at the root, only shows the exit
            // toast.
            Program.Run("back");
            Assert.Contains("toast: Press again to exit", Program.Screen());
            Program.Run("back");
            // A third back exits the app, leaving no top activity.
            Assert.Null(ActivityTask.Top);
        }
    }
}
