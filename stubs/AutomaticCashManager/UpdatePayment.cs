// Stand-in for the automatic cash machine library (AutomaticCashManager): the progress of a
// payment or a deposit, in amounts of money.
namespace AutomaticCashManager
{
    public delegate void UpdatePayment(double amount, double inserted, double rest, double notDispensed);
}
