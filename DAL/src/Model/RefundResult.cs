/*
 * Extends CallResult with a refund's total amount and the amount still refundable, and is marked
 * serializable.
 */
using Common;
using System;

namespace DAL.Model
{
    [Serializable]
    public class RefundResult:CallResult
    {
        public decimal total_amount { get; set; }
        public decimal refundable_amount { get; set; }
    }
}
