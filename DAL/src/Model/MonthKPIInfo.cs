/*
 * Compares a month's amounts with a kpi value. It holds total and undone amounts, an integer
 * percentage, whether the kpi can be set, and one amount per day.
 */
using System;

namespace DAL.Model
{
    public class MonthKPIInfo
    {
        public decimal totalAmount { get; set; }

        public decimal undoneAmount { get; set; }

        public int percentage { get; set; }

        public decimal kpi { get; set; }

        public bool canSet { get; set; }

        public DayAmountInfo[] dayAmounts { get; set; }
    }

    public class DayAmountInfo
    {
        public DateTime date { get; set; }

        public decimal value { get; set; }
    }
}
