// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): its box for decimal numbers.
namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : NumericUpDown<double>
    {
    }
}
