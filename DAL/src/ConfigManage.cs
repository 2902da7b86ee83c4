/*
 * Keeps a single-row Config table in the local database, using a new Entity Framework context for
 * each call. Each setter loads the only row with SingleOrDefault. If no row exists it adds one,
 * otherwise it updates one column, and then it saves. Readers open a fresh context and return the
 * row after that context is disposed. SingleOrDefault throws when more than one row exists, so
 * every method here depends on the table holding at most one row.
 */
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using DAL.DataContext;

namespace DAL
{
    /// <summary>
    /// 配置
    /// </summary>
    public static class ConfigManage
    {
        /// <summary>
        /// 操作版本
        /// </summary>
        /// <param name="projectVersion">version</param> 
        public static void SetProjectVersion(int projectVersion)
        {
            using (var db = BaseEntities.Create())
            {
                Config config = db.Config.SingleOrDefault();
                if (config == null)
                {
                    // A new row gets only projectVersion; its other columns keep their defaults
                    // until another setter fills them.
                    db.Config.Add(new Config
                    {
                        projectVersion = projectVersion
                    });
                }
                else
                {
                    config.projectVersion = projectVersion;
                }
                db.SaveChanges();
            }
        }
        public static int version
        {
            get
            {
                // GetConfig returns null when no row exists yet, so reading version before any row
                // has been saved throws NullReferenceException.
                return GetConfig().version;
            }
        }
        /// <summary>
        /// 操作打印机
        /// </summary>
        /// <param name="printer">printer</param> 
        public static void SetPrinter(string printer)
        {
            using (var db = BaseEntities.Create())
            {
                Config config = db.Config.SingleOrDefault();
                if (config == null)
                {
                    db.Config.Add(new Config
                    {
                        printer = printer
                    });
                }
                else
                {
                    config.printer = printer;
                }
                db.SaveChanges();
            }
        }
        public static Config GetConfig()
        {
            using (var db = BaseEntities.Create())
            {
                return db.Config.SingleOrDefault();
            }
        }
        /// <summary>
        /// 获取票据打印机
        /// </summary>
        /// <returns></returns>
        public static string GetPrintName()
        {
            Config config = GetConfig();
            // Unlike version, this read checks for null, so callers get null for the printer until
            // a row has been saved.
            return config == null ? null : config.printer;
        }
    }
}
