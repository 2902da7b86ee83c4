/*
 * Handles orders and daily cash balances against a BaseEntities database: it builds the project
 * tree, records payments and refunds, writes balance-detail rows, closes a day into a balance,
 * pages and details orders, and pushes unsent orders and balances to a remote service. Methods
 * that touch the database open their own context, and PayComplete and Refund dispose theirs before
 * starting a background UpdateOrder. State is shared through the database: synch false marks a row
 * still to be sent, and a non-null balanceId marks an order or detail already folded into a daily
 * balance. A day must be closed before its balance is sent, and DialyBalance(admin) sends orders
 * first and then the balance.
 */
using DAL.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DAL.DataContext;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Net;

namespace DAL
{
    public static class OrderManage
    {
        /// <summary>
        /// Builds a tree at most three levels deep from one load of Projects. Roots have parentid
        /// 0. Under each root come its Node-type children, each holding its own children of type
        /// above zero as Project leaves. These are followed by the root's own direct children of
        /// type above zero. Rows any deeper are not reached.
        /// </summary>
        public static Node[] GetAllNodes()
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                // The whole table is loaded once, so every Where below runs in memory over this
                // array and sends no further queries.
                var projects = entity.Projects.ToArray();
                // Only parentid decides what is a root. The root row's own type is not checked.
                var nodes = projects.Where(node => node.parentid == 0)
                    .Select(node => new Node()
                    {
                        id = node.id,
                        name = node.name,
                        subNodes = new List<Node>()
                    }).ToArray();
                foreach (var node in nodes)
                {
                    // Only projects under a middle node get parentName, set to that node's name.
                    // Projects attached straight to a root are added below without it.
                    node.subNodes.AddRange(projects.Where(pp => pp.parentid == node.id && pp.type == (int)ProjectTypes.Node)
                        .Select(pp => new Node()
                        {
                            id = pp.id,
                            name = pp.name,
                            subNodes = projects.Where(ppp => ppp.parentid == pp.id && ppp.type > 0)
                                .Select<Projects, Node>(ppp => new Project()
                                {
                                    id = ppp.id,
                                    name = ppp.name,
                                    price = ppp.price,
                                    minutes = ppp.minutes,
                                    type = ppp.type > 0 ? ProjectTypes.AppointmentProject : ProjectTypes.Node,
                                    parentName = pp.name,
                                    maxBalanceRate = ppp.maxBalanceRate,
                                    limitOneself = ppp.limitOneself
                                }).ToList()
                        }));
                    node.subNodes.AddRange(projects.Where(pp => pp.parentid == node.id && pp.type > 0).Select(pp => new Project()
                    {
                        id = pp.id,
                        name = pp.name,
                        price = pp.price,
                        minutes = pp.minutes,
                        type = pp.type > 0 ? ProjectTypes.AppointmentProject : ProjectTypes.Node,
                        maxBalanceRate = pp.maxBalanceRate,
                        limitOneself = pp.limitOneself
                    }));
                }
                return nodes;
            }
        }

        /// <summary>
        /// Returns the ticket print number for the order, or null when no ticket row exists.
        /// SingleOrDefault throws if the order has more than one ticket row.
        /// </summary>
        public static int? GetPrintNumber(Guid orderId)
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                var pn = entity.PrintNumber.SingleOrDefault(p => p.id == orderId && p.type == (int)PrintType.Ticket);
                return pn != null ? pn.number : default(int?);
            }
        }

        /// <summary>
        /// Records one payment and updates the order's running total and status. When the order
        /// becomes fully paid, it may lock horse or coach bookings remotely and then push the order
        /// in the background. The order must exist: SingleOrDefault gives null otherwise, and
        /// reading order.id throws.
        /// </summary>
        public static void PayComplete(Admin admin, Guid orderId, decimal payAmount, PayID payId, DateTime paymentTime, decimal cashPay = 0, decimal cashChange = 0, int subTypeId = 0, string subTypeName = "", string tradeNo = null)
        {
            var entity = BaseEntities.Create();
            OrderInfo order;
            bool validateTimesUsed;
            try
            {
                order = entity.OrderInfo.SingleOrDefault(p => p.id == orderId);
                // cashPay and cashChange are stored only for cash payments and are zero for every
                // other pay id. A null tradeNo is stored as an empty string.
                entity.OrderPayment.Add(new OrderPayment
                {
                    pid = Guid.NewGuid(),
                    orderId = order.id,
                    paymentId = (int)payId,
                    subTypeId = subTypeId,
                    subTypeName = subTypeName,
                    paymentStatus = (int)PayStatus.Pay,
                    paymentTime = paymentTime,
                    payAmount = payAmount,
                    tradeNo = tradeNo ?? "",
                    cashPay = payId == PayID.Cash ? cashPay : decimal.Zero,
                    cashChange = payId == PayID.Cash ? cashChange : decimal.Zero
                });

                var realAmount = order.real_amount + payAmount;
                // The status is set from the running total. Paying 60 and then 40 on a 100 order gives
                // PartPay after the first call and Pay after the second. Overpaying also
                // counts as Pay.
                order.orderStatus = (int)(realAmount >= order.pay_amount ? OrderStatus.Pay : OrderStatus.PartPay);
                order.real_amount = realAmount;
                // Clearing synch queues the order for the next UpdateOrder push, which sends only
                // Pay or Refunded orders with synch false.
                order.synch = false;
                entity.SaveChanges();

                //马匹\教练锁定投注
                validateTimesUsed = order.orderStatus == (int)OrderStatus.Pay && entity.Order_Projects
                    .Count(p => p.orderid == order.id && (p.project_type == (int)ProjectTypes.Horse || p.project_type == (int)ProjectTypes.Coach) && p.online) > 0;
            }
            finally
            {
                // The context is disposed, also when the save throws, before the remote lock call
                // and the background upload. Both work only from values already loaded into the
                // order object.
                entity.Dispose();
            }
            // validateTimesUsed is always assigned at this point, because any exception inside the
            // try leaves the method after the finally block runs.
            if (validateTimesUsed)
            {
                try
                {
                    // A failing remote lock is logged and swallowed, so the payment saved above
                    // stays recorded.
                    admin.TimesUsed_Validate(order.ordercode);
                }
                catch (Exception ex)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error(ex, string.Format("TimesUsed_Validate异常：{0}\r\n订单号：{1}", ex.Message, order.ordercode));
                }
            }

            if (order.orderStatus == (int)OrderStatus.Pay)
            {
                // Fire and forget: the bool from UpdateOrder is ignored. An order that fails to
                // send keeps synch false and goes out with a later UpdateOrder call. Part-paid
                // orders are not pushed here.
                Task.Factory.StartNew(() => UpdateOrder(order.id));
            }
        }

        /// <summary>
        /// Releases the remote lock taken in PayComplete. It uses the same test, an online Horse or
        /// Coach line, but reads it from an already loaded OrderDetail and does not check the order
        /// status. Errors are logged and not rethrown.
        /// </summary>
        public static void TimesUsed_Unlock(Admin admin, OrderDetail orderDetail)
        {
            try
            {
                if (orderDetail.projects.Count(p => (p.type == ProjectTypes.Horse || p.type == ProjectTypes.Coach) && p.online) > 0)
                {
                    admin.TimesUsed_Unlock(orderDetail.orderNO);
                }
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, string.Format("TimesUsed_Unlock：{0}\r\n订单号：{1}", ex.Message, orderDetail.orderNO));
            }
        }

        /// <summary>
        /// Marks the order's payment with the given pay id as refunded for its full amount, then
        /// lowers real_amount by that amount. When no payment has that pay id, nothing changes, but
        /// SaveChanges still runs.
        /// </summary>
        public static void Refund(Guid orderId, PayID payId, Admin admin)
        {
            var entity = BaseEntities.Create();
            OrderInfo order;
            try
            {
                order = entity.OrderInfo.SingleOrDefault(p => p.id == orderId);
                var pays = entity.OrderPayment.Where(p => p.orderId == order.id).ToArray();
                // SingleOrDefault throws if the order holds two payments with the same pay id.
                var pay =  pays.SingleOrDefault(p => p.paymentId == (int)payId);
                if (pay != null)
                {
                    pay.paymentStatus = (int)PayStatus.Refunded;
                    pay.refund_by = admin.userId;
                    pay.refund_on = DateTime.Now;
                    // The refund always equals the whole payment. No partial amount can be given.
                    pay.refundAmount = pay.payAmount;
                    order.refunder = admin.realName;
                    order.refund_by = admin.userId;
                    order.refund_on = DateTime.Now;

                    order.synch = false;
                    // pays holds the same tracked objects, so the payment just changed already
                    // counts as Refunded in the check below. For example, with two payments,
                    // refunding the first gives 1 of 2 and the status stays, and refunding the
                    // second later gives 2 of 2.
                    order.real_amount -= pay.payAmount;
                    // The status is moved back only once every payment on the order is refunded. A
                    // partial refund leaves PartPay or Pay as it was.
                    if (pays.Count(p => p.paymentStatus == (int)PayStatus.Refunded) == pays.Length)
                    {
                        // A part-paid order with every payment refunded goes back to UnPay. A
                        // fully paid one becomes Refunded.
                        if (order.orderStatus == (int)OrderStatus.PartPay)
                        {
                            order.orderStatus = (int)OrderStatus.UnPay;
                        }
                        else if (order.orderStatus == (int)OrderStatus.Pay)
                        {
                            order.orderStatus = (int)OrderStatus.Refunded;
                        }
                    }
                }
                entity.SaveChanges();
            }
            finally
            {
                entity.Dispose();
            }

            // Only an order that reaches Refunded is pushed to the server here. UnPay orders
            // are not among the statuses that UpdateOrder sends.
            if (order.orderStatus == (int)OrderStatus.Refunded)
            {
                Task.Factory.StartNew(() => UpdateOrder(order.id));
            }
        }

        /// <summary>
        /// Adds one balance-detail row with no balance attached. GetBalance counts it live for its
        /// day, and the next DialyBalance for the date of createTime attaches it. The caller's
        /// createTime therefore decides which day it lands in.
        /// </summary>
        public static void CreateBalanceLog(Admin admin, Guid orderId, OnlineOperates onlineOperate, CategoryType type, OrderType orderType, PayID payId, decimal income, decimal expense, decimal cancel, decimal refundfee, DateTime createTime, bool isConfirm)
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                entity.OrderBalanceDetail.Add(new OrderBalanceDetail
                {
                    pid = Guid.NewGuid(),
                    orderId = orderId,
                    typeId = (int)type,
                    orderType = (int)orderType,
                    payId = (int)payId,
                    income = income,
                    expense = expense,
                    cancel = cancel,
                    refundfee = refundfee,
                    balanceId = null,
                    create_by = admin.userId,
                    creator = admin.userName,
                    create_on = createTime,
                    isConfirm = isConfirm,
                    onlineOperate = (int)onlineOperate
                });
                entity.SaveChanges();
            }
        }

        /// <summary>
        /// Returns today's balance. If today is not closed yet, balanced is false and cash totals
        /// and counts are built live. If it is closed, balanced is true and the stored balance is
        /// read, with per-pay-type sums taken from its attached details.
        /// </summary>
        public static DialyBalance GetBalance(out bool balanced)
        {
            var today = DateTime.Today;
            using (BaseEntities entity = BaseEntities.Create())
            {
                // At most one balance row is expected per workDate. SingleOrDefault throws if
                // there are two.
                var balance = entity.OrderBalance.SingleOrDefault(p => p.workDate == today);
                if (balance == null)
                {
                    balanced = false;
                    var tommorrow = today.AddDays(1);
                    // Before balancing, totals are built live: Pay and Refunded orders
                    // created today, plus detail rows not yet attached to a balance.
                    var orderIds = entity.OrderInfo.Where(p => (p.orderStatus == (int)OrderStatus.Pay || p.orderStatus == (int)OrderStatus.Refunded) && p.create_on >= today && p.create_on < tommorrow).Select(p => p.id).ToArray();
                    var details = entity.OrderBalanceDetail.Where(p => p.create_on >= today && p.create_on < tommorrow && p.balanceId == null).ToArray();
                    var payid = (int)PayID.Cash;
                    // orderIds is an array, so this is an in-memory join. All cash payment rows
                    // are read and matched to today's order ids here.
                    var payments = orderIds.Join(entity.OrderPayment.Where(p => p.paymentId == payid), id => id, op => op.orderId, (id, op) => op).ToArray();
                    // Each order counts once, and detail rows count once per distinct (orderId,
                    // typeId) pair. For example, 3 orders plus two detail rows sharing one order
                    // and type give 4. Only cash fields are filled in this mode.
                    return new DialyBalance
                    {
                        orderNumber = orderIds.Length + details.GroupBy(p => new { p.orderId, p.typeId }).Count(),
                        printNumber = entity.PrintNumber.Count(p => p.date == today),
                        cashIncome = payments.Sum(p => p.payAmount) + details.Where(p => p.payId == payid).Sum(p => p.income),
                        cashExpense = payments.Sum(p => p.refundAmount) + details.Where(p => p.payId == payid).Sum(p => p.expense),
                    };
                }

                // Counts and totals come from the stored balance. The cash, online and member
                // splits are summed again from the detail rows attached to it.
                balanced = true;
                var balanceDetails = entity.OrderBalanceDetail.Where(p => p.balanceId == balance.id).ToArray();
                return new DialyBalance
                {
                    id = balance.id,
                    workDate = balance.workDate,
                    workStartTime = balance.workStartTime.Value,
                    workEndTime = balance.workEndTime.Value,
                    createTime = balance.createTime,
                    machineName = balance.machineName,
                    userName = balance.userName,
                    orderNumber = balance.orderNumber,
                    printNumber = balance.printNumber,

                    cashIncome = balanceDetails.Where(p => p.payId == (int)DAL.Model.PayID.Cash).Sum(p => p.income),
                    cashExpense = balanceDetails.Where(p => p.payId == (int)DAL.Model.PayID.Cash).Sum(p => p.expense),
                    onlineIncome = balanceDetails.Where(p => p.payId != (int)DAL.Model.PayID.Cash && p.payId != (int)DAL.Model.PayID.RaceMember).Sum(p => p.income),
                    onlineExpense = balanceDetails.Where(p => p.payId != (int)DAL.Model.PayID.Cash && p.payId != (int)DAL.Model.PayID.RaceMember).Sum(p => p.expense),
                    memberIncome = balanceDetails.Where(p => p.payId == (int)DAL.Model.PayID.RaceMember).Sum(p => p.income),
                    memberExpense = balanceDetails.Where(p => p.payId == (int)DAL.Model.PayID.RaceMember).Sum(p => p.expense),
                    totalIncome = balance.totalIncome,
                    totalExpense = balance.totalExpense,
                    totalCancel = balance.totalCancel,
                    canceledCount = balance.canceledCount,
                    orders = balanceDetails.GroupBy(p => p.orderType).Select(p => new { orderType = (OrderType)p.Key, orderNumber = p.GroupBy(pp => new { pp.orderId, pp.typeId }).Count() }).OrderBy(p => p.orderType).Select(p => new Tuple<OrderType, int>(p.orderType, p.orderNumber)).ToArray()
                };
            }
        }

        /// <summary>
        /// Closes today: stamps RaceInfo.workEndTime and creates the balance inside one
        /// transaction. It then pushes orders and the balance in the background, and sends a
        /// message through admin when both succeed.
        /// </summary>
        public static void DialyBalance(Admin admin)
        {
            Guid? balanceId = null;
            using (BaseEntities entity = BaseEntities.Create())
            using (DbContextTransaction trans = entity.Database.BeginTransaction())
            {
                // SingleOrDefault expects exactly one RaceInfo row. The workEndTime change is
                // written by the SaveChanges calls in the helper, which shares this context.
                var ri = entity.RaceInfo.SingleOrDefault();
                ri.workEndTime = DateTime.Now;
                balanceId = DialyBalance(entity, DateTime.Today, ri.workStartTime, ri.workEndTime, admin);
                trans.Commit();
            }
            if (balanceId.HasValue)
            {
                Task.Factory.StartNew(() =>
                {
                    // Orders are sent first, so they carry their new balanceId before the balance
                    // goes out. && stops there if the order push fails, and then neither the
                    // balance nor the message is sent.
                    if (UpdateOrder() && UpdateDialyBalance(balanceId))
                        admin.DialyBalanceMessage(balanceId.Value);
                });
            }
        }

        /// <summary>
        /// Closes every earlier day that still has unattached detail rows or unattached Pay or
        /// Refunded orders, one balance per date. It uses no admin and no work times. Nothing is
        /// pushed to the server here.
        /// </summary>
        public static void DialyBalance_Sys()
        {
            var today = DateTime.Today;
            using (BaseEntities entity = BaseEntities.Create())
            {
                // Only rows created before today are taken. Today is left open for
                // DialyBalance(admin).
                var dates = entity.OrderBalanceDetail.Where(p => p.balanceId == null && p.create_on < today).Select(p => p.create_on).ToList();
                dates.AddRange(entity.OrderInfo.Where(p => (p.orderStatus == (int)OrderStatus.Pay || p.orderStatus == (int)OrderStatus.Refunded) && p.balanceId == null && p.create_on < today).Select(p => p.create_on).ToArray());
                // Times are reduced to their date and duplicates removed, so a day with many rows
                // gets one balance.
                var workDates = dates.Select(p => p.Date).Distinct();
                if (workDates.Count() > 0)
                {
                    // All dates share one transaction. A failure on any date disposes it
                    // uncommitted, and no balance from this run is kept.
                    using (DbContextTransaction trans = entity.Database.BeginTransaction())
                    {
                        foreach (var date in workDates)
                        {
                            DialyBalance(entity, date, null, null, null);
                        }
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Creates one balance for date. The balance is inserted with zero totals and saved first.
        /// Each payment of the day's unattached Pay or Refunded orders is then copied into a new
        /// detail row on that balance. After that the amounts of existing unattached details are
        /// added, and those details are attached too. Finally the totals are written.
        /// </summary>
        static Guid DialyBalance(BaseEntities entity, DateTime date, DateTime? workStartTime, DateTime? workEndTime, Admin admin)
        {
            var tommorrow = date.AddDays(1);
            var details = entity.OrderBalanceDetail.Where(p => p.create_on >= date && p.create_on < tommorrow && p.balanceId == null).ToArray();
            var orders = entity.OrderInfo.Where(p => (p.orderStatus == (int)OrderStatus.Pay || p.orderStatus == (int)OrderStatus.Refunded) && p.create_on >= date && p.create_on < tommorrow && p.balanceId == null).ToArray();

            var balanceId = Guid.NewGuid();
            // A system close passes a null admin, which stores userId 0 and an empty userName.
            var balance = entity.OrderBalance.Add(new OrderBalance
            {
                id = balanceId,
                workDate = date,
                workStartTime = workStartTime,
                workEndTime = workEndTime,
                createTime = DateTime.Now,
                orderNumber = orders.Count() + details.GroupBy(p => new { p.orderId, p.typeId }).Count(),
                printNumber = entity.PrintNumber.Count(p => p.date == date),
                userId = admin == null ? 0 : admin.userId,
                userName = admin == null ? "" : admin.realName,
                totalIncome = decimal.Zero,
                totalExpense = decimal.Zero,
                totalCancel = decimal.Zero,
                machineName = Dns.GetHostName()
            });
            entity.SaveChanges();

            var incomeAll = decimal.Zero;
            var expenseAll = decimal.Zero;
            var cancelAll = decimal.Zero;
            foreach (var order in orders)
            {
                // Each payment becomes a Local, Normal detail row with income as payAmount and
                // expense as refundAmount. For example, a payment of 100 that was refunded adds
                // 100 to both.
                foreach (var pay in entity.OrderPayment.Where(p => p.orderId == order.id))
                {
                    entity.OrderBalanceDetail.Add(new OrderBalanceDetail
                    {
                        pid = Guid.NewGuid(),
                        typeId = (int)CategoryType.Local,
                        orderId = order.id,
                        orderType = (int)OrderType.Normal,
                        payId = pay.paymentId,
                        income = pay.payAmount,
                        expense = pay.refundAmount,
                        create_by = order.create_by,
                        creator = order.creator,
                        create_on = order.create_on,
                        balanceId = balance.id,
                        isConfirm = false
                    });
                    incomeAll += pay.payAmount;
                    expenseAll += pay.refundAmount;
                }

                // synch is cleared so the order is sent again with its new balanceId.
                order.synch = false;
                order.balanceId = balanceId;
            }
            entity.SaveChanges();

            // Only the details loaded at the start are summed here, not the rows just created from
            // payments. Cancel amounts therefore come only from these, and canceledCount counts
            // only these.
            foreach (var detail in details)
            {
                incomeAll += detail.income;
                expenseAll += detail.expense;
                cancelAll += detail.cancel;
                detail.balanceId = balanceId;
            }

            balance.totalIncome = incomeAll;
            balance.totalExpense = expenseAll;
            balance.totalCancel = cancelAll;
            // Counts detail rows with a positive cancel amount.
            balance.canceledCount = details.Count(c => c.cancel > decimal.Zero);
            entity.SaveChanges();

            return balanceId;
        }

        /// <summary>
        /// Returns one page of orders above UnPay, newest first. totalCount comes from a separate
        /// count with the same filter.
        /// </summary>
        public static OrderList[] OrderList(int pageIndex, int pageSize, out int totalCount)
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                totalCount = entity.OrderInfo.Count(p => p.orderStatus > (int)OrderStatus.UnPay);
                // Pages start at 1. pageIndex 2 with pageSize 20 skips the 20 newest orders.
                // Orders at UnPay or below are left out, so they also do not count toward
                // totalCount.
                var orders = entity.OrderInfo.Where(p => p.orderStatus > (int)OrderStatus.UnPay).OrderByDescending(p => p.create_on).Skip((pageIndex - 1) * pageSize).Take(pageSize)
                    .GroupJoin(entity.Order_Projects, o => o.id, p => p.orderid, (o, projects) => new { order = o, projects = projects }).ToArray();
                // projectName groups lines by project id and type and adds xN for repeats. For
                // example, lines A, A, B give "Ax2,B". payId shows one description per payment
                // row, duplicates included, and costs one query per order on the page.
                return orders.Select(p => new OrderList
                {
                    orderId = p.order.id,
                    orderNo = p.order.ordercode,
                    createOn = p.order.create_on.ToString("yy.MM.dd  HH:mm"),
                    payAmount = p.order.pay_amount,
                    realAmount = p.order.real_amount,
                    price = p.order.price,
                    orderStatus = p.order.orderStatus,
                    payStatusName = EnumUtil.GetDescription((OrderStatus)p.order.orderStatus, true),
                    projectName = string.Join(",", p.projects.GroupBy(pp => new { projectId = pp.project_id, type = pp.project_type }).Select(pp => pp.FirstOrDefault().project_name + (pp.Count() > 1 ? ("x" + pp.Count().ToString()) : ""))),
                    payId = string.Join(",", GetPayID(entity, p.order.id).Select(i => EnumUtil.GetDescription((PayID)i, true)))
                }).ToArray();
            }
        }

        /// <summary>
        /// Returns the payment ids of the order, one per payment row, in the order the database
        /// gives them.
        /// </summary>
        static int[] GetPayID(BaseEntities entity, Guid orderId)
        {
            return entity.OrderPayment.Where(p => p.orderId == orderId).Select(p => p.paymentId).ToArray();
        }

        /// <summary>
        /// Builds the full view of one order, with its project lines, payments and the names of
        /// creator and refunder. The order must exist, or reading order.id throws.
        /// </summary>
        public static OrderDetail GetOrderDetail(Guid orderId)
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                var order = entity.OrderInfo.SingleOrDefault(p => p.id == orderId);
                var projects = entity.Order_Projects.Where(p => p.orderid == order.id).Select(p => new OrderProject
                {
                    projectId = p.project_id,
                    name = p.project_name,
                    price = p.price,
                    payment = p.pay_amount,
                    type = (ProjectTypes)p.project_type,
                    online = p.online,
                    date = p.date,
                    timeId = p.timeId,
                    limitOneself = p.limitOneself
                }).ToArray();

                return new OrderDetail
                {
                    orderId = order.id,
                    orderNO = order.ordercode,
                    creatOn = order.create_on,
                    createBy = entity.Manager.SingleOrDefault(p => p.id == order.create_by)?.realName,
                    refundOn = order.refund_on,
                    refundBy = order.refund_by.HasValue ? entity.Manager.SingleOrDefault(p => p.id == order.refund_by.Value)?.realName : null,
                    price = order.price,
                    orderStatus = (OrderStatus)order.orderStatus,
                    payments = entity.OrderPayment.Where(p => p.orderId == order.id).ToArray().Select(p => new OrderPay
                    {
                        payId = (PayID)p.paymentId,
                        payment = p.payAmount,
                        refundAmount = p.refundAmount,
                        payStatus = (PayStatus)p.paymentStatus,
                        tradeNo = p.tradeNo,
                        cashPay = p.cashPay,
                        cashChange = p.cashChange,
                        subTypeName = p.subTypeName
                    }).ToArray(),
                    payAmount = order.pay_amount,
                    realAmount = order.real_amount,
                    balanceId = order.balanceId,
                    projects = projects
                };
            }
        }

        /// <summary>
        /// Groups the order's lines by project id and paid amount. The same project at two prices
        /// gives two entries. For example, three lines of project 5 at 20 give one entry with
        /// quantity 3 and price 20.
        /// </summary>
        public static AlipayGoodsDetail[] GetGoodsDetail(Guid orderId)
        {
            using (BaseEntities entity = BaseEntities.Create())
            {
                return entity.Order_Projects.Where(p => p.orderid == orderId).ToArray().GroupBy(p => new { p.project_id, p.pay_amount })
                    .Select(p => new AlipayGoodsDetail()
                    {
                        goods_id = p.Key.project_id,
                        goods_name = p.FirstOrDefault().project_name,
                        quantity = p.Count(),
                        price = p.Key.pay_amount,
                    }).ToArray();
            }
        }

        /// <summary>
        /// The order number is "SY", then the current time as yyMMddHHmmss, then the race id in hex
        /// padded to at least three digits, then a two-digit random number from 00 to 99. For
        /// example, race id 26 gives "01a", and random 7 gives "07".
        /// </summary>
        public static string GetOrderNumber()
        {
            Random r = new Random();
            return string.Format("SY{0:yyMMddHHmmss}{1}{2}", DateTime.Now, Convert.ToString(KnightRaceRequest.raceInfo.id, 16).PadLeft(3, '0'), r.Next(100).ToString().PadLeft(2, '0'));
        }

        /// <summary>
        /// Sends unsent Pay or Refunded orders, or only the given one, with their payments and
        /// project lines. It returns true when there is nothing to send or every sent order is
        /// acknowledged. It returns false when the server status is not positive, when some orders
        /// are not acknowledged, or when an exception is thrown, which is logged.
        /// </summary>
        public static bool UpdateOrder(Guid? orderId = null)
        {
            try
            {
                using (BaseEntities entity = BaseEntities.Create())
                {
                    var orders = entity.OrderInfo.Where(p => p.synch == false && (p.orderStatus == (int)OrderStatus.Pay || p.orderStatus == (int)OrderStatus.Refunded));
                    if (orderId.HasValue)
                    {
                        orders = orders.Where(p => p.id == orderId.Value);
                    }
                    // Orders are sorted by creation time and joined to their payments and lines,
                    // then loaded into a dictionary keyed by order id. The order entities in it
                    // stay tracked, so setting synch below and saving writes the flag.
                    var orderCashs = orders.OrderBy(p => p.create_on).GroupJoin(entity.OrderPayment, o => o.id, pay => pay.orderId, (o, pays) => new { o, pays })
                        .GroupJoin(entity.Order_Projects, p => p.o.id, project => project.orderid, (p, projects) => new { order = p.o, pays = p.pays, projects = projects })
                        .ToDictionary(p => p.order.id, p => p);
                    if (orderCashs.Count > 0)
                    {
                        var datas = orderCashs.Select(p => new CashOrderInfo_Client
                        {
                            id = p.Value.order.id,
                            ordercode = p.Value.order.ordercode,
                            creator = p.Value.order.creator,
                            create_by = p.Value.order.create_by,
                            create_on = p.Value.order.create_on,
                            pay_amount = p.Value.order.pay_amount,
                            price = p.Value.order.price,
                            refunder = p.Value.order.refunder,
                            refund_by = p.Value.order.refund_by,
                            refund_on = p.Value.order.refund_on,
                            orderStatus = p.Value.order.orderStatus,
                            real_amount = p.Value.order.real_amount,
                            balanceId = p.Value.order.balanceId,
                            payments = p.Value.pays.Select(pp => new CashOrderInfo_PayInfo
                            {
                                pid = pp.pid,
                                orderid = pp.orderId,
                                payment_id = pp.paymentId,
                                payment_status = pp.paymentStatus,
                                payment_time = pp.paymentTime,
                                pay_amount = pp.payAmount,
                                trade_no = pp.tradeNo,
                                refund_by = pp.refund_by,
                                refund_on = pp.refund_on,
                                refund_amount = pp.refundAmount,
                                subTypeId = pp.subTypeId,
                                subTypeName = pp.subTypeName
                            }).ToArray(),
                            projects = p.Value.projects.Select(pp => new CashOrderInfo_Project
                                {
                                    pid = pp.pid,
                                    orderid = pp.orderid,
                                    project_id = pp.project_id,
                                    project_name = pp.project_name,
                                    project_type = pp.project_type,
                                    pay_amount = pp.pay_amount,
                                    price = pp.price,
                                    limitOneself = pp.limitOneself,
                                    online = pp.online,
                                    date = pp.date,
                                    priceId = pp.priceId,
                                    timeId = pp.timeId
                                }).ToArray()
                        });
                        // The whole batch goes in one request as JSON in the "data" field.
                        var rs = DAL.KnightRequest.GetData<CallMulDataResult<Guid>>("OrderSynchronous", new Dictionary<string, string>() { { "data", Newtonsoft.Json.JsonConvert.SerializeObject(datas) } });
                        if (rs.status > 0)
                        {
                            // The server answers with the ids it accepted. Unknown ids are
                            // skipped. Orders that are not acknowledged keep synch false and are
                            // retried on a later call.
                            foreach (var r in rs.datas)
                                if (orderCashs.ContainsKey(r))
                                    orderCashs[r].order.synch = true;
                            entity.SaveChanges();

                            // True only when all orders are acknowledged. For example, 3 sent and
                            // 2 acknowledged gives false.
                            return orderCashs.Values.Count(p => p.order.synch) == orderCashs.Values.Count;
                        }
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, string.Format("UpdateOrder异常"));
                return false;
            }
        }

        /// <summary>
        /// Sends unsent balances, or only the given one, each with its attached detail rows. It
        /// follows the same return rules as UpdateOrder. Work start and end times are not part of
        /// the payload.
        /// </summary>
        public static bool UpdateDialyBalance(Guid? balanceId = null)
        {
            try
            {
                using (BaseEntities entity = BaseEntities.Create())
                {
                    var balances = entity.OrderBalance.Where(p => p.synch == false);
                    if (balanceId.HasValue)
                    {
                        balances = balances.Where(p => p.id == balanceId.Value);
                    }
                    // balance.id is cast to Guid? so it can match the nullable balanceId on detail
                    // rows. Because of this join, every detail sent has a balanceId and .Value
                    // below cannot fail.
                    var balanceCashs = balances.OrderBy(p => p.createTime).GroupJoin(entity.OrderBalanceDetail, balance => (Guid?)balance.id, detail => detail.balanceId, (balance, details) => new { balance = balance, details = details })
                        .ToDictionary(p => p.balance.id, p => p);
                    if (balanceCashs.Count > 0)
                    {
                        var datas = balanceCashs.Select(p => new CashOrderBalance()
                        {
                            id = p.Value.balance.id,
                            workDate = p.Value.balance.workDate,
                            createTime = p.Value.balance.createTime,
                            userId = p.Value.balance.userId,
                            userName = p.Value.balance.userName,
                            orderNumber = p.Value.balance.orderNumber,
                            printNumber = p.Value.balance.printNumber,
                            totalIncome = p.Value.balance.totalIncome,
                            totalExpense = p.Value.balance.totalExpense,
                            totalCancel = p.Value.balance.totalCancel,
                            machineName = p.Value.balance.machineName,
                            details = p.Value.details.Select(d => new CashOrderBalanceDetail()
                            {
                                pid = d.pid,
                                orderId = d.orderId,
                                typeId = d.typeId,
                                orderType = d.orderType,
                                payId = d.payId,
                                income = d.income,
                                expense = d.expense,
                                cancel = d.cancel,
                                refundfee = d.refundfee,
                                balanceId = d.balanceId.Value,
                                creator = d.creator,
                                create_by = d.create_by,
                                create_on = d.create_on,
                                isConfirm = d.isConfirm,
                                onlineOperate = d.onlineOperate
                            }).ToArray()
                        });
                        var rs = DAL.KnightRequest.GetData<CallMulDataResult<Guid>>("DailyBalanceSynchronous", new Dictionary<string, string>() { { "data", Newtonsoft.Json.JsonConvert.SerializeObject(datas) } });
                        if (rs.status > 0)
                        {
                            foreach (var r in rs.datas)
                                if (balanceCashs.ContainsKey(r))
                                    balanceCashs[r].balance.synch = true;
                            entity.SaveChanges();

                            return balanceCashs.Values.Count(p => p.balance.synch) == balanceCashs.Values.Count;
                        }
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, string.Format("UpdateOrder异常"));
                return false;
            }
        }

        /// <summary>
        /// Refunds member payments that were left on part-paid orders. Each payment is refunded
        /// through admin.RefundOrder first, and only then recorded locally with Refund. Any
        /// exception stops the loop and is logged.
        /// </summary>
        public static void RefundMemberPayOrder(Admin admin)
        {
            try
            {
                using (BaseEntities entity = BaseEntities.Create())
                {
                    // Results are loaded into an array before the loop, because each Refund call
                    // opens its own context while this one is still open.
                    var orderPays = entity.OrderInfo.Where(p => p.orderStatus == (int)OrderStatus.PartPay).Join(entity.OrderPayment.Where(p => p.paymentStatus == (int)PayStatus.Pay && p.paymentId == (int)PayID.RaceMember), o => o.id, pay => pay.orderId, (o, pay) => new { order = o, pay = pay }).ToArray();
                    foreach (var orderPay in orderPays)
                    {
                        // Only member payments more than 15 minutes old, on orders still
                        // PartPay, are refunded. A payment made at 10:00 qualifies from just
                        // after 10:15.
                        if (orderPay.pay.paymentTime.AddMinutes(15) < DateTime.Now)
                        {
                            // .Result blocks until the remote refund answers. Refund marks only
                            // the RaceMember payment. An order with other paid payments stays
                            // PartPay, and one with no other payment goes to UnPay.
                            if (admin.RefundOrder(orderPay.pay.tradeNo, orderPay.pay.payAmount, "").Result)
                                Refund(orderPay.order.id, (PayID)orderPay.pay.paymentId, admin);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, string.Format("UpdateOrderStatus异常"));
            }
        }
    }
}
