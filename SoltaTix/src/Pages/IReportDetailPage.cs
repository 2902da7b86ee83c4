using DAL.Model;

namespace SoltaTix.Pages
{
    /// <summary>
    /// A detail page of the statistics report, filled from the account detail data.
    /// </summary>
    public interface IReportDetailPage
    {
        void Bind(AccountDataDetailListResult data);
    }
}
