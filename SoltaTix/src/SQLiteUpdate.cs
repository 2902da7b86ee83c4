/*
 * Brings the local SQLite database up to the expected schema by adding missing columns and the
 * OrderRemark table. Every step checks first, so the update can run on each start without
 * repeating work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace SoltaTix
{
    public class SQLiteUpdate
    {
        public static void CheckUpdate()
        {
            // The relative path resolves against the process's current directory, so the file must
            // be found under a Database folder there.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=Database/Baselibrary.db;Version=3;"))
            {
                conn.Open();
                AddColumn(conn, "OrderBalance", "totalCancel", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalance", "canceledCount", "int default 0");

                AddColumn(conn, "OrderBalanceDetail", "cancel", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalanceDetail", "refundfee", "Decimal(9,2) default 0");
                AddColumn(conn, "OrderBalanceDetail", "onlineOperate", "int default 0");
                // OrderRemark must be created before its columns are added, because the column
                // check finds no columns for a missing table and ALTER TABLE would then fail. The
                // table starts with only the GUID primary key id.
                AddTable(conn, "OrderRemark", "id", "GUID");
                AddColumn(conn, "OrderRemark", "ordercode", "nvarchar(50)");
                AddColumn(conn, "OrderRemark", "mobile", "nvarchar(32)");
                AddColumn(conn, "OrderRemark", "remark", "nvarchar(500)");
                AddColumn(conn, "OrderRemark", "creator", "nvarchar(100)");
                AddColumn(conn, "OrderRemark", "create_by", "int");
                AddColumn(conn, "OrderRemark", "create_on", "datetime");

                SQLiteConnection newConn = (SQLiteConnection)((ICloneable)conn).Clone();
                newConn.Dispose();

            }
        }
        /// <summary>
        /// Returns true only when the table was created and false when it already existed.
        /// </summary>
        private static bool AddTable(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {
            var exist = checkTableExist(conn, tableName);
            if (!exist)
            {
              return  createTable(conn, tableName, columnName, columnType);
            }
            else return false;
        }

        /// <summary>
        /// Adds a column only when the table lacks it, which keeps repeated runs harmless; the same
        /// name and type on a later run is a no-op.
        /// </summary>
        private static void AddColumn(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {

            var columnExist = checkColumnExist(conn, tableName, columnName);
            if (!columnExist)
            {
                addColumn(conn, tableName, columnName, columnType);
            }

        }

        private static bool checkColumnExist(SQLiteConnection conn, string tableName, string columnName)
        {
            string strSql = "Pragma Table_Info(" + tableName + ")";

            SQLiteCommand command = new SQLiteCommand(strSql, conn);
            List<string> ColumnList = new List<string>();

            using (command)
            using (var reader = command.ExecuteReader())
            {

                while (reader.Read())
                {
                    var colname = reader["Name"].ToString();
                    ColumnList.Add(colname);

                }
            }
            
            // The test is an exact string match against the names SQLite reports.
            return ColumnList.Contains(columnName);
        }

        private static bool addColumn(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {
            // For example, ("OrderBalance", "canceledCount", "int default 0") builds ALTER TABLE
            // OrderBalance ADD  'canceledCount' int default 0. The default clause gives existing
            // rows a value for the new column.
            string strSql = "ALTER TABLE " + tableName + " ADD  '" + columnName + "' " + columnType;

            using (SQLiteCommand command = new SQLiteCommand(strSql, conn))
                command.ExecuteNonQuery();
            return true;
        }

        private static bool checkTableExist(SQLiteConnection conn, string tableName)
        {
             // count(*) always yields exactly one row, so reading Rows[0] below is valid even when
             // the table is missing, which gives a count of 0.
             string strSql = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name=@tableName;" ;

            SQLiteCommand command = new SQLiteCommand(strSql, conn);
            command.Parameters.AddWithValue("@tableName", tableName);

            SQLiteDataAdapter sda = new SQLiteDataAdapter(command);
            DataSet ds = new DataSet();
            using (command)
                sda.Fill(ds);

            DataRow dataRow = ds.Tables[0].Rows[0];

            string res = dataRow.ItemArray[0].ToString();
            int count = int.Parse(res);

            return count > 0;
        }
        private static bool createTable(SQLiteConnection conn, string tableName, string columnName, string columnType)
        {
            // For example, ("OrderRemark", "id", "GUID") builds Create TABLE OrderRemark(id GUID
            // PRIMARY KEY).
            string strSql = "Create TABLE " + tableName + "("+ columnName + " " + columnType + " PRIMARY KEY)";

            using (SQLiteCommand command = new SQLiteCommand(strSql, conn))
                command.ExecuteNonQuery();
            return true;
        }
    }
}
