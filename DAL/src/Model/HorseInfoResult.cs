/*
 * Describes one horse by id, image url, name and numeric code. It also holds a status, a riding
 * status with the time that state began, and a running flag.
 */
using System;

namespace DAL.Model
{
    public class HorseInfoResult
    {
        public int id { get; set; }

        public string headurl { get; set; }

        public string horsename { get; set; }

        public int horsecode { get; set; }

        public int status { get; set; }
        /// <summary>
        /// 骑乘状态
        /// </summary>
        public int ridingStatus { get; set; }

        /// <summary>
        /// 运营状态开始时间
        /// </summary>
        public DateTime? ridingStartTime { get; set; }

        public bool running { get; set; }
    }
}
