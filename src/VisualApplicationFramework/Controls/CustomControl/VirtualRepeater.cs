using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VisualApplicationFramework.Controls.Virtualization;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A Repeater whose rows come from a provider, a page at a time as they scroll into view.
    /// Nothing is loaded until Refresh.
    /// </summary>
    public class VirtualRepeater<T> : Repeater<T>, IDisposable
    {
        private IItemsProvider<T> _provider;
        private readonly int _pageSize;

        public VirtualRepeater(IItemsProvider<T> provider, Action<DataGrid> initColumns, int pageSize, bool multiSelect)
            : base(initColumns, multiSelect ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single)
        {
            _provider = provider;
            _pageSize = pageSize;
        }

        /// <summary>
        /// Counts the rows again through the provider and shows them from the first.
        /// </summary>
        public void Refresh()
        {
            if (_provider == null)
            {
                return;
            }

            var rows = new VirtualizingCollection<T>(_provider, _pageSize);
            DataGrid.ItemsSource = rows;
            setTotalItems(rows.Count);
        }

        /// <summary>
        /// The selected rows, or null when none is selected.
        /// </summary>
        public List<T> GetSelectedRow()
        {
            if (DataGrid.SelectedItems.Count == 0)
            {
                return null;
            }
            return DataGrid.SelectedItems.OfType<T>().ToList();
        }

        public void Dispose()
        {
            DataGrid.ItemsSource = null;
            _provider = null;
        }
    }
}
