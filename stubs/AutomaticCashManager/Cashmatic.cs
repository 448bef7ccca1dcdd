// Stand-in for the driver of the Cashmatic automatic cash machine (AutomaticCashManager), chosen by
// DrawerIsActive and AutomaticDrawerType Cashmatic with DrawerPath1-3: the machine is there (see
// CashMachine).
namespace AutomaticCashManager
{
    public class Cashmatic : CashMachine
    {
        public Cashmatic(string path1, string path2, string path3)
        {
        }
    }
}
