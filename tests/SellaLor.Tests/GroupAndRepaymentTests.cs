/*
 * Drives the mobile app through its group, pending-list and repayment screens with text commands,
 * and checks the text of the rendered screen. The customers, groups, plans and loans each test
 * needs are seeded straight through the shared server's HTTP API. Each test gets a fresh instance:
 * the constructor points XDG_DATA_HOME at a new temp directory and starts the program, and Dispose
 * stops it. The helpers build on each other: Register makes a customer by API, LogIn also signs
 * that customer in on the device, Group and GroupWithPlan build groups on top of them, and Loan
 * and ApprovedLoan build applications. Run feeds commands to Program and returns only the screen
 * after the last one.
 */
using Newtonsoft.Json.Linq;
using SellaLor.Util;
using Xunit;

namespace SellaLor.Tests
{
    // Jobs G1–G10 and R1–R5: loan groups, the pending list and repayments, as the device does them.
    [Collection("Device")]
    public class GroupAndRepaymentTests : IDisposable, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts its own program while
        /// one ServerFixture is shared across the class.
        /// </summary>
        public GroupAndRepaymentTests(ServerFixture server)
        {
            // Gives each test its own empty XDG data directory; it is set before Program.Start so
            // the start already sees it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // Set to null before Program.Start, together with the new data directory above.
            App._DB = null;
            Program.Start();
        }

        public void Dispose()
        {
            // Runs after each test, pairing with the Program.Start in the constructor.
            Program.Stop();
        }

        // A registered customer: the phone as typed after "09", and the session the registration opened.
        internal sealed record Customer(string Phone, string Token);

