/*
 * SQLite row for a loan plan view, holding a name, description, loan_type and active flag.
 */
using SQLite;

namespace SellaLor.Models
{
    public class ZALMENIXLoanPlanModel
    {
        [PrimaryKey]
        public long loanplanviewid { get; set; }//new Key - this is use for sqlite local.
        public string name { get; set; }
        public string description { get; set; }
        public int loan_type { get; set; }
        /// <summary>
        /// Both plural-named id fields are single strings; this class does not split or parse them.
        /// </summary>
        public string zalmenix_ids { get; set; }
        public string loanplanids { get; set; }
        public bool isactive { get; set; }
    }
}
