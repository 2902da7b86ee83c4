using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>Online itineraries, online orders and course bookings.</summary>
    public partial class RaceApi
    {
        static readonly string[] courseStatusMsg = { "未支付", "待使用", "已使用", "已退款", "已作废" };

        JObject Order(Func<JObject, bool> match)
        {
            return store.onlineOrders.FirstOrDefault(match);
        }

        /// <summary>TravelDetailResult: the itinerary (when there is one), the order, its lines, payments and customer.</summary>
        object Detail(JObject travel, JObject order)
        {
            var m = store.members.FirstOrDefault(p => p.id == (int)order["userid"]);
            var plain = (JObject)order.DeepClone();
            plain.Remove("appointments");
            plain.Remove("payments");
            return new
            {
                status = 1,
                data = new
                {
                    travelItinerary = travel,
                    appointments = order["appointments"],
                    order = plain,
                    crowdfundingUsers = store.userHorses.Where(h => (int)h["userid"] == (int)order["userid"]),
                    honour = "",
                    orderPayments = order["payments"],
                    students = store.students.Where(p => (int)p["userid"] == (int)order["userid"]),
                    user = m == null ? null : new { m.headurl, m.mobile, m.nickname, m.nickname2, username = m.nickname },
                }
            };
        }

        /// <summary>The refund of a paid order: what was paid less the fee at race.refundFeeRate.</summary>
        object RefundCheck(JObject order, out decimal amount, out decimal fee)
        {
            amount = fee = 0;
            if (order == null) return Server.Fail(-1, "订单不存在");
            if ((int)order["payment_status"] != 2 || (bool)order["refunded"]) return Server.Fail(-1, "订单未支付或已退款");
            fee = Math.Round((decimal)order["payedAmount"] * store.race.refundFeeRate, 2);
            amount = (decimal)order["payedAmount"] - fee;
            return null;
        }

        void AddOnline()
        {
            Add("GetTravelItineraries", r =>
            {
                var list = store.travels.Where(t => J.InDates(t["date"], r) && (r.Int("status", -1) < 0 || (int)t["status"] == r.Int("status"))
                    && (r.Int("travelType", -1) <= 0 || (int)t["travelType"] == r.Int("travelType")) && J.Matches(t, r["keywords"], "username", "mobile", "ordercode"))
                    .OrderByDescending(t => (DateTime)t["date"]).ToList();
                return new { status = 1, totalCount = list.Count, datas = Server.Page(list, r.Int("page", 1), r.Int("pageSize", 10)) };
            });
            Add("GetTravelItineraryDetail", r =>
            {
                var t = store.travels.FirstOrDefault(p => (int)p["id"] == r.Int("travelid"));
                return t == null ? Server.Fail(-1, "行程不存在") : Detail(t, Order(o => (int)o["id"] == (int)t["orderid"]));
            });
            Add("GetOrderDetail", r =>
            {
                var o = Order(p => (int)p["id"] == r.Int("orderId"));
                return o == null ? Server.Fail(-1, "订单不存在") : Detail(store.travels.FirstOrDefault(t => (int)t["orderid"] == (int)o["id"]), o);
            });
            Add("Travel_Complate", r =>
            {
                var t = store.travels.FirstOrDefault(p => (int)p["id"] == r.Int("travelid"));
                if (t == null || (int)t["status"] != 0) return Server.Fail(-1, "行程不存在或已确认");
                t["status"] = 1;
                t["complateTime"] = DateTime.Now;
                return new { status = 1, message = "行程确认成功", data = Order(o => (int)o["id"] == (int)t["orderid"])["payments"] };
            });
            Add("GetOrderList", r =>
            {
                var types = (r["orderTypes"] ?? "-1").Split(',').Select(p => int.Parse(p.Trim())).ToArray();
                var list = store.onlineOrders.Where(o => J.InDates(o["create_on"], r) && (types.Contains(-1) || types.Contains((int)o["typeid"]))
                    && (r.Int("paymentStatus", -1) < 0 || (int)o["payment_status"] == r.Int("paymentStatus")) && J.Matches(o, r["keywords"], "ordercode", "username", "mobile"))
                    .OrderByDescending(o => (DateTime)o["create_on"]).ToList();
                return new { status = 1, totalCount = list.Count, datas = Server.Page(list, r.Int("page", 1), r.Int("pageSize", 10)) };
            });
            Add("Order_CheckRefund", r =>
            {
                decimal amount, fee;
                var o = Order(p => (int)p["id"] == r.Int("orderid"));
                return RefundCheck(o, out amount, out fee) ?? new { status = 1, completed = (bool)o["completed"], payment_id = (int)o["payment_id"], refund_amount = amount, refund_fee = fee };
            });
            Add("OrderRefund", r =>
            {
                decimal amount, fee;
                var o = Order(p => (string)p["ordercode"] == r["ordercode"]);
                var refused = RefundCheck(o, out amount, out fee);
                if (refused != null) return refused;
                o["refunded"] = true;
                o["refund_amount"] = amount;
                o["remark"] = r["remark"];
                foreach (var t in store.travels.Where(t => (int)t["orderid"] == (int)o["id"])) t["status"] = 3;
                return new { status = 1, completed = true, payment_id = (int)o["payment_id"], refund_amount = amount, refund_fee = fee };
            });

            Add("GetCourseBookList", r =>
            {
                var list = (r["ordercode"] != null
                    ? store.courseBooks.Where(b => (string)b["ordercode"] == r["ordercode"])
                    : store.courseBooks.Where(b => (r["startDate"] == null && r["endDate"] == null || J.InDates(b["appointmentDate"], r))
                        && (r.Int("status") == 0 || (int)b["status"] == r.Int("status")) && J.Matches(b, r["keywords"], "bookcode", "ordercode", "mobile", "realname")))
                    .OrderBy(b => (DateTime)b["appointmentDate"]).ToList();
                foreach (var b in list) b["statusMsg"] = courseStatusMsg[(int)b["status"]];
                // Nine a page, as CourseBookSearchPage's pager counts: the call sends no page size.
                return new { status = 1, totalCount = list.Count, datas = r["ordercode"] != null ? list.ToArray() : Server.Page(list, r.Int("pageIndex", 1), 9) };
            });
            Add("CourseComplate", r => CourseTo(r["bookcode"], 2));
            Add("CourseNullify", r => CourseTo(r["bookcode"], 4));
            Add("CourseRefund", r => CoursesRefund(null, r["bookcode"]));
            Add("CoursesRefund", r => CoursesRefund(r["ordercode"], r["bookcodes"]));
            Add("GetStudentInfo", r =>
            {
                var st = store.students.FirstOrDefault(p => (int)p["id"] == r.Int("studentid"));
                return st == null ? Server.Fail(-1, "学员不存在") : new { status = 1, data = st };
            });
        }

        /// <summary>A booking waiting to be used (status 1) is confirmed (2) or nullified (4).</summary>
        object CourseTo(string bookcode, int status)
        {
            var b = store.courseBooks.FirstOrDefault(p => (string)p["bookcode"] == bookcode);
            var ok = b != null && (int)b["status"] == 1;
            if (ok) b["status"] = status;
            return new { status = 1, result = ok, message = ok ? "" : "课程不可操作" };
        }

        /// <summary>Refunds the named bookings of the order that are still waiting to be used.</summary>
        object CoursesRefund(string ordercode, string bookcodes)
        {
            var codes = (bookcodes ?? "").Split(',').Select(p => p.Trim()).ToArray();
            var books = store.courseBooks.Where(b => codes.Contains((string)b["bookcode"]) && (ordercode == null || (string)b["ordercode"] == ordercode) && (int)b["status"] == 1).ToList();
            if (books.Count == 0) return Server.Fail(-1, "没有可退的课程");
            foreach (var b in books) b["status"] = 3;
            return new { status = 1, completed = true, refund_amount = books.Sum(b => (decimal)b["dis_amount"]), refund_fee = 0m };
        }
    }
}
