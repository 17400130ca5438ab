namespace SellaLor.Models
{
    // kind of answer an eligibility rule asks for
    public enum EligibleValueType
    {
        File,
        Boolean,
        Value
    }

    // loan_type of a loan option
    public enum LoanType
    {
        Staff = 0,
        Group = 1,
        SME = 2,
        SMEGroup = 3,
        GoodCitizen = 4
    }

    // loan_type of the plans offered on the loan type page
    public enum LoanPlan
    {
        /// <summary>
        /// Values follow loan_type, so 2, 3, 5 and 6 have no plan here.
        /// </summary>
        Staff = 0,
        StaffGroup = 1,
        GoodCitizen = 4,
        LoanAdvance = 7
    }

    /// <summary>
    /// Numbering starts at 1, so default(PaidChannel), which is 0, matches no named channel.
    /// </summary>
    public enum PaidChannel
    {
        Counter = 1,
        BankTransfer = 2,
        EWallet = 3,
        Outlet = 4
    }

    public enum ZALMENIXRepaymentStatus
    {
        Pending = 0,
        PartiallyPaid = 1,
        FullyPaid = 2,
        OverDue = 3,
        LateRepayment = 4
    }
}
