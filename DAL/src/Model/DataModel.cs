/*
 * Holds aggregated account figures and the detail rows behind them. Only two kinds of property
 * compute anything: projectsStr joins the project names with newlines, and rechargeGiveValue
 * subtracts price from rechargeValue. AccountDataResult gathers totals and labelled series built
 * from the nested ValueData<T>. AccountDataDetailListResult gathers one array for each kind of row
 * type declared below. AccountInfo and its item types hold a second, separate summary shape.
 */
using System;
using System.Runtime.CompilerServices;
namespace DAL.Model
{
    public class AccountDataResult
    {
        /// <summary>
        /// Each element pairs a label with an amount, so a series such as income can list several
        /// named buckets side by side.
        /// </summary>
        public ValueData<decimal>[] income { get; set; }
        public ValueData<decimal>[] expense { get; set; }
        public int rideCardCount { get; set; }
        public int horseBrandCount { get; set; }
        public ValueData<int>[] orderCount { get; set; }
        public ValueData<decimal>[] orderValue { get; set; }
        public ValueData<int>[] confirmOrderCount { get; set; }
        public ValueData<int>[] offlineOrderCount { get; set; }
        public ValueData<decimal>[] offlineIncome { get; set; }
        public ValueData<int>[] offlineProjectCount { get; set; }
        public decimal rechargeTotalValue { get; set; }
        public int rechargeCount { get; set; }
        public decimal rechargeValue { get; set; }
        public decimal rechargePrice { get; set; }
        /// <summary>
        /// The online and offline statistic types have the same title/result string shape but are
        /// distinct classes, so one array cannot be assigned to the other.
        /// </summary>
        public OnLineOrderStatistics[] onLineOrderStatistics { get; set; }
        public OfflineOrderStatistics[] offLineOrderStatistics { get; set; }
        /// <summary>
        /// Pairs a label with a value of any type T, so one holder serves both the decimal series
        /// (income, orderValue) and the int series (orderCount, offlineProjectCount).
        /// </summary>
        public class ValueData<T>
        {
            public ValueData(string name, T value)
            {
                this.name = name;
                this.value = value;
            }
            public string name { get; set; }
            public T value { get; set; }
        }
    }

    /// <summary>
    /// Each array carries one kind of detail row; any array left unset stays null rather than
    /// empty.
    /// </summary>
    public class AccountDataDetailListResult
    {
        public ConsumeOrderResult[] consumeOrders{get;set;}
        public RechargeOrderResult[] rechargeOrders { get; set; }
        public RaceBalancePayoutResult[] raceBalancePayouts { get; set; }
        public CommissionChargesResult[] commissionCharges { get; set; }
        public AccountStatementRaceIncomesResult[] accountStatementRaceIncomes { get; set; }

        public OfflineOrdersResult[] offlineOrders { get; set; }

        public PresentApplicationsResult[] presentApplications { get; set; }
    }

    public class ConsumeOrderResult
    {
        public int orderid { get; set; }
        public string ordertitle { get; set; }
        public string trade_no { get; set; }
        public string payment_status { get; set; }
        public decimal cashValue { get; set; }
        public decimal balanceValue { get; set; }
        public decimal memberValue { get; set; }
        public decimal totalValue { get; set; }
        public string[] projects { get; set; }
        /// <summary>
        /// Computed on each read from projects, never stored; {"A","B"} gives "A\nB" and an empty
        /// array gives "". A null projects makes string.Join throw ArgumentNullException.
        /// </summary>
        public string projectsStr { get { return string.Join("\n", projects); } }
    }

    public class RechargeOrderResult
    {
        public string trade_no { get; set; }
        public decimal cashValue { get; set; }
        public decimal balanceValue { get; set; }
        public decimal rechargeValue { get; set; }
        public decimal price { get; set; }
        public string username { get; set; }
        public string mobile { get; set; }
        /// <summary>
        /// Derived on each read rather than stored: rechargeValue 120 with price 100 gives 20. It
        /// turns negative if price exceeds rechargeValue.
        /// </summary>
        public decimal rechargeGiveValue { get { return rechargeValue - price; } }
    }

    public class RaceBalancePayoutResult
    {
        public int id { get; set; }
        public string nickname { get; set; }
        public string mobile { get; set; }
        public string horsename { get; set; }
        public decimal value { get; set; }
    }

    public class CommissionChargesResult
    {
        public string remark { get; set; }
        public string time { get; set; }
        public decimal principal { get; set; }
        public decimal rate { get; set; }
        public decimal value { get; set; }
    }

    public class AccountStatementRaceIncomesResult
    {
        public string time { get; set; }
        public decimal value { get; set; }
        public decimal balance { get; set; }
        public string remark { get; set; }
    }

    public class OfflineOrdersResult
    {
        public string creator { get; set; }
        public string create_on { get; set; }
        public decimal price { get; set; }
        public decimal pay_amount { get; set; }
        public decimal real_amount { get; set; }
        public decimal refund_amount { get; set; }
        public decimal cashValue { get; set; }
        public decimal raceBalanceValue { get; set; }
        public decimal userRaceBalanceValue { get; set; }
        public decimal otherValue { get; set; }
        public string orderStatus { get; set; }
        public string[] projects { get; set; }
        /// <summary>
        /// Same newline join as ConsumeOrderResult.projectsStr, with the same behaviour on empty
        /// and null arrays.
        /// </summary>
        public string projectsStr { get { return string.Join("\n", projects); } }
    }

    public class PresentApplicationsResult
    {
        public int id { get; set; }
        public string applicantTime { get; set; }
        public string auditTime { get; set; }
        public string applicantname { get; set; }
        public decimal rate { get; set; }
        public decimal value { get; set; }
        public decimal plantformFee { get; set; }
        public decimal realValue { get; set; }
    }

    public class OnLineOrderStatistics
    {
        public string title { get; set; }
        public string result { get; set; }
    }

    public class OfflineOrderStatistics
    {
        public string title { get; set; }
        public string result { get; set; }
    }


    /// <summary>
    /// The amounts, projects and ordercounts arrays are independent of one another; nothing here
    /// ties their lengths or names together.
    /// </summary>
    public class AccountInfo
    {
        public decimal totalAmount { get; set; }
        public int complatedOrderCount { get; set; }
        public int refundOrderCount { get; set; }

        public AmountInfo[] amounts { get; set; }

        public Project2Info[] projects { get; set; }

        public OrderCountInfo[] ordercounts { get; set; }
        public double maxHeight { get; set; }
    }

    public class Project2Info
    {
        public string name { get; set; }
        public int count { get; set; }
    }

    public class AmountInfo
    {
        public string name{get;set;}
        public decimal income { get; set; }
        public decimal expense { get; set; }
    }

    public class OrderCountInfo
    {
        public string name { get; set; }
        public int count { get; set; }
    }

    /// <summary>
    /// add_time is a non-nullable DateTime and defaults to DateTime.MinValue when unset, whereas
    /// create_time and create_date stay null until assigned.
    /// </summary>
    public class Activity_Albums
    {  
        public int id { get; set; }
        public int activity_id { get; set; }
        public int raceid { get; set; }
        public string file_path { get; set; }
        public DateTime add_time { get; set; }
        public bool iscover { get; set; }
        public DateTime? create_time { get; set; }
        public DateTime? create_date { get; set; }
    }

}
