// Stand-in for the controller of the Glory cash machine (AutomaticCashManager.Glory), which the
// real library reaches through the machine's web service at the address the settings give. No
// machine is there and no connection is opened: Instance answers null, which the till's device
// setup takes as no automatic drawer.
namespace AutomaticCashManager.Glory
{
    public static class GloryController
    {
        public static IAutomaticCash Instance(string url, string drawerPath4, int drawerPath5, string drawerPath2, string drawerPath3)
        {
            return null;
        }
    }
}
