using System.ComponentModel;

namespace DAL.Model
{
    /// <summary>
    /// Values start at 1, so an unset int column or default(OrderStatus) yields 0, which matches no
    /// member.
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// The Description text serves as the display label.
        /// </summary>
        [Description("待支付")]
        UnPay = 1,

        /// <summary>
        /// Pay applies only when the order is fully paid. PartPay covers a partial payment.
        /// </summary>
        [Description("已支付")]
        Pay = 2,

        /// <summary>
        /// This state lies between UnPay and Pay.
        /// </summary>
        [Description("部分付款")]
        PartPay = 3,

        /// <summary>
        /// This value is 4, the same number as PayStatus.Refunded.
        /// </summary>
        [Description("已退款")]
        Refunded = 4,

        /// <summary>
        /// A paid order whose ticket was printed. OrderInfoDialog allows a refund for it as for Pay;
        /// nothing sets this status yet.
        /// </summary>
        [Description("已打印")]
        已打印 = 5
    }
}
