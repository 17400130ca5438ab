/*
 * Tests the account, settings and logged-in home by sending the app the same text commands a
 * user's actions would and checking the screen text that Program.Screen returns, against the
 * server that ServerFixture provides. The constructor gives each test an empty data directory and
 * a fresh app start, and Dispose puts back the static state some tests change. Register, LogIn and
 * TypeCode build the command sequences the tests share. A shared counter gives every registration
 * a distinct phone and NRC number. Post reaches the server's API directly with the header the app
 * stored after login.
 */
using System.Text;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using Xunit;

namespace SellaLor.Tests
{
    // Jobs A2–A13: the account, its settings and the logged-in home, used on the device as its user does, against the server.
    [Collection("Device")]
    public class AccountTests : IDisposable, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Static, so the count carries across the instances xUnit creates for each test;
        /// Interlocked keeps it unique, e.g. the first Register gets n = 1, phone "9200001" and NRC
        /// number 100001.
        /// </summary>
        static int users;
        readonly ServerFixture server;

        public AccountTests(ServerFixture server)
        {
            this.server = server;
            // A new temporary XDG_DATA_HOME, with App._DB cleared before Program.Start, keeps data
            // from an earlier test out of this one.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            App._DB = null;
            Program.Start();
        }

        public void Dispose()
        {
            // Network and store version are static, and WithoutInternetThePageSaysSo and
            // NewerStoreVersionOffersTheUpdate change them, so both are reset before the next test
            // starts.
            Program.Run("network on");
            LatestVersionImplementation.StoreVersion = null;
            Program.Stop();
        }

