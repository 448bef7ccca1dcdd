using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Base of the search windows: a title, a filter row, the list that the window adds to
    /// MainDockPanel, and the select and cancel buttons. The window keeps its result up to date
    /// from the list; the caller reads it once the dialog is closed.
    /// </summary>
    public abstract class DiscoveryAncestral : Window
    {
        /// <summary>
        /// The buttons at the end of the filter row, after the search button.
        /// </summary>
        protected readonly StackPanel _filterPanel;

        /// <summary>
        /// Offsets of CurrScroll when the touch began. A field, so the window can set X and Y apart.
        /// </summary>
        protected Point ScrollStartOffset;

        private bool _isCash;

        public DiscoveryAncestral()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            TitleLabel = new Label
            {
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            LblFilter = new Label
            {
                Content = "Filtro",
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Filter = new TextBox
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5)
            };
            Button_Search = newButton("Cerca");
            Button_Select = newButton("Seleziona");
            Button_Cancel = newButton("Annulla");
            Button_Select.Click += Button_Select_Click;
            Button_Cancel.Click += Button_Cancel_Click;

            _filterPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            _filterPanel.Children.Add(Button_Search);

            var filterRow = new DockPanel();
            DockPanel.SetDock(LblFilter, Dock.Left);
            filterRow.Children.Add(LblFilter);
            DockPanel.SetDock(_filterPanel, Dock.Right);
            filterRow.Children.Add(_filterPanel);
            filterRow.Children.Add(Filter);

            var buttonRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            buttonRow.Children.Add(Button_Cancel);
            buttonRow.Children.Add(Button_Select);

            MainDockPanel = new DockPanel();

            var root = new DockPanel
            {
                Margin = new Thickness(10)
            };
            DockPanel.SetDock(TitleLabel, Dock.Top);
            root.Children.Add(TitleLabel);
            DockPanel.SetDock(filterRow, Dock.Top);
            root.Children.Add(filterRow);
            DockPanel.SetDock(buttonRow, Dock.Bottom);
            root.Children.Add(buttonRow);
            root.Children.Add(MainDockPanel);
            Content = root;
        }

        ~DiscoveryAncestral()
        {
            OnFinalize();
        }

        /// <summary>
        /// On the till's touch screen the window uses a larger font.
        /// </summary>
        public bool IsCash
        {
            get { return _isCash; }
            set
            {
                _isCash = value;
                FontSize = value ? 20 : SystemFonts.MessageFontSize;
            }
        }

        protected Label TitleLabel { get; }

        protected Label LblFilter { get; }

        protected TextBox Filter { get; }

        protected Button Button_Search { get; }

        protected Button Button_Select { get; }

        protected Button Button_Cancel { get; }

        /// <summary>
        /// Where the window puts its list; it takes the space between the filter row and the
        /// buttons.
        /// </summary>
        protected DockPanel MainDockPanel { get; }

        protected SelectionMode SelectionMode { get; private set; }

        /// <summary>
        /// Set once the current touch has dragged CurrScroll; the window clears it at the next touch.
        /// </summary>
        protected bool Scrolling { get; set; }

        /// <summary>
        /// The scroll viewer that the current touch drags, chosen by the window when the touch begins.
        /// </summary>
        protected ScrollViewer CurrScroll { get; set; }

        protected Point ScrollStartPoint { get; set; }

        /// <summary>
        /// The check-box column of a multiple selection, when the window has one.
        /// </summary>
        protected DataGridCheckBoxColumnCustom SelectorColumn { get; set; }

        /// <summary>
        /// The window's list; null once it has been released.
        /// </summary>
        protected abstract object GetVirtualNavigator();

        /// <summary>
        /// Releases the window's list. Called when the window closes, while it still has a list.
        /// </summary>
        protected abstract void OnDispose();

        protected abstract void OnFinalize();

        /// <summary>
        /// Takes the window's result from the selected rows of its list before a confirmed dialog
        /// closes. Without an override the result is the one kept on each selection change.
        /// </summary>
        protected virtual void setSelectedRows()
        {
        }

        protected void DiscoveryInit(SelectionMode selectionMode, string title, WindowsDictionary style = WindowsDictionary.Default)
        {
            SelectionMode = selectionMode;
            Title = title;
            TitleLabel.Content = title;
            Style = CiD.GetStyle(style.ToString());
        }

        protected void Button_Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        protected void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Called by the selector column when a row is checked or unchecked.
        /// </summary>
        protected void SelectorHandler(object sender, RoutedEventArgs e)
        {
            setSelectedRows();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Whichever way the dialog was confirmed (button, Enter, double click), the result is
            // taken while the list is still there.
            if (DialogResult == true)
            {
                setSelectedRows();
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (GetVirtualNavigator() != null)
            {
                OnDispose();
            }
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            base.OnPreviewTouchMove(e);
            if (CurrScroll == null)
            {
                return;
            }

            if (DragScroll.Follow(CurrScroll, ScrollStartOffset, ScrollStartPoint - e.GetTouchPoint(this).Position, Scrolling))
            {
                Scrolling = true;
                e.Handled = true;
            }
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);
            if (CurrScroll == null)
            {
                return;
            }

            // A touch that scrolled the list doesn't also pick the row it was lifted on.
            if (Scrolling)
            {
                e.Handled = true;
            }
            CurrScroll = null;
            Cursor = null;
        }

        private static Button newButton(string text)
        {
            return new Button
            {
                Content = text,
                MinWidth = 120,
                Margin = new Thickness(5),
                Padding = new Thickness(10, 5, 10, 5)
            };
        }
    }
}
