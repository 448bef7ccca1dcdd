using Common.Model;

namespace StandardHelper.Models
{
    /// <summary>The variant values chosen for an item; Result is false when the choice was dropped.</summary>
    public class ItemVariantSelectedModel
    {
        public ItemVariantSelectedModel()
        {
        }

        /// <summary>The variants of a bill line, to sell its item again with the same variants.</summary>
        public ItemVariantSelectedModel(DocumentLinesModel line)
        {
            SelectedVariantLineID1 = line.Variant1.HasValue ? new ItemVariantLineModel { ID = line.Variant1.Value } : null;
            SelectedVariantLineID2 = line.Variant2.HasValue ? new ItemVariantLineModel { ID = line.Variant2.Value } : null;
            Result = true;
        }

        public bool Result { get; set; }
        public ItemVariantLineModel SelectedVariantLineID1 { get; set; }
        public ItemVariantLineModel SelectedVariantLineID2 { get; set; }
    }
}
