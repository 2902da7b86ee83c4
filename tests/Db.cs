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
            File.Copy(Path.Combine(Folder, "Database", "shipped.db"), Path.Combine(Folder, "Database", "Baselibrary.db"), true);
        }
    }
}
