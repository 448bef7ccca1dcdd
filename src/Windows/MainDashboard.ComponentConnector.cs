using System.Windows.Markup;
using VisualApplicationFramework;
namespace SymeLor.Windows {
	public partial class MainDashboard : PageCashAncestral, IComponentConnector {
	}
}
