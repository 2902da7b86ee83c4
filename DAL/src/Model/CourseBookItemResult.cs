/*
 * Holds one course booking row with its prices, coupon use and status, and derives display text
 * from those values. A booking may carry SubUserCourseBookItems; the totals, coupon texts, refund
 * texts and continuityTimeList fold each direct child's own values into the parent's, so the
 * parent row stands for the whole group. A row counts as refunded when its status is 3. Derived
 * properties are recomputed on every read from the current field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DAL.Model
{
    public class CourseBookItemResult : ICourseTimeInfo
    {
        public int id { get; set; }

        public string ordercode { get; set; }

        public string bookcode { get; set; }

        public Int32 userid { get; set; }

        public Int32 raceid { get; set; }

        public Int32 chainid { get; set; }

        public Int32 studentid { get; set; }

        public string realname { get; set; }

        public string avatar { get; set; }

        public Int32 timeid { get; set; }

        public string timeRange { get; set; }

        public string timeKey { get; set; }

        public DateTime appointmentDate { get; set; }

        public Int32 vipProjectid { get; set; }

        public Decimal vipProjectPrice { get; set; }

        public Decimal vipProjectDisAmount { get; set; }

        public Int32 accountid { get; set; }

        public Decimal coachPrice { get; set; }

        public Decimal coachDisAmount { get; set; }

        public Int32? horseid { get; set; }

        public Decimal horsePrice { get; set; }

        public Decimal horseDisAmount { get; set; }

        public Int32 status { get; set; }

        public Boolean cancellation { get; set; }

        /// <summary>
        /// Maps status to a label. 0, 1 and 3 each have their own text, and any other value gets
        /// the default label. For 2 the label depends on cancellation, which is read only in that
        /// case.
        /// </summary>
        public String statusMsg
        {
            get
            {
                switch (status)
                {
                    case 0:
                        return "不可使用";  
                    case 1:
                        return "待使用";
                    case 2:
                        if (cancellation)
                            return "作废";
                        return "已使用";
                    case 3:
                        return "已退";
                    default:
                        return "未知";
                }
            }
        }

        public Int32? VIPBookOrderid { get; set; }

        public Int64 sortkey { get; set; }

        /// <summary>
        /// Appends the MultCourse title in parentheses when one is attached, so a course title A
        /// with group course B gives "A(B)". With no MultCourse the course title is returned
        /// unchanged, even if it is null.
        /// </summary>
        public String title
        {
            get
            {
                string result = vipAppointmentCourseTitle;
                if (MultCourse != null)
                    result += "(" + MultCourse.title + ")";
                return result;
            }
        }

        /// <summary>
        /// Counts the '|'-separated parts of continuityTimes, so "x|y|z" gives 3. Split keeps empty
        /// parts, so "x|" gives 2. A null or empty string gives 1.
        /// </summary>
        public int timeLength
        {
            get
            {
                if (!string.IsNullOrEmpty(continuityTimes))
                    return continuityTimes.Split('|').Length;
                return 1;
            }
        }

        public string nickname { get; set; }

        public string mobile { get; set; }

        public string coachname { get; set; }

        public string coachavatar { get; set; }

        public int gradeid { get; set; }

        public string grade { get; set; }

        public string horsename { get; set; }

        public string horseavatar { get; set; }

        public SolidColorBrush background { get; set; }

        /// <summary>
        /// Gives 1 when the coupon flow id is positive and 0 otherwise. A null id compares false
        /// under lifted comparison, so it also gives 0.
        /// </summary>
        public int courseDiscountCouponCount
        {
            get
            {
                return userVIPCourseCouponFlowid > 0 ? 1 : 0;
            }
        }

        public Nullable<int> userVIPCourseCouponFlowid { get; set; }

        /// <summary>
        /// Shows the coupon name times the group coupon total only when this row has a coupon;
        /// otherwise it shows a fixed unused label. It then counts the coupons on refunded rows
        /// (status 3), parent and children alike, and appends that count when it is positive. For
        /// example, a refunded parent with a coupon plus two children with coupons, one of them
        /// refunded, gives a total of 3 with 2 refunded.
        /// </summary>
        public string userVIPCourseCouponCountTxt
        {
            get
            {
                string result = userVIPCourseCouponFlowid > 0 ? string.Format("{0}×{1}", vipCourseCouponName, totalCourseDiscountCouponCount) : "未使用";
                int cancellationCount = 0;
                if (status == 3)
                    cancellationCount += courseDiscountCouponCount;
                if (SubUserCourseBookItems != null && SubUserCourseBookItems.Length > 0)
                {
                    foreach (var item in SubUserCourseBookItems)
                    {
                        if (item.status == 3)
                            cancellationCount += item.courseDiscountCouponCount;
                    }
                }
                if (cancellationCount > 0)
                    result += string.Format(" (已退{0}张)", cancellationCount);
                return result;
            }
        }   

        public string vipCourseCouponName { get; set; }

        public bool horseLevelEnable { get; set; }

        public Nullable<int> horseLevelid { get; set; }

        public Nullable<decimal> horseLevelPrice { get; set; }

        public Nullable<decimal> horseLevelDisAmount { get; set; }

        public string horseLevelName { get; set; }

        public decimal amount { get; set; }

        public decimal dis_amount { get; set; }

        public string dateName => appointmentDate.ToString("yyyy-MM-dd");

        /// <summary>
        /// Only status 1 allows completion.
        /// </summary>
        public bool canComplete => status == 1;

        /// <summary>
        /// 驯师预约课名称
        /// </summary>
        public string vipAppointmentCourseTitle { get; set; }
        /// <summary>
        /// 学员显示名称
        /// </summary>
        public string studentName => realname ?? nickname;

        public Nullable<int> multCourseid { get; set; }
        /// <summary>
        /// 课程类型
        /// </summary>
        public string courseType
        {
            // Any positive multCourseid marks a group course, and the label gets the timeLength
            // appended in brackets when it is above 1, such as "[3]". A null or non-positive id
            // gives the one-to-one label.
            get
            {
                if (multCourseid > 0)
                {
                    if (timeLength > 1)
                        return string.Format("小组课[{0}]", timeLength);
                    return "小组课";
                }
                return "一对一";
            }
        }
        /// <summary>
        /// 支付方式
        /// </summary>
        public ePayment? payment_id { get; set; }
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string paymentTxt => EnumUtil.GetDescription(payment_id, true);

        public string continuityTimes { get; set; }

        /// <summary>
        /// Builds a new array on each read: this booking first, then each child in array order,
        /// each wrapped in a ContinuityTimeInfo.
        /// </summary>
        public ContinuityTimeInfo[] continuityTimeList
        {
            get
            {
                List<ContinuityTimeInfo> list = new List<ContinuityTimeInfo>();
                list.Add(new ContinuityTimeInfo(this));
                if (SubUserCourseBookItems != null && SubUserCourseBookItems.Length > 0)
                {
                    foreach (var item in SubUserCourseBookItems)
                    {
                        list.Add(new ContinuityTimeInfo(item));
                    }
                }
                return list.ToArray();
            }
        }

        public virtual MultCourse MultCourse { get; set; }

        public string continuityTimeRange { get; set; }

        /// <summary>
        /// Prefers continuityTimeRange when it is non-empty and otherwise falls back to timeRange,
        /// which may itself be null.
        /// </summary>
        public string timeRange2
        {
            get
            {
                if (!string.IsNullOrEmpty(continuityTimeRange))
                {
                    return continuityTimeRange ?? "";
                }
                return timeRange;
            }
        }

        /// <summary>
        /// 连续课程数
        /// </summary>
        public Int32? continuityVipAppointmentCourseCount { get; set; }

        /// <summary>
        /// Adds the 0-or-1 coupon counts of this row and each direct child. A parent with a coupon
        /// plus two children, one with a coupon, gives 2.
        /// </summary>
        public Int32 totalCourseDiscountCouponCount
        {
            get
            {
                int mainCount = courseDiscountCouponCount;
                if (SubUserCourseBookItems != null && SubUserCourseBookItems.Length > 0)
                {
                    foreach (var item in SubUserCourseBookItems)
                    {
                        mainCount += item.courseDiscountCouponCount;
                    }
                }
                return mainCount;
            }
        }

        /// <summary>
        /// Child bookings folded into this row's totals and texts. Only direct children are read;
        /// their own children are not visited.
        /// </summary>
        public virtual CourseBookItemResult[] SubUserCourseBookItems { get; set; }

        /// <summary>
        /// A null child array adds 0 through the null-conditional and coalesce, and an empty array
        /// also sums to 0.
        /// </summary>
        public decimal totalAmount
        {
            get
            {
                return amount + (SubUserCourseBookItems?.Sum(c => c.amount) ?? 0);
            }
        }

        public decimal totalDisAmount
        {
            get
            {
                return dis_amount + (SubUserCourseBookItems?.Sum(c => c.dis_amount) ?? 0);
            }
        }

        /// <summary>
        /// Counts the whole project discount as refunded when status is 3 and nothing otherwise, so
        /// a row is either fully refunded or not at all.
        /// </summary>
        public decimal refundedVipProjectDisAmount => status == 3 ? vipProjectDisAmount : 0;

        /// <summary>
        /// Adds up the discount over this row and its children, and the refunded part over the rows
        /// with status 3. The refunded amount is appended in parentheses only when it is positive.
        /// For example, 50 on the parent and 30 on a refunded child gives a total of 80 with 30
        /// refunded.
        /// </summary>
        public string totalVipProjectDisAmountTxt
        {
            get
            {
                decimal allAmount = vipProjectDisAmount + (SubUserCourseBookItems?.Sum(c => c.vipProjectDisAmount) ?? 0);
                decimal refundedAmount = refundedVipProjectDisAmount + (SubUserCourseBookItems?.Sum(c => c.refundedVipProjectDisAmount) ?? 0);
                if (refundedAmount > 0)
                {
                    return string.Format("￥{0} (已退￥{1})", allAmount, refundedAmount);
                }
                return string.Format("￥{0}", allAmount);
            }
        }
        /// <summary>
        /// Follows the same pattern as the project discount text, using coachDisAmount and
        /// refundedCoachDisAmount.
        /// </summary>
        public string totalCoachDisAmountTxt
        {
            get
            {
                decimal allAmount = coachDisAmount + (SubUserCourseBookItems?.Sum(c => c.coachDisAmount) ?? 0);
                decimal refundedAmount = refundedCoachDisAmount + (SubUserCourseBookItems?.Sum(c => c.refundedCoachDisAmount) ?? 0);
                if (refundedAmount > 0)
                {
                    return string.Format("￥{0} (已退￥{1})", allAmount, refundedAmount);
                }
                return string.Format("￥{0}", allAmount);
            }
        }

        /// <summary>
        /// Treats a null horseLevelDisAmount as 0 on this row. Sum over the children's nullable
        /// values skips null entries.
        /// </summary>
        public string totalHorseLevelDisAmountTxt
        {
            get
            {
                decimal allAmount = (horseLevelDisAmount ?? 0) + (SubUserCourseBookItems?.Sum(c => c.horseLevelDisAmount) ?? 0);
                decimal refundedAmount = 0;
                if (refundedAmount > 0)
                {
                    return string.Format("￥{0} (已退￥{1})", allAmount, refundedAmount);
                }
                return string.Format("￥{0}", allAmount);
            }
        }

        /// <summary>
        /// Returns the full coach discount when status is 3 and 0 otherwise, matching
        /// refundedVipProjectDisAmount.
        /// </summary>
        public decimal refundedCoachDisAmount => status == 3 ? coachDisAmount : 0;

        public decimal totalHorseDisAmount
        {
            get
            {
                return horseDisAmount + (SubUserCourseBookItems?.Sum(c => c.horseDisAmount) ?? 0);
            }
        }
    }
}
