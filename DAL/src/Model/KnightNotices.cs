/*
 * Holds one released notice with the operator who released it.
 */
using System;

namespace DAL.Model
{
    public class KnightNotices
    {
        public int id { get; set; }

        public string notice { get; set; }

        public DateTime releaseTime { get; set; }

        public int @operator { get; set; }

        public string operatorName { get; set; }

        /// <summary>
        /// Formats releaseTime as year-month-day and drops the time of day.
        /// </summary>
        public string date
        {
            get
            {
                return releaseTime.ToString("yyyy-MM-dd");
            }
        }
    }
}
