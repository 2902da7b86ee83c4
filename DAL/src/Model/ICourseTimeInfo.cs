namespace DAL.Model
{
    /// <summary>
    /// 教练和马匹信息交互(需要用于扣费的用这个)
    /// </summary>
    public interface ICourseTimeInfo
    {
        /// <summary>
        /// 项目类型
        /// </summary>
        string title { get; }

        /// <summary>
        /// vip项目价格(预留的start)
        /// </summary>
        decimal vipProjectPrice { get; }

        /// <summary>
        /// 项目时间段id
        /// </summary>
        int timeid { get; }

        /// <summary>
        /// 时间段
        /// </summary>
        string timeRange { get; }

        /// <summary>
        /// 时间段2，制作HTML使用的
        /// </summary>
        string timeRange2 { get; }

        /// <summary>
        /// This member is read-only through the interface. Only amount and horseLevelName can be
        /// set by callers.
        /// </summary>
        decimal dis_amount { get; }

        /// <summary>
        /// 标准价
        /// </summary>
        decimal amount { get; set; }

        /// <summary>
        /// 教练名称
        /// </summary>
        string coachname { get; }

        /// <summary>
        /// 教练级别
        /// </summary>
        string horseLevelName { get; set; }

        /// <summary>
        /// 教练标准价
        /// </summary>
        decimal coachPrice { get; }

        /// <summary>
        /// 教练优惠价
        /// </summary>
        string totalCoachDisAmountTxt { get; }

        /// <summary>
        /// 马名称
        /// </summary>
        string horsename { get; }

        /// <summary>
        /// 学员名称
        /// </summary>
        string studentName { get; }

        /// <summary>
        /// 马匹的标准价(不做扣费用)
        /// </summary>
        decimal horsePrice { get; }

        /// <summary>
        /// 马匹等级优惠价,如果没有即为Null
        /// </summary>
        decimal? horseLevelDisAmount { get; }

        /// <summary>
        /// 马匹等级优惠价
        /// </summary>
        string totalHorseLevelDisAmountTxt { get; }

        /// <summary>
        /// 总支付价
        /// </summary>
        decimal totalAmount { get; }

        /// <summary>
        /// This member is read-only, and the implementer computes the value.
        /// </summary>
        decimal totalDisAmount { get; }

        /// <summary>
        /// This member is nullable, so callers must handle null.
        /// </summary>
        int? multCourseid { get; }
    }
}
