// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): its box for whole numbers.
namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : NumericUpDown<int>
    {
    }
}
