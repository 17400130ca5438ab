/*
 * Loads one loan's cash repayment schedule for display. The command built in the constructor calls
 * the loader with the stored pending item. The loader fetches the result through the injected
 * service, copies the totals into public fields, and fills the observable list with one
 * colour-coded row per schedule entry. IsBusy stops overlapping loads.
 */
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Util;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class CashRepaymentListViewModel : Base.BaseViewModel
    {

        /// <summary>
        /// Resolved once in the constructor through DependencyService, so a platform registration
        /// for the interface must exist before this view model is built.
        /// </summary>
        IMFIPendingListService _DataClient;
        public ObservableCollection<LoanRepaymentModel> LoanRepaymentModelList { get; set; }
        public LoanRepaymentModel LoanRepaymentModel { get; set; }

        public ZALMENIXPending Pend;
        public Command LoadCashRepaymentCommand { get; set; }
        public string test;
        /// <summary>
        /// These totals start empty and are overwritten from the response's data object on each
        /// successful load.
        /// </summary>
        public string totalAmount = "";
        public string totalPaidAmount = "";
        public string totalOweAmount = "";
        /// <summary>
        /// Read once when the instance is created; later changes to the global value are not seen
        /// here.
        /// </summary>
        string isZawGyi = SellaLor.Util.GlobalFunction.isZawGyi;
        public bool repaymentFinishFlag;
        public int loanType;

        public CashRepaymentListViewModel(ZALMENIXPending Pend1) : base()
        {
            _DataClient = DependencyService.Get<IMFIPendingListService>();

            Pend = Pend1;

            LoanRepaymentModelList = new ObservableCollection<LoanRepaymentModel>();
            LoanRepaymentModel = new LoanRepaymentModel();

            // The lambda reads the Pend field when the command runs, not when it is built, so
            // assigning Pend later changes which loan is loaded.
            LoadCashRepaymentCommand = new Command(async () => await ExecuteLoadCashRepaymentResultItemsCommand(Pend));

        }

        public async System.Threading.Tasks.Task ExecuteLoadCashRepaymentResultItemsCommand(ZALMENIXPending pending)
        {
            // A second call made while a load is still awaiting returns at once and leaves the
            // list as it is.
            if (IsBusy)
                return;

            // Cleared before the request, so a failed load leaves an empty list rather than stale
            // rows.
            LoanRepaymentModelList.Clear();
            try
            {
                IsBusy = true;
                // The result is dynamic, so member names and conversions are checked only at run
                // time. A missing member or wrong type throws into the catch, and totals assigned
                // before that point keep their new values.
                dynamic resultData = await _DataClient.GetCashRepaymentResult(pending.MFIID, pending.ZALMENIXLoanID);
                totalAmount = resultData.data.TotalAmount;
                totalPaidAmount = resultData.data.TotalPaidAmount;
                totalOweAmount = resultData.data.TotalOweAmount;
                repaymentFinishFlag = resultData.data.RepaymentFinish;
                loanType = resultData.data.LoanType;

                // Each dataList entry becomes one row, with fields copied by matching name.
                foreach (var itemx in resultData.data.dataList)
                {


                    LoanRepaymentModel rs = new LoanRepaymentModel()
                    {
                        LoanID = itemx.LoanID,
                        RepaymentDueDate = itemx.RepaymentDueDate,
                        InstallmentMonth = itemx.InstallmentMonth,
                        PrincipalAmount = itemx.PrincipalAmount,
                        InterestAmount = itemx.InterestAmount,
                        InstallmentAmount = itemx.InstallmentAmount,
                        PenaltyAmount = itemx.PenaltyAmount,
                        TotalRepaymentAmount = itemx.TotalRepaymentAmount,
                        RepaymentStatus = itemx.RepaymentStatus,
                        PaidRejected = itemx.PaidRejected,
                        PaidDate = itemx.PaidDate,
                        PaidAmount = itemx.PaidAmount,
                        PaidChannel = itemx.PaidChannel,
                        PaidChannelCode = itemx.PaidChannelCode,
                        PaidTransactionID = itemx.PaidTransactionID,
                        CreatedDate = itemx.CreatedDate,
                        ModifiedDate = itemx.ModifiedDate,
                        
                    };

                    // The status is compared with the enum values cast to int. A status equal to
                    // OverDue gets the fourth colour, and a value matching none of the five gets
                    // White.
                    if (rs.RepaymentStatus == (int)ZALMENIXRepaymentStatus.Pending)
                    {
                        rs.BackgroundColor = "#fde1a2";
                    }
                    else if (rs.RepaymentStatus == (int)ZALMENIXRepaymentStatus.PartiallyPaid)
                    {
                        rs.BackgroundColor = "#d4e3ff";
                    }
                    else if (rs.RepaymentStatus == (int)ZALMENIXRepaymentStatus.FullyPaid)
                    {
                        rs.BackgroundColor = "#abfbb9";
                    }
                    else if (rs.RepaymentStatus == (int)ZALMENIXRepaymentStatus.OverDue)
                    {
                        rs.BackgroundColor = "#fa9087";
                    }
                    else if (rs.RepaymentStatus == (int)ZALMENIXRepaymentStatus.LateRepayment)
                    {
                        rs.BackgroundColor = "#c8c9cc";
                    }
                    else
                    {
                        rs.BackgroundColor = "White";
                    }

                    LoanRepaymentModelList.Add(rs);
                }
            }
            catch (Exception ex)
            {
                // The alert shows the exception message and is awaited before IsBusy is reset.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "OK");

            }
            finally
            {
                // Resetting in finally lets the command run again after a failure.
                IsBusy = false;
            }

        }
    }
}
