/*
 * Exercises loan plans on the device: searching by amount and income, the plan page with a chosen
 * period, the repayment calculator, the home tiles and institution lists, and applying without
 * being logged in. Each test starts a fresh app as the other device tests do, and Run plays
 * commands in order and returns the final screen text.
 */
using Xunit;

namespace SellaLor.Tests
{
    // Jobs P1–P5 and P8: loan plans searched, read, calculated, browsed and applied for, as the device does it.
    [Collection("Device")]
    public class LoanPlanTests : IDisposable, IClassFixture<ServerFixture>
    {
        public LoanPlanTests(ServerFixture server)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            App._DB = null;
            Program.Start();
        }

        public void Dispose()
        {
            Program.Stop();
        }

        static string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Program.Run(command);
            }
            return Program.Screen();
        }

        static void ChooseFirstStaffPlan()
        {
            // Searches for 500,000 with an income of 2,000,000 and opens the first result, the
            // plan the detail tests use.
            Run("menu Loan search", "type loan_amount 500000", "type income_amount 2000000", "tap btnSearch", "item loanlist 0");
        }

        [Fact]
        public void SearchListsThePlansThatFitAmountAndIncome()
        {
            var screen = Run("menu Loan search", "type loan_amount 500000", "type income_amount 2000000", "tap btnSearch");

            Assert.StartsWith("page SearchLoanPlanResult", screen);
            Assert.Contains("Shwe Yaung MFI", screen);
            Assert.Contains("Ayeyar Finance", screen);
        }

        [Fact]
        public void SearchWithoutMatchSaysSo()
        {
            // Without an income the search finds nothing: an alert shows and the search page stays
            // open.
            var screen = Run("menu Loan search", "type loan_amount 500000", "tap btnSearch");

            Assert.Contains("alert: ", screen);
            Assert.StartsWith("page SearchLoanPlanList", screen);
        }

        [Fact]
        public void PlanDetailTakesTheChosenPeriod()
        {
            ChooseFirstStaffPlan();

            var screen = Run("tap 12 months");

            Assert.StartsWith("page ZALMENIXLoanRule", screen);
            Assert.Contains("Label lblMaturity: 12 months", screen);
            // The range is shown with thousands grouped by commas.
            Assert.Contains("Label lblAmount: From 300,000 up to 3,000,000 kyats", screen);
        }

        [Fact]
        public void CalculatorShowsTheScheduleAndItsTotals()
        {
            ChooseFirstStaffPlan();

            var screen = Run("tap 12 months", "tap Calculator1", "type loan_amount 600000", "tap btnCalculate");

            Assert.StartsWith("page ZALMENIXCheckLoanPlan", screen);
            // Only the text from the Total label onward is searched, so the schedule rows above it
            // cannot match; 600,000 borrowed totals 780,000.
            var totals = screen.Substring(screen.IndexOf("Label: Total"));
            Assert.Contains("Label: 600,000", totals);
            Assert.Contains("Label: 780,000", totals);
        }

        [Fact]
        public void LoanTypeTileOpensThePlanOfThatType()
        {
            // Uses the GroupAndRepaymentTests helper, which registers the customer over the API
            // before logging in on the device.
            GroupAndRepaymentTests.LogIn("Aung Aung");
            var screen = Run("tap Kyo Htoke");

            Assert.StartsWith("page ZALMENIXLoanRule \"Kyo Htoke Salary Advance\"", screen);
        }

        [Fact]
        public void CategoryListsLeadToTheInstitutionAndThePlan()
        {
            GroupAndRepaymentTests.LogIn("Aung Aung");
            var screen = Run("tap Choose an institution", "tap See All (2)", "tap Ayeyar Finance");

            Assert.StartsWith("page ZALMENIXDetail_About", screen);
            Assert.Contains("Ayeyar Finance serves SMEs", screen);
            // Tapping that image puts a call line with the institution's number on the screen.
            Assert.Contains("call: 09421000011", Run("tap Fill_179.png"));

            // the cards of the categories themselves: an institution, a plan
            Assert.Contains("Ayeyar Finance serves SMEs", Run("back", "back", "tap Ayeyar Finance"));
            screen = Run("back", "tap Choose loan type#2", "tap Salary Staff Loan");
            Assert.StartsWith("page ZALMENIXLoanRule \"Salary Staff Loan\"", screen);
        }

        [Fact]
        public void ApplyingWithoutLoginAsksForTheAccount()
        {
            ChooseFirstStaffPlan();

            // No one is logged in, so Apply asks for an account, and Yes leads to the phone check.
            var screen = Run("tap 12 months", "tap Apply1");

            Assert.Contains("alert: ", screen);
            Assert.StartsWith("page ZALMENIXPhoneCheck", Run("answer Yes"));
        }
    }
}
