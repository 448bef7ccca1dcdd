/*
 * Picker for variant lines from a list the caller already holds, shown in a non-virtual repeater,
 * with the chosen line returned through SelectedItem. In single-selection mode a double-click
 * confirms and closes. In both modes selection changes keep SelectedItem current. A checkbox
 * column is added only in Multiple mode. Closing with a false DialogResult clears the selection,
 * and OnClosed detaches the handlers through OnDispose.
 */
using Common.Helper;
using Common.Model;
using SymeLor.Classes;
using NerpLabels._Labels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;

namespace SymeLor.Windows.Discovery
{
    /// <summary>
    /// Lógica interna para DiscoveryItemVariant.xaml
    /// </summary>
    public partial class DiscoveryItemVariant : DiscoveryAncestral
    {
        private Repeater<ItemVariantLineModel>? _navigator;

        /// <summary>
        /// Lines the caller passes in, shown as given.
        /// </summary>
        private List<ItemVariantLineModel> _source;

        /// <summary>
        /// Obter o artigo selecionado
        /// </summary>
        public ItemVariantLineModel SelectedItem { get; set; }

        /// <summary>
        /// Obter os artigos selecionadas
        /// </summary>
        public ItemVariantLineModel[] SelectedItems { get; set; }

        /// <summary>
        /// A null startFilter becomes empty before the Trim below.
        /// </summary>
        public DiscoveryItemVariant(List<ItemVariantLineModel> source, SelectionMode selectionMode, string? startFilter)
        {
            InitializeComponent();

            IsCash = true;

            _source = source;

            //Iniciar as configurações do discovery
            DiscoveryInit(selectionMode, Labels.DiscoveryVariant, WindowsDictionary.Item);

            //Preencher a barra de pesquisa
            if (startFilter == null)
            {
                startFilter = "";
            }

            //Filtro inicial
            Filter.Text = startFilter.Trim();

            //Instanciar o navigator virtual
            _navigator = new Repeater<ItemVariantLineModel>(_source, InitColumnsBinding, selectionMode == SelectionMode.Single);

            //Conteúdo para "Lastchildfill"
            MainDockPanel.LastChildFill = true;

            //Adicionar o navigator virtual a janela discovery
            MainDockPanel.Children.Add(_navigator);

            //Caso seja para escolher apenas um artigo
            if (selectionMode == SelectionMode.Single)
            {
                // Double-click confirms only in single mode; in other modes it does nothing
                // special.
                _navigator.OnMouseDoubleClick += _virtualNavigator_OnMouseDoubleClick;
            }

            _navigator.OnSelectionChanged += _virtualNavigator_OnSelectionChanged;

            //Eventos da TextBox
            Filter.PreviewKeyDown += filterPreviewKeyDown;

            //Fechar a janela
            Closing += DiscoveryItemVariant_Closing;

            Button_Cancel.FontSize = ResizedView.FontM;
            Button_Select.FontSize = ResizedView.FontM;

            Filter.FontSize = ResizedView.FontM;
            LblFilter.FontSize = ResizedView.FontM;

            TitleLabel.FontSize = ResizedView.FontL;

            _navigator.LblTotalItems.FontSize = ResizedView.FontS;
            _navigator.DataGrid.FontSize = ResizedView.FontM;

            this.Height = ResizedView.CurrHeight * 0.8;
            this.Width = ResizedView.CurrWidth * 0.8;
        }

        /// <summary>
        /// Inserçao das colunas da grid
        /// </summary>
        /// <param name="gridView"></param>
        private void InitColumnsBinding(DataGrid gridView)
        {
            Common.MessageDictionary.MessageDictonaryManager.Instance();

            // The checkbox column is added first, so in Multiple mode it sits to the left of the
            // text columns.
            if (this.SelectionMode == SelectionMode.Multiple)
            {

                this.SelectorColumn = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler);
                gridView.Columns.Add(this.SelectorColumn);
            }
         
            // Columns bind by string name; star widths 1:5 give the description five sixths of the
            // width.
            gridView.Columns.Add(new DataGridColumnTxt("VariantCode", Labels.VariantCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(5, DataGridLengthUnitType.Star), true));

        }

        /// <summary>
        /// A double-click on a line selects it and closes with DialogResult true; otherwise
        /// SelectedItem stays null.
        /// </summary>
        private void _virtualNavigator_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedItem = null;
            if (sender is DataGrid)
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid.SelectedItem is ItemVariantLineModel item)
                {
                    SelectedItem = item;
                    DialogResult = true;
                    Close();
                }
            }
        }

        protected override object? GetVirtualNavigator()
        {
            return _navigator;
        }

        private void _virtualNavigator_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so a selection that isn't a variant line leaves it null.
            SelectedItem = null;
            if (sender is DataGrid)
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid?.SelectedItem is ItemVariantLineModel item)
                {
                    SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Enter is marked handled here, so it goes no further.
        /// </summary>
        private void filterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
        }

        private void DiscoveryItemVariant_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // A null DialogResult does not equal false, so closing without setting it keeps
                // the selection.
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
        /// The null check lets a second call do nothing, and removing a handler that was never
        /// added is harmless for C# events.
        /// </summary>
        protected override void OnDispose()
        {
            if (_navigator != null)
            {
                _navigator.OnMouseDoubleClick -= _virtualNavigator_OnMouseDoubleClick;
                _navigator.OnSelectionChanged -= _virtualNavigator_OnSelectionChanged;
                _navigator = null;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Handlers are detached once the window has closed.
            OnDispose();
        }

        protected override void OnFinalize()
        {
        }
    }
}
