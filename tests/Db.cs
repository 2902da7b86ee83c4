using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    /// <summary>
    /// Every test starts from a fresh copy of the shipped database (copied to the output as
    /// Database/shipped.db) at Database/Baselibrary.db, the path the connection string names.
    /// </summary>
    public abstract class Db
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Runs = Path.Combine(Folder, "runs");

        static Db()
        {
            if (Directory.Exists(Runs)) Directory.Delete(Runs, true);
        }

        protected Db()
        {
            // Each test runs in a folder of its own: background work the code left running in an earlier
            // test keeps writing to that test's file and journal, out of this one's reach.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Runs, Guid.NewGuid().ToString("N"), "Database")).Parent.FullName;
            File.Copy(Path.Combine(Folder, "Database", "shipped.db"), Path.Combine("Database", "Baselibrary.db"));
        }
    }
}
