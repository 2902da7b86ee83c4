using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common;
namespace DAL.Model
{
    #region 返回数据Model
    /// <summary>
    /// 支付MODEL
    /// </summary>
    public class AlipayResult : CallResult
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 成功时间
        /// </summary>
        public string gmtPayment { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string errcode { get; set; }

    }

    /// <summary>
    /// 商品详情
    /// </summary>
    public class AlipayGoodsDetail
    {
        /// <summary>
        /// 商品编号
        /// </summary>
        public long goods_id { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string goods_name { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public int quantity { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal price { get; set; }
    }

    /// <summary>
    /// 会员支付MODEL
    /// </summary>
    public class MemberpayResult : AlipayResult
    {
        /// <summary>
        /// 绑定会员返回
        /// </summary>
        public RaceMember raceMember { get; set; }

        /// <summary>
        /// 会员
        /// </summary>
        public class RaceMember
        {
            /// <summary>
            /// 会员编号
            /// </summary>
            public int userid { get; set; }
            /// <summary>
            /// 会员昵称
            /// </summary>
            public string nickname { get; set; }
            /// <summary>
            /// 会员手机号
            /// </summary>
            public string mobile { get; set; }
            /// <summary>
            /// 会员余额
            /// </summary>
            public decimal memberBalance { get; set; }
        }
    }

    /// <summary>
    /// 商户付款码MODEL
    /// </summary>
    public class AuthorCodeResult
    {
        /// <summary>
        /// 二维码
        /// </summary>
        public string code { get; set; }
    }

    /// <summary>
    /// 绑定机器结果
    /// </summary>
    public class BindMachineResult : CallResult
    {
        /// <summary>
        /// 密钥
        /// </summary>
        public string accessKey { get; set; }
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    public class CallResult
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 返回信息，当status为-1时返回错误消息，当为0时为成功，空或其他为提示信息
        /// </summary>
        public string message { get; set; }
    }

    /// <summary>
    /// 返回MODEL列表
    /// </summary>
    /// <typeparam name="T">模型格式</typeparam>
    public class CallMulDataResult<T> : CallResult
    {
        /// <summary>
        /// 返回内容
        /// </summary>
        public T[] datas { get; set; }
        /// <summary>
        /// 总记录数
        /// </summary>
        public int totalCount { get; set; }
    }

    /// <summary>
    /// 返回MODEL
    /// </summary>
    /// <typeparam name="T">模型格式</typeparam>
    public class CallDataResult<T> : CallResult
    {
        /// <summary>
        /// 返回内容
        /// </summary>
        public T data { get; set; }
    }

    /// <summary>
    /// 返回MODEL
    /// </summary>
    /// <typeparam name="T">模型格式</typeparam>
    public class RefundDataResult<M, T> : CallResult
    {
        /// <summary>
        /// 返回内容
        /// </summary>
        public T data { get; set; }
        /// <summary>
        /// result
        /// </summary>
        public M result { get; set; }
    }

    /// <summary>
    /// Cart line that wraps a CartProject and raises its own "income" change whenever the wrapped
    /// project's income changes. This lets a view bound to the item refresh when a discount is
    /// applied.
    /// </summary>
    public class CartItem : NotifyProperty
    {
        private CartProject _project;

        private bool _isCheck;

        public CartProject project
        {
            get { return _project; }
            // Each assignment subscribes to the new project's PropertyChanged, so value must not
            // be null or the subscription throws. Only "income" is relayed, so bindings on price,
            // limitOneself or memberPay get no change notice from this item.
            internal set
            {
                _project = value;
                _project.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "income")
                        onPropertyChanged(new PropertyChangedEventArgs("income"));
                };
            }
        }

        /// <summary>
        /// Read through project without a null check, so reading this before project is assigned
        /// throws NullReferenceException.
        /// </summary>
        public decimal price { get { return project.price; } }

        public decimal income { get { return project.income; } }

        public string name { get; internal set; }

        public bool isCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                onPropertyChanged(new PropertyChangedEventArgs("isCheck"));
            }
        }

        public bool limitOneself
        {
            get { return _project.limitOneself; }
        }

