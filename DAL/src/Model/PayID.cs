using System.ComponentModel;

namespace DAL.Model
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public enum PayID
    {
        /// <summary>
        /// 马场金币支付
        /// </summary>
        [Description("金币")]
        Gold = 0,

        /// <summary>
        /// 现金支付
        /// </summary>
        [Description("现金支付")]
        Cash = 1,
        /// <summary>
        /// 余额支付
        /// </summary>
        [Description("平台余额")]
        UserBalance = 2,

        /// <summary>
        /// 会员储值支付
        /// </summary>
        [Description("储值支付")]
        RaceMember = 3,

        /// <summary>
        /// 支付宝支付
        /// </summary>
        [Description("支付宝")]
        Alipay = 4,

        /// <summary>
        /// 微信支付
        /// </summary>
        [Description("微信")]
        Tenpay = 8,

        /// <summary>
        /// 浦发银行快捷支付
        /// </summary>
        [Description("浦发")]
        SPDBank = 16,

        /// <summary>
        /// 微信公众号
        /// </summary>
        [Description("微信公众号")]
        TenpayMP = 32,

        /// <summary>
        /// 阿里体育核销码
        /// </summary>
        [Description("阿里体育")]
        AliTiYuCode = 33,

        /// <summary>
        /// 银联支付
        /// </summary>
        [Description("银联支付")]
        UnionCode = 34,

        /// <summary>
        /// 其他支付方式
        /// </summary>
        [Description("其他渠道")]
        Other = 10000
    }
}
