/*
 * Tests settlement of takings. OrderManage.GetBalance reports live figures with balanced false
 * until a settlement row exists, then returns that row. DialyBalance settles today for a cashier,
 * and DialyBalance_Sys settles earlier days with no user. Sales come from Shop, while print rows,
 * order dates and ledger rows are written directly through BaseEntities and CreateBalanceLog.
 */
using System;
using System.Linq;
using Common;
using DAL;
using DAL.DataContext;
using DAL.Model;
using Xunit;

namespace Enterprise.Tests
{
    public class SettlementTests : Db
    {
        public SettlementTests() { Shop.Open(); }

        /// <summary>
        /// Reads the raw order row so its balanceId link to a settlement can be checked.
        /// </summary>
        static OrderInfo Order(Guid id)
        {
            using (var db = BaseEntities.Create()) return db.OrderInfo.Single(o => o.id == id);
        }

        [Fact]
        public void Day_settlement_closes_today_with_the_figures_of_its_details()
        {
            // The day holds a 200 cash sale, a 30 cash sale that is refunded, a 30 sale through
            // 美团, and a 200 order paid only 150 by member balance.
            var cash = Shop.SellCash(100);
            var refunded = Shop.SellCash(20);
            OrderManage.Refund(refunded.orderId, PayID.Cash, Shop.Admin);
            var other = Shop.Cart(20).CreateOrder(Shop.Admin);
            OrderManage.PayComplete(Shop.Admin, other.orderId, 30, PayID.Other, DateTime.Now, 0, 0, 1, "美团", null);
            var part = Shop.Cart(100).CreateOrder(Shop.Admin);
            OrderManage.PayComplete(Shop.Admin, part.orderId, 150, PayID.RaceMember, DateTime.Now, 0, 0, 0, "", "T1");
            using (var db = BaseEntities.Create())
            {
                db.PrintNumber.Add(new PrintNumber { date = DateTime.Today, id = cash.orderId, type = (int)CategoryType.Local, number = 1 });
                db.SaveChanges();
            }

            bool balanced;
            var live = OrderManage.GetBalance(out balanced);
            Assert.False(balanced);
            // Three orders count; the part-paid one is left out, which matches its null balanceId
            // after settling.
            Assert.Equal(3, live.orderNumber);
            Assert.Equal(1, live.printNumber);
            // 200 + 30 cash taken in, including the sale refunded later; that 30 refund is the
            // cash expense.
            Assert.Equal(230, live.cashIncome);
            Assert.Equal(30, live.cashExpense);

            OrderManage.DialyBalance(Shop.Admin);

            var day = OrderManage.GetBalance(out balanced);
            Assert.True(balanced);
            Assert.Equal("收银员", day.userName);
            Assert.Equal(DateTime.Today, day.workDate);
            Assert.Equal(RaceInfoManage.GetRaceInfo().workEndTime, day.workEndTime);
            Assert.Equal(new[] { 3, 1 }, new[] { day.orderNumber, day.printNumber });
            // The 30 through 美团 counts as online income, and member income is 0 although 150 was
            // paid by member balance on the part-paid order.
            Assert.Equal(new[] { 230M, 30M, 30M, 0M, 0M }, new[] { day.cashIncome, day.cashExpense, day.onlineIncome, day.onlineExpense, day.memberIncome });
            // Total income is 230 cash + 30 online = 260, and the only expense is the 30 refund.
            Assert.Equal(new[] { 260M, 30M }, new[] { day.totalIncome, day.totalExpense });
            Assert.Equal(day.id, Order(cash.orderId).balanceId);
            Assert.Null(Order(part.orderId).balanceId);
        }