        /// <summary>
        /// Only the screen after the last command is returned, so a call whose alert is asserted
        /// must end with the command that raises it.
        /// </summary>
        static string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Program.Run(command);
            }
            return Program.Screen();
        }

        // Registers a new customer with password 111111 on the Register page; returns the phone number as typed (9xxxxxx).
        static string Register(string name = "Aung")
        {
            // The "92" prefix plus five digits gives seven-digit numbers, and
            // PhoneChangeMovesTheLoginToTheNewNumber draws from the same counter with "93", so the
            // two kinds never collide.
            int n = Interlocked.Increment(ref users);
            string phone = "92" + n.ToString("D5"), photo = Path.Combine(ServerFixture.Root, "002_SellaLorAndroid", "Resources", "drawable", "logo.png");
            // The camera command supplies the photo before imgUserPhoto is tapped, and the NRC
            // number 100000 + n differs for each registration like the phone.
            var screen = Run("tap btnRegister", "camera " + photo, "tap imgUserPhoto", "type txtUserName " + name, "pick pickerNrcState 11",
                "pick pickerNrcTownship 0", "pick pickerNrcStatus 0", "type txtNrcNo " + (100000 + n), "type txtUserPhone " + phone,
                "type txtPasscode 111111", "type txtRePasscode 111111", "tap BtnContinue");
            Assert.Contains("alert: WaLoan: Saved successfully.", screen);
            // The success alert has to be answered before the page takes further commands.
            Run("answer OK");
            return phone;
        }

        static string LogIn(string phone, string password = "111111")
        {
            // Login has two steps, phone then passcode, and the two continue buttons differ in
            // case (BtnContinue, btnContinue), as the page ids do.
            return Run("tap btnLogin", "type PhoneNo2 " + phone, "tap BtnContinue", "type Passcode " + password, "tap btnContinue");
        }

        // The six boxes of the one-time password page filled with the code the server sent by SMS.
        string[] TypeCode(string phone)
        {
            // The server keys codes by the number with the 959 prefix; each of OTP1 to OTP6 gets
            // one character, so a code "482913" types 4 into OTP1 through 3 into OTP6, then apply
            // submits.
            var code = server.LastCode("959" + phone);
            return Enumerable.Range(1, 6).Select(i => $"type OTP{i} {code[i - 1]}").Append("tap apply").ToArray();
        }

        [Fact]
        public void RegisterSavesTheCustomer()
        {
            var phone = Register();

            // Reaching the password page shows the login flow knows the new number.
            Assert.StartsWith("page AskLogin", Program.Screen());
            Assert.StartsWith("page PasswordRequest", Run("tap btnLogin", "type PhoneNo2 " + phone, "tap BtnContinue"));
        }

        [Fact]
        public void LogInOpensTheHomeWithTheLoggedInMenu()
        {
            var screen = LogIn(Register());

            Assert.StartsWith("page LoanType", screen);
            Assert.Contains("Log out", Run("menu"));
        }

        [Fact]
        public void ForgottenPasswordIsResetWithTheSmsCode()
        {
            var phone = Register();

            Assert.Contains("alert: WaLoan: The SMS message has been sent.", Run("tap btnRequestPasword", "type PhoneNo2 " + phone, "tap BtnContinue"));
            Assert.StartsWith("page ZALMENIXOneTimePage", Run("answer Continue"));
            Assert.StartsWith("page RequestPasswordPage", Run(TypeCode(phone)));
            // passwords that differ save nothing, and the code still has to be followed by a new password
            Assert.Contains(TextResources.PassNoMatch, Run("type txtPasscode 222222", "type txtRePasscode 333333", "tap changePwd"));
            Run("answer OK");
            // After the mismatch the forgetpass setting still reads "Yes": the reset is pending
            // until matching passwords are saved.
            Assert.Equal("Yes", GlobalFunction.ReadAppSetting("forgetpass"));
            Assert.Contains("Saved successfully.", Run("type txtPasscode 222222", "type txtRePasscode 222222", "tap changePwd"));
            Run("answer OK");

            Assert.StartsWith("page LoanType", LogIn(phone, "222222"));
        }

        [Fact]
        public void PhoneChangeMovesTheLoginToTheNewNumber()
        {
            LogIn(Register());
            // A fresh "93" number from the shared counter, so no earlier registration holds it.
            var phone = "93" + Interlocked.Increment(ref users).ToString("D5");

            Assert.Contains("alert: WaLoan: The SMS message has been sent.", Run("tap SettingPage", "tap btnPhoneChange", "type PhoneNo2 " + phone, "tap BtnContinue"));
            Run("answer Continue");
            Assert.StartsWith("page LoanType", Run(TypeCode(phone)));
            // Logging out and in again with the new number shows the change reached the server.
            Run("menu Log out", "answer Yes");

            Assert.StartsWith("page LoanType", LogIn(phone));
        }

        [Fact]
        public void LogOutReturnsToTheLoggedOutMenu()
        {
            LogIn(Register());

            Assert.Contains("alert: Warning: Do you want to log out? [Yes] [No]", Run("menu Log out"));
            var screen = Run("answer Yes", "menu");

            Assert.StartsWith("page AskLogin", screen);
            Assert.Contains("User login", screen);
            Assert.DoesNotContain("Log out", screen);
        }

        [Fact]
        public void ProfileShowsAndSavesTheCustomer()
        {
            LogIn(Register());

            var screen = Run("tap SettingPage", "tap btnProfile");
            Assert.Contains("Entry txtUserName: Aung", screen);
            Assert.Contains("Entry txtNrcNo: ", screen);
            Run("type txtUserName Aung Kyaw", "tap BtnContinue");
            // Saving the profile asks for the password as a second step before the update alert
            // appears.
            Assert.Contains("alert: WaLoan: Update user profile", Run("type txtPasscode 111111", "tap changePwd"));

            Assert.Contains("Entry txtUserName: Aung Kyaw", Run("answer OK", "menu User profile"));
        }

        [Fact]
        public void NotificationListShowsTheInvitationAndOpensTheGroup()
        {
            var invited = Register();
            LogIn(Register());
            // The second registration, now logged in, creates the group with the header the app
            // stored and invites the first number in its 959 form; the new group id is read from
            // data.data of the reply.
            string header = GlobalFunction.ReadAppSetting("Header");
            var group = Post("mobileapi/CustomerGroup/CreateGroup", new JObject { ["customer_group_name"] = "Ayeyar " + invited, ["passcode"] = "123456", ["gType"] = 1, ["mfiid"] = 10 }, header);
            Post("mobileapi/CustomerGroup/InviteGroup", new JObject { ["customer_groupid"] = group["data"]["data"]["customer_groupid"], ["invite_phoneno"] = "959" + invited }, header);
            Run("menu Log out", "answer Yes");
            LogIn(invited);

            var screen = Run("menu Notification list");
            Assert.StartsWith("page NotificationPage", screen);
            Assert.Contains("invites you to join the group", screen);

            // Opening the first list item leads from the invitation to the group's join page.
            Assert.StartsWith("page JoinGroup", Run("item ItemsListView 0"));
        }

        static JObject Post(string path, JObject body, string header)
        {
            // Blocks on Result with no status check; the body is parsed as JSON, and any reply
            // that isn't JSON throws.
            using var client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", header);
            var answer = client.PostAsync(Rest_API_CONSTANT.API_URL + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ZawgyiFontShowsMyanmarTextInZawgyi()
        {
            const string name = "အောင်မြင့်";
            LogIn(Register(name));

            Assert.Contains("Entry txtUserName: " + name, Run("tap SettingPage", "tap btnProfile"));
            // With SwitchFont off, the same name is expected in the form Converter.Uni2ZG gives
            // it.
            Run("menu Font setting", "check SwitchFont off");

            Assert.Contains("Entry txtUserName: " + Converter.Uni2ZG(name), Run("menu User profile"));
        }

        [Fact]
        public void TermsShowTheConditionsAndOpenTheWebsite()
        {
            // No login is needed for the terms page.
            var screen = Run("menu Terms and conditions");
            Assert.StartsWith("page TermsAndConditionsPage", screen);
            Assert.Contains("1. The information you give must be true and complete.", screen);

            Assert.Contains("opened: https://website.example/", Run("tap lblwebsite"));
        }

        [Fact]
        public void HomeHoldsTheLoanTabsAndTheSettings()
        {
            var screen = LogIn(Register());
            Assert.Contains("tabs: Choose loan type | Choose an institution", screen);

            screen = Run("tap SettingPage");
            Assert.StartsWith("page SettingPage", screen);
            Assert.Contains("Label: Version 1.0.8", screen);
            Assert.Contains("Button btnLogout: Log out", screen);

            Assert.StartsWith("page NotificationPage", Run("tap btnNoti"));

            // Leaves the notification page and goes back again before tapping btnLogout, which
            // then leads to the same logged-out menu as the menu entry does.
            screen = Run("back", "back", "tap btnLogout", "answer Yes", "menu");
            Assert.StartsWith("page AskLogin", screen);
            Assert.Contains("User login", screen);
            Assert.DoesNotContain("Log out", screen);
        }

        [Fact]
        public void WithoutInternetThePageSaysSo()
        {
            LogIn(Register());

            // The network goes off after login, so only opening the groups page meets the missing
            // connection.
            var screen = Run("network off", "menu Your groups");

            Assert.Contains("No Internet Connection...", screen);
            Assert.Contains("alert: WaLoan: Please check your Internet Connection!", screen);
        }

        [Fact]
        public void NewerStoreVersionOffersTheUpdate()
        {
            // Set before login, and newer than the 1.0.8 the settings page shows, so the update
            // alert appears on the home page.
            LatestVersionImplementation.StoreVersion = "1.0.9";

            var screen = LogIn(Register());

            Assert.StartsWith("page LoanType", screen);
            Assert.Contains($"alert: WaLoan: {TextResources.NewVersionAvaliable_Msg} [Yes] [No]", screen);
            Assert.Contains("opened: the app's store page", Run("answer Yes"));
        }
    }
}
