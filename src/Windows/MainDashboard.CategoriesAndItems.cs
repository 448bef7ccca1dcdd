/*
 * Builds the dashboard's category tree, central display and item list, and connects them through
 * shared fields. drawingCategories and drawingItems create the controls and store them in fields;
 * populateCategory then fills _categoryTree from SyncDbManager.CashCategories. Selecting a
 * category runs treeViewItemSelected, which queries that category's items for the current price
 * group into _itemsNoFilter and binds them. The filter text box narrows _itemsNoFilter by
 * description. Clicking an item button fetches the sellable item again, asks for a value on
 * open-value items, and passes it to addItem. The drawing methods must run before
 * populateCategory, because its nodes and handlers use _categoryTree, _itemPanelBorder and
 * _itemsControlItem.
 */
using Common;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using SymeLor.Classes;
using SymeLor.Classes.CashControl;
using SymeLor.Db;
using SymeLor.Utility;
using CynerenLabels._Labels;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;
using StandardHelper.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;

using StandardHelper;
using StandardHelper.Helper;
using System.IO;
using VirtualKeyboard.Wpf;

namespace SymeLor.Windows
{
    /// <summary>
    /// Interaction logic for MainDashboard.xaml
    /// </summary>
    public partial class MainDashboard : PageCashAncestral
    {
        #region DRAWINGS

        /// <summary>
        /// Metodo che disegna il panel delle categorie merceologiche
        /// </summary>
        private void drawingCategories()
        {
            // The panel is docked left in MainPanels. The _categoryTree created here is the tree
            // that populateCategory hands to every category node, so this method has to run first.
            _categoryPanel = CiD.AddDockPanel(MainPanels, DockPanelDictionary.Scroll_transparent);
            DockPanel.SetDock(_categoryPanel, Dock.Left);

            _categoryTree = CiD.AddTreeView(_categoryPanel, TreeViewDictionary.General_Simple);
            _categoryTree.Background = Brushes.Transparent;
            _categoryPanel.Margin = new Thickness(0, 0, 10, 0);
        }

        /// <summary>
        /// Metodo che popola il panel delle categorie merceologiche aggiungendo le TreeView delle categorie
        /// </summary>
        private void populateCategory()
        {
            // ToArray takes a snapshot of the cached categories, and each one becomes a single
            // tree node.
            foreach (CashCategoryModel row in SymeLor.Db.SyncDbManager.CashCategories.Values.ToArray())
            {
                BitmapImage img = null;
                // Only categories with a non-empty ImagePath try to load a picture; otherwise img
                // stays null and the node is built without one.
                if (!row.ImagePath.IsNullOrEmpties())
                {
                    try
                    {
                        // The path is resolved under an "Image" folder in the application's base
                        // directory, so an ImagePath of "a.png" becomes BaseDirectory\Image\a.png.
                        string path = Path.Combine(AppContext.BaseDirectory, "Image", row.ImagePath);
                        // The bytes are stored on the cached category model itself. If reading
                        // fails, the error is logged and the node is still created with a null
                        // image. If only the conversion fails, row.Image keeps the bytes while img
                        // stays null.
                        row.Image = File.ReadAllBytes(path);
                        img = row.Image.ToBitmapImage();
                    }
                    catch(Exception ex)
                    { Logger.Error(ex, (int)LogCodes.ExceptionRaised); }
                }
                // The node gets the tree and two font sizes. Its label, image and image border are
                // then registered with ResizedView at size _1600.
                TreeViewItemCategory item = new TreeViewItemCategory(row, _categoryTree, img, ResizedView.FontM, ResizedView.FontS);
                ResizedView.AddElementFont(item.Label, StandardHelper.Enum.FontSize._1600);
                ResizedView.AddElementFont(item.Image, StandardHelper.Enum.FontSize._1600);
                ResizedView.AddElementFont(item.ImageBorder, StandardHelper.Enum.FontSize._1600);
                // Selecting the node loads that category's items through treeViewItemSelected.
                item.Selected += new RoutedEventHandler(treeViewItemSelected);
            }
        }

        /// <summary>
        /// Handler dell'evento selezione di una item da tree view di una categoria merceologica
        /// </summary>
        /// <param name="sender">TreeView di una categoria merceologica</param>
        /// <param name="e">...</param>
        private void treeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // The item panel starts Collapsed in drawingItems and becomes visible on the first
            // selection. The list is cleared first, so if there is no price group the panel shows
            // empty instead of keeping the previous category's items.
            _itemPanelBorder.Visibility = System.Windows.Visibility.Visible;
            _itemsControlItem.ItemsSource = null;

