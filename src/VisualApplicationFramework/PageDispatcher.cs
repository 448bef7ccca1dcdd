using System.Windows;

namespace VisualApplicationFramework
{
    /// <summary>Where the page shown in the middle of the main screen is kept for code elsewhere.</summary>
    public static class PageDispatcher
    {
        public static FrameworkElement CentralPage { get; set; }
    }
}
