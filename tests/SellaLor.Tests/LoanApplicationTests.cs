using Xunit;

namespace SellaLor.Tests
{
    // Jobs L1–L11: a logged-in customer applies for a loan through the pages the server lists for the plan, as the device does it.
    [Collection("Device")]
    public class LoanApplicationTests : IDisposable, IClassFixture<ServerFixture>
    {
        static int customers;
        readonly string photo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.png");

        public LoanApplicationTests(ServerFixture server)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            App._DB = null;
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            Program.Start();
        }

        public void Dispose()
        {
            Program.Stop();
        }

        // "photo NAME": the camera gets the photo, then NAME is tapped.
        string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                if (command.StartsWith("photo "))
                {
                    Program.Run("camera " + photo);
                }
                Program.Run(command.StartsWith("photo ") ? "tap " + command.Substring(6) : command);
            }
            return Program.Screen();
        }

        // A new customer registers and logs in, chooses the plan of the tile and period, and answers the eligibility questions with Yes.
        string Apply(string tile, string period, int questions)
        {
            string phone = "9" + (700000000 + Interlocked.Increment(ref customers));
            Run("tap btnRegister", "photo imgUserPhoto", "type txtUserName Aung Aung", "pick pickerNrcState 12", "pick pickerNrcTownship 0", "pick pickerNrcStatus 0",
                "type txtNrcNo 1" + phone.Substring(5), "type txtUserPhone " + phone, "type txtPasscode 123456", "type txtRePasscode 123456", "tap BtnContinue", "answer OK",
                "tap btnLogin", "type PhoneNo2 " + phone, "tap BtnContinue", "type Passcode 123456", "tap btnContinue", "tap " + tile, "tap " + period, "tap Apply1", "answer Yes");
            for (int i = 0; i < questions; i++)
            {
                Run("pick No of [Yes, No] Yes");
            }
            return Run("tap btnEligibility");
        }

        string Applicant()
        {
            return Run("answer OK", "type txtFatherName U Ba", "pick pickerMaritalStatus Single", "type txtEmail aung@example.com", "date dpkDateOfBirth 1990-01-01",
                "pick pickerHighestEducation Graduate", "pick pickerState Yangon", "pick pickerTownship Bahan", "type txtAddress No 1 Road", "photo imgHouseHoldPhoto", "tap lblNext");
        }

        string StaffApplicant()
        {
            Apply("Staff Loan", "6 months", 3);
            Applicant();
            return Run("photo imgFrontNrcPhoto", "photo imgBackNrcPhoto", "photo imgSelcaNrcPhoto", "pick pickerHouseOwned 0", "pick pickerHouseType 0", "tap btnPreview");
        }

        [Fact]
        public void L1_EligibilityAnsweredYesAsksToConfirmThePhone()
        {
            var screen = Apply("Staff Loan", "6 months", 3);

            Assert.StartsWith("page EligibilityForm", screen);
            Assert.Contains("alert: WaLoan: We have sent a one-time password to your phone.XXXXXXX", screen);
        }

        [Fact]
        public void L2_PersonalDetailsLeadToTheNrcPage()
        {
            Apply("Staff Loan", "6 months", 3);

            var screen = Applicant();

            Assert.StartsWith("page UserBasicInformation2", screen);
            Assert.Contains("Label txtNIRC: 13/", screen);
        }

        [Fact]
        public void L3_NrcPhotosAndHomeLeadToTheStaffLoanPage()
        {
            Assert.StartsWith("page LoanApplyForm", StaffApplicant());
        }

        [Fact]
        public void L4_ListedCompanyLeadsToTheGuarantor()
        {
            StaffApplicant();

            var screen = Run("type txtCompanyName Yang", "item txtCompanyName 0", "type txtEnrollNo 1234", "date txtDateOfJoin 2020-01-01", "type txtSalary 500000",
                "type txtCurrentDesignation Clerk", "pick pickerState Yangon", "pick pickerTownship Bahan", "type txtCompanyAddress Hlaing Tharyar",
                "photo CameraBtn.png", "photo CameraBtn.png", "tap btnNext1");

            Assert.StartsWith("page LoanApplyGuarantor", screen);
        }
    }
}
