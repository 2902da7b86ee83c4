/*
 * Holds one remark on an order, stored with the ordercode and mobile and the id and name of its
 * creator.
 */
using System;

namespace DAL.Model
{
    public class OrderRemarkResult
    {
        public Guid id { get; set; }

        public string ordercode { get; set; }

        public string mobile { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// Defaults to the local time at construction, so the value stays the moment the object was
        /// built unless something sets it later.
        /// </summary>
        public DateTime create_on { get; set; } = DateTime.Now;

        public string creator { get; set; }

        public int create_by { get; set; }
    }
}
