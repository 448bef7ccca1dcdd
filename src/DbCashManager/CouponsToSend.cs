namespace DbCashManager
{
    /// <summary>A coupon issued or used at the till, waiting to be sent to the server.</summary>
    public partial class CouponsToSend
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public double Value { get; set; }
        public double MinTotal { get; set; }
        public long CreationDate { get; set; }
        public long? ValidFrom { get; set; }
        public long? ValidTo { get; set; }
        public string TicketNoProducer { get; set; }
        public bool Consumed { get; set; }
        public string TicketNoConsumed { get; set; }
    }
}
