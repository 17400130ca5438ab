/*
 * Plain data holder pairing an integer period count with string values for repayment, Principle,
 * monthly interest, status, penalty fees and background color.
 */
namespace SellaLor.Models
{
    public class CalculatorModel
    {
        public int Periods { set; get; }
        public string Repayment { set; get; }
        public string Principle { set; get; }
        public string InterestForMonth { set; get; }
        public string BackgroundColor { set; get; }
        public string RepaymentStatus { get; set; }
        public string PenaltyFees { get; set; }
    }
}
