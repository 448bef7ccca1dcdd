// Stand-in for the controller of the Glory cash machine (AutomaticCashManager.Glory), which the
// real library reaches through the machine's web service at the address the settings give
// (DrawerIsActive, AutomaticDrawerType Glory, DrawerPath1-5). The machine is there, but no
// connection is opened: Instance gives the one machine (see CashMachine).
namespace AutomaticCashManager.Glory
{
    public class GloryController : CashMachine
    {
        private static GloryController _instance;

        private GloryController()
        {
        }

        public static IAutomaticCash Instance(string url, string drawerPath4, int drawerPath5, string drawerPath2, string drawerPath3)
        {
            return _instance ??= new GloryController();
        }
    }
}
