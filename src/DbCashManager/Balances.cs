namespace DbCashManager
{
    /// <summary>A shop scale; enums are stored as their numbers.</summary>
    public partial class Balances
    {
        public long ID { get; set; }
        public string Balance { get; set; }
        public bool? Active { get; set; }
        public int BalanceBrand { get; set; }
        public int BalanceGroup { get; set; }
        /// <summary>
        /// BalanceModel has no SlaveBalance property, so this column has no model counterpart.
        /// </summary>
        public bool SlaveBalance { get; set; }
        public string IpBalance { get; set; }
        public string Mask { get; set; }
        public int PluMax { get; set; }
        public long? PriceGroupId { get; set; }
        public int TypeOperation { get; set; }
    }
}
