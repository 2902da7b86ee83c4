using System.ComponentModel;

namespace DAL.Model
{
    /// <summary>
    /// Order kinds are stored as ints in orderType and project_type columns. Existing numbers,
    /// including those of kinds marked as no longer used, must keep their values, and a retired
    /// number must never be reused. Otherwise stored rows would map to the wrong kind. New kinds go
    /// at the end, after 38.
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// 常规项目
        /// </summary>
        [Description("常规项目")]
        Normal = 0,

        /// <summary>
        /// 预约
        /// </summary>
        [Description("预约")]
        Appointment = 1,

        /// <summary>
        /// 活动
        /// </summary>
        [Description("活动")]
        Activity = 2,

        /// <summary>
        /// 集市
        /// </summary>
        [Description("集市")]
        Store = 3,

        /// <summary>
        /// 体系课程(已支用)
        /// </summary>
        [Description("体系课程")]
        Course = 4,

        /// <summary>
        /// 骑士VIP(已支用)
        /// </summary>
        [Description("骑士VIP")]
        VIP = 5,

        /// <summary>
        /// 充值
        /// </summary>
        [Description("充值")]
        Recharge = 6,

        /// <summary>
        /// 认购
        /// </summary>
        [Description("认购")]
        Crowdfunding = 7,

        /// <summary>
        /// 饲养费支付
        /// </summary>
        [Description("饲养费支付")]
        FeedBill = 8,

        /// <summary>
        /// 认养
        /// </summary>
        [Description("认养")]
        Seat = 9,

        /// <summary>
        /// 认养饲养费用
        /// </summary>
        [Description("认养饲养费用")]
        SeatBill = 10,

        /// <summary>
        /// 认购饲养费用
        /// </summary>
        [Description("认购饲养费用")]
        CrowdfundingFeedRecharge = 11,

        /// <summary>
        /// 认养饲养费用充值
        /// </summary>
        [Description("认养饲养费用充值")]
        SeatFeedRecharge = 12,

        /// <summary>
        /// 认养续约
        /// </summary>
        [Description("认养续约")]
        SeatRenew = 13,

        /// <summary>
        /// 购买马主马牌预约
        /// 2014-10-28 17:42:32
        /// </summary>
        [Description("购买马主马牌预约")]
        CrowdfundingAppointment = 14,

        /// <summary>
        /// 手环归还
        /// </summary>
        [Description("手环归还")]
        CardReturn = 15,

        /// <summary>
        /// 预约课时
        /// </summary>
        [Description("预约课时")]
        Classes = 16,

        /// <summary>
        /// 公开课程
        /// </summary>
        [Description("公开课程")]
        CourseAppoint = 17,

        /// <summary>
        /// 马术旅行
        /// </summary>
        [Description("旅行")]
        Travel = 18,

        /// <summary>
        /// 马术夏令营
        /// </summary>
        [Description("夏令营")]
        Summer = 19,

        /// <summary>
        /// 骑行券购买并使用
        /// </summary>
        [Description("骑行券购买并使用")]
        RideCardBuyAndUse = 20,

        /// <summary>
        /// 骑行券使用
        /// 2015-6-11 10:47:13
        /// </summary>
        [Description("骑行券使用")]
        RideCardUse = 21,

        /// <summary>
        /// 私教课购买
        /// 2015-9-16 10:45:25
        /// </summary>
        [Description("出售课程购买")]
        BuyCourse = 22,

        /// <summary>
        /// 马场VIP(已作废)
        /// </summary>
        [Description("马场VIP")]
        RaceVIP = 23,

        /// <summary>
        /// 认购马牌预约
        /// 2015-10-29 15:19:12
        /// </summary>
        [Description("认购马牌预约")]
        CrowdfundingBrandAppoint = 24,

        /// <summary>
        /// 认养马牌预约
        /// 2015-10-29 15:19:12
        /// </summary>
        [Description("认养马牌预约")]
        SeatBrandAppoint = 25,

        /// <summary>
        /// 教练开课课程
        /// 2015-10-29 15:19:12
        /// </summary>
        [Description("教练开课课程")]
        CourseLibrary = 26,

        /// <summary>
        /// 马场众筹
        /// 2015-12-1 16:14:39
        /// </summary>
        [Description("马场众筹")]
        RaceCrowdfunding = 27,

        /// <summary>
        /// 核销码
        /// 2016-1-19 14:46:23
        /// </summary>
        [Description("核销码")]
        AliTiYuCodes = 28,

        /// <summary>
        /// 协会订单
        /// 2016-1-19 14:46:23
        /// </summary>
        [Description("协会")]
        Association = 29,

        /// <summary>
        /// 项目订单
        /// 2016-1-19 14:46:23
        /// </summary>
        [Description("项目")]
        Project = 30,

        /// <summary>
        /// 平台用户余额充值订单
        /// </summary>
        [Description("余额充值`")]
        UserBalanceRecharge = 31,

        /// <summary>
        /// 马场版余额充值`
        /// </summary>
        [Description("马场余额充值`")]
        RaceBalanceRecharge = 32,
        /// <summary>
        /// 驴妈妈下单
        /// </summary>
        [Description("驴妈妈下单")]
        LMM = 33,
        /// <summary>
        /// 阿里体育下单
        /// </summary>
        [Description("阿里体育下单")]
        AliTiYu = 34,

        /// <summary>
        /// 公开课购买
        /// </summary>
        [Description("公开课购买")]
        Course_Public_Purchase = 35,

        /// <summary>
        /// 鞍时预约
        /// </summary>
        [Description("鞍时预约")]
        SaddleHour = 36,

        /// <summary>
        /// 北京银行鞍时预约
        /// </summary>
        [Description("北京银行鞍时预约")]
        BeijinSaddleHour = 37,

        /// <summary>
        /// 公开课报名
        /// </summary>
        [Description("公开课报名")]
        GroupCourse = 38
    }
}
