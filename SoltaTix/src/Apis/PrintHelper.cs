/*
 * Builds receipt and daily-settlement print data and sends it to a receipt printer, and opens the
 * cash drawer through the same printer. Every public method first resolves a printer name through
 * GetPrintName, which may show a selection dialog, and returns without printing when no name
 * results. Each then creates a KnightPrint for that name and fills a print object. Receipt numbers
 * come from GetPrintNumber, which stores one number per id and category in the PrintNumber table,
 * so reprinting the same order gives the same number. Race name and mobile are read from
 * KnightRaceRequest.raceInfo each time a receipt is built.
 */
using Common;
using DAL;
using DAL.DataContext;
using DAL.Model;
using SoltaTix.Dialog;
using System;
using System.Linq;
using System.Net;

namespace SoltaTix.Apis
{
    /// <summary>
    /// 打印结果
    /// </summary>
    public class SubProjectInfo
    {
        public decimal price { get; set; }

        public string name { get; set; }
    }
    /// <summary>
    /// 日结单信息
    /// </summary>
    public class DaySettlementProjectInfo
    {
        public string Header { get; set; }
        public string Name { get; set; }
        public string Machine { get; set; }
        public string Footer { get; set; }

        public DateTime BusinessDate { get; set; }
        public DateTime SBusinessTime { get; set; }
        public DateTime EBusinessTime { get; set; }
        public DateTime DaySettlemengTime { get; set; }
        public DateTime PrintTime { get; set; }
        public string DaySettlementPerson { get; set; }
        /// <summary>
        /// A public field initialized to an empty dictionary so the object is usable on its own;
        /// PrintDailyBalance replaces it with the caller's dictionary reference rather than copying
        /// the entries.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> OrderTradeDict = new System.Collections.Generic.Dictionary<string, int>();
        public decimal CashConsumeIn { get; set; }
        public decimal CashConsumeOut { get; set; }
        public decimal OnlineConsumeIn { get; set; }
        public decimal OnlineConsumeOut { get; set; }
        public decimal StoredConsumeIn { get; set; }
        public decimal StoredConsumeOut { get; set; }
        public decimal Total { get; set; }
        public decimal FormalitiesFee { get; set; }
        public decimal Withdraw { get; set; }
        public int OrderNum { get; set; }
        public int ReceiptNum { get; set; }

        public string TelPhone { get; set; }
        public int CanceledCount { get; set; }
        public decimal TotalCancel { get; set; }
    }

    /// <summary>
    /// 打印工具类
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// 获取打印名称，若为空则弹出窗口让用户选择
        /// </summary>
        /// <returns></returns>
        private static string GetPrintName()
        {
            // 打印程序
            var printName = ConfigManage.GetPrintName();
            if (string.IsNullOrEmpty(printName))
            {
                // After the dialog, the name is read again from ConfigManage rather than from the
                // dialog, and only when ShowDialog returns true. A cancelled or closed dialog
                // leaves printName empty, so the caller skips printing.
                ChoosePrinterDialog dialog = new ChoosePrinterDialog();
                if (dialog.ShowDialog() == true)
                {
                    printName = ConfigManage.GetPrintName();
                }
            }
            return printName;
        }

        /// <summary>
        /// 打开钱箱
        /// </summary>
        public static void OpenCash()
        {
            // 打印
            var printName = GetPrintName();
            // With no printer chosen the drawer is not opened and no error is raised.
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            printer.OpenCash();
        }

