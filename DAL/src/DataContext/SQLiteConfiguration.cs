/*
 * Registers SQLite with Entity Framework under both invariant names and gives each name the same
 * provider services. It also tells EF which ADO.NET factory belongs to a live connection.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace DAL.DataContext
{
    /// <summary>
    /// Entity Framework 的 SQLite 提供程序注册（与 BaseEntities 同一程序集，EF 自动发现）。
    /// 连接字符串的 providerName 为 System.Data.SQLite.EF6，SQLite 连接本身报告 System.Data.SQLite，两者都要注册。
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The EF services come from the EF6 factory and are shared by both names, so either
            // name yields the same SQL generation.
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            // Every SQLiteConnection is given SQLiteFactory, which matches the
            // "System.Data.SQLite" registration above. Any other connection falls back to
            // DbProviderFactories.
            SetProviderFactoryResolver(new FactoryResolver());
        }

        private class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
