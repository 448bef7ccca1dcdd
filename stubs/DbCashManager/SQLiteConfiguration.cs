// Stand-in for the SQL Server that the till's database lives on (it can't run here): an EF6
// DbConfiguration, found by EF in the assembly of SymeLorEntities, that hands the context to
// System.Data.SQLite. The SQL Server connection string that SymeLorEntities.Init builds is read
// as a file on this machine: its data source is the folder ("localhost", "." or "(local)" mean
// the program's folder) and its initial catalog the file name. A missing file is made from the
// schema shipped in src/DbCashManager/schema.sql.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;

namespace DbCashManager
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDefaultConnectionFactory(new SQLiteFileConnectionFactory());
        }
    }

    public class SQLiteFileConnectionFactory : IDbConnectionFactory
    {
        private static readonly object _createLock = new object();

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            var sqlServer = new DbConnectionStringBuilder { ConnectionString = nameOrConnectionString };
            var server = sqlServer.TryGetValue("data source", out var ds) ? ds.ToString() : "localhost";
            var folder = server is "localhost" or "." or "(local)" ? AppContext.BaseDirectory : server;
            var file = Path.Combine(folder, sqlServer["initial catalog"] + ".db");

            lock (_createLock)
            {
                if (!File.Exists(file))
                {
                    create(file);
                }
            }

            return new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString);
        }

        private static void create(string file)
        {
            string schema;
            using (var stream = typeof(SymeLorEntities).Assembly.GetManifestResourceStream("DbCashManager.schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                schema = reader.ReadToEnd();
            }

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(schema, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
