// Stand-in for VirtualKeyboard.Wpf (not served by NuGet): a namespace of the library that the
// till imports but takes nothing from.
namespace VirtualKeyboard.Controls
{
}
