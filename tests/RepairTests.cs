/*
 * Checks that SoltaTix.SQLiteUpdate.CheckUpdate adds missing columns to the
 * Database/Baselibrary.db file and leaves an existing file alone. The first test rebuilds the file
 * with two key-only tables, runs the update twice and compares column lists. The second test runs
 * it on the file as found and counts the columns.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    public class RepairTests : Db
    {
        static List<string> Columns(SQLiteConnection conn, string table)
        {
            var names = new List<string>();
            using (var reader = new SQLiteCommand("PRAGMA table_info(" + table + ")", conn).ExecuteReader())
                while (reader.Read()) names.Add((string)reader["name"]);
            return names;
        }

        [Fact]
        public void CheckUpdate_adds_the_missing_columns_once()
        {
            // Deleting the file makes the connection below create an empty database, so the two
            // tables hold only their key column.
            File.Delete("Database/Baselibrary.db");
            using (var conn = new SQLiteConnection("Data Source=Database/Baselibrary.db;Version=3;"))
            {
                conn.Open();
                new SQLiteCommand("CREATE TABLE OrderBalance(id GUID PRIMARY KEY); CREATE TABLE OrderBalanceDetail(pid GUID PRIMARY KEY);", conn).ExecuteNonQuery();
            }

            SoltaTix.SQLiteUpdate.CheckUpdate();
            // The second call must find the columns already there; the exact lists below would
            // show any column added twice.
            SoltaTix.SQLiteUpdate.CheckUpdate();

            using (var conn = new SQLiteConnection("Data Source=Database/Baselibrary.db;Version=3;"))
            {
                conn.Open();
                // Assert.Equal compares order as well, so the added columns must follow the key in
                // exactly this order.
                Assert.Equal(new[] { "id", "totalCancel", "canceledCount" }, Columns(conn, "OrderBalance"));
                Assert.Equal(new[] { "pid", "cancel", "refundfee", "onlineOperate" }, Columns(conn, "OrderBalanceDetail"));
            }
        }

        [Fact]
        public void CheckUpdate_leaves_the_shipped_database_as_it_is()
        {
            SoltaTix.SQLiteUpdate.CheckUpdate();
            using (var conn = new SQLiteConnection("Data Source=Database/Baselibrary.db;Version=3;"))
            {
                conn.Open();
                Assert.Equal(15, Columns(conn, "OrderBalance").Count);
            }
        }
    }
}
