/*
 * Holds one row of an order list for display, with the creation time and payment id kept as
 * strings. It also has brushes for the order and payment status colors. The brushes are WPF
 * objects set by whoever fills the row; nothing here picks them from orderStatus or payStatusName.
 */
using System;
using System.Windows.Media;

namespace DAL.Model
{
    public class OrderList
    {
        public Guid orderId { get; set; }

        public string orderNo { get; set; }

        public string projectName { get; set; }

        public decimal price { get; set; }

        public decimal payAmount { get; set; }

        public decimal realAmount { get; set; }

        public string createOn { get; set; }

        public string payId { get; set; }
        /// <summary>
        /// 订单状态颜色
        /// </summary>
        public SolidColorBrush background { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int orderStatus { get; set; }
        /// <summary>
        /// 支付状态颜色
        /// </summary>
        public SolidColorBrush payStatusColor { get; set; }
        /// <summary>
        /// 支付状态
        /// </summary>
        public string payStatusName { get; set; }
    }
}
