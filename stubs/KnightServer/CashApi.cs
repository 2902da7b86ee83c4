using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>{host}CashAPI/{method}: the till's own calls (KnightRequest).</summary>
    public class CashApi
    {
        readonly Server server;
        Store store { get { return server.Store; } }
        public readonly Dictionary<string, Func<Req, object>> Handlers;

        public CashApi(Server server)
        {
            this.server = server;
            Handlers = new Dictionary<string, Func<Req, object>>
            {
                { "BindMachine", BindMachine },
                { "GetTime", r => new { status = 1, data = DateTime.Now } },
                { "CheckVersion", CheckVersion },
                { "GetRaceInfo", r => new { status = 1, data = store.race } },
                { "DownloadProjectDatas2", DownloadProjectDatas2 },
                { "OrderSynchronous", r => Synchronous(r, store.orders) },
                { "DailyBalanceSynchronous", r => Synchronous(r, store.balances) },
                { "GetKnightNotices", r => new { status = 1, datas = store.notices.OrderByDescending(n => (DateTime)n["releaseTime"]) } },
                { "GetHorsesInfo", r => new { status = 1, datas = store.horses.Where(h => r.Int("status", -1) < 0 || (int)h["ridingStatus"] == r.Int("status")) } },
                { "DownloadCurrentDateDatas", r => new { status = 1, message = string.Format("今日课程{0}节", store.courseBooks.Count(b => ((DateTime)b["appointmentDate"]).Date == DateTime.Today)) } },
                { "DownloadHorseDatas", r => new { status = 1, message = string.Format("马匹{0}匹", store.horses.Count) } },
            };
        }

        /// <summary>The machine binding is a licence check that only the club's backend grants: always refused.</summary>
        object BindMachine(Req r)
        {
            return Server.Fail(-1, "替身后台不授予机器绑定");
        }

        /// <summary>The current program version and the database scripts newer than the till's databaseVersion.</summary>
        object CheckVersion(Req r)
        {
            var have = r.Int("databaseVersion");
            var data = (JObject)store.version.DeepClone();
            data["dataVersions"] = new JArray(((JArray)store.version["dataVersions"]).Where(v => (int)v["version"] > have));
            return new { status = 1, data };
        }

        /// <summary>The catalogue when the till's version is older than the store's, else no datas.</summary>
        object DownloadProjectDatas2(Req r)
        {
            var newer = r["version"] == null || r.Int("version") < store.projectVersion;
            return new { status = 1, version = store.projectVersion, datas = newer ? store.projects : new JArray() };
        }

        /// <summary>Keeps each record sent (by id, later sends replace earlier) and returns the ids taken.</summary>
        object Synchronous(Req r, Dictionary<Guid, JObject> into)
        {
            var taken = new List<Guid>();
            foreach (JObject item in JArray.Parse(r["data"] ?? "[]"))
            {
                Guid id;
                if (!Guid.TryParse((string)item["id"], out id)) continue;
                into[id] = item;
                taken.Add(id);
            }
            return new { status = 1, datas = taken };
        }
    }
}
