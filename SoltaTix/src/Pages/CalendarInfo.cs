using System;

namespace SoltaTix.Pages
{
    /// <summary>
    /// One day cell of the course month view.
    /// </summary>
    public class CalendarDayInfo
    {
        public DateTime day { get; set; }
        public double Width { get; set; }
        public int unFinishedCourseCount { get; set; }
        public int finishedCourseCount { get; set; }
        public int canceledCourseCount { get; set; }
        public int cancellationCourseCount { get; set; }
        public bool isLastMonth { get; set; }
    }

    /// <summary>
    /// One weekday heading of the course month view; the colours are strings such as "#0993FE".
    /// </summary>
    public class CalendarHeadInfo
    {
        public string Text { get; set; }
        public string Background { get; set; }
        public string Foreground { get; set; }
        public double Width { get; set; }
    }
}
