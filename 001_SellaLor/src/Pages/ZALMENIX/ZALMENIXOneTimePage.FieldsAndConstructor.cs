/*
 * Runs the one-time-code or password step of a loan application. The constructor stores the user
 * JSON, the loan rule and the OTP record. It builds the rule view model and loads the XAML layout.
 * It then converts every caption and message through one localizing function. Whether OData is
 * null decides if the page asks for a six-digit code or a password. Small handlers chain focus
 * across the digit boxes, strip non-digits, toggle password masking, and restore the controls
 * after opening the phone check page.
 */
[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("SellaLor.Pages.ZALMENIX.ZALMENIXOneTimePage.xaml", "Pages/ZALMENIX/ZALMENIXOneTimePage.xaml", typeof(global::SellaLor.Pages.ZALMENIX.ZALMENIXOneTimePage))]

namespace SellaLor.Pages.ZALMENIX {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\ZALMENIX\\ZALMENIXOneTimePage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ZALMENIXOneTimePage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Holds menu groups for the page, typed as an observable collection of
        /// ApplicationMenuGroup.
        /// </summary>
        private global::System.Collections.ObjectModel.ObservableCollection<global::SellaLor.Models.Local.ApplicationMenuGroup> AppMenu;
        
        public global::Xamarin.Forms.Color BarBackgroundColor { get; set; }

        public global::Xamarin.Forms.Page CurrentPage { get; }

        /// <summary>
        /// Parsed while the object is built, before the constructor body runs; Convert.ToInt32
        /// gives 0 for a null string and throws FormatException for non-numeric text, which would
        /// abort construction.
        /// </summary>
        private int customerId = global::System.Convert.ToInt32(global::SellaLor.Util.GlobalFunction.ReadAppSetting("CustomerID"));

        /// <summary>
        /// This setting value is only a starting value: the constructor body replaces it with
        /// LoanData.zalmenix_id before anything reads it.
        /// </summary>
        private int zalmenix_id = global::System.Convert.ToInt32(global::SellaLor.Util.GlobalFunction.ReadAppSetting("zalmenix_id"));

        /// <summary>
        /// This and the other message fields below are filled by the constructor with localized
        /// text, so they hold display-ready strings in the font encoding the device expects.
        /// </summary>
        private string OK;

        private string Cont;

        private string Waloan;

        /// <summary>
        /// These start as empty strings, so they stay empty rather than null when the loan rule
        /// lacks names.
        /// </summary>
        private string phone1 = "";

        private string appliedMFIname = "";

        private string applyMFIname = "";

        private string loanPlanName = "";

        private string YouHaveApplied;

        private string YouCanNowLoanApply;

        private string SaveSuccess;

        private string SaveNotSuccess;

        private string Guarantor_Current_Loan;

        private string Your_LoanApply;

        private string Day_Rejected;

        private string Please_Try_Again;

        private string Next;

        private string Day_Remain;

        private string GroupLoan_NoteMsg;

        private string FailToApplyLoan;

        private string You_have_already_applied_loan_from_this;

        private string Cant_Apply_Loan_On_This;

        private string QRWrong;

        private string HasCurrentLoan;

        private string Of;

        private string WrongOTP;

        private string EnterOTP;

        private string WrongPassword;

        private string OTP_OutofRangeTime;

        /// <summary>
        /// Read once per page instance from the app setting "forgetpass".
        /// </summary>
        private string Forgetpass = global::SellaLor.Util.GlobalFunction.ReadAppSetting("forgetpass");

        /// <summary>
        /// Compared against "unicode" by the localizing function; any other value routes text
        /// through Uni2ZG.
        /// </summary>
        private string isZawGyi = global::SellaLor.Util.GlobalFunction.isZawGyi;

        /// <summary>
        /// Created in the constructor from the rule's zalmenix_id, not from the app setting.
        /// </summary>
        private global::SellaLor.ViewModels.Pages.ZALMENIXLoanRuleViewModel ZALMENIXLoanRuleViewModel;

        private global::SellaLor.ViewModels.Pages.MFISMSViewModel SMSview;

        private global::SellaLor.ViewModels.Pages.StatusCheckViewModel StatusCheckView;

        private global::SellaLor.Models.Loan_Rule Transfer;

