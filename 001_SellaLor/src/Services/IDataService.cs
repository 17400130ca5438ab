/*
 * Async fetch contract with an argument-free overload and one that takes a zalmenix_id.
 */
using System.Threading.Tasks;

namespace SellaLor.Services
{
    public interface IDataService<T>
    {
        Task<T> GetList();
        Task<T> GetList(int zalmenix_id);
    }
}
