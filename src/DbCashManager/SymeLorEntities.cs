using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace DbCashManager
{
    /// <summary>
    /// The till's database, on the server and database that Init names. The model maps onto
    /// the existing tables: nothing is created or migrated from here.
    /// </summary>
    public partial class SymeLorEntities : DbContext
    {
        private static string _connectionString;

        static SymeLorEntities()
        {
            Database.SetInitializer<SymeLorEntities>(null);
        }

        public SymeLorEntities() : base(_connectionString)
        {
        }

        /// <param name="useProxyDetection">Whether loaded rows are proxies that track their changes and load their relations.</param>
        /// <param name="timeout">Seconds a command may run.</param>
        public SymeLorEntities(bool useProxyDetection, int timeout = 30) : this()
        {
            Configuration.ProxyCreationEnabled = useProxyDetection;
            Database.CommandTimeout = timeout;
        }

        /// <summary>Sets the server, login and database that every new context connects to.</summary>
        public static void Init(string server, string user, string password, string database)
        {
            _connectionString = new DbConnectionStringBuilder
            {
                { "data source", server },
                { "initial catalog", database },
                { "user id", user },
                { "password", password },
                { "MultipleActiveResultSets", true }
            }.ConnectionString;
        }

        public virtual DbSet<Settings> Settings { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<Documents> Documents { get; set; }
        public virtual DbSet<DocumentLines> DocumentLines { get; set; }
        public virtual DbSet<Customers> Customers { get; set; }
        public virtual DbSet<PriceGroups> PriceGroups { get; set; }
        public virtual DbSet<PriceTable> PriceTable { get; set; }
        public virtual DbSet<Items> Items { get; set; }
        public virtual DbSet<Barcodes> Barcodes { get; set; }
        public virtual DbSet<ItemVariantLine> ItemVariantLine { get; set; }
        public virtual DbSet<VAT> VAT { get; set; }
        public virtual DbSet<CashCategories> CashCategories { get; set; }
        public virtual DbSet<Departments> Departments { get; set; }
        public virtual DbSet<SellPromo> SellPromo { get; set; }
        public virtual DbSet<SellPromoLines> SellPromoLines { get; set; }
        public virtual DbSet<SellPromoTrigger> SellPromoTrigger { get; set; }
        public virtual DbSet<SellPromoLastCall> SellPromoLastCall { get; set; }
        public virtual DbSet<GroupLines> GroupLines { get; set; }
        public virtual DbSet<Balances> Balances { get; set; }
        public virtual DbSet<PLUTable> PLUTable { get; set; }
        public virtual DbSet<TicketsType> TicketsType { get; set; }
        public virtual DbSet<CashContent> CashContent { get; set; }
        public virtual DbSet<CashOperations> CashOperations { get; set; }
        public virtual DbSet<CouponsToSend> CouponsToSend { get; set; }
        public virtual DbSet<ImageBuffer> ImageBuffer { get; set; }

        /// <summary>Statements that write rows together, such as a return document and its line.</summary>
        public ActionStatements ActionStatements_
        {
            get { return new ActionStatements(this); }
        }

        /// <summary>The drawer totals (row 0), made when missing.</summary>
        public CashContent GetOrCreateCashContent()
        {
            return SymeLor.Db.Queries.GetOrCreateCashContent(this);
        }

        /// <summary>
        /// Rebuilds the indexes of every table, for the nightly maintenance. The statement is
        /// the database's own (here SQLite's, which stands in for the server).
        /// </summary>
        public void RiorganizeRebuildIndex()
        {
            Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "REINDEX");
        }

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

        public void ExecuteTransaction(Action body)
        {
            ExecuteTransaction(transaction => body());
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Keys come from the server or are given (CashContent is row 0); only the rows the
            // till itself creates get theirs from the database.
            modelBuilder.Conventions.Remove<StoreGeneratedIdentityKeyConvention>();
            modelBuilder.Entity<Documents>().Property(p => p.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<DocumentLines>().Property(p => p.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<CashOperations>().Property(p => p.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<CouponsToSend>().Property(p => p.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            modelBuilder.Entity<Settings>().HasKey(k => k.SettingKey);
            modelBuilder.Entity<Documents>().HasMany(d => d.DocumentLines).WithRequired(l => l.Documents).HasForeignKey(l => l.DocumentId);
            modelBuilder.Entity<DocumentLines>().HasOptional(l => l.Items).WithMany().HasForeignKey(l => l.ItemId);
            modelBuilder.Entity<Items>().HasMany(i => i.Barcodes).WithOptional().HasForeignKey(b => b.ItemId);
            modelBuilder.Entity<Items>().HasRequired(i => i.VAT).WithMany().HasForeignKey(i => i.VatID);
            modelBuilder.Entity<Items>().HasOptional(i => i.CashCategories).WithMany().HasForeignKey(i => i.CashCategory);
            modelBuilder.Entity<CashCategories>().HasOptional(c => c.VAT).WithMany().HasForeignKey(c => c.VatID);
            modelBuilder.Entity<Customers>().HasOptional(c => c.PriceGroups).WithMany().HasForeignKey(c => c.PriceGroup);
            modelBuilder.Entity<SellPromoLines>().HasRequired(l => l.SellPromo).WithMany().HasForeignKey(l => l.ID_SellPromo);
            modelBuilder.Entity<SellPromoTrigger>().HasRequired(t => t.SellPromo).WithMany().HasForeignKey(t => t.ID_SellPromo);
        }
    }
}
