using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>{host}CashRaceAPI/{method}: the staff session's calls (KnightRaceRequest, Admin).</summary>
    public partial class RaceApi
    {
        readonly Server server;
        Store store { get { return server.Store; } }
        public readonly Dictionary<string, Func<Req, object>> Handlers;

        public RaceApi(Server server)
        {
            this.server = server;
            Handlers = new Dictionary<string, Func<Req, object>>
            {
                { "Login", Login },
                { "LoginByToken", LoginByToken },
                { "PayOrder_RaceMember", PayOrder_RaceMember },
                { "FacePayOrderOrderRefund", FacePayOrderOrderRefund },
                { "TimesUsed_Lock", TimesUsed_Lock },
                { "TimesUsed_Unlock", r => { store.locks.RemoveAll(l => l.ordercode == r["ordercode"] && !l.validated); return new { status = 1 }; } },
                { "TimesUsed_Validate", r => { store.locks.Where(l => l.ordercode == r["ordercode"]).ToList().ForEach(l => l.validated = true); return new { status = 1 }; } },
                { "DiscountApply", DiscountApply },
                { "DiscountQuery", r => { var a = store.audits.FirstOrDefault(p => p.id == r.Int("id")); return a == null ? Server.Fail(-1, "申请不存在") : new { status = 1, data = a.result }; } },
                { "DialyBalanceMessage", DialyBalanceMessage },
            };
            AddOnline();
            AddMembers();
            AddOffice();
        }

        void Add(string method, Func<Req, object> handler)
        {
            Handlers.Add(method, handler);
        }

        object LoginReply(Staff s)
        {
            var token = Guid.NewGuid().ToString("N");
            store.sessions[token] = s;
            return new { status = 1, message = "", secret = Guid.NewGuid().ToString("N"), operate = s.id, token, s.realName, s.maxDiscount, raceid = store.race.id, raceName = store.race.name };
        }

        object Login(Req r)
        {
            var s = store.staff.FirstOrDefault(p => p.username == r["username"] && p.password == r["password"]);
            if (s == null || r.Int("raceId") != store.race.id) return Server.Fail(-1, "用户名或密码错误");
            return LoginReply(s);
        }

        object LoginByToken(Req r)
        {
            Staff s;
            if (r["token"] == null || !store.sessions.TryGetValue(r["token"], out s) || s.username != r["username"]) return Server.Fail(-201, "登录已失效");
            return LoginReply(s);
        }

        /// <summary>Stored-value pay: auth_code is the member's pay code; a short balance gets -69634 with the member, a payment the member with the balance left.</summary>
        object PayOrder_RaceMember(Req r)
        {
            var m = store.members.FirstOrDefault(p => p.code == r["auth_code"]);
            if (m == null) return Server.Fail(-1, "会员码无效");
            var amount = r.Dec("total_amount");
            if (amount <= 0) return Server.Fail(-1, "支付金额错误");
            if (m.balance < amount)
                return new { status = -69634, message = "用户余额不足!", raceMember = RaceMember(m) };
            m.balance -= amount;
            var t = store.NewTrade(3, r["out_trade_no"], amount, m.id);
            return new { status = 1, t.trade_no, gmtPayment = t.time.ToString("yyyy-MM-dd HH:mm:ss"), raceMember = RaceMember(m) };
        }

        static object RaceMember(Member m)
        {
            return new { userid = m.id, m.nickname, m.mobile, memberBalance = m.balance };
        }

        /// <summary>Refunds at most what is left of the payment on that trade; stored value goes back to the member.</summary>
        object FacePayOrderOrderRefund(Req r)
        {
            var t = store.trades.FirstOrDefault(p => p.trade_no == r["trade_no"]);
            if (t == null) return Server.Fail(-1, "交易不存在");
            var amount = r.Dec("refund_amount");
            if (amount <= 0 || amount > t.amount - t.refunded)
                return new { status = -16409, message = "退款金额错误!", total_amount = t.amount, refundable_amount = t.amount - t.refunded };
            t.refunded += amount;
            var m = store.members.FirstOrDefault(p => t.payId == 3 && p.id == t.userid);
            if (m != null) m.balance += amount;
            return new { status = 1, total_amount = t.amount, refundable_amount = t.amount - t.refunded };
        }

        /// <summary>Locks coach/horse slots for an order; a slot held by another order is refused.</summary>
        object TimesUsed_Lock(Req r)
        {
            var code = r["ordercode"];
            var wanted = JArray.Parse(r["datas"] ?? "[]").Select(d => new SlotLock { ordercode = code, timeid = (int)d["timeid"], typeid = (int)d["typeid"], objectid = (int)d["objectid"], date = ((DateTime)d["date"]).Date, userid = (int)d["userid"] }).ToList();
            if (wanted.Any(w => store.locks.Any(l => l.ordercode != code && l.timeid == w.timeid && l.typeid == w.typeid && l.objectid == w.objectid && l.date == w.date)))
                return Server.Fail(-1, "所选时段已被占用");
            store.locks.RemoveAll(l => l.ordercode == code);
            store.locks.AddRange(wanted);
            return new { status = 1 };
        }

        /// <summary>Opens an audit; the manager approves when every discount is at or above race.approveDiscount.</summary>
        object DiscountApply(Req r)
        {
            var projects = JArray.Parse(r["projects"] ?? "[]");
            if (projects.Count == 0) return Server.Fail(-1, "没有需要审核的项目");
            var a = new Audit { id = store.audits.Count + 1, staffId = r.Staff.id, projects = projects };
            a.result = projects.All(p => (decimal)p["discount"] >= store.race.approveDiscount) ? 1 : 2;
            store.audits.Add(a);
            return new { status = 1, message = "已提交审核", data = a.id };
        }

        /// <summary>Sends the settlement of a balance the till has synchronised.</summary>
        object DialyBalanceMessage(Req r)
        {
            JObject b;
            Guid id;
            if (!Guid.TryParse(r["id"], out id) || !store.balances.TryGetValue(id, out b)) return Server.Fail(-1, "日结不存在");
            b["messaged"] = true;
            return new { status = 1, message = string.Format("{0:yyyy-MM-dd} 日结：收入{1}，支出{2}", (DateTime)b["workDate"], b["totalIncome"], b["totalExpense"]) };
        }
    }
}
