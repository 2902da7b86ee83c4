/*
 * Holds course and student counts for the main screen, with one CourseCountResult per VIP project
 * giving its title, a color string and a count.
 */
using System.Collections.Generic;

namespace DAL.Model
{
    public class MainInfoResult
    {
        public List<CourseCountResult> courseCounts { get; set; }

        public int totalCourseCount { get; set; }

        public int totalStudentCount { get; set; }

        public int canUseCourseCount { get; set; }

        public string currentTimeRange { get; set; }

        public int currentStudentCount { get; set; }
    }

    public class CourseCountResult
    {
        public int vipProjectid { get; set; }

        public string vipAppointmentCourseTitle { get; set; }

        public string color { get; set; }

        public string count { get; set; }

        /// <summary>
        /// Appends a fixed unit label to count. Because count is a string, a null count leaves the
        /// label alone.
        /// </summary>
        public string countText
        {
            get
            {
                return count + "课时";
            }
        }
    }
}