        /// <summary>
        /// The OTP record passed in by the caller; the tap handler passes a new, empty MFIotp to
        /// the next page instead of this one.
        /// </summary>
        private global::SellaLor.Models.MFIotp OTPReal;

        /// <summary>
        /// A null value here switches the page from OTP entry to password entry.
        /// </summary>
        private global::Newtonsoft.Json.Linq.JObject objAllInfo;

        private global::Newtonsoft.Json.Linq.JObject UserInfo;

        private global::SellaLor.Services.ZALMENIXOne_Time_Password.ZALMENIXOne_Time_PasswordService PasswordService;

        private global::SellaLor.Services.LoanForm.LoanApplyConfirmService LoanApplyService;
        
        #pragma warning disable 0169
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lbl1;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label PhoneLBL;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout OTPStack;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label OTPStack1;
        
        /// <summary>
        /// OTP1 to OTP6 each hold one digit of the code; focus moves forward through them as text
        /// changes.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP1;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP2;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP3;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP4;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP5;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry OTP6;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout Passlbl;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry Passcode;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Image imgeye1;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label checklbl;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Button apply;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Button FinalApply;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.AbsoluteLayout loading;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lblLoading;
        
        #pragma warning restore 0169

        /// <summary>
        /// Order matters. zalmenix_id must be taken from LoanData before the view model is built,
        /// and InitializeComponent must run before any label or button is touched. LoanData is
        /// dereferenced outside the try block, so a null rule throws out of the constructor.
        /// </summary>
        public ZALMENIXOneTimePage(global::Newtonsoft.Json.Linq.JObject Data, global::SellaLor.Models.Loan_Rule LoanData, global::SellaLor.Models.MFIotp OTP, global::Newtonsoft.Json.Linq.JObject OData) {
            OTPReal = OTP;
            Transfer = LoanData;
            zalmenix_id = (int)LoanData.zalmenix_id;
            objAllInfo = OData;
            UserInfo = Data;
            ZALMENIXLoanRuleViewModel = new global::SellaLor.ViewModels.Pages.ZALMENIXLoanRuleViewModel(zalmenix_id);
            InitializeComponent();

            // Returns text unchanged when the setting is "unicode", otherwise its Uni2ZG
            // conversion; every caption below goes through this one function.
            global::System.Func<string, string> localize = text =>
                isZawGyi == "unicode" ? text : global::SellaLor.Converters.Converter.Uni2ZG(text);

            lblLoading.Text = localize(global::SellaLor.Localization.TextResources.Loading);
            apply.Text = localize(global::SellaLor.Localization.TextResources.Apply);
            FinalApply.Text = localize(global::SellaLor.Localization.TextResources.Apply);
            OK = localize(global::SellaLor.Localization.TextResources.OK);
            Cont = localize(global::SellaLor.Localization.TextResources.Continue);
            Waloan = localize(global::SellaLor.Localization.TextResources.WaLoan);
            YouHaveApplied = localize(global::SellaLor.Localization.TextResources.You_have_applied);
            YouCanNowLoanApply = localize(global::SellaLor.Localization.TextResources.YouCanNowLoanApply);
            SaveSuccess = localize(global::SellaLor.Localization.TextResources.Save_Successfully);
            SaveNotSuccess = localize(global::SellaLor.Localization.TextResources.Save_Fail);
            GroupLoan_NoteMsg = localize(global::SellaLor.Localization.TextResources.GroupLoan_NoteMsg);
            FailToApplyLoan = localize(global::SellaLor.Localization.TextResources.FailToApplyLoan);
            QRWrong = localize(global::SellaLor.Localization.TextResources.QRWrong);
            Of = localize(global::SellaLor.Localization.TextResources.Of);
            Your_LoanApply = localize(global::SellaLor.Localization.TextResources.Your_LoanApply);
            Day_Rejected = localize(global::SellaLor.Localization.TextResources.Day_Rejected);
            Please_Try_Again = localize(global::SellaLor.Localization.TextResources.Please_Try_Again);
            Next = localize(global::SellaLor.Localization.TextResources.Next);
            Day_Remain = localize(global::SellaLor.Localization.TextResources.Day_Remain);
            Guarantor_Current_Loan = localize(global::SellaLor.Localization.TextResources.Guarantor_Current_Loan);
            // Both names must be present. If either is null, both plan and institution names stay
            // "".
            if (Transfer.loan_name != null && Transfer.zalmenix_name != null) {
                loanPlanName = localize(Transfer.loan_name);
                applyMFIname = localize(Transfer.zalmenix_name);
            }
            You_have_already_applied_loan_from_this = localize(global::SellaLor.Localization.TextResources.You_have_already_applied_loan_from_this);
            Cant_Apply_Loan_On_This = localize(global::SellaLor.Localization.TextResources.Cant_Apply_Loan_On_This);
            WrongOTP = localize(global::SellaLor.Localization.TextResources.Invalid_OTP);
            EnterOTP = localize(global::SellaLor.Localization.TextResources.Enter_Your_OTP);
            WrongPassword = localize(global::SellaLor.Localization.TextResources.Invalid_Password);
            OTP_OutofRangeTime = localize(global::SellaLor.Localization.TextResources.OTP_OutofRangeTime);

            // Failures in this block are caught and ignored, so a thrown exception leaves the
            // prompt, button swap or focus chaining only partly set up.
            try {
                // With no OData the page asks for the OTP and keeps the apply button. With OData
                // it asks for a password, hides apply and shows FinalApply.
                if (OData == null) {
                    lbl1.Text = localize(global::SellaLor.Localization.TextResources.Enter_Your_OTP);
                } else {
                    lbl1.Text = localize(global::SellaLor.Localization.TextResources.Enter_Password);
                    apply.IsVisible = false;
                    FinalApply.IsVisible = true;
                }
                LoanApplyService = new global::SellaLor.Services.LoanForm.LoanApplyConfirmService();
                // TextChanged fires on every edit, including a deletion, so clearing a digit also
                // moves focus forward. OTP6 has no handler, so focus stays there after the last
                // digit.
                OTP1.TextChanged += (s, e) => OTP2.Focus();
                OTP2.TextChanged += (s, e) => OTP3.Focus();
                OTP3.TextChanged += (s, e) => OTP4.Focus();
                OTP4.TextChanged += (s, e) => OTP5.Focus();
                OTP5.TextChanged += (s, e) => OTP6.Focus();
            } catch (global::System.Exception) {
            }
        }

