// Stand-in for the driver of the Vne (Castelli) automatic cash machine (AutomaticCashManager): no
// machine is attached (see MissingCashMachine).
namespace AutomaticCashManager
{
    public class Vne : MissingCashMachine
    {
        public Vne(string path1, string path2, string user) : base(path1)
        {
        }
    }
}
