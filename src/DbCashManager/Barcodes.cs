/*
 * Holds one barcode row; GetItemForSell finds items by an exact match on Barcode.
 */
namespace DbCashManager
{
    /// <summary>A barcode of an item.</summary>
    public partial class Barcodes
    {
        public long ID { get; set; }
        /// <summary>
        /// Nullable, so a barcode may belong to no item.
        /// </summary>
        public long? ItemId { get; set; }
        public string Barcode { get; set; }
        public int Type { get; set; }
    }
}
