namespace DbManager.DbOperatons
{
    /// <summary>A customer of the central database.</summary>
    public class Customers
    {
        public long ID { get; set; }
        /// <summary>The payment type of the customer's invoices when the receipt names none.</summary>
        public long? DefaultPayment { get; set; }
    }
}
