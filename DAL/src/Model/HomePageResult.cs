/*
 * Holds home page summary figures: a balance, an order count, an arrears count and an array of
 * user strings.
 */
namespace DAL.Model
{
    public class HomePageResult
    {
        public decimal balance { get; set; }

        public int orderCount { get; set; }

        public int crowdfundingArrearagedCount { get; set; }

        public string[] userLeaveDataUsers { get; set; }
    }
}
