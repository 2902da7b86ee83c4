/*
 * Enumerates payment states and methods with Chinese Description labels; each numeric value is set
 * explicitly and is not sequential.
 */
using System.ComponentModel;

namespace DAL.Model
{
    public enum ePayment
    {
        [Description("未支付")]
        NoPay = 0,
        [Description("余额")]
        Balance = 2,
        [Description("微信")]
        WePay = 8,
        [Description("支付宝")]
        AliPay = 4,
        [Description("无需支付")]
        EmptyPay = 10

    }
}
