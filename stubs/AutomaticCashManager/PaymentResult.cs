// Stand-in for the automatic cash machine library (AutomaticCashManager): the end of a cash
// payment, with what was inserted and the change the machine could not give.
namespace AutomaticCashManager
{
    public class PaymentResult
    {
        public bool Result { get; set; }
        public double Insert { get; set; }
        public double NotDispensed { get; set; }
    }
}
