using System;

namespace DAL.Model
{
    /// <summary>
    /// Full order with its projects and payments.
    /// </summary>
    public class OrderDetail
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public Guid orderId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string orderNO { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime creatOn { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string createBy { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        public DateTime? refundOn { get; set; }
        /// <summary>
        /// 退款人
        /// </summary>
        public string refundBy { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStatus orderStatus { get; set; }

        /// <summary>
        /// 订单价格
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal payAmount { get; set; }
        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal realAmount { get; set; }
        /// <summary>
        /// 项目信息
        /// </summary>
        public OrderProject[] projects { get; set; }

        public OrderPay[] payments { get; set; }

        /// <summary>
        /// Links the order to a daily balance when one is set.
        /// </summary>
        public Guid? balanceId { get; set; }
    }
}
