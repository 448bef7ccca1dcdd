namespace Common.Enum
{
    /// <summary>
    /// Kind of an invoice line; it shares the LineType numbers of DocumentLineType.
    /// </summary>
    public enum DocLineType
    {
        /// <summary>Item sold.</summary>
        RvtaArt = (int)DocumentLineType.SellItem,
        /// <summary>Item returned.</summary>
        ResoArt = (int)DocumentLineType.ReturnItem
    }
}
