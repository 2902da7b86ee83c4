namespace DAL
{
    /// <summary>
    /// 线上交易操作的数据
    /// </summary>
    public enum OnlineOperates
    {
        /// <summary>
        /// 不是线上操作
        /// </summary>
        Offline = 0,

        /// <summary>
        /// 完成
        /// </summary>
        Complete = 1,

        /// <summary>
        /// 对回单进行退款
        /// </summary>
        Refund = 2,

        /// <summary>
        /// 充值
        /// </summary>
        Recharge
    }
}
