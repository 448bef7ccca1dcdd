// Stand-in for the driver of the Vne (Castelli) automatic cash machine (AutomaticCashManager),
// chosen by DrawerIsActive and AutomaticDrawerType VneCastelli with DrawerPath1-2: the machine is
// there (see CashMachine).
namespace AutomaticCashManager
{
    public class Vne : CashMachine
    {
        public Vne(string path1, string path2, string user)
        {
        }
    }
}
