using System;

namespace Common.Model
{
    /// <summary>Price of an item in one price group.</summary>
    [Serializable]
    public class PriceTableModel : Models
    {
        public long PriceGroupID { get; set; }
        public double Price { get; set; }
    }
}
