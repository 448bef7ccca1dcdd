/*
 * Item search dialog for the till, where the filter box, a paged virtual grid and ItemsProvider
 * work together to list matching items with prices from one price group. The provider pulls the
 * current filter through _getFilter, which reads the text box on the window's thread and adds
 * _pricegroupId. FetchRange reuses the filter stored by the latest FetchCount, so a count has to
 * run before pages can load. Refresh runs on load, on the search button and on F1. Double-click
 * and selection changes set SelectedItem, and closing with a false DialogResult clears it.
 */
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Filter;
using Common.StringFormat;
using DbCashManager;
using SymeLor.Classes;
using NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;

namespace SymeLor.Windows.Discovery
{
    /// <summary>
    /// Lógica interna para DiscoveryItem.xaml
    /// </summary>
    public partial class DiscoveryItem : DiscoveryAncestral
    {
        /// <summary>
        /// Created in the constructor and released in OnDispose.
        /// </summary>
        private VirtualRepeater<Common.Model.ItemCashModel>? _virtualNavigator;

        private IItemsProvider<Common.Model.ItemCashModel>? _provider;

        //Pricegroupid usado para obter os preços dos artigos de acordo com a price group vinculada ao cliente
        private long _pricegroupId;

        /// <summary>
        /// Obter o artigo selecionado
        /// </summary>
        public Common.Model.ItemCashModel SelectedItem { get; set; }

        /// <summary>
        /// pricegroupId is stored before the provider is built, so every filter from _getFilter
        /// carries it.
        /// </summary>
        public DiscoveryItem(SelectionMode selectionMode, string? startFilter, long pricegroupId)
        {
            InitializeComponent();

            IsCash = true;

            _pricegroupId = pricegroupId;

            //Iniciar as configurações do discovery
            DiscoveryInit(selectionMode, Labels.DiscoveryItems, WindowsDictionary.Item);

            //Preencher a barra de pesquisa
            if (startFilter == null)
            {
                // A null start filter becomes empty, so the Trim below has a string to work on.
                startFilter = "";
            }
           
            //Filtro inicial
            Filter.Text = startFilter.Trim();

            //Instanciar o provider de itens
            _provider = new ItemsProvider(_getFilter);

            //Instanciar o navigator virtual
            _virtualNavigator = new VirtualRepeater<Common.Model.ItemCashModel>(_provider, _initColumnsBinding, 100, selectionMode == SelectionMode.Multiple);

            //Conteúdo para "Lastchildfill"
            MainDockPanel.LastChildFill = true;

            //Adicionar o navigator virtual a janela discovery
            MainDockPanel.Children.Add(_virtualNavigator);

            _virtualNavigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            _virtualNavigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;

            //Eventos da DataGrid
            _virtualNavigator.DataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;

            //Eventos da TextBox
            Filter.KeyUp += filter_KeyUp;

            //Eventos do Botão
            Button_Search.Click += button_Search_Click;

            //Fechar a janela
            Closing += _discoveryItem_Closing;
            // Nothing loads in the constructor; the first Refresh waits for the Loaded event.
            this.Loaded += _onLoaded;

            Button_Cancel.FontSize = ResizedView.FontM;
            Button_Select.FontSize = ResizedView.FontM;

            Filter.FontSize = ResizedView.FontM;
            LblFilter.FontSize = ResizedView.FontM;

            TitleLabel.FontSize = ResizedView.FontL;

            _virtualNavigator.LblTotalItems.FontSize = ResizedView.FontS;
            _virtualNavigator.DataGrid.FontSize = ResizedView.FontM;

            // The dialog takes 80% of the current view in each direction, e.g. a 1080-high view
            // gives 864.
            this.Height = ResizedView.CurrHeight * 0.8;
            this.Width = ResizedView.CurrWidth * 0.8;
        }

        /// <summary>
        /// When a touch starts over the grid's ScrollViewer, records the touch point and the
        /// current offsets on the shared scroll fields; otherwise clears CurrScroll.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            // Reset on each new touch.
            Scrolling = false;

            var scrollViewer = GetScrollViewer(_virtualNavigator.DataGrid);

            // With no ScrollViewer in the grid's visual tree, CurrScroll keeps its previous value.
            if (scrollViewer == null)
            {
                return;
            }

            if (scrollViewer.IsMouseOver)
            {
                CurrScroll = scrollViewer;
            }
            else
            {
                CurrScroll = null;
            }

