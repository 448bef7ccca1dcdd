using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Internal;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Builds the controls of the screens in code. Each Add method makes a control with the named
    /// style and adds it to the parent: to a panel's children, as a border's child, as a content
    /// control's content or to an items control's items. A field with a caption goes into a
    /// horizontal StackPanel after its Label, so more can be put next to it; with a null parent
    /// the field is returned on its own.
    /// </summary>
    public static class CiD
    {
        private static ResourceDictionary _styles;

        private static ResourceDictionary styles
        {
            get { return _styles ?? (_styles = Styles.Create()); }
        }

        /// <summary>
        /// The style filed under a style-key member's name or under one of the few plain keys. A
        /// name that several style dictionaries share gives the one filed first (buttons come
        /// first); GetStyle(System.Enum) tells them apart. Null when unknown.
        /// </summary>
        public static Style GetStyle(string key)
        {
            return styles[key] as Style;
        }

        /// <summary>The style of a style-key member, such as LabelDictionary.PopUp.</summary>
        public static Style GetStyle(System.Enum key)
        {
            return styles[key] as Style;
        }

        public static ButtonCust AddButton(this FrameworkElement parent, string text, byte[] image = null,
            ButtonDictionary buttonDictionary = ButtonDictionary.Default, ImageDictionary imageDictionary = ImageDictionary.Default,
            LabelDictionary labelDictionary = LabelDictionary.Default)
        {
            return addButton(parent, text, ImageHelper.ToBitmapImage(image), buttonDictionary, imageDictionary, labelDictionary);
        }

        public static ButtonCust AddButton(this FrameworkElement parent, byte[] image, ButtonDictionary buttonDictionary, ImageDictionary imageDictionary)
        {
            return addButton(parent, null, ImageHelper.ToBitmapImage(image), buttonDictionary, imageDictionary, LabelDictionary.Default);
        }

        public static ButtonCust AddButton(this FrameworkElement parent, System.Drawing.Bitmap image, LabelDictionary labelDictionary, ButtonDictionary buttonDictionary)
        {
            return addButton(parent, null, ImageHelper.ToBitmapImage(image), buttonDictionary, ImageDictionary.Default, labelDictionary);
        }

        public static Image AddImage(this FrameworkElement parent, byte[] image, ImageDictionary imageDictionary = ImageDictionary.Default)
        {
            return add(parent, new Image { Source = ImageHelper.ToBitmapImage(image), Style = GetStyle(imageDictionary) });
        }

        public static Label AddLabel(this FrameworkElement parent, string content, LabelDictionary labelDictionary = LabelDictionary.Default)
        {
            return add(parent, new Label { Content = content, Style = GetStyle(labelDictionary) });
        }

        /// <summary>Adds a caption and its value side by side, each with its own style.</summary>
        public static void AddDoubleLabelBaseStyle(this FrameworkElement parent, string caption, string value,
            LabelDictionary valueStyle, LabelDictionary captionStyle)
        {
            var panel = add(parent, new StackPanel { Orientation = Orientation.Horizontal });
            panel.AddLabel(caption, captionStyle);
            panel.AddLabel(value, valueStyle);
        }

        public static TextBox AddTextBox(this FrameworkElement parent, string label, TextBoxDictionary textBoxDictionary = TextBoxDictionary.Default,
            LabelDictionary labelDictionary = LabelDictionary.Default)
        {
            return addWithCaption(parent, label, labelDictionary, new TextBox { Style = GetStyle(textBoxDictionary) });
        }

        public static PasswordBox AddPasswordBox(this FrameworkElement parent, string label, LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new PasswordBox { MinWidth = 200, Margin = new Thickness(5) });
        }

        public static ComboBox AddComboBox(this FrameworkElement parent, string label, LabelDictionary labelDictionary,
            ComboboxDictionary comboboxDictionary = ComboboxDictionary.Default)
        {
            return addWithCaption(parent, label, labelDictionary, new ComboBox { Style = GetStyle(comboboxDictionary) });
        }

        public static CheckComboBox AddCheckComboBox(this FrameworkElement parent, string label, LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new CheckComboBox());
        }

        public static CheckBox AddCheckBox(this FrameworkElement parent, string label, LabelDictionary labelDictionary, CheckBoxDictionary checkBoxDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new CheckBox { Style = GetStyle(checkBoxDictionary) });
        }

        public static IntegerUpDown AddIntegerUpDownBase(this FrameworkElement parent, string label, IntegerUpDownDictionary integerUpDownDictionary,
            LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new IntegerUpDown { Style = GetStyle(integerUpDownDictionary) });
        }

        public static DoubleUpDown AddDoubleUpDown(this FrameworkElement parent, string label, DoubleUpDownDictionary doubleUpDownDictionary,
            LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new DoubleUpDown { Style = GetStyle(doubleUpDownDictionary) });
        }

        public static CustomTimeSpanUpDown AddCustomTimeSpanUpDown(this FrameworkElement parent, string label, LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new CustomTimeSpanUpDown());
        }

        public static DateTimePicker AddDateTimePicker(this FrameworkElement parent, string label, LabelDictionary labelDictionary)
        {
            return addWithCaption(parent, label, labelDictionary, new DateTimePicker());
        }

        public static Border AddBorder(this FrameworkElement parent, BorderDictionary borderDictionary = default)
        {
            return add(parent, new Border { Style = GetStyle(borderDictionary) });
        }

        /// <summary>With scrollable, the panel goes into a ScrollViewer added to the parent.</summary>
        public static DockPanel AddDockPanel(this FrameworkElement parent, DockPanelDictionary dockPanelDictionary = default, bool scrollable = false)
        {
            return add(scrollable ? parent.AddScrollView() : parent, new DockPanel { Style = GetStyle(dockPanelDictionary) });
        }

        /// <summary>With scrollable, the panel goes into a ScrollViewer added to the parent.</summary>
        public static StackPanel AddStackPanel(this FrameworkElement parent, StackPanelDictionary stackPanelDictionary, bool scrollable = false)
        {
            return add(scrollable ? parent.AddScrollView() : parent, new StackPanel { Style = GetStyle(stackPanelDictionary) });
        }

        public static WrapPanel AddWrapPanel(this FrameworkElement parent, WrapPanelDictionary wrapPanelDictionary = default)
        {
            return add(parent, new WrapPanel { Style = GetStyle(wrapPanelDictionary) });
        }

        public static ScrollViewer AddScrollView(this FrameworkElement parent, ScrollViewDictionary scrollViewDictionary = default)
        {
            return add(parent, new ScrollViewer { Style = GetStyle(scrollViewDictionary) });
        }

        public static TreeView AddTreeView(this FrameworkElement parent, TreeViewDictionary treeViewDictionary)
        {
            return add(parent, new TreeView { Style = GetStyle(treeViewDictionary) });
        }

        public static TabControl AddTabControl(this FrameworkElement parent)
        {
            return add(parent, new TabControl());
        }

        public static TabItem AddTabItem(this TabControl tabControl, string header)
        {
            return add(tabControl, new TabItem { Header = header });
        }

        /// <summary>The values of an enum as items to choose from: each once, under its first-declared name, with its number as value.</summary>
        public static IEnumerable<KeyValue> GetSourceEnum(Type enumType)
        {
            var items = new List<KeyValue>();
            foreach (System.Enum value in System.Enum.GetValues(enumType).Cast<System.Enum>().Distinct())
            {
                items.Add(new KeyValue { Display = value.FirstName(), Value = Convert.ToInt32(value) });
            }
            return items;
        }

        /// <summary>
        /// Fills the list from the source: each item shows its displayPath property and gives its
        /// valuePath property as SelectedValue.
        /// </summary>
        public static void AddSource(this Selector selector, IEnumerable source, string valuePath, string displayPath)
        {
            selector.SelectedValuePath = valuePath;
            selector.DisplayMemberPath = displayPath;
            selector.ItemsSource = source;
        }

        /// <summary>Fills the list with the members of the enum; SelectedValue is the member's number.</summary>
        public static void AddSourceEnum(this Selector selector, Type enumType)
        {
            selector.AddSource(GetSourceEnum(enumType), nameof(KeyValue.Value), nameof(KeyValue.Display));
        }

        /// <summary>A button showing the image, if any, and after it the text, if any.</summary>
        private static ButtonCust addButton(FrameworkElement parent, string text, ImageSource image,
            ButtonDictionary buttonDictionary, ImageDictionary imageDictionary, LabelDictionary labelDictionary)
        {
            var button = add(parent, new ButtonCust { Style = GetStyle(buttonDictionary) });
            var content = new StackPanel { Orientation = Orientation.Horizontal };
            if (image != null)
            {
                button.Image = new Image { Source = image, Style = GetStyle(imageDictionary) };
                content.Children.Add(button.Image);
            }
            if (!string.IsNullOrEmpty(text))
            {
                button.Label = new Label { Content = text, Style = GetStyle(labelDictionary) };
                content.Children.Add(button.Label);
            }
            button.Content = content;
            return button;
        }

        private static T addWithCaption<T>(FrameworkElement parent, string caption, LabelDictionary labelDictionary, T field) where T : FrameworkElement
        {
            if (parent == null)
            {
                return field;
            }
            var panel = add(parent, new StackPanel { Orientation = Orientation.Horizontal });
            if (!string.IsNullOrEmpty(caption))
            {
                panel.AddLabel(caption, labelDictionary);
            }
            panel.Children.Add(field);
            return field;
        }

        private static T add<T>(FrameworkElement parent, T child) where T : UIElement
        {
            switch (parent)
            {
                case Panel panel:
                    panel.Children.Add(child);
                    break;
                case Decorator decorator:
                    decorator.Child = child;
                    break;
                case ContentControl contentControl:
                    contentControl.Content = child;
                    break;
                case ItemsControl itemsControl:
                    itemsControl.Items.Add(child);
                    break;
            }
            return child;
        }
    }
}
