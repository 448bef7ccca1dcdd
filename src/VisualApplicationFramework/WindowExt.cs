using System.Windows;

namespace VisualApplicationFramework
{
    public static class WindowExt
    {
        /// <summary>
        /// Shows the window modally and returns true only when it was closed with DialogResult true.
        /// </summary>
        public static bool ShowEx(this Window window)
        {
            return window.ShowDialog() == true;
        }
    }
}
