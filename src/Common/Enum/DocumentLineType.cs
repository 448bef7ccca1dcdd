namespace Common.Enum
{
    /// <summary>Kind of a document line, stored as a number in DocumentLines.LineType.</summary>
    public enum DocumentLineType
    {
        SellItem,
        ReturnItem,
        /// <summary>A text line, such as the heading and closing lines of a document.</summary>
        Content,
        /// <summary>Goods entering the warehouse.</summary>
        Load,
        /// <summary>Goods leaving the warehouse.</summary>
        Unload,

        // A sold line, as the bill totals, the coupon split and the bill view spell it.
        SellLine = SellItem,
        Item = SellItem,
        DocItem = SellItem,
        // A returned line, as the bill totals, the bill view and the fiscal receipt spell it.
        ReturnedLine = ReturnItem,
        DocReturn = ReturnItem,
        Return = ReturnItem
    }
}
