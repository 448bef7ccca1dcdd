// Stand-in for the request of the GdoPay payment service (E_Payments) that asks the terminal for
// its current transaction.
namespace E_Payments
{
    public class GdoPayPollingRequest
    {
    }
}
