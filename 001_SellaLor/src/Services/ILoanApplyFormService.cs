/*
 * Lists for the loan application form, mostly keyed by institution id: companies through
 * IDataService, advance companies, a company's departments, and a customer lookup by id and phone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ILoanApplyFormService : IDataService<IEnumerable<CompanyModel>>
    {
        Task<IEnumerable<LoanAdvanceCompanyModel>> GetLoanAdvanceCompanyList(int zalmenix_id);
        Task<IEnumerable<DepartmentModel>> GetDepartmentList(int zalmenix_id, long company_id);
        Task<IEnumerable<CustomerModel>> GetCustomer(int customer_id, string phone_no);
    }
}