            if (sender is TreeViewItemCategory item)
            {
                if (_currentPriceGroup != null)
                {
                    if (_txtItemFilter != null)
                    {
                        // When the text was not already empty, clearing it fires
                        // txtItemFilter_TextChanged. That handler briefly rebinds the previous
                        // _itemsNoFilter before the new query below replaces it.
                        _txtItemFilter.Text = string.Empty;
                    }

                    // _itemsNoFilter holds the unfiltered items of the chosen category, priced
                    // with _currentPriceGroup and custPriceGroupIdForPrices. The filter and both
                    // refresh methods rebind from this field.
                    _itemsNoFilter = Queries.GetItemFromCashCategory(item.CashCategoryModel.ID, _currentPriceGroup.ID, custPriceGroupIdForPrices);
                    _itemsControlItem.ItemsSource = null;
                    _itemsControlItem.ItemsSource = _itemsNoFilter;
                }
            }

            (sender as TreeViewItemCategory).IsSelected = false;
        }

        /// <summary>
        /// Metodo che aggiorna la lista degli item dell'ultima categoria merceologica selezionata
        /// </summary>
        private void refreshItem()
        {
            // Setting null before reassigning makes WPF regenerate the item buttons even when the
            // same collection object is assigned again. The items come from the stored list, with
            // no new query.
            _itemsControlItem.ItemsSource = null;
            _itemsControlItem.ItemsSource = _itemsNoFilter;
        }

        /// <summary>
        /// Metodo che aggiorna la lista degli item dell'ultima categoria merceologica selezionata 
        /// (utilizzato nella rimozione del WarHole perchè la vetrina si aggiorna e gli item sono in una nuova posizione)
        /// </summary>
        private void refreshCategory()
        {
            // This is the same rebind as refreshItem: the buttons are rebuilt from _itemsNoFilter
            // without querying the database again.
            _itemsControlItem.ItemsSource = null;
            _itemsControlItem.ItemsSource = _itemsNoFilter;
        }

