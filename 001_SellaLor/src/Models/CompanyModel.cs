/*
 * SQLite-mapped company row keyed by the string CompanyVerificationID rather than the name, with
 * contact details and a blacklist flag.
 */
using SQLite;

namespace SellaLor.Models
{
    public class CompanyModel
    {
        public string CompanyName { get; set; }
        [PrimaryKey]
        public string CompanyVerificationID { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public bool BlackListStatus { get; set; }
    }
}
