using System;
using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework
{
    /// <summary>Scrolling a list by dragging it with a finger or the mouse.</summary>
    internal static class DragScroll
    {
        /// <summary>
        /// Moves <paramref name="scroll"/> by <paramref name="drag"/> from the offset it had when
        /// the drag began. A drag of a few pixels is still a tap and moves nothing: the answer is
        /// whether the list is being scrolled.
        /// </summary>
        public static bool Follow(ScrollViewer scroll, Point startOffset, Vector drag, bool scrolling)
        {
            if (!scrolling && Math.Abs(drag.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(drag.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return false;
            }
            scroll.ScrollToHorizontalOffset(startOffset.X + drag.X);
            scroll.ScrollToVerticalOffset(startOffset.Y + drag.Y);
            return true;
        }
    }
}
