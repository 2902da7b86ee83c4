using System;

namespace SoltaTix.Pages
{
    /// <summary>
    /// A report page shown by StatisticsReportPage for a chosen date.
    /// </summary>
    public interface PageDateInterface
    {
        DateTime date { get; set; }

        /// <summary>
        /// 0 for a day report, 1 for a month report.
        /// </summary>
        int mode { get; }

        void loadData();
    }
}
