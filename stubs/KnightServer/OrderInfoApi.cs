using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>{host}OrderInfo/{method}: online orders the till creates and pays (Admin's "../OrderInfo/" calls): member recharge.</summary>
    public class OrderInfoApi
    {
        const int RaceBalanceRecharge = 32;
        readonly Server server;
        Store store { get { return server.Store; } }
        public readonly Dictionary<string, Func<Req, object>> Handlers;

        public OrderInfoApi(Server server)
        {
            this.server = server;
            Handlers = new Dictionary<string, Func<Req, object>>
            {
                { "CreateOrder", CreateOrder },
                { "CashPayout", r => Pay(store.onlineOrders.FirstOrDefault(o => (int)o["id"] == r.Int("orderid")), 1, null, r) },
                { "PayOrder_Tenpay", r => Pay(store.onlineOrders.FirstOrDefault(o => (string)o["ordercode"] == r["ordercode"]), 8, "yyyyMMddHHmmss", r) },
                { "PayOrder_Alipay", r => Pay(store.onlineOrders.FirstOrDefault(o => (string)o["ordercode"] == r["ordercode"]), 4, "yyyy-MM-dd HH:mm:ss", r) },
            };
        }

        /// <summary>A stored-value recharge order for a member, priced from the chosen package (orderInfo.rechargeid).</summary>
        object CreateOrder(Req r)
        {
            var m = store.members.FirstOrDefault(p => p.id == r.Int("userid"));
            if (m == null) return Server.Fail(-1, "用户不存在");
            if (r.Int("orderType") != RaceBalanceRecharge) return Server.Fail(-1, "不支持的订单类型");
            var package = store.rechargeProjects.FirstOrDefault(p => (int)p["id"] == (int?)JObject.Parse(r["orderInfo"] ?? "{}")["rechargeid"]);
            if (package == null) return Server.Fail(-1, "充值套餐不存在");
            var id = J.NextId(store.onlineOrders);
            var order = JObject.FromObject(new
            {
                id, ordercode = "RC" + DateTime.Now.ToString("yyMMddHHmmss") + id, ordertitle = (string)package["title"], typeid = RaceBalanceRecharge,
                userid = m.id, username = m.nickname, m.mobile, price = (decimal)package["price"], payable_amount = (decimal)package["price"], payedAmount = 0m,
                rechargeValue = (decimal)package["value"], payment_id = 0, payment_status = 0, refunded = false, completed = false, create_on = DateTime.Now, payments = new JArray(),
            });
            store.onlineOrders.Add(order);
            return new { status = 1, orderid = id, ordercode = (string)order["ordercode"], amount = (decimal)order["price"], payment_status = 0, payedAmount = 0m };
        }

        /// <summary>Pays an unpaid recharge order in full (cash needs no code, Alipay/WeChat a pay code); the member's balance rises by the package value.</summary>
        object Pay(JObject order, int payId, string timeFormat, Req r)
        {
            if (order == null || (int)order["payment_status"] == 2) return Server.Fail(-1, "订单不存在或已支付");
            var amount = (decimal)order["payable_amount"];
            if (timeFormat != null && (string.IsNullOrEmpty(r["auth_code"]) || r.Dec("value") != amount)) return Server.Fail(-1, "付款码或金额错误");
            var trade = store.NewTrade(payId, (string)order["ordercode"], amount, (int)order["userid"]);
            var payment = JObject.FromObject(new { id = store.trades.Count, orderid = (int)order["id"], ordercode = (string)order["ordercode"], trade.trade_no, payid = payId, value = amount, refundedAmount = 0m, payment_status = 2, committime = trade.time });
            ((JArray)order["payments"]).Add(payment);
            order["payment_status"] = 2;
            order["payment_id"] = payId;
            order["payedAmount"] = amount;
            order["completed"] = true;
            store.members.First(p => p.id == (int)order["userid"]).balance += (decimal)order["rechargeValue"];
            if (timeFormat == null) return new { status = 1, data = payment };
            return new { status = 1, trade.trade_no, gmtPayment = trade.time.ToString(timeFormat) };
        }
    }
}
