/*
 * Wraps a remote request service for one logged-in admin: each public method packs its arguments
 * into a string-to-string dictionary and sends it, with a method name, through the single static
 * KnightRaceRequest. LoginAsync creates the Admin instance, and every later call goes through that
 * same shared Request object. Most calls go through GetDataAsync, which writes a trace line and
 * then runs the blocking GetData on a thread-pool task. GetData logs any failure, with password
 * fields masked by ParamsForLog, and rethrows it. Some methods instead block the caller, turn
 * failures into callback results, or download raw streams outside that helper.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DAL.Model {
    /// <summary>
    /// Holds the identity returned by login and issues every API call for it; the methods in this
    /// class never read the instance fields themselves.
    /// </summary>
    public class Admin {

        /// <summary>
        /// A single KnightRaceRequest is shared by every Admin instance and by the static
        /// LoginAsync, so all calls in this class go through the same object.
        /// </summary>
        private static readonly KnightRaceRequest Request = new KnightRaceRequest();

        /// <summary>
        /// Keys whose values ParamsForLog replaces with "***"; they must stay equal to the keys
        /// ChangePassword sends, or those passwords would reach the trace and error logs in plain
        /// text.
        /// </summary>
        private static readonly string[] SecretParamKeys = { "oldpassword", "newpassword" };

        public int userId;
        public string userName;
        /// <summary>
        /// raceid and raceName can be set only from inside this assembly, so callers elsewhere can
        /// read them but not change them.
        /// </summary>
        public int raceid { get; internal set; }
        public string raceName { get; internal set; }
        public string realName;
        public string token;
        public decimal maxDiscount;

        /// <summary>
        /// 登录 获得实例
        /// </summary>
        public static Task<Admin> LoginAsync(string username, string password) {
            // Runs the blocking Request.Login on a thread-pool task, so login errors surface only
            // when the task is awaited; it bypasses GetData, so nothing is logged here and the
            // password never passes through ParamsForLog.
            return Task.Factory.StartNew(() => Request.Login(username, password));
        }

        public Task<MemberpayResult> MemberpayAsync(string orderNo, string authCode, decimal totalAmount) {
            // order_details is sent as an empty string, and body carries a fixed label for the
            // cashier order; the authCode is passed through unchanged.
            var param = new Dictionary<string, string>() {
                {"out_trade_no", orderNo},
                {"total_amount", totalAmount.ToString()},
                {"auth_code", authCode},
                {"body", "骑士收银支付订单"},
                {"order_details", ""},
            };
            return GetDataAsync<MemberpayResult>("PayOrder_RaceMember", param);
        }
        /// <summary>
        /// Differs from the member and Tenpay calls: the fixed label goes in subject rather than
        /// body, and goodsDetail is serialized to one JSON string under goods_detail.
        /// </summary>
        public Task<AlipayResult> AlipayAsync(string orderNo, string authCode, decimal totalAmount, AlipayGoodsDetail[] goodsDetail) {
            var param = new Dictionary<string, string>() {
                {"subject", "骑士收银支付订单"},
                {"out_trade_no", orderNo},
                {"total_amount", totalAmount.ToString()},
                {"auth_code", authCode},
                {"body", ""},
                {"goods_detail", JsonConvert.SerializeObject(goodsDetail)},
                {"order_details", ""},
            };
            return GetDataAsync<AlipayResult>("PayOrder_Alipay", param);
        }
        /// <summary>
        /// Returns an AlipayResult even though it calls PayOrder_Tenpay; the parameter keys match
        /// MemberpayAsync, not the ordercode/value form used by PayOrder_Tenpay further down.
        /// </summary>
        public Task<AlipayResult> TenpayAsync(string orderNo, string authCode, decimal totalAmount) {
            var param = new Dictionary<string, string>() {
                {"out_trade_no", orderNo},
                {"total_amount", totalAmount.ToString()},
                {"auth_code", authCode},
                {"body", "骑士收银支付订单"},
                {"order_details", ""},
            };
            return GetDataAsync<AlipayResult>("PayOrder_Tenpay", param);
        }

        /// <summary>
        /// Verifies and queries send the same single code parameter and parse the same result type;
        /// only the method name differs.
        /// </summary>
        public Task<CallDataResult<ThirdPlantformReceipts>> UnifiedVerifyReceipt_DianPing(string code) {
            var param = new Dictionary<string, string>() {
                {"code", code},
            };
            return GetDataAsync<CallDataResult<ThirdPlantformReceipts>>("UnifiedVerifyReceipt_DianPing", param);
        }
        public Task<CallDataResult<ThirdPlantformReceipts>> QueryReceiptInfo_DianPing(string code) {
            var param = new Dictionary<string, string>() {
                {"code", code},
            };
            return GetDataAsync<CallDataResult<ThirdPlantformReceipts>>("QueryReceiptInfo_DianPing", param);
        }


        /// <summary>
        /// Resolves to a plain true/false: status above zero means refunded, and every failure
        /// other than the one refund-value case becomes false rather than an exception.
        /// </summary>
        public Task<bool> RefundOrder(string trade_no, decimal refund_amount, string refund_reason) {
            var param = new Dictionary<string, string>() {
                {"trade_no", trade_no},
                {"refund_amount", refund_amount.ToString()},
                {"refund_reason", refund_reason},
            };
            return Task.Factory.StartNew(() => {
                try {
                    // GetData logs any exception before rethrowing, so even the refund-value case
                    // that counts as success below still appears in the error log.
                    var value = GetData<RefundResult>("FacePayOrderOrderRefund", param);
                    return value.status > 0;
                } catch (KnightRefundValueErrorException e) {
                    // Counts as success when the server reports the order as already fully
                    // refunded for this exact amount: requesting 100 with total_amount 100 and
                    // refundable_amount 0 returns true, while refundable_amount 30 returns false.
                    return e.total_amount == refund_amount && e.refundable_amount == 0;
                } catch (Exception) {
                    return false;
                }
            });
        }

        #region Api方法
        /// <summary>
        /// 添加订单备注
        /// </summary>
        public OrderRemarkResult OrderRemarkCommit(string ordercode, string mobile, string remark) {
            // Runs synchronously on the caller's thread and skips the start-of-request trace;
            // server errors are thrown rather than returned.
            var param = new Dictionary<string, string>() {
                {"ordercode", ordercode},
                {"mobile", mobile},
                {"remark", remark},
            };
            var value = GetData<CallDataResult<OrderRemarkResult>>("OrderRemarkCommit", param);
            // Only the data part is returned, so the call's status and message are lost to the
            // caller; a missing data value comes back as null.
            return value.data;
        }

        /// <summary>
        /// 次卡 锁定
        /// </summary>
        public Task<CallResult> TimesUsed_Lock(string ordercode, Times_Used[] data) {
            // All three times-card calls address the order by ordercode; only the lock call also
            // carries the card entries, as one JSON array string under datas.
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode},
                {"datas", JsonConvert.SerializeObject(data)},
            };
            return GetDataAsync<CallResult>("TimesUsed_Lock", param);
        }
        /// <summary>
        /// 次卡 解锁
        /// </summary>
        public Task<CallResult> TimesUsed_Unlock(string ordercode) {
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode},
            };
            return GetDataAsync<CallResult>("TimesUsed_Unlock", param);
        }
        /// <summary>
        /// 次卡 验证
        /// </summary>
        public Task<CallResult> TimesUsed_Validate(string ordercode) {
            var param = new Dictionary<string, string> {
                {"ordercode",ordercode},
            };
            return GetDataAsync<CallResult>("TimesUsed_Validate", param);
        }

        /// <summary>
        /// 审批折扣
        /// </summary>
        public Task<CallDataResult<int>> DiscountApply(object projects) {
            // projects may be any object; it is sent as a single JSON string, and the result data
            // is an int.
            var param = new Dictionary<string, string> {
                {"projects", JsonConvert.SerializeObject(projects)},
            };
            return GetDataAsync<CallDataResult<int>>("DiscountApply", param);
        }
        /// <summary>
        /// 查询审核状态
        /// </summary>
        public Task<CallDataResult<int>> DiscountQuery(int id) {
            var param = new Dictionary<string, string> {
                {"id",id.ToString()},
            };
            return GetDataAsync<CallDataResult<int>>("DiscountQuery", param);
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        public Task<CallResult> ChangePassword(string oldpassword, string newpassword) {
            // These two keys are the ones listed in SecretParamKeys, so the trace and error logs
            // show "***" in place of either password.
            var param = new Dictionary<string, string> {
                {"oldpassword", oldpassword},
                {"newpassword", newpassword},
            };
            return GetDataAsync<CallResult>("ChangePassword", param);
        }
        /// <summary>
        /// 修改马卡骑乘状态
        /// </summary>
        public Task<CallResult> UpdateHorseRidingStatusAsync(int horseId, int status) {
            // The server names are horseid and ridingStatus; renaming either changes the request
            // sent.
            var param = new Dictionary<string, string> {
                {"horseid", horseId.ToString()},
                {"ridingStatus", status.ToString()},
            };
            return GetDataAsync<CallResult>("UpdateHorseRidingStatus", param);
        }
        /// <summary>
        /// 商家提现列表
        /// </summary>
        public async void WithDrawCashListAsync(int pageIndex, int pageSize, Action<CallMulDataResult<PresentApplicationResult>> callback, Action unlogin) {
            // async void: the caller cannot await this, and every outcome arrives through a
            // callback instead.
            try {
                var param = new Dictionary<string, string> {
                    {"page",pageIndex.ToString()},
                    {"pageSize",pageSize.ToString()},
                };
                var data = await GetDataAsync<CallMulDataResult<PresentApplicationResult>>("WithDrawCashList", param);
                // An exception thrown by the callback itself is caught by the general handler
                // below, so the callback can be called a second time with status -1.
                if (callback != null) callback.Invoke(data);
            } catch (KnightNotLoginException) {
                // A not-logged-in error goes only to unlogin, and callback is not called; with a
                // null unlogin the error is silently dropped.
                if (unlogin != null) unlogin.Invoke();
            } catch (Exception e) {
                // Any other failure is turned into a result with status -1 and the exception
                // message, so the callback always receives a value.
                if (callback != null)
                    callback.Invoke(new CallMulDataResult<PresentApplicationResult> { status = -1, message = e.Message });
            }
        }
        /// <summary>
        /// 获取商家分账户信息
        /// </summary>
        public async void GetRaceBalanceAysnc(Action<decimal?> callback) {
            try {
                // Calls KnightRequest directly rather than the shared Request, so neither the
                // trace line nor the error logging of GetData applies.
                var raceinfo = await Task.Factory.StartNew(() => KnightRequest.GetData<CallDataResult<RaceInfoResult>>("GetRaceInfo", null));
                // A missing data object throws here and is caught below, so the callback then gets
                // null just as for a failed request.
                if (callback != null) callback.Invoke(raceinfo.data.balance);
            } catch (Exception) {
                if (callback != null) callback.Invoke(null);
            }
        }
        /// <summary>
        /// 申请提现
        /// </summary>
        public async void WithDrawCashCommitAsync(decimal value, string remark, Action<CallResult> callback, Action unlogin) {
            // Follows the same callback pattern as WithDrawCashListAsync: unlogin on a
            // not-logged-in error, status -1 with the message on any other failure.
            try {
                var param = new Dictionary<string, string> {
                    {"value",value.ToString()},
                    {"remark",remark },
                };
                var data = await GetDataAsync<CallResult>("WithDrawCashCommit", param);
                if (callback != null) callback.Invoke(data);
            } catch (KnightNotLoginException) {
                if (unlogin != null) unlogin.Invoke();
            } catch (Exception e) {
                if (callback != null)
                    callback.Invoke(new CallResult { status = -1, message = e.Message });
            }
        }

        #region 活动照片管理
        /// <summary>
        /// Page fields are always sent; each time bound is added only when given, formatted to the
        /// minute, so leaving one out sends no key at all rather than an empty value.
        /// </summary>
        public Task<CallMulDataResult<Activity_Albums>> ActivityImageList(DateTime? startTime, DateTime? endTime, int pageIndex, int pageSize) {
            var param = new Dictionary<string, string> {
                {"pageIndex",pageIndex.ToString()},
                {"pageSize",pageSize.ToString()},
            };
            if (startTime != null) param.Add("startTime", startTime.Value.ToString("yyyy-MM-dd HH:mm"));
            if (endTime != null) param.Add("endTime", endTime.Value.ToString("yyyy-MM-dd HH:mm"));
            return GetDataAsync<CallMulDataResult<Activity_Albums>>("ActivityImageList", param);
        }

        /// <summary>
        /// ids are joined with commas, so {3, 7, 9} is sent as "3,7,9" and an empty array as an
        /// empty string; a null array makes string.Join throw before any request is made.
        /// </summary>
        public Task<CallDataResult<int>> DeleteActivityImage(int[] ids) {
            var param = new Dictionary<string, string> {
                {"ids",string.Join(",",ids)},
            };
            return GetDataAsync<CallDataResult<int>>("DeleteActivityImage", param);
        }

        #endregion
        
        /// <summary>
        /// The keyword goes under keywords and the page index under page; the dates are sent
        /// without a time part.
        /// </summary>
        public async void GetTravelItinerariesAsync(DateTime startDate, DateTime endDate, int status, int travelType, string keyword, int pageIndex, int pageSize, Action<CallMulDataResult<TravelItineraryResult>> callback, Action unlogin) {
            try {
                var param = new Dictionary<string, string> {
                    {"startDate", startDate.ToString("yyyy-MM-dd")},
                    {"endDate", endDate.ToString("yyyy-MM-dd")},
                    {"status", status.ToString()},
                    {"travelType", travelType.ToString()},
                    {"keywords", keyword},
                    {"page", pageIndex.ToString()},
                    {"pageSize", pageSize.ToString()},
                };
                var listresult = await GetDataAsync<CallMulDataResult<TravelItineraryResult>>("GetTravelItineraries", param);
                if (callback != null) callback.Invoke(listresult);
            } catch (KnightNotLoginException) {
                if (unlogin != null) unlogin.Invoke();
            } catch (Exception e) {
                if (callback != null) callback.Invoke(new CallMulDataResult<TravelItineraryResult> { status = -1, message = e.Message });
            }
        }

        public async Task<CallMulDataResult<CourseBookItemResult>> GetCourseBookListAsync(DateTime? startDate, DateTime? endDate, int status, string keyword, int pageIndex, Action unlogin) {
            try {
                // A null start or end date puts a null value under its key, so the key is still
                // present in the dictionary.
                var param = new Dictionary<string, string> {
                    {"startDate", startDate?.ToString("yyyy-MM-dd")},
                    {"endDate", endDate?.ToString("yyyy-MM-dd")},
                    {"status", status.ToString()},
                    {"keywords", keyword},
                    {"pageIndex", pageIndex.ToString()},
                };
                // Only the not-logged-in case is handled: it calls unlogin and yields null, while
                // any other error faults the returned task.
                return await GetDataAsync<CallMulDataResult<CourseBookItemResult>>("GetCourseBookList", param);
            } catch (KnightNotLoginException) {
                if (unlogin != null) unlogin.Invoke();
                return null;
            }
        }

        /// <summary>
        /// Uses the same GetCourseBookList method as the date-filtered list, filtered by order code
        /// alone.
        /// </summary>
        public async Task<CallMulDataResult<CourseBookItemResult>> GetCourseBookListByOrderAsync(string ordercode, Action unlogin) {
            try {
                var param = new Dictionary<string, string> {
                    {"ordercode", ordercode}
                };
                return await GetDataAsync<CallMulDataResult<CourseBookItemResult>>("GetCourseBookList", param);
            } catch (KnightNotLoginException) {
                if (unlogin != null) unlogin.Invoke();
                return null;
            }
        }
        /// <summary>
        /// Same request as GetCourseBookListByOrderAsync but with no not-logged-in handling, so
        /// that error faults the task.
        /// </summary>
        public async Task<CallMulDataResult<CourseBookItemResult>> GetOrderCourseBookListAsync(string ordercode) {
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode}
            };
            return await GetDataAsync<CallMulDataResult<CourseBookItemResult>>("GetCourseBookList", param);
        }
        public Task<SimpleResult> CourseComplateAsync(string bookcode) {
            var param = new Dictionary<string, string> {
                {"bookcode",bookcode},
            };
            return GetDataAsync<SimpleResult>("CourseComplate", param);
        }
        /// <summary>
        /// Refunds a single booking by bookcode; CoursesRefundAsync below refunds several for one
        /// order.
        /// </summary>
        public Task<OrderRefundResult> CourseRefundAsync(string bookcode) {
            var param = new Dictionary<string, string> {    
                {"bookcode",bookcode},
            };
            return GetDataAsync<OrderRefundResult>("CourseRefund", param);
        }

        /// <summary>
        /// bookcodes is passed on as one string, exactly as the caller built it.
        /// </summary>
        public Task<OrderRefundResult> CoursesRefundAsync(string ordercode, string bookcodes) {
            var param = new Dictionary<string, string> {
                {"ordercode",ordercode},{"bookcodes",bookcodes},
            };
            return GetDataAsync<OrderRefundResult>("CoursesRefund", param);
        }

        public Task<SimpleResult> CourseNullifyAsync(string bookcode) {
            var param = new Dictionary<string, string> {
                {"bookcode",bookcode},
            };
            return GetDataAsync<SimpleResult>("CourseNullify", param);
        }

        /// <summary>
        /// orderTypes goes out as a caller-built string, while paymentStatus and the page fields
        /// are converted from ints.
        /// </summary>
        public Task<CallMulDataResult<OrderInfoResult>> GetOrderListAsync(DateTime startDate, DateTime endDate, string orderTypes, int paymentStatus, string keywords, int pageIndex, int pageSize) {
            var param = new Dictionary<string, string> {
                {"startDate", startDate.ToString("yyyy-MM-dd")},
                {"endDate", endDate.ToString("yyyy-MM-dd")},
                {"orderTypes", orderTypes},
                {"paymentStatus", paymentStatus.ToString()},
                {"keywords", keywords},
                {"page", pageIndex.ToString()},
                {"pageSize", pageSize.ToString()},
            };
            return GetDataAsync<CallMulDataResult<OrderInfoResult>>("GetOrderList", param);
        }
        public Task<CallDataResult<TravelDetailResult>> GetTravelDetailAsync(int travelId) {
            var param = new Dictionary<string, string> {
                {"travelid", travelId.ToString()},
            };
            return GetDataAsync<CallDataResult<TravelDetailResult>>("GetTravelItineraryDetail", param);
        }
        /// <summary>
        /// Sends orderId to GetOrderDetail but parses the reply into the same TravelDetailResult
        /// type as the travel detail call.
        /// </summary>
        public Task<CallDataResult<TravelDetailResult>> GetOrderDetailAsync(int orderId) {
            var param = new Dictionary<string, string> {
                {"orderId", orderId.ToString()},
            };
            return GetDataAsync<CallDataResult<TravelDetailResult>>("GetOrderDetail", param);
        }
        /// <summary>
        /// Completing a travel returns an array of payment results in data rather than a single
        /// one.
        /// </summary>
        public Task<CallDataResult<OrderPaymentResult[]>> TravelComplateAsync(int travelId) {
            var param = new Dictionary<string, string> {
                {"travelid", travelId.ToString()},
            };
            return GetDataAsync<CallDataResult<OrderPaymentResult[]>>("Travel_Complate", param);
        }

        public Task<OrderRefundResult> OrderRefundAsync(string ordercode, string remark) {
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode},
                {"remark", remark},
            };
            return GetDataAsync<OrderRefundResult>("OrderRefund", param);
        }

        /// <summary>
        /// Uses the orderid key and returns the same OrderRefundResult type as OrderRefundAsync.
        /// </summary>
        public Task<OrderRefundResult> OrderCheckRefund(int orderId) {
            var param = new Dictionary<string, string> {
                {"orderid", orderId.ToString()},
            };
            return GetDataAsync<OrderRefundResult>("Order_CheckRefund", param);
        }

        public Task<CallMulDataResult<RaceRechargeProjectsResult>> Race_BalanceRecharge() {
            // A null dictionary takes the no-parameters branch of the trace log.
            return GetDataAsync<CallMulDataResult<RaceRechargeProjectsResult>>("Race_BalanceRecharge", null);
        }
        /// <summary>
        /// 获取马场账户余额
        /// </summary>
        public Task<CallDataResult<decimal>> GetRacebalance(int userId) {
            // Sends the userId argument, which hides the instance field of the same name; the
            // logged-in admin's userId is not used.
            var param = new Dictionary<string, string> {
                {"userId",userId.ToString() },
            };
            return GetDataAsync<CallDataResult<decimal>>("GetRacebalance", param);
        }
        /// <summary>
        /// 创建订单
        /// </summary>
        public CreateOrderResult CreateOrder(int userid, OrderType orderType, object orderInfo) {
            // The enum is sent by its numeric value and orderInfo as one JSON string; the call
            // blocks the caller thread.
            var param = new Dictionary<string, string> {
                {"userid", userid.ToString()},
                {"orderType", ((int)orderType).ToString()},
                {"orderInfo", JsonConvert.SerializeObject(orderInfo)},
            };
            // The method name carries a ../OrderInfo/ prefix, unlike most calls here, which pass a
            // bare name; the four order calls from here to PayOrder_Alipay share it.
            return GetData<CreateOrderResult>("../OrderInfo/CreateOrder", param);
        }
        public CallDataResult<OrderPaymentResult> CashPayout(int orderId) {
            var param = new Dictionary<string, string> {
                {"orderid", orderId.ToString()},
            };
            return GetData<CallDataResult<OrderPaymentResult>>("../OrderInfo/CashPayout", param);
        }

        /// <summary>
        /// Synchronous counterpart with ordercode, auth_code and value keys; it is a separate
        /// request from TenpayAsync, which uses out_trade_no and total_amount.
        /// </summary>
        public AlipayResult PayOrder_Tenpay(string ordercode, string auth_code, decimal value) {
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode},
                {"auth_code", auth_code},
                {"value", value.ToString()},
            };
            return GetData<AlipayResult>("../OrderInfo/PayOrder_Tenpay", param);
        }
        public AlipayResult PayOrder_Alipay(string ordercode, string auth_code, decimal value) {
            var param = new Dictionary<string, string> {
                {"ordercode", ordercode},
                {"auth_code", auth_code},
                {"value", value.ToString()},
            };
            return GetData<AlipayResult>("../OrderInfo/PayOrder_Alipay", param);
        }

        /// <summary>
        /// 计划更新
        /// </summary>
        public Task<CallResult> EditWorkPlan(int id, DateTime appointDate, string mobile, string coach, string horse, string remark) {
            // appointDate is formatted to the minute; the text fields are passed through as given,
            // nulls included.
            var param = new Dictionary<string, string> {
                {"id", id.ToString()},
                {"appointDate", appointDate.ToString("yyyy-MM-dd HH:mm")},
                {"mobile", mobile},
                {"coach", coach},
                {"horse", horse},
                {"remark", remark},
            };
            return GetDataAsync<CallResult>("EditWorkPlan", param);
        }
        /// <summary>
        /// 计划列表
        /// </summary>
        public Task<CallMulDataResult<RaceWorkPlanResult>> GetWorkPlan(DateTime date) {
            var param = new Dictionary<string, string> {
                {"date", date.ToString("yyyy-MM-dd")},
            };
            return GetDataAsync<CallMulDataResult<RaceWorkPlanResult>>("GetWorkPlan", param);
        }
        public Task<Stream> WorkPlanWord(DateTime date) {
            var param = new Dictionary<string, string> {
                {"date", date.ToString("yyyy-MM-dd")},
            };
            // Downloads through Request.DownloadFile on a thread-pool task instead of GetData, so
            // it has no CallResult wrapper and no logging here.
            return Task.Factory.StartNew(() => Request.DownloadFile("WorkPlanWord", param));
        }

        /// <summary>
        /// 当日余额
        /// </summary>
        public CallResult DialyBalanceMessage(Guid id) {
            var param = new Dictionary<string, string> {
                {"id", id.ToString()},
            };
            // Parses the reply as AlipayResult and hands it back typed as CallResult, which the
            // where-constraint on GetData allows.
            return GetData<AlipayResult>("DialyBalanceMessage", param);
        }

        /// <summary>
        /// Writes the start trace on the calling thread, then runs GetData on a thread-pool task,
        /// so request errors fault the returned task instead of throwing here.
        /// </summary>
        private Task<T> GetDataAsync<T>(string method, Dictionary<string, string> param) where T : CallResult {
            // A null dictionary is logged as having no parameters; an empty one goes through
            // ParamsForLog and shows as {}.
            if (param != null) {
                NLog.LogManager.GetCurrentClassLogger().Trace("开始请求:" + method + "," + ParamsForLog(param));
            } else {
                NLog.LogManager.GetCurrentClassLogger().Trace("开始请求:" + method + ",无参数");
            }

            return Task.Factory.StartNew(() => GetData<T>(method, param));
        }

        /// <summary>
        /// Single wrapper around Request.GetData: it logs the method, message and masked
        /// parameters, then rethrows with throw; so callers still see the original exception and
        /// stack.
        /// </summary>
        private T GetData<T>(string method, Dictionary<string, string> param) where T : CallResult {
            try {
                return Request.GetData<T>(method, param);
            } catch (Exception e) {
                NLog.LogManager.GetCurrentClassLogger().Error(e, string.Format("GetData[{0}]异常：{1}\r\n参数：{2}", method, e.Message, ParamsForLog(param)));
                throw;
            }
        }

        private static string ParamsForLog(Dictionary<string, string> param) {
            // A null dictionary serializes to the JSON text null, so the error log still has a
            // value to show.
            if (param == null) return JsonConvert.SerializeObject(param);
            // Masking works on a copy, so the dictionary actually sent keeps the real values.
            var logParam = new Dictionary<string, string>(param);
            foreach (var key in SecretParamKeys) {
                // Only keys already present are replaced; no masked entries are added to
                // dictionaries that lack them.
                if (logParam.ContainsKey(key)) logParam[key] = "***";
            }
            return JsonConvert.SerializeObject(logParam);
        }
        #endregion

        #region 图片 & 文件 上传下载
        /// <summary>
        /// 上传
        /// </summary>
        public void Upload(
            string filePath,
            System.Net.UploadProgressChangedEventHandler progressChanged,
            Action<CallResult> complete) {
            // A failed or cancelled upload has no e.Result; it completes with status -1. Otherwise
            // the completed body is decoded as UTF-8 JSON into a CallResult.
            Request.UploadFile("UploadActivityImage", filePath, progressChanged, (sender, e) => {
                if (e.Error != null || e.Cancelled) {
                    complete(new CallResult { status = -1, message = e.Error?.Message });
                    return;
                }
                string value = System.Text.Encoding.UTF8.GetString(e.Result);
                complete(JsonConvert.DeserializeObject<CallResult>(value));
            });
        }
        #endregion

        /// <summary>
        /// 获取用户列表
        /// </summary>
        public async Task<CallMulDataResult<UserInfoModel>> GetUsers(string mobile = null, int searchType = 1, int pageIndex = 1, int pageSize = 20) {
            // With the defaults this asks for the first page of 20 with searchType 1; a null
            // mobile is sent as a null value under its key.
            var param = new Dictionary<string, string> {
                {"mobile",mobile },
                {"pageIndex",pageIndex.ToString() },
                {"pageSize",pageSize.ToString() },
                {"searchType",searchType.ToString() },
            };
            return await GetDataAsync<CallMulDataResult<UserInfoModel>>("QueryRaceUsers", param);
        }

        public async Task<CallDataResult<UserInfoDetail>> GetUserInfoAsync(int userid) {
            var param = new Dictionary<string, string> {
                {"userid",userid.ToString()},
            };
            // Requests the GetUserInfo2 method by that exact name.
            return await GetDataAsync<CallDataResult<UserInfoDetail>>("GetUserInfo2", param);
        }

        public async Task<CallDataResult<StudentInfo>> GetStudentInfoAsync(int studentid) {
            var param = new Dictionary<string, string> {
                {"studentid",studentid.ToString()},
            };
            return await GetDataAsync<CallDataResult<StudentInfo>>("GetStudentInfo", param);
        }

        /// <summary>
        /// 注册账户
        /// </summary>
        public CallResult AddRaceUser(string mobile) {
            // Runs synchronously on the caller's thread.
            var param = new Dictionary<string, string>() { {"mobile", mobile}, };
            try {
                return GetData<CallResult>("AddRaceUser", param);
            } catch (Exception e) {
                // GetData has already logged this failure with its parameters, so it is logged a
                // second time here with only the method name before being thrown again.
                NLog.LogManager.GetCurrentClassLogger().Error(e, string.Format("GetDataAsync[{0}]异常：{1}", "AddRaceUser", e.Message));
                throw e;
            }
        }
        /// <summary>
        /// 查询账户余额
        /// </summary>
        public Task<CallDataResult<RaceUserResult>> QueryRaceUser(int userId) {
            var param = new Dictionary<string, string> {
                {"userId",userId.ToString() },
            };
            return GetDataAsync<CallDataResult<RaceUserResult>>("QueryRaceUser", param);
        }
        /// <summary>
        /// 修改OA中联系人名称
        /// </summary>
        public Task<CallResult> UpdateUserRealName(int id, string name) {
            var param = new Dictionary<string, string>() { {"id",id.ToString()},{"name",name} };
            return GetDataAsync<CallResult>("UpdateUserRealName", param);
        }

        /// <summary>
        /// 日结统计
        /// </summary>
        public CallResult DailyBalance(DateTime? date = null) {
            // With no date the key is still sent, holding an empty string.
            var param = new Dictionary<string, string> {
                {"date",date==null?string.Empty: Convert.ToDateTime(date).ToString("yyyy-MM-dd") },
            };
            return GetData<CallResult>("DailyBalance", param);
        }

        /// <summary>
        /// mode is passed through as a number; like WorkPlanWord, the file comes back as a raw
        /// stream with no logging here.
        /// </summary>
        public Task<Stream> AccountExcel(DateTime date, int mode) {
            var param = new Dictionary<string, string> {
                {"date",date.ToString("yyyy-MM-dd")},
                {"mode",mode.ToString()},
            };
            return Task.Factory.StartNew(() => Request.DownloadFile("AccountExcel", param));
        }
        /// <summary>
        /// 获取账目统计
        /// </summary>
        public Task<CallDataResult<AccountInfo>> AccountInfo(string dateModel, DateTime? startDate = null) {
            // Builds a half-open range from start up to, but not including, end: in day mode the
            // start is midnight of the given day, or today when none is given, and end is one day
            // later.
            DateTime start, end;
            if (dateModel == "day") {
                start = (startDate == null ? DateTime.Now : Convert.ToDateTime(startDate)).Date;
                end = start.AddDays(1);
            } else {
                // In any other mode the date is cut to its year and month and parsed back, which
                // gives midnight on the first of that month, and end is the first of the next
                // month.
                start = Convert.ToDateTime((startDate == null ? DateTime.Now : Convert.ToDateTime(startDate)).ToString("yyyy-MM"));
                end = start.AddMonths(1);
            }
            var param = new Dictionary<string, string> {
                {"startDate",start.ToString("yyyy-MM-dd")},
                {"endDate",end.ToString("yyyy-MM-dd")},
            };
            return GetDataAsync<CallDataResult<AccountInfo>>("AccountInfo", param);
        }

        public Task<CallDataResult<AccountDataResult>> AccountInfo_New(DateTime startDate, DateTime endDate) {
            var param = new Dictionary<string, string> {
                {"startDate",startDate.ToString("yyyy-MM-dd")},
                {"endDate",endDate.ToString("yyyy-MM-dd")},
            };
            return GetDataAsync<CallDataResult<AccountDataResult>>("AccountInfo_New", param);
        }

        public Task<CallDataResult<AccountDataDetailListResult>> AccountInfoDetailList(DateTime startDate, DateTime endDate) {
            var param = new Dictionary<string, string> {
                {"startDate",startDate.ToString("yyyy-MM-dd")},
                {"endDate",endDate.ToString("yyyy-MM-dd")},
            };
            return GetDataAsync<CallDataResult<AccountDataDetailListResult>>("AccountInfoDetailList", param);
        }

        public Task<CallDataResult<MonthKPIInfo>> GetMonthKPI(DateTime? date = null) {
            DateTime start;
            // Cuts the given date, or now, to the first day of its month, so any day within a
            // month sends that month's first day.
            var paramDate = date == null ? DateTime.Now : Convert.ToDateTime(date);
            paramDate = Convert.ToDateTime(paramDate.ToString("yyyy-MM"));
            start = paramDate.Date;
            var param = new Dictionary<string, string> {
                {"date",start.ToString("yyyy-MM-dd")},
            };
            return GetDataAsync<CallDataResult<MonthKPIInfo>>("GetMonthKPI", param);
        }

        /// <summary>
        /// Synchronous, with no start trace; the value is sent as the decimal's string form.
        /// </summary>
        public CallResult UpdateMonthKPI(decimal value) {
            var param = new Dictionary<string, string> {
                {"value",value.ToString()},
            };
            return GetData<CallResult>("UpdateMonthKPI", param);
        }

        /// <summary>
        /// 获取用户马匹列表
        /// </summary>
        public Task<CallMulDataResult<UserHorseResult>> User_HorseList(int userId) {
            var param = new Dictionary<string, string> {
                {"userid",userId.ToString()},
            };
            return GetDataAsync<CallMulDataResult<UserHorseResult>>("User_HorseList", param);
        }

        #region 数据统计API

        /// <summary>
        /// 主页数据
        /// </summary>
        public Task<CallDataResult<MainInfoResult>> GetMainDetails() {
            // Passes an empty dictionary rather than null, so the trace line shows {} instead of
            // the no-parameters text.
            return GetDataAsync<CallDataResult<MainInfoResult>>("GetMainDetails", new Dictionary<string, string>());
        }

        /// <summary>
        /// 今日教练排课情况
        /// </summary>
        public Task<CallMulDataResult<TodayCoachScheduleResult>> TodayCoachSchedule() {
            return GetDataAsync<CallMulDataResult<TodayCoachScheduleResult>>("TodayCoachSchedule", new Dictionary<string, string>());
        }

        /// <summary>
        /// 本月每日课程统计
        /// </summary>
        public Task<CallMulDataResult<MonthCourseScheduleResult>> MonthCourseSchedule(DateTime date) {
            return GetDataAsync<CallMulDataResult<MonthCourseScheduleResult>>("MonthCourseSchedule", new Dictionary<string, string> {
                {"date",date.ToString("yyyy-MM-dd") }
            });
        }

        /// <summary>
        /// 每日教练课程统计
        /// </summary>
        public Task<CallMulDataResult<DailyCoachBooksResult>> DailyCoachBooks(DateTime date) {
            return GetDataAsync<CallMulDataResult<DailyCoachBooksResult>>("DailyCoachBooks", new Dictionary<string, string> {
                {"date",date.ToString("yyyy-MM-dd") }
            });
        }
        /// <summary>
        /// 授权码
        /// </summary>
        public Task<CallDataResult<AuthorCodeResult>> GetAuthorCode() {
            return GetDataAsync<CallDataResult<AuthorCodeResult>>("GetAuthorCode", new Dictionary<string, string>());
        }
        #endregion
    }
}
