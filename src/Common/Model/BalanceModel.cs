using Common.Enum;

namespace Common.Model
{
    /// <summary>A shop scale.</summary>
    public class BalanceModel : Models
    {
        public string Balance { get; set; }
        public bool? Active { get; set; }
        /// <summary>
        /// Balances stores BalanceBrand and TypeOperation as their numbers and also has a
        /// SlaveBalance column this model lacks.
        /// </summary>
        public BalanceBrand BalanceBrand { get; set; }
        public int BalanceGroup { get; set; }
        public string IpBalance { get; set; }
        public string Mask { get; set; }
        public int PluMax { get; set; }
        public long? PriceGroupId { get; set; }
        public TypeOperation TypeOperation { get; set; }
    }
}
