/*
 * Keeps a list of cart items, computes totals from them and raises property-change notifications
 * so bound views refresh. Each item added gets a fresh CartProject at discount 1, and its income
 * and isCheck changes are passed on as total, allCheck and selectCount notifications. AdjustIncome
 * spreads a target project income across items in proportion to list price, and CreateOrder writes
 * an order and its project rows in one transaction. SubmitAudit attaches an Audit that polls on a
 * background thread every ten seconds. While its status is 0 the cart is locked, and PriceChanged
 * turns an approved status back to -1 so an edited cart must be submitted again.
 */
using Common;
using DAL.DataContext;
using DAL.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace DAL
{
    public class ShoppingCart : NotifyProperty
    {
        /// <summary>
        /// 购物车项目
        /// </summary>
        private ObservableCollection<CartItem> items = new ObservableCollection<CartItem>();

        /// <summary>
        /// Stays null until SubmitAudit gets a positive status back; while null, auditStatus reads
        /// -1 and isLock is false.
        /// </summary>
        private Audit audit = null;

        private decimal _maxDiscount;
        /// <summary>
        /// 可调最大折扣
        /// </summary>
        public decimal maxDiscount
        {
            get { return _maxDiscount; }
            set
            {
                _maxDiscount = value;
                // Raises the notification for limit because limit's answer depends on this value.
                onPropertyChanged(new PropertyChangedEventArgs("limit"));
            }
        }

        private bool _newRemind;
        /// <summary>
        /// 审核结果提醒
        /// </summary>
        public bool newRemind
        {
            get { return _newRemind; }
            set
            {
                _newRemind = value;
                onPropertyChanged(new PropertyChangedEventArgs("newRemind"));
            }
        }

        /// <summary>
        /// 审核状态(-1：未提交，0：待审核，1：通过，2：不通过)
        /// </summary>
        public int auditStatus
        {
            get
            {
                if (audit == null) return -1;
                return audit.auditStatus;
            }
        }

        /// <summary>
        /// 审核中
        /// </summary>
        public bool isLock { get { return audit != null && audit.auditStatus == 0; } }

        /// <summary>
        /// 是否有优惠
        /// </summary>
        public bool limit
        {
            get
            {
                // A zero maxDiscount turns the check off. Otherwise the first item discounted
                // below maxDiscount gives true. Example with maxDiscount 0.8: discounts 1 and 0.7
                // give true, and 0.9 alone gives false. With no item discounted below 1, any cut
                // in total income counts, whatever its size: prices 100 and 200 with income 250
                // give true.
                if (maxDiscount == 0) return false;
                var hasDiscount = false;
                foreach (var item in items)
                {
                    if (item.project.discount < 1)
                    {
                        hasDiscount = true;
                        if (item.project.discount < maxDiscount) return true;
                    }
                }
                return !hasDiscount && totalProjectIncome < totalProjectPrice;
            }
        }

        /// <summary>
        /// 可充值金额
        /// </summary>
        public decimal totalMemberIncome { get { return items.Sum(p => p.project.income * p.project.maxBalanceRate); } }

        /// <summary>
        /// 总 金额 项目金额+商品金额
        /// </summary>
        public decimal totalPrice { get { return items.Sum(p => p.price); } }

        /// <summary>
        /// 总 项目金额
        /// </summary>
        public decimal totalProjectPrice { get { return items.Sum(p => p.project.price); } }

        /// <summary>
        /// 总 项目收费金额
        /// </summary>
        public decimal totalProjectIncome { get { return items.Sum(p => p.project.income); } }

        /// <summary>
        /// 总 收费金额 项目计费+商品
        /// </summary>
        public decimal totalIncome { get { return items.Sum(p => p.income); } }

        /// <summary>
        /// 购物车 项目集合
        /// </summary>
        public ObservableCollection<CartItem> Items { get { return items; } }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool allCheck
        {
            get
            {
                // An empty cart gives 0 == 0, so allCheck reads true when there are no items.
                var checkedCount = items.Count(p => p.isCheck);
                return (checkedCount == items.Count);
            }
            set
            {
                // Raises no notification itself; any allCheck or selectCount updates come from the
                // handler attached in AddItem, once for each item that reports an isCheck change.
                foreach (var item in items) item.isCheck = value;
            }
        }

        /// <summary>
        /// 被选中项目数
        /// </summary>
        public int selectCount { get { return items.Count(p => p.isCheck); } }

        /// <summary>
        /// 添加项目
        /// </summary>
        public bool AddItem(Project proj, string showName)
        {
            // Returns false while an audit is pending, so the caller can tell the item was not
            // added.
            if (isLock) return false;
            // Copies the project's fields into a new CartProject with discount reset to 1, so an
            // item starts with no per-item discount.
            var item = new CartItem
            {
                name = showName,
                project = new CartProject(this)
                {
                    id = proj.id,
                    name = proj.name,
                    parentName = proj.parentName,
                    price = proj.price,
                    minutes = proj.minutes,
                    type = proj.type,
                    discount = 1,
                    maxBalanceRate = proj.maxBalanceRate,
                    limitOneself = proj.limitOneself,
                    date = proj.date,
                    timeId = proj.timeId,
                    priceId = proj.priceId,
                    online = proj.online
                }
            };

            // This handler is the only path from item changes to cart notifications: "income"
            // recomputes totals, and "isCheck" refreshes the selection properties.
            item.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "income") PriceChanged();
                else if (e.PropertyName == "isCheck")
                {
                    onPropertyChanged(new PropertyChangedEventArgs("allCheck"));
                    onPropertyChanged(new PropertyChangedEventArgs("selectCount"));
                }
            };
            // Added before PriceChanged so the totals it announces already include the new item.
            items.Add(item);
            PriceChanged();
            return true;
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        public bool RemoveItem(CartItem item)
        {
            if (isLock) return false;
            // ObservableCollection.Remove does nothing for an item not in the list, yet this
            // method still raises the notifications and returns true.
            items.Remove(item);
            onPropertyChanged(new PropertyChangedEventArgs("allCheck"));
            onPropertyChanged(new PropertyChangedEventArgs("selectCount"));
            PriceChanged();
            return true;
        }

        /// <summary>
        /// 清空购物车
        /// </summary>
        public bool Clear()
        {
            if (isLock) return false;
            items.Clear();
            onPropertyChanged(new PropertyChangedEventArgs("allCheck"));
            onPropertyChanged(new PropertyChangedEventArgs("selectCount"));
            PriceChanged();
            return true;
        }

        /// <summary>
        /// Announces all five totals, turns an approved audit back to -1 because the approval no
        /// longer matches the cart, then announces limit. The audit object stays attached at -1, so
        /// isLock stays false.
        /// </summary>
        void PriceChanged()
        {
            onPropertyChanged(new PropertyChangedEventArgs("totalPrice"));
            onPropertyChanged(new PropertyChangedEventArgs("totalProjectPrice"));
            onPropertyChanged(new PropertyChangedEventArgs("totalProjectIncome"));
            onPropertyChanged(new PropertyChangedEventArgs("totalIncome"));
            onPropertyChanged(new PropertyChangedEventArgs("totalMemberIncome"));
            // A status of 1 implies audit is not null, since a null audit reads -1.
            if (auditStatus == 1)
            {
                audit.auditStatus = -1;
                onPropertyChanged(new PropertyChangedEventArgs("auditStatus"));
            }
            onPropertyChanged(new PropertyChangedEventArgs("limit"));
        }

        /// <summary>
        /// 调整 收费金额
        /// </summary>
        public void AdjustIncome(decimal projectIncome)
        {
            if (isLock) return;
            // The lock check comes first, so a locked cart returns quietly even for out-of-range
            // input.
            if (projectIncome > totalProjectPrice) throw new Exception("调整金额不能大于总项目金额");
            if (projectIncome < 0) throw new Exception("调整金额不能小于0");

            // The ratio is applied to each list price so every project gets the same share of the
            // cut. Example: prices 100 and 200 with projectIncome 150 give discount 0.5, incomes
            // 50 and 100. With a zero total project price (or an empty cart) projectIncome can only
            // be 0, and every income is set to 0.
            var discount = totalProjectPrice == 0 ? 0 : projectIncome / totalProjectPrice;
            decimal sum = 0;
            for (var i = 0; i < items.Count; i++)
            {
                // Each discount is reset to 1, so limit treats the result as a whole-cart cut
                // through its no-discount branch.
                items[i].project.discount = 1;
                // Every item but the last gets its price times the ratio, passed through
                // Cut2Digits. The last takes the remainder, so the incomes add up to projectIncome
                // exactly. Example: three prices of 100 and a projectIncome of 100; if Cut2Digits
                // gives a for 33.33…, the first two get a and the last gets 100 − 2a.
                if (i < items.Count - 1)
                {
                    items[i].project.income = DecimalExtend.Cut2Digits(items[i].project.price * discount);
                    sum += items[i].project.income;
                }
                else
                {
                    items[i].project.income = projectIncome - sum;
                }
            }
        }

        /// <summary>
        /// Throws on an empty cart; the order's price is totalPrice, its paid amount is
        /// totalIncome, and it starts as UnPay.
        /// </summary>
        public OrderDetail CreateOrder(Admin admin)
        {
            if (items.Count == 0) throw new Exception("购物车为空");
            using (var entity = BaseEntities.Create())
            using (var trans = entity.Database.BeginTransaction())
            {
                try
                {
                    //添加订单
                    var order = entity.OrderInfo.Add(new OrderInfo()
                    {
                        id = Guid.NewGuid(),
                        ordercode = OrderManage.GetOrderNumber(),
                        price = this.totalPrice,
                        orderStatus = (int)OrderStatus.UnPay,
                        creator = admin.realName,
                        create_by = admin.userId,
                        create_on = DateTime.Now,
                        pay_amount = this.totalIncome,
                        refunder = "",
                        synch = false,
                    });
                    // The order row is saved first, then the project rows that refer to its id are
                    // added and saved in a second call; both are committed together, so a failed
                    // second save leaves no order behind.
                    entity.SaveChanges();
                    //添加订单项目
                    foreach (var p in items)
                    {
                        // Each cart item becomes one row carrying its project's list price as
                        // price and its income as pay_amount.
                        entity.Order_Projects.Add(new Order_Projects()
                        {
                            pid = Guid.NewGuid(),
                            orderid = order.id,
                            project_id = p.project.id,
                            project_type = (int)p.project.type,
                            project_name = p.project.name,
                            price = p.project.price,
                            pay_amount = p.project.income,
                            limitOneself = p.project.limitOneself,
                            date = p.project.date,
                            timeId = p.project.timeId,
                            priceId = p.project.priceId,
                            online = p.project.online
                        });
                    }
                    entity.SaveChanges();
                    trans.Commit();
                    // Called after Commit, so the order it loads is already committed.
                    return OrderManage.GetOrderDetail(order.id);
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Maps 1 and 2 to their names; any other value gets the fallback name.
        /// </summary>
        private string GetSubTypeName(int type)
        {
            switch (type)
            {
                case 1:
                    return "教练";
                case 2:
                    return "马匹";
            }
            return "未知";
        }

        /// <summary>
        /// Its order matches auditStatus values 0, 1 and 2, so a status s sits at index s; -1 has
        /// no entry.
        /// </summary>
        public static readonly string[] auditStatusName = new string[] { "待审核", "通过", "不通过" };

        /// <summary>
        /// 审核相关
        /// </summary>
        private class Audit
        {
            /// <summary>
            /// The id returned by DiscountApply, sent with each poll.
            /// </summary>
            public int auditId { get; set; }

            /// <summary>
            /// Written by the polling thread when a result arrives, and set to -1 by the cart's
            /// PriceChanged.
            /// </summary>
            public int auditStatus { get; set; }

            private Admin admin;

            private ShoppingCart cart;

            /// 是否启动
            private bool isStart;

            private Thread thread;

            public Audit(Admin admin, ShoppingCart cart)
            {
                this.admin = admin;
                this.cart = cart;
            }

            public void start()
            {
                // The flag is set before the thread starts so the loop's first check passes.
                isStart = true;
                thread = new Thread(query);
                thread.IsBackground = true;
                thread.Start();
            }

            public void stop()
            {
                isStart = false;
                // Called before start, thread is still null and only the flag is cleared.
                if (thread != null) thread.Abort();
            }

            private void query()
            {
                while (isStart)
                {
                    // Sleeps before each query, so the first check comes ten seconds after start.
                    Thread.Sleep(10000);
                    try
                    {
                        // .Result blocks this background thread until the query finishes; any
                        // exception is swallowed by the empty catch and the loop tries again next
                        // round.
                        var result = admin.DiscountQuery(auditId).Result;
                        //审核有结果了
                        if (result.status > 0 && result.data > 0)
                        {
                            isStart = false;
                            auditStatus = result.data;
                            // These notifications are raised on the polling thread, not the thread
                            // that created the cart.
                            cart.onPropertyChanged(new PropertyChangedEventArgs("auditStatus"));
                            cart.onPropertyChanged(new PropertyChangedEventArgs("isLock"));
                            cart.newRemind = true;
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited; results reach the caller only through callback,
        /// or through unlogin when the login exception is thrown.
        /// </summary>
        public async void SubmitAudit(Admin admin, Action<CallDataResult<int>> callback, Action unlogin)
        {
            try
            {
                // When a project's discount is still 1 but its income differs from a positive
                // price, as after AdjustIncome, the ratio is sent instead: price 200 with income
                // 150 sends 0.75.
                var input = items.Select(p => new
                {
                    name = p.name,
                    subName = p.project.name,
                    type = p.project.type,
                    discount = (p.project.discount == 1 && p.project.income != p.project.price && p.project.price > 0 ? p.project.income / p.project.price : p.project.discount),
                    discountPrice = p.project.income,
                    price = p.project.price,
                }).ToArray();
                var result = await admin.DiscountApply(input);
                // A refused apply (status 0) attaches no audit, so the cart stays unlocked.
                if (result.status <= 0)
                {
                    if (callback != null) callback(result);
                    return;
                }

                // The audit is attached only after the apply call returns. Until then isLock is
                // false and the cart can still be edited. An audit still pending from an earlier
                // submit stops polling when this one replaces it.
                if (this.audit != null) this.audit.stop();
                this.audit = new Audit(admin, this)
                {
                    auditId = result.data,
                    auditStatus = 0
                };
                this.audit.start();

                onPropertyChanged(new PropertyChangedEventArgs("auditStatus"));
                onPropertyChanged(new PropertyChangedEventArgs("isLock"));

                if (callback != null) callback(result);
            }
            catch(KnightNotLoginException)
            {
                if (unlogin != null) unlogin();
            }
            catch (Exception ex)
            {
                // Any other exception is passed to callback as status -1 with its message instead
                // of escaping.
                if (callback != null) callback(new CallDataResult<int>() { status = -1, message = ex.Message });
            }
        }

        /// <summary>
        /// Stops polling and detaches the audit, so auditStatus returns to -1 and the cart unlocks;
        /// with no audit attached, only the notifications are raised.
        /// </summary>
        public void RevokeAudit()
        {
            if (audit != null)
            {
                audit.stop();
                audit = null;
            }
            onPropertyChanged(new PropertyChangedEventArgs("auditStatus"));
            onPropertyChanged(new PropertyChangedEventArgs("isLock"));
        }
    }
}
