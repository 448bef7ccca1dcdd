namespace Common.Enum
{
    /// <summary>Kind of document a numeration numbers.</summary>
    public enum NumerationType
    {
        Ivoice,
        /// <summary>Warehouse adjustments.</summary>
        WarehouseAdj
    }
}
