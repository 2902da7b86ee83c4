namespace DAL.Model
{
    /// <summary>
    /// 支付状态
    /// </summary>
    public enum PayStatus
    {
        /// <summary>
        /// 未支付
        /// </summary>
        UnPay = 1,

        /// <summary>
        /// 已完成
        /// </summary>
        Pay = 2,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled = 3,

        /// <summary>
        /// 已退款
        /// </summary>
        Refunded = 4,

        /// <summary>
        /// 已提交款
        /// </summary>
        RefundCommit = 5
    }
}
