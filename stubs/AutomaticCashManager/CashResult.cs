// Stand-in for the automatic cash machine library (AutomaticCashManager): the answer to a
// command (start of a deposit, pay-out, reset).
namespace AutomaticCashManager
{
    public class CashResult
    {
        public bool Result { get; set; }
    }
}
