/*
 * Wraps a CourseBookItemResult and exposes its timeid and status, plus a fixed foreground colour
 * and a status-dependent background colour.
 */
namespace DAL.Model
{
    public class ContinuityTimeInfo
    {
        /// <summary>
        /// Each getter reads through this reference instead of caching values.
        /// </summary>
        CourseBookItemResult _data;
        public ContinuityTimeInfo(CourseBookItemResult data)
        {
            _data = data;
        }

        public int timeid
        {
            get 
            {
                return _data.timeid;
            }
        }

        public int status
        {
            get
            {
                return _data.status;
            }
        }

        public string foreground
        {
            get 
            {
                return "#FFFFFF";
            }
        }
        public string background
        {
            get 
            {
                // Status 3 gives #ff635B; status 1 and any other value, such as 0, fall back to
                // the same #0993FE.
                switch(status)
                {
                    case 1:
                        return "#0993FE";

                    case 3:
                        return "#ff635B";

                    default:
                        return "#0993FE";

                }
            }
        }
    }
}