        /// <summary>
        /// Pushes the phone check page with the current user JSON and rule and a fresh MFIotp. The
        /// statements after the await run only once PushAsync completes. They re-enable the apply
        /// button and all six digit boxes and hide the loading overlay; FinalApply and Passcode are
        /// not touched. Exceptions are swallowed.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, global::System.EventArgs e) {
            try {
                await Navigation.PushAsync(new ZALMENIXPhoneCheck(UserInfo, Transfer, new global::SellaLor.Models.MFIotp()));
                loading.IsVisible = false;
                apply.IsEnabled = true;
                OTP1.IsEnabled = true;
                OTP2.IsEnabled = true;
                OTP3.IsEnabled = true;
                OTP4.IsEnabled = true;
                OTP5.IsEnabled = true;
                OTP6.IsEnabled = true;
            } catch (global::System.Exception) {
            }
        }

        /// <summary>
        /// Toggles masking. When the text is hidden, it is revealed and the icon becomes eye_close.
        /// Otherwise it is hidden again and the icon becomes eye_open.
        /// </summary>
        public void ShowPass(object sender, global::System.EventArgs args) {
            if (Passcode.IsPassword) {
                imgeye1.Source = "eye_close";
                Passcode.IsPassword = false;
                return;
            }
            imgeye1.Source = "eye_open";
            Passcode.IsPassword = true;
        }

        /// <summary>
        /// Keeps only ASCII digits. For example, typing "12a3" fails the ^[0-9]+$ test, Replace
        /// yields "123", and assigning that raises TextChanged again. The new text then matches, so
        /// the loop stops after one extra pass. Empty text also fails the test and is replaced with
        /// "". A null NewTextValue or a sender that is not an Entry throws inside the try and is
        /// ignored.
        /// </summary>
        private void Entry_TextChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e) {
            try {
                if (!global::System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue, "^[0-9]+$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant)) {
                    (sender as global::Xamarin.Forms.Entry).Text = global::System.Text.RegularExpressions.Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            } catch (global::System.Exception) {
            }
        }
    }
}
