// Stand-in for the driver of the Ditron automatic cash machine (AutomaticCashManager), chosen by
// DrawerIsActive and AutomaticDrawerType Ditron with DrawerPath1-3: the machine is there (see
// CashMachine).
namespace AutomaticCashManager
{
    public class Ditron : CashMachine
    {
        public Ditron(string path1, string path2, string path3)
        {
        }
    }
}
