/*
 * Carries the outcome of creating an order, extending CallResult with the amount, payment status,
 * paid amount and order identifiers. The order's payment records come as an OrderPaymentResult
 * array. OrderRefundDetailResult links a refund line to a payment through paymentid and to a
 * refund through refundid, and OrderRefundResult sums up a refund call with totals, fee, coupon
 * count and a completion flag.
 */
namespace DAL.Model
{
    public class CreateOrderResult : CallResult
    {
        public decimal amount { get; set; }

        public byte payment_status { get; set; }

        public decimal payedAmount { get; set; }

        public int orderid { get; set; }

        public string ordercode { get; set; }

        public OrderPaymentResult[] orderPayment { get; set; }
    }

    public class OrderPaymentResult
    {
        public int id { get; set; }

        public int orderid { get; set; }

        public string ordercode { get; set; }

        public string pay_no { get; set; }

        public string trade_no { get; set; }

        public System.DateTime committime { get; set; }

        public int payment_status { get; set; }

        public decimal value { get; set; }

        public string gmt_payment { get; set; }

        public int processedStatus { get; set; }

        public bool clientCallSuccess { get; set; }

        public decimal refundedAmount { get; set; }

        public System.DateTime? lastRefundTime { get; set; }

        public int payid { get; set; }

        public int plantformAccountStatement { get; set; }
    }

    public class OrderRefundDetailResult
    {
        public int id { get; set; }

        public int paymentid { get; set; }

        public int refundid { get; set; }

        public int orderid { get; set; }

        public string trade_no { get; set; }

        public string third_trade_no { get; set; }

        public decimal value { get; set; }

        public decimal refundfee { get; set; }

        public decimal total_value { get; set; }

        public string refund_no { get; set; }

        public System.DateTime committime { get; set; }

        public int refund_status { get; set; }

        public System.DateTime? refund_time { get; set; }

        public string mobile { get; set; }

        public int userid { get; set; }

        /// <summary>
        /// The @ prefix lets the keyword operator serve as the property name; the member is still
        /// named operator.
        /// </summary>
        public int @operator { get; set; }

        public string operatorname { get; set; }

        public string third_refund_no { get; set; }

        public int payid { get; set; }

        public string refund_err_msg { get; set; }

        public int raceid { get; set; }
    }

    public class OrderRefundResult : CallResult
    {
        public decimal total_amount { get; set; }

        public decimal refund_fee { get; set; }

        public decimal refund_amount { get; set; }

        public int total_courseDiscountCouponCount { get; set; }

        public bool completed { get; set; }

        /// <summary>
        /// Starts as false unless the result sets it.
        /// </summary>
        public bool isFree { get; set; } = false;

        public int payment_id { get; set; }
    }
}
