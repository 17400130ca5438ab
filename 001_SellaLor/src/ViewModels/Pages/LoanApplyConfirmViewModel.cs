/*
 * Backs a loan-application confirmation step: it loads payment banks for selection and requests an
 * OTP. LoadBankItemsCommand refills BankList from IRepaymentService and runs each BankName through
 * Converter.Uni2ZG unless isZawGyi is "unicode". ExecuteOTPCommand is called directly with a
 * prepared JObject and leaves the service's reply in OTPStatus. The public fields hold applicant
 * details for the page to read or fill.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Converter = SellaLor.Converters.Converter;

namespace SellaLor.ViewModels.Pages
{
    public class LoanApplyConfirmViewModel : BaseViewModel
    {
        private ILoanApplyConfirmService _DataClient;
        private IRepaymentService _RepaymentService;
        public ObservableCollection<LoanApplyModel> LoanApplyModelList { get; set; }
        public ObservableCollection<BankModel> BankList { get; set; }
        public LoanApplyModel LoanApplyModel { get; set; }
        public BankModel SelectedBank { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadBankItemsCommand { get; set; }
        private string isZawGyi = GlobalFunction.isZawGyi;
        private Int32 zalmenixId;
        /// <summary>
        /// -1 stands for no bank chosen yet. The setter writes the field without a change
        /// notification.
        /// </summary>
        public int selectedBankIndex = -1;
        public int SelectedBankIndex
        {
            get { return selectedBankIndex; }
            set
            {
                selectedBankIndex = value;
            }
        }
        public String OTPStatus = "";
        public DateTime dateOfJoin;
        public DateTime payslipPeriod;
        public String enrollNo = "";
        public String salary = "";
        public String companyname = "";
        public String companynameZg = "";
        public String employeeName = "";
        public String employeeZg = "";
        public String nrc = "";
        public String nrcZg = "";
        public QRCodeModel QRCodeModel { get; set; }
        public Command LoadQRDataItemsCommand { get; set; }
        public String transactionNo = "";
        public String verificationID = "";

        public LoanApplyConfirmViewModel() : base(null)
        {
            _DataClient = DependencyService.Get<ILoanApplyConfirmService>();
            _RepaymentService = DependencyService.Get<IRepaymentService>();
            LoanApplyModel = new LoanApplyModel();

            // Read once here. Convert.ToInt32 throws on a non-numeric setting, so construction
            // would fail.
            zalmenixId = Convert.ToInt32(GlobalFunction.ReadAppSetting("zalmenix_id"));

            LoanApplyModelList = new ObservableCollection<LoanApplyModel>();

            BankList = new ObservableCollection<BankModel>();
            LoadBankItemsCommand = new Command(async () => await ExecuteLoadBankItemsCommand());
        }

        private async Task ExecuteLoadBankItemsCommand()
        {
            try
            {
                // Clearing first makes a repeated load replace the list instead of appending to
                // it. This command has no IsBusy guard, so it can run alongside the OTP request.
                BankList.Clear();
                var productList = await _RepaymentService.GetPaymentServiceList("10", 2);
                if (isZawGyi == "unicode")
                {
                    foreach (var repayment in productList)
                    {
                        BankList.Add(repayment);
                    }
                }
                else {
                    foreach (var repayment in productList)
                    {
                        // The returned objects are changed in place before they are added, so any
                        // other holder of them sees the converted name too.
                        repayment.BankName = Converter.Uni2ZG(repayment.BankName);
                        BankList.Add(repayment);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When IsBusy is already set, the call returns at once and OTPStatus keeps its previous
        /// value.
        /// </summary>
        public async Task ExecuteOTPCommand(JObject data)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Emptying OTPStatus before the call means an exception leaves it as "" rather
                // than holding the reply from an earlier request.
                OTPStatus = "";
                OTPStatus = await _DataClient.GenerateOTP(data);
            }
            catch (Exception)
            {
 
            }

            finally
            {
                IsBusy = false;
            }

        }
    }
}
