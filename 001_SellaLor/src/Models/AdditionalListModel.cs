/*
 * Plain data holder for an additional field entry: ID, numeric type, description and active flag.
 */
namespace SellaLor.Models
{
    public class AdditionalListModel
    {
        public long AdditionalFieldID { get; set; }
        public int AdditionalFieldType { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
