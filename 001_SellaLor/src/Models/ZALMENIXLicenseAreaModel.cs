/*
 * Links a zalmenix_id to a township and a state by id and name; isactive is a string here, not a
 * Boolean as in the other models.
 */
namespace SellaLor.Models
{
    public class ZALMENIXLicenseAreaModel
    {
        public long areaid { get; set; }
        public long zalmenix_id { get; set; }
        public long township { get; set; }
        public string townshipname { get; set; }
        public string isactive { get; set; }
        public long stateid { get; set; }
        public string statename { get; set; }
    }
}
