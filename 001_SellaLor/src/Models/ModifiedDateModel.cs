/*
 * Two strings, named for changes to the company list and to the ZALMENIX list.
 */
namespace SellaLor.Models
{
    public class ModifiedDateModel
    {
        public string datachangesCompanyList { get; set; }
        public string datachangesZALMENIXList { get; set; }
    }
}
