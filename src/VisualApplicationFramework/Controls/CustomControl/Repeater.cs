using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A list of rows in a DataGrid whose columns the caller adds, with the number of rows under
    /// it. The grid is the sender of both events.
    /// </summary>
    public class Repeater<T> : DockPanel
    {
        public Repeater(List<T> source, Action<DataGrid> initColumns, bool singleSelection)
            : this(initColumns, singleSelection ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended)
        {
            DataGrid.ItemsSource = source;
            setTotalItems(source?.Count ?? 0);
        }

        protected Repeater(Action<DataGrid> initColumns, DataGridSelectionMode selectionMode)
        {
            LblTotalItems = new Label
            {
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            SetDock(LblTotalItems, Dock.Bottom);
            Children.Add(LblTotalItems);

            // Rows are not sorted by the grid: a virtual list would have to load every page.
            DataGrid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                CanUserSortColumns = false,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                SelectionMode = selectionMode,
                SelectionUnit = DataGridSelectionUnit.FullRow
            };
            // Offsets in pixels, so a touch drag scrolls the list as far as the finger moves.
            VirtualizingPanel.SetScrollUnit(DataGrid, ScrollUnit.Pixel);
            DataGrid.MouseDoubleClick += dataGrid_MouseDoubleClick;
            DataGrid.SelectionChanged += dataGrid_SelectionChanged;
            Children.Add(DataGrid);

            initColumns?.Invoke(DataGrid);
        }

        public event MouseButtonEventHandler OnMouseDoubleClick;

        public event SelectionChangedEventHandler OnSelectionChanged;

        public DataGrid DataGrid { get; }

        public Label LblTotalItems { get; }

        protected void setTotalItems(int count)
        {
            LblTotalItems.Content = "Elementi: " + count;
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on a row counts, not one on the headers or the scroll bar.
            if (ItemsControl.ContainerFromElement(DataGrid, e.OriginalSource as DependencyObject) is DataGridRow)
            {
                OnMouseDoubleClick?.Invoke(DataGrid, e);
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionChanged?.Invoke(DataGrid, e);
        }
    }
}
