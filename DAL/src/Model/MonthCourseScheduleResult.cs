/*
 * Counts one date's courses by state: unfinished, finished, canceled and cancellation.
 */
using System;

namespace DAL.Model
{
    public class MonthCourseScheduleResult
    {
        public DateTime date { get; set; }

        public int unFinishedCourseCount { get; set; }

        public int finishedCourseCount { get; set; }

        public int canceledCourseCount { get; set; }

        public int cancellationCourseCount { get; set; }
    }
}