        /// <summary>
        /// Metodo che disegna il logo in alto a sinistra
        /// </summary>
        private void drawingLogo()
        {
            // The logo image and the text label share _logoStack, which is docked left inside
            // _bottomDock.
            _logoStack = CiD.AddStackPanel(_bottomDock, StackPanelDictionary.Centered_Horizontal_reverse);
            DockPanel.SetDock(_logoStack, Dock.Left);

            _logo = CiD.AddImage(_logoStack, Labels.CYNEREN_Img, ImageDictionary.Logo);
            _logo.Margin = new Thickness(8, 10, 10, 5);
            _logo.VerticalAlignment = VerticalAlignment.Center;

            Label lbl = new Label()
            {
                Content = "CYNEREN",
                Padding = new Thickness(0, 5, 0, 5),
                FontWeight = FontWeights.DemiBold,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = Brushes.White
            };
            // The text label is registered with ResizedView at size _2000.
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize._2000);
            _logoStack.Children.Add(lbl);
        }

        /// <summary>
        /// Metodo che disegna l'interno del display
        /// </summary>
        private void drawDisplay()
        {
            // The rounded border is docked top in _centralPanel. drawingItems calls this method
            // before adding the item panel, so the display sits above the item list.
            Border bor = CiD.AddBorder(_centralPanel, BorderDictionary.Rounded_Border);
            bor.Background = Brushes.LightGray;
            bor.BorderBrush = Brushes.Gray;
            bor.BorderThickness = new Thickness(2);
            bor.CornerRadius = new CornerRadius(20);
            bor.Margin = new Thickness(5, 10, 10, 10);
            DockPanel.SetDock(bor, Dock.Top);

            // The two side labels are docked left and right, and the center panel is added after
            // them, so it sits between them.
            _displayPanel = CiD.AddDockPanel(bor, DockPanelDictionary.Scroll_transparent);

            // Both side labels start with empty text.
            _lblDisplayLeft = CiD.AddLabel(_displayPanel, "", LabelDictionary.Primary_10_Bold_Centered_Right);
            _lblDisplayLeft.VerticalContentAlignment = VerticalAlignment.Center;
            _lblDisplayLeft.VerticalAlignment = VerticalAlignment.Center;
            _lblDisplayLeft.HorizontalAlignment = HorizontalAlignment.Right;
            _lblDisplayLeft.HorizontalContentAlignment = HorizontalAlignment.Right;
            ResizedView.AddElementFont(_lblDisplayLeft, StandardHelper.Enum.FontSize._1300);
            DockPanel.SetDock(_lblDisplayLeft, Dock.Left);

            _lblDisplayRight = CiD.AddLabel(_displayPanel, "", LabelDictionary.Primary_10_Bold_Centered_Right);
            _lblDisplayRight.VerticalContentAlignment = VerticalAlignment.Center;
            _lblDisplayRight.VerticalAlignment = VerticalAlignment.Center;
            _lblDisplayRight.HorizontalAlignment = HorizontalAlignment.Left;
            _lblDisplayRight.HorizontalContentAlignment = HorizontalAlignment.Left;
            ResizedView.AddElementFont(_lblDisplayRight, StandardHelper.Enum.FontSize._1300);
            DockPanel.SetDock(_lblDisplayRight, Dock.Right);

            _displayPanelCenter = CiD.AddDockPanel(_displayPanel, DockPanelDictionary.Scroll_transparent);

            // The main row starts with the Welcome text and is docked top, so the NextCustomer sub
            // row appears below it.
            _lblDisplayRowMain = CiD.AddLabel(_displayPanelCenter, Labels.Welcome, LabelDictionary.Primary_10_Bold_Centered_Right);
            ResizedView.AddElementFont(_lblDisplayRowMain, StandardHelper.Enum.FontSize._1900);
            DockPanel.SetDock(_lblDisplayRowMain, Dock.Top);
            _lblDisplayRowSub = CiD.AddLabel(_displayPanelCenter, Labels.NextCustomer, LabelDictionary.Primary_7_SemiBold_Centered_Right);
            ResizedView.AddElementFont(_lblDisplayRowSub, StandardHelper.Enum.FontSize._2000);
        }

        /// <summary>
        /// Metodo che disegna il panel degli item dell'ultima categoria merceologica selezionata
        /// </summary>
        private void drawingItems()
        {
            drawDisplay();

            _itemPanelBorder = CiD.AddBorder(_centralPanel, BorderDictionary.Rounded_Border);
            _itemPanel = CiD.AddDockPanel(_itemPanelBorder, DockPanelDictionary.Scroll_transparent);
            DockPanel.SetDock(_itemPanelBorder, Dock.Left);
            _itemPanelBorder.Margin = new Thickness(-10, 5, 0, 5);
            // The panel stays collapsed until the first category is selected.
            _itemPanelBorder.Visibility = System.Windows.Visibility.Collapsed;

            Label lbl = new Label()
            {
                Content = Labels.Items,
                Padding = new Thickness(5, 5, 5, 5),
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Foreground = Brushes.Black
            };
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize._2000);
            _itemPanel.Children.Add(lbl);
            DockPanel.SetDock(lbl, Dock.Top);

            // The search button is docked right, and the filter text box is added last. With
            // LastChildFill set, the text box takes the remaining width.
            DockPanel dockTop = new DockPanel()
            {
                LastChildFill = true,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            _itemPanel.Children.Add(dockTop);
            DockPanel.SetDock(dockTop, Dock.Top);

            _btnItemDiscovery = CiD.AddButton(dockTop, "", Labels.Search_Img, ButtonDictionary.Circular, ImageDictionary.Button_Circular, LabelDictionary.Home);
            ResizedView.AddElementFont(_btnItemDiscovery, StandardHelper.Enum.FontSize._400);
            DockPanel.SetDock(_btnItemDiscovery, Dock.Right);
            _btnItemDiscovery.Click += btnItems_Click;

            _txtItemFilter = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 10, 0, 10),
                MinHeight = 0
            };
            dockTop.Children.Add(_txtItemFilter);
            ResizedView.AddElementFont(_txtItemFilter, StandardHelper.Enum.FontSize._400);

            // Each edit re-runs the description filter over _itemsNoFilter.
            _txtItemFilter.TextChanged += new TextChangedEventHandler(txtItemFilter_TextChanged);

            _itemScroll = CiD.AddScrollView(_itemPanel);
            _itemScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            // Disabling the horizontal scrollbar holds the item buttons to the viewport width. The
            // vertical scrollbar is hidden but content can still scroll.
            _itemScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            _itemsControlItem = new System.Windows.Controls.ItemsControl
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(10, 5, 10, 0)
            };
            // The setting is read once, here, so a later change does not affect the template that
            // is built below.
            bool seeImage = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.CashItemImage);
            // The factory builds one ButtonItemCash for each entry in ItemsSource and binds it by
            // property name to Description, DefaultPrice, PricePromo, ItemCode and Image. The
            // entry becomes the button's DataContext, which itemClick reads.
            _itemsControlItem.ItemTemplate = TemplateGenerator.CreateDataTemplate(() =>
            {
                ButtonItemCash bu = new ButtonItemCash(ResizedView.FontS, ResizedView.FontS, ResizedView.FontXS, seeImage);
                bu.Description.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, "Description");
                bu.Price.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, "DefaultPrice");
                // Both prices use the currency format from Labels, and the promo price is shown in
                // red.
                bu.Price.ContentStringFormat = Labels.SF_Currency;
                bu.PricePromo.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, "PricePromo");
                bu.PricePromo.Foreground = System.Windows.Media.Brushes.Red;
                bu.PricePromo.ContentStringFormat = Labels.SF_Currency;
                bu.Code.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, "ItemCode");
                // A code of 1234 is displayed as "Cod: 1234".
                bu.Code.ContentStringFormat = "Cod: {0}";
                bu.Image.SetBinding(System.Windows.Controls.Image.SourceProperty, "Image");
                bu.Click += new RoutedEventHandler(itemClick);
                ResizedView.AddElementFont(bu, StandardHelper.Enum.FontSize._400);
                return bu;
            });
            _itemScroll.Content = _itemsControlItem;
        }

        /// <summary>
        /// Metodo che esegue il click su un item della vetrina
        /// </summary>
        /// <param name="sender">Button item</param>
        /// <param name="e">...</param>
        private void itemClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored entirely while CanButtonClick is false.
            if (!CanButtonClick)
            {
                return;
            }

            try
            {
                if (sender is ButtonItemCash contItem)
                {
                    // The bound row only identifies the item. The item actually sold is fetched
                    // again by ID, with the current bill and _specificPriceGroupsID, so its price
                    // comes from that query and not from the row.
                    if (contItem.DataContext is ItemCashModel row)
                    {
                        // Without a current price group nothing is queried, and the user sees a
                        // busy alert.
                        if (_currentPriceGroup == null)
                        {
                            alert(Labels.WaitSystemBusy, true);
                            return;
                        }

                        ItemCashModel item = Queries.GetItemForSell(
                            itemCode: null,
                            itemId: row.ID,
                            barcode: null,
                            defaultPriceGroup: _currentPriceGroup.ID,
                            custPriceGroup: custPriceGroupIdForPrices,
                            currDoc: _currBill,
                            specificPriceGroupsID: _specificPriceGroupsID);

                        // Se l'item è specifico da DB OPEN VALUE devo chiedere il valore
                        if (item != null && row.SellType == SellType.OPENVALUE)
                        {
                            // The open-value check uses the displayed row's SellType. Only a value
                            // above zero replaces the price; null, 0 or -5 stops the sale with an
                            // alert, and nothing is added.
                            double? digit = getValueDigit();
                            if (digit.HasValue && digit.Value > 0)
                            {
                                item.DefaultPrice = digit.Value;
                            }
                            else
                            {
                                alert(Labels.ValueMissingForItemValue, true);
                                return;
                            }
                        }

                        if (item != null)
                        {
                            // Variants are resolved from the fetched item. addItem still receives
                            // the item code of the displayed row.
                            ItemVariantSelectedModel variants = UtilityModules.GetItemVariants(item);
                            addItem(item, variants, row.ItemCode);
                        }
                        else
                        {
                            alert(Labels.ItemNotValid, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during lookup or addItem is logged, and the user sees a generic
                // error alert.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
                alert(Labels.Error, true);
            }
        }


        /// <summary>
        /// handler della textbox dei filtri
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtItemFilter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Empty text restores the full category list.
            if (_txtItemFilter.Text == null || _txtItemFilter.Text == "")
            {
                _itemsControlItem.ItemsSource = _itemsNoFilter;
                return;
            }

            // Filtering starts at three characters; with one or two characters, whatever list was
            // bound before stays shown. The match is a case-insensitive substring test, so "COL"
            // matches "Cola 33cl". ToArray evaluates the result once for binding.
            if (_txtItemFilter.Text.Length > 2 && _itemsNoFilter != null)
            {
                _itemsControlItem.ItemsSource = _itemsNoFilter.Where(w => w.Description.ToLower().Contains(_txtItemFilter.Text.ToLower())).ToArray();
            }
        }

        #endregion DRAWINGs
    }
}
