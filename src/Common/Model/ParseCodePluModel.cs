namespace Common.Model
{
    /// <summary>What a code printed by a scale holds: a weighed item (PLU) or a bag.</summary>
    public class ParseCodePluModel
    {
        public bool IsPlu { get; set; }
        public bool IsBag { get; set; }
        /// <summary>The scale the code comes from.</summary>
        public BalanceModel Balance { get; set; }
        public int? BalanceGroup { get; set; }
        public int Plu { get; set; }
        public int? Bag { get; set; }
        /// <summary>Price in cents.</summary>
        public int? Price { get; set; }
        /// <summary>Weight in grams.</summary>
        public int? Weight { get; set; }
    }
}
