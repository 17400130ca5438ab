/*
 * Group loan calls built on IDataService, whose GetList overloads here yield group members. It
 * adds calls for listing groups and members, approval by the leader, leaving, kicking and
 * deleting, loan option lookups, and saving a group photo from a file path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IGroupLoanService : IDataService<IEnumerable<CustomerGroupMemberModel>>
    {
        Task<IEnumerable<CustomerGroupMemberModel>> GetGroupList(int customerid, long mfiid);
        /// <summary>
        /// Several calls return Task&lt;object&gt;, so callers receive an untyped result that they
        /// must cast or inspect.
        /// </summary>
        Task<object> SetLeaderLoanApprove(long customergroupid);
        Task<object> LeaveGroup(long group_memberid, long customer_groupid, long customerid);
        Task<object> DeleteGroup(long customer_groupid);
        Task<IEnumerable<CustomerGroupMemberModel>> GetGroupMemberList(long customer_groupid);
        Task<IEnumerable<Loan_Option>> GetGroupLoanPlanList(long zalmenix_id, int loan_type);
        Task<IEnumerable<Loan_Option>> SelectedLoanOption(long zalmenix_id, long loanoption_id);
        Task<object> KickMember(long group_memberid, long customer_groupid);
        Task<object> GetGroupMemberChosenLoan(long optionid, long customerid, long customer_groupid);
        Task<CustomerGroupModel> GetGroupByCustGroupID(long customer_groupid);
        Task<object> SaveGroupPhoto(string file_Path, long customer_groupid);
    }
}
