/*
 * A WPF selection dialog lists customers in a virtualized grid and hands the chosen row, or a
 * request to add a new customer, back to the caller. The constructor wires a CustomersProvider to
 * a VirtualRepeater, and the provider reads the current filter text through the _getFilter
 * delegate. A refresh (on load, from the search button or on F1) makes the provider run
 * FetchCount, which stores the filter, and FetchRange, which pages rows using that stored filter.
 * Double-click or Enter confirms through DialogResult, and the Closing handler clears SelectedItem
 * unless the dialog was confirmed.
 */
using Common.Helper;
using Common.Model.Filter;
using DbCashManager;
using SymeLor.Classes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using CynerenLabels._Labels;
using _Labels = CynerenLabels._Labels;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Controls.CustomControl;
using Common.Model;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework;
using Common.Helper.Extention;
using Common.Enum;
using System.Windows.Documents;
using ServiceStack;
using StandardHelper.ExceptionH;

namespace SymeLor.Windows.Discovery
{
    /// <summary>
    /// Interaction logic for DiscoveryCustomer.xaml
    /// </summary>


    public partial class DiscoveryCustomer : DiscoveryAncestral
    {
        /// <summary>
        /// Grid control holding the rows; built in the constructor, disposed and set to null in
        /// OnDispose, so it must not be used after disposal.
        /// </summary>
        private VirtualRepeater<CustomerModel> _virtualNavigator;  // per migliorare le perfomance di caricamento dati
        private IItemsProvider<CustomerModel> _provider;  // per migliorare le perfomance di caricamento dati
        /// <summary>
        /// Read by the caller after the dialog closes; it follows the grid highlight and is cleared
        /// on closing unless DialogResult is true.
        /// </summary>
        public CustomerModel SelectedItem { get; set; }
        /// <summary>
        /// Set only by the add button. That path also sets DialogResult true, so SelectedItem is
        /// not cleared and may still hold a highlighted row.
        /// </summary>
        public Boolean AddNewCustomer { get; set; }

        long _pricegroupId;

        Button _btnAddNewClient = null;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="selectionMode"></param>
        /// <param name="startFilter"></param>
        /// <param name="pricegroupId"></param>
        public DiscoveryCustomer(SelectionMode selectionMode, string startFilter, long pricegroupId) : base()
        {
            InitializeComponent();
            AddNewCustomer = false; 
            IsCash = true;
            _pricegroupId = pricegroupId;

            DiscoveryInit(selectionMode, _Labels.Labels.Customers, WindowsDictionary.CUSTOMER);

            // A null start filter becomes empty so the Trim call below cannot throw.
            if (startFilter == null)
            {
                startFilter = "";
            }
            Filter.Text = startFilter.Trim();
   
            // The provider gets a delegate rather than a filter value, so every count rereads the
            // text box as it is at that moment.
            _provider = new CustomersProvider(_getFilter);  // per migliorare le perfomance di caricamento dati

            // The last argument enables multi-row selection only for SelectionMode.Multiple;
            // _initColumnsBinding is handed over so the repeater builds the grid columns itself.
            _virtualNavigator = new VirtualRepeater<CustomerModel>(_provider, _initColumnsBinding, 100, selectionMode == SelectionMode.Multiple);  // per migliorare le perfomance di caricamento dati
            MainDockPanel.LastChildFill = true;
            MainDockPanel.Children.Add(_virtualNavigator);

            _virtualNavigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            _virtualNavigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;
            _virtualNavigator.DataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;
            Filter.KeyUp += filter_KeyUp;
            Button_Search.Click += button_Search_Click;

            // The add button goes into the filter panel, and its click closes the dialog with
            // AddNewCustomer set.
            _btnAddNewClient = CiD.AddButton(_filterPanel, _Labels.Labels.Add_Img.ToBitmap(), LabelDictionary.ADD_ARTICLE, ButtonDictionary.ADD_CLIENT);
            _btnAddNewClient.Click += BtnAddNewClient_Click;

            Closing += discoveryCustomer_Closing;
            Loaded += onLoaded;

            Button_Cancel.FontSize = ResizedView.FontM;
            Button_Select.FontSize = ResizedView.FontM;

            Filter.FontSize = ResizedView.FontM;
            LblFilter.FontSize = ResizedView.FontM;
            TitleLabel.FontSize = ResizedView.FontL;
            
            _virtualNavigator.LblTotalItems.FontSize = ResizedView.FontS;
            _virtualNavigator.DataGrid.FontSize = ResizedView.FontM;

            // The window takes 80% of the current height and width; for example, a 1000-pixel
            // height gives 800.
            Height = ResizedView.CurrHeight * 0.8;
            Width = ResizedView.CurrWidth * 0.8;
        }



