/*
 * Exercises the till's backend calls against the KnightServer that Backend starts once and resets
 * before each test, while Db gives each test a fresh local database. Most tests call Login, which
 * loads the start data and then opens a staff session. They then drive local order code
 * (ShoppingCart, OrderManage) and check both the local database and, through Seen, what the server
 * recorded. Sync, settlement, audit polling and unlocking run in the background, so each result is
 * awaited with Until rather than read at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DAL;
using DAL.DataContext;
using DAL.Model;
using Xunit;

namespace Enterprise.Tests
{
    public class BackendTests : Backend
    {
        /// <summary>
        /// Every item shares id 3, time slot 9 and today's date, with a full member-pay rate, so
        /// carts differ only by price, type and online flag. The name is checked later as the
        /// project_name the server received with a synced order.
        /// </summary>
        static Project Item(decimal price, ProjectTypes type = ProjectTypes.AppointmentProject, bool online = false)
        {
            return new Project { id = 3, name = "体验骑乘30分钟", price = price, type = type, maxBalanceRate = 1, online = online, date = DateTime.Today, timeId = 9 };
        }

        /// <summary>
        /// Adds each project under its own name; with no arguments the cart stays empty.
        /// </summary>
        static ShoppingCart Cart(params Project[] items)
        {
            var cart = new ShoppingCart();
            foreach (var p in items) cart.AddItem(p, p.name);
            return cart;
        }

        /// <summary>
        /// Opens a new context on each call, so polling sees what background sync has saved since
        /// the last read; Single throws if the order row does not exist.
        /// </summary>
        static bool Synched(Guid orderId)
        {
            using (var db = BaseEntities.Create()) return db.OrderInfo.Single(p => p.id == orderId).synch;
        }

        /// <summary>
        /// Wait wraps a task's failure in an AggregateException; this returns the inner exception
        /// after asserting its exact type, so a subclass fails the check.
        /// </summary>
        static T Fails<T>(System.Threading.Tasks.Task task) where T : Exception
        {
            return Assert.IsType<T>(Assert.Throws<AggregateException>(() => task.Wait()).InnerException);
        }

        [Fact]
        public void BindMachine_is_refused_and_writes_no_key()
        {
            // The server refuses the binding, which shows up as a KnightException with a
            // non-positive status. The refusal must leave nothing behind: no key file in the
            // output folder and no accessKey in memory.
            var e = Assert.Throws<KnightException>(() => KnightRequest.BindMachine("ANY-BINDING-KEY"));
            Assert.True(e.status <= 0);
            Assert.False(File.Exists(Path.Combine(Folder, "accessKey.key")));
            Assert.Null(KnightRequest.accessKey);
        }

        [Fact]
        public void Start_data_is_stored_and_the_catalogue_downloaded_only_when_newer()
        {
            // GetTime must agree with the local clock to within a minute. CheckVersion, given the
            // local database version, must report exactly one pending data version, 2.
            var time = KnightRequest.GetData<CallDataResult<DateTime>>("GetTime", new Dictionary<string, string>());
            Assert.InRange(time.data, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            var version = KnightRequest.GetData<CallDataResult<CashVersion>>("CheckVersion", new Dictionary<string, string> { { "databaseVersion", ConfigManage.version.ToString() } });
            Assert.Equal(new[] { 2 }, version.data.dataVersions.Select(v => v.version));

            // After StartData the venue, its two other-pay channels and a catalogue with one root
            // and two child nodes are stored, and catalogue version 3 is saved. Asking again with
            // version 3 returns no projects, which is the case where StartData skips UpdateProject
            // and leaves the saved version alone.
            StartData();
            Assert.Equal("骑士马术俱乐部", RaceInfoManage.GetRaceInfo().name);
            Assert.Equal(new[] { "美团", "口碑" }, RaceInfoManage.GetOtherTypes().Select(p => p.name));
            Assert.Equal(new[] { "体验骑乘", "马场门票" }, OrderManage.GetAllNodes().Single().subNodes.Select(n => n.name));
            Assert.Equal(3, ConfigManage.GetConfig().projectVersion);
            Assert.Empty(KnightRequest.GetData<ProjectDatasResult>("DownloadProjectDatas2", new Dictionary<string, string> { { "version", "3" } }).datas);
        }

        [Fact]
        public void Login_checks_the_password_and_signed_calls_need_its_token()
        {
            StartData();
            // A wrong password fails with a negative status. A signed call on an Admin that never
            // logged in fails with KnightNotLoginException.
            Assert.True(Fails<KnightException>(Admin.LoginAsync("cashier", "wrong")).status < 0);
            Fails<KnightNotLoginException>(new Admin().TimesUsed_Unlock("SY1"));

            // A good login fills the staff profile from the server, including a maximum discount
            // of 0.8. Its token then makes the unlock call that just failed succeed with status 1.
            var admin = Admin.LoginAsync("cashier", "123456").Result;
            Assert.Equal(7, admin.userId);
            Assert.Equal("王收银", admin.realName);
            Assert.Equal(0.8m, admin.maxDiscount);
            Assert.Equal("骑士马术俱乐部", admin.raceName);
            Assert.Equal(1, admin.TimesUsed_Unlock("SY1").Result.status);
        }

        [Fact]
        public void Finished_orders_and_the_day_settlement_are_synchronised()
        {
            // Two orders are paid and synced in the background, and a third is left unpaid. The
            // second is then refunded, and that change must reach the server again as a Refunded
            // order with a refund of 50.
            var admin = Login();
            var paid = Cart(Item(200m)).CreateOrder(admin);
            OrderManage.PayComplete(admin, paid.orderId, 200m, PayID.Cash, DateTime.Now, 200m);
            var refunded = Cart(Item(50m)).CreateOrder(admin);
            OrderManage.PayComplete(admin, refunded.orderId, 50m, PayID.Cash, DateTime.Now, 100m, 50m);
            var unpaid = Cart(Item(380m)).CreateOrder(admin);
            Until(() => Synched(paid.orderId) && Synched(refunded.orderId));
            OrderManage.Refund(refunded.orderId, PayID.Cash, admin);
            Until(() => Synched(refunded.orderId));

            // UpdateOrder reports success but leaves the unpaid order unsynced and absent from the
            // server's store, so only finished orders are sent.
            Assert.True(OrderManage.UpdateOrder());
            Assert.False(Synched(unpaid.orderId));
            var sent = Seen(s => s.orders[refunded.orderId]);
            Assert.Equal((int)OrderStatus.Refunded, (int)sent["orderStatus"]);
            Assert.Equal(50m, (decimal)sent["payments"][0]["refund_amount"]);
            Assert.Equal("体验骑乘30分钟", (string)sent["projects"][0]["project_name"]);
            Assert.False(Seen(s => s.orders.ContainsKey(unpaid.orderId)));

            // DialyBalance sends the day settlement in the background, and Until waits for the
            // server to mark it messaged. Income 250 is 200 plus 50 from the two paid orders and
            // expense 50 is the refund. The paid order carries the settlement's id, and the local
            // OrderBalance row is flagged synced.
            OrderManage.DialyBalance(admin);
            Until(() => Seen(s => s.balances.Values.Any(b => (bool?)b["messaged"] == true)));
            var balance = Seen(s => s.balances.Values.Single());
            Assert.Equal(250m, (decimal)balance["totalIncome"]);
            Assert.Equal(50m, (decimal)balance["totalExpense"]);
            Assert.Equal(2, balance["details"].Count());
            Assert.Equal((string)balance["id"], Seen(s => (string)s.orders[paid.orderId]["balanceId"]));
            using (var db = BaseEntities.Create()) Assert.True(db.OrderBalance.Single().synch);
        }

        [Fact]
        public void Member_pay_takes_the_balance_and_a_shortfall_names_the_member()
        {
            // Paying 100 from member 101 leaves 400, so the seeded balance is 500. The reply
            // carries a trade number and a payment time that DateTime.Parse reads as today.
            var admin = Login();
            var pay = admin.MemberpayAsync("SY1", "8000101", 100m).Result;
            Assert.NotEmpty(pay.trade_no);
            Assert.Equal(DateTime.Today, DateTime.Parse(pay.gmtPayment).Date);
            Assert.Equal(101, pay.raceMember.userid);
            Assert.Equal(400m, pay.raceMember.memberBalance);

            // 450 is more than the 400 left. The failure is a KnightUserBalanceNotEnoughException
            // that still names the member and the unchanged balance.
            var shortfall = Fails<KnightUserBalanceNotEnoughException>(admin.MemberpayAsync("SY2", "8000101", 450m));
            Assert.Equal(101, shortfall.raceMember.userid);
            Assert.Equal(400m, shortfall.raceMember.memberBalance);
        }

        [Fact]
        public void A_refund_returns_no_more_than_was_paid_on_the_trade()
        {
            // After a member payment of 100, asking for 120 is refused because it exceeds what was
            // paid, and asking for 100 succeeds.
            var admin = Login();
            var pay = admin.MemberpayAsync("SY1", "8000101", 100m).Result;
            Assert.False(admin.RefundOrder(pay.trade_no, 120m, "").Result);
            Assert.True(admin.RefundOrder(pay.trade_no, 100m, "").Result);
            // Asked again for the whole amount, the -16409 reply shows nothing left: counted as refunded.
            Assert.True(admin.RefundOrder(pay.trade_no, 100m, "").Result);
            // 50 more after a full refund is refused, and so is a trade the server does not know.
            Assert.False(admin.RefundOrder(pay.trade_no, 50m, "").Result);
            Assert.False(admin.RefundOrder("NO-SUCH-TRADE", 1m, "").Result);
            // A later payment of 500 only succeeds if the refunded 100 went back to the member:
            // 500 - 100 + 100 = 500.
            Assert.NotEmpty(admin.MemberpayAsync("SY2", "8000101", 500m).Result.trade_no);
        }

        [Fact]
        public void A_part_paid_order_past_15_minutes_gets_its_member_payment_back()
        {
            // Two orders of 200 are each part paid from the member account: 150 recorded twenty
            // minutes ago and 50 recorded now. RefundMemberPayOrder refunds only the older one. It
            // falls back to UnPay with its payment Refunded, while the recent one stays PartPay.
            var admin = Login();
            var old = Cart(Item(200m)).CreateOrder(admin);
            var oldPay = admin.MemberpayAsync(old.orderNO, "8000101", 150m).Result;
            OrderManage.PayComplete(admin, old.orderId, 150m, PayID.RaceMember, DateTime.Now.AddMinutes(-20), tradeNo: oldPay.trade_no);
            var recent = Cart(Item(200m)).CreateOrder(admin);
            var recentPay = admin.MemberpayAsync(recent.orderNO, "8000101", 50m).Result;
            OrderManage.PayComplete(admin, recent.orderId, 50m, PayID.RaceMember, DateTime.Now, tradeNo: recentPay.trade_no);

            OrderManage.RefundMemberPayOrder(admin);

            var detail = OrderManage.GetOrderDetail(old.orderId);
            Assert.Equal(OrderStatus.UnPay, detail.orderStatus);
            Assert.Equal(PayStatus.Refunded, detail.payments.Single().payStatus);
            Assert.Equal(OrderStatus.PartPay, OrderManage.GetOrderDetail(recent.orderId).orderStatus);
            // The balance was 500 - 150 - 50 = 300; the returned 150 makes it 450, which a 451
            // payment failing with that balance shows.
            Assert.Equal(450m, Fails<KnightUserBalanceNotEnoughException>(admin.MemberpayAsync("SY3", "8000101", 451m)).raceMember.memberBalance);
        }

        [Fact]
        public void A_discount_audit_is_settled_by_the_poll_or_revoked()
        {
            // Both discounts are below the 0.8 maximum seen at login, so both carts go to audit,
            // and each cart is locked once its submission is answered.
            var admin = Login();
            var within = Cart(Item(200m));
            within.Items[0].project.discount = 0.6m;
            var beyond = Cart(Item(200m));
            beyond.Items[0].project.discount = 0.4m;
            CallDataResult<int> submitted = null;
            within.SubmitAudit(admin, r => submitted = r, null);
            beyond.SubmitAudit(admin, null, null);
            // The first cart's callback receives the audit id in data. The second cart passes no
            // callbacks, so the test waits on its lock instead.
            Until(() => submitted != null && beyond.isLock);
            Assert.Equal(1, submitted.status);
            Assert.True(within.isLock);
            // A locked cart refuses new items.
            Assert.False(within.AddItem(Item(50m), "门票"));

            // The poll settles both audits within 20 seconds: the first reaches status 1 and
            // unlocks, the second status 2. The audit id is one-based, so data - 1 indexes the
            // server's list.
            Until(() => within.auditStatus == 1 && beyond.auditStatus == 2, 20);
            Assert.False(within.isLock);
            Assert.Equal(0.6m, Seen(s => (decimal)s.audits[submitted.data - 1].projects[0]["discount"]));

            // Revoking sets status -1 and lets the cart take items again.
            beyond.RevokeAudit();
            Assert.Equal(-1, beyond.auditStatus);
            Assert.True(beyond.AddItem(Item(50m), "门票"));
        }

        /// <summary>
        /// Returns false both for a non-positive status and for a KnightException reply, so a
        /// refused lock reads the same however the server refuses it.
        /// </summary>
        static bool Locks(Admin admin, string ordercode, Times_Used slot)
        {
            try { return admin.TimesUsed_Lock(ordercode, new[] { slot }).Result.status > 0; }
            catch (AggregateException e) when (e.InnerException is KnightException) { return false; }
        }

        [Fact]
        public void Slot_locks_hold_until_unlocked_and_paying_makes_them_stay()
        {
            // The slot ties time 9, type 3, object 21 and today to member 101, and a second order
            // code cannot lock it while it is held. Unlocking runs in the background, so the
            // relock by another code is polled.
            var admin = Login();
            var slot = new Times_Used { timeid = 9, typeid = 3, objectid = 21, date = DateTime.Today, userid = 101, usedType = 1 };
            var held = Cart(Item(300m, ProjectTypes.Horse, true)).CreateOrder(admin);
            Assert.True(Locks(admin, held.orderNO, slot));
            Assert.False(Locks(admin, "SY-B", slot));
            OrderManage.TimesUsed_Unlock(admin, held);
            Until(() => Locks(admin, "SY-B", slot));

            // A lock on object 22 by an order that is then paid is marked validated on the server.
            // After that, even an explicit unlock leaves it held, so another code still cannot
            // take it.
            var sold = Cart(Item(300m, ProjectTypes.Horse, true)).CreateOrder(admin);
            slot.objectid = 22;
            Assert.True(Locks(admin, sold.orderNO, slot));
            OrderManage.PayComplete(admin, sold.orderId, 300m, PayID.Cash, DateTime.Now, 300m);
            Until(() => Seen(s => s.locks.Single(l => l.ordercode == sold.orderNO).validated));
            admin.TimesUsed_Unlock(sold.orderNO).Wait();
            Assert.False(Locks(admin, "SY-C", slot));
        }
    }
}
