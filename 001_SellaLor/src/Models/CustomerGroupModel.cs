/*
 * Plain data holder for a customer group's ids, passcode, dates, active and locked flags and
 * mfiid/mfiname. Unlike CustomerGroupMemberModel, it keeps passcode as a string and derives
 * nothing.
 */
using System;

namespace SellaLor.Models
{
    public class CustomerGroupModel
    {
        public long customer_groupid { get; set; }
        public string customer_group_name { get; set; }
        public string groupid { get; set; }
        public string passcode { get; set; }
        public DateTime? create_date { get; set; }
        public DateTime? last_modified_date { get; set; }
        public Boolean isactive { get; set; }
        public long mfiid { get; set; }
        public string mfiname { get; set; }
        public Boolean islocked { get; set; }
    }
}
