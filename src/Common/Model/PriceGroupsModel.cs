using Common.Enum;

namespace Common.Model
{
    public class PriceGroupsModel : Models
    {
        public string PriceGroup { get; set; }
        public bool Blocked { get; set; }
        public bool CanDiscount { get; set; }
        public bool CanPromo { get; set; }
        public Currencies Currency { get; set; }
        public double MaxDiscountPercent { get; set; }
        /// <summary>Discount of the loyalty card that puts a customer in this group.</summary>
        public double CardDiscountPercent { get; set; }
    }
}
