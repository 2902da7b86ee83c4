/*
 * Defines the exceptions thrown when server calls fail: a base type that carries a numeric status
 * code, and subtypes that add the data needed for particular failures. Status codes come either
 * from the Exceptions enum or directly from a server reply.
 */
using System;
namespace DAL
{
    /// <summary>
    /// 骑士异常类
    /// </summary>
    public class KnightException : Exception
    {
        public int status
        {
            get;
            private set;
        }

        public KnightException(Exceptions status, string message)
            : base(message)
        {
            this.status = (int)status;
        }
        public KnightException(int status, string message)
            : base(message)
        {
            this.status = status;
        }
        /// <summary>
        /// The message is the member's DescriptionAttribute text, or its name when it has none. A
        /// status with no matching member gives a null message, and Exception then reports its
        /// default text.
        /// </summary>
        public KnightException(Exceptions status)
            : base(EnumUtil.GetDescription(status))
        {
            this.status = (int)status;
        }
    }

    /// <summary>
    /// 用户未登录异常
    /// </summary>
    public class KnightNotLoginException : KnightException
    {
        public KnightNotLoginException(string message)
            : base(Exceptions.NotLogged, message) { }
    }

    /// <summary>
    /// 会员余额不足异常
    /// </summary>
    public class KnightUserBalanceNotEnoughException : KnightException
    {
        /// <summary>
        /// Holds the member record from the failed reply, so the code that catches this exception
        /// can read the data that came with the refusal.
        /// </summary>
        public Model.MemberpayResult.RaceMember raceMember
        {
            get;
            private set;
        }

        public KnightUserBalanceNotEnoughException(string message, Model.MemberpayResult.RaceMember raceMember)
            : base(Exceptions.UserBalanceNotEnough, message)
        {
            this.raceMember = raceMember;
        }
    }

    /// <summary>
    /// 退款金额错误
    /// </summary>
    public class KnightRefundValueErrorException : KnightException
    {
        public decimal total_amount
        {
            get;
            private set;
        }

        public decimal refundable_amount
        {
            get;
            private set;
        }
        /// <summary>
        /// Copies both amounts from the reply. A null result throws NullReferenceException while
        /// the base message is being read.
        /// </summary>
        public KnightRefundValueErrorException(Model.RefundResult result)
            : base(Exceptions.RefundValueError, result.message) 
        {
            this.refundable_amount = result.refundable_amount;
            this.total_amount = result.total_amount;
        }
    }
}
