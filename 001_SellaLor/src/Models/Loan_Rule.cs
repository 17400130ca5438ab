/*
 * Gathers one option's eligibility and pricing values for a zalmenix_id. These cover citizenship
 * and education names, an age window, residency, accepted occupation kinds, minimum income, loan
 * amount limits, maturity, interest, service and social charges, saving, fines, guarantor counts
 * and rejectedperiod. It only holds the values; nothing here checks an applicant against them or
 * checks that min_age stays below max_age.
 */
namespace SellaLor.Models
{
    public class Loan_Rule
    {
        public long zalmenix_id { get; set; }
        public string zalmenix_name { get; set; }
        public string zalmenix_loginname { get; set; }

        public long option_id { get; set; }
        public string citizenship_name { get; set; }

        public string education_name { get; set; }

        public int min_age { get; set; }
        public int max_age { get; set; }

        public int residency { get; set; }

        /// <summary>
        /// Accepted occupations are split into salaried and self kinds, each with farmer and other
        /// sub-flags.
        /// </summary>
        public bool occupation_salaried { get; set; }
        public bool occupation_self { get; set; }
        public bool salaried_farmer { get; set; }
        public bool salaried_other { get; set; }
        public bool self_farmer { get; set; }
        public bool self_other { get; set; }
        public int min_income { get; set; }
        public string additional_requirement { get; set; }

        public int loan_type { get; set; }
        public string loan_name { get; set; }
        public decimal loan_type_amount_min { get; set; }
        public decimal loan_type_amount_max { get; set; }
        public decimal loan_type_maturity { get; set; }
        public decimal loan_type_interest_rate { get; set; }
        public string loan_type_installment { get; set; }
        public decimal total_charge_service { get; set; }
        public decimal total_charge_social { get; set; }
        public decimal saving { get; set; }
        public decimal fines { get; set; }
        public int family_guarantor_count { get; set; }
        public int guarantor_count { get; set; }
        public int allow_used_member_guarantor_count { get; set; }
        public int zalmenix_waloanverifycompanystatus { get; set; }
        public int rejectedperiod { get; set; }
    }
}