            if (CurrScroll != null)
            {
                ScrollStartPoint = e.GetTouchPoint(this).Position;
                ScrollStartOffset.X = CurrScroll.HorizontalOffset;
                ScrollStartOffset.Y = CurrScroll.VerticalOffset;
                // ScrollAll is shown only when the content is wider or taller than the viewport.
                Cursor = (CurrScroll.ExtentWidth > CurrScroll.ViewportWidth) || (CurrScroll.ExtentHeight > CurrScroll.ViewportHeight) ? Cursors.ScrollAll : Cursors.Arrow;
            }
        }


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Hands the repeater to the base class.
        /// </summary>
        protected override object? GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Depth-first search that finishes one child's subtree before moving to the next sibling,
        /// and stops at the first ScrollViewer found; returns null for a null element or when none
        /// exists.
        /// </summary>
        public static ScrollViewer GetScrollViewer(UIElement? element)
        {
            if (element == null)
                return null;

            ScrollViewer scrollViewer = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && scrollViewer == null; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                {
                   scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(element, i);
                }
                else
                {
                    // A child that isn't a UIElement becomes null through as, and the null guard
                    // at the top ends that branch.
                    scrollViewer = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
                }
            }
            return scrollViewer;
        }

        //Refresh da lista de artigos
        private void _onLoaded(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }

        //Função para obter o Filtro (filtro esse que está na Caixa de texto, vinculada a proriedade filter)
        private GenericFilter? _getFilter()
        {
            // Dispatcher.Invoke runs the read on the window's thread, so the text box is read on
            // its owner thread whatever thread calls _getFilter.
            string? searchText = null;
            Dispatcher.Invoke(() =>
            {
                //Filtro da pesquisa para procurar os artigos
                if (Filter != null && !Filter.Text.IsNullOrEmpties())
                {
                    // Lowercased text; when the box is empty, searchText stays null and no text
                    // condition is applied.
                    searchText = Filter.Text.ToLower();
                }
            });

            // The same text goes into Description and ItemCode, so one search matches either
            // field.
            var filter = new ItemsCashFilter(true, false)
            {
                //Obter apenas os artigos com "tal" descrição
                Description = searchText,
                //Código do Artigo
                ItemCode = searchText,
                //ID da PriceGroup
                PriceGroupID = _pricegroupId,
            };

            //Colocar 50 artigos por página
            filter.ItemsPerPage = 50;

            // FetchRange overwrites the 50 items per page with the count it is asked for.
            return filter;
        }

        /// <summary>
        /// Inserçao das colunas da grid do discovery de artigos
        /// </summary>
        /// <param name="gridView"></param>
        private void _initColumnsBinding(DataGrid gridView)
        {
            // Columns bind by property name through nameof; star widths 1:3:1:1 give the
            // description half of the width (3 of 6).
            gridView.Columns.Add(new DataGridColumnTxt(nameof(Common.Model.ItemCashModel.ItemCode), Labels.ItemCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(Common.Model.ItemCashModel.Description), Labels.Description, new DataGridLength(3, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(Common.Model.ItemCashModel.DefaultPrice), Labels.Price, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(Common.Model.ItemCashModel.PricePromo), Labels.PriceDiscount, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
        }

        /// <summary>
        /// Double-click on an item confirms it and closes with DialogResult true; a double-click
        /// with no item selected leaves SelectedItem null and the window open.
        /// </summary>
        private void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;
            if (sender is DataGrid)
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid.SelectedItem is Common.Model.ItemCashModel item)
                {
                    SelectedItem = item;
                    DialogResult = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// SelectedItem is cleared first, so a selection that isn't an item leaves it null.
        /// </summary>
        private void _virtualNavigator_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            SelectedItem = null;
            if (sender is DataGrid)
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid?.SelectedItem is Common.Model.ItemCashModel item)
                {
                    SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Enter and Escape go to the base select and cancel handlers and are marked handled so the
        /// grid does not act on them too.
        /// </summary>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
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

        /// <summary>
        /// In the text box, F1 reruns the search, while Enter and Escape behave as in the grid but
        /// are not marked handled.
        /// </summary>
        private void filter_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                _virtualNavigator.Refresh();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                Button_Select_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                Button_Cancel_Click(sender, e);
            }
        }

        private void button_Search_Click(object sender, RoutedEventArgs e)
        {
            _virtualNavigator.Refresh();
        }

        /// <summary>
        /// A null DialogResult is not equal to false, so closing without setting it keeps the
        /// selection; errors are logged and DialogResult is forced to false.
        /// </summary>
        private void _discoveryItem_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (DialogResult == false)
                {
                    SelectedItem = null;
                }
            }
            catch (Exception error)
            {
                Logger.Error(error);
                DialogResult = false;
            }
        }


        /// <summary>
        /// Limpar as propriedades
        /// </summary>
        protected override void OnDispose()
        {
            //Limpar provider
            _virtualNavigator.Dispose();

            // Both references are cleared after the repeater is disposed, so the window no longer
            // holds them.
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }

    /// <summary>
    /// Provider dos artigos para o navigator virtual
    /// </summary>
    public class ItemsProvider : IItemsProvider<Common.Model.ItemCashModel>
    {
        /// <summary>
        /// Last filter taken by FetchCount and read by FetchRange.
        /// </summary>
        private ItemsCashFilter _filter;

        /// <summary>
        /// Delegate the window supplies to build the current filter.
        /// </summary>
        private GetFilter _getFilter;

        public ItemsProvider(GetFilter getFilter)
        {
            _getFilter = getFilter;
        }

        /// <summary>
        /// Obter o número total de artigos de acordo com o filtro
        /// </summary>
        /// <returns></returns>
        public int FetchCount()
        {
            try
            {
                // A null delegate, or a filter of another type, gives a count of 0 and leaves
                // _filter as it was.
                if (_getFilter?.Invoke() is ItemsCashFilter filter)
                {
                    _filter = filter;

                    // A new context on each call, disposed by the using block.
                    using (var context = new SymeLorEntities(true, 60))
                    {
                        IQueryable<Items> query = context.Items;

                        //Filtrar pela descrição ou pelo código
                        if (!filter.Description.IsNullOrEmpties())
                        {
                            // Lowercasing both sides makes the match case-insensitive; an item
                            // matches when the text is found in its description or its code.
                            query = query.Where(w => w.Description.ToLower().Contains(filter.Description.ToLower()) || w.ItemCode.ToLower().Contains(filter.ItemCode.ToLower()));
                        }

                        return query.Count();
                    }
                }

                return 0;
            }
            catch (Exception error)
            {
                // Any failure, such as a database error, is logged and reported as no items.
                Logger.DebugError(error);
                return 0;
            }
        }

        /// <summary>
        /// Obter os artigos da página pedida, com o preço da price group do filtro
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<Common.Model.ItemCashModel> FetchRange(int startIndex, int count)
        {
            try
            {
                //Filtro guardado pelo último FetchCount
                var filter = _filter;
                // Null until a FetchCount has stored a filter, giving an empty page.
                if (filter != null)
                {
                    // The page comes from the requested window, e.g. startIndex 100 and count 50
                    // give page 2; 120 and 50 also give page 2, since integer division rounds
                    // down; a count of 0 throws on division and the catch returns an empty list.
                    filter.ItemsPerPage = count;
                    filter.CurrentPage = startIndex / count;

                    using (var context = new SymeLorEntities(true, 60))
                    {
                        IQueryable<Items> query = context.Items;

                        //Filtrar pela descrição ou pelo código
                        if (!filter.Description.IsNullOrEmpties())
                        {
                            query = query.Where(w => w.Description.ToLower().Contains(filter.Description.ToLower()) || w.ItemCode.ToLower().Contains(filter.ItemCode.ToLower()));
                        }

                        // The total is counted again so the last page can be clamped.
                        var (start, stop) = getStartAndStopVirtualization(query.Count(), filter);

                        // Ordering by Description keeps Skip and Take pages consistent; the price
                        // comes from the PriceTable row for this item and price group, and the
                        // nullable cast makes a missing row give 0.
                        return query.OrderBy(o => o.Description).Skip(start).Take(stop - start).Select(item => new Common.Model.ItemCashModel()
                        {
                            ID = item.ID,
                            ItemCode = item.ItemCode,
                            Description = item.Description,
                            DefaultPrice = context.PriceTable.Where(w => w.ItemID == item.ID && w.PriceGroupID == filter.PriceGroupID).Select(w => (double?)w.Price).FirstOrDefault() ?? 0,
                        }).ToList();
                    }
                }

                return new List<Common.Model.ItemCashModel>();
            }
            catch (Exception error)
            {
                Logger.DebugError(error);
                return new List<Common.Model.ItemCashModel>();
            }
        }

        /// <summary>
        /// Obter o início e o fim da página a carregar
        /// </summary>
        /// <param name="count"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private (int, int) getStartAndStopVirtualization(int count, GenericFilter filter)
        {
            // E.g. page 2, 50 per page and 120 rows give start 100, stop 150, clamped to 120, so
            // 20 rows are taken.
            int start = filter.CurrentPage * filter.ItemsPerPage;
            int stop = start + filter.ItemsPerPage;

            if (stop > count)
            {
                stop = count;
            }

            // A stop of 0 happens on an empty result or on a first page of size 0, and is set to
            // the total.
            if (stop == 0)
            {
                stop = count;
            }

            // Page 0 with 0 items per page means the whole result.
            if (filter.CurrentPage == 0 && filter.ItemsPerPage == 0)
            {
                stop = count;
            }

            //Obter todos os artigos
            if (filter.All)
            {
                // All overrides paging and returns every row.
                start = 0;
                stop = count;
            }

            return (start, stop);
        }
    }
}
