using System.ComponentModel;

namespace DAL.Model
{
    /// <summary>
    /// 旅行类型
    /// </summary>
    public enum TravelType
    {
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
        /// 公开课
        /// </summary>
        [Description("公开课")]
        PublicCourse = 3,

        /// <summary>
        /// 预约课程
        /// </summary>
        [Description("预约体系课程")]
        Classes = 16,

        /// <summary>
        /// 认购预约
        /// </summary>
        [Description("认购预约")]
        CrowdfundingAppointment = 5,

        /// <summary>
        /// 认养预约
        /// </summary>
        [Description("认养预约")]
        SeatAppointment = 6,

        /// <summary>
        /// 购买马牌预约
        /// </summary>
        [Description("购买马牌预约")]
        BuyBrandAppointment = 7,

        /// <summary>
        /// 旅行
        /// </summary>
        [Description("旅行")]
        Travel = 8,

        /// <summary>
        /// 夏令营
        /// </summary>
        [Description("夏令营")]
        Summer = 9,
        /// <summary>
        /// 骑行券预约
        /// </summary>
        [Description("骑行券预约")]
        RideCard = 10,

        /// <summary>
        /// 上课课程
        /// </summary>
        [Description("教练开课课程")]
        CourseLibrary = 11,

        /// <summary>
        /// 公开课
        /// </summary>
        [Description("公开课")]
        GroupCourse = 12,
        /// <summary>
        /// 核销码
        /// </summary>
        [Description("核销码")]
        ThirdCode = 1001
    }
}
