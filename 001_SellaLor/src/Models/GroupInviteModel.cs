/*
 * Carries a group invitation: the invited phone, a CustomerID string, the target group's ids and
 * passcode, the invited group's name, and status, message and statuscode kept as strings.
 */
namespace SellaLor.Models
{
    public class GroupInviteModel
    {
        public string Invitephone { get; set; }
        public string CustomerID { get; set; }
        public long customer_groupid { get; set; }     
        public string groupid { get; set; }
        public string passcode { get; set; }
        public string status { get; set; }
        public string message { get; set; }
        public string statuscode { get; set; }
        public string invitedGroupName { get; set; }
    }
}
