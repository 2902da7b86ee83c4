namespace SoltaTix.Pages
{
    /// <summary>
    /// 订单项目类型, the numbers TravelDetailPage.GetProjectType switches on.
    /// </summary>
    public enum ProjectType
    {
        预约 = 2,
        马匹 = 3,
        商品 = 4,
        门票 = 1001
    }

    /// <summary>
    /// 分摊人类型, the numbers TravelDetailPage.GetVIPTypeDisplay switches on.
    /// </summary>
    public enum RaceCrowdfindingType
    {
        骑行分摊人 = 0,
        营地分摊人_赠送活动 = 1,
        主分摊人_赠送活动 = 2
    }
}
