/*
 * Describes one time slot by key, range and id, together with the booking in it if there is one.
 */
namespace DAL.Model
{
    /// <summary>
    /// 时间段信息
    /// </summary>
    public class TimeInfo
    {
        /// <summary>
        /// 时间Key
        /// </summary>
        public string timeKey { get; set; }
        /// <summary>
        /// 时间段
        /// </summary>
        public string timeRange { get; set; }
        /// <summary>
        /// 时间段Id
        /// </summary>
        public int timeid { get; set; }

        public CourseBookInfo bookItem { get; set; }

        /// <summary>
        /// Reads through to bookItem and returns null when no booking is attached, so an empty slot
        /// has no name or avatar.
        /// </summary>
        public string realname => bookItem?.realname;

        public string avatar => bookItem?.avatar;
    }

    public class CourseBookInfo
    {
        public int id { get; set; }

        public string realname { get; set; }

        public string avatar { get; set; }
    }
}
