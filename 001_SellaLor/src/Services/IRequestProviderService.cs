using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SellaLor.Services
{
    // each returns the server's answer, or "false" when there is none
    public interface IRequestProviderService
    {
        Task<string> HttpPostMobileApi(JObject data, string url, string header);
        /// <summary>
        /// Argument order differs: PostAsync takes the url first, HttpPostMobileApi the data first.
        /// The file call reads the file at filePath.
        /// </summary>
        Task<string> PostAsync(string url, JObject data, string header);
        Task<string> HttpPostFileMobileApi(JObject data, string url, string filePath);
    }
}
