using System.Windows;
using System.Windows.Data;

namespace VisualApplicationFramework.Controls.Extended
{
    public static class FrameworkElementExt
    {
        /// <summary>
        /// Binds the property to path on source, or on the DataContext when source is null. An empty
        /// stringFormat is left out.
        /// </summary>
        public static BindingExpressionBase SetBinding(this FrameworkElement target, DependencyProperty property, string path, object source,
            BindingMode mode, IValueConverter converter = null, string stringFormat = null, object converterParameter = null)
        {
            var binding = new Binding(path)
            {
                Mode = mode,
                Converter = converter,
                ConverterParameter = converterParameter
            };
            if (source != null)
            {
                binding.Source = source;
            }
            if (!string.IsNullOrEmpty(stringFormat))
            {
                binding.StringFormat = stringFormat;
            }
            return target.SetBinding(property, binding);
        }
    }
}
