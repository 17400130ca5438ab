/*
 * Associates a loanplanid with a pageid, with integer srno and pagetype values alongside.
 */
namespace SellaLor.Models
{
    public class LoanPlanPage
    {
        public int loanplan_page_id { get; set; }
        public int loanplanid { get; set; }
        public int pageid { get; set; }
        public int srno { get; set; }
        public int pagetype { get; set; }
    }
}
