using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>Members and stored value, face-to-face pay, Dianping vouchers, order remarks, the staff password.</summary>
    public partial class RaceApi
    {
        Member MemberOf(Req r, string key)
        {
            return store.members.FirstOrDefault(p => p.id == r.Int(key));
        }

        object MemberDetail(Member m)
        {
            return new { m.id, m.mobile, m.linkphone, m.nickname, m.nickname2, m.headurl, User_VIP = m.UserVip == null ? new JObject[0] : new[] { m.UserVip } };
        }

        /// <summary>Alipay/WeChat by the customer's pay code (digits only).</summary>
        object FacePay(Req r, int payId, string timeFormat)
        {
            var code = r["auth_code"] ?? "";
            var amount = r.Dec("total_amount");
            if (code.Length == 0 || !code.All(char.IsDigit)) return Server.Fail(-1, "付款码无效");
            if (amount <= 0) return Server.Fail(-1, "支付金额错误");
            var t = store.NewTrade(payId, r["out_trade_no"], amount);
            return new { status = 1, t.trade_no, gmtPayment = t.time.ToString(timeFormat) };
        }

        void AddMembers()
        {
            Add("QueryRaceUsers", r =>
            {
                var list = store.members.Where(m => string.IsNullOrEmpty(r["mobile"]) || m.mobile.Contains(r["mobile"])).ToList();
                return new { status = 1, totalCount = list.Count, datas = Server.Page(list.Select(m => MemberDetail(m)), r.Int("pageIndex", 1), r.Int("pageSize", 20)) };
            });
            Add("AddRaceUser", r =>
            {
                var mobile = r["mobile"] ?? "";
                if (mobile.Length != 11 || !mobile.All(char.IsDigit)) return Server.Fail(-1, "手机号格式错误");
                if (store.members.Any(m => m.mobile == mobile)) return Server.Fail(-1, "该手机号已是会员");
                var id = store.members.Max(m => m.id) + 1;
                store.members.Add(new Member { id = id, mobile = mobile, linkphone = mobile, nickname = mobile, nickname2 = "", headurl = "", code = "8000" + id });
                return new { status = 1, message = "注册成功" };
            });
            Add("GetUserInfo2", r =>
            {
                var m = MemberOf(r, "userid");
                return m == null ? Server.Fail(-1, "用户不存在") : new { status = 1, message = "", data = MemberDetail(m) };
            });
            Add("User_HorseList", r => new { status = 1, datas = store.userHorses.Where(h => (int)h["userid"] == r.Int("userid")) });
            Add("GetRacebalance", r =>
            {
                var m = MemberOf(r, "userId");
                return m == null ? Server.Fail(-1, "用户不存在") : new { status = 1, data = m.balance };
            });
            Add("Race_BalanceRecharge", r => new { status = 1, datas = store.rechargeProjects });

            Add("PayOrder_Alipay", r => FacePay(r, 4, "yyyy-MM-dd HH:mm:ss"));
            Add("PayOrder_Tenpay", r => FacePay(r, 8, "yyyyMMddHHmmss"));

            Add("QueryReceiptInfo_DianPing", r =>
            {
                var v = store.receipts.FirstOrDefault(p => (string)p["code"] == r["code"]);
                if (v == null) return Server.Fail(-1, "券码不存在");
                return new { status = v["receipTime"] == null ? 1 : 204, data = v };
            });
            Add("UnifiedVerifyReceipt_DianPing", r =>
            {
                var v = store.receipts.FirstOrDefault(p => (string)p["code"] == r["code"]);
                if (v == null) return Server.Fail(-1, "券码不存在");
                if (v["receipTime"] != null) return Server.Fail(-1, "该券已核销");
                v["receipTime"] = DateTime.Now;
                v["operatorname"] = r.Staff.realName;
                return new { status = 1, message = "核销成功", data = v };
            });

            Add("OrderRemarkCommit", r =>
            {
                if (string.IsNullOrEmpty(r["ordercode"]) || string.IsNullOrEmpty(r["remark"])) return Server.Fail(-1, "备注不能为空");
                var remark = JObject.FromObject(new { id = Guid.NewGuid(), ordercode = r["ordercode"], mobile = r["mobile"], remark = r["remark"], create_on = DateTime.Now, creator = r.Staff.realName, create_by = r.Staff.id });
                store.remarks.Add(remark);
                return new { status = 1, data = remark };
            });

            Add("ChangePassword", r =>
            {
                if (r["oldpassword"] != r.Staff.password) return Server.Fail(-1, "原密码错误");
                if (string.IsNullOrEmpty(r["newpassword"])) return Server.Fail(-1, "新密码不能为空");
                r.Staff.password = r["newpassword"];
                return new { status = 1, message = "密码修改成功" };
            });
        }
    }
}
