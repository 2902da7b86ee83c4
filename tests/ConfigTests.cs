using DAL;
using Xunit;

namespace Enterprise.Tests
{
    public class ConfigTests : Db
    {
        [Fact]
        public void SetPrinter_is_read_back_by_GetPrintName()
        {
            ConfigManage.SetPrinter("Receipt-80");
            Assert.Equal("Receipt-80", ConfigManage.GetPrintName());
        }
    }
}
