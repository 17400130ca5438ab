using System.Threading.Tasks;

namespace SellaLor.Util
{
    /// <summary>
    /// The first use waits until config.xml is read, on a pool thread.
    /// </summary>
    public static class Rest_API_CONSTANT
    {
        // the server the app posts to: <baseurl> of Config/config.xml (tests may point it elsewhere)
        public static string API_URL = Task.Run(() => new ConfigFetcher().GetAsync("baseurl")).Result ?? "http://127.0.0.1:5080/";
    }
}
