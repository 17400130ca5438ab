// Stands in for the WaLoan backend: reading a request (JSON body or multipart file, login token) and building its answers.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace WaLoanServer
{
    /// <summary>
    /// Parses a request: multipart form fields and its first file, or else a JSON object body,
    /// unparsable text leaving the body empty. The last |-separated part of the Authorization
    /// header (else the Header header), minus Bearer, names the session, which sets Me only for a
    /// registered customer. Api builds JSON answers, pages lists by pageSize and Cur_Row, and
    /// formats money.
    /// </summary>
    public class Req
    {
        public JObject B = new JObject();
        public Customer Me;
        public string Token;
        public IFormFile File;
        public HttpContext Ctx;

        public static async Task<Req> Read(HttpContext ctx, Store store)
        {
            var r = new Req { Ctx = ctx };
            if (ctx.Request.ContentType?.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) == true)
            {
                var form = await ctx.Request.ReadFormAsync();
                r.File = form.Files.FirstOrDefault();
                foreach (var kv in form)
                {
                    r.B[kv.Key] = kv.Value.ToString();
                }
            }
            else
            {
                var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                try
                {
                    if (JToken.Parse(text) is JObject o)
                    {
                        r.B = o;
                    }
                }
                catch (Exception)
                {
                }
            }
            // "Bearer phone|imei|token": the token part names the session.
            var h = ctx.Request.Headers.Authorization.ToString();
            if (string.IsNullOrEmpty(h))
            {
                h = ctx.Request.Headers["Header"].ToString();
            }
            r.Token = h.Split('|').Last().Replace("Bearer", "").Trim();
            lock (store)
            {
                if (r.Token != "" && store.Sessions.TryGetValue(r.Token, out var id) && store.ById(id).Registered)
                {
                    r.Me = store.ById(id);
                }
            }
            return r;
        }

        JToken Get(string k)
        {
            var t = B.GetValue(k, StringComparison.OrdinalIgnoreCase);
            return t == null || t.Type == JTokenType.Null ? null : t;
        }

        public bool Has(string k) => Get(k) != null && Get(k).ToString() != "";
        public string S(string k) => Get(k)?.ToString();
        public decimal M(string k) =>
            decimal.TryParse((S(k) ?? "").Replace(",", ""), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public long L(string k) => (long)M(k);
        public int I(string k) => (int)M(k);
        public string R(string k) => Ctx.Request.RouteValues.TryGetValue(k, out var v) ? v?.ToString() : null;
        public long RL(string k) => long.TryParse(R(k), out var v) ? v : 0;
    }

    public static class Api
    {
        public static JObject J(params (string k, object v)[] p)
        {
            var o = new JObject();
            foreach (var (k, v) in p)
            {
                o[k] = v == null ? JValue.CreateNull() : v as JToken ?? JToken.FromObject(v);
            }
            return o;
        }

        // {"data":{status, statuscode, ...}}: the shape nearly every caller reads.
        public static JObject D(int code, params (string k, object v)[] more)
        {
            var d = J(("status", code == 1 ? "success" : "fail"), ("statuscode", code));
            foreach (var (k, v) in more)
            {
                d[k] = v == null ? JValue.CreateNull() : v as JToken ?? JToken.FromObject(v);
            }
            return J(("data", d));
        }

        public static JObject Msg(int code, string message) => D(code, ("message", message));

        // Callers that read statuscode at the top level.
        public static JObject Top(int code, object data = null) =>
            J(("statuscode", code), ("status", code == 1 ? "success" : "fail"), ("data", data ?? ""));

        public static JArray Page(IEnumerable<JObject> items, Req r)
        {
            int size = r.I("pageSize"), row = Math.Max(1, r.I("Cur_Row"));
            return new JArray(size > 0 ? items.Skip((row - 1) * size).Take(size) : items);
        }

        public static string Money(decimal d) => d.ToString("#,0", CultureInfo.InvariantCulture);
    }
}