        /// <summary>
        /// True only when maxBalanceRate is strictly greater than zero. A rate of zero or below
        /// means no member payment.
        /// </summary>
        public bool memberPay
        {
            get { return _project.maxBalanceRate > decimal.Zero; }
        }
    }

    /// <summary>
    /// cart is read by both setters, so passing a null cart makes any later discount or income
    /// assignment throw.
    /// </summary>
    public class CartProject : Project
    {
        ShoppingCart cart;

        public CartProject(ShoppingCart cart)
        {
            this.cart = cart;
        }

        private decimal _income;

        /// <summary>
        /// Defaults to 1, meaning no discount. _income still starts at zero until discount or
        /// income is assigned.
        /// </summary>
        private decimal _discount = decimal.One;

        public decimal discount
        {
            get { return _discount; }
            set
            {
                // While the cart is locked the assignment is dropped without notification, and
                // both discount and income keep their old values.
                if (cart.isLock)
                    return;
                _discount = value;
                // income is updated and raises its own notice before "discount" is raised, so
                // listeners see the new income first. For price 100 and discount 0.8 it becomes
                // 80. Assigning income directly afterwards is not reflected back into discount.
                income = (price * _discount).Cut2Digits();
                onPropertyChanged(new PropertyChangedEventArgs("discount"));
            }
        }

        /// <summary>
        /// Can be set independently of discount, so income does not always equal price times
        /// discount.
        /// </summary>
        public decimal income
        {
            get { return _income; }
            set
            {
                // Same lock rule as discount: a locked cart ignores the value silently.
                if (cart.isLock)
                    return;
                _income = value;
                onPropertyChanged(new PropertyChangedEventArgs("income"));
            }
        }
    }
    #endregion
    #region 对客户端数据同步model
    /// <summary>
    /// 对客户端数据同步model
    /// </summary>
    public class CashOrderInfo_Client
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public Guid id { get; set; }

        public string ordercode { get; set; }

        /// <summary>
        /// 庄家侧：当AgentId不为空时，该字段为订单的折扣后的总金额，否则为订单的原总金额
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public int orderStatus { get; set; }

        /// <summary>
        /// 销卡员
        /// </summary>
        public string creator { get; set; }

        public int create_by { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_on { get; set; }

        /// <summary>
        /// 退票人
        /// </summary>
        public string refunder { get; set; }

        /// <summary>
        /// 退票人编号
        /// </summary>
        public int? refund_by { get; set; }

        /// <summary>
        /// 退票时间
        /// </summary>
        public DateTime? refund_on { get; set; }

        /// <summary>
        /// 庄家侧：当AgentId不为空时，该字段为订单的折扣后的金额，否则和price一样
        /// </summary>
        public decimal pay_amount { get; set; }

        /// <summary>
        /// 实际入账,该订单实际收入金额,扣除手续费和折扣等
        /// </summary>
        public decimal real_amount { get; set; }

        /// <summary>
        /// 订单包含项目
        /// </summary>
        public CashOrderInfo_Project[] projects { get; set; }

        /// <summary>
        /// 订单付款方式
        /// </summary>
        public CashOrderInfo_PayInfo[] payments { get; set; }

        /// <summary>
        /// 本地汇总流水编号
        /// </summary>
        public Guid? balanceId { get; set; }


    }


    /// <summary>
    /// price keeps the original amount, while pay_amount holds the discounted one on the agent
    /// side. Totals that need the charged amount should use pay_amount.
    /// </summary>
    public class CashOrderInfo_Project
    {
        /// <summary>
        /// 详情编号
        /// </summary>
        public Guid pid { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public Guid orderid { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        public int project_id { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string project_name { get; set; }

        /// <summary>
        /// 项目类型
        /// </summary>
        public int project_type { get; set; }

        /// <summary>
        /// 原价款
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// 庄家侧：当AgentId不为空时，该字段为项目的折扣后的金额，否则和price一样
        /// </summary>
        public decimal pay_amount { get; set; }

        /// <summary>
        /// 是否限卡1年项目
        /// </summary>
        public bool limitOneself { get; set; }

        /// <summary>
        /// 是否线上项目
        /// </summary>
        public bool online { get; set; }

        /// <summary>
        /// 选择项目时间段编号
        /// </summary>
        public int priceId { get; set; }

        /// <summary>
        /// 选择项目时间段预约日期
        /// </summary>
        public DateTime? date { get; set; }

        /// <summary>
        /// 选择项目时间段预约时间段
        /// </summary>
        public int? timeId { get; set; }
    }

    /// <summary>
    /// 订单付款方式
    /// </summary>
    public class CashOrderInfo_PayInfo
    {
        /// <summary>
        /// 详情编号
        /// </summary>
        public Guid pid { get; set; }

        /// <summary>
        /// Guid of the owning order, matching CashOrderInfo_Client.id in the same way as orderid on
        /// CashOrderInfo_Project.
        /// </summary>
        public Guid orderid { get; set; }

        /// <summary>
        /// 支付流水号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 支付方式编号(1 现金,3 支付宝,5 银行卡)
        /// </summary>
        public int payment_id { get; set; }

        /// <summary>
        /// 支付状态(1 支付成功,5 退票)
        /// </summary>
        public int payment_status { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime payment_time { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal pay_amount { get; set; }

        /// <summary>
        /// 退票人
        /// </summary>
        public int? refund_by { get; set; }

        /// <summary>
        /// 退票时间
        /// </summary>
        public DateTime? refund_on { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal refund_amount { get; set; }

        /// <summary>
        /// 支付方式子类型编号（银行1建行信用卡，4中行信用卡，5中行储蓄卡）
        /// </summary>
        public int subTypeId { get; set; }

        /// <summary>
        /// 支付方式名称（银行1建行信用卡，4中行信用卡，5中行储蓄卡）
        /// </summary>
        public string subTypeName { get; set; }
    }

    /// <summary>
    /// 本地汇总流水
    /// </summary>
    public class CashOrderBalance
    {
        /// <summary>
        /// 流水编号
        /// </summary>
        public Guid id { get; set; }
        /// <summary>
        /// 工作日期
        /// </summary>
        public DateTime workDate { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createTime { get; set; }

        public int userId { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 订单数量
        /// </summary>
        public int orderNumber { get; set; }

        /// <summary>
        /// 打印数量
        /// </summary>
        public int printNumber { get; set; }
        /// <summary>
        /// 总收入
        /// </summary>
        public decimal totalIncome { get; set; }
        /// <summary>
        /// 总支出
        /// </summary>
        public decimal totalExpense { get; set; }
        /// <summary>
        /// 总退票
        /// </summary>
        public decimal totalCancel { get; set; }

        /// <summary>
        /// 流水详情集合
        /// </summary>
        public CashOrderBalanceDetail[] details { get; set; }

        public string machineName { get; set; }
    }

    /// <summary>
    /// 本地汇总流水详情
    /// </summary>
    public class CashOrderBalanceDetail
    {

        /// <summary>
        /// 流水编号
        /// </summary>
        public Guid pid { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public Guid orderId { get; set; }

        public int typeId { get; set; }
        public int orderType { get; set; }

        public int payId { get; set; }

        /// <summary>
        /// 总收入
        /// </summary>
        public decimal income { get; set; }
        /// <summary>
        /// 总支出
        /// </summary>
        public decimal expense { get; set; }
        /// <summary>
        /// 总退票
        /// </summary>
        public decimal cancel { get; set; }

        /// <summary>
        /// 退票手续费
        /// </summary>
        public decimal refundfee { get; set; }

        /// <summary>
        /// 按班结导入流水编号
        /// </summary>
        public Guid balanceId { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string creator { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        public int create_by { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_on { get; set; }

        /// <summary>
        /// 是否已收银
        /// </summary>
        public bool isConfirm { get; set; }

        /// <summary>
        /// 线上运作方式（理财产品1：购买2：赎回3：利息）
        /// </summary>
        public int onlineOperate { get; set; }

    }

    /// <summary>
    /// 系统当前版本
    /// </summary>
    public class CashVersion
    {
        /// <summary>
        /// 当前版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 远程版本url
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 本地数据库当前数据架构版本
        /// </summary>
        public CashDataBaseVersion[] dataVersions { get; set; }

    }

    /// <summary>
    /// 数据库版本
    /// </summary>
    public class CashDataBaseVersion
    {
        /// <summary>
        /// 当前版本号
        /// </summary>
        public int version { get; set; }

        /// <summary>
        /// 升级数据url
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// The counts are plain integers held here and are not derived from CourseResults, so they can
    /// differ from the list's length.
    /// </summary>
    public class CoachInfoResult
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        public string headurl { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string coachname { get; set; }

        /// <summary>
        /// 今日待上课
        /// </summary>
        public int todayCourseCount { get; set; }

        /// <summary>
        /// 已完成
        /// </summary>
        public int finishedCourseCount { get; set; }

        /// <summary>
        /// 已取消
        /// </summary>
        public int canceledCourseCount { get; set; }

        /// <summary>
        /// 已销假
        /// </summary>
        public int cancellationCourseCount { get; set; }

        /// <summary>
        /// Unlike the count fields, this list is a reference type and stays null unless assigned.
        /// </summary>
        public List<CourseResult> CourseResults { get; set; }
    }

    public class CourseResult
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 课程名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int count { get; set; }
    }
    #endregion

}
