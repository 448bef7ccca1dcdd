namespace DbManager.DbOperatons
{
    /// <summary>A customer of the central database.</summary>
    public class Customers
    {
        public long ID { get; set; }
        /// <summary>The payment type of the customer's invoices when the receipt names none.</summary>
        public long? DefaultPayment { get; set; }
        public string Customer { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string Tel { get; set; }
        public string Cell { get; set; }
        public string Email { get; set; }
        public string FiscalCode { get; set; }
        public string VatNumber { get; set; }
        public string CodeSdi { get; set; }
        /// <summary>The customer's price group in the till's database.</summary>
        public long? _PriceGroupidLocal { get; set; }
    }
}
