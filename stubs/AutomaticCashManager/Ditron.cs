// Stand-in for the driver of the Ditron automatic cash machine (AutomaticCashManager): no
// machine is attached (see MissingCashMachine).
namespace AutomaticCashManager
{
    public class Ditron : MissingCashMachine
    {
        public Ditron(string path1, string path2, string path3) : base(path1)
        {
        }
    }
}
