using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// A check-box column bound to a bool of the row. Unless read-only, one tap checks the box.
    /// With selectRow the grid's selection is kept to the checked rows, so the grid's selected
    /// rows are the ones the user ticked.
    /// </summary>
    public class DataGridCheckBoxColumnCustom : DataGridCheckBoxColumn
    {
        private readonly bool _selectRow;
        private readonly DataGrid _dataGrid;
        private readonly RoutedEventHandler _checkedChanged;
        private readonly List<object> _checkedRows = new List<object>();

        public DataGridCheckBoxColumnCustom(string bindingPath, string header, DataGridLength width, bool isReadOnly, bool selectRow,
            DataGrid dataGrid, RoutedEventHandler checkedChanged = null)
        {
            Binding = new Binding(bindingPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
            _selectRow = selectRow;
            _dataGrid = dataGrid;
            _checkedChanged = checkedChanged;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (IsReadOnly)
            {
                return base.GenerateElement(cell, dataItem);
            }

            // The editing box outside edit mode: it takes the tap itself and writes to the row.
            var checkBox = (CheckBox)GenerateEditingElement(cell, dataItem);
            checkBox.Checked += checkBox_CheckedChanged;
            checkBox.Unchecked += checkBox_CheckedChanged;
            return checkBox;
        }

        private void checkBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            object row = checkBox.DataContext;
            if (row != null)
            {
                _checkedRows.Remove(row);
                if (checkBox.IsChecked == true)
                {
                    _checkedRows.Add(row);
                }

                if (_selectRow && _dataGrid != null)
                {
                    // The tap on the box has also made its row the only selected one.
                    _dataGrid.UnselectAll();
                    foreach (object checkedRow in _checkedRows)
                    {
                        _dataGrid.SelectedItems.Add(checkedRow);
                    }
                }
            }

            _checkedChanged?.Invoke(sender, e);
        }
    }
}
