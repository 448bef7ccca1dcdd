// Stand-in for the data the remote services keep on their own servers: the central server's
// numerations, gift cards, coupons and bags, the loyalty services' cards and ArdWallet coupons,
// GdoPay's paper vouchers. They live in StandIns.db in the program's folder, which the SQLite
// stand-in makes from stubs/CR_ClientManagerService/schema.sql.
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using Common.Enum;
using Common.GlobalProperties;
using Common.Model;
using Common.Service.ServiceModel.CashBarrier;
using StandardHelper.Enum;
using StandardHelper.Models.ArdWallet;

namespace CR_ClientManagerService
{
    public class StandInEntities : DbContext
    {
        static StandInEntities()
        {
            Database.SetInitializer<StandInEntities>(null);
        }

        public StandInEntities() : base("data source=;initial catalog=StandIns")
        {
        }

        public virtual DbSet<Numerations> Numerations { get; set; }
        public virtual DbSet<GiftCardsModel> GiftCards { get; set; }
        public virtual DbSet<CouponModel> Coupons { get; set; }
        public virtual DbSet<Bags> Bags { get; set; }
        public virtual DbSet<LoyaltyCards> LoyaltyCards { get; set; }
        public virtual DbSet<ArdWalletCoupons> ArdWalletCoupons { get; set; }
        public virtual DbSet<PaperVouchers> PaperVouchers { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<GiftCardsModel>().ToTable("GiftCards").HasKey(g => g.CardCode);
            modelBuilder.Entity<CouponModel>().ToTable("Coupons").HasKey(c => c.Code);
        }
    }

    /// <summary>A numbering of documents of one type; Number is the next one to give.</summary>
    public class Numerations : NumerationsModel
    {
        public NumerationType Type { get; set; }
        public bool CashOperation { get; set; }
        public bool Closed { get; set; }
    }

    /// <summary>A line of the bag with this number, weighed on the scales of this balance group.</summary>
    public class Bags : BagsModel
    {
        public long ID { get; set; }
        public int BalanceGroup { get; set; }
        public int Bag { get; set; }
    }

    /// <summary>A coupon on the ArdWallet card with this code.</summary>
    public class ArdWalletCoupons : ArdWalletCoupon
    {
        public long ID { get; set; }
        public string CardCode { get; set; }
    }

    /// <summary>A paper meal voucher GdoPay knows; it pays once.</summary>
    public class PaperVouchers
    {
        [Key]
        public string Code { get; set; }
        public double Value { get; set; }
        public bool Used { get; set; }
    }

    /// <summary>A card of the loyalty service in use (PromoShop, IdSquare or ArdWallet).</summary>
    public class LoyaltyCards
    {
        [Key]
        public string Code { get; set; }
        public string Holder { get; set; }
        public bool Active { get; set; }
        public int Points { get; set; }
        /// <summary>All that has been spent with the card.</summary>
        public double Amount { get; set; }

        /// <summary>
        /// Records the amount against the active card with this code and adds its points, one for
        /// each whole CashForPoint of it, as the till counts them. Null for an unknown or inactive card.
        /// </summary>
        public static LoyaltyCards Assign(string code, double amount)
        {
            using (var db = new StandInEntities())
            {
                var card = db.LoyaltyCards.Find(code);
                if (card?.Active != true)
                {
                    return null;
                }

                var cashForPoint = GlobalPropertyCash.Instance().GetSetting<double>(CashSetting.CashForPoint);
                card.Amount += amount;
                card.Points += cashForPoint > 0 ? (int)(amount / cashForPoint) : 0;
                db.SaveChanges();
                return card;
            }
        }
    }
}
