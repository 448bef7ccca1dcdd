using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework.Controls.CustomControl;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Base of a till page: a borderless maximised window whose content is MainPanels, with its
    /// own title bar (WinPanels and its buttons and labels) built by the page. A press on one of
    /// the page's scroll viewers (CurrScroll, chosen by the page) scrolls it by dragging.
    /// </summary>
    public class PageCashAncestral : Window
    {
        /// <summary>
        /// Offsets of CurrScroll when the press began. A field, so the page can set X and Y apart.
        /// </summary>
        protected Point ScrollStartOffset;

        public PageCashAncestral()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
        }

        protected DockPanel MainPanels { get; private set; }

        protected DockPanel WinPanels { get; set; }

        protected ButtonCust BtnClose { get; set; }

        protected ButtonCust BtnchangeWinMode { get; set; }

        protected ButtonCust BtnMinimize { get; set; }

        protected Label LblDateTime { get; set; }

        protected Label LblUser { get; set; }

        protected Label LblCashName { get; set; }

        protected RowDefinition LastRow { get; set; }

        protected int ClickCount { get; set; }

        /// <summary>
        /// Set when the current press has dragged CurrScroll; the page clears it at the next press.
        /// </summary>
        protected bool Scrolling { get; set; }

        protected ScrollViewer CurrScroll { get; set; }

        protected Point ScrollStartPoint { get; set; }

        /// <summary>
        /// False after a press that scrolled, so releasing it over a button is not taken as a click.
        /// </summary>
        protected bool CanButtonClick
        {
            get { return !Scrolling; }
        }

        /// <summary>
        /// Builds the page's content, MainPanels, where the page docks its parts.
        /// </summary>
        public void InitializeComponent()
        {
            MainPanels = new DockPanel();
            Content = MainPanels;
        }

        /// <summary>
        /// The page is built in code: there is no markup whose elements or events need connecting.
        /// </summary>
        public void Connect(int connectionId, object target)
        {
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (CurrScroll == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (DragScroll.Follow(CurrScroll, ScrollStartOffset, ScrollStartPoint - e.GetPosition(this), Scrolling))
            {
                Scrolling = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            CurrScroll = null;
            Cursor = null;
        }
    }
}
