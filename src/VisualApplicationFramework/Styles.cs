using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The styles of the screens, one per key: each style-key enum member (its type fixes the
    /// target control) and the few keys the code asks for by text.
    /// </summary>
    internal static class Styles
    {
        /// <summary>
        /// Shared by many styles and by the tree template; brush() freezes it, so one instance
        /// serves every element and thread.
        /// </summary>
        private static readonly Brush Primary = brush("#183c59");
        private static readonly Brush Light = brush("#f2f4f6");

        /// <summary>
        /// Each call builds new styles around the shared brushes. No key is a Type, so none of
        /// these styles applies by itself: an element gets one only when its Style is set to it.
        /// </summary>
        internal static ResourceDictionary Create()
        {
            var d = new ResourceDictionary();

            // Buttons come first, so a bare name shared with another dictionary finds the button.
            add(d, ButtonDictionary.Default, typeof(Button), margin(5), set(Control.PaddingProperty, new Thickness(5)));
            add(d, ButtonDictionary.ADD_CLIENT, typeof(Button), margin(5), set(Control.PaddingProperty, new Thickness(5)));
            add(d, ButtonDictionary.BigWidthAvailableButtonBase, typeof(Button), margin(5), set(FrameworkElement.MinWidthProperty, 260.0),
                set(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left), fontSize(16));
            add(d, ButtonDictionary.ButtonBasePayment, typeof(Button), margin(2), fontSize(16), set(Control.BackgroundProperty, Brushes.White),
                set(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            add(d, ButtonDictionary.ButtonItemLabel, typeof(Button), set(Control.BackgroundProperty, Brushes.Transparent),
                set(Control.BorderThicknessProperty, new Thickness(0)), set(Control.PaddingProperty, new Thickness(0)));
            add(d, ButtonDictionary.ButtonTransMenuDefault, typeof(Button), margin(3), set(Control.BackgroundProperty, Light));
            add(d, ButtonDictionary.ButtonTransMenuResize, typeof(Button), margin(3), fontSize(18), set(Control.BackgroundProperty, Light));
            add(d, ButtonDictionary.CashAccountNumber, typeof(Button), margin(5), set(Control.BackgroundProperty, Brushes.White));
            add(d, ButtonDictionary.CashBottomOrder23, typeof(Button), margin(2), set(Control.BackgroundProperty, Primary),
                set(Control.ForegroundProperty, Brushes.White), set(Control.BorderThicknessProperty, new Thickness(0)));
            add(d, ButtonDictionary.CashCounter, typeof(Button), margin(5, 0, 0, 0), set(Control.PaddingProperty, new Thickness(2)));
            add(d, ButtonDictionary.Circular, typeof(Button), margin(5), set(Control.BackgroundProperty, Brushes.Transparent),
                set(Control.BorderThicknessProperty, new Thickness(0)));
            add(d, ButtonDictionary.Cyneren1, typeof(Button), margin(5), fontSize(16), set(FrameworkElement.MinWidthProperty, 200.0));
            add(d, ButtonDictionary.ItemMainButton, typeof(Button), set(Control.BackgroundProperty, Brushes.White),
                set(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch), set(Control.PaddingProperty, new Thickness(5)));
            add(d, ButtonDictionary.NavigationButton, typeof(Button), set(Control.BackgroundProperty, Brushes.Transparent),
                set(Control.BorderThicknessProperty, new Thickness(0)));
            add(d, ButtonDictionary.ReadCode, typeof(Button), margin(5, 0, 0, 0), set(Control.PaddingProperty, new Thickness(2)));
            add(d, ButtonDictionary.XDiscVal, typeof(Button), margin(3), fontSize(16), set(Control.BackgroundProperty, Light));

            add(d, BorderDictionary.Rounded_Border, typeof(Border), margin(5), set(Border.CornerRadiusProperty, new CornerRadius(10)));
            add(d, BorderDictionary.BorderRow, typeof(Border), set(Border.BorderBrushProperty, Brushes.LightGray),
                set(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1)), set(Border.PaddingProperty, new Thickness(0, 2, 0, 2)));
            add(d, BorderDictionary.CashPopUpAccount, typeof(Border), set(Border.BackgroundProperty, Primary),
                set(Border.CornerRadiusProperty, new CornerRadius(10)));
            add(d, BorderDictionary.Popupbackground, typeof(Border), set(Border.BackgroundProperty, Light),
                set(Border.CornerRadiusProperty, new CornerRadius(10)));

            add(d, GridDictionary.Grid, typeof(Grid), set(Panel.BackgroundProperty, Brushes.Transparent));

            add(d, ImageDictionary.Default, typeof(Image), margin(2), set(FrameworkElement.HeightProperty, 32.0));
            add(d, ImageDictionary.Base, typeof(Image), margin(2, 2, 8, 2), set(FrameworkElement.HeightProperty, 32.0));
            add(d, ImageDictionary.BigBase, typeof(Image), margin(2), set(FrameworkElement.HeightProperty, 40.0));
            add(d, ImageDictionary.Button_Circular, typeof(Image), set(FrameworkElement.HeightProperty, 30.0));
            // By text, "CashAccountNumber" finds the button style above, so this image style and
            // the label one are reached only by enum key.
            add(d, ImageDictionary.CashAccountNumber, typeof(Image), margin(2), set(FrameworkElement.HeightProperty, 48.0));
            add(d, ImageDictionary.CashBottomImage, typeof(Image), margin(2), set(FrameworkElement.HeightProperty, 32.0));
            // The text "CashButton" finds this image style, not the label style further down.
            add(d, ImageDictionary.CashButton, typeof(Image), margin(2, 2, 8, 2), set(FrameworkElement.HeightProperty, 40.0));
            add(d, ImageDictionary.ItemImage, typeof(Image), margin(2));
            // The logo sits in a right-to-left stack; its own flow direction keeps it unmirrored.
            add(d, ImageDictionary.Logo, typeof(Image), set(FrameworkElement.FlowDirectionProperty, FlowDirection.LeftToRight));
            add(d, ImageDictionary.NavigationImage, typeof(Image), set(FrameworkElement.HeightProperty, 30.0));
            add(d, ImageDictionary.Nerp_26Px, typeof(Image), set(FrameworkElement.HeightProperty, 26.0));
            add(d, ImageDictionary.Nerp_28Px, typeof(Image), set(FrameworkElement.HeightProperty, 28.0));
            // No setters, yet setting it still keeps an element from picking up an implicit Image
            // style, leaving theme defaults. By text, "Nothing" finds this one.
            add(d, ImageDictionary.Nothing, typeof(Image));

            add(d, TreeViewItemDictionary.TreeViewItemClasic, typeof(TreeViewItem), margin(2), set(Control.PaddingProperty, new Thickness(2)));

            add(d, LabelDictionary.Default, typeof(Label), fontSize(14), vCentered());
            add(d, LabelDictionary.ADD_ARTICLE, typeof(Label), fontSize(14), vCentered());
            add(d, LabelDictionary.Appesantito, typeof(Label), fontSize(16), bold(), vCentered());
            add(d, LabelDictionary.Base_WithPaddingLeft, typeof(Label), fontSize(14), vCentered(), set(Control.PaddingProperty, new Thickness(10, 5, 5, 5)));
            add(d, LabelDictionary.Button, typeof(Label), fontSize(16), vCentered());
            add(d, LabelDictionary.ButtonBase, typeof(Label), fontSize(16), vCentered());
            add(d, LabelDictionary.CashAccountNumber, typeof(Label), fontSize(16), bold(), vCentered());
            add(d, LabelDictionary.CashBottomFontBold, typeof(Label), fontSize(12), bold(), vCentered(), set(Control.ForegroundProperty, Brushes.White));
            add(d, LabelDictionary.CashButton, typeof(Label), fontSize(16), vCentered());
            // The text "CashMove" resolves to this label; the text box and up-down CashMove styles
            // need their enum keys.
            add(d, LabelDictionary.CashMove, typeof(Label), fontSize(18), vCentered(), set(FrameworkElement.MinWidthProperty, 160.0));
            add(d, LabelDictionary.CashMoveMaxValue, typeof(Label), fontSize(18), vCentered(), set(Control.ForegroundProperty, Brushes.Gray));
            add(d, LabelDictionary.CashSettingBase, typeof(Label), fontSize(14), vCentered(), set(FrameworkElement.WidthProperty, 260.0));
            // The text "Cyneren" resolves here, not to the text block or window style of that
            // name.
            add(d, LabelDictionary.Cyneren, typeof(Label), fontSize(18), bold(), vCentered(), set(Control.ForegroundProperty, Primary));
            add(d, LabelDictionary.Global, typeof(Label), fontSize(16), vCentered());
            add(d, LabelDictionary.Home, typeof(Label), fontSize(14), vCentered());
            add(d, LabelDictionary.Menu, typeof(Label), fontSize(16), vCentered());
            add(d, LabelDictionary.NavigationLabel, typeof(Label), fontSize(14), vCentered(), set(Control.ForegroundProperty, Brushes.White));
            add(d, LabelDictionary.Nerp, typeof(Label), fontSize(18), bold(), vCentered(), set(Control.ForegroundProperty, Primary));
            add(d, LabelDictionary.Ok, typeof(Label), fontSize(18), vCentered());
            // The text "PopUp" resolves to this label; the window style of the same name is
            // reached only by key.
            add(d, LabelDictionary.PopUp, typeof(Label), fontSize(18), bold(), vCentered());
            add(d, LabelDictionary.PopUpBig, typeof(Label), fontSize(22), bold(), vCentered());
            add(d, LabelDictionary.PopUpLabelTitle, typeof(Label), fontSize(16), vCentered(), set(FrameworkElement.MinWidthProperty, 200.0));
            add(d, LabelDictionary.PopUpLabelValue, typeof(Label), fontSize(16), bold(), vCentered());
            add(d, LabelDictionary.PopupLabelLargeTitle, typeof(Label), fontSize(20), bold(), vCentered(), set(FrameworkElement.MinWidthProperty, 200.0));
            add(d, LabelDictionary.PopupLabelLargeValue, typeof(Label), fontSize(20), bold(), vCentered(), set(Control.ForegroundProperty, Primary));
            add(d, LabelDictionary.Primary_10_Bold_Centered_Right, typeof(Label), fontSize(10), bold(), vCentered(),
                set(Control.ForegroundProperty, Primary), set(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            add(d, LabelDictionary.Primary_7_SemiBold_Centered_Right, typeof(Label), fontSize(7), set(TextElement.FontWeightProperty, FontWeights.SemiBold),
                vCentered(), set(Control.ForegroundProperty, Primary), set(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            add(d, LabelDictionary.Search, typeof(Label), fontSize(16), vCentered());
            add(d, LabelDictionary.TotalCounter, typeof(Label), fontSize(18), bold(), vCentered());
            add(d, LabelDictionary.WaitPopup, typeof(Label), fontSize(18), bold(), vCentered());
            add(d, LabelDictionary._LabelDisplay, typeof(Label), fontSize(18), vCentered());
            add(d, LabelDictionary._LabelInLineMini, typeof(Label), fontSize(12), vCentered());
            add(d, LabelDictionary.body1, typeof(Label), fontSize(14), vCentered(), set(FrameworkElement.MinWidthProperty, 120.0));

            add(d, TextBoxDictionary.Default, typeof(TextBox), margin(5), fontSize(16), set(FrameworkElement.MinWidthProperty, 200.0));
            add(d, TextBoxDictionary.CashMove, typeof(TextBox), margin(5), fontSize(18), set(FrameworkElement.MinWidthProperty, 200.0));
            // The text "Cyneren1" resolves to the button style, so this one needs its enum key.
            add(d, TextBoxDictionary.Cyneren1, typeof(TextBox), margin(5), fontSize(18), set(FrameworkElement.MinWidthProperty, 300.0));
            // The text "Normal" lands on this text box; the up-down and check box Normal styles
            // need their keys.
            add(d, TextBoxDictionary.Normal, typeof(TextBox), margin(5), fontSize(14), set(FrameworkElement.MinWidthProperty, 200.0));
            // Fixed width with wrapping, so long text adds lines instead of widening the box.
            add(d, TextBoxDictionary.NormalWidth, typeof(TextBox), margin(5), fontSize(16), set(FrameworkElement.WidthProperty, 400.0),
                set(TextBox.TextWrappingProperty, TextWrapping.Wrap));
            // By text, "Nothing" finds the Image style; putting that on a TextBox throws, since a
            // style's target type must fit the element, so ask by enum key.
            add(d, TextBoxDictionary.Nothing, typeof(TextBox));
            add(d, TextBoxDictionary.SearchArticle, typeof(TextBox), margin(5), fontSize(18), set(FrameworkElement.MinWidthProperty, 300.0));
            add(d, TextBoxDictionary._VirtualTextBox042019, typeof(TextBox), margin(5), fontSize(18), set(FrameworkElement.MinWidthProperty, 250.0));

            add(d, TextBlockDictionary.Default, typeof(TextBlock), margin(10), fontSize(18), wrap());
            add(d, TextBlockDictionary.Cyneren, typeof(TextBlock), margin(10), fontSize(18), wrap(), set(TextElement.ForegroundProperty, Primary));
            add(d, TextBlockDictionary.Nothing, typeof(TextBlock));
            add(d, TextBlockDictionary.PopUpAsk, typeof(TextBlock), margin(10), fontSize(20), wrap(), set(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            add(d, TextBlockDictionary.TextBlock, typeof(TextBlock), margin(10), fontSize(16), wrap());
            add(d, TextBlockDictionary.TextBlockLarge, typeof(TextBlock), margin(10), fontSize(24), wrap());
            add(d, TextBlockDictionary.TitleLeft, typeof(TextBlock), margin(10), fontSize(20), bold(), wrap(), set(TextBlock.TextAlignmentProperty, TextAlignment.Left));
            add(d, TextBlockDictionary.pupWrapPn, typeof(TextBlock), margin(10), fontSize(18), wrap());

            add(d, StackPanelDictionary.CashRowButtons, typeof(StackPanel), set(StackPanel.OrientationProperty, Orientation.Horizontal),
                set(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            // Right to left, so each child added goes to the left of the ones before it.
            add(d, StackPanelDictionary.Centered_Horizontal_reverse, typeof(StackPanel), set(StackPanel.OrientationProperty, Orientation.Horizontal),
                set(FrameworkElement.FlowDirectionProperty, FlowDirection.RightToLeft), set(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            add(d, StackPanelDictionary.WithBtn, typeof(StackPanel), set(StackPanel.OrientationProperty, Orientation.Horizontal));

            // A font size set on a window is inherited by its content wherever a child's own style
            // does not set one.
            add(d, WindowsDictionary.Default, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary.AllWindows, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary.CUSTOMER, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary.CashMain, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Primary), set(Control.ForegroundProperty, Brushes.White));
            add(d, WindowsDictionary.CwmUr1, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Light));
            add(d, WindowsDictionary.Cyneren, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White), set(Control.ForegroundProperty, Primary));
            add(d, WindowsDictionary.DefaultNoText, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary.ERROR, typeof(Window), fontSize(16), set(Control.BackgroundProperty, brush("#fde8e8")), set(Control.ForegroundProperty, Brushes.DarkRed));
            add(d, WindowsDictionary.Item, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary.PopUp, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Light));
            add(d, WindowsDictionary.White, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Brushes.White));
            add(d, WindowsDictionary._DateSelect, typeof(Window), fontSize(16), set(Control.BackgroundProperty, Light));

            add(d, ScrollViewDictionary.CashTicketComposition, typeof(ScrollViewer), margin(2));

            add(d, WrapPanelDictionary.DefaultVerticalScrollable, typeof(WrapPanel), set(WrapPanel.OrientationProperty, Orientation.Vertical));
            add(d, WrapPanelDictionary.CynerenPopUp, typeof(WrapPanel), margin(5), set(WrapPanel.OrientationProperty, Orientation.Horizontal));
            add(d, WrapPanelDictionary.PopupOperationList, typeof(WrapPanel), margin(5), set(WrapPanel.OrientationProperty, Orientation.Vertical));

            add(d, DoubleUpDownDictionary.Normal, typeof(DoubleUpDown), margin(5), fontSize(14), set(FrameworkElement.WidthProperty, 200.0));
            add(d, DoubleUpDownDictionary.CashMove, typeof(DoubleUpDown), margin(5), fontSize(18), set(FrameworkElement.WidthProperty, 200.0));
            add(d, IntegerUpDownDictionary.Normal, typeof(IntegerUpDown), margin(5), fontSize(14), set(FrameworkElement.WidthProperty, 200.0));
            add(d, IntegerUpDownDictionary.CashMove, typeof(IntegerUpDown), margin(5), fontSize(18), set(FrameworkElement.WidthProperty, 200.0));

            add(d, DockPanelDictionary.Scroll_transparent, typeof(DockPanel), set(Panel.BackgroundProperty, Brushes.Transparent));
            add(d, DockPanelDictionary.PopUpNumpad, typeof(DockPanel), set(Panel.BackgroundProperty, Brushes.White));
            add(d, DockPanelDictionary.TabelOnTabNumPad, typeof(DockPanel), margin(5));

            add(d, CheckBoxDictionary.Normal, typeof(CheckBox), margin(5), fontSize(14), set(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            add(d, ComboboxDictionary.Default, typeof(ComboBox), margin(5), fontSize(14), set(FrameworkElement.MinWidthProperty, 200.0));

            // The template below binds neither border nor background, so settings for them on such
            // a tree show nothing.
            add(d, TreeViewDictionary.General_Simple, typeof(TreeView), set(Control.BorderThicknessProperty, new Thickness(0)),
                set(Control.TemplateProperty, simpleTreeView()));

            // Plain text keys: Add throws if an enum member above already filed the same name, so
            // these must not match any member name.
            add(d, "ButtonBaseCashClear", typeof(Button), margin(2), set(Control.BackgroundProperty, Brushes.White), set(Control.ForegroundProperty, Primary));
            add(d, "ButtonBaseCashTotal", typeof(Button), margin(2), set(Control.BackgroundProperty, brush("#2e7d32")), set(Control.ForegroundProperty, Brushes.White));
            add(d, "StackPanelItemTreeCategory", typeof(StackPanel), set(StackPanel.OrientationProperty, Orientation.Horizontal));
            add(d, "ImageItemTreeCategory", typeof(Image), set(Image.StretchProperty, Stretch.Uniform));
            add(d, "LabelItemTreeCategory", typeof(Label), margin(5, 0, 0, 0), vCentered());

            return d;
        }

        /// <summary>
        /// A tree under a title: the template names the title Label "Title" and the ScrollViewer
        /// around the items "_scrollViewer", for the screens to find.
        /// </summary>
        private static ControlTemplate simpleTreeView()
        {
            // Content is bound to nothing, so the title stays blank until code finds it by name,
            // after the template is applied, and sets it.
            var title = new FrameworkElementFactory(typeof(Label), "Title");
            title.SetValue(DockPanel.DockProperty, Dock.Top);
            title.SetValue(TextElement.FontWeightProperty, FontWeights.Bold);
            title.SetValue(TextElement.ForegroundProperty, Primary);
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer), "_scrollViewer");
            // Hidden, not Disabled: the bar is not drawn but the content still scrolls, for
            // example by mouse wheel.
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            // Without the presenter the tree's items would not be shown at all.
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var root = new FrameworkElementFactory(typeof(DockPanel));
            // Order matters: the title docks on top first, and the panel stretches its last child,
            // the scroller, over the space left.
            root.AppendChild(title);
            root.AppendChild(scroll);
            return new ControlTemplate(typeof(TreeView)) { VisualTree = root };
        }

        /// <summary>
        /// Files the style under its key and, if no earlier style took it, under the key's name, for
        /// CiD.GetStyle(string).
        /// </summary>
        private static void add(ResourceDictionary d, object key, System.Type targetType, params Setter[] setters)
        {
            // The target type must fit the element the style is set on; otherwise WPF throws when
            // applying it.
            var style = new Style(targetType);
            foreach (var setter in setters)
            {
                style.Setters.Add(setter);
            }
            // Sealed before filing, so no holder of the shared style can change its setters; later
            // edits throw.
            style.Seal();
            // An equal key already in the dictionary makes Add throw, so each key may be filed
            // once.
            d.Add(key, style);
            // A string key is already its own name; filing it twice would throw.
            if (!(key is string) && !d.Contains(key.ToString()))
            {
                // Only the first style with a given name gets it: "Default" goes to the button
                // style, and a label asking for "Default" by text receives a Button style, which
                // throws when applied.
                d.Add(key.ToString(), style);
            }
        }

        /// <summary>
        /// The value is kept boxed as given and checked against the property type when the style
        /// seals, so double properties need 260.0, not 260; an int there throws.
        /// </summary>
        private static Setter set(DependencyProperty property, object value)
        {
            return new Setter(property, value);
        }

        private static Setter margin(double all)
        {
            return set(FrameworkElement.MarginProperty, new Thickness(all));
        }

        /// <summary>
        /// Thickness order is left, top, right, bottom: margin(5, 0, 0, 0) puts 5 on the left only.
        /// </summary>
        private static Setter margin(double left, double top, double right, double bottom)
        {
            return set(FrameworkElement.MarginProperty, new Thickness(left, top, right, bottom));
        }

        /// <summary>
        /// Control and TextBlock own this same property, so one setter serves labels, boxes,
        /// windows and text blocks; it also inherits down the tree.
        /// </summary>
        private static Setter fontSize(double size)
        {
            return set(TextElement.FontSizeProperty, size);
        }

        private static Setter bold()
        {
            return set(TextElement.FontWeightProperty, FontWeights.Bold);
        }

        /// <summary>
        /// A content alignment, so it acts only on Control types; here only label styles use it.
        /// </summary>
        private static Setter vCentered()
        {
            return set(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
        }

        private static Setter wrap()
        {
            return set(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
        }

        private static Brush brush(string color)
        {
            // ConvertFromString throws on text it cannot parse; for Primary and Light that
            // surfaces as a TypeInitializationException the first time Styles is touched.
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            // A frozen brush cannot change, which lets every style share it; any later attempt to
            // change it throws.
            brush.Freeze();
            return brush;
        }
    }
}
