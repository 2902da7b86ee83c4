/*
 * Shop seeds the local database with race info, one other-pay channel, a project tree and a cached
 * cashier. It then builds carts from the project leaves reached through OrderManage.GetAllNodes.
 * SaleTests calls Shop.Open in its constructor, and xUnit builds a new instance for each test, so
 * every test reseeds before it runs. The tests then create orders from carts and drive them
 * through OrderManage.PayComplete, Refund and GetPrintNumber. They check each result through
 * GetOrderDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DAL;
using DAL.DataContext;
using DAL.Model;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// What the start and the login leave in the local database, and a cart filled the way
    /// AddOrderPage.Buy fills it from GetAllNodes.
    /// </summary>
    static class Shop
    {
        /// <summary>
        /// The cashier who is cached by Open and who places every order; its maxDiscount of 0.8 is
        /// also copied into each cart.
        /// </summary>
        public static readonly Admin Admin = new Admin { userId = 7, userName = "cashier", realName = "收银员", maxDiscount = 0.8M };

        public static void Open()
        {
            // The single channel, id 1 and named 美团, is what the other-channel test later reads
            // back with GetOtherTypes().Single().
            RaceInfoManage.InsertOrUpdate(26, "马场", "13800000000", new[] { new DAL.Model.OtherPayType { id = 1, name = "美团" } });
            RaceInfoManage.UpdateWorkStartTime();
            // Project 100 (price 200) sits under group 10, and project 20 (price 30) sits directly
            // under root 1. So Cart(100, 20) costs 200 + 30 = 230.
            RaceInfoManage.UpdateProject(new[]
            {
                new Cash_Projects { id = 1, parentid = 0, name = "骑马", type = 0 },
                new Cash_Projects { id = 10, parentid = 1, name = "马术课", type = 0, maxBalanceRate = 0, limitOneself = false },
                new Cash_Projects { id = 100, parentid = 10, name = "体验课", type = 1, price = 200, minutes = 30, maxBalanceRate = 1, limitOneself = true },
                new Cash_Projects { id = 20, parentid = 1, name = "拍照", type = 1, price = 30, maxBalanceRate = 0.5M },
            });
            UserManage.InsertOrUpdate(Admin.userId, Admin.userName, Admin.realName, "secret", Admin.maxDiscount, "token");
        }

        public static Project[] Leaves()
        {
            // Takes the second level of the tree, keeps each Project and replaces any other node
            // with its children, then casts all to Project. A group nested one level deeper would
            // fail the cast.
            return OrderManage.GetAllNodes().SelectMany(n => n.subNodes).SelectMany(n => n is Project ? new List<Node> { n } : n.subNodes).Cast<Project>().ToArray();
        }

        public static ShoppingCart Cart(params int[] ids)
        {
            var cart = new ShoppingCart { maxDiscount = Admin.maxDiscount };
            foreach (var id in ids)
            {
                // Single throws when the id is absent, so only the seeded leaves 100 and 20 can be
                // bought.
                var p = Leaves().Single(l => l.id == id);
                // The item label is the parent name, a dash and the project name, or just the name
                // when there is no parent.
                cart.AddItem(p, string.IsNullOrEmpty(p.parentName) ? p.name : p.parentName + "-" + p.name);
            }
            return cart;
        }

        /// <summary>Creates the order and pays it in cash, as AddOrderCashierPage.CashPay_Click does.</summary>
        public static OrderDetail SellCash(params int[] ids)
        {
            var order = Cart(ids).CreateOrder(Admin);
            // Tenders 50 more than is due and records 50 as change, so cash in minus change equals
            // the amount due.
            OrderManage.PayComplete(Admin, order.orderId, order.payAmount, PayID.Cash, DateTime.Now, order.payAmount + 50, 50, 0, "", null);
            return OrderManage.GetOrderDetail(order.orderId);
        }
    }

    public class SaleTests : Db
    {
        public SaleTests() { Shop.Open(); }

        [Fact]
        public void Cash_sale_is_paid_with_tendered_cash_and_change()
        {
            var cart = Shop.Cart(100, 20);
            var created = cart.CreateOrder(Shop.Admin);
            Assert.Matches(new Regex(@"^SY\d{12}01a\d{2}$"), created.orderNO);
            Assert.Equal(OrderStatus.UnPay, created.orderStatus);
            // 200 + 30 = 230; the discount limit does not lower the amount due.
            Assert.Equal(230, created.payAmount);

            // 250 is tendered and 20 is given back as change.
            OrderManage.PayComplete(Shop.Admin, created.orderId, created.payAmount, PayID.Cash, DateTime.Now, 250, 20, 0, "", null);

            var order = OrderManage.GetOrderDetail(created.orderId);
            Assert.Equal(OrderStatus.Pay, order.orderStatus);
            Assert.Equal(230, order.realAmount);
            Assert.Equal("收银员", order.createBy);
            // Sorted because the order of the stored project lines is not asserted.
            Assert.Equal(new[] { 20, 100 }, order.projects.Select(p => p.projectId).OrderBy(i => i));
            Assert.True(order.projects.Single(p => p.projectId == 100).limitOneself);
            var pay = Assert.Single(order.payments);
            Assert.Equal(PayID.Cash, pay.payId);
            Assert.Equal(PayStatus.Pay, pay.payStatus);
            Assert.Equal(250, pay.cashPay);
            Assert.Equal(20, pay.cashChange);
        }

        [Fact]
        public void Other_channel_sale_keeps_the_channel_and_drops_cash_figures()
        {
            var channel = RaceInfoManage.GetOtherTypes().Single();
            var created = Shop.Cart(20).CreateOrder(Shop.Admin);
            // Cash figures of 100 tendered and 70 change are passed, yet the stored payment is
            // expected to hold 0 for both.
            OrderManage.PayComplete(Shop.Admin, created.orderId, created.payAmount, PayID.Other, DateTime.Now, 100, 70, channel.id, channel.name, null);

            var pay = Assert.Single(OrderManage.GetOrderDetail(created.orderId).payments);
            Assert.Equal(PayID.Other, pay.payId);
            Assert.Equal("美团", pay.subTypeName);
            Assert.Equal(0, pay.cashPay);
            Assert.Equal(0, pay.cashChange);
        }

        [Fact]
        public void Part_payment_leaves_the_order_PartPay_until_the_rest_is_paid()
        {
            var created = Shop.Cart(100).CreateOrder(Shop.Admin);
            // Pays 150 of the 200 by member balance, which leaves the order PartPay; the second
            // call pays the remaining 200 − 150 = 50.
            OrderManage.PayComplete(Shop.Admin, created.orderId, 150, PayID.RaceMember, DateTime.Now, 0, 0, 0, "", "T1");
            var order = OrderManage.GetOrderDetail(created.orderId);
            Assert.Equal(OrderStatus.PartPay, order.orderStatus);
            Assert.Equal(150, order.realAmount);

            OrderManage.PayComplete(Shop.Admin, created.orderId, order.payAmount - order.realAmount, PayID.Tenpay, DateTime.Now, 0, 0, 0, "", "T2");
            order = OrderManage.GetOrderDetail(created.orderId);
            Assert.Equal(OrderStatus.Pay, order.orderStatus);
            Assert.Equal(200, order.realAmount);
            Assert.Equal(2, order.payments.Length);
        }

        [Fact]
        public void Empty_cart_makes_no_order()
        {
            // Assert.Throws needs exactly System.Exception, and the count afterwards shows that no
            // partial order row was left behind.
            Assert.Throws<Exception>(() => new ShoppingCart().CreateOrder(Shop.Admin));
            using (var db = BaseEntities.Create())
                Assert.Equal(0, db.OrderInfo.Count());
        }

        [Fact]
        public void Printed_ticket_number_is_read_back_for_the_order()
        {
            var order = Shop.SellCash(20);
            // No print row exists yet, so the lookup must yield null rather than a default number.
            Assert.Null(OrderManage.GetPrintNumber(order.orderId));

            // PrintHelper.GetPrintNumber writes the local-order ticket as CategoryType.bet (= Local)
            using (var db = BaseEntities.Create())
            {
                // Written straight to the table, keyed by today, the order id and the Local
                // category.
                db.PrintNumber.Add(new PrintNumber { date = DateTime.Today, id = order.orderId, type = (int)CategoryType.Local, number = 3 });
                db.SaveChanges();
            }
            Assert.Equal(3, OrderManage.GetPrintNumber(order.orderId));
        }

        [Fact]
        public void Refund_of_a_paid_order_marks_it_Refunded()
        {
            var order = Shop.SellCash(100);
            OrderManage.Refund(order.orderId, PayID.Cash, Shop.Admin);

            order = OrderManage.GetOrderDetail(order.orderId);
            Assert.Equal(OrderStatus.Refunded, order.orderStatus);
            Assert.Equal(0, order.realAmount);
            Assert.Equal("收银员", order.refundBy);
            var pay = Assert.Single(order.payments);
            Assert.Equal(PayStatus.Refunded, pay.payStatus);
            // The refunded amount is the full 200 that was paid for project 100, while realAmount
            // drops to 0.
            Assert.Equal(200, pay.refundAmount);
        }

        [Fact]
        public void Refund_moves_the_status_back_only_once_every_payment_is_refunded()
        {
            var id = Shop.Cart(100).CreateOrder(Shop.Admin).orderId;
            OrderManage.PayComplete(Shop.Admin, id, 150, PayID.RaceMember, DateTime.Now, 0, 0, 0, "", "T1");
            // Refunding the only payment, 150 by member balance, returns the order to UnPay with
            // nothing received.
            OrderManage.Refund(id, PayID.RaceMember, Shop.Admin);
            var order = OrderManage.GetOrderDetail(id);
            Assert.Equal(OrderStatus.UnPay, order.orderStatus);
            Assert.Equal(0, order.realAmount);

            OrderManage.PayComplete(Shop.Admin, id, 150, PayID.Alipay, DateTime.Now, 0, 0, 0, "", "T2");
            // 150 + 50 covers the 200 due; only the 50 cash is refunded next.
            OrderManage.PayComplete(Shop.Admin, id, 50, PayID.Cash, DateTime.Now, 50, 0, 0, "", null);
            OrderManage.Refund(id, PayID.Cash, Shop.Admin);
            order = OrderManage.GetOrderDetail(id);
            // The Alipay payment is still standing, so the status stays Pay while realAmount falls
            // by 50 to 150.
            Assert.Equal(OrderStatus.Pay, order.orderStatus);
            Assert.Equal(150, order.realAmount);
        }
    }
}
