using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// A text column bound to a property of the row, written with the format when there is one.
    /// </summary>
    public class DataGridColumnTxt : DataGridTextColumn
    {
        public DataGridColumnTxt(string bindingPath, string header, DataGridLength width, bool isReadOnly = true, string stringFormat = null)
        {
            // Numbers and prices are written as the till's culture writes them.
            var binding = new Binding(bindingPath)
            {
                ConverterCulture = CultureInfo.CurrentCulture
            };
            if (!string.IsNullOrEmpty(stringFormat))
            {
                binding.StringFormat = stringFormat;
            }

            Binding = binding;
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
        }
    }
}
