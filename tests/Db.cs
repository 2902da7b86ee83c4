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

        protected Db()
        {
            Environment.CurrentDirectory = Folder;
            // A new file, not an overwrite: background work the code left running in an earlier test
            // keeps writing to the old file and cannot reach this one.
            string db = Path.Combine(Folder, "Database", "Baselibrary.db");
            File.Delete(db);
            File.Copy(Path.Combine(Folder, "Database", "shipped.db"), db);
        }
    }
}
