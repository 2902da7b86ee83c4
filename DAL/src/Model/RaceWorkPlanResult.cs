using System;

namespace DAL.Model
{
    public class RaceWorkPlanResult
    {
        public int id { get; set; }
        /// <summary>
        /// The time the lesson is booked for.
        /// </summary>
        public DateTime appointTime { get; set; }
        /// <summary>
        /// 报名学员id
        /// </summary>
        public int userId { get; set; }
        /// <summary>
        /// 报名学员昵称
        /// </summary>
        public string userName { get; set; }
        /// <summary>
        /// 报名学员手机号
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 教练姓名
        /// </summary>
        public string coach { get; set; }
        /// <summary>
        /// 马名称
        /// </summary>
        public string horse { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 预约分类类型
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string title { get; set; }
    }
}
