/*
 * Returns the work items for one date as a call result, each with an id, a numeric type, and start
 * and end times.
 */
using System;

namespace DAL.Model
{
    public class CurrentDateDatasResult : CallResult
    {
        public DateTime date { get; set; }

        public WorkItem[] workItems { get; set; }
    }

    public class WorkItem
    {
        public int itemId { get; set; }

        public int itemType { get; set; }

        public DateTime startTime { get; set; }

        public DateTime endTime { get; set; }
    }
}
