/*
 * Defines records for time-slot usage and project pricing. v_Times_Used is a keyed row for one
 * used slot with user and display details, and ProjectPriceTimesPrice attaches a price to a string
 * of slot ids. ProjectTimes pairs an offset with slot ids, and HorseCoachProjectResult bundles
 * those with RaceProjectInfo entries. Times_Used is a reduced usage record whose orderProjectId,
 * title, remark and noticeMsg return fixed constants.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DAL.Model
{
    public class v_Times_Used
    {
        /// <summary>
        /// [Key] marks id as the primary key for components that read DataAnnotations metadata.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int orderProjectId { get; set; }
        public int timeid { get; set; }
        public int typeid { get; set; }
        public int objectid { get; set; }
        public string title { get; set; }
        public DateTime date { get; set; }
        public string remark { get; set; }
        public int userid { get; set; }
        public int raceid { get; set; }
        public int usedType { get; set; }
        public DateTime? invalidtime { get; set; }
        public string noticeMsg { get; set; }
        public string nickname { get ; set ; }
        public string headurl { get; set; }
    }
    public class ProjectPriceTimesPrice
    {
        public int id { get; set; }
        public int project_price_id { get; set; }
        public string timeids { get; set; }
        public decimal price { get; set; }
    }
    public class ProjectTimes
    {
        public int offset { get; set; }
        /// <summary>
        /// timeids is a public field rather than a property, so tools that look only at properties
        /// will not see it.
        /// </summary>
        public int[] timeids;
    }

    public class HorseCoachProjectResult
    {
        public ProjectTimes times { get; set; }
        public RaceProjectInfo[] projects { get; set; }
    }

    /// <summary>
    /// 用户已使用次数明细
    /// </summary>
    public class Times_Used
    {
        public int timeid { get; set; }
        /// <summary>
        /// orderProjectId, title, remark and noticeMsg are get-only expressions that always return
        /// 0 or "". They have no setter, so a value from any source is never stored in them.
        /// </summary>
        public int orderProjectId => 0;
        public int typeid { get; set; }
        public int objectid { get; set; }
        public string title => "";
        public DateTime date { get; set; }
        public string remark => "";
        public int userid { get; set; }
        /// <summary>
        /// 使用类型
        /// </summary>
        public int usedType { get ; set ; }

        public string noticeMsg => "";

        /// <summary>
        /// 使用类型的取值
        /// </summary>
        public enum UsedType
        {
            /// <summary>
            /// 已预约（收银锁定时段）
            /// </summary>
            SCHEDULED = 1
        }
    }
}
