/*
 * Carries a category's display data (name, order, colour, image as a path and as bytes) with its
 * VAT link and rate, and holds no logic.
 */
namespace Common.Model
{
    /// <summary>A category of the till's catalogue, with its VAT.</summary>
    public class CashCategoryModel : Models
    {
        public string Name { get; set; }
        public int CashOrder { get; set; }
        public string Color { get; set; }
        public string ImagePath { get; set; }
        public byte[] Image { get; set; }
        public long? VatId { get; set; }
        public string VatCode { get; set; }
        public double VatValue { get; set; }
    }
}