        /// <summary>
        /// 打印投注小票
        /// </summary>
        /// <param name="orderDetail"></param>
        public static void PrintLocal(OrderDetail orderDetail, bool twice)
        {
            // 打印程序
            var printName = GetPrintName();
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            var printData = new DrawProjectInfos
            {
                orderNo = orderDetail.orderNO,
                machineName = Dns.GetHostName(),
                number = GetPrintNumber(orderDetail.orderId, CategoryType.Local),
                racename = KnightRaceRequest.raceInfo.name,
                mobile = KnightRaceRequest.raceInfo.mobile,
                projects = orderDetail.projects.GroupBy(p => new { p.projectId, p.type, p.online }).Select(p =>
                {
                    // Items sharing projectId, type and online collapse into one receipt line.
                    // Title and limitOneself come from the first item of the group, while price
                    // and payment are summed across it. FirstOrDefault cannot return null here
                    // because GroupBy never produces an empty group.
                    var pr = p.FirstOrDefault();
                    decimal price = p.Sum(pp => pp.price);
                    decimal payment = p.Sum(pp => pp.payment);

                    // Two items priced 100 each with payments of 80 each give price 200, count 2,
                    // discount 40 and discountRate 0.2. A zero total price yields a rate of 0
                    // instead of dividing by zero.
                    return new ProjectInfo
                    {
                        title = pr.name + (pr.limitOneself ? "(限本人)" : ""),
                        price = price,
                        count = p.Count(),
                        discount = price - payment,
                        discountRate = price == 0 ? 0 : (price - payment) / price
                    };
                }).ToArray(),
                realAmount = orderDetail.payAmount,
                realpayMethod = orderDetail.payments.Select(p =>
                {
                    // Each payment becomes a tuple of description, amount and change. For cash the
                    // amount is cashPay and the change is cashChange, so cashPay 100 with
                    // cashChange 15 gives (description, 100, 15). Other methods use payment with
                    // zero change, so payment 50 gives (description, 50, 0).
                    return new Tuple<string, decimal, decimal>(p.payId.GetDescription(), p.payId == PayID.Cash ? p.cashPay : p.payment, p.payId == PayID.Cash ? p.cashChange : 0);
                }).ToArray()
            };
            // The second copy reuses the same printData with false, so both copies carry the same
            // receipt number.
            printer.Print(printData, true);
            if (twice)
                printer.Print(printData, false);
        }

        /// <summary>
        /// 打印周边小票
        /// </summary>
        /// <param name="id"></param>
        /// <param name="orderNO"></param>
        /// <param name="price"></param>
        /// <param name="projects"></param>
        /// <param name="realpayMethod"></param>
        /// <param name="twice"></param>
        public static void PrintTravel(int id, string orderNO, decimal price, ProjectInfo[] projects, Tuple<string, decimal, decimal>[] realpayMethod, bool twice, bool canceled = false)
        {
            // 打印程序
            var printName = GetPrintName();
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            // Unlike PrintLocal, the project lines and payment tuples arrive already built, and
            // realAmount is the given price rather than a total derived from the lines.
            var printData = new DrawProjectInfos
            {
                canceled = canceled,
                orderNo = orderNO,
                machineName = Dns.GetHostName(),
                number = GetPrintNumber(id.Int2Guid(), CategoryType.Online),
                racename = KnightRaceRequest.raceInfo.name,
                mobile = KnightRaceRequest.raceInfo.mobile,
                projects = projects,
                realAmount = price,
                realpayMethod = realpayMethod
            };
            printer.Print(printData, true);
            if (twice)
                printer.Print(printData, false);
        }

        /// <summary>
        /// Course tickets are numbered under CategoryType.Online, so a course id and a travel id
        /// that map to the same Guid share one ticket number.
        /// </summary>
        public static void PrintCourse(int id, string orderNO, decimal price, ICourseTimeInfo[] courses, Tuple<string, decimal, decimal>[] realpayMethod = null, bool twice = false, bool canceled = false)
        {
            // 打印程序
            var printName = GetPrintName();
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            // No realAmount is set on DrawCourseInfos. realpayMethod defaults to null and is
            // passed through unchanged.
            var printData = new DrawCourseInfos
            {
                canceled = canceled,
                orderNo = orderNO,
                machineName = Dns.GetHostName(),
                number = GetPrintNumber(id.Int2Guid(), CategoryType.Online),
                racename = KnightRaceRequest.raceInfo.name,
                mobile = KnightRaceRequest.raceInfo.mobile,
                courses = courses,
                realpayMethod = realpayMethod
            };
            printer.Print(printData, true);
            if (twice)
                printer.Print(printData, false);
        }
      
        /// <summary>
        /// 小票打印
        /// </summary>
        public static void Print(string orderNO, string title, decimal price, string realpayMethod, int id, CategoryType type)
        {
            // 打印程序
            var printName = GetPrintName();
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            // A single title and price become one line with count 1 and no discount, plus one
            // payment entry of the full price with zero change. For example, price 50 yields one
            // line at 50 and the payment (realpayMethod, 50, 0).
            var printData = new DrawProjectInfos
            {
                orderNo = orderNO,
                machineName = Dns.GetHostName(),
                number = GetPrintNumber(id.Int2Guid(), type),
                racename = KnightRaceRequest.raceInfo.name,
                mobile = KnightRaceRequest.raceInfo.mobile,
                projects = new ProjectInfo[] {
                    new ProjectInfo{
                        title = title,
                        price = price,
                        count = 1,
                        discount = 0,
                        discountRate = 0
                    }
                },
                realAmount = price,
                realpayMethod = new Tuple<string, decimal, decimal>[] { new Tuple<string, decimal, decimal>(realpayMethod, price, 0) },
            };
            // Only one copy is printed; this method has no option for a second copy.
            printer.Print(printData, true);
        }

