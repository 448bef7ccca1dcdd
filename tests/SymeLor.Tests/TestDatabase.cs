using System;
using System.IO;
using DbCashManager;
using SymeLor.Db;
using Xunit;

// The data layer and the settings cache are static: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeLor.Tests
{
    internal static class TestDatabase
    {
        /// <summary>
        /// Points the data layer at a new database file, made from the shipped schema, and seeds
        /// the settings as the start does.
        /// </summary>
        public static void Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "SymeLor.Tests", Environment.ProcessId.ToString());
            SymeLorEntities.Init(folder, "", "", Guid.NewGuid().ToString("N"));
            Queries.Init();
        }

        public static void Add(params object[] rows)
        {
            using (var db = new SymeLorEntities())
            {
                foreach (var row in rows)
                    db.Set(row.GetType()).Add(row);
                db.SaveChanges();
            }
        }
    }
}
