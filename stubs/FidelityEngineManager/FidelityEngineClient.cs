// Stand-in for the client of the loyalty engine (FidelityEngineManager). MainDashboardPayment.cs
// and MainDashboardTicket.5.cs import it with using static but use none of its members, so it
// has none.
namespace FidelityEngineManager
{
    public static class FidelityEngineClient
    {
    }
}
