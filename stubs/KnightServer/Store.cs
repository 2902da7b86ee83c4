using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>
    /// The stand-in's data: seeded from KnightData.json (field names as the client's result classes read them),
    /// plus what calls write (sessions, trades, slot locks, discount audits, synchronised orders and balances).
    /// </summary>
    public class Store
    {
        public Race race;
        public JObject version;
        public int projectVersion;
        public JArray projects;
        public List<Staff> staff = new List<Staff>();
        public List<Member> members = new List<Member>();
        public List<JObject> travels = new List<JObject>();
        /// <summary>Online orders (OrderInfoResult fields, with their appointments and payments).</summary>
        public List<JObject> onlineOrders = new List<JObject>();
        public List<JObject> courseBooks = new List<JObject>();
        public List<JObject> students = new List<JObject>();
        public List<JObject> userHorses = new List<JObject>();
        public List<JObject> horses = new List<JObject>();
        public List<JObject> notices = new List<JObject>();
        public List<JObject> workPlans = new List<JObject>();
        public List<JObject> images = new List<JObject>();
        public List<JObject> receipts = new List<JObject>();
        public List<JObject> rechargeProjects = new List<JObject>();
        public List<JObject> withdrawals = new List<JObject>();
        public List<JObject> coaches = new List<JObject>();
        public List<JObject> remarks = new List<JObject>();
        /// <summary>Image files served under imagePath/ and thumbnails/ (name → base64).</summary>
        public Dictionary<string, string> files = new Dictionary<string, string>();

        public Dictionary<string, Staff> sessions = new Dictionary<string, Staff>();
        public List<Trade> trades = new List<Trade>();
        public List<SlotLock> locks = new List<SlotLock>();
        public List<Audit> audits = new List<Audit>();
        public Dictionary<Guid, JObject> orders = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> balances = new Dictionary<Guid, JObject>();

        /// <summary>
        /// The staff member whose Login issued the bearer token. The upload and download calls send no
        /// Authorization header; for them the `operate` of a logged-in staff member is taken.
        /// </summary>
        public Staff SessionOf(Req req)
        {
            Staff s;
            if (req.HasAuthorization) return req.Token != null && sessions.TryGetValue(req.Token, out s) ? s : null;
            return sessions.Values.FirstOrDefault(p => p.id == req.Int("operate", -1));
        }

        public Trade NewTrade(int payId, string outTradeNo, decimal amount, int userid = 0)
        {
            var trade = new Trade { trade_no = DateTime.Now.ToString("yyyyMMddHHmmss") + (trades.Count + 1).ToString("D6"), out_trade_no = outTradeNo, payId = payId, amount = amount, userid = userid, time = DateTime.Now };
            trades.Add(trade);
            return trade;
        }
    }

    public static class J
    {
        /// <summary>True when the date lies in [start, end + 1 day) of the request's startDate/endDate (either may be absent).</summary>
        public static bool InDates(JToken date, Req r)
        {
            if (date == null || date.Type == JTokenType.Null) return false;
            var d = (DateTime)date;
            var start = r.Date("startDate");
            var end = r.Date("endDate");
            return (start == null || d >= start.Value.Date) && (end == null || d < end.Value.Date.AddDays(1));
        }

        /// <summary>True when there is no keyword or one of the fields contains it.</summary>
        public static bool Matches(JObject o, string keywords, params string[] fields)
        {
            return string.IsNullOrEmpty(keywords) || fields.Any(f => ((string)o[f] ?? "").Contains(keywords));
        }

        public static int NextId(IEnumerable<JObject> list)
        {
            return list.Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1;
        }
    }

    public class Race
    {
        public int id;
        public string name;
        public string mobile;
        public decimal balance;
        /// <summary>The lowest discount the manager approves on a discount application.</summary>
        public decimal approveDiscount;
        public JArray otherPayTypes;
        public decimal kpi;
        /// <summary>The share of a paid online order kept as the fee when it is refunded.</summary>
        public decimal refundFeeRate;
        /// <summary>The merchant's payment QR code (GetAuthorCode).</summary>
        public string authorCode;
    }

    public class Staff
    {
        public int id;
        public string username;
        public string password;
        public string realName;
        public decimal maxDiscount;
    }

    public class Member
    {
        public int id;
        public string mobile;
        public string linkphone;
        public string nickname;
        public string nickname2;
        public string headurl;
        /// <summary>The member's pay code, entered on stored-value pay.</summary>
        public string code;
        public decimal balance;
        public JObject UserVip;
    }

    /// <summary>A payment taken by the backend (member stored value, Alipay, WeChat, cash).</summary>
    public class Trade
    {
        public string trade_no;
        public string out_trade_no;
        public int payId;
        public decimal amount;
        public decimal refunded;
        public int userid;
        public DateTime time;
    }

    public class SlotLock
    {
        public string ordercode;
        public int timeid;
        public int typeid;
        public int objectid;
        public DateTime date;
        public int userid;
        public bool validated;
    }

    public class Audit
    {
        public int id;
        public int staffId;
        public JArray projects;
        /// <summary>1 approved, 2 rejected.</summary>
        public int result;
    }
}
