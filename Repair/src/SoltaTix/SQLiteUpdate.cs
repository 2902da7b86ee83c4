using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;






namespace SoltaTix
{
    public class SQLiteUpdate
    {
        //新版本数据库更新，检测字段是否存在
        public static void CheckUpdate()
        {
            // The relative path resolves against the process's working directory.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=Database/Baselibrary.db;Version=3;"))
            {
                conn.Open();
                AddColumn(conn, "OrderBalance", "totalCancel", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalance", "canceledCount", "int default 0");
                AddColumn(conn, "OrderBalanceDetail", "cancel", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalanceDetail", "refundfee", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalanceDetail", "onlineOperate", "int default 0");
                conn.Close();
            }
        }


        //以下是检查列是否存在并增加列的辅助函数

        private static void AddColumn(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {
            // Checking first keeps ALTER TABLE from failing on a duplicate column.
            Boolean contains = checkColumnExist(conn, tableName, columnName);
            if (!contains)
            {
                addColumn(conn, tableName, columnName, columnType);
            }
        }

        private static Boolean checkColumnExist(SQLiteConnection conn, string tableName, string columnName)
        {
            // Doubling embedded quotes keeps the table name one identifier, e.g. a"b becomes
            // "a""b".
            string sql = @"Pragma Table_Info(""" + tableName.Replace("\"", "\"\"") + @""")";
            SQLiteCommand comm = new SQLiteCommand(sql, conn);
            List<string> tinfo = new List<string>();
            using (comm)
            using (SQLiteDataReader sqlRead = comm.ExecuteReader())
            {
                while (sqlRead.Read())
                {
                    tinfo.Add(sqlRead["Name"].ToString());
                }
            }
            // The match uses exact string equality.
            return tinfo.Contains(columnName);
        }
        private static Boolean addColumn(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {
            // The column type text is appended unchanged, so its default clause fills existing
            // rows with 0.
            string sql = @"ALTER TABLE """ + tableName.Replace("\"", "\"\"") + @""" ADD  '" + columnName.Replace("'", "''") + "' " + columnType;
            using (SQLiteCommand comm = new SQLiteCommand(sql, conn))
                comm.ExecuteNonQuery();
            // A failed statement throws before this line.
            return true;
        }


    }
}
