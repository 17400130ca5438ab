/*
 * Contract for groups: finding a group by id, joining with JSON data, creating one from a type,
 * name, passcode, customer and chosen institution, and sending invitations. Both GetList
 * declarations use new to hide the group list inherited from IDataService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IJoinGroupService : IDataService<IEnumerable<CustomerGroupModel>>
    {
        Task<CustomerGroupModel> SearchGroup(string group_id);
        Task<object> JoinGroup(JObject joinGroupData);
        Task<CustomerGroupModel> CreateGroup(int gType, string group_name, string passcode, int customerid, int selectedMFIid);
        Task<GroupInviteModel> InviteGroup(GroupInviteModel groupInviteModel);
        // the institutions a group can be formed with
        new Task<IEnumerable<ZALMENIXModel>> GetList();
        new Task<IEnumerable<ZALMENIXModel>> GetList(int gType);
    }
}
