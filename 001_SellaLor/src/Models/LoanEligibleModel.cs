/*
 * One eligibility entry: id, description, a specific_used flag, a message and an EligibleValueType
 * kind.
 */
using System;

namespace SellaLor.Models
{
    public class LoanEligibleModel
    {
        public long eligibleid { get; set; }
        public string description { get; set; }
        public Boolean specific_used { get; set; }
        public string message { get; set; }
        public EligibleValueType eligible_type { get; set; }
    }
}
