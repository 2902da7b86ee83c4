/*
 * Drives the Admin calls behind the pages and dialogs against the server that Backend starts, each
 * test logging in on fresh seed data. Calls are chained so that a later one shows the server state
 * an earlier one changed, such as a refund or voucher verification refused the second time.
 * Replies are read as task results, callback replies are bridged through TaskCompletionSource, and
 * zipped documents are opened with Unzip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using DAL;
using DAL.DataContext;
using DAL.Model;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The backend calls of the pages and dialogs, made as the pages make them.</summary>
    public class PageBackendTests : Backend
    {
        /// <summary>
        /// Returns the failed task's inner exception after asserting its exact type.
        /// </summary>
        static T Fails<T>(Task task) where T : Exception
        {
            return Assert.IsType<T>(Assert.Throws<AggregateException>(() => task.Wait()).InnerException);
        }

        /// <summary>
        /// Reads the whole reply into memory, then returns the named entry's text; if the entry is
        /// missing, GetEntry returns null and the call throws.
        /// </summary>
        static string Unzip(Stream stream, string entry)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            using (var zip = new ZipArchive(ms))
            using (var reader = new StreamReader(zip.GetEntry(entry).Open()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void An_online_order_is_listed_checked_and_refunded_once()
        {
            var admin = Login();
            // With these filters, the last seven days hold only the seeded online order KO0501.
            var list = admin.GetOrderListAsync(DateTime.Today.AddDays(-7), DateTime.Today, "1, 2", 2, null, 1, 9).Result;
            Assert.Equal(new[] { "KO0501" }, list.datas.Select(o => o.ordercode));

            // The check for order 501 reports a fee of 20 and a refundable 380, and the refund
            // returns that 380. A second refund of it fails, and so does a check of order 503.
            var check = admin.OrderCheckRefund(501).Result;
            Assert.Equal(20m, check.refund_fee);
            Assert.Equal(380m, check.refund_amount);
            Assert.Equal(380m, admin.OrderRefundAsync("KO0501", "客人取消").Result.refund_amount);
            Fails<KnightException>(admin.OrderRefundAsync("KO0501", "客人取消"));
            Fails<KnightException>(admin.OrderCheckRefund(503));
        }

        [Fact]
        public void Confirming_an_itinerary_returns_its_payments_once()
        {
            var admin = Login();
            // Confirming itinerary 301 returns its single payment of 400 under pay id 4;
            // confirming it again fails.
            var payments = admin.TravelComplateAsync(301).Result.data;
            Assert.Equal(400m, payments.Single().value);
            Assert.Equal(4, payments.Single().payid);
            Fails<KnightException>(admin.TravelComplateAsync(301));
        }

        [Fact]
        public void Course_bookings_are_confirmed_nullified_or_refunded_while_waiting()
        {
            var admin = Login();
            // Completing CB0401 succeeds, after which nullifying it returns false. The batch
            // refund returns 300, and CB0402 cannot then be refunded again.
            Assert.True(admin.CourseComplateAsync("CB0401").Result.result);
            Assert.False(admin.CourseNullifyAsync("CB0401").Result.result);
            Assert.Equal(300m, admin.CoursesRefundAsync("KO0502", "CB0401,CB0402").Result.refund_amount);
            Fails<KnightException>(admin.CoursesRefundAsync("KO0502", "CB0402"));

            // The member and student lookups return nested records: the member's VIP level and the
            // seller on the student's VIP.
            var user = admin.GetUserInfoAsync(101).Result.data;
            Assert.Equal("黄金会籍", user.UserVip.vipname);
            var student = admin.GetStudentInfoAsync(201).Result.data;
            Assert.Equal("周小骑", student.realname);
            Assert.Equal("李店长", student.StudentUserVIP.Seller.realname);
        }

        [Fact]
        public void A_new_member_is_found_by_mobile_and_registered_once()
        {
            var admin = Login();
            // Registering a mobile returns status 1, a prefix search finds it once, and
            // registering the same number again throws.
            Assert.Equal(1, admin.AddRaceUser("13900000009").status);
            var found = admin.GetUsers("1390000").Result;
            Assert.Equal(1, found.totalCount);
            Assert.Equal("13900000009", found.datas.Single().mobile);
            Assert.Throws<KnightException>(() => admin.AddRaceUser("13900000009"));
            Assert.Equal("闪电", admin.User_HorseList(101).Result.datas.Single().horsename);
        }

        [Fact]
        public void A_paid_recharge_order_raises_the_member_balance()
        {
            var admin = Login();
            // Member 102 starts at 1100 - 1000 = 100. A cash-paid recharge of 1000 raises it to
            // 1100.
            var package = admin.Race_BalanceRecharge().Result.datas.First();
            var cash = admin.CreateOrder(102, OrderType.RaceBalanceRecharge, new { rechargeid = package.id });
            Assert.Equal(1000m, cash.amount);
            admin.CashPayout(cash.orderid);
            Assert.Equal(1100m, admin.GetRacebalance(102).Result.data);

            var wechat = admin.CreateOrder(102, OrderType.RaceBalanceRecharge, new { rechargeid = package.id });
            // A WeChat payment of the wrong amount is refused and the full amount succeeds. Cash
            // payout of that paid order is then refused, so the balance rises only once more, to
            // 2200.
            Assert.Throws<KnightException>(() => admin.PayOrder_Tenpay(wechat.ordercode, "134567890123456789", 1m));
            admin.PayOrder_Tenpay(wechat.ordercode, "134567890123456789", wechat.amount);
            Assert.Throws<KnightException>(() => admin.CashPayout(wechat.orderid));
            Assert.Equal(2200m, admin.GetRacebalance(102).Result.data);
        }

        [Fact]
        public void Face_pay_gives_the_trade_and_time_in_the_formats_the_callers_parse()
        {
            var admin = Login();
            // Alipay's payment time parses with DateTime.Parse and WeChat's as yyyyMMddHHmmss. The
            // WeChat trade can be refunded in full, and a malformed pay code fails.
            var alipay = admin.AlipayAsync("SY1", "284567890123456789", 88m, new AlipayGoodsDetail[0]).Result;
            Assert.Equal(DateTime.Today, DateTime.Parse(alipay.gmtPayment).Date);
            var wechat = admin.TenpayAsync("SY2", "134567890123456789", 66m).Result;
            Assert.Equal(DateTime.Today, DateTime.ParseExact(wechat.gmtPayment, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture).Date);
            Assert.True(admin.RefundOrder(wechat.trade_no, 66m, "").Result);
            Fails<KnightException>(admin.TenpayAsync("SY3", "not-a-code", 66m));
        }

        [Fact]
        public void A_verified_voucher_reads_back_as_redeemed()
        {
            var admin = Login();
            // Before verification the voucher reads status 1 with price 168. After it, the query
            // returns status 204 and verifying again fails.
            var before = admin.QueryReceiptInfo_DianPing("DP100001").Result;
            Assert.Equal(1, before.status);
            Assert.Equal(168m, before.data.decimalPrice);
            Assert.Equal("DP100001", admin.UnifiedVerifyReceipt_DianPing("DP100001").Result.data.code);
            Assert.Equal(204, admin.QueryReceiptInfo_DianPing("DP100001").Result.status);
            Fails<KnightException>(admin.UnifiedVerifyReceipt_DianPing("DP100001"));
        }

        [Fact]
        public void An_order_remark_is_returned_and_kept_locally()
        {
            Login();
            // This call goes through KnightRaceRequest rather than an Admin method. The returned
            // remark entity is stored as it is and read back in a new context.
            var result = new KnightRaceRequest().GetData<CallDataResult<OrderRemark>>("OrderRemarkCommit", new Dictionary<string, string> { { "ordercode", "SY1" }, { "mobile", "13800000001" }, { "remark", "客人要发票" } });
            using (var db = BaseEntities.Create())
            {
                db.OrderRemark.Add(result.data);
                db.SaveChanges();
            }
            using (var db = BaseEntities.Create())
                Assert.Equal("客人要发票", db.OrderRemark.Single(p => p.ordercode == "SY1").remark);
        }

        [Fact]
        public void A_work_plan_entry_is_added_edited_and_exported()
        {
            var admin = Login();
            var day = DateTime.Today.AddDays(3);
            // Id 0 adds an entry at 15:00 three days ahead, and it comes back with a user name the
            // call did not send. Editing by the returned id changes the time, horse and note, and
            // the Word export's document.xml holds the edited line at 16:00.
            admin.EditWorkPlan(0, day.AddHours(15), "13800000002", "林教练", "追风", "").Wait();
            var added = admin.GetWorkPlan(day).Result.datas.Single();
            Assert.Equal("阿敏", added.userName);
            admin.EditWorkPlan(added.id, day.AddHours(16), "13800000002", "林教练", "闪电", "改马").Wait();
            Assert.Equal("闪电", admin.GetWorkPlan(day).Result.datas.Single().horse);
            Assert.Contains("16:00 阿敏 13800000002 教练:林教练 马匹:闪电 改马", Unzip(admin.WorkPlanWord(day).Result, "word/document.xml"));
        }

        [Fact]
        public void A_horse_set_riding_moves_to_the_riding_list()
        {
            var admin = Login();
            // Setting horse 21 to status 1 lists it beside 22 in the status 1 query, with a riding
            // start time set.
            admin.UpdateHorseRidingStatusAsync(21, 1).Wait();
            var riding = KnightRequest.GetData<CallMulDataResult<HorseInfoResult>>("GetHorsesInfo", new Dictionary<string, string> { { "status", "1" } });
            Assert.Equal(new[] { 21, 22 }, riding.datas.Select(h => h.id));
            Assert.NotNull(riding.datas[0].ridingStartTime);
        }

        [Fact]
        public void A_withdrawal_within_the_balance_is_listed_and_one_above_it_refused()
        {
            var admin = Login();
            // A withdrawal of 1500 succeeds and leaves 3500, so 3500.01 is refused with status -1.
            // The list then shows the new 1500 next to an existing 2000.
            var done = new TaskCompletionSource<CallResult>();
            admin.WithDrawCashCommitAsync(1500m, "年底提现", r => done.SetResult(r), null);
            Assert.Equal(1, done.Task.Result.status);
            var balance = new TaskCompletionSource<decimal?>();
            admin.GetRaceBalanceAysnc(b => balance.SetResult(b));
            Assert.Equal(3500m, balance.Task.Result);

            var refused = new TaskCompletionSource<CallResult>();
            admin.WithDrawCashCommitAsync(3500.01m, "", r => refused.SetResult(r), null);
            Assert.Equal(-1, refused.Task.Result.status);
            var list = new TaskCompletionSource<CallMulDataResult<PresentApplicationResult>>();
            admin.WithDrawCashListAsync(1, 10, r => list.SetResult(r), null);
            Assert.Equal(new[] { 1500m, 2000m }, list.Task.Result.datas.Select(w => w.value));
        }

        [Fact]
        public void An_uploaded_photo_is_listed_served_and_deleted()
        {
            var admin = Login();
            // The file's few fixed bytes have to come back byte for byte from Server_Image plus
            // the listed file_path.
            var file = Path.Combine(Folder, "photo.jpg");
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0x00, 0x0D, 0x0A, 0xFF, 0xD9 });
            var uploaded = new TaskCompletionSource<CallResult>();
            admin.Upload(file, null, r => uploaded.SetResult(r));
            Assert.Equal(1, uploaded.Task.Result.status);

            var newest = admin.ActivityImageList(DateTime.Now.AddHours(-1), null, 1, 20).Result.datas.Single();
            Assert.Equal(File.ReadAllBytes(file), new System.Net.WebClient().DownloadData(WebRequest.SysSourceRequest.Server_Image + newest.file_path));
            // Deleting returns 1 and leaves one image in the unfiltered list.
            Assert.Equal(1, admin.DeleteActivityImage(new[] { newest.id }).Result.data);
            Assert.Equal(1, admin.ActivityImageList(null, null, 1, 20).Result.totalCount);

            // an upload that cannot reach the backend still completes, as a failure
            var failed = new TaskCompletionSource<CallResult>();
            // With the server stopped, the callback still fires within ten seconds carrying status
            // -1, and Unreachable restarts the server even if the wait fails.
            Unreachable(() =>
            {
                admin.Upload(file, null, r => failed.SetResult(r));
                Assert.True(failed.Task.Wait(10000));
            });
            Assert.Equal(-1, failed.Task.Result.status);
        }

        [Fact]
        public void Reports_count_the_synchronised_till_orders_and_online_orders()
        {
            // A cash sale of 50, once synced, is the day's only completed order. The month count
            // equals the day's count plus the counts of the other products, and the Excel sheet
            // and detail list both carry the sale.
            var admin = Login();
            var order = new ShoppingCart();
            order.AddItem(new Project { id = 5, name = "马场门票", price = 50m, type = ProjectTypes.AppointmentProject }, "马场门票");
            var sold = order.CreateOrder(admin);
            OrderManage.PayComplete(admin, sold.orderId, 50m, PayID.Cash, DateTime.Now, 50m);
            Until(() => Seen(s => s.orders.ContainsKey(sold.orderId)));

            var day = admin.AccountInfo("day").Result.data;
            Assert.Equal(1, day.complatedOrderCount);
            Assert.Equal("马场门票", day.ordercounts.Single().name);
            var month = admin.AccountInfo("month").Result.data;
            Assert.Equal(day.complatedOrderCount + month.ordercounts.Where(c => c.name != "马场门票").Sum(c => c.count), month.complatedOrderCount);
            Assert.Contains("马场门票", Unzip(admin.AccountExcel(DateTime.Today, 0).Result, "xl/worksheets/sheet1.xml"));
            Assert.Equal(50m, admin.AccountInfoDetailList(DateTime.Today, DateTime.Today.AddDays(1)).Result.data.offlineOrders.Single().real_amount);

            // After setting a KPI of 200000, the undone amount is the KPI minus the total.
            admin.UpdateMonthKPI(200000m);
            var kpi = admin.GetMonthKPI().Result.data;
            Assert.Equal(200000m, kpi.kpi);
            Assert.Equal(kpi.kpi - kpi.totalAmount, kpi.undoneAmount);
        }

        [Fact]
        public void The_dashboard_counts_todays_courses_and_shows_notices()
        {
            // The dashboard shows one course today, still usable. Completing CB0401 then shows one
            // finished course for coach 11 and in today's row of the month schedule.
            var admin = Login();
            var main = admin.GetMainDetails().Result.data;
            Assert.Equal(1, main.totalCourseCount);
            Assert.Equal(1, main.canUseCourseCount);
            admin.CourseComplateAsync("CB0401").Wait();
            Assert.Equal(1, admin.TodayCoachSchedule().Result.datas.Single(c => c.accountid == 11).finishedCourseCount);
            var today = admin.MonthCourseSchedule(DateTime.Today).Result.datas.Single(d => d.date == DateTime.Today);
            Assert.Equal(1, today.finishedCourseCount);
            Assert.Equal("本周六马场举办亲子骑乘活动", KnightRequest.GetData<CallMulDataResult<KnightNotices>>("GetKnightNotices", null).datas.First().notice);
            Assert.Equal("RACE1PAYCODE", admin.GetAuthorCode().Result.data.code);
        }

        [Fact]
        public void A_changed_password_is_the_one_that_logs_in()
        {
            // A wrong old password is refused; after the change only the new password logs in.
            var admin = Login();
            Fails<KnightException>(admin.ChangePassword("wrong", "abc123"));
            admin.ChangePassword("123456", "abc123").Wait();
            Fails<KnightException>(Admin.LoginAsync("cashier", "123456"));
            Assert.Equal("王收银", Admin.LoginAsync("cashier", "abc123").Result.realName);
        }

        [Fact]
        public void The_test_page_downloads_answer()
        {
            // Both downloads answer status 1 without a login.
            Assert.Equal(1, KnightRequest.GetData<CallResult>("DownloadCurrentDateDatas").status);
            Assert.Equal(1, KnightRequest.GetData<CallResult>("DownloadHorseDatas").status);
        }
    }
}
