using System.Collections.Generic;

namespace DbCashManager
{
    /// <summary>An item of the catalogue; enums are stored as their numbers.</summary>
    public partial class Items
    {
        public Items()
        {
            // Starts empty so barcodes can be added to a new item without a null check.
            Barcodes = new HashSet<Barcodes>();
        }

        public long ID { get; set; }
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public int UM { get; set; }
        /// <summary>
        /// Not nullable, unlike CashCategory; when CashCategory is null, its navigation is too.
        /// </summary>
        public long VatID { get; set; }
        public long? CashCategory { get; set; }
        public long? DepartmentID { get; set; }
        public int State { get; set; }
        public int Type { get; set; }
        public int SellType { get; set; }
        public long? Variant1 { get; set; }
        public long? Variant2 { get; set; }
        public string ImagePath { get; set; }

        public virtual ICollection<Barcodes> Barcodes { get; set; }
        public virtual VAT VAT { get; set; }
        public virtual CashCategories CashCategories { get; set; }
    }
}
