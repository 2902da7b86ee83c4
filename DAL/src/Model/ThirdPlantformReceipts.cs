/*
 * Describes one receipt taken from a third-party platform. It links the platform's code to a
 * project, a user, an operator and a receipt id, together with its times and price.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DAL.Model
{
    public class ThirdPlantformReceipts
    {
        public int id { get; set; }
        /// <summary>
        /// 第三方平台id
        /// </summary>
        public int plantformid { get; set; }
        /// <summary>
        /// 俱乐部id
        /// </summary>
        public int raceid { get; set; }
        /// <summary>
        /// 三方平台标识编号id
        /// </summary>
        public string code { get; set; }
        public int projectid { get; set; }
        public string projectTitle { get; set; }
        public DateTime time { get; set; }
        public int userid { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public int @operator { get; set; }
        public string operatorname { get; set; }
        /// <summary>
        /// bós订单Id
        /// </summary>
        public int receiptId { get; set; }
        public DateTime receipTime { get; set; }
        /// <summary>
        /// The price is kept both as a string and as decimalPrice. The two are independent
        /// properties, and nothing here converts one into the other.
        /// </summary>
        public string price { get; set; }
        public decimal decimalPrice { get; set; }
    }
}
