/*
 * Contract for logging a customer out by id, on top of IDataService.
 */
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface ILogoutService : IDataService<CustomerModel>
    {
        Task<object> Logout(int customerID);
    }
}
