using System.Threading.Tasks;
using SellaLor.Models;
using SellaLor.Services;

namespace SellaLor
{
    public interface ILogoutService : IDataService<CustomerModel>
    {
        Task<object> Logout(int customerID);
    }
}
