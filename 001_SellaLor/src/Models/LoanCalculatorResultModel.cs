/*
 * Loan calculation result: interest and repayment totals as strings, plus a CalculatorModel list.
 */
using System.Collections.Generic;

namespace SellaLor.Models
{
    public class LoanCalculatorResultModel
    {
        public string totalInterest { get; set; }
        public string totalRepayment { get; set; }
        public List<CalculatorModel> CalculatorModelList { get; set; }
    }
}
