/*
 * Takes a new customer through the whole loan application on the device, page by page, for several
 * kinds of plan. Apply registers and logs in a customer whose phone comes from a shared counter,
 * opens the plan and answers eligibility. The helpers Details, Company, Guarantor, FamilyMember,
 * Confirm and EnterOtp each fill one stage and return the screen after it, so they have to run in
 * that order. Run expands photo commands into a camera load plus a tap, and EnterOtp reads the
 * code the server sent to the applicant from the ServerFixture.
 */
using SellaLor.Localization;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace SellaLor.Tests
{
    // Jobs L1–L11: a logged-in customer applies for a loan through the pages the server lists for the plan, as the device does it.
    [Collection("Device")]
    public class LoanApplicationTests : IDisposable, IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Shared by all instances; Interlocked.Increment gives each Apply a new value, so within a
        /// test run every registered phone and NRC number differs.
        /// </summary>
        static int customers;
        readonly ServerFixture server;
        /// <summary>
        /// Set by Apply and read by the assertions and by EnterOtp, which need the same phone.
        /// </summary>
        string phone;
        /// <summary>
        /// One temp image file for the whole class, written by the static constructor before any
        /// test uses it.
        /// </summary>
        static readonly string photo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.png");

        static LoanApplicationTests()
        {
            // The embedded bytes are written as a PNG file, and every photo command loads that
            // file into the camera.
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
        }

        public LoanApplicationTests(ServerFixture server)
        {
            this.server = server;
            // The same fresh start as the other device tests: a new data directory, App._DB
            // cleared, then Program.Start.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            App._DB = null;
            Program.Start();
        }

        public void Dispose()
        {
            Program.Stop();
        }

        // "photo NAME": the camera gets the photo, then NAME is tapped.
        internal static string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                if (command.StartsWith("photo "))
                {
                    Program.Run("camera " + photo);
                }
                // Substring(6) drops the six characters of "photo ", so "photo imgUserPhoto"
                // becomes a camera load of the image followed by "tap imgUserPhoto"; all other
                // commands pass through unchanged.
                Program.Run(command.StartsWith("photo ") ? "tap " + command.Substring(6) : command);
            }
            return Program.Screen();
        }

        // A new customer registers and logs in, goes to the plan and applies.
        string Apply(int questions, params string[] toPlan)
        {
            // With the counter at 1, the phone is 9700000001; its last five digits, 00001, with a
            // 1 in front give the NRC number 100001, so both come from one counter value.
            phone = "9" + (700000000 + Interlocked.Increment(ref customers));
            // Registration needs the user photo and the NRC picks; after its alert is dismissed,
            // the same phone and passcode log in.
            Run("tap btnRegister", "photo imgUserPhoto", "type txtUserName Aung Aung", "pick pickerNrcState 12", "pick pickerNrcTownship 0", "pick pickerNrcStatus 0",
                "type txtNrcNo 1" + phone.Substring(5), "type txtUserPhone " + phone, "type txtPasscode 123456", "type txtRePasscode 123456", "tap BtnContinue", "answer OK",
                "tap btnLogin", "type PhoneNo2 " + phone, "tap BtnContinue", "type Passcode 123456", "tap btnContinue");
            // toPlan holds the taps that open the plan, and its period where it has one, from the
            // home screen.
            Run(toPlan);
            return Eligible(questions);
        }

        // Applying from the plan shown: the institution's townships accepted, the first eligibility questions answered Yes.
        internal static string Eligible(int questions)
        {
            // An alert here is the one about the institution's townships, and Yes accepts it; when
            // no alert shows, the step is skipped.
            if (Run("tap Apply1").Contains("alert: "))
            {
                Run("answer Yes");
            }
            // Each pick turns one No answer into Yes; a plan needs as many picks as it has
            // questions, and one pick too few leaves a No, as the Staff Loan test with 2 shows.
            for (int i = 0; i < questions; i++)
            {
                Run("pick No of [Yes, No] Yes");
            }
            return Run("tap btnEligibility");
        }

        // The applicant's personal details, with or without the township.
        static string Applicant(bool township = true)
        {
            // The leading answer OK dismisses the one-time password alert that the eligibility
            // page leaves up; when township is false, the Where drops only the township pick and
            // keeps the rest in order.
            return Run(new[] { "answer OK", "type txtFatherName U Ba", "pick pickerMaritalStatus Single", "type txtEmail aung@example.com", "date dpkDateOfBirth 1990-01-01",
                "pick pickerHighestEducation Graduate", "pick pickerState Yangon", "pick pickerTownship Bahan", "type txtAddress No 1 Road", "photo imgHouseHoldPhoto", "tap lblNext" }
                .Where(command => township || !command.StartsWith("pick pickerTownship")).ToArray());
        }

        // Both pages of applicant details; a salary advance asks nothing about the house.
        internal static string Details(bool house = true)
        {
            Applicant();
            Run("photo imgFrontNrcPhoto", "photo imgBackNrcPhoto", "photo imgSelcaNrcPhoto");
            // With an empty array, Run only reads the screen.
            Run(house ? new[] { "pick pickerHouseOwned 0", "pick pickerHouseType 0" } : new string[0]);
            return Run("tap btnPreview");
        }

        [Fact]
        public void L1_EligibilityAnsweredYesAsksToConfirmThePhone()
        {
            // Three Yes answers pass the Staff Loan eligibility.
            var screen = Apply(3, "tap Staff Loan", "tap 6 months");

            Assert.StartsWith("page EligibilityForm", screen);
            // Only the last three digits of the phone are shown, for example XXXXXXX001 for
            // 9700000001.
            Assert.Contains($"alert: WaLoan: We have sent a one-time password to XXXXXXX{phone.Substring(7)}. Please enter it within the time given.", screen);
        }

        [Fact]
        public void L2_PersonalDetailsLeadToTheNrcPage()
        {
            Apply(3, "tap Staff Loan", "tap 6 months");

            // the state chosen, its township not: the page asks for the township
            var screen = Applicant(false);
            // The expected message is built from the same TextResources pieces, so it follows the
            // current language.
            Assert.Contains("alert: WaLoan: " + TextResources.Your + TextResources.Current + TextResources.Township + TextResources.Please_Fill, screen);
            Assert.StartsWith("page UserBasicInformation1", screen);

            screen = Run("answer OK", "pick pickerTownship Bahan", "tap lblNext");

            Assert.StartsWith("page UserBasicInformation2", screen);
            // The NRC line ends with the number typed at registration, a 1 followed by the phone's
            // last five digits.
            Assert.Contains("Label: 13/တကနNRC citizen1" + phone.Substring(5), screen);
        }

        [Fact]
        public void L3_NrcPhotosAndHomeLeadToTheStaffLoanPage()
        {
            Apply(3, "tap Staff Loan", "tap 6 months");

            Assert.StartsWith("page LoanApplyForm", Details());
        }

        string Employee()
        {
            Apply(3, "tap Staff Loan", "tap 6 months");
            Details();
            return Company();
        }

        // The staff loan page with a company chosen from the institution's list.
        internal static string Company()
        {
            // Typing part of the name and choosing item 0 picks from the suggestion list, which
            // fills in the company's address, as L4 shows.
            return Run("type txtCompanyName Yang", "item txtCompanyName 0", "type txtEnrollNo 1234", "date txtDateOfJoin 2020-01-01", "type txtSalary 500000",
                "type txtCurrentDesignation Clerk", "pick pickerState Yangon", "pick pickerTownship Bahan", "type txtCompanyAddress Hlaing Tharyar",
                "photo CameraBtn.png", "photo CameraBtn.png", "tap btnNext1");
        }

        // The guarantor page's common fields and photos, the extra ones of its kind, then Continue. Its NRC townships (and the
        // family page's) come from the phone's database, in the order the app's unawaited inserts landed: picked by name.
        string Guarantor(params string[] extra)
        {
            Run("type txtGuarantor1Name Mya Mya", "type txtGuarantor1FatherName U Hla", "pick pickerMaritalStatus Single", "tap imgLadyTap",
                "type txtEmail mya@example.com", "date dpkDateOfBirth 1985-05-05", "pick pickerNrcState 12", "pick pickerNrcTownship တကန", "pick pickerNrcStatus 0",
                "type txtNrcNo 654321", "pick pickerHighestEducation Graduate", "pick pickerHouseOwnership 0", "pick pickerHomeType 0", "pick pickerState Yangon",
                "pick pickerTownship Bahan", "type txtAddress No 2 Road", "type txtGuarantor1Relationship Sister", "type txtGuarantor1Phone 9450000001",
                "type txtGuarantor1CompanyName Teacher", "type txtGuarantor1CompanyType Staff", "type txtGuarantor1CompanyPhone 9450000002",
                "pick pickerGuarantorCompanyState Yangon", "pick pickerGuarantorCompanyTownship Bahan", "type txtGuarantorCompanyAddress School Road",
                "photo imgHouseholdPhoto", "photo imgNRCFrontPhoto", "photo imgNRCBackPhoto");
            // extra is placed before the final tap, so the fields specific to the guarantor's kind
            // are filled before Continue.
            return Run(extra.Append("tap btnNext").ToArray());
        }

        // From the start, or from the guarantor page.
        string StaffGuarantor(bool fromStart = true)
        {
            if (fromStart)
            {
                Employee();
            }
            // A staff guarantor adds a salary and four photos to the common fields.
            return Guarantor("type txtGuarantor1Salary 400000", "photo imgEmpCardFrontPhoto", "photo imgEmpCardBackPhoto", "photo imgPayslipPhoto", "photo imgNRCSelfiePhoto");
        }

        string Business()
        {
            // Reaches an SME plan through the institution lists rather than a home tile, for
            // twelve months.
            Apply(3, "tap Choose an institution", "tap See All (2)", "tap Ayeyar Finance", "tap LOAN PLAN#2", "tap SME Growth", "tap 12 months");
            Details();
            // Like every photo command, "photo CameraBtn.png#3" becomes a camera load followed by
            // "tap CameraBtn.png#3".
            return Run("type txtBusinessName Aung Shop", "type txtBusinessType Retail", "date DPickerStartDate 2015-01-01", "type txtRegNo R-123",
                "type txtEmpCount 5", "type txtBranch 1", "pick pickerState Yangon", "pick pickerTownship Bahan", "type txtAddress Market Street",
                "photo imgFlvListPhoto", "photo imgFlvHouseOwnerPhoto", "photo CameraBtn.png#3", "tap btnNext");
        }

        string FamilyMember(bool fromStart = true)
        {
            StaffGuarantor(fromStart);
            // btnAdd puts the family member into the page's list, where L9 reads it.
            return Run("type txtFamilyMemberName Hla Hla", "tap imgLadyTap", "date dpkDateOfBirth 1992-02-02", "pick pickerNrcState 12", "pick pickerNrcTownship တကန",
                "pick pickerNrcStatus 0", "type txtNrcNo 222333", "pick pickerEconomicRelation 0", "type txtFamilyMemberOccupation Student",
                "type txtFamilyMemberRelationship Sister", "type txtFamilyMemberPhone 9450000003", "tap btnAdd");
        }

        // The customer confirms the amount and asks for the one-time password, which the server sends.
        string Confirm(string amount, params string[] bank)
        {
            // Any bank commands given run before the amount is typed.
            Run(bank);
            // Both checkboxes must be on before Submit, and the amount must fall within the plan's
            // range; the range test shows 100,000 being refused.
            return Run(new[] { "type txtApplyAmount " + amount, "type txtLoanReason Repair the house", "check telShareCheckbox on", "check telCheckbox on", "tap btnSubmit" });
        }

        string EnterOtp(string otp = null)
        {
            // Unless a code is given, the last code the server sent to the applicant's phone with
            // the 959 prefix is used.
            otp ??= server.LastCode("959" + phone);
            // Each digit goes into its own box: 482913 becomes "type OTP1 4" through "type OTP6
            // 3", followed by the tap on FinalApply.
            return Run(otp.Select((digit, i) => $"type OTP{i + 1} {digit}").Append("tap FinalApply").ToArray());
        }

        // A payslip QR code naming the company by its verification id, as an image for the camera.
        static string Payslip(string company)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "payslip.png");
            // The QR text is the verification id, a bar, then a run of zeros; ZXing renders it at
            // 300 by 300 as raw pixels.
            var qr = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300 } }.Write(company + "|" + new string('0', 171));
            // ImageSharp wraps those pixels as Bgra32 and saves a PNG that the camera command can
            // load.
            Image.LoadPixelData<Bgra32>(qr.Pixels, qr.Width, qr.Height).SaveAsPng(path);
            return path;
        }

        [Fact]
        public void L4_ListedCompanyOrScannedPayslipLeadsToTheGuarantorAndTheInstitutionMustServeTheCompany()
        {
            // a company chosen from the list brings its address
            Apply(3, "tap Staff Loan", "tap 6 months");
            Details();
            // Choosing the listed company fills in its address editor.
            Assert.Contains("Editor: Hlaing Tharyar Industrial Zone, Yangon", Run("type txtCompanyName Yang", "item txtCompanyName 0"));
            Assert.StartsWith("page LoanApplyGuarantor", Company());

            // back to scan instead the payslip of a company this institution doesn't serve: the phone takes it, the server refuses it
            var screen = Run("back", "camera " + Payslip("STE0000004"), "tap imgScanQRcodeCamera");
            Assert.Contains("Label: " + TextResources.You_Have_Scanned_QRCode, screen);
            // The scan supplies the company, so only the photos, the designation and the address
            // remain before Next.
            screen = Run("photo CameraBtn.png", "photo CameraBtn.png", "type txtCurrentDesignation Clerk", "type txtCompanyAddress Hlaing Tharyar", "tap btnNext1");
            Assert.StartsWith("page LoanApplyGuarantor", screen);
            // The application then goes on through the guarantor and the family member as usual;
            // the refusal comes only when the one-time password is entered.
            FamilyMember(false);
            Run("tap btnNext");
            Confirm("500000");
            Run("answer OK");

            // The server rejects the scanned company at this point, so the alert is QRWrong
            // instead of the success message.
            Assert.Contains("alert: WaLoan: " + TextResources.QRWrong, EnterOtp());
        }

        [Fact]
        public void L5_SmeBusinessWithPhotosLeadsToTheGuarantor()
        {
            Assert.StartsWith("page LoanApplyGuarantor \"", Business());
        }

        [Fact]
        public void L7_PinkSlipPhotosLeadToTheGuarantor()
        {
            // This plan asks two eligibility questions.
            Apply(2, "tap Good Citizen Loan", "tap 6 months");
            Details();

            // Two photos take the place of the staff loan's company page.
            var screen = Run("photo CameraBtn.png", "photo CameraBtn.png", "tap btnNext");

            Assert.StartsWith("page LoanApplyGuarantor", screen);
        }

        [Fact]
        public void L6_SalaryAdvanceComputesTheDailyRateAndLeadsToTheConfirmation()
        {
            // The salary advance opens straight from its tile, with no period tap.
            Apply(3, "tap Kyo Htoke");
            // This plan asks no house questions.
            Details(false);
            // The company code looks up the company and fills in its name.
            Run("type txtCompanyCode YGC", "tap imgCompanyCode");

            var screen = Run("date txtDateOfJoin 2020-01-01", "type txtSalary 300000", "type txtCurrentDesignation Clerk", "pick pickerDepartment Sewing");
            Assert.Contains("Label txtCName: Yangon Garment Co., Ltd.", screen);
            // A salary of 300,000 a month shows as a daily rate of 10,000, a thirtieth of it.
            Assert.Contains("Label txtDailyRate: 10000", screen);

            screen = Run("photo CameraBtn.png", "photo CameraBtn.png", "tap btnNext1");
            // This plan skips the guarantor and family pages and goes straight to the
            // confirmation.
            Assert.StartsWith("page LoanApplyConfirm", screen);
        }

        [Fact]
        public void L8_GuarantorLeadsToTheFamilyMembers()
        {
            Assert.StartsWith("page FamilyMemberInfoPage", StaffGuarantor());
        }

        [Fact]
        public void L8_SmeBusinessGuarantorAndSecondGuarantorLeadToTheFamilyMembers()
        {
            Business();

            // An SME guarantor takes the employment card photos and leads to a second guarantor
            // page, which is filled with the common fields only.
            Assert.StartsWith("page LoanApplyGuarantorPage2", Guarantor("photo imgEmpCardFrontPhoto", "photo imgEmpCardBackPhoto"));
            Assert.StartsWith("page FamilyMemberInfoPage", Guarantor());
        }

        [Fact]
        public void L9_FamilyMemberIsListedAndLeadsToTheConfirmation()
        {
            // The listed member's NRC line ends with the number typed, 222333.
            Assert.Contains("Label: 13/တကနNRC citizen222333", FamilyMember());

            Assert.StartsWith("page LoanApplyConfirm", Run("tap btnNext"));
        }

        [Fact]
        public void L10_ConfirmationSendsTheOneTimePassword()
        {
            FamilyMember();
            Run("tap btnNext");

            var screen = Confirm("500000");

            Assert.Contains("alert: WaLoan: We have sent a one-time password", screen);
            Assert.StartsWith("page ZALMENIXOneTimePage", Run("answer OK"));
            // The code the server recorded for the phone has six digits.
            Assert.Matches(@"^\d{6}$", server.LastCode("959" + phone));
        }

        // The alerts on the way: an eligibility question answered No, an amount outside the plan's range, a wrong one-time password.
        [Fact]
        public void EligibilityNoAmountOutOfRangeAndWrongOtpAreEachNamed()
        {
            // Two Yes answers leave one question at No, and the page names what it requires.
            Assert.Contains("alert: WaLoan: Repay your other loans first.", Apply(2, "tap Staff Loan", "tap 6 months"));
            // Answering the last question Yes passes eligibility.
            Assert.Contains("alert: WaLoan: We have sent a one-time password", Run("answer OK", "pick No of [Yes, No] Yes", "tap btnEligibility"));
            Details();
            Company();
            FamilyMember(false);
            Run("tap btnNext");

            // 100,000 is refused with the range message, and 500,000 then goes through.
            Assert.Contains(TextResources.Between_LoanAmount_Msg + " [OK]", Confirm("100000"));
            Assert.Contains("alert: WaLoan: We have sent a one-time password", Run("answer OK", "type txtApplyAmount 500000", "tap btnSubmit"));

            Run("answer OK");
            // Each digit is raised by one and 9 wraps to 0, so every digit differs: 482913 becomes
            // 593024.
            var wrong = new string(server.LastCode("959" + phone).Select(d => d == '9' ? '0' : (char)(d + 1)).ToArray());
            Assert.Contains("alert: WaLoan: " + TextResources.Invalid_OTP, EnterOtp(wrong));
        }

        [Fact]
        public void L11_OneTimePasswordSubmitsTheLoanWhichIsThenPending()
        {
            FamilyMember();
            Run("tap btnNext");
            Confirm("500000");
            Run("answer OK");

            // The success alert names the plan that was applied for.
            Assert.Contains("alert: WaLoan: Staff Loan - your application has been sent. [OK]", EnterOtp());

            var screen = Run("answer OK", "menu Pending list");
            // The submitted application then shows on the pending list.
            Assert.StartsWith("page ZALMENIXPendingList1", screen);
            Assert.Contains("Label: Staff Loan", screen);
        }
    }
}
