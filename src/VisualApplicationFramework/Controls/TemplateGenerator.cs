using System;
using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls
{
    public static class TemplateGenerator
    {
        /// <summary>
        /// A data template whose every instance shows a new element from the factory, with the
        /// item as its DataContext, so the element's bindings read the item.
        /// </summary>
        public static DataTemplate CreateDataTemplate(Func<object> factory)
        {
            var root = new FrameworkElementFactory(typeof(FactoryContent));
            root.SetValue(FactoryContent.FactoryProperty, factory);
            var template = new DataTemplate { VisualTree = root };
            template.Seal();
            return template;
        }

        /// <summary>
        /// Takes as content what the factory it is given makes, stretched over its space and
        /// never focused itself.
        /// </summary>
        private sealed class FactoryContent : ContentControl
        {
            public static readonly DependencyProperty FactoryProperty = DependencyProperty.Register(
                "Factory", typeof(Func<object>), typeof(FactoryContent),
                new PropertyMetadata(null, (d, e) => ((FactoryContent)d).Content = ((Func<object>)e.NewValue)?.Invoke()));

            public FactoryContent()
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch;
                VerticalContentAlignment = VerticalAlignment.Stretch;
                Focusable = false;
                IsTabStop = false;
            }
        }
    }
}
