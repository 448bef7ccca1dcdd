namespace VisualApplicationFramework
{
    /// <summary>
    /// MainDashboard.3.xaml.cs imports it with using static but uses none of its members, so it
    /// has none.
    /// </summary>
    public static class WindowsToolbars
    {
    }
}
