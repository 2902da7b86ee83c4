/*
 * Lists error codes as explicit negative integers, each carrying a Description attribute that
 * holds the Chinese message for users.
 */
using System.ComponentModel;

namespace DAL
{
    /// <summary>
    /// 异常枚举类型
    /// </summary>
    public enum Exceptions
    {
        /// <summary>
        /// 未登录异常
        /// </summary>
        [Description("用户掉线，请重新登录！")]
        NotLogged = -201,

        [Description("用户余额不足!")]
        UserBalanceNotEnough = -69634,

        [Description("退款金额错误!")]
        RefundValueError = -16409
    }
}
