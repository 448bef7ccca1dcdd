// Stand-in for the SQL Servers that the till's database and the central database live on (they
// can't run here): an EF6 DbConfiguration, found by EF in the assembly of the contexts, that
// hands them to System.Data.SQLite. A SQL Server connection string (SymeLorEntities.Init,
// DatabaseEntities, StandInEntities) is read as a file on this machine: its data source is the
// folder (empty, "localhost", "." or "(local)" mean the program's folder) and its initial catalog
// the file name. A missing file is made, when a context first opens it, from the schema shipped
// for that context's database: src/DbCashManager/schema.sql, src/DbManager/schema.sql,
// stubs/CR_ClientManagerService/schema.sql.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;

namespace DbCashManager
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            var factory = new SQLiteFileConnectionFactory();
            SetDefaultConnectionFactory(factory);
            AddInterceptor(factory);
        }
    }

    /// <summary>
    /// Maps a connection string to its file, and makes the file when a context opens it first.
    /// (TransactionHandler serves only as EF's do-nothing base of a connection interceptor.)
    /// </summary>
    public class SQLiteFileConnectionFactory : TransactionHandler, IDbConnectionFactory
    {
        private static readonly object _createLock = new object();

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            var sqlServer = new DbConnectionStringBuilder { ConnectionString = nameOrConnectionString };
            var server = sqlServer.TryGetValue("data source", out var ds) ? ds.ToString() : "localhost";
            var folder = server is "" or "localhost" or "." or "(local)" ? AppContext.BaseDirectory : server;
            var file = Path.Combine(folder, sqlServer["initial catalog"] + ".db");

            return new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString);
        }

        public override void Opening(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
        {
            var file = new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource;
            lock (_createLock)
            {
                if (!File.Exists(file))
                {
                    // DbCashManager.schema.sql for SymeLorEntities, DbManager.schema.sql for DatabaseEntities,
                    // CR_ClientManagerService.schema.sql for StandInEntities.
                    create(file, interceptionContext.DbContexts.First().GetType().Namespace.Split('.')[0] + ".schema.sql");
                }
            }
        }

        public override string BuildDatabaseInitializationScript()
        {
            return null;
        }

        private static void create(string file, string schemaName)
        {
            string schema;
            using (var stream = typeof(SymeLorEntities).Assembly.GetManifestResourceStream(schemaName))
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
