/*
 * A dialog lists the lines of one document in a virtualized grid and hands the user's choice back
 * through SelectedItem, or through SelectedItems when a checkbox column allows several rows. The
 * window gives a TicketProvider its _getFilter delegate. The provider invokes that delegate while
 * counting rows and then reuses the captured filter when it fetches pages. _getFilter reads _docId
 * each time it is invoked, not when the delegate is handed over. Enter and Escape go to the Select
 * and Cancel handlers, a double-click confirms, and closing without DialogResult true empties the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using Common.Helper;
using Common.Model;
using Common.StringFormat;
using DbCashManager;
using SymeLor.Classes;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Model.Filter;
using System.Windows.Controls.Primitives;
using StandardHelper.ExceptionH;


namespace SymeLor.Windows.Discovery
{
    /// <summary>
    /// Interaction logic for DiscoveryTicket.xaml
    /// </summary>
    public partial class DiscoveryTicket : DiscoveryAncestral
    {
        /// <summary>
        /// Created in the constructor, then disposed and set to null in OnDispose.
        /// </summary>
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<DocumentLinesModel> _virtualNavigator;
        private IItemsProvider<DocumentLinesModel> _provider;
        /// <summary>
        /// Read by _getFilter on every invocation, so assigning it after the provider is built
        /// still reaches the filter.
        /// </summary>
        private long _docId;

        /// <summary>
        /// Set by the selection, double-click and setSelectedRows paths, and reset to null on an
        /// unconfirmed close.
        /// </summary>
        public DocumentLinesModel SelectedItem { get; set; }
        /// <summary>
        /// Filled only in Multiple mode by setSelectedRows; resets give an empty array rather than
        /// null.
        /// </summary>
        public DocumentLinesModel[] SelectedItems;

        public DiscoveryTicket(System.Windows.Controls.SelectionMode selectionMode, long documentID, string ticketNo)
        {
            InitializeComponent();
            IsCash = true;
            DiscoveryInit(selectionMode, NerpLabels._Labels.Labels.DiscoveryTicket + " " + ticketNo);
            Filter.Visibility = Visibility.Collapsed;

            _provider = new TicketProvider(_getFilter);
            // Multi-row selection is enabled only for Multiple mode, the same test
            // _initColumnsBinding uses to add the checkbox column.
            _virtualNavigator = new VirtualRepeater<DocumentLinesModel>(_provider, _initColumnsBinding, 100, selectionMode == System.Windows.Controls.SelectionMode.Multiple);
            _docId = documentID;
            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);
            _virtualNavigator.OnMouseDoubleClick += virtualNavigator_OnMouseDoubleClick;
            _virtualNavigator.OnSelectionChanged += virtualNavigator_OnSelectionChanged;
            // Preview lets Enter and Escape act before the DataGrid handles them itself, for
            // example before Enter moves to the next row.
            _virtualNavigator.DataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;
            // The filter box and search button are hidden, but F1 in the box or a click on the
            // button still reloads the grid.
            Filter.KeyUp += filter_KeyUp;
            Button_Search.Click += button_Search_Click;
            Button_Search.Visibility = Visibility.Collapsed;
            this.Closing += discoveryTicket_Closing;
            this.Loaded += onLoaded;
            Button_Cancel.FontSize = ResizedView.FontM;
            Button_Select.FontSize = ResizedView.FontM;
            Filter.FontSize = ResizedView.FontM;
            LblFilter.FontSize = ResizedView.FontM;
            LblFilter.Visibility = Visibility.Collapsed;
            TitleLabel.FontSize = ResizedView.FontL;
            _virtualNavigator.LblTotalItems.FontSize = ResizedView.FontS;
            _virtualNavigator.DataGrid.FontSize = ResizedView.FontM;
            // The window follows the current view size: 1920 by 1080 gives 1536 by 864.
            this.Height = ResizedView.CurrHeight * 0.80;
            this.Width = ResizedView.CurrWidth * 0.80;
        }

        /// <summary>
        /// Begins a touch scroll by finding the grid's ScrollViewer and, when the pointer is over
        /// it, recording the touch point and current offsets. It shows the scroll-all cursor only
        /// when the content is larger than the viewport in either direction.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            Scrolling = false;

            ScrollViewer SVDataGrid = GetScrollViewer(_virtualNavigator.DataGrid);

            // With no ScrollViewer in the grid's visual tree the touch is ignored, and CurrScroll
            // keeps its previous value.
            if (SVDataGrid == null) return;

            // A touch outside the grid sets CurrScroll to null, which skips the recording below.
            if (SVDataGrid.IsMouseOver) CurrScroll = SVDataGrid; else CurrScroll = null;

            if (CurrScroll != null)
            {
                ScrollStartPoint = e.GetTouchPoint(this).Position;
                ScrollStartOffset.X = CurrScroll.HorizontalOffset;
                ScrollStartOffset.Y = CurrScroll.VerticalOffset;
                Cursor = (CurrScroll.ExtentWidth > CurrScroll.ViewportWidth) ||
                                (CurrScroll.ExtentHeight > CurrScroll.ViewportHeight) ?
                                Cursors.ScrollAll : Cursors.Arrow;

            }

        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }
        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
        /// <summary>
        /// Depth-first search that returns the first ScrollViewer descendant. It returns null for a
        /// null element or when none exists, and the loop condition stops at the first hit. A child
        /// that is not a UIElement recurses with null and ends that branch.
        /// </summary>
        public static ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null)
                return null;

            ScrollViewer retour = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && retour == null; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                    retour = (ScrollViewer)(VisualTreeHelper.GetChild(element, i));
                else
                    retour = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
            }
            return retour;
        }
        /// <summary>
        /// Both results are cleared first, so a null selection from the repeater leaves nothing
        /// selected. Single mode fills only SelectedItem with the first row; Multiple mode fills
        /// only SelectedItems.
        /// </summary>
        protected override void setSelectedRows()
        {
            SelectedItem = null;
            SelectedItems = new DocumentLinesModel[0];

            var selRows = _virtualNavigator.GetSelectedRow();
            if (selRows != null)
            {
                if (SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    // The type test gives null instead of casting when the rows are not a
                    // DocumentLinesModel sequence.
                    SelectedItem = selRows is IEnumerable<DocumentLinesModel> ? selRows.Cast<DocumentLinesModel>().First() : null;
                }
                else
                {
                    SelectedItems = selRows.Cast<DocumentLinesModel>().ToArray();
                }
            }
        }
        /// <summary>
        /// Rows are requested only once the window has loaded.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }

        /// <summary>
        /// Builds a new filter on every call. All = true makes getStartAndStopVirtualization return
        /// the whole result, so each FetchRange returns every matching line whatever page is asked
        /// for. FetchRange overwrites ItemsPerPage with the requested count.
        /// </summary>
        private GenericFilter _getFilter()
        {
            var f = new DocumentLinesFilter(_docId);
            f.ItemsPerPage = 50;
            f.All = true;
            return f;
        }
        /// <summary>
        /// Columns bind by DocumentLinesModel property name, and the checkbox column bound to
        /// Selected comes first only in Multiple mode. Code sizes to its content; the other five
        /// columns share the remaining width equally at 1.5 stars each.
        /// </summary>
        private void _initColumnsBinding(DataGrid gridView)
        {
            if (SelectionMode == System.Windows.Controls.SelectionMode.Multiple)
            {
                SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "",
                      new DataGridLength(30, DataGridLengthUnitType.Pixel),
                      false, true, gridView);
                gridView.Columns.Add(SelectorColumn);
            }
            gridView.Columns.Add(new DataGridColumnTxt("ItemCode", Labels.Code, new DataGridLength(1, DataGridLengthUnitType.Auto), true));
            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(1.5, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Quantity", Labels.Quantity, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Numeric));
            gridView.Columns.Add(new DataGridColumnTxt("UnitPrice", Labels.Price, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Currency));
            gridView.Columns.Add(new DataGridColumnTxt("DiscountUnitPrice", Labels.DiscountUnitPrice, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Currency));
            gridView.Columns.Add(new DataGridColumnTxt("TotalLineVat", Labels.Total, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Currency));
        }
        /// <summary>
        /// The clicked row becomes SelectedItem and the dialog closes with DialogResult true. If no
        /// DocumentLinesModel is selected, SelectedItem stays null and the window stays open.
        /// </summary>
        private void virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.SelectedItem = null;
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                DocumentLinesModel line = dataGrid.SelectedItem as DocumentLinesModel;
                if (line != null)
                {
                    this.SelectedItem = line;
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }
        /// <summary>
        /// Tracks only SelectedItem; SelectedItems is left to setSelectedRows.
        /// </summary>
        private void virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = null;
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                DocumentLinesModel line = dataGrid.SelectedItem as DocumentLinesModel;
                if (line != null)
                {
                    this.SelectedItem = line;
                }
            }
        }

        /// <summary>
        /// Setting Handled stops the grid from also processing Enter or Escape after the buttons'
        /// handlers run.
        /// </summary>
        private void dataGrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Select_Click(sender, e);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Button_Cancel_Click(sender, e);
                e.Handled = true;
            }
        }
        private void button_Search_Click(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }
        private void filter_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 is the only key that reloads; other keys pass through.
            if (e.Key == Key.F1)
            {
                _virtualNavigator.Refresh();
                e.Handled = true;
            }
        }
        private void discoveryTicket_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cancelling or closing without confirming clears the selection, so the caller
                // cannot read a line that was only highlighted.
                if (this.DialogResult != true)
                {
                    SelectedItem = null;
                    SelectedItems = new DocumentLinesModel[0];
                }
            }
            catch (Exception ex)
            {
                // If clearing the selection throws, the error is logged and the dialog reports
                // false.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
                this.DialogResult = false;
            }
        }
        private void btnAddNewClient_Click(object sender, RoutedEventArgs e)
        {
            // Confirms with DialogResult true without touching the current selection.
            this.DialogResult = true;
            this.Close();
        }
        protected override void OnDispose()
        {
            // After this, both references are null, so the grid and provider cannot be used again.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }
        protected override void OnFinalize()
        {

        }
    }
    /// <summary>
    /// Gives the repeater the count and the pages of a document's lines. Each call opens and
    /// disposes its own SymeLorEntities context.
    /// </summary>
    public class TicketProvider : IItemsProvider<DocumentLinesModel>
    {
        /// <summary>
        /// The filter captured by the last FetchCount whose delegate returned a
        /// DocumentLinesFilter; FetchRange reads and changes this same instance.
        /// </summary>
        private DocumentLinesFilter _filter;
        private GetFilter _getFilter;

        public TicketProvider(GetFilter getFilter)
        {
            _getFilter = getFilter;
        }
        /// <summary>
        /// Counts lines of the document that have no OpenBill on their document, a Quantity above
        /// 0, a positive Quantity plus ReturnedQuantity (null counts as 0), and Returned not true.
        /// For Quantity 3 and ReturnedQuantity -3 the sum is 0, so the line is left out. A missing
        /// delegate, another filter type or an exception gives 0 and leaves _filter unchanged.
        /// </summary>
        public int FetchCount()
        {
            try
            {
                var f = _getFilter?.Invoke();
                if (f is DocumentLinesFilter docLinesfilter)
                {
                    _filter = docLinesfilter;
                    using (var context = new SymeLorEntities(true, 60))
                    {
                        return context.DocumentLines.Where(w => w.Documents.ID == docLinesfilter.DocId
                        && w.Documents.OpenBill == null
                        && w.Quantity > 0
                        && (w.Quantity + (w.ReturnedQuantity ?? 0)) > 0
                        && w.Returned != true).Count();
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Logger.DebugError(ex, (int)LogCodes.ExceptionRaised);
                return 0;
            }
        }
        /// <summary>
        /// The lines of the page asked for, from the same lines FetchCount counts, in the order
        /// they were sold. Like the count, it uses the filter stored by the last FetchCount.
        /// </summary>
        public IList<DocumentLinesModel> FetchRange(int startIndex, int count)
        {
            try
            {
                var docLinesfilter = _filter;
                if (docLinesfilter != null)
                {
                    // The page comes from integer division: startIndex 120 with count 50 gives
                    // page 2 and start 100. A count of 0 throws DivideByZeroException, which the
                    // catch turns into an empty list.
                    docLinesfilter.ItemsPerPage = count;
                    docLinesfilter.CurrentPage = startIndex / count;

                    using (var context = new SymeLorEntities(true, 60))
                    {
                        // Same predicate as FetchCount; the two must change together or the total
                        // shown and the rows fetched disagree.
                        var query = context.DocumentLines.Where(w => w.Documents.ID == docLinesfilter.DocId
                        && w.Documents.OpenBill == null
                        && w.Quantity > 0
                        && (w.Quantity + (w.ReturnedQuantity ?? 0)) > 0
                        && w.Returned != true);

                        // The range is clamped against a fresh count, so rows added or removed
                        // since FetchCount are reflected here.
                        var (start, stop) = getStartAndStopVirtualization(query.Count(), docLinesfilter);

                        // Ordering by ID gives Skip and Take a fixed order. UnitPrice,
                        // DiscountUnitPrice and TotalLineVat come from PriceUnit, DiscountPrice
                        // and TotalLine, and ItemCode is read through Items.
                        return query.OrderBy(o => o.ID).Skip(start).Take(stop - start).Select(docLine => new DocumentLinesModel()
                        {
                            ID = docLine.ID,
                            ItemId = docLine.ItemId,
                            ItemCode = docLine.Items.ItemCode,
                            Description = docLine.Description,
                            Quantity = docLine.Quantity,
                            UnitPrice = docLine.PriceUnit,
                            DiscountUnitPrice = docLine.DiscountPrice,
                            TotalLineVat = docLine.TotalLine
                        }).ToList();
                    }
                }
                // Until a FetchCount has captured a filter, every page is empty.
                return new List<DocumentLinesModel>();
            }
            catch (Exception ex)
            {
                Logger.DebugError(ex, (int)LogCodes.ExceptionRaised);
                return new List<DocumentLinesModel>();
            }
        }
        /// <summary>
        /// Turns page settings into a half-open range from start to stop, clamped to count. With
        /// count 130, page 2 and 50 per page: start 100, stop 150 clamped to 130, so 30 rows. A
        /// stop of 0, or page 0 with 0 per page, widens stop to count. All overrides everything
        /// with 0 to count.
        /// </summary>
        private (int,int) getStartAndStopVirtualization(int count, GenericFilter filter)
        {
            int start = filter.CurrentPage * filter.ItemsPerPage;
            int stop = start + filter.ItemsPerPage;

            if (stop > count)
                stop = count;

            if (stop == 0)
                stop = count;

            if (filter.CurrentPage == 0 && filter.ItemsPerPage == 0)
                stop = count;

            if (filter.All)
            {
                start = 0;
                stop = count;
            }

            return (start, stop);
        }
    }
}
