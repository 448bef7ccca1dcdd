namespace DbCashManager
{
    /// <summary>A promotion: its dates (ticks) and the customers and hours it is for.</summary>
    public partial class SellPromo
    {
        public long ID { get; set; }
        public long FromDateTime { get; set; }
        public long ToDateTime { get; set; }
        public int? CashOnlyFidelity { get; set; }
        public int? CashFromAge { get; set; }
        public int? CashToAge { get; set; }
        public int? CashGender { get; set; }
        public int? CashMinPoint { get; set; }
        public string CashValidityPeriods { get; set; }
    }
}
