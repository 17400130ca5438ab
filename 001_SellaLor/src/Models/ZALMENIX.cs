/*
 * Plain data holder for a record keyed by zalmenix_id: names, license, contact and web details,
 * and fee, saving and fine rates as decimals, plus interest_type, an age window and
 * rejectedperiod. Unlike ZALMENIXModel, it has no SQLite key and derives no display values, and
 * icon_path stays an undecoded string.
 */
using System;
using Xamarin.Forms;

namespace SellaLor.Models
{
    public class ZALMENIX
    {
        public long zalmenix_id { get; set; }
        public string register_name { get; set; }
        public string company_name { get; set; }
        public string loginname { get; set; }
        public string license { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string aboutus { get; set; }
        public string saving_description { get; set; }
        public decimal service_fees_rate { get; set; }
        public decimal social_fees_rate { get; set; }
        public decimal saving_fees_rate { get; set; }
        public decimal fine_per_month { get; set; }
        public Boolean interest_type { get; set; }
        public Boolean isactive { get; set; }
        public string icon_path { get; set; }
        public string business_type { get; set; }
        public string website_link { get; set; }
        public int min_age { get; set; }
        public int max_age { get; set; }
        public int rejectedperiod { get; set; }
    }
}
