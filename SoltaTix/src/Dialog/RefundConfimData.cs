/*
 * Wraps one course booking result so a refund confirmation dialog can bind to it, passing its
 * fields through as read-only properties and adding two bindable flags, IsSelected and IsEnable.
 * Both flags accept a value only while the booking's status is 1 or 2 and otherwise fall back to
 * false.
 */
using DAL.Model;
using System.ComponentModel;

namespace SoltaTix.Dialog
{
    public class RefundConfimData : NotifyProperty
    {
        /// <summary>
        /// Every pass-through property reads this object on each access, and none of them raise
        /// change notifications.
        /// </summary>
        CourseBookItemResult _courseBookItemResult;

        public RefundConfimData(CourseBookItemResult courseBookItemResult)
        {
            _courseBookItemResult = courseBookItemResult;
        }

        public int status => _courseBookItemResult.status;

        public string statusMsg => _courseBookItemResult.statusMsg;

        public int? userVIPCourseCouponFlowid => _courseBookItemResult.userVIPCourseCouponFlowid;

        private bool _isSelected = false;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Only status 1 or 2 keeps the value; for example, setting true with status 3
                // stores false.
                if (status > 0 && status < 3)
                {
                    _isSelected = value;
                }
                else
                {
                    _isSelected = false;
                }
                // Raised on every set, even a forced false, so a bound control sees the rejected
                // value.
                onPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
            }
        }

        /// <summary>
        /// Shows a fixed label when the booking has no coupon name.
        /// </summary>
        public string vipCourseCouponName => _courseBookItemResult.vipCourseCouponName ?? "未使用";

        public int id => _courseBookItemResult.id;

        public string bookcode => _courseBookItemResult.bookcode;

        public string timeRange => _courseBookItemResult.timeRange;

        private bool _isEnable = false;

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                // Same status gate as IsSelected, checked independently, so the two flags can
                // differ.
                if (status > 0 && status < 3)
                {
                    _isEnable = value;
                }
                else
                {
                    _isEnable = false;
                }
                onPropertyChanged(new PropertyChangedEventArgs("IsEnable"));
            }
        }
    }
}
