namespace VisualApplicationFramework
{
    /// <summary>
    /// A piece of MainDashboard imports it with using static but uses none of its members, so it
    /// has none.
    /// </summary>
    public static class WindowsToolbars
    {
    }
}
