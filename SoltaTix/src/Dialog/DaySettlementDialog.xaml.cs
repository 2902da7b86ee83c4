/*
 * Shows today's settlement summary for the logged-in admin, and either performs the day settlement
 * or reprints it. The constructor loads the figures and the settled flag from
 * OrderManage.GetBalance. Confirm_Click settles when needed, reloads the same record and prints it
 * through print, which turns data into the arguments of PrintHelper.PrintDailyBalance.
 */
using DAL;
using SoltaTix.Apis;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// DaySettlementDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DaySettlementDialog : BaseDialog
    {
        /// <summary>
        /// Filled by GetBalance through out; true once today has been settled.
        /// </summary>
        private bool balanced;
        private DAL.Model.DialyBalance data;

        public DaySettlementDialog()
        {
            InitializeComponent();

            tbDate.Text = DateTime.Now.ToString("yyyy-MM-dd dddd");
            tbUserName.Text = App.admin.realName;

            //获取统计数据
            data = OrderManage.GetBalance(out balanced);

            tbOrderNumber.Text = data.orderNumber.ToString();
            tbPrintNumber.Text = data.printNumber.ToString();
            // Shows net cash, income minus expense, with two decimals and group separators; for
            // example, 1500.5 income and 500 expense show as 1,000.50 under an en-US culture.
            tbCashIncome.Text = (data.cashIncome - data.cashExpense).ToString("N2");

            // The template depends on the settled flag, so the same button settles before
            // settlement and reprints after it.
            button.Template = this.FindResource(balanced ? "settlementBtnStyle2" : "settlementBtnStyle1") as ControlTemplate;
            if (balanced) tbStatus.Text = "今日已日结，日结账号：" + data.userName;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            if(balanced)
            {
                print();
                this.DialogResult = true;
            }
            else{
                if (MessageBox.Show("日结表示今天营业结束，日结后今天不会再进行销售，每天必须日结。", "确定现在日结吗？", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    OrderManage.DialyBalance(App.admin);
                    // Reloads after settling so that balanced turns true and print works on the
                    // settled record rather than on the figures read when the dialog opened.
                    data = OrderManage.GetBalance(out balanced);

                    PrintHelper.OpenCash();
                    print();

                    // Setting DialogResult closes a dialog shown with ShowDialog, but this handler
                    // keeps running, so the success box still appears afterwards.
                    this.DialogResult = true;
                    MessageBox.Show("日结成功！");
                }
            }
        }

        private void print()
        {
            var orders = new Dictionary<string, int>();
            // Each entry's description becomes the key, so two entries with the same description
            // make Dictionary.Add throw.
            foreach (var p in data.orders)
                orders.Add(p.Item1.GetDescription(true), p.Item2);

            PrintHelper.PrintDailyBalance(
                KnightRaceRequest.raceInfo.name,
                data.workDate, data.workStartTime, data.workEndTime,
                data.createTime, data.userName,
                orders,
                new Tuple<decimal, decimal>(data.cashIncome, data.cashExpense),
                new Tuple<decimal, decimal>(data.onlineIncome, data.onlineExpense),
                new Tuple<decimal, decimal>(data.memberIncome, data.memberExpense),
                data.totalIncome - data.totalExpense,
                data.printNumber,
                data.orderNumber,
                data.machineName,
                data.canceledCount,
                data.totalCancel
                );
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
