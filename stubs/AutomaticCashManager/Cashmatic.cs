// Stand-in for the driver of the Cashmatic automatic cash machine (AutomaticCashManager): no
// machine is attached (see MissingCashMachine).
namespace AutomaticCashManager
{
    public class Cashmatic : MissingCashMachine
    {
        public Cashmatic(string path1, string path2, string path3) : base(path1)
        {
        }
    }
}