        /// <summary>
        /// Sends body as JSON to the API and parses the reply as a JObject; when who is given, its
        /// token goes in the bearer header.
        /// </summary>
        static JObject Post(string path, object body, Customer who = null)
        {
            using var client = new HttpClient();
            // FromObject turns an anonymous object's property names into JSON keys; StringContent
            // keeps its default content type.
            var request = new HttpRequestMessage(HttpMethod.Post, Rest_API_CONSTANT.API_URL + path) { Content = new StringContent(JObject.FromObject(body).ToString()) };
            // With no customer the header is just "Bearer ", since concatenating null adds
            // nothing; TryAddWithoutValidation skips header format checks.
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + who?.Token);
            // Blocks on the synchronous Send and on Result, and reads the body whatever the status
            // code; a reply that isn't a JSON object makes Parse throw.
            return JObject.Parse(client.Send(request).Content.ReadAsStringAsync().Result);
        }

        internal static Customer Register(string name)
        {
            // Makes a nine-digit number starting with 7, e.g. "712345678"; Next excludes its upper
            // bound, so the eight random digits run from 10000000 to 99999998.
            var phone = "7" + Random.Shared.Next(10000000, 99999999);
            // The API takes the number with a 959 prefix, e.g. "959712345678", and the NRC is
            // built from the phone so both vary together; data carries the new CustomerID and
            // AccessToken.
            var data = Post("publicapi/ZALMENIXOneTimePassword/CheckPhoneRegisterWithoutOTP", new { phone = "959" + phone, nrc = "12/ABC(N)" + phone })["data"];
            // Completes that CustomerID with password 123456, the passcode LogIn later types.
            Post("publicapi/ZALMENIXOneTimePassword/SaveCustomerWithoutOTP", new { CustomerId = (long)data["CustomerID"], Name = name, Password = "123456" });
            // The phone is kept without the prefix, the form the app's phone field and the invite
            // alert's "09-" expect.
            return new Customer(phone, (string)data["AccessToken"]);
        }

        internal static Customer LogIn(string name)
        {
            var who = Register(name);
            // Walks the device's login screens; the passcode matches the password Register saved.
            Run("tap btnLogin", "type PhoneNo2 " + who.Phone, "tap BtnContinue", "type Passcode 123456", "tap btnContinue");
            return who;
        }

        // A Staff loan group of institution 10 named "Bees <leader's phone>", led by the leader, the members joined.
        static JToken Group(Customer leader, params Customer[] members)
        {
            // gType 1 and mfiid 10 make the Staff loan group of institution 10, posted with the
            // leader's token; the reply nests the group under data.data, holding customer_groupid
            // and groupid.
            var group = Post("mobileapi/CustomerGroup/CreateGroup", new { gType = 1, customer_group_name = "Bees " + leader.Phone, passcode = "246810", mfiid = 10 }, leader)["data"]["data"];
            foreach (var member in members)
            {
                // Each join is posted with that member's own token, using the passcode the group
                // was created with.
                Post("mobileapi/CustomerGroup/JoinGroup", new { customer_groupid = (long)group["customer_groupid"], passcode = "246810" }, member);
            }
            // This is the creation reply, so it does not reflect the members joined afterwards.
            return group;
        }

        // An image for the camera: the app's logo.
        static string Photo()
        {
            return Path.Combine(ServerFixture.Root, "002_SellaLorAndroid", "Resources", "drawable", "logo.png");
        }

        static string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Program.Run(command);
            }
            // Only the screen after the last command is returned, so assertions see the final
            // state.
            return Program.Screen();
        }

        [Fact]
        public void GroupListShowsEachMembershipWithItsRole()
        {
            var leader = Register("Mya Mya");
            // The leader is only registered while the member is logged in, so the list shows the
            // group from the member's side.
            var member = LogIn("Aung Aung");
            var group = Group(leader, member);

            var screen = Run("menu Your groups");

            Assert.StartsWith("page GroupList", screen);
            // The role label sits on the line after the name, indented by six spaces in the screen
            // dump.
            Assert.Contains($"Label: {group["customer_group_name"]}\n      Label: (Member)", screen);
            Assert.Contains("Label: " + group["groupid"], screen);
            // A member's row offers this button, while a leader's row offers Choose loan, as the
            // next test checks.
            Assert.Contains("Button: Apply for a loan", screen);
        }

        [Fact]
        public void CreatedGroupIsListedWithTheLeader()
        {
            // The name follows the Group helper's pattern, though here the group is created
            // through the app.
            var name = "Bees " + LogIn("Mya Mya").Phone;

            // The second tap on btnCreateGroup submits the form, and answer Yes confirms it.
            var screen = Run("menu Your groups", "tap btnCreateGroup", "type groupname " + name, "type passcode 246810", "pick pickerGroupType Staff loan", "tap btnCreateGroup", "answer Yes");
            // The server assigns the group ID, so the pattern accepts any digits.
            Assert.Matches($@"alert: WaLoan: You: '{name}' - you have created this group\. Its group ID is '\d+' - note it and the passcode to invite members\. \[OK\]", screen);

            screen = Run("answer OK");
            Assert.StartsWith("page GroupList", screen);
            Assert.Contains($"Label: {name}\n      Label: (Leader)", screen);
            Assert.Contains("Button: Choose loan", screen);
        }

        [Fact]
        public void MemberJoinsByGroupIdAndPasscode()
        {
            // The group belongs to another customer, so the one logged in on the device starts
            // outside it.
            var group = Group(Register("Mya Mya"));
            LogIn("Aung Aung");

            var screen = Run("menu Your groups", "tap btnJoinGroup", "type group_id " + group["groupid"], "tap Search");
            Assert.Contains("Label: " + group["customer_group_name"], screen);

            // telCheckbox is the agreement; without it Join Group stops with an alert, as the next
            // test shows.
            screen = Run("type passcode 246810", "check telCheckbox on", "tap Join Group", "answer Yes");
            Assert.Contains($"alert: WaLoan: You: '{group["customer_group_name"]}' - you have joined this group as a member. [OK]", screen);
            Assert.Contains("Label: (Member)", Run("answer OK"));
        }

        [Fact]
        public void WrongPasscodeOrNoAgreementKeepsTheCustomerOut()
        {
            var group = Group(Register("Mya Mya"));
            LogIn("Aung Aung");

            // The wrong passcode 135790 is typed, but the unchecked agreement stops the join
            // first, so only the agreement alert appears.
            var screen = Run("menu Your groups", "tap btnJoinGroup", "type group_id " + group["groupid"], "tap Search", "type passcode 135790", "tap Join Group");
            Assert.Contains("alert: WaLoan: I agree the terms and conditions of this group.", screen);

            // the passcode is the server's to check: the institution's townships are asked first
            screen = Run("answer OK", "check telCheckbox on", "tap Join Group", "answer Yes");
            // The rejection shows as a label on the page, not as an alert.
            Assert.Contains("Label: Wrong password.", screen);
            // Going back shows the group list, which still lacks the group.
            Assert.DoesNotContain((string)group["customer_group_name"], Run("back"));
        }

        [Fact]
        public void LeaderSavesTheGroupPhoto()
        {
            // The logged-in customer leads the group, so the Group photo button is theirs.
            Group(LogIn("Mya Mya"));

            var screen = Run("menu Your groups", "tap Group photo", "camera " + Photo(), "tap groupPhoto", "tap saveGroupPhoto");

            // Once the photo is set, the image is shown as coming from a stream.
            Assert.Contains("Image groupPhoto: (stream)", screen);
            Assert.Contains("alert: Waloan: The group photo has been saved.", screen);
        }

        [Fact]
        public void LeaderRemovesAMemberAndDeletesTheGroup()
        {
            // Only the leader is on the device; Aung Aung is joined by API.
            var group = Group(LogIn("Mya Mya"), Register("Aung Aung"));

            var screen = Run("menu Your groups", "tap Members");
            Assert.Contains("Label: Aung Aung", screen);

            // Index 1 is the second row of the members list, and the swipe exposes remove_user for
            // it.
            screen = Run("swipe ItemsListView 1", "tap remove_user", "answer Yes");
            Assert.Contains("alert: WaLoan: The member has been removed.", screen);
            Assert.DoesNotContain("Label: Aung Aung", screen);

            // The second Yes and OK pair confirms the deletion and closes its alert.
            screen = Run("answer OK", "tap btnDelete", "answer Yes", "answer OK");
            Assert.DoesNotContain((string)group["customer_group_name"], Run("menu Your groups"));
        }

        [Fact]
        public void LeaderInvitesARegisteredCustomer()
        {
            Group(LogIn("Mya Mya"));
            // Registered but not joined, so the invitation goes to someone outside the group.
            var guest = Register("Hla Hla");

            var screen = Run("menu Your groups", "tap Members", "tap btnInvite", "type InvitePhone " + guest.Phone, "tap BtnInviteGroup");
            // The alert puts 09- in front of the phone as typed.
            Assert.Contains($"alert: WaLoan: Do you want to invite '09-{guest.Phone}' to the group? [Yes] [No]", screen);

            Assert.Contains("alert: WaLoan: The invitation has been sent.", Run("answer Yes"));
        }

        [Fact]
        public void LeaderChoosesThePlanOfTheGroup()
        {
            var group = Group(LogIn("Mya Mya"));

            var screen = Run("menu Your groups", "tap Choose loan", "item loanlist 0", "tap 6 months", "tap Apply1");
            // With the leader alone the group has one member, below the plan's minimum of 2, so
            // the choice is refused; the double space matches the app's text.
            Assert.Contains("alert: WaLoan: This loan plan is for groups of 2 members and  up to 5 members. [OK]", screen);

            // A second customer joins by API, giving 2 members, within the range of 2 to 5.
            Post("mobileapi/CustomerGroup/JoinGroup", new { customer_groupid = (long)group["customer_groupid"], passcode = "246810" }, Register("Aung Aung"));
            // The two backs return to the group list before the plan is chosen again.
            screen = Run("answer OK", "back", "back", "tap Choose loan", "item loanlist 0", "tap 6 months", "tap Apply1");
            Assert.Contains("alert: WaLoan: Staff Group Loan - are you sure you want to choose it as the loan plan for your group? [Yes] [No]", screen);

            screen = Run("answer Yes");
            Assert.Contains("alert: WaLoan: You have chosen 'Staff Group Loan' as the loan plan of your group. [OK]", screen);

            screen = Run("answer OK");
            Assert.StartsWith("page GroupList", screen);
            Assert.Contains("Label: Staff Group Loan", screen);
        }

        // The member logged in, in a group whose leader chose the Staff Group Loan for six months.
        static JToken GroupWithPlan()
        {
            var leader = Register("Mya Mya");
            var group = Group(leader, LogIn("Aung Aung"));
            // Option 103 with maturity 6 is the six-month Staff Group Loan, chosen with the
            // leader's token.
            Post("mobileapi/CustomerGroup/ChooseLoanPlan", new { groupid = group["groupid"], optionid = 103, maturity = 6 }, leader);
            return group;
        }

        [Fact]
        public void MemberAppliesWithThePlanTheLeaderChoseAndAnotherMemberAsGuarantor()
        {
            GroupWithPlan();

            var screen = Run("menu Your groups", "tap Apply for a loan");
            // The apply button opens the rule page of the plan the leader chose, not a list of
            // plans.
            Assert.StartsWith("page ZALMENIXLoanRule \"Staff Group Loan\"", screen);
            Assert.Contains("Button Apply1: Apply", screen);

            Assert.StartsWith("page EligibilityForm", LoanApplicationTests.Eligible(3));
            LoanApplicationTests.Details();
            // For a group loan, the form flow after the company step reaches the guarantor choice.
            screen = LoanApplicationTests.Company();
            Assert.StartsWith("page GuarantorMemberPage", screen);
            // One guarantor is needed, and the leader is the only other member.
            Assert.Contains("Label GuarantorCountText: Choose (1) guarantor(s) from the members below.", screen);

            // Tapping the leader's name ticks her box, after which lblNext moves on to the family
            // details.
            screen = Run("tap Mya Mya");
            Assert.Contains("RadCheckBox checkBox: on", screen);
            Assert.StartsWith("page FamilyMemberInfoPage", Run("tap lblNext"));
        }

        [Fact]
        public void GroupDetailSummarisesTheGroup()
        {
            var group = GroupWithPlan();

            var screen = Run("menu Your groups", "item ItemsListView 0");

            Assert.StartsWith("page GroupDetail", screen);
            Assert.Contains("Label lblGroupID: " + group["groupid"], screen);
            // Counts the leader and the one member.
            Assert.Contains("Label lblMember: 2", screen);
            Assert.Contains("You can now apply Staff Group Loan.", screen);
        }

        // The customer logged in with a Staff Loan of 600,000 for twelve months applied for; its loan ID.
        static string Loan()
        {
            var me = LogIn("Aung Aung");
            // Option 101 applied for 600,000 over 12 months.
            var loan = new { LoanInfo = new { optionId = 101, ApplyAmount = 600000 }, UserInfo = new { Period = 12 } };
            // The application is wrapped in FinalObject, and the reply gives its ZALMENIXLoanID
            // under data.
            return (string)Post("mobileapi/LoanApplication/SaveCustomerApplyLoanForDynamic", new { FinalObject = loan }, me)["data"]["ZALMENIXLoanID"];
        }

        static string ApprovedLoan()
        {
            var loan = Loan();
            // Sent without a token; status 1 gives the loan the repayment schedule the Repayment
            // tests read.
            Post("admin/SetLoanStatus", new { ZALMENIXLoanID = loan, status = 1 });
            return loan;
        }

        [Fact]
        public void PendingListShowsTheApplicationUnderItsStatusTab()
        {
            var loan = Loan();

            var screen = Run("menu Pending list");
            Assert.StartsWith("page ZALMENIXPendingList1 \"Pending list\"", screen);
            Assert.Contains("Label: " + loan, screen);
            // stut1 carries the application's status on its row.
            Assert.Contains("Label stut1: Pending", screen);

            // The approve tab lists approved loans, and the only loan is still pending, so the tab
            // is empty.
            screen = Run("tap approve");
            Assert.StartsWith("page ZALMENIXPendingList1 \"Approved list\"", screen);
            Assert.Contains("Label Record: There are no applications.", screen);
        }

        [Fact]
        public void CancelledApplicationLeavesThePendingList()
        {
            var loan = Loan();

            var screen = Run("menu Pending list", "item ItemsListView 0");
            Assert.StartsWith("page ZALMENIXPendingDetail", screen);
            Assert.Contains("Label: Your application is waiting to be processed.", screen);
            // The 600000 applied for, shown with thousands separators and Ks.
            Assert.Contains("Label: 600,000 Ks", screen);

            Assert.Contains("alert: WaLoan: The loan application has been cancelled.", Run("tap Cancel loan", "answer Yes"));
            // The screen after the alert no longer carries the loan ID.
            Assert.DoesNotContain(loan, Run("answer OK"));
        }

        [Fact]
        public void RequestedDocumentIsSentFromTheLoanDetail()
        {
            var loan = Loan();
            // Sent without a token; the message is what the detail page then shows.
            Post("admin/RequestDocument", new { ZALMENIXLoanID = loan, title = "Payslip", message = "Send your payslip" });

            var screen = Run("menu Pending list", "item ItemsListView 0", "tap btnView");
            Assert.StartsWith("page AdditionalInfoPage", screen);
            Assert.Contains("Label: Send your payslip", screen);

            // This mode shows the title and description fields, and Add to list puts the entry on
            // the page before Submit sends it.
            screen = Run("pick pickerAdditional Title and description", "type txtTitleText Payslip May", "type txtTitleDescription Salary 900000", "tap Add to list");
            Assert.Contains("Label: Payslip May", screen);
            Assert.Contains("alert: WaLoan: The additional information has been sent.", Run("tap Submit", "answer Yes"));
        }

        [Fact]
        public void RepaymentScheduleShowsTotalsAndInstalments()
        {
            ApprovedLoan();

            var screen = Run("menu Repayment", "item ItemsListView 0");
            Assert.StartsWith("page CashRepaymentList", screen);
            // Twelve instalments of 65,000 add up to 780,000, which is 180,000 over the 600,000
            // applied for.
            Assert.Contains("Label txtTotalAmount: 780,000", screen);
            Assert.Contains("Label txtPaidAmount: -", screen);
            // Rows are numbered from 0, so item 11 is the twelfth instalment.
            Assert.Contains("item 11:", screen);
            // The button counts the next instalment to pay, starting at 1.
            Assert.Contains("Button btnDoRepayment: ( 1 ) Repayment", screen);

            screen = Run("item ItemsListView 0");
            Assert.Contains("page RepaymentDetailPopupPage", screen);
            Assert.Contains("Label: Repayment amount : 65,000", screen);
        }

        [Fact]
        public void ReportedPaymentCountsTowardsTheLoan()
        {
            ApprovedLoan();

            // Chooses bank transfer and a payment service before the transaction details are
            // entered.
            Run("menu Repayment", "item ItemsListView 0", "tap btnDoRepayment", "tap banktransfer_purple.png", "pick pickerPaymentService KBZ Bank");
            var screen = Run("type txtPaidTransactionID TX778899", "camera " + Photo(), "tap Take photo", "tap Send", "answer Yes");
            Assert.Contains("alert: WaLoan: Sent successfully.", screen);

            screen = Run("answer OK");
            // After one instalment, 65,000 is paid and 780,000 − 65,000 = 715,000 is still owed.
            Assert.Contains("Label txtPaidAmount: 65,000", screen);
            Assert.Contains("Label txtOweAmount: 715,000", screen);
            // The button moves on to the second instalment.
            Assert.Contains("Button btnDoRepayment: ( 2 ) Repayment", screen);
        }
    }
}
