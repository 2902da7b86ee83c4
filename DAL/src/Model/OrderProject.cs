using System;

namespace DAL.Model
{
    /// <summary>
    /// One item bought in an order; date and timeId are null when no time is booked.
    /// </summary>
    public class OrderProject
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        public int projectId { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 项目金额
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 支付价格
        /// </summary>
        public decimal payment { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public ProjectTypes type { get; set; }
        /// <summary>
        /// 选购时间
        /// </summary>
        public DateTime? date { get; set; }
        /// <summary>
        /// 时间ID
        /// </summary>
        public int? timeId { get; set; }
        /// <summary>
        /// 是否在线上预约
        /// </summary>
        public bool online { get; set; }
        /// <summary>
        /// 是否仅限本人使用
        /// </summary>
        public bool limitOneself { get; set; }
    }
}
