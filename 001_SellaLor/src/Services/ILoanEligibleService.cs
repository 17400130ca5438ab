/*
 * Contract for a loan plan's eligibility rules of one EligibleValueType, the townships an
 * institution is licensed in, and the pages of a loan plan option.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ILoanEligibleService
    {
        Task<IEnumerable<LoanEligibleModel>> GetEligibleRuleList(long loanPlanId, EligibleValueType eligibleType);
        Task<IEnumerable<ZALMENIXLicenseAreaModel>> GetZALMENIXLicenseAreaTownship(long zalmenix_id);
        Task<IEnumerable<LoanPlanPage>> GetPageList(int optionid);
    }
}
