/*
 * Describes one payment on an order: the pay method, the amount paid and refunded, the status and
 * trade number, the cashPay and cashChange amounts, and a sub-method name.
 */
using System;

namespace DAL.Model
{
    public class OrderPay
    {
        public PayID payId { get; set; }

        public decimal payment { get; set; }

        public decimal refundAmount { get; set; }

        public PayStatus payStatus { get; set; }

        public String tradeNo { get; set; }

        public decimal cashPay { get; set; }

        public decimal cashChange { get; set; }

        /// <summary>
        /// 子支付方式名称
        /// </summary>
        public string subTypeName { get; set; }
    }
}
