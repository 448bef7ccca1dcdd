namespace Common.StringFormat
{
    /// <summary>Formats of the values shown in lists (composite, as a binding's StringFormat) and pickers.</summary>
    public static class LR_StringFormat
    {
        /// <summary>A date, for a date picker's FormatString.</summary>
        public const string YearMonthDay = "yyyy-MM-dd";
        /// <summary>A quantity: up to three decimals, for weights.</summary>
        public const string Numeric = "{0:0.###}";
        public const string Currency = "{0:0.00} €";
        /// <summary>Currency in a DataGrid column.</summary>
        public const string CurrencyDateGridColumn = Currency;
    }
}
