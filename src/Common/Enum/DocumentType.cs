namespace Common.Enum
{
    /// <summary>Kind of a document, stored as a number in Documents.Type.</summary>
    public enum DocumentType
    {
        /// <summary>A bill still open in one of the till's slots.</summary>
        OpenBill,
        /// <summary>A closed sale with its fiscal receipt.</summary>
        Fiscal,
        Invoices,
        /// <summary>A warehouse movement.</summary>
        Storage
    }
}
