namespace Common.Model
{
    /// <summary>A kind of meal voucher.</summary>
    public class TicketsTypeModel : Models
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public double? ValueForTicket { get; set; }
    }
}
