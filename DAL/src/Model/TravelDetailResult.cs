/*
 * Gathers the data behind one travel itinerary: TravelDetailResult bundles the itinerary, its
 * appointments as OrderInfo_Projects lines, the order with its payments, crowdfunding entries,
 * students and the user. The other classes are the record shapes it and related results use: a
 * full race user profile, student records in a flat and a linked form, the student-VIP, seller and
 * staff records they point to, an order line, an order summary and a per-user horse entry. Only
 * three read-only properties compute anything, and each reads through a linked object with
 * null-conditional access. Everything else is a plain auto-property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DAL.Model
{
    /// <summary>
    /// No member is initialised, so each array or object is null until a deserializer or caller
    /// sets it. Code reading appointments, crowdfundingUsers, orderPayments or students should
    /// expect null as well as empty arrays.
    /// </summary>
    public class TravelDetailResult
    {
        /// <summary>
        /// 行程信息
        /// </summary>
        public TravelItineraryResult travelItinerary { get; set; }
        /// <summary>
        /// Each appointment carries its own orderid and travelid, the same links the order itself
        /// holds as id and travelid.
        /// </summary>
        public OrderInfo_Projects[] appointments { get; set; }
        public OrderInfoResult order { get; set; }
        public v_CrowdfundingUsers[] crowdfundingUsers { get; set; }
        public string honour { get; set; }
        public OrderPaymentResult[] orderPayments { get; set; }

        /// <summary>
        /// students uses the flat v_StudentInfo shape, which has no level or VIP links; StudentInfo
        /// is the linked form.
        /// </summary>
        public v_StudentInfo[] students { get; set; }
        public v_UserInfo user { get; set; }
    }

    /// <summary>
    /// A flat user profile. Nullable members such as group_id, brithday, height and logintime stay
    /// null when absent, while non-nullable ones such as registeredtime, addtime or balance fall
    /// back to DateTime.MinValue or 0.
    /// </summary>
    public class v_Race_UserInfo
    {
        public int id { get; set; }
        public int? group_id { get; set; }
        public int? group_grade { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public DateTime? brithday { get; set; }
        /// <summary>
        /// "F2" only affects how a display layer that honours DisplayFormatAttribute renders the
        /// value, so 172.5 shows as "172.50". The stored decimal keeps its full precision, and a
        /// null value has nothing to format.
        /// </summary>
        [DisplayFormatAttribute(DataFormatString = "F2")]
        public decimal? height { get; set; }
        [DisplayFormatAttribute(DataFormatString = "F2")]
        public decimal? weight { get; set; }
        public int? kage { get; set; }
        public int? grade { get; set; }
        public string gradeName { get; set; }
        public string mobile { get; set; }
        public string coach { get; set; }
        public string headurl { get; set; }
        public string personalsign { get; set; }
        public int? coincount { get; set; }
        public DateTime? logintime { get; set; }
        public string password { get; set; }
        public string access_token { get; set; }
        public DateTime? access_token_time { get; set; }
        public string refresh_token { get; set; }
        public DateTime registeredtime { get; set; }
        public string registereip { get; set; }
        /// <summary>
        /// 隐私设置
        /// </summary>
        public int privacysettings { get; set; }
        /// <summary>
        /// 骑行积分
        /// </summary>
        public int integral { get; set; }
        /// <summary>
        /// 骑行铜币
        /// </summary>
        public decimal silvertotalcount { get; set; }

        /// <summary>
        /// 创建用户配置
        /// </summary>
        public int adduserconfig { get; set; }
        /// <summary>
        /// 预留问题
        /// </summary>
        public string question { get; set; }
        /// <summary>
        /// 答案
        /// </summary>
        public string questionresult { get; set; }

        /// <summary>
        /// ismember, iscoach, isAdmin and horse_owner are independent flags, so one profile can
        /// hold any mix of them. memberlevel is nullable and is not tied to ismember by anything
        /// here.
        /// </summary>
        public bool ismember { get; set; }
        public int? memberlevel { get; set; }
        public bool iscoach { get; set; }
        /// <summary>
        /// 用户唯一code
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 是否代填code
        /// </summary>
        public bool fillcode { get; set; }

        /// <summary>
        /// 历史累计公里数
        /// </summary>
        public decimal km { get; set; }
        /// <summary>
        /// 马匹筹集金额
        /// </summary>
        public decimal hr { get; set; }
        /// <summary>
        /// 智力
        /// </summary>
        public int smriti { get; set; }
        /// <summary>
        /// 地址信息
        /// </summary>
        public string address { get; set; }
        /// <summary>
        /// 慧星宝
        /// </summary>
        public int smritinum { get; set; }
        /// <summary>
        /// 父级用户（代填信息）
        /// </summary>
        public int parentid { get; set; }
        /// <summary>
        /// 推荐码
        /// </summary>
        public string qrc { get; set; }

        public int? typeid { get; set; }
        public string device_token { get; set; }
        public string platform { get; set; }

        /// <summary>
        /// is_test_user is an int rather than a bool, so callers compare it with numbers instead of
        /// testing it as true or false.
        /// </summary>
        public int is_test_user { get; set; }
        public bool horse_owner { get; set; }

        public string unionid { get; set; }
        public bool isAdmin { get; set; }
        /// <summary>
        /// 是否绑定了会畅账户
        /// </summary>
        public bool ishashead { get; set; }
        /// <summary>
        /// isEnable and enableErrorMessage are separate members; nothing in this class requires the
        /// message when isEnable is false.
        /// </summary>
        public bool isEnable { get; set; }
        public string enableErrorMessage { get; set; }
        /// <summary>
        /// income, totalIncome and payout are independent decimals; no property here derives one
        /// from the others.
        /// </summary>
        public decimal income { get; set; }
        public decimal totalIncome { get; set; }
        public decimal payout { get; set; }
        public int point { get; set; }
        public string alipay_account { get; set; }
        public string real_name { get; set; }
        public int clubid { get; set; }
        public DateTime? clubvalidatetime { get; set; }
        /// <summary>
        /// week_parise, month_parise and year_parise are separate ints with no roll-up between
        /// them.
        /// </summary>
        public int week_parise { get; set; }
        public int month_parise { get; set; }
        public int year_parise { get; set; }
        public int ridecount { get; set; }
        public int attentioncount { get; set; }
        public int fanscount { get; set; }
        public int dynamiccount { get; set; }
        /// <summary>
        /// longitude and latitude default to 0 when unset, so these fields alone cannot tell a 0,0
        /// position from a missing one.
        /// </summary>
        public decimal longitude { get; set; }
        public decimal latitude { get; set; }
        public string province { get; set; }
        /// <summary>
        /// 保存微信openid
        /// </summary>
        public string weixinOpenid { get; set; }
        /// <summary>
        /// 微信unionid
        /// </summary>
        public string weixinUnionid { get; set; }
        /// <summary>
        /// 教练用户详情主键 id
        /// </summary>
        public int coachid { get; set; }
        public bool isfinishdata { get; set; }
        public decimal hascontributehr { get; set; }
        public bool isbuild { get; set; }
        /// <summary>
        /// id
        /// </summary>

        public int raceid { get; set; }
        /// <summary>
        /// 荣誉
        /// </summary>
        public string honour { get; set; }
        /// <summary>
        /// 上一次使用的俱乐部Id
        /// </summary>
        public int lastRaceId { get; set; }
        /// <summary>
        /// 首次登录时间
        /// </summary>
        public DateTime addtime { get; set; }
        /// <summary>
        /// 会员权限
        /// </summary>
        public string vips { get; set; }
        public string coverurl { get; set; }
        /// <summary>
        /// 账户余额
        /// </summary>
        public decimal balance { get; set; }

        public bool isMyRaceInited { get; set; }
        public bool firstInited { get; set; }
        /// <summary>
        /// 俱乐部会员卡号
        /// </summary>
        public int member_code { get; set; }
        /// <summary>
        /// 俱乐部会员卡余额
        /// </summary>
        public decimal memberBalance { get; set; }
        /// <summary>
        /// 俱乐部会员等级
        /// </summary>
        public int raceMemberLevel { get; set; }
        /// <summary>
        /// 俱乐部绑定电话
        /// </summary>
        public string raceMobile { get; set; }
        /// <summary>
        /// 实名认证图片
        /// </summary>
        public string identityImage { get; set; }
        /// <summary>
        /// 实名认证状态 0-未确认，1-已确认
        /// </summary>
        public int identityImageStatus { get; set; }
        /// <summary>
        /// 用户备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 用户附属马会的公开信息显示
        /// </summary>
        public string linkphone { get; set; }
        /// <summary>
        /// 绑定会畅的账户名称
        /// </summary>
        public string username { get; set; }

    }
    /// <summary>
    /// A flat student record with the same scalar fields as StudentInfo, minus levelid and the
    /// linked Levels and Student_UserVIP members.
    /// </summary>
    public class v_StudentInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string realname { get; set; }
        public string avatar { get; set; }
        public int userid { get; set; }
        public int sex { get; set; }
        public DateTime? birthday { get; set; }
    }

    public class StudentInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string realname { get; set; }
        public string avatar { get; set; }
        public int userid { get; set; }
        public int sex { get; set; }
        public int levelid { get; set; }
        public virtual Levels Levels { get; set; }
        /// <summary>
        /// The null-conditional read returns null when no Levels object is attached, even if
        /// levelid is set. A level name therefore appears only once the Levels object itself is
        /// assigned.
        /// </summary>
        public string levelName => Levels?.name;
        public DateTime? birthday { get; set; }
        public List<Student_UserVIP> Student_UserVIP { get; set; }
        /// <summary>
        /// FirstOrDefault returns the first entry of Student_UserVIP, or null for an empty list,
        /// and the leading ?. also gives null when the list itself is null. With several entries
        /// only the first, in list order, is exposed.
        /// </summary>
        public Student_UserVIP StudentUserVIP => Student_UserVIP?.FirstOrDefault();
    }
    public class Levels
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Links a student to a User_VIP by studentInfoid and user_vipid, with optional seller binding
    /// fields. The StudentInfo, User_VIP and Seller objects sit beside those ids and are assigned
    /// separately.
    /// </summary>
    public class Student_UserVIP
    {
        public int studentInfoid { get; set; }
        public int user_vipid { get; set; }
        public DateTime create_on { get; set; }
        public int chainid { get; set; }
        public DateTime? insuranceValidateTime { get; set; }
        public int? serviceSellerid { get; set; }
        public DateTime? serviceSellerBindTime { get; set; }
        public DateTime? lastOrderTime { get; set; }

        public int userid { get; set; }
        /// <summary>
        /// This reference and StudentInfo.Student_UserVIP point at each other, so a serializer
        /// walking the object graph meets a cycle when both are filled.
        /// </summary>
        public virtual StudentInfo StudentInfo { get; set; }
        public virtual User_VIP User_VIP { get; set; }
        public virtual Seller Seller { get; set; }
    }

    public class Seller
    {
        public int id { get; set; }
        public string nickname { get; set; }
        /// <summary>
        /// realname is read from the linked Staff and is null when no Staff is attached. Unlike
        /// nickname and name, Seller stores no real name of its own.
        /// </summary>
        public string realname => Staff?.realname;
        public string wechartEnterpriseid { get; set; }
        public string password { get; set; }
        public string salt { get; set; }
        public string mobile { get; set; }
        public int chainid { get; set; }
        public string name { get; set; }
        /// <summary>
        /// staffid and the Staff object are separate members; realname follows whichever Staff
        /// object is attached, not staffid.
        /// </summary>
        public int staffid { get; set; }
        public bool disable { get; set; }
        public int level { get; set; }
        public bool deleted { get; set; }
        public virtual Staff Staff { get; set; }
    }
    /// <summary>
    /// The role flags isCoach, isSeller, isRaceManager, isChainManager and isFinance are
    /// independent booleans, so one staff record can hold several roles at once.
    /// </summary>
    public class Staff
    {
        public int id { get; set; }
        public int chainid { get; set; }
        public string realname { get; set; }
        public DateTime? birthday { get; set; }
        public int sex { get; set; }
        public DateTime? hiredate { get; set; }
        public string mobile { get; set; }
        public string wechartEnterpriseid { get; set; }
        public string avatar { get; set; }
        public bool isCoach { get; set; }
        public bool isSeller { get; set; }
        public bool isRaceManager { get; set; }
        public bool isChainManager { get; set; }
        public bool isFinance { get; set; }
        public bool deleted { get; set; }
    }
    /// <summary>
    /// One line of an order: orderid points back to the parent order, and price, count and status
    /// describe the line itself.
    /// </summary>
    public class OrderInfo_Projects
    {
        public int id { get; set; }
        public int orderid { get; set; }
        public string title { get; set; }
        public decimal price { get; set; }
        public int projectid { get; set; }
        public int projectType { get; set; }
        public DateTime time { get; set; }
        public int status { get; set; }
        public int count { get; set; }
        public int priceid { get; set; }
        /// <summary>
        /// timeid holds a single slot id, while timeids is a string that can list several slots;
        /// this class does not derive either from the other.
        /// </summary>
        public int timeid { get; set; }
        /// <summary>
        /// 订单类型  1.预约   2.老板预约 预约订单必填
        /// </summary>
        public int orderType { get; set; }
        public int raceid { get; set; }
        /// <summary>
        /// OtherTimesUsedType.WorkPlan 时间段：如果预约了多个时段可能会出现连续多个时段
        /// </summary>
        public string timeids { get; set; }
        /// <summary>
        /// complateTime is nullable, so a line without a completion time carries null. status is a
        /// plain int with no enum in this class.
        /// </summary>
        public DateTime? complateTime { get; set; }
        /// <summary>
        /// 消费时默认订单绑定的行程id
        /// </summary>
        public int travelid { get; set; }
        public string projectTypeName { get; set; }
        /// <summary>
        /// 是否限定只能本人使用
        /// </summary>
        public bool limitOneself { get; set; }
    }
    /// <summary>
    /// A flat order record holding amounts, payment, refund, settlement and audit data. Several id
    /// lists, such as couponsid, horsebrands, rideCards, items, horseids and coachids, are plain
    /// strings that nothing here parses.
    /// </summary>
    public class OrderInfoResult
    {
        public int id { get; set; }
        public string ordercode { get; set; }
        public string trade_no { get; set; }
        /// <summary>
        /// price, payable_amount, cash_amount, the coupon amounts, club_amount and real_amount are
        /// stored side by side; no property here adds them up or checks them against each other.
        /// </summary>
        public decimal price { get; set; }
        public decimal payable_amount { get; set; }
        public decimal cash_amount { get; set; }
        public decimal coupons_amount { get; set; }
        public decimal platformCoupons_amount { get; set; }
        public decimal club_amount { get; set; }
        public int payment_id { get; set; }
        public decimal real_amount { get; set; }
        /// <summary>
        /// 用户支付价格
        /// </summary>
        public decimal userPayPrice { get; set; }
        public decimal raceIncome { get; set; }
        /// <summary>
        /// 订阅单 状态：0-正常，1-已到期（订阅单到期后失效）
        /// </summary>
        public int stepStatus { get; set; }
        /// <summary>
        /// 订阅单 原因（如续费中，动态查询续费状态显示相关内容）
        /// </summary>
        public string stepStatusMsg { get; set; }
        public bool refunded { get; set; }
        public decimal payment_fee { get; set; }
        /// <summary>
        /// payment_status is a byte. A payment moment can arrive as text in payment_time or as a
        /// DateTime in payed_time, and nothing here converts between the two.
        /// </summary>
        public byte payment_status { get; set; }
        public string payment_time { get; set; }
        public DateTime? payed_time { get; set; }
        public string confirm_time { get; set; }
        public byte? express_status { get; set; }
        public string ordertitle { get; set; }
        public int userid { get; set; }
        public string username { get; set; }
        public int horseid { get; set; }
        public string horsename { get; set; }
        public int? orderid { get; set; }
        public int typeid { get; set; }
        public int? courseid { get; set; }
        public int? raceid { get; set; }
        public string racename { get; set; }
        /// <summary>
        /// 优惠券ids
        /// </summary>
        public string couponsid { get; set; }
        public string couponsname { get; set; }
        /// <summary>
        /// 可兑换的马牌ids
        /// </summary>
        public string horsebrands { get; set; }
        /// <summary>
        /// 马牌数
        /// </summary>
        public int horsebrandCount { get; set; }
        /// <summary>
        /// 优惠券（ 其他奖励类型 ）ids
        /// </summary>
        public string rideCards { get; set; }
        /// <summary>
        /// 马牌数
        /// </summary>
        public int rideCardCount { get; set; }
        /// <summary>
        /// 优惠券（ 马匹 ）数量
        /// </summary>
        public int tickets { get; set; }
        ///// <summary>
        ///// 马匹数量
        ///// </summary>
        public int horsecount { get; set; }
        /// <summary>
        /// 预约课程的学员数量
        /// </summary>
        public int personcount { get; set; }
        /// <summary>
        /// 多课程时，超出部分的多余数量
        /// </summary>
        public int suplusparks { get; set; }

        public string items { get; set; }
        public string itemnames { get; set; }
        /// <summary>
        /// horseids and horsenames, like coachids and coachnames, are separate strings. This class
        /// does not check that an id list and its name list match in count or order.
        /// </summary>
        public string horseids { get; set; }
        public string coachids { get; set; }
        public string horsenames { get; set; }
        public string coachnames { get; set; }
        /// <summary>
        /// 已退金额
        /// </summary>
        public decimal refund_amount { get; set; }
        /// <summary>
        /// 已扣除积分金额
        /// </summary>
        public decimal deduct_amount { get; set; }
        /// <summary>
        /// The audit members orderstatus, create_by, create_on, last_update_by and last_update_on
        /// are nullable, so null means no value was supplied, as opposed to 0 or DateTime.MinValue.
        /// </summary>
        public int? orderstatus { get; set; }
        public int? create_by { get; set; }
        public DateTime? create_on { get; set; }
        public int? last_update_by { get; set; }
        public DateTime? last_update_on { get; set; }
        public DateTime? invalidtime { get; set; }
        /// <summary>
        /// completed and complete_time are set independently, so complete_time can be null even
        /// when completed is true.
        /// </summary>
        public bool completed { get; set; }
        public DateTime? complete_time { get; set; }
        public DateTime? add_time { get; set; }
        public int refund_id { get; set; }
        public byte refund_status { get; set; }
        public byte assess_status { get; set; }
        public int point { get; set; }
        public string mobile { get; set; }
        public int client_result_error_code { get; set; }
        /// <summary>
        /// isdeleted is an int, not a bool like refunded or completed.
        /// </summary>
        public int isdeleted { get; set; }
        /// <summary>
        /// 预约时间
        /// </summary>
        public DateTime appointdate { get; set; }
        public string oid { get; set; }
        public bool isbindding { get; set; }
        /// <summary>
        /// 摘记信息
        /// </summary>
        public string detail { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword finally serve as the property name; reflection and
        /// serializers see it as "finally".
        /// </summary>
        public bool @finally { get; set; }
        public string remark { get; set; }
        public string arrivetime { get; set; }
        public int travelid { get; set; }
        public string extention { get; set; }
        public string extentionRemark { get; set; }
        public int? synchorderstatus { get; set; }
        public bool payOnly { get; set; }
        /// <summary>
        /// 是否为订柜台异常双订单的单子 1 - 订单没有支付的异常单， 2 订单已经支付的异常单 ，其他都不是异常单
        /// </summary>
        public int payOrder { get; set; }

        public string rideCardCoupons { get; set; }
        public decimal rideCardCouponsAmount { get; set; }
        public decimal racePayout { get; set; }
        public decimal raceRealIncome { get; set; }
        public decimal plantformFee { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public int @operator { get; set; }
        /// <summary>
        /// 马主分成部分
        /// </summary>
        public decimal ownersIncome { get; set; }
        public string ownersIncomeDetail { get; set; }
        /// <summary>
        /// 马主分成部分是否已支付
        /// </summary>
        public bool ownersIncomePayed { get; set; }

        /// <summary>
        /// 教练分成收益
        /// </summary>
        public decimal coachsIncome { get; set; }
        public string coachsIncomeDetail { get; set; }

        public decimal payedAmount { get; set; }
        public decimal amount_payable { get; set; }
        public int pay_error_status { get; set; }
        public string pay_error_msg { get; set; }
        /// <summary>
        /// maxRaceBalanceUseableAmount and raceBalanceUsedAmount are independent values; nothing in
        /// this class caps the used amount at the maximum.
        /// </summary>
        public decimal maxRaceBalanceUseableAmount { get; set; }
        public decimal raceBalanceUsedAmount { get; set; }
        public decimal lockePayedAmount { get; set; }
        public decimal totalCouponsAmount { get; set; }
        /// <summary>
        /// raceBalancedStatus is a plain flag. raceBalancedTime, dailyBalancedTime and balanceTime
        /// are nullable and stay null until a time is supplied.
        /// </summary>
        public bool raceBalancedStatus { get; set; }
        public DateTime? raceBalancedTime { get; set; }
        public DateTime? dailyBalancedTime { get; set; }
        public int dailyBalancedID { get; set; }
        public decimal raceBalanceIncome { get; set; }
        public int raceBalanceType { get; set; }
        public decimal raceExpense { get; set; }
        public int toTarget { get; set; }
        public int toTagetType { get; set; }
        public int balanceGroup { get; set; }
        public int balanceMoment { get; set; }
        public int balanceId { get; set; }
        public DateTime? balanceTime { get; set; }
    }

    /// <summary>
    /// A per-user, per-horse entry that combines counters, feed balance and sale settings with
    /// display fields such as nickname, horsename, racename and raceiconurl.
    /// </summary>
    public class v_CrowdfundingUsers
    {
        public int userid { get; set; }
        public int horseid { get; set; }
        public int raceid { get; set; }
        public int crowdfundingid { get; set; }
        public int count { get; set; }
        public int horse_brand_a { get; set; }
        public int horse_brand_b { get; set; }
        /// <summary>
        /// 马牌领取的时间
        /// </summary>
        public DateTime next_brand_resettime { get; set; }
        /// <summary>
        /// 该用户正在报名的赛事数量
        /// </summary>
        public int running_vote { get; set; }
        public int running_vote_id { get; set; }
        /// <summary>
        /// running_vote_nextTime and changeTime are nullable. next_brand_resettime and
        /// last_deduct_time are not, so they read DateTime.MinValue when unset.
        /// </summary>
        public DateTime? running_vote_nextTime { get; set; }
        public decimal feedbalance { get; set; }
        /// <summary>
        /// 上一次饲料计算时间
        /// </summary>
        public DateTime last_deduct_time { get; set; }
        public decimal feed_per_price { get; set; }
        public DateTime? changeTime { get; set; }
        public decimal income { get; set; }
        /// <summary>
        /// /马牌通过火拼积攒，不能直接领取
        /// </summary>
        public int horse_brand_sell { get; set; }
        /// <summary>
        /// ownerpercentage is a double while the money fields are decimal. C# does not mix the two
        /// in arithmetic, so an explicit cast is needed, e.g. (decimal)ownerpercentage * income.
        /// </summary>
        public double ownerpercentage { get; set; }
        /// <summary>
        /// 马牌兑换马啡子的价格
        /// </summary>
        public decimal horse_brand_price { get; set; }
        public string sell_description { get; set; }

        public string smsNotification { get; set; }

        public int smsNotificationStatus { get; set; }

        public DateTime? lastMobileTime { get; set; }

        public string nickname { get; set; }
        /// <summary>
        /// horsecode is an int here but a string in UserHorseResult, so moving a value between the
        /// two needs a conversion.
        /// </summary>
        public int horsecode { get; set; }
        public string horsename { get; set; }
        public string mobile { get; set; }
        public int id { get; set; }
        public decimal feed_month_price { get; set; }
        /// <summary>
        /// 如果是关联非托管马时，關聯的托管马的场次牌
        /// </summary>
        public int horse_brand { get; set; }
        public string racename { get; set; }
        public string raceiconurl { get; set; }
    }
}
