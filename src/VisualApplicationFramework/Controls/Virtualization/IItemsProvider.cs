using System.Collections.Generic;

namespace VisualApplicationFramework.Controls.Virtualization
{
    /// <summary>
    /// Source of the rows of a VirtualRepeater: the number of rows first, then the rows page by
    /// page as they come into view.
    /// </summary>
    public interface IItemsProvider<T>
    {
        int FetchCount();

        /// <summary>
        /// The rows from startIndex, at most count of them; startIndex is always a multiple of
        /// count.
        /// </summary>
        IList<T> FetchRange(int startIndex, int count);
    }
}
