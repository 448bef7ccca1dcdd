namespace StandardHelper.Models.ArdWallet
{
    /// <summary>A coupon on an ArdWallet card.</summary>
    public class ArdWalletCoupon
    {
        public string code { get; set; }
        public string name { get; set; }
        /// <summary>"coupon-valore" takes value off the bill; "product-gift" sells qty of the product at value.</summary>
        public string type { get; set; }
        public string productCode { get; set; }
        public double qty { get; set; }
        public double value { get; set; }
        /// <summary>Lowest bill total the coupon can be used on.</summary>
        public double amount { get; set; }
        /// <summary>First day of validity, as yyyyMMdd.</summary>
        public string dateStart { get; set; }
        /// <summary>Last day of validity, as yyyyMMdd.</summary>
        public string dateEnd { get; set; }
    }
}
