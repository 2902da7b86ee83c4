/*
 * Describes a group course tied to a VIP appointment course by vipAppointmentCourseInfoid, with
 * its price, titles, text, student limit and a deleted flag. CourseBookItemResult appends this
 * title to its own.
 */
using System;

namespace DAL.Model
{
    public class MultCourse
    {
        public Int32 id { get; set; }

        public Int32 chainid { get; set; }

        public Int32 vipAppointmentCourseInfoid { get; set; }

        public Decimal appointmentPrice { get; set; }

        public String vipAppointmentCourseInfoTitle { get; set; }

        public String title { get; set; }

        public String description { get; set; }

        public String intro { get; set; }

        public Int32 limitStudentCount { get; set; }

        public Boolean deleted { get; set; }
    }
}
