/*
 * Declares plain data records: a race lookup with its other pay types, recharge items with
 * separate price and value amounts, a user result pairing one v_Race_UserInfo with attached ones,
 * and a user's horse entry. Every member is an auto-property with no logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DAL.Model
{
    public class RaceInfoResult
    {
        public int id { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public decimal balance { get; set; }
        public OtherPayType[] otherPayTypes { get; set; }
    }
    public class OtherPayType
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class RaceRechargeProjectsResult
    {
        public int id { get; set; }
        public int raceid { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 价值
        /// </summary>
        public decimal value { get; set; }
        public string remark { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string title { get; set; }
    }
    public class RaceUserResult
    {
        /// <summary>
        /// userInfo and each entry of attachments share the same v_Race_UserInfo shape. Neither is
        /// initialised here, so both are null until they are set.
        /// </summary>
        public v_Race_UserInfo userInfo { get; set; }
        /// <summary>
        /// 附属骑友信息
        /// </summary>
        public v_Race_UserInfo[] attachments { get; set; }
    }

    public class UserHorseResult
    {
        public int id { get; set; }
        public int type { get; set; }
        public int horseid { get; set; }
        public string horsename { get; set; }
        public string horsecode { get; set; }
        public string horseheadurl { get; set; }
        public decimal feedbalance { get; set; }
        /// <summary>
        /// 如果是子马则代表认领马的费用
        /// </summary>
        public decimal feed_month_price { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so it reads DateTime.MinValue when the source supplies
        /// no value.
        /// </summary>
        public DateTime next_brand_resettime { get; set; }
    }
}