        /// <summary>
        /// 日结单打印
        /// </summary>
        public static void PrintDailyBalance(string raceName, DateTime workDate, DateTime startTime, DateTime endTime, DateTime createTime,
                            string userName, System.Collections.Generic.Dictionary<string, int> orders, Tuple<decimal, decimal> cashPay, Tuple<decimal, decimal> onlinePay,
                            Tuple<decimal, decimal> memberPay, decimal totalPay, int printNumber, int orderNumber, string machineName, int canceledCount, decimal totalCancel)
        {
            // No receipt number is drawn from GetPrintNumber here; ReceiptNum comes from the
            // caller's printNumber, and OrderNum from orderNumber.
            var printName = GetPrintName();
            if (string.IsNullOrEmpty(printName))
                return;
            //  打印
            var printer = new KnightPrint(printName, 180);
            // Each pair tuple splits Item1 into the In total and Item2 into the Out total, so
            // cashPay (500, 30) gives CashConsumeIn 500 and CashConsumeOut 30. A null tuple throws
            // NullReferenceException while the object is built. FormalitiesFee, Withdraw, Footer
            // and TelPhone are fixed literals, so every slip shows the same values for them.
            // PrintTime is read from the local clock here, separately from createTime.
            var printData = new DaySettlementProjectInfo
            {
                Header = raceName,
                Name = "日结单",
                Machine = machineName,
                BusinessDate = workDate,
                SBusinessTime = startTime,
                EBusinessTime = endTime,
                DaySettlemengTime = createTime,
                PrintTime = DateTime.Now,
                DaySettlementPerson = userName,
                OrderTradeDict = orders,
                CashConsumeIn = cashPay.Item1,
                CashConsumeOut = cashPay.Item2,
                OnlineConsumeIn = onlinePay.Item1,
                OnlineConsumeOut = onlinePay.Item2,
                StoredConsumeIn = memberPay.Item1,
                StoredConsumeOut = memberPay.Item2,
                Total = totalPay,
                CanceledCount = canceledCount,
                TotalCancel = totalCancel,
                FormalitiesFee = 20,
                Withdraw = 2000,
                OrderNum = orderNumber,
                ReceiptNum = printNumber,
                Footer = "骑士·云管家．专业马场的选择",
                TelPhone = "400-000-0000",
            };
            // The settlement slip goes through PrintDaySettlement rather than Print and is printed
            // once.
            printer.PrintDaySettlement(printData);
        }

        /// <summary>
        /// 获取打印单号，每天从0开始自动增加
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static int GetPrintNumber(Guid id, CategoryType type)
        {
            // A new context is created and disposed on each call, so every lookup reads the
            // table's current rows.
            using (BaseEntities dataContext = BaseEntities.Create())
            {
                // The lookup matches id and category together. An existing row returns its stored
                // number whatever day it was created, so reprints keep their number.
                // SingleOrDefault throws if two rows share the same id and type.
                var pn = dataContext.PrintNumber.SingleOrDefault(p => p.id == id && p.type == (int)type);
                if (pn != null)
                    return pn.number;
                // today is midnight of the local date, the same value stored for new rows, so the
                // equality filter below matches rows written by this method.
                var today = DateTime.Now.Date;
                // The maximum spans every category for today, so local, online and other tickets
                // share one daily sequence. With numbers 1, 2 and 5 stored today, the next ticket
                // gets 6.
                var exists = dataContext.PrintNumber.Where(p => p.date == today).Select(p => p.number).ToArray();
                // Max throws on an empty sequence, so the empty case is handled first; with no
                // rows dated today, the first receipt gets 1.
                var maxNumber = exists.Length == 0 ? 0 : exists.Max();
                pn = dataContext.PrintNumber.Add(new PrintNumber
                {
                    date = today,
                    id = id,
                    type = (int)type,
                    number = maxNumber + 1
                });
                // The row is saved before returning so that later calls include this number in
                // today's maximum and a reprint finds the row.
                dataContext.SaveChanges();
                return pn.number;
            }
        }
    }
}
