/*
 * Defines data-holding view models: a flat user profile, an itinerary row with display fields,
 * user summaries with VIP memberships, withdrawal data, and a tree node type with a priced project
 * subtype. Almost every member is a settable auto-property that callers fill, and no type shares
 * state with another. The only logic sits in read-only computed properties: days since the last
 * visit, the first VIP record, VIP expiry and days left, and the member-pay flag. The date-based
 * ones read DateTime.Today on every get, so their results change at midnight without anything
 * being set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Model;
using System.Windows.Media;

namespace DAL.Model
{
    /// <summary>
    /// Every member is a settable auto-property with no validation, so a partly filled instance
    /// keeps defaults: 0 for int and decimal, false for bool, DateTime.MinValue for registeredtime,
    /// and null for strings and the nullable fields.
    /// </summary>
    public class v_UserInfo
    {
        public System.Int32 id { get; set; }
        public int? group_id { get; set; }
        public int? group_grade { get; set; }
        public string nickname { get; set; }
        public System.Int32 sex { get; set; }
        public DateTime? brithday { get; set; }
        public decimal? height { get; set; }
        public decimal? weight { get; set; }
        public int? kage { get; set; }
        public int? grade { get; set; }
        public string gradeName { get; set; }
        public string mobile { get; set; }
        public string coach { get; set; }
        public string headurl { get; set; }
        public string personalsign { get; set; }
        public int? coincount { get; set; }
        public System.DateTime? logintime { get; set; }
        public System.DateTime registeredtime { get; set; }
        public string registereip { get; set; }

        public int privacysettings { get; set; }

        public int integral { get; set; }
        public decimal silvertotalcount { get; set; }
        public int adduserconfig { get; set; }
        public string question { get; set; }
        public string questionresult { get; set; }
        public System.Boolean ismember { get; set; }
        public int? memberlevel { get; set; }
        public System.Boolean iscoach { get; set; }
        public string code { get; set; }
        public System.Boolean fillcode { get; set; }
        public decimal km { get; set; }
        public decimal hr { get; set; }
        public System.Int32 smriti { get; set; }
        public string address { get; set; }
        public int smritinum { get; set; }
        public int parentid { get; set; }
        public string qrc { get; set; }
        public System.Int32? typeid { get; set; }
        public string platform { get; set; }
        public string device_token { get; set; }
        public int is_test_user { get; set; }
        public System.Boolean horse_owner { get; set; }
        public string unionid { get; set; }
        public bool isAdmin { get; set; }
        public bool ishashead { get; set; }
        public bool isEnable { get; set; }
        public string enableErrorMessage { get; set; }
        public decimal income { get; set; }
        public decimal totalIncome { get; set; }
        public decimal payout { get; set; }
        public int point { get; set; }
        public string alipay_account { get; set; }
        public string real_name { get; set; }
        public int clubid { get; set; }
        public DateTime? clubvalidatetime { get; set; }
        public int week_parise { get; set; }
        public int month_parise { get; set; }
        public int year_parise { get; set; }
        public int ridecount { get; set; }
        public int attentioncount { get; set; }
        public int fanscount { get; set; }
        public int dynamiccount { get; set; }
        public decimal longitude { get; set; }
        public decimal latitude { get; set; }
        public string province { get; set; }

        public string weixinOpenid { get; set; }
        public string weixinUnionid { get; set; }
        public string wechartSmallOpenid { get; set; }

        public int coachid { get; set; }
        public bool isfinishdata { get; set; }
        public decimal hascontributehr { get; set; }
        public bool isbuild { get; set; }
        public string honour { get; set; }
        public int lastRaceId { get; set; }
        public string coverurl { get; set; }

        public bool firstInited { get; set; }
        public bool isMyRaceInited { get; set; }

        public decimal balance { get; set; }

        public string username { get; set; }
        public string linkphone { get; set; }
        public string city { get; set; }

        public string occupation { get; set; }

        public decimal? yearlySalary { get; set; }
        public string attentionHorseKind { get; set; }

        public DateTime? lastArriveDate { get; set; }

        public string nickname2 { get; set; }
        public int groupCourseLimitCount { get; set; }
        public decimal usedAmount { get; set; }
        public int level { get; set; }
        public string levelname { get; set; }
        public string lastRecode { get; set; }
        public int vipid { get; set; }
        public DateTime? vip_validate_date { get; set; }
        public string vipname { get; set; }

        public int maxStudentCount { get; set; }

        public int total_course_count { get; set; }
        public int current_course_count { get; set; }

        public bool islocked { get; set; }
        public DateTime? locked_time { get; set; }
    }

    /// <summary>
    /// 行程结果
    /// </summary>
    public class TravelItineraryResult
    {
        public int id { get; set; }

        /// <summary>
        /// 约定日期
        /// </summary>
        public DateTime date { get; set; }

        /// <summary>
        /// startTime is required while endTime is nullable, so an itinerary with no end keeps
        /// endTime null rather than a placeholder time.
        /// </summary>
        public DateTime startTime { get; set; }

        public DateTime? endTime { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public int userid { get; set; }

        /// <summary>
        /// 类型：1、到店，2、预约
        /// </summary>
        public int travelType { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string travelTitle { get; set; }

        /// <summary>
        /// 马场id
        /// </summary>
        public int raceid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// orderid and appointmentid are plain ints, so unset ones read as 0, not null.
        /// </summary>
        public int orderid { get; set; }

        public int appointmentid { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int status { get; set; }

        public int ridingrecode { get; set; }

        public string ridingrecoderemark { get; set; }

        public string racename { get; set; }

        public decimal? racelongitude { get; set; }
        public decimal? racelatitude { get; set; }

        public string raceiconurl { get; set; }

        public string address { get; set; }

        public string racemobile { get; set; }



        public String ordercode { get; set; }

        public String username { get; set; }



        /// <summary>
        /// arrivetime is held as a string rather than a DateTime, so whoever fills it decides the
        /// format; nothing here parses it.
        /// </summary>
        public String arrivetime { get; set; }



        public decimal raceIncome { get; set; }

        public String mobile { get; set; }

        public Boolean hasImages { get; set; }

        public String extentionRemark { get; set; }

        public DateTime? createTime { get; set; }

        public DateTime? complateTime { get; set; }


        /// <summary>
        /// A WPF SolidColorBrush from System.Windows.Media ties this model to the WPF assemblies;
        /// an unfrozen brush created on one thread cannot be used from another.
        /// </summary>
        public SolidColorBrush background { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string travelTypeName { get; set; }

        /// <summary>
        /// 状态名
        /// </summary>
        public string statusName { get; set; }

        /// <summary>
        /// dateName and createTimeName are separate strings beside date and createTime; nothing
        /// here keeps them in step, so reset them whenever the source values change.
        /// </summary>
        public string dateName { get; set; }

        public string createTimeName { get; set; }

        public string coachnames { get; set; }
    }

    /// <summary>
    /// Customer summary that carries the VIP memberships and derives the visit-gap text and the
    /// current VIP record from its own fields.
    /// </summary>
    public class UserInfoDetail
    {
        public int id { get; set; }
        public string mobile { get; set; }
        public string linkphone { get; set; }
        public string remark { get; set; }
        public string nickname { get; set; }
        public string nickname2 { get; set; }
        public DateTime? lastArriveDate { get; set; }
        public string lastArriveLength
        {
            get
            {
                if (!lastArriveDate.HasValue) return "-";
                 
                // Counts whole days between midnights, so any visit earlier today gives 0 and a
                // visit yesterday gives 1, whatever the hour. A future lastArriveDate yields a
                // negative count.
                return string.Format("距离上次到店{0}天", (DateTime.Today - lastArriveDate.Value.Date).Days);
            }
        }

        public string headurl { get; set; }

        public List<User_VIP> User_VIP { get; set; }

        /// <summary>
        /// Returns the first element of the User_VIP list, or null both when the list is null
        /// (through ?.) and when it is empty (through FirstOrDefault). Which record counts as first
        /// depends only on the order the caller filled the list in.
        /// </summary>
        public User_VIP UserVip => User_VIP?.FirstOrDefault();
    }

    /// <summary>
    /// One VIP membership of a user; expiry and days left are computed from validateDate against
    /// the local date, never stored.
    /// </summary>
    public class User_VIP
    {
        public int id { get; set; }
        public int userid { get; set; }
        public int vipid { get; set; }
        public string vipname { get; set; }
        public int raceid { get; set; }
        public int chainid { get; set; }
        public DateTime validateDate { get; set; }
        /// <summary>
        /// Only the date part is compared. For example, a validateDate of today at 23:59 is not
        /// expired, but one of yesterday is, even late in the evening.
        /// </summary>
        public bool isExpired => validateDate.Date < DateTime.Today;
        /// <summary>
        /// Whole days from today's midnight to the validity date's midnight. A date three days
        /// ahead at 08:00 gives 3, today gives 0 (still not expired), and a past date gives a
        /// negative count. leftDays is below 0 exactly when isExpired is true.
        /// </summary>
        public int leftDays => (validateDate.Date - DateTime.Today).Days;
        public int courseDiscountCoupon { get; set; }
        public int? openRaceid { get; set; }
        public int freeRefundCoupon { get; set; }
        public DateTime? locked_time { get; set; }
        public string lock_remark { get; set; }
        public DateTime? lastFreeRefundCouponResetTime { get; set; }
        public int? vipLevelid { get; set; }
    }

    /// <summary>
    /// A slimmer form of UserInfoDetail without nickname2, headurl or the VIP list, keeping the
    /// same visit-gap text.
    /// </summary>
    public class UserInfoModel
    {
        public int id { get; set; }
        public string mobile { get; set; }
        public string linkphone { get; set; }
        public string remark { get; set; }
        public string nickname { get; set; }
        public DateTime? lastArriveDate { get; set; }
        public string lastArriveLength
        {
            get
            {
                if (!lastArriveDate.HasValue) return "-";

                // Same day arithmetic as UserInfoDetail.lastArriveLength, including the negative
                // result for a future date; keep the two in step if either changes.
                return string.Format("距离上次到店{0}天", (DateTime.Today - lastArriveDate.Value.Date).Days);
            }
        }
    }

    /// <summary>
    /// Data shown before a cash withdrawal, pairing the account fields with the current balance and
    /// mobile number.
    /// </summary>
    public class WithDrawCashDataResult
    {
        public string alipay_account { get; set; }

        public String alipay_account_name { get; set; }

        public Decimal balance { get; set; }

        public string mobile { get; set; }
    }

    /// <summary>
    /// 树构造的嵌套结构节点
    /// </summary>
    public class Node : NotifyProperty
    {
        /// <summary>
        /// Node derives from NotifyProperty, but these auto-properties raise nothing themselves
        /// when set.
        /// </summary>
        public int id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// subNodes has no initializer, so a leaf may hold null rather than an empty list; code
        /// walking the tree must handle both.
        /// </summary>
        public List<Node> subNodes { get; set; }
    }

    /// <summary>
    /// Because Project is a Node, projects can sit in another node's subNodes, and a tree can mix
    /// plain category nodes with priced projects.
    /// </summary>
    public class Project : Node
    {
        public decimal price { get; set; }

        public int minutes { get; set; }

        public ProjectTypes type { get; set; }
            
        public string parentName { get; set; }

        public decimal maxBalanceRate { get; set; }

        /// <summary>
        /// True only for a positive rate. For example, maxBalanceRate 0 gives false, 0.5 gives
        /// true, and a negative value also gives false.
        /// </summary>
        public bool memberPay => maxBalanceRate > 0;

        public bool limitOneself { get; set; }

        public bool online { get; set; }

        public int memberId { get; set; }

        public int priceId { get; set; }

        /// <summary>
        /// date and timeId are nullable, so a project without a chosen date or time slot keeps null
        /// rather than a default value.
        /// </summary>
        public DateTime? date { get; set; }

        public int? timeId { get; set; }
    }
}
