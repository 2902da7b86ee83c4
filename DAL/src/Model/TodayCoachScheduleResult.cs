/*
 * Summarises one coach's day: identity, an optional appointment price with its display text,
 * today's booking items and course counts by state.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Model
{
    public class TodayCoachScheduleResult
    {
        public int accountid { get; set; }
        public string nickname { get; set; }
        
        public decimal? appointmentPrice { get; set; }
        /// <summary>
        /// 教练约课信息
        /// </summary>
        public string appointmentPriceText=> appointmentPrice.HasValue ? appointmentPrice.Value.ToString("0.00") : "-";
        public string headurl { get; set; }
        public string grade { get; set; }
        public int todayCourseCount { get; set; }
        /// <summary>
        /// bookItems is not initialised, so it is null unless it is assigned.
        /// </summary>
        public List<BookItemInfoResult> bookItems { get; set; }
        /// <summary>
        /// 进行中的教学数量
        /// </summary>
        public int unFinishedCourseCount { get; set; }
        /// <summary>
        /// The course counts are separate ints; nothing here checks them against todayCourseCount.
        /// </summary>
        public int finishedCourseCount { get; set; }
        public int canceledCourseCount { get; set; }
        public int cancellationCourseCount { get; set; }
}
    public class BookItemInfoResult
    {
        public int userCourseAppointmentid { get; set; }
        public string vipAppointmentCourseTitle { get; set; }
        public int count { get; set; }
    }
}
