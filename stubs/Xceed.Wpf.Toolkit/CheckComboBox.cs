// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): its list where several items can be
// ticked, here a ListBox where each tap selects or clears an item.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : ListBox
    {
        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }
    }
}
