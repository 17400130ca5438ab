/*
 * Contract for searching loan plans with the criteria held in a SearchLoanPlanModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ISearchLoanPlanListService : IDataService<Loan_Option>
    {
        Task<IEnumerable<Loan_Option>> GetLoanPlanList(SearchLoanPlanModel item);
    }
}
