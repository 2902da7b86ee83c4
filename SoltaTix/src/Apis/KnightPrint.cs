/*
 * Renders receipt-style printouts as WPF drawings and sends them to a named local print queue.
 * KnightPrint owns one PrintQueue and one DrawingVisual. Each print method reopens that visual,
 * lays out rows of text through a KnightPrinter cursor, closes the drawing and then hands the
 * visual to a PrintDialog bound to the queue. KnightPrinter moves its vertical position down by
 * the tallest item drawn in each row, while DrawInfo and DrawImageInfo describe each item's text,
 * font, position and width. DrawProjectInfos and DrawCourseInfos carry order data and recompute
 * counts and money totals from their item arrays on every read.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Printing;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using DAL.Model;

namespace SoltaTix.Apis
{
    /// <summary>
    /// Prints to one printer chosen at construction. Because its DrawingVisual is a WPF
    /// DispatcherObject created with the instance, the print methods must run on the thread that
    /// constructed it.
    /// </summary>
    public class KnightPrint
    {

        /// <summary>
        /// Queue resolved once in the constructor and reused by every print call.
        /// </summary>
        private PrintQueue pq;
        public string printName { get; private set; }
        /// <summary>
        /// Every print method renders into this single visual. RenderOpen discards its earlier
        /// content, so each printout contains only the latest drawing.
        /// </summary>
        private DrawingVisual visual = new DrawingVisual();
        /// <summary>
        /// Binds to the queue with the given name on the local print server. printName is kept for
        /// OpenCash, which addresses the printer by name instead of through the queue.
        /// </summary>
        public KnightPrint(string printName,int lineWidth)
        {
            this.printName = printName;
            var ps = new LocalPrintServer();
            pq = new PrintQueue(ps, printName);
            
        }

        /// <summary>
        /// 项目打印
        /// </summary>
        /// <param name="dpjInfos"></param>
        /// <param name="drawfoot"></param>
        public void Print(DrawProjectInfos dpjInfos, bool drawfoot = false)
        {
            // The using block must close the DrawingContext before PrintVisual runs, because WPF
            // commits drawing content to the visual only when the context is closed; printing
            // inside the block would send the previous content.
            using (DrawingContext dc = visual.RenderOpen())
            {
                // A fresh KnightPrinter starts at y 0, so every receipt is laid out from the top
                // of the visual.
                KnightPrinter printer = new KnightPrinter(dc);
                // A cancelled order gets an extra banner line first, which pushes everything else
                // down by one row.
                if (dpjInfos.canceled)
                {
                    printer.DrawLine(new DrawInfo("订单已取消"));
                }

                // The print time comes from the local clock at render time, not from the order
                // data.
                printer.DrawLine(new DrawInfo("打印时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

                printer.DrawLine(new DrawInfo("NO." + dpjInfos.orderNo));
                printer.DrawLine(new DrawInfo("排号：" + dpjInfos.number.ToString()));
                printer.DrawLine(new DrawInfo("机器名：" + dpjInfos.machineName));

                printer.DrawLine(new DrawInfo("  "));

                // Bold 14-point text makes this row taller than the default 12-point rows, and
                // DrawLine advances by that measured height.
                printer.DrawLine(new DrawInfo(dpjInfos.racename) { fontweight = FontWeights.Bold, fontsize = 14 });
                printer.DrawLine(new DrawInfo("电话：" + dpjInfos.mobile) { xPos = 20 });

                printer.DrawLine("*  *  *  *  *  *  *  *  *  *");

                // In this column header the middle cell has maxWidth 48 with centered alignment,
                // so its text is centered in the band from x 96 to 144, where the price column
                // starts. Item rows use the same settings so that quantities line up under it.
                printer.DrawLine(new DrawInfo("项目")
                {
                    xPos = 24,
                }, new DrawInfo("数量")
                {
                    xPos = 96,
                    maxWidth = 48,
                    textAlignment = TextAlignment.Center,
                }, new DrawInfo("价格")
                {
                    xPos = 144,
                });
                printer.DrawLine("- - - - - - - - - - - - - - -");

                foreach (var t in dpjInfos.projects)
                {
                    // The title wraps at width 100 rather than being cut. A long title therefore
                    // spans two or more lines, and the whole row, including the count and price
                    // drawn at the same top y, advances by the wrapped height.
                    printer.DrawLine(new DrawInfo(t.title)
                    {
                        fontweight = FontWeights.Bold,
                        fontsize = 12,
                        maxWidth = 100,

                    }, new DrawInfo(t.count.ToString())
                    {
                        xPos = 96,
                        fontweight = FontWeights.Bold,
                        fontsize = 12,
                        maxWidth = 48,
                        textAlignment = TextAlignment.Center,
                    }, new DrawInfo(t.price.ToString("F2"))
                    {
                        xPos = 144,
                        fontweight = FontWeights.Bold,
                        fontsize = 12,
                    });
                  
                    // The discount detail row appears only for a positive discount. discountRate
                    // is treated as a fraction, so 0.15 prints as 15.00%.
                    if (t.discount > 0)
                    {
                        printer.DrawLine(new DrawInfo("折扣率"), new DrawInfo((t.discountRate * 100).ToString("F2") + "%") { xPos = 42 }, new DrawInfo("折扣金额") { xPos = 90 }, new DrawInfo(t.discount.ToString("F2")) { xPos = 144 });
                    }
                    // Horse and coach sub-lines are optional per item and print only when the
                    // sub-item object is present; their prices also feed totalPrice.
                    if (t.horse != null)
                    {
                        printer.DrawLine(new DrawInfo("马-" + t.horse.name), new DrawInfo(t.horse.price.ToString("F2")) { xPos = 144 });
                    }
                    if (t.coach != null)
                    {
                        printer.DrawLine(new DrawInfo("教练-" + t.coach.name), new DrawInfo(t.coach.price.ToString("F2")) { xPos = 144 });
                    }
                    // Each time string gets its own indented row; a null or empty array prints
                    // nothing.
                    if (t.times != null && t.times.Length > 0)
                    {
                        foreach (var x in t.times)
                            printer.DrawLine(new DrawInfo(x) { xPos = 10 });
                    }
                    printer.DrawLine("- - - - - - - - - - - - - - -");
                }
               

                // count here is the sum of item counts, not the number of items, so two items with
                // counts 1 and 3 print 4.
                printer.DrawLine(new DrawInfo("数量"),new DrawInfo(dpjInfos.count.ToString()){xPos=48},new DrawInfo("合计："){xPos=84},new DrawInfo(dpjInfos.totalPrice.ToString("F2")){xPos=144});
                printer.DrawLine(new DrawInfo("折扣"), new DrawInfo(dpjInfos.totalDiscount.ToString("F2")) { xPos = 144 });

                // Payable is derived as totalPrice minus totalDiscount; an item priced 200 with a
                // 50 horse and a 20 discount prints 230.00.
                printer.DrawLine(new DrawInfo("应付："),new DrawInfo(dpjInfos.payableAmount.ToString("F2")) { xPos = 144 });

                printer.DrawLine(new DrawInfo("支付方式"));
                // Balance payment and external payment rows are gated separately, so a mixed
                // payment prints both sections.
                if (dpjInfos.silverAmount > 0)
                {
                    printer.DrawLine(new DrawInfo("余额支付") { xPos = 84 }, new DrawInfo(dpjInfos.silverAmount.ToString("F2")) { xPos = 144 });
                }

                // realpayMethod is read only when realAmount is positive and must then be
                // non-null. Each tuple supplies a label, an amount and a change amount.
                if (dpjInfos.realAmount > 0)
                {
                    foreach (var r in dpjInfos.realpayMethod)
                    {
                        printer.DrawLine(new DrawInfo(r.Item1) { xPos = 84 }, new DrawInfo(r.Item2.ToString("F2")) { xPos = 144 });

                        // The change row prints only when the third tuple value is positive.
                        if (r.Item3 > 0)
                            printer.DrawLine(new DrawInfo("    找零") { xPos = 84 }, new DrawInfo(r.Item3.ToString("F2")) { xPos = 144 });
                    }
                }

                printer.DrawLine("*  *  *  *  *  *  *  *  *  *");
                if(drawfoot)
                {
                    printer.DrawLine("官方网站：www.cashier.example");
                    printer.DrawLine("官方电话：400-000-0000");
                    printer.DrawLine("下载二维码");
                    // The image row is a fixed 144 by 144 box at x 0, and the cursor moves down by
                    // 144 after it.
                    printer.DrawLine(new DrawImageInfo(new Size(144, 144)));
                    printer.DrawLine("*  *  *  *  *  *  *  *  *  *");
                    printer.DrawLine("    请妥善保管好小票凭证");
                    printer.DrawLine("           多谢惠顾");
                }

            }
            // The dialog is never shown; assigning the stored queue makes PrintVisual send the job
            // straight to that printer.
            PrintDialog dialog = new PrintDialog();
            dialog.PrintQueue = pq;
            var pt = dialog.PrintTicket;
            // The second argument is the job description shown in the print queue.
            dialog.PrintVisual(visual, "小票打印");

           
        }

        /// <summary>
        /// 课程打印
        /// </summary>
        /// <param name="dpjInfos"></param>
        /// <param name="drawfoot"></param>
        public void Print(DrawCourseInfos dpjInfos, bool drawfoot = false)
        {
            // Uses the same render-then-print order as the project receipt: the drawing must be
            // closed by leaving the block before the visual is printed.
            using (DrawingContext dc = visual.RenderOpen())
            {
                KnightPrinter printer = new KnightPrinter(dc);
                if (dpjInfos.canceled)
                {
                    printer.DrawLine(new DrawInfo("订单已取消"));
                }

                printer.DrawLine(new DrawInfo("打印时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

                printer.DrawLine(new DrawInfo("NO." + dpjInfos.orderNo));
                printer.DrawLine(new DrawInfo("排号：" + dpjInfos.number));
                printer.DrawLine(new DrawInfo("机器名：" + dpjInfos.machineName));

                printer.DrawLine(new DrawInfo("  "));

                printer.DrawLine(new DrawInfo(dpjInfos.racename) { fontweight = FontWeights.Bold, fontsize = 14 });
                printer.DrawLine(new DrawInfo("电话：" + dpjInfos.mobile) { xPos = 0 });

                printer.DrawLine("*  *  *  *  *  *  *  *  *  *");

                // x is the value column for each course block. The price sits 100 units further
                // right at 144, and the coach and horse amounts sit at 134.
                foreach (var c in dpjInfos.courses)
                {
                    var x = 44;
                    printer.DrawLine(new DrawInfo("课程"),
                                     new DrawInfo(c.title) { xPos = x },
                                     new DrawInfo(c.vipProjectPrice.ToString("F2")) { xPos = x + 100 });

                    // A positive multCourseid marks a group course; zero or a negative value
                    // prints the one-to-one label.
                    printer.DrawLine(new DrawInfo("类型"), new DrawInfo(c.multCourseid > 0 ? "小组课" : "一对一") { xPos = x });
                    printer.DrawLine(new DrawInfo("时段"), new DrawInfo(c.timeRange2) { xPos = x });
                    // Student and horse rows are skipped for null or empty values, so course
                    // blocks can differ in height.
                    if (!string.IsNullOrEmpty(c.studentName))
                        printer.DrawLine(new DrawInfo("学员 "), new DrawInfo(c.studentName) { xPos = x });
                    printer.DrawLine(new DrawInfo("教练"),
                                     new DrawInfo(c.coachname) { xPos = x },
                                     new DrawInfo(c.totalCoachDisAmountTxt) { xPos = x + 90 });
                    if (!string.IsNullOrEmpty(c.horseLevelName))
                        printer.DrawLine(new DrawInfo("马匹"),
                        new DrawInfo(c.horseLevelName) { xPos = x },
                        new DrawInfo(c.totalHorseLevelDisAmountTxt) { xPos = x + 90 });
                    
                    printer.DrawLine("- - - - - - - - - - - - - - -");

                }
                // Totals come from the amount sums over courses, with a currency sign prefixed,
                // and are placed at 134 rather than 144.
                printer.DrawLine(new DrawInfo("数量"), new DrawInfo(dpjInfos.count.ToString()) { xPos = 48 }, new DrawInfo("合计："){xPos=84},
                    new DrawInfo(string.Format("￥{0:F2}",dpjInfos.totalAmount)) { xPos = 134 });

                printer.DrawLine(new DrawInfo("折扣"), new DrawInfo(string.Format("￥{0:F2}", dpjInfos.totalDiscount)) { xPos = 134 });

                printer.DrawLine(new DrawInfo("应付："), new DrawInfo(string.Format("￥{0:F2}", dpjInfos.totalDisAmount)) { xPos = 134 });

                // The payment label comes from payment_id via GetPayType, so ids it does not list
                // print the fallback label.
                printer.DrawLine(new DrawInfo("支付方式"), new DrawInfo(dpjInfos.GetPayType()) { xPos = 124 });

                printer.DrawLine("*  *  *  *  *  *  *  *  *  *");
                if (drawfoot)
                {
                    // Footer lines use an 11-point size, which makes each row slightly shorter
                    // than the default.
                    printer.DrawLine(new DrawInfo("示例俱乐部"){fontsize=11});
                    printer.DrawLine(new DrawInfo("Example Club"){fontsize=11});
                    printer.DrawLine(new DrawInfo("使命：影响更多人热爱马术"){fontsize = 11});
                    printer.DrawLine(new DrawInfo("价值观：马术育人，快乐·勇气·责任"){fontsize = 11});
                    printer.DrawLine(new DrawImageInfo(new Size(144, 144)));
                    printer.DrawLine("*  *  *  *  *  *  *  *  *  *");
                    printer.DrawLine("    请妥善保管好小票凭证");
                    printer.DrawLine("           多谢惠顾");
                }

            }

           
            PrintDialog dialog = new PrintDialog();
            dialog.PrintQueue = pq;
            var pt = dialog.PrintTicket;
            dialog.PrintVisual(visual, "小票打印");

        }

        /// <summary>
        /// Prints a day-end settlement slip with these sections: header, business times,
        /// per-category trade counts, income and expense by channel, totals, cancellations and
        /// signature blanks.
        /// </summary>
        public void PrintDaySettlement(DaySettlementProjectInfo info)
        {
            // These locals are x positions in WPF device-independent units (1/96 inch). gzLeft
            // also serves as the heading font size of 12.
            int lf = 0, xt = 5, tLeft = 12, xLeft = 136, nLeft = 12, dLeft = 80, zLeft = 128, jlLeft = 12, rLeft = 128, jsLeft = 15,
                jzLeft = 128, txLeft = 15, zzLeft = 8, tsLeft = 15, gzLeft = 12;
            using (DrawingContext dc = visual.RenderOpen())
            {
                KnightPrinter pr = new KnightPrinter(dc);
                // Single-space rows with small font sizes act as vertical spacers; a 5-point
                // spacer advances the cursor by the measured height of a 5-point line.
                pr.DrawLine(new DrawInfo(" ") { fontsize = 8 });
                pr.DrawLine(new DrawInfo(info.Header) { fontweight = FontWeights.Bold, fontsize = gzLeft, xPos = 6 });
                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                pr.DrawLine(new DrawInfo(info.Name) { fontweight = FontWeights.Bold, fontsize = gzLeft, xPos = 71 });
                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                pr.DrawLine(new DrawInfo("机器名："+info.Machine) { xPos = xt });
                pr.DrawLine(new DrawInfo("营业日期：" + info.BusinessDate.ToString("yyyy-MM-dd")) { xPos = xt });
                pr.DrawLine(new DrawInfo("开始时间：" + info.SBusinessTime.ToString("MM-dd HH:mm:ss")) { xPos = xt });
                pr.DrawLine(new DrawInfo("结束时间：" + info.EBusinessTime.ToString("MM-dd HH:mm:ss")) { xPos = xt });
                pr.DrawLine(new DrawInfo("日结时间：" + info.DaySettlemengTime.ToString("MM-dd HH:mm:ss")) { xPos = xt });
                pr.DrawLine(new DrawInfo("打印时间：" + info.PrintTime.ToString("MM-dd HH:mm:ss")) { xPos = xt });
                pr.DrawLine(new DrawInfo("日结人员：" + info.DaySettlementPerson) { xPos = xt });

                pr.DrawLine(new DrawInfo("*  *  *  *  *  *  *  *  *  *") { xPos = lf });
                pr.DrawLine(new DrawInfo("订单：") { xPos = 18, fontweight = FontWeights.Bold }, new DrawInfo("交易数") { xPos = 122, fontweight = FontWeights.Bold });
                // Prints one row per dictionary entry, each preceded by a spacer, with the key at
                // x 12 and the value at x 136; entries appear in the dictionary's enumeration
                // order.
                foreach (var t in info.OrderTradeDict)
                {
                    pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                    pr.DrawLine(new DrawInfo(t.Key) { xPos = tLeft }, new DrawInfo(t.Value.ToString()) { xPos = xLeft });

                }
                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                pr.DrawLine(new DrawInfo("收支汇总：") { xPos = 8, fontweight = FontWeights.Bold }, new DrawInfo("收入") { xPos = dLeft, fontweight = FontWeights.Bold },
                    new DrawInfo("支出") { xPos = zLeft, fontweight = FontWeights.Bold });

                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                // N2 formatting uses the current culture and adds group separators, so 12345.6
                // prints as 12,345.60 under an en-US culture.
                pr.DrawLine(new DrawInfo("现金消费") { xPos = nLeft }, new DrawInfo(info.CashConsumeIn.ToString("N2")) { xPos = dLeft }
                , new DrawInfo(info.CashConsumeOut.ToString("N2")) { xPos = zLeft });

                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                pr.DrawLine(new DrawInfo("线上消费") { xPos = nLeft }, new DrawInfo(info.OnlineConsumeIn.ToString("N2")) { xPos = dLeft }
                , new DrawInfo(info.OnlineConsumeOut.ToString("N2")) { xPos = zLeft });

                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                pr.DrawLine(new DrawInfo("储值消费") { xPos = nLeft }, new DrawInfo(info.StoredConsumeIn.ToString("N2")) { xPos = dLeft }
                , new DrawInfo(info.StoredConsumeOut.ToString("N2")) { xPos = zLeft });

                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                pr.DrawLine(new DrawInfo("收支合计：") { xPos = 8, fontsize = 11, fontweight = FontWeights.Bold }, new DrawInfo(info.Total.ToString("N2")) { xPos = rLeft });
                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                // The cancelled count carries a unit character after it, and the cancelled total
                // carries a literal dollar sign before it.
                pr.DrawLine(new DrawInfo("取消订单") { xPos = nLeft }, new DrawInfo(info.CanceledCount + "个") { xPos = dLeft }, new DrawInfo("$" + info.TotalCancel.ToString("N2")) { xPos = zLeft });
                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                pr.DrawLine(new DrawInfo("订单信息：") { xPos = 8, fontweight = FontWeights.Bold });
                pr.DrawLine(new DrawInfo(" ") { fontsize = 3 });
                pr.DrawLine(new DrawInfo($"今日订单{info.OrderNum}，打印小票{info.ReceiptNum}张") { xPos = txLeft, fontweight = FontWeights.Bold });
                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                pr.DrawLine(new DrawInfo("备注：") { xPos = zzLeft });
                // Two blank default rows leave writing space under the remarks label.
                pr.DrawLine(" ");
                pr.DrawLine(" ");
                pr.DrawLine(new DrawInfo("收银员签名：") { xPos = zzLeft });
                pr.DrawLine(new DrawInfo(" ") { fontsize = 5 });
                pr.DrawLine(new DrawInfo("复核人员签名：") { xPos = zzLeft });
                pr.DrawLine(new DrawInfo("- - - - - - - - - - - - - - -") { xPos = lf });
                pr.DrawLine(new DrawInfo(info.Footer) { xPos = 3, fontweight = FontWeights.Bold });
                pr.DrawLine(new DrawInfo(" ") { fontsize = 3 });
                pr.DrawLine(new DrawInfo("系统使用问题．可联系 400-000-0000") { xPos = tsLeft, fontsize = 9 });
            }
            // Printed the same way as the receipts, after the drawing block has closed, under a
            // different job name.
            PrintDialog dialog = new PrintDialog();
            dialog.PrintQueue = pq;
            var pt = dialog.PrintTicket;
            dialog.PrintVisual(visual, "日结小票打印");
        }
        /// <summary>
        /// Does not touch the visual or the queue. It sets the language, printer name and device
        /// type on ZebraPrintHelper for this printer, then sends the same three-byte command twice
        /// through PrintCommand.
        /// </summary>
        public void OpenCash()
        {
            ZebraPrintHelper.PrinterProgrammingLanguage = ProgrammingLanguage.EPL;
            ZebraPrintHelper.PrinterName = printName;
            ZebraPrintHelper.PrinterType = DeviceType.DRV;
            ZebraPrintHelper.PrintCommand(new byte[] {0x1B, (byte)'p', 0x0A });
            ZebraPrintHelper.PrintCommand(new byte[] { 0x1B, (byte)'p', 0x0A });
        }

        /// <summary>
        /// Draws text with its top-left corner at leftPoint and does not track any vertical
        /// position.
        /// </summary>
        private void drawLine(DrawingContext dc, string text, Point leftPoint, FontWeight? fontweight = null, int fontsize = 12)
        {
            var ft = getText(text, fontsize, fontweight);

            dc.DrawText(ft, leftPoint);
        }
        /// <summary>
        /// This variant draws at (xPos, yPos), then advances the caller's yPos by a fixed
        /// lineHeight regardless of the text's actual height.
        /// </summary>
        private void drawLine(DrawingContext dc, ref int yPos, string text, int xPos = 0, FontWeight? fontweight = null, int fontsize = 12, int lineHeight = 20)
        {
            var ft = getText(text, fontsize, fontweight);
            dc.DrawText(ft, new Point(xPos, yPos));
            yPos = yPos + lineHeight;

        }

        /// <summary>
        /// Builds the text in a fixed font family; a null fontweight falls back to normal. The
        /// default size here is 14, while callers pass 12.
        /// </summary>
        private FormattedText getText(string text, int fontsize = 14, FontWeight? fontweight = null)
        {

            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                         new Typeface(new FontFamily("宋体"), FontStyles.Normal, fontweight ?? FontWeights.Normal, FontStretches.Normal),
                         fontsize,
                         Brushes.Black);
        }

        /// <summary>
        /// Repeats c followed by split spaces until the string reaches at least 30 characters.
        /// Split 1 gives exactly 30; split 3 adds 4 characters per pass and stops at 32.
        /// </summary>
        private void printSplitline(DrawingContext dc, char c, int yPos, int split = 0)
        {
            StringBuilder sb = new StringBuilder();
            while (sb.Length < 30)
            {
                sb.Append(c);
                for (int i = 0; i < split; i++)
                    sb.Append(' ');
            }
            drawLine(dc, sb.ToString(), new Point(0, yPos));
        }
        /// <summary>
        /// Draws the separator at the current yPos, then moves yPos down by lineHeight.
        /// </summary>
        private void printSplitline(DrawingContext dc, ref int yPos, char c, int split = 0, int lineHeight = 20)
        {

            printSplitline(dc, c, yPos, split);
            yPos += lineHeight;
        }
        /// <summary>
        /// Titles longer than 7 characters are cut to their first 7, and the three cells sit at x
        /// 0, 84 and 132 on one row.
        /// </summary>
        private void printPrjoectLine(DrawingContext dc, string title, string count, string price, int yPos, FontWeight? fontweight = null, int fontsize = 12)
        {
            title = title.Length > 7 ? title.Substring(0, 7) : title;
            drawLine(dc, title, new Point(0, yPos), fontweight, fontsize);
            drawLine(dc, count, new Point(84, yPos), fontweight, fontsize);
            drawLine(dc, price, new Point(132, yPos), fontweight, fontsize);

        }
        /// <summary>
        /// Draws the row at the current yPos, then moves yPos down by 20.
        /// </summary>
        private void printPrjoectLine(DrawingContext dc, ref int yPos, string title, string count, string price, FontWeight? fontweight = null, int fontsize = 12, int lineHeight = 20)
        {

            printPrjoectLine(dc, title, count, price, yPos, fontweight, fontsize);
            yPos += 20;
        }
        /// <summary>
        /// Draws one row per project, with the price in its default decimal format, and returns the
        /// y below the last row; three projects starting at y 0 land at 0, 20 and 40 and return 60.
        /// </summary>
        private int printProjectLine(DrawingContext dc, KnightProjectInfo[] projects, int yPos, int lineHeight = 20)
        {
            foreach (var p in projects)
            {
                printPrjoectLine(dc, p.title, p.count.ToString(), p.price.ToString(), yPos);
                yPos += lineHeight;
            }
            return yPos;
        }
    }
    /// <summary>
    /// Layout cursor over a DrawingContext: items are placed at their own x positions and at the
    /// shared y, which only moves down.
    /// </summary>
    public class KnightPrinter
    {
        private DrawingContext drawingContext;

        public double yPos { get; private set; }
        public double xPos { get; private set; }
        public double lineWidth { get; private set; } = 180;
        public double lineHeight { get; private set; } = 20;

        public KnightPrinter(DrawingContext drawingContext, int yPos = 0)
        {
            this.drawingContext = drawingContext;
            this.yPos = yPos;
        }

        /// <summary>
        /// All items in one call share the same top y. After drawing, y moves down by the tallest
        /// item's height, so a 144-high image next to 12-point text advances 144. An empty call
        /// leaves y unchanged.
        /// </summary>
        public void DrawLine(params DrawInfo[] drawItems)
        {
            double maxHeight = 0;
            foreach (var d in drawItems)
            {
                // Images are drawn into a box of their declared size at the item's x and skip the
                // text path.
                if (d is DrawImageInfo)
                {
                    var di = d as DrawImageInfo;
                    drawingContext.DrawImage(di.image, new Rect(new Point(di.xPos, yPos), di.size));
                    maxHeight = di.size.Height > maxHeight ? di.size.Height : maxHeight;
                    continue;
                }

                // FormattedText builds a new object on each read, so it is read once here and
                // reused for both measuring and drawing.
                var text = d.FormattedText;
                maxHeight = text.Height > maxHeight ? text.Height : maxHeight;
                drawingContext.DrawText(text, new Point(d.xPos, yPos));
            }
            yPos += maxHeight;
        }

        /// <summary>
        /// Shortcut for a single left-aligned text in the default style at x 0.
        /// </summary>
        public void DrawLine(string text)
        {
            DrawLine(new DrawInfo(text));
        }
        /// <summary>
        /// Draws an image outside a row and advances y by its height truncated to a whole number.
        /// </summary>
        public void DrawImage(DrawImageInfo drawImage)
        {
            drawingContext.DrawImage(drawImage.image, new System.Windows.Rect(new Point(drawImage.xPos, yPos), drawImage.size));

            yPos = yPos + (int)drawImage.size.Height;

        }
    }

    /// <summary>
    /// 打印信息
    /// </summary>
    public class KnightProjectInfo
    {
        /// <summary>
        /// 项目名称
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 项目数量
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// 项目单价
        /// </summary>
        public decimal price { get; set; }
    }


    /// <summary>
    /// 打印文本的信息
    /// </summary>
    public class DrawInfo
    {
        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public TextAlignment textAlignment { get; set; } = TextAlignment.Left;
        /// <summary>
        /// Left edge of the item in device-independent units, measured from the left of the visual.
        /// </summary>
        public int xPos { get; set; }

        public int fontsize { get; set; } = 12;
        public FontWeight fontweight { get; set; } = FontWeights.Normal;
        public FontStyle fontStyle { get; set; } = FontStyles.Normal;
        public FontStretch fontStretch { get; set; } = FontStretches.Normal;

        public string familyName { get; set; } = "宋体";
        public Brush brush { get; set; } = Brushes.Black;
        public string text { get; set; }
        /// <summary>
        /// Passed to FormattedText.MaxTextWidth. A positive value makes text wrap at that width and
        /// gives center or right alignment a band to align within.
        /// </summary>
        public int maxWidth { get; set; } = 0;
        /// <summary>
        /// Built fresh on every read from the current property values, so it always reflects them
        /// and is never cached; null text renders as an empty string.
        /// </summary>
        public FormattedText FormattedText
        {
            get
            {
                return new FormattedText(text ?? "", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                                new Typeface(new FontFamily(familyName), fontStyle, fontweight, fontStretch), fontsize, brush)
                {
                    MaxTextWidth = maxWidth,
                    TextAlignment = textAlignment
                };

            }
        }
        public DrawInfo()
        {

        }
        public DrawInfo(string text)
        {
            this.text = text;
        }

    }

    /// <summary>
    /// KnightPrinter draws this item as an image. It inherits the text settings of DrawInfo, but
    /// only xPos is used for it.
    /// </summary>
    public class DrawImageInfo : DrawInfo
    {
        public BitmapImage image { get; private set; }
        public Size size { get; private set; }

        public DrawImageInfo(Size size)
        {

            // Loads a bitmap from the application's resources on each construction; every instance
            // shows the same image, and only the drawn size varies.
            image = new BitmapImage(new Uri("pack://application:,,,/Resources/QRCode.jpg"));

            this.size = size;
        }

    }

    /// <summary>
    /// Course order data; counts and totals are recomputed from courses on every read.
    /// </summary>
    public class DrawCourseInfos
    {
        public bool canceled { get; set; }
        public string orderNo { get; set; }
        public int number { get; set; }
        public string machineName { get; set; }
        public Tuple<string, decimal, decimal>[] realpayMethod { get; set; }
        public string racename { get; set; }
        public string mobile { get; set; }
        public ICourseTimeInfo[] courses { get; set; }
        /// <summary>
        /// count tolerates a null courses array by returning 0, but the sum properties below
        /// require courses to be non-null.
        /// </summary>
        public int count { get { return courses?.Count() ?? 0; } }
        /// <summary>
        /// totalDiscount subtracts the dis_amount sum from this amount sum, so courses with amounts
        /// 100 and 120 and dis_amount values 90 and 100 give a totalDiscount of 30.
        /// </summary>
        public decimal totalPrice { get { return this.courses.Sum(c => c.amount); } }

        /// <summary>
        /// 总折扣
        /// </summary>
        public decimal totalDiscount { get { return this.totalPrice - dis_amount; } }

        /// <summary>
        /// 支付类型 0-余额支付，1-微信支付，2-支付宝支付
        /// </summary>
        public int payment_id { get; set; }

        /// <summary>
        /// 总折扣金额
        /// </summary>
        public decimal dis_amount { get => this.courses.Sum(c => c.dis_amount); }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal totalAmount { get => this.courses.Sum(c => c.totalAmount); }

        /// <summary>
        /// 支付总金额
        /// </summary>
        public decimal totalDisAmount { get => this.courses.Sum(c => c.totalDisAmount); }

        /// <summary>
        /// Maps payment_id to a display label; ids other than 0, 1 and 2 return the unknown label.
        /// </summary>
        public string GetPayType()
        {
            switch(payment_id) {
                case 0: return "余额支付";
                case 1: return "微信支付";
                case 2: return "支付宝";
                default: return "未知";
            }
        }
    }

    /// <summary>
    /// Project order data. count, the totals and payableAmount are derived from projects on every
    /// read, while realAmount and silverAmount are stored.
    /// </summary>
    public class DrawProjectInfos
    {
        public bool canceled { get; set; }
        public string orderNo { get; set; }
        public int number { get; set; }
        public string machineName { get; set; }
        public Tuple<string, decimal, decimal>[] realpayMethod { get; set; }
        public string racename { get; set; }
        public string mobile { get; set; }
        public ProjectInfo[] projects { get; set; }
        /// <summary>
        /// Sums the per-item counts; a null projects array yields 0.
        /// </summary>
        public int count { get { return projects?.Sum(p => p.count) ?? 0; } }
        /// <summary>
        /// Adds each item's price once, not multiplied by count, plus any horse and coach prices; a
        /// price of 200 with a 50 horse and no coach contributes 250. Unlike count and
        /// totalDiscount, this property requires projects to be non-null.
        /// </summary>
        public decimal totalPrice { get { return projects.Sum(c => c.price + (c.horse?.price ?? 0) + (c.coach?.price ?? 0)); } }
        public decimal totalDiscount { get { return projects?.Sum(c => c.discount) ?? 0; } }
        public decimal payableAmount { get { return totalPrice - totalDiscount; } }

        /// <summary>
        /// Both amounts gate sections of the payment block in Print: silverAmount gates the balance
        /// row and realAmount gates the realpayMethod rows.
        /// </summary>
        public decimal realAmount { get; set; }
        public decimal silverAmount { get; set; }
    }

    /// <summary>
    /// One order line; horse and coach may be null, and then they add nothing to totals or rows.
    /// </summary>
    public class ProjectInfo
    {

        public string title { get; set; }
        public decimal price { get; set; }
        public int count { get; set; }
        public decimal discount { get; set; }
        /// <summary>
        /// A fraction printed as a percentage when discount is positive; it is not used in any
        /// total.
        /// </summary>
        public decimal discountRate { get; set; }
        public string[] times { get; set; }
        public SubProjectInfo horse { get; set; }
        public SubProjectInfo coach { get; set; }
    }
}
