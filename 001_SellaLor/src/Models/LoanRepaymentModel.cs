/*
 * Represents one repayment installment, with all amounts kept as strings exactly as received.
 * RepaymentStatusName maps the numeric RepaymentStatus to a fixed English label set up in the
 * constructor. The *Text getters replace a literal "0" amount with "-".
 */
using System;

namespace SellaLor.Models
{
    public class LoanRepaymentModel
    {
        /// <summary>
        /// Status labels are instance fields assigned in the constructor, so each instance carries
        /// its own copies; they are plain English text, not localized resources.
        /// </summary>
        string pendingStatus;
        string paidStatus;
        string receiveStatus;
        string overdueStatus;
        string defaultStatus;

        public LoanRepaymentModel()
        {
            pendingStatus = "Pending";
            paidStatus = "Paid";
            receiveStatus = "Receive";
            overdueStatus = "Overdue";
            defaultStatus = "Default";
        }
        public int LoanID { get; set; }
        public string RepaymentDueDate { get; set; }
        public string InstallmentMonth { get; set; }
        public string PrincipalAmount { get; set; }
        public string InterestAmount { get; set; }
        public string InstallmentAmount { get; set; }
        public string PenaltyAmount { get; set; }
        public string TotalRepaymentAmount { get; set; }
        public int RepaymentStatus { get; set; }
        public Boolean PaidRejected { get; set; }
        public string PaidDate { get; set; }
        public string PaidAmount { get; set; }
        public int PaidChannel { get; set; }
        public string PaidChannelCode { get; set; }
        public string PaidTransactionID { get; set; }

        public string BackgroundColor { get; set; }
        public string RepaymentStatusName
        {
            get
            {
                // Maps 0 to "Pending", 1 to "Paid", 2 to "Receive", 3 to "Overdue" and 4 to
                // "Default"; any other code, including negatives, gives an empty string. Example:
                // RepaymentStatus 3 returns "Overdue".
                switch (RepaymentStatus)
                {
                    case 0: return pendingStatus;
                    case 1: return paidStatus;
                    case 2: return receiveStatus;
                    case 3: return overdueStatus;
                    case 4: return defaultStatus;
                    default: return "";
                }
            }
        }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// The five *Text getters compare the raw string with exactly "0": "0.00", " 0" or an empty
        /// string are returned unchanged, and a null amount comes back as null.
        /// </summary>
        public string InterestAmountText {
            get
            {
                if (InterestAmount == "0")
                    return "-";
                else
                    return InterestAmount;
            }
        }
        public string InstallmentAmountText {
            get
            {
                if (InstallmentAmount == "0")
                    return "-";
                else
                    return InstallmentAmount;
            }
        }
        public string PenaltyAmountText
        {
            get
            {
                if (PenaltyAmount == "0")
                    return "-";
                else
                    return PenaltyAmount;
            }
        }
        public string PrincipalAmountText
        {
            get
            {
                if (PrincipalAmount == "0")
                    return "-";
                else
                    return PrincipalAmount;
            }
        }
        public string TotalRepaymentAmountText
        {
            get
            {
                if (TotalRepaymentAmount == "0")
                    return "-";
                else
                    return TotalRepaymentAmount;
            }
        }
    }
}
