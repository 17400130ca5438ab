/*
 * Sends every request of the app as an HTTP POST through one shared HttpClient and hands back the
 * response body as a string. The JSON and file methods differ only in how they build the body;
 * both go through Send, which resolves the relative url against the configured server address,
 * adds the Authorization header, and turns an empty body or any exception into the string "false".
 * Callers therefore compare against "false" instead of catching. The class is registered with the
 * Xamarin.Forms DependencyService, which is how the services below obtain it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SellaLor.Util;
using Xamarin.Forms;

[assembly: Dependency(typeof(SellaLor.Services.RequestProvider.RequestProviderService))]
namespace SellaLor.Services.RequestProvider
{
    public class RequestProviderService : IRequestProviderService
    {
        /// <summary>
        /// One client serves all calls and all instances; HttpClient is meant to be reused, and
        /// creating one per request can exhaust sockets.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public Task<string> HttpPostMobileApi(JObject data, string url, string header)
        {
            // A null data posts the empty object "{}" rather than no body.
            return Send(url, () => new StringContent((data ?? new JObject()).ToString(), Encoding.UTF8, "application/json"), header);
        }

        public Task<string> PostAsync(string url, JObject data, string header)
        {
            // The same request with its arguments in another order.
            return HttpPostMobileApi(data, url, header);
        }

        public Task<string> HttpPostFileMobileApi(JObject data, string url, string filePath)
        {
            // The body is built by a factory that Send calls inside its try, so a missing or
            // unreadable file throws there and comes back as "false". The empty header makes Send
            // use the stored login header.
            return Send(url, () =>
            {
                var content = new MultipartFormDataContent();
                // The file goes in a form part named "file" under its own name, e.g.
                // /tmp/UserProfilePhoto.jpg is sent as UserProfilePhoto.jpg.
                content.Add(new ByteArrayContent(File.ReadAllBytes(filePath)), "file", Path.GetFileName(filePath));
                return content;
            }, "");
        }

        // posts to the server named by Rest_API_CONSTANT.API_URL; the Authorization header is the one
        // passed, else the "Bearer phone|IMEI|token" kept in the Header setting after login
        async Task<string> Send(string url, Func<HttpContent> content, string header)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Rest_API_CONSTANT.API_URL), url));
                request.Content = content();
                if (string.IsNullOrEmpty(header))
                {
                    header = GlobalFunction.ReadAppSetting("Header");
                }
                // When neither the argument nor the setting holds a value, the request goes out
                // without an Authorization header.
                if (!string.IsNullOrEmpty(header))
                {
                    // TryAddWithoutValidation adds the value without parsing it.
                    request.Headers.TryAddWithoutValidation("Authorization", header);
                }
                // The status code is not looked at, so an error response's body is returned like
                // any other. ConfigureAwait(false) keeps the continuations off the UI thread,
                // which the callers' blocking .Result needs.
                var response = await client.SendAsync(request).ConfigureAwait(false);
                string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty body is reported the same way as a failure.
                return string.IsNullOrEmpty(result) ? "false" : result;
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad url, a network error or a timeout, is written to the
                // console and reported as "false".
                Console.WriteLine(ex.Message);
                return "false";
            }
        }
    }
}
