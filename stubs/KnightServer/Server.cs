// Stand-in for the club backend that the cashier program calls at its `host` setting:
// {host}CashAPI/{method}, {host}CashRaceAPI/{method}, {host}OrderInfo/{method} (POST forms answered with JSON)
// and the image files under {host}imagePath/ and {host}thumbnails/.
// Written from this repository's callers only (DAL, SoltaTix). Every answer is computed from the request
// and an in-memory store seeded from KnightData.json beside this program; writes show in later reads.
// Request signatures are not checked. The machine binding (BindMachine) is always refused: it is a licence check.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    public class Server : IDisposable
    {
        static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : "http://127.0.0.1:8086/");
            server.Start();
            Console.WriteLine("KnightServer listening on " + server.prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        readonly HttpListener listener = new HttpListener();
        readonly string prefix;
        readonly string dataFile;
        readonly Dictionary<string, Dictionary<string, Func<Req, object>>> areas;

        public Store Store { get; private set; }

        public Server(string prefix, string dataFile = null)
        {
            this.prefix = prefix;
            this.dataFile = dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "KnightData.json");
            Reset();
            areas = new Dictionary<string, Dictionary<string, Func<Req, object>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "CashAPI", new CashApi(this).Handlers },
                { "CashRaceAPI", new RaceApi(this).Handlers },
                { "OrderInfo", new OrderInfoApi(this).Handlers },
            };
            listener.Prefixes.Add(prefix);
        }

        /// <summary>Reloads the store from the data file (sessions and writes are dropped).</summary>
        public void Reset()
        {
            var data = JToken.Parse(File.ReadAllText(dataFile));
            foreach (var v in data.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).StartsWith("today")).ToList())
                v.Value = Today((string)v);
            Store = data.ToObject<Store>();
        }

        /// <summary>Dates in the data file may be written relative to the day it is loaded: "today", "today+2 10:30", "today-1".</summary>
        static DateTime Today(string text)
        {
            var parts = text.Substring(5).Split(' ');
            var day = DateTime.Today.AddDays(parts[0].Length > 0 ? int.Parse(parts[0]) : 0);
            return parts.Length > 1 ? day.Add(TimeSpan.Parse(parts[1])) : day;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Stops answering until Start is called again, as a backend that cannot be reached.</summary>
        public void Stop()
        {
            listener.Stop();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                var parts = ctx.Request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
                object result;
                lock (this)
                    result = Dispatch(parts[0], parts.Length > 1 ? parts[1] : "", ctx.Request);
                if (result == null)
                {
                    ctx.Response.StatusCode = 404;
                }
                else
                {
                    var bytes = result as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                    ctx.Response.ContentType = result is byte[] ? "application/octet-stream" : "application/json; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { status = -1, message = e.Message }));
                try { ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); } catch { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }

        object Dispatch(string area, string method, HttpListenerRequest request)
        {
            if (area == "imagePath" || area == "thumbnails")
            {
                string file;
                return Store.files.TryGetValue(Uri.UnescapeDataString(method), out file) ? Convert.FromBase64String(file) : null;
            }
            Dictionary<string, Func<Req, object>> handlers;
            Func<Req, object> handler;
            if (!areas.TryGetValue(area, out handlers) || !handlers.TryGetValue(method, out handler)) return null;

            var req = new Req(request);
            if (!area.Equals("CashAPI", StringComparison.OrdinalIgnoreCase) && method != "Login" && method != "LoginByToken")
            {
                req.Staff = Store.SessionOf(req);
                if (req.Staff == null) return Fail(-201, "用户掉线，请重新登录！");
            }
            return handler(req);
        }

        public static object Fail(int status, string message)
        {
            return new { status, message };
        }

        /// <summary>Pages a list by a 1-based page number.</summary>
        public static T[] Page<T>(IEnumerable<T> items, int page, int pageSize)
        {
            var list = new List<T>(items);
            if (pageSize <= 0) return list.ToArray();
            var skip = (Math.Max(page, 1) - 1) * pageSize;
            return list.GetRange(Math.Min(skip, list.Count), Math.Max(0, Math.Min(pageSize, list.Count - skip))).ToArray();
        }
    }

    /// <summary>One call: form fields (then query string), the bearer token, and the staff member logged in.</summary>
    public class Req
    {
        readonly NameValueCollection form;
        readonly NameValueCollection query;
        public readonly string Token;
        public readonly bool HasAuthorization;
        public readonly byte[] Body;
        public readonly string ContentType;
        public Staff Staff;

        public Req(HttpListenerRequest request)
        {
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                Body = ms.ToArray();
            }
            ContentType = request.ContentType ?? "";
            form = new NameValueCollection();
            if (!ContentType.StartsWith("multipart/"))
                foreach (var pair in Encoding.UTF8.GetString(Body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    form[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
                }
            query = request.QueryString;
            var auth = request.Headers["Authorization"];
            HasAuthorization = auth != null;
            Token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : null;
        }

        // Not System.Web's HttpUtility: under Mono loading System.Web here drops the test process's appSettings.
        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        public string this[string key] { get { return form[key] ?? query[key]; } }

        public int Int(string key, int otherwise = 0)
        {
            int v;
            return int.TryParse(this[key], out v) ? v : otherwise;
        }

        public decimal Dec(string key)
        {
            decimal v;
            return decimal.TryParse(this[key], NumberStyles.Number, CultureInfo.CurrentCulture, out v) ? v : 0;
        }

        public DateTime? Date(string key)
        {
            DateTime v;
            return DateTime.TryParse(this[key], out v) ? v : (DateTime?)null;
        }
    }
}
