/*
 * Carries a loan application's employee and company details. Several names are kept in two text
 * forms, such as CompanyName and CompanyNameZawgyiFont, alongside DOE, salary, payslip period,
 * verification id, zalmenix_id and the qrcode_data string.
 */
namespace SellaLor.Models
{
    public class LoanApplyModel
    {
        public string status { get; set; }
        public string TransactionNo { get; set; }
        public string CompanyName { get; set; }
        public string CompanyNameZawgyiFont { get; set; }
        public string DOE { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNameZawgyiFont { get; set; }
        public string EnrollNumber { get; set; }
        public string NRC { get; set; }
        public string NRCZawgyiFont { get; set; }
        /// <summary>
        /// Salary is a whole int, so fractional amounts cannot be held here.
        /// </summary>
        public int Salary { get; set; }
        public string jobname { get; set; }
        public string PayslipPeriod { get; set; }
        public string CompanyVerificationID { get; set; }

        public int zalmenix_id { get; set; }
        public string qrcode_data { get; set; }
    }
}
