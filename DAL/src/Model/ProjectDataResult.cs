/*
 * Groups projects under one member level. ProjectDataResult names the member and lists
 * RaceProjectInfo entries. Each entry is one project on one date, with grade, price and real
 * price, used times, time prices and purchase flags.
 */
using System;
using System.Collections.Generic;

namespace DAL.Model
{
    public class ProjectDataResult
    {
        public Int32 memberid { get; set; }

        public string membername { get; set; }

        public Int32 memberSort { get; set; }

        public string otherRights { get; set; }

        public List<RaceProjectInfo> projects { get; set; }
    }
    public class RaceProjectInfo
    {

        public Int32? grade { get; set; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public Int32 gradeid { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string gradeName { get; set; }

        public v_Times_Used[] usedTimes { get; set; }

        public string dayRules { get; set; }

        public Boolean close { get; set; }

        public Int32 projectid { get; set; }

        public string remark { get; set; }

        public Int32 raceid { get; set; }

        public DateTime date { get; set; }

        /// <summary>
        /// 会员列表排序
        /// </summary>
        public Int32 memberSort { get; set; }

        public Int32 id { get; set; }

        public string title { get; set; }

        public Int32 memberid { get; set; }
        /// <summary>
        /// 定价
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 实际计费
        /// </summary>
        public decimal realPrice { get; set; }

        public ProjectTypes projectType { get; set; }

        public string otherRights { get; set; }

        public bool limitOneself { get; set; }
        /// <summary>
        /// 最大余额使用率
        /// </summary>
        public decimal maxBalanceRate { get; set; }

        public string icon { get; set; }

        public string noticeMsg { get; set; }

        public object[] subItems { get; set; }

        /// <summary>
        /// Joins projectid, the date as yyyyMMdd and memberid with underscores, so project 12 for
        /// member 3 gives "12_&lt;yyyyMMdd&gt;_3". The time of day is dropped, so two entries for
        /// the same project, member and day share a key.
        /// </summary>
        public string Key { get { return string.Format("{0}_{1}_{2}", projectid, date.ToString("yyyyMMdd"), memberid); } }


        public ProjectPriceTimesPrice[] timePrices { get; set; }

        public bool canBuy { get; set; }

        /// <summary>
        /// Joins title, memberid and realPrice with spaces, so title "Ride", member 3 and price
        /// 150.00 give "Ride 3 150.00".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", title, memberid, realPrice);
        }
    }
}
