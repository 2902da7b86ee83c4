/*
 * Records one daily balance for a machine and user over a work period. It holds the order,
 * cancellation and print counts, income and expense per cash, online and member channel with their
 * totals, and the orders as pairs of OrderType and an int. All values are stored as given; nothing
 * here derives the totals from the channel amounts.
 */
using System;

namespace DAL.Model
{
    public class DialyBalance
    {
        public Guid id { get; set; }

        public int orderNumber { get; set; }

        public int canceledCount { get; set; }

        public int printNumber { get; set; }

        public string machineName { get; set; }

        public string userName { get; set; }

        public DateTime workDate { get; set; }

        public DateTime workStartTime { get; set; }

        public DateTime workEndTime { get; set; }

        public DateTime createTime { get; set; }

        public decimal cashIncome { get; set; }

        public decimal cashExpense { get; set; }

        public decimal onlineIncome { get; set; }

        public decimal onlineExpense { get; set; }

        public decimal memberIncome { get; set; }

        public decimal memberExpense { get; set; }

        public decimal totalIncome { get; set; }

        public decimal totalExpense { get; set; }

        public decimal totalCancel { get; set; }

        public Tuple<OrderType, int>[] orders { get; set; }
    }
}
