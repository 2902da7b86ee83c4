/*
 * Checks the settings ConfigManage keeps and the daily work start time kept by RaceInfoManage,
 * each in a fresh copy of the shipped database.
 */
using System;
using System.Linq;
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

        [Fact]
        public void Project_version_and_database_version_live_in_the_one_Config_row()
        {
            // The shipped row holds database version 1 and no project version. Writing the printer
            // afterwards must keep the saved project version and the database version.
            Assert.Equal(1, ConfigManage.version);
            Assert.Null(ConfigManage.GetConfig().projectVersion);
            ConfigManage.SetProjectVersion(12);
            ConfigManage.SetPrinter("Receipt-80");
            Assert.Equal(12, ConfigManage.GetConfig().projectVersion);
            Assert.Equal(1, ConfigManage.version);
        }

        [Fact]
        public void Work_start_time_is_set_once_a_day()
        {
            // A venue row has to exist first. A second call on the same day keeps the first time.
            RaceInfoManage.InsertOrUpdate(26, "马场", "13800000000", new DAL.Model.OtherPayType[0]);
            RaceInfoManage.UpdateWorkStartTime();
            var first = RaceInfoManage.GetRaceInfo().workStartTime;
            Assert.Equal(DateTime.Today, first.Value.Date);
            RaceInfoManage.UpdateWorkStartTime();
            Assert.Equal(first, RaceInfoManage.GetRaceInfo().workStartTime);

            // Moves the stored time to yesterday through a separate context; the next call must
            // then set it to today.
            using (var db = DAL.DataContext.BaseEntities.Create())
            {
                db.RaceInfo.Single().workStartTime = DateTime.Today.AddDays(-1).AddHours(9);
                db.SaveChanges();
            }
            RaceInfoManage.UpdateWorkStartTime();
            Assert.Equal(DateTime.Today, RaceInfoManage.GetRaceInfo().workStartTime.Value.Date);
        }
    }
}