        /// <summary>
        /// Starts a touch drag: it resets Scrolling and records the grid's scroll viewer, start
        /// point and offsets in the base-class fields. Base is not called.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {

            Scrolling = false;

            ScrollViewer scrollViewer = GetScrollViewer(_virtualNavigator.DataGrid);
            // If the grid has no scroll viewer yet, CurrScroll keeps its previous value.
            if (scrollViewer == null)
                return;

            if (scrollViewer.IsMouseOver)
            {
                CurrScroll = scrollViewer;
            }
            else
                CurrScroll = null;

            if (CurrScroll != null)
            {
                ScrollStartPoint = (e.GetTouchPoint(this)).Position;
                ScrollStartOffset.X = CurrScroll.HorizontalOffset;
                ScrollStartOffset.Y = CurrScroll.VerticalOffset;

                // ScrollAll is shown only when the content is larger than the viewport in either
                // direction; otherwise the cursor stays an arrow.
                this.Cursor = CurrScroll.ExtentWidth > CurrScroll.ViewportWidth ||
                    CurrScroll.ExtentHeight > CurrScroll.ViewportHeight ?
                    System.Windows.Input.Cursors.ScrollAll : System.Windows.Input.Cursors.Arrow;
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

        /// <summary>
        /// Lets the base class reach the grid control; it returns null after OnDispose.
        /// </summary>
        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found. The
        /// loop stops as soon as one is set, and a child that is not a UIElement recurses with null
        /// and yields null.
        /// </summary>
        public static ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null) return null;
            ScrollViewer scrollViewer = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && scrollViewer == null; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                    scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(element, i);
                else
                    scrollViewer = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
            }

