// Stand-in for the answer of the GdoPay payment service (E_Payments) to a polling request.
namespace E_Payments
{
    public class GdoPayPollingResponse
    {
        /// <summary>"no_active_transaction" when the terminal is free.</summary>
        public string error { get; set; }
    }
}
