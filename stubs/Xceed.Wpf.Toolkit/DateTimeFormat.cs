// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): the way DateTimePicker shows its value.
namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        ShortDate
    }
}