            return scrollViewer;
        }


        private void onLoaded(object sender, RoutedEventArgs e)
        {
            //sono needed to refresh grids becose in the first render someone see black rows"
            _virtualNavigator.Refresh();
        }


        /// <summary>
        /// Called by the provider, possibly off the UI thread, so the text box is read through the
        /// synchronous Dispatcher.Invoke. Empty text leaves the filter null, which means no name
        /// filter; other text is lowercased.
        /// </summary>
        private Common.Model.Filter.GenericFilter _getFilter()
        {
            string filter = null;
            this.Dispatcher.Invoke(() =>
            {
                if (Filter?.Text.IsNullOrEmpties() == false)
                {
                    filter = Filter.Text.ToLower();
                }
            });
            
            // ItemsPerPage here is replaced by FetchRange with the page size the repeater asks
            // for.
            return new CustomersFilter("", null, false, false) 
            {
                Customer = filter,
                ItemsPerPage = 50
            };
        }


        /// <summary>
        /// Initializes the columns
        /// </summary>
        private void _initColumnsBinding(DataGrid gridView)  // per migliorare le perfomance di caricamento dati
        {
            // Columns bind by property name, and the star widths 3:1:1:1 give the customer name
            // 3/6, half the grid width.
            gridView.Columns.Add(new DataGridColumnTxt("Customer", _Labels.Labels.Customer, new DataGridLength(3, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("Address", _Labels.Labels.Address, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("Cell", _Labels.Labels.Cell, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("FiscalCode", _Labels.Labels.FiscalCode, new DataGridLength(1, DataGridLengthUnitType.Star)));
        }

        /// <summary>
        /// Event called when the user chooses to click on the selected list content
        /// </summary>
        /// <param name="e"></param>
        void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Cleared first, so double-clicking where there is no customer row leaves nothing
            // selected and the dialog open.
            SelectedItem = null;
            DataGrid dataTable = sender as DataGrid;
            if (dataTable != null)
            {
                CustomerModel entity = dataTable.SelectedItem as CustomerModel;
                if (entity != null)
                {
                    SelectedItem = entity;
                    // Setting DialogResult true before Close keeps SelectedItem from being cleared
                    // by the Closing handler.
                    DialogResult = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// Follows the highlight without closing; the value survives only if the dialog is later
        /// confirmed.
        /// </summary>
        void _virtualNavigator_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItem = null;
            DataGrid dataTable = sender as DataGrid;
            if (dataTable != null)
            {
                CustomerModel entity = dataTable.SelectedItem as CustomerModel;
                if (entity != null)
                {
                    SelectedItem = entity;
                }
            }
        }

        /// <summary>
        /// Event intercepts the pressing of the keyboard keys:
        /// Enter: confirm the selection
        /// Esc: cancel the selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the keys handled in the preview stops the DataGrid's own Enter behaviour,
            // which moves to the next row, and keeps Escape from reaching it.
            if (e.Key == Key.Enter)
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

        /// <summary>
        /// Evento intercetta l'invio attraverso la pressione del tasto CERCA
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void button_Search_Click(object sender, RoutedEventArgs e)
        {
            // Refresh makes the provider count again and reload pages with the current filter
            // text.
            _virtualNavigator.Refresh();  // per migliorare le perfomance di caricamento dati
        }

        /// <summary>
        /// Event intercepts the release of the F1 key typed in the FILTER box
        /// Launch the FILTER command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void filter_KeyUp(object sender, KeyEventArgs e)
        {
            // Only F1 triggers a search; typing alone does not query the database.
            if (e.Key == Key.F1)
            {
                _virtualNavigator.Refresh();  // per migliorare le perfomance di caricamento dati
                e.Handled = true;
            }
        }

        /// <summary>
        /// Event intercepts the closing of the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void discoveryCustomer_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cancelling or closing without confirming clears the selection, so a caller never
                // gets a customer that was only highlighted.
                if(DialogResult != true)  // esco senza fare nulla
                {
                    SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the dialog is reported as not confirmed.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
                DialogResult = false;
            }
        }

        private void BtnAddNewClient_Click(object sender, RoutedEventArgs e)
        {
            // Closing here skips the selection check; the caller tells this path apart by
            // AddNewCustomer.
            AddNewCustomer = true;
            DialogResult = true;
            Close();
        }


        /// <summary>
        /// Disposal
        /// </summary>
        protected override void OnDispose()
        {
            // The repeater is disposed before the references are dropped, so its resources are
            // freed rather than left for collection.
            _virtualNavigator.Dispose();  // di prepare la virtualizzazione per sberera la memoria
            _virtualNavigator = null;
            _provider = null;

        }

        /// <summary>
        /// Finalization
        /// </summary>
        protected override void OnFinalize()
        {
        }

    }



    /// <summary>
    /// Serves the repeater with a row count and row pages from the database, and shares one filter
    /// object between the two calls.
    /// </summary>
    public class CustomersProvider : IItemsProvider<CustomerModel>  // perfomance di caricamento dati
    {
        /// <summary>
        /// Set by each successful FetchCount and read by FetchRange, so pages use the filter from
        /// the last count. FetchRange returns nothing until a count has stored one.
        /// </summary>
        CustomersFilter _filter;
        GetFilter _getFilter;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="getFilter"></param>
        public CustomersProvider(GetFilter getFilter)
        {
            _getFilter = getFilter;
        }

        /// <summary>
        /// Conto gli elementi richiesti
        /// </summary>
        /// <returns></returns>
        public int FetchCount()
        {
            try
            {
                // A missing delegate, or a filter that is not a CustomersFilter, gives a count of
                // 0 and leaves _filter unchanged.
                GenericFilter filter = _getFilter?.Invoke();

                if (filter is CustomersFilter localFilter)
                {
                    _filter = localFilter;
                    // A new context for each call, disposed by the using block, so no tracking
                    // state carries over between refreshes.
                    using (SymeLorEntities db = new SymeLorEntities(true, 60))
                    {
                        var query = db.Customers.AsQueryable();

                        // imposto filtro
                        if (localFilter.Customer.IsNullOrEmpties() == false)
                        {
                            // Case-insensitive substring match, made by lowering both sides;
                            // FetchRange applies the same test so counts and pages agree.
                            query = query.Where(w => w.Customer.ToLower().Contains(localFilter.Customer.ToLower()));
                        }

                        return query.Count();
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Errors are logged and the grid shows zero items.
                Logger.DebugError(ex, (int)LogCodes.ExceptionRaised);
                return 0;
            }
        }

        /// <summary>
        /// Fetches a range of items.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<CustomerModel> FetchRange(int startIndex, int count)
        {
            try
            {
                // The field is read once so the whole call works on one filter object even if
                // FetchCount replaces it meanwhile.
                CustomersFilter localFilter = _filter;
                if (localFilter != null)
                {

                    // This changes the shared filter object. Integer division rounds down, so
                    // startIndex 150 with count 100 gives page 1 and a start of 100. A count of 0
                    // throws, and the catch returns an empty list.
                    localFilter.ItemsPerPage = count;
                    localFilter.CurrentPage = startIndex / count;

                    using (SymeLorEntities db = new SymeLorEntities(true, 60))
                    {
                        // Projects each customer to a CustomerModel, taking the price group name
                        // and ID through the customer's navigation property.
                        var query = db.Customers.SelectMany(
                                    customer => db.PriceGroups.Where(w => w.ID == customer.PriceGroup).DefaultIfEmpty(), (customer, PG) => new CustomerModel()
                                    {
                                        ID = customer.ID,
                                        Address = customer.Address,
                                        Bank = customer.Bank,
                                        Fax = customer.Fax,
                                        Email = customer.Email,
                                        WebSite = customer.WebSite,
                                        Country = customer.Country,
                                        VatNumber = customer.VatNumber,
                                        IBAN = customer.IBAN,
                                        CodeSdi = customer.SdiCode,
                                        FiscalCode = customer.FiscalCode,
                                        PostalCode = customer.PostalCode,
                                        Cell = customer.Cell,
                                        Tel = customer.Tel,
                                        City = customer.City,
                                        Customer = customer.Customer,
                                        _PriceGroupLocal = customer.PriceGroups.PriceGroup,
                                        _PriceGroupidLocal = customer.PriceGroups.ID,
                                        
                                    });

                        // The filter is applied after the projection, on the model's Customer
                        // name.
                        if (localFilter.Customer.IsNullOrEmpties() == false)
                        {
                            query = query.Where(w => w.Customer.ToLower().Contains(localFilter.Customer.ToLower()));
                        }
                        // get virtual start and stop
                        var (start, stop) = getStartAndStopVirtualization(query.Count(), localFilter);
                        // Ordering by name before Skip/Take keeps pages stable between fetches.
                        return query.OrderBy(o => o.Customer).Skip(start).Take(stop - start).ToList();
                    }
                }
                return new List<CustomerModel>();
            }
            catch (Exception ex)
            {
                Logger.DebugError(ex, (int)LogCodes.ExceptionRaised);
                return new List<CustomerModel>();
            }
        }

        /// <summary>
        /// Get start and stop pagination. Used for Virtualization
        /// </summary>
        /// <param name="count">Number total of regists</param>
        /// <param name="filter">Filter to use</param>
        /// <returns></returns>
        private (int, int) getStartAndStopVirtualization(int count, GenericFilter filter)
        {
            // Turns the page fields into a row range. Example: count 250, CurrentPage 2,
            // ItemsPerPage 100 gives start 200 and stop 300, clamped to 250, so 50 rows are taken.
            int start;
            int stop;

            start = filter.CurrentPage * filter.ItemsPerPage;
            stop = start + filter.ItemsPerPage;

            // Clamping stop to the total keeps Take from asking for more rows than exist; if start
            // is already past the total, the Take count turns negative.
            if (stop > count)
                stop = count;

            // A stop of 0 happens when ItemsPerPage is 0 on page 0 or when there are no rows; both
            // give stop = count, so the whole set (or nothing) is returned.
            if (0 == stop)
                stop = count;

            if (filter.CurrentPage == 0 && filter.ItemsPerPage == 0)
                stop = count;

            // All overrides paging and returns every matching row from the first.
            if (filter.All)
            {
                start = 0;
                stop = count;
            }

            return (start, stop);
        }

    }
}
