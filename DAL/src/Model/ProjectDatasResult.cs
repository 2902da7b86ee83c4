/*
 * Extends CallResult with an array of Cash_Projects records and an integer version, and is marked
 * serializable.
 */
using Common;
using System;

namespace DAL.Model
{
    [Serializable]
    public class ProjectDatasResult:CallResult
    {
        public Cash_Projects[] datas { get; set; }
        public int version { get; set; }
    }
}
