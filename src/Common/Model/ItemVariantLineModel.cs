namespace Common.Model
{
    /// <summary>One value of an item variant, such as a size or a colour.</summary>
    public class ItemVariantLineModel : Models
    {
        public long ItemVariantID { get; set; }
        public string Description { get; set; }
        public string VariantCode { get; set; }
        /// <summary>Ticked in the lists where several values can be chosen.</summary>
        public bool Selected { get; set; }
    }
}
