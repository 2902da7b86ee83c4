/*
 * Holds one application for an amount, with its applicant and committer ids and names, payout
 * account fields, an integer status with a refusal message, a statement flag, a company name, a
 * trade number, a mobile number and two platform fees.
 */
using System;

namespace DAL.Model
{
    public class PresentApplicationResult 
    {


        public Int32 id { get; set; }

        /// <summary>
        /// The amount applied for. The platform fee fields default to 0, and nothing here subtracts
        /// them from this value.
        /// </summary>
        public decimal value { get; set; }

        public string remark { get; set; }

        public Int32 raceid { get; set; }

        public Int32 applicantType { get; set; }

        public Int32 applicantid { get; set; }

        public string applicantname { get; set; }

        public DateTime applicantTime { get; set; }

        public Int32 committerid { get; set; }

        public string committername { get; set; }



        public string alipay_account { get; set; }


        public string alipay_account_name { get; set; }



        /// <summary>
        /// Stored as a plain integer; no mapping to labels is defined here.
        /// </summary>
        public Int32 status { get; set; }



        public string refusemsg { get; set; }


        public Int32 raceAccountStatement { get; set; }


        public string corporateName { get; set; }
        /// <summary>
        /// 支付流水号
        /// </summary>
        public string trade_no { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 平台退款手续费
        /// </summary>
        public decimal plantformRefundfee { get; set; } = 0;
        /// <summary>
        /// 平台手续费
        /// </summary>
        public decimal plantformFee { get; set; } = 0;
    }
}
