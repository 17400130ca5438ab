/*
 * Reads one named configuration value asynchronously, from the sensitive configuration when asked.
 */
using System.Threading.Tasks;

namespace SellaLor
{
    public interface IConfigFetcher
    {
        Task<string> GetAsync(string configElementName, bool readFromSensitiveConfig = false);
    }
}
