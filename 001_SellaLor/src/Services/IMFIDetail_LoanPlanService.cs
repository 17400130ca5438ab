/*
 * Contract for listing an institution's loan plans of one loan type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMFIDetail_LoanPlanService
    {
        Task<IEnumerable<Loan_Option>> GetList(int zalmenix_id, int loan_type);
    }
}
