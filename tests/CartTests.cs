/*
 * Checks ShoppingCart arithmetic with no backend, on carts that Shop builds from the catalogue
 * Shop.Open stores in each test's fresh database. Totals and change notices, AdjustIncome's split
 * of a typed total, the limit flag that calls for an audit, and the local order created from a
 * cart are each read back directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL;
using Xunit;

namespace Enterprise.Tests
{
    public class CartTests : Db
    {
        public CartTests() { Shop.Open(); }

        [Fact]
        public void Cart_totals_follow_items_added_discounted_removed_and_cleared()
        {
            // The arguments pick the lesson priced 200 at member rate 1 and the photo priced 30 at
            // rate 0.5, so member income is 200 + 15 = 215.
            var cart = Shop.Cart(100, 20);
            Assert.Equal(new[] { "马术课-体验课", "拍照" }, cart.Items.Select(i => i.name));
            Assert.Equal(230, cart.totalIncome);
            Assert.Equal(200 * 1 + 30 * 0.5M, cart.totalMemberIncome);

            var changed = new List<string>();
            cart.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // A discount of 0.85 on 200 gives income 170 and raises a change notice for the member
            // total. The price total stays 230, while income becomes 170 + 30 = 200.
            cart.Items[0].project.discount = 0.85M;
            Assert.Equal(170, cart.Items[0].income);
            Assert.Contains("totalMemberIncome", changed);
            Assert.Equal(230, cart.totalPrice);
            Assert.Equal(200, cart.totalIncome);

            Assert.True(cart.RemoveItem(cart.Items[0]));
            Assert.Equal(30, cart.totalIncome);
            Assert.True(cart.Clear());
            Assert.Empty(cart.Items);
            Assert.Equal(0, cart.totalIncome);
        }

        [Fact]
        public void AdjustIncome_cuts_to_two_digits_and_the_last_item_takes_the_remainder()
        {
            // 20 is split over three equal items: each share is cut, not rounded, to 6.66, and the
            // last takes 20 - 13.32 = 6.68. Discounts stay at 1, and the created order keeps the
            // same payments and a pay amount of 20.
            var cart = Shop.Cart(20, 20, 20);
            cart.AdjustIncome(20);
            Assert.Equal(new[] { 6.66M, 6.66M, 6.68M }, cart.Items.Select(i => i.income));
            Assert.Equal(20, cart.totalIncome);
            Assert.All(cart.Items, i => Assert.Equal(1, i.project.discount));

            var order = OrderManage.GetOrderDetail(cart.CreateOrder(Shop.Admin).orderId);
            Assert.Equal(new[] { 6.66M, 6.66M, 6.68M }, order.projects.Select(p => p.payment).OrderBy(m => m));
            Assert.Equal(20, order.payAmount);
        }

        [Fact]
        public void Discounts_below_maxDiscount_and_any_typed_cut_need_an_audit()
        {
            // A discount of 0.8 leaves limit clear, while 0.7 sets it; a maxDiscount of 0 clears
            // it again.
            var cart = Shop.Cart(100, 20);
            cart.Items[0].project.discount = 0.8M;
            Assert.False(cart.limit);
            cart.Items[1].project.discount = 0.7M;
            Assert.True(cart.limit);
            cart.maxDiscount = 0;
            Assert.False(cart.limit);

            cart = Shop.Cart(100, 20);
            // A typed total of 229, below the 230 price total, sets limit. Totals above the price
            // or below zero throw and leave the 229 in place.
            cart.AdjustIncome(229);
            Assert.True(cart.limit);
            Assert.Throws<Exception>(() => cart.AdjustIncome(231));
            Assert.Throws<Exception>(() => cart.AdjustIncome(-1));
            Assert.Equal(229, cart.totalIncome);
        }
    }
}
