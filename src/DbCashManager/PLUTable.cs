namespace DbCashManager
{
    /// <summary>The item that a scale sells under a PLU.</summary>
    public partial class PLUTable
    {
        public long ID { get; set; }
        public long BalanceID { get; set; }
        public int PLU { get; set; }
        public long ItemID { get; set; }
    }
}
