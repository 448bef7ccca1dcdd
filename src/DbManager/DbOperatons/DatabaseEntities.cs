using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace DbManager.DbOperatons
{
    /// <summary>
    /// The central database, on the server and database the till is given. The model maps onto
    /// the existing tables: nothing is created or migrated from here.
    /// </summary>
    public class DatabaseEntities : DbContext
    {
        static DatabaseEntities()
        {
            Database.SetInitializer<DatabaseEntities>(null);
        }

        /// <param name="useProxyDetection">Whether loaded rows are proxies that track their changes and load their relations.</param>
        /// <param name="timeout">Seconds a command may run.</param>
        public DatabaseEntities(bool useProxyDetection, int timeout, string dbAddress, string dbName, string user, string password)
            : base(new DbConnectionStringBuilder
            {
                { "data source", dbAddress },
                { "initial catalog", dbName },
                { "user id", user },
                { "password", password }
            }.ConnectionString)
        {
            Configuration.ProxyCreationEnabled = useProxyDetection;
            Database.CommandTimeout = timeout;
        }

        public virtual DbSet<Customers> Customers { get; set; }
        public virtual DbSet<CashBarrier> CashBarrier { get; set; }
        public virtual DbSet<Documents> Documents { get; set; }
        public virtual DbSet<DocumentLines> DocumentLines { get; set; }

        /// <summary>
        /// Runs <paramref name="body"/> in one transaction: what it writes is kept only when it
        /// ends without an exception.
        /// </summary>
        public void ExecuteTransaction(Action<DbContextTransaction> body)
        {
            using (var transaction = Database.BeginTransaction())
            {
                body(transaction);
                transaction.Commit();
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }
    }
}
