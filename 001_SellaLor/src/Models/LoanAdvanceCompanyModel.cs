/*
 * Describes a company for loan advances: contact details, a Boolean status and an integer
 * LoanAdvancePercent. Its created, modified, payroll settlement and payroll disburse dates are
 * non-nullable, so they stay DateTime.MinValue if never set.
 */
using System;

namespace SellaLor.Models
{
    public class LoanAdvanceCompanyModel
    {
        public long CompanyID { get; set; }        
        public int LoanAdvancePercent { get; set; }
        public string CompanyName { get; set; }
        public string companyCode { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public Boolean Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }  
        public DateTime PayrollSettlementDate { get; set; }
        public DateTime PayrollDisburseDate { get; set; }
    }
}
