// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): namespaces of its property grid, which
// the settings screen imports but takes nothing from.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
}