        [Fact]
        public void Sys_settlement_closes_each_earlier_day_once_and_never_today()
        {
            var today = Shop.SellCash(20);
            var old = Shop.SellCash(100);
            // Moves one sale to 15:00 yesterday by editing its create_on.
            var yesterday = DateTime.Today.AddDays(-1).AddHours(15);
            using (var db = BaseEntities.Create())
            {
                db.OrderInfo.Single(o => o.id == old.orderId).create_on = yesterday;
                db.SaveChanges();
            }
            // Adds a 500 cash recharge ledger row dated yesterday.
            OrderManage.CreateBalanceLog(Shop.Admin, 501.Int2Guid(), OnlineOperates.Recharge, CategoryType.Online, OrderType.RaceBalanceRecharge, PayID.Cash, 500, 0, 0, 0, yesterday, false);

            OrderManage.DialyBalance_Sys();
            // The second run must find yesterday already closed, as db.OrderBalance.Single() below
            // shows.
            OrderManage.DialyBalance_Sys();

            using (var db = BaseEntities.Create())
            {
                var balance = db.OrderBalance.Single();
                Assert.Equal(DateTime.Today.AddDays(-1), balance.workDate);
                // Yesterday holds the moved sale and the recharge: 2 orders and 200 + 500 = 700
                // income; today's 30 sale is not in it.
                Assert.Equal(2, balance.orderNumber);
                Assert.Equal(700, balance.totalIncome);
                Assert.Equal(0, balance.userId);
                Assert.Equal(balance.id, Order(old.orderId).balanceId);
            }
            Assert.Null(Order(today.orderId).balanceId);
            bool balanced;
            OrderManage.GetBalance(out balanced);
            // The system run never closes today, so today still reports unbalanced.
            Assert.False(balanced);
        }

        [Fact]
        public void Ledger_rows_of_backend_orders_count_in_the_day_balance()
        {
            // GoldRechargeDialog (cash recharge), TravelVIPCourseBookDetailPage (refund, then complete per payment)
            OrderManage.CreateBalanceLog(Shop.Admin, 501.Int2Guid(), OnlineOperates.Recharge, CategoryType.Online, OrderType.RaceBalanceRecharge, PayID.Cash, 500, 0, 0, 0, DateTime.Now, false);
            // A refund row whose 80 shows up as online expense and whose 20 shows up as
            // totalCancel, with canceledCount 1.
            OrderManage.CreateBalanceLog(Shop.Admin, 502.Int2Guid(), OnlineOperates.Refund, CategoryType.Online, OrderType.Travel, PayID.Alipay, 0, 80, 20, 5, DateTime.Now, true);
            OrderManage.CreateBalanceLog(Shop.Admin, 503.Int2Guid(), OnlineOperates.Complete, CategoryType.Online, OrderType.Travel, PayID.Cash, 100, 0, 0, 0, DateTime.Now, true);
            // Two payments on the same order 503 count as one order, so three distinct ids give
            // orderNumber 3.
            OrderManage.CreateBalanceLog(Shop.Admin, 503.Int2Guid(), OnlineOperates.Complete, CategoryType.Online, OrderType.Travel, PayID.Alipay, 50, 0, 0, 0, DateTime.Now, true);

            bool balanced;
            var live = OrderManage.GetBalance(out balanced);
            Assert.Equal(3, live.orderNumber);
            // 500 recharge + 100 completed in cash = 600.
            Assert.Equal(600, live.cashIncome);

            OrderManage.DialyBalance(Shop.Admin);
            var day = OrderManage.GetBalance(out balanced);
            Assert.Equal(3, day.orderNumber);
            Assert.Equal(new[] { 600M, 50M, 80M }, new[] { day.cashIncome, day.onlineIncome, day.onlineExpense });
            // Total income is 600 cash + 50 Alipay = 650.
            Assert.Equal(new[] { 650M, 80M, 20M }, new[] { day.totalIncome, day.totalExpense, day.totalCancel });
            Assert.Equal(1, day.canceledCount);
            // Per-type counts in this order: Travel covers 502 and 503, and the recharge covers
            // 501.
            Assert.Equal(new[] { Tuple.Create(OrderType.Travel, 2), Tuple.Create(OrderType.RaceBalanceRecharge, 1) }, day.orders);
        }
    }
}
