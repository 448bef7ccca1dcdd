/*
 * Builds and refreshes the bill panel of the main dashboard: the header labels, the navigation
 * buttons and a scrolling list with one row per document line, bound to the _billLines collection.
 * showBillLines keeps _billLines aligned with _currBill.DocLinesModel by instance, reusing the
 * existing row elements, and tells a row to redraw only when one of its shown values has changed.
 * The setters (setPayment, setInfoBill, drawCustomer and the others) copy totals and customer data
 * from _currBill into labels and buttons, and setPayment also updates the customer display. The
 * remove button on a row either deletes the line or, on the branch where stopEditTicket() returns
 * true, offers a return that returnItemsFromTicket prints and saves as a new negative fiscal
 * document.
 */
using Common.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Common.GlobalProperties;
using Common.Model;
using StandardHelper.Models;
using System.Collections.ObjectModel;
using Control = System.Windows.Controls.Control;
using DbCashManager;
using DbManager;
using FidelityEngineManager;
using SymeLor.Classes;
using SymeLor.Classes.CashControl;
using SymeLor.Properties;
using SymeLor.Utility;
using CynerenLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.Extended;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using FlowDirection = System.Windows.FlowDirection;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Label = System.Windows.Controls.Label;
using Orientation = System.Windows.Controls.Orientation;
using TextBox = System.Windows.Controls.TextBox;
using VerticalAlignment = System.Windows.VerticalAlignment;
using XamlReader = System.Windows.Markup.XamlReader;
using System.Collections.Concurrent;
using Common.Helper;
using Common.Helper.Extention;
using DbCashManager.Download.DBCashManagerTableDefs;
using System.Windows.Threading;
using TextAlignment = System.Windows.TextAlignment;
using System.Xaml.Schema;
using static VisualApplicationFramework.WindowsToolbars;

namespace SymeLor.Windows
{
	public partial class MainDashboard
	{
        #region Draw

        private void drawingTickets()
        {
            _ticketsPanelBorder = CiD.AddBorder(_centralPanel);
            _ticketsPanelBorder.CornerRadius = new CornerRadius(20, 20, 0, 0);
            _ticketsPanelBorder.Margin = new Thickness(0, 0, 10, 10);
            _ticketsPanelBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"));

            _ticketsPanel = CiD.AddDockPanel(_ticketsPanelBorder);

            DockPanel upperPart = new DockPanel { LastChildFill = true };

            _ticketsPanel.Children.Add(upperPart);
            DockPanel.SetDock(upperPart, Dock.Top);

            // The three buttons are all docked Right, so each one added sits left of the one
            // before it, and on screen they read Previous, Discovery, Next from left to right;
            // titlePanel, added last to upperPart, fills the space that remains.
            _btnTicketNext = CiD.AddButton(upperPart, "", CynerenLabels._Labels.Labels.Next_Img, ButtonDictionary.NavigationButton, ImageDictionary.NavigationImage, LabelDictionary.NavigationLabel);
            _btnTicketNext.Margin = new Thickness(10, 0, 10, 0);
            DockPanel.SetDock(_btnTicketNext, Dock.Right);
            ResizedView.AddElementFont(_btnTicketNext, StandardHelper.Enum.FontSize.Large);
            _btnTicketNext.Click += btnTicketNext_Click;

            _btnTicketDiscovery = CiD.AddButton(upperPart, "", CynerenLabels._Labels.Labels.TicketsDiscovery_Img, ButtonDictionary.NavigationButton, ImageDictionary.NavigationImage, LabelDictionary.NavigationLabel);
            _btnTicketDiscovery.Margin = new Thickness(10, 0, 10, 0);
            DockPanel.SetDock(_btnTicketDiscovery, Dock.Right);
            ResizedView.AddElementFont(_btnTicketDiscovery, StandardHelper.Enum.FontSize.Large);
            _btnTicketDiscovery.Click += btnTicketDiscovery_Click;

            _btnTicketPrevius = CiD.AddButton(upperPart, "", CynerenLabels._Labels.Labels.Previus_Img, ButtonDictionary.NavigationButton, ImageDictionary.NavigationImage, LabelDictionary.NavigationLabel);
            _btnTicketPrevius.Margin = new Thickness(10, 0, 10, 0);
            DockPanel.SetDock(_btnTicketPrevius, Dock.Right);
            ResizedView.AddElementFont(_btnTicketPrevius, StandardHelper.Enum.FontSize.Large);
            _btnTicketPrevius.Click += btnTicketPrevius_Click;

            StackPanel titlePanel = new StackPanel { Orientation = Orientation.Vertical };
            upperPart.Children.Add(titlePanel);

            WrapPanel billTitlesPanel = new WrapPanel { Orientation = Orientation.Horizontal };
            titlePanel.Children.Add(billTitlesPanel);

            _titleBill = new Label { Content = CynerenLabels._Labels.Labels.Bill, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_titleBill, StandardHelper.Enum.FontSize.Large);
            billTitlesPanel.Children.Add(_titleBill);

            _dateBill = new Label { Content = CynerenLabels._Labels.Labels.Date, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_dateBill, StandardHelper.Enum.FontSize.XxM);
            billTitlesPanel.Children.Add(_dateBill);

            _lblTotalItemsBill = new Label { Content = $"{CynerenLabels._Labels.Labels.TotalItem}: 0", FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_lblTotalItemsBill, StandardHelper.Enum.FontSize.XxM);
            billTitlesPanel.Children.Add(_lblTotalItemsBill);

            _custBill = new Label { Content = CynerenLabels._Labels.Labels.Date, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_custBill, StandardHelper.Enum.FontSize.XxM);
            titlePanel.Children.Add(_custBill);

            _custPoint = new Label { Content = CynerenLabels._Labels.Labels.Points, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_custPoint, StandardHelper.Enum.FontSize.XxM);
            titlePanel.Children.Add(_custPoint);

            _custGiftCard = new Label { Content = CynerenLabels._Labels.Labels.Points, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_custGiftCard, StandardHelper.Enum.FontSize.XxM);
            titlePanel.Children.Add(_custGiftCard);

            _lblInfoBill = new Label { Content = CynerenLabels._Labels.Labels.Points, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(10, 0, 0, 0) };
            ResizedView.AddElementFont(_lblInfoBill, StandardHelper.Enum.FontSize.XxM);
            titlePanel.Children.Add(_lblInfoBill);

            // Horizontal scrolling is disabled so rows are sized to the panel width; the vertical
            // bar is hidden, but the content can still be scrolled.
            _billScroll = CiD.AddScrollView(_ticketsPanel);
            _billScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _billScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            _itemControlBill = new ItemsControl
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(3),
                Background = Brushes.White
            };

            _billScroll.Content = _itemControlBill;
            // The list is bound to _billLines, not to the document's own list, so showBillLines
            // controls every insert, move and remove the view sees.
            _itemControlBill.ItemsSource = _billLines;
            // The factory runs once for each row element the ItemsControl creates. Bindings use
            // property names relative to the row's DataContext, which is the DocumentLinesModel,
            // and the click handlers capture billRow, so they act on whatever line the element
            // shows when it is clicked.
            _itemControlBill.ItemTemplate = VisualApplicationFramework.Controls.TemplateGenerator.CreateDataTemplate(() =>
            {
                BillRow billRow = new BillRow(ResizedView.FontM, ResizedView.FontS, ResizedView.FontXS, ResizedView.FontS, ResizedView.FontM, CynerenLabels._Labels.Labels.ItemDiscountRowBillFormat);

                billRow.LblQuantity.SetBinding(ContentProperty, nameof(DocumentLinesModel.Quantity));
                billRow.LblItemDescription.SetBinding(ContentProperty, nameof(DocumentLinesModel.Description));
                billRow.LblItemCode.SetBinding(ContentProperty, nameof(DocumentLinesModel.ItemCode));
                billRow.LblItemPrice.SetBinding(ContentProperty, nameof(DocumentLinesModel.UnitPrice));
                billRow.LblTotal.SetBinding(ContentProperty, nameof(DocumentLinesModel.TotalLineVat));

                // UM is passed through BindConvEnumToText with the UMs enum type, so the label
                // shows text rather than the raw enum value.
                billRow.LblItemUM.SetBinding(ContentProperty, nameof(DocumentLinesModel.UM), null,
                    BindingMode.TwoWay, new Common.BindingConverter.BindConvEnumToText(typeof(Common.Enum.UMs)));

                billRow.LblItemPriceDiscount.SetBinding(ContentProperty, nameof(DocumentLinesModel.DiscountUnitPrice), null, BindingMode.TwoWay);

                billRow.LblItemPriceDiscountPerc.SetBinding(ContentProperty, nameof(DocumentLinesModel._priceDiscountPerc), null, BindingMode.OneWay);

                // Quantity changes go ahead only when stopEditTicket() returns false.
                billRow.BtnQuantity.Click += (sender, e) =>
                {
                    if (!stopEditTicket())
                    {
                        updateItemQuantity(billRow);
                    }
                };

                billRow.BtnRemove.Click += (sender, e) =>
                {
                    try
                    {
                        if (!stopEditTicket())
                        {
                            // On the editable branch the line is removed only after the
                            // CancellaRigaDocumento privilege check succeeds.
                            if (UtilityModules.CashPermissionAuth(StandardHelper.Enum.CashPriviledge.CancellaRigaDocumento))
                            {
                                removeItem(billRow);
                            }

                        }
                        else
                        {
                            //SE E' UNA BILL CLOSED (se la sto modificando)==> faccio un reso 
                            if (UtilityModules.CashPermissionAuth(StandardHelper.Enum.CashPriviledge.RemoveItemReturnFromClosedTicket))
                            {
                                // Only item lines (DocItem) with a positive quantity can be
                                // returned; discount lines, return lines and zero or negative
                                // quantities are ignored without a message.
                                if (billRow.DataContext is DocumentLinesModel dlm && dlm.DocLineType == DocumentLineType.DocItem && dlm.Quantity > 0)
                                {
                                    // A line already flagged Returned gets a warning, and no
                                    // second return is created for it.
                                    if (dlm.Returned)
                                    {
                                        PopUp popUp2 = new PopUp(TypePopUp.Warning, Labels.ItemsReturnedYet, this);
                                        popUp2.ShowEx();
                                    }
                                    else
                                    {
                                        PopUp popUp = new PopUp(TypePopUp.Question, Labels.DoYouWantReturnItems, this);
                                        popUp.ShowEx();
                                        // The return is created only when the user confirms the
                                        // question popup; DialogResult is read after ShowEx
                                        // returns.
                                        if (popUp.DialogResult == true)
                                        {
                                            returnItemsFromTicket(dlm);
                                        }

                                    }
                                }


                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }

                };

                #region Modifica Prezzo

                // Price changes are allowed under the same stopEditTicket() condition as quantity
                // changes, and any exception is logged rather than shown.
                billRow.BtnTotal.Click += (sender, e) =>
                {
                    try
                    {
                        if (!stopEditTicket())
                        {
                            updateItemPrice(billRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }


                };

                #endregion

                return billRow;
            });
            // Attaches the separate items list to its own scroll viewer, which is not part of the
            // bill panel built above.
            _itemScroll.Content = _itemsControlItem;
        }

        #region Return items from ticket
        /// <summary>
        /// Builds a one-line fiscal document that mirrors dlm with negated amounts, gets a ticket
        /// number, and then saves the header and line in one transaction. For example, a sold line
        /// with Quantity 2 and TotalLineVat 12.50 gives Total and PaymentCash of -12.50 and a
        /// return line with Quantity -2, while UnitPrice stays positive. Failures, including not
        /// getting a ticket number, show the CashOperationError popup.
        /// </summary>
        private void returnItemsFromTicket(DocumentLinesModel dlm)
        {
            try
            {
                Logger.Info($"Return items from ticket for line ID {dlm.ID}");
                DateTime now = DateTime.Now;
                // DocumentCode starts as the original bill's code and is replaced by the new
                // ticket number before saving, so the saved document never keeps the original
                // code.
                DocumentsModel dm = new DocumentsModel(Common.Enum.DocumentType.Fiscal)
                {
                    CashIn = 0,
                    CashOut = 0,
                    CreatedBy = GlobalPropertyCash.Instance().CashUser.Username,
                    UpdateBy = GlobalPropertyCash.Instance().CashUser.Username,
                    CreationDate = now,
                    UpdateDate = now,
                    Date = now,
                    DocumentCode = _currBill.DocumentCode,
                    DocumentType = DocumentType.Fiscal,
                    Info = String.Format("Reso da scontrino n. {0} del {1:G}", _currBill.DocumentCode, _currBill.Date),
                    PaymentCash = -dlm.TotalLineVat,
                    Total = -dlm.TotalLineVat,
                    TotalDiscount = 0,
                    TotalNoVat = -dlm.TotalLineNoVat,
                    TotalRow = 1,
                    TotalToPaid = 0,
                    TotalPoint = 0,
                    TotalDiscountHeader = 0,
                    TotalDiscountRow = 0,
                    IsVoid = false
                };

                DocumentLinesModel returnItem = new DocumentLinesModel
                {
                    CreatedBy = GlobalPropertyCash.Instance().CashUser.Username,
                    UpdateBy = GlobalPropertyCash.Instance().CashUser.Username,
                    CreationDate = now,
                    UpdateDate = now,
                    Description = dlm.Description,
                    DocLineType = DocumentLineType.DocReturn,
                    ItemCode = dlm.ItemCode,
                    ItemDepartment = dlm.ItemDepartment,
                    ItemDepartmentId = dlm.ItemDepartmentId,
                    ItemId = dlm.ItemId,
                    Quantity = -dlm.Quantity,
                    TotalLineNoVat = -dlm.TotalLineNoVat,
                    TotalLineVat = -dlm.TotalLineVat,
                    UnitPrice = dlm.UnitPrice,
                    VatValue = dlm.VatValue,
                    UM = dlm.UM,
                    ReturnedOfLineID = dlm.ID
                };

                dm.DocLinesModel.Add(returnItem);

                //--- Stampa standard          
                string ticketNum = null;
                // The sell row and payment data for the peripherals are built from dm, which at
                // this point holds only the single return line.
                var sellRow = GetSellRow(dm);
                var pay = GetPayments(dm);

                // A ticket number is taken from the first source that gives one: current ticks
                // when peripherals are bypassed, then the fiscal device's ReturnItemReceipt, then
                // _printer.PrintTicket. If none gives one, ticketNum stays null and nothing is
                // saved.
                if (GlobalPropertyCash.Instance().GetSetting<bool>(StandardHelper.Enum.CashSetting.ByPassPeripherals))
                {
                    ticketNum = now.Ticks.ToString();
                    Logger.Info($"ByPassPeripherals is enabled, generating ticket number from ticks: {ticketNum}");
                }
                else
                {
                    string printedTicketNum;
                    // The printer is used only when _cashRt is null or ReturnItemReceipt returns
                    // false.
                    if (_cashRt != null && _cashRt.ReturnItemReceipt(sellRow, out printedTicketNum))
                    {
                        ticketNum = printedTicketNum;
                        Logger.Info($"Return item receipt generated with ticket number: {printedTicketNum}");
                    }
                    else
                    {
                        if (_printer != null)
                        {
                            ticketNum = _printer.PrintTicket(sellRow, pay, null, false, false, null, "Bolla Reso");
                        }
                    }
                }

                // A null ticketNum means no receipt was produced, so the error popup is shown and
                // the database is not touched.
                if (ticketNum != null)
                {
                    dm.DocumentCode = ticketNum;
                    // Dates are stored as DateTime ticks, and the document type enum is stored as
                    // an int.
                    var documents = new DbCashManager.Documents
                    {
                        CashIn = dm.CashIn,

                        CashOut = dm.CashOut,

                        CreatedBy = dm.CreatedBy,

                        UpdateBy = dm.UpdateBy,

                        CreationDate = dm.CreationDate.Ticks, 

                        UpdateDate = dm.UpdateDate.Ticks, 

                        Date = dm.Date.Ticks, 

                        Code = dm.DocumentCode,

                        Type = (int)dm.DocumentType,

                        Info = dm.Info,

                        PaymentCash = dm.PaymentCash,

                        Total = dm.Total,

                        TotalDiscount = dm.TotalDiscount,

                        TotalNoVat = dm.TotalNoVat,

                        TotalRow = dm.TotalRow,

                        TotalToPaid = dm.TotalToPaid,

                        TotalPoint = dm.TotalPoint,

                        TotalDiscountHeader = dm.TotalDiscountHeader,

                        TotalDiscountRow = dm.TotalDiscountRow,

                        IsVoid = dm.IsVoid
                    };

                    // The saved line takes ItemId and the amounts from the sold line, negated.
                    // ReturnedOfLineID ties it to the sold line; UM is not copied into this row.
                    var line = new DbCashManager.DocumentLines
                    {
                        Description = returnItem.Description,

                        LineType = (int)returnItem.DocLineType,

                        ItemId = dlm.ItemId,

                        ReturnedOfLineID = dlm.ID,

                        Quantity = -dlm.Quantity,

                        TotalLineNoVat = -dlm.TotalLineNoVat,

                        TotalLine = -dlm.TotalLineVat,

                        PriceUnit = dlm.UnitPrice,

                        VatValue = dlm.VatValue
                    };

                    using (var db = new SymeLorEntities(true, 60))
                    {
                        // Both statements run inside one ExecuteTransaction call, so the header
                        // and its line are written together.
                        db.ExecuteTransaction(() =>
                        {
                            db.ActionStatements_.Execute(new StatementDefinition(StatementCodes.InsertOrUpdateCashOperationDocuments).Set(documents), new StatementDefinition(StatementCodes.InsertCashOperationDocumentLines).Set(line));
                        }
                        );
                    };

                    // Runs only after the save: the ticket view at _currentOpenBillIndex is set,
                    // variables are reset and system variables are updated.
                    setTicketAsync(false, _currentOpenBillIndex);
                    resetVariable(true);
                    updateSysVar();
                }
                else
                {
                    PopUp popUpErr = new PopUp(TypePopUp.Error, Labels.CashOperationError, this);
                    popUpErr.ShowEx();
                }
               
            }

            catch (Exception ex)
            {
                Logger.Error(ex);
                PopUp popUpErr = new PopUp(TypePopUp.Error, Labels.CashOperationError, this);
                popUpErr.ShowEx();
            }
        }

        /// <summary>
        /// The info label is shown only when the bill has Info text and is collapsed otherwise, so
        /// an earlier bill's text does not stay visible.
        /// </summary>
        private void setInfoBill()
        {
            try
            {
                if (!String.IsNullOrEmpty(_currBill.Info))
                {
                    _lblInfoBill.Content = $"{Labels.Info}: {_currBill.Info}";
                    _lblInfoBill.Visibility = Visibility.Visible;
                }
                else
                {
                    _lblInfoBill.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        private void setTotalItemsAndTotalToPaidWithTickets()
        {
            // Shows the item count and the most that can be paid with meal tickets, taken from
            // getMaximumValuePayedWithTickets on the bill total and formatted with two decimals
            // and a euro sign.
            _lblTotalItemsBill.Content = $"{Labels.TotalItem}: {_currBill.TotalItems} - {Labels.TotalTicketAvailable}: {getMaximumValuePayedWithTickets(_currBill.Total).ToString("0.00 €")}";
        }


        private void setDateBillCurr()
        {
            // The "g" format gives the short date and time of the current culture, followed by the
            // user who created the bill in brackets.
            _dateBill.Content = Labels.Date + ": " + _currBill.CreationDate.ToString("g") + " (" + _currBill.CreatedBy + ")";
        }

        /// <summary>
        /// Copies each payment amount of _currBill into its button, with null amounts shown as 0.00
        /// €, and then refreshes the customer display.
        /// </summary>
        private void setPayment()
        {
            _btnCash.Content = _currBill.PaymentCash.GetValueOrDefault().ToString("0.00 €");

            updateOtherPaymentsButton();

            _btnTicket.Content = _currBill.PaymentTicket.GetValueOrDefault().ToString("0.00 €");
            _btnElectronic.Content = _currBill.PaymentPos.GetValueOrDefault().ToString("0.00 €");
            // The discount button shows the header-level discount, Quotation plus
            // TotalDiscountHeader: for example 2.00 and 1.50 show "3.50 €". Row discounts go to
            // _lblTotalDiscount instead.
            _btnDiscount.Content = (_currBill.Quotation.GetValueOrDefault() + _currBill.TotalDiscountHeader).ToString("0.00 €");
            _lblTotal.Content = _currBill.Total.ToString("0.00 €");
            _lblTotalDiscount.Content = _currBill.TotalDiscountRow.ToString("0.00 €");

            notifyCustomerDisplay();
        }

        private void notifyCustomerDisplay()
        {
            // Nothing is sent when no customer display window is open.
            if (_customerDisplayWindow == null) return;

            int lines = GlobalPropertyCash.Instance().GetSetting<int>(StandardHelper.Enum.CashSetting.CustomerDisplayScreenshotLines);
            List<DocumentLinesModel> saleLines = _currBill.DocLinesModel
                .Where(w => w.DocLineType == DocumentLineType.DocItem || w.DocLineType == DocumentLineType.DocReturn)
                .ToList();
            List<DocumentLinesModel> lastLines = saleLines.Skip(Math.Max(0, saleLines.Count - lines)).ToList();

            _customerDisplayWindow.UpdateDisplay(
                lastLines,
                _currBill.Total,
                _currBill.TotalDiscountRow);
        }

        /// <summary>
        /// Aggiorna bottoni e relative righe card per gli altri pagamenti:
        /// FidCoins (Fidelity), Buoni Fidelizzazione (Coupon), Credits
        /// </summary>
        private void updateOtherPaymentsButton()
        {
            // The early return also skips the coupon and credits rows, so all three rows depend on
            // _rowFidelity being set.
            if (_rowFidelity == null) return; //se _rowFidelity non è mappato allora non ci sono altri tipi di pagamento

            double fidCoinsValue = _currBill.PaymentFidelity.GetValueOrDefault();
            _btnFidelity.Content = fidCoinsValue.ToString("0.00 €");
            // A row is shown only when its amount is not zero; negative amounts are shown too.
            setRowVisible(_rowFidelity, _fidelityRowElements, fidCoinsValue != 0);

            double coupon = _currBill.PaymentCoupon.GetValueOrDefault();
            _btnCoupon.Content = coupon.ToString("0.00 €");
            setRowVisible(_rowCoupon, _couponRowElements, coupon != 0);

            double credits = _currBill.Credits.GetValueOrDefault();
            _btnCredits.Content = credits.ToString("0.00 €");
            setRowVisible(_rowCredits, _creditsRowElements, credits != 0);
        }

        #endregion

		/// <summary>
		/// With no current bill nothing is redrawn; otherwise every row is rebuilt from scratch.
		/// </summary>
		private void refreshTicket()
		{
            if (_currBill != null)
            {
                showBillLines(true);
            }
		}

		/// <summary>
		/// Without ricreaTutte, elements of rows that stay in the bill are reused. With
		/// ricreaTutte, both collections are cleared first, so every line is inserted again and no
		/// DataChanged call is made, because _billLinesShown is empty. A null _currBill empties the
		/// list.
		/// </summary>
		private void showBillLines(bool ricreaTutte=false)
		{
            // Allinea la ObservableCollection di righe sulla lista documento,
            // riusando l'elemento visuale di ogni riga.
            List<DocumentLinesModel> linesList = _currBill?.DocLinesModel ?? new List<DocumentLinesModel>();

            if(ricreaTutte)
            {
                _billLines.Clear();
                _billLinesShown.Clear();
            }

            // Lines are matched by reference through SameInstanceComparer, so two lines with equal
            // values are still treated as separate rows.
            HashSet<DocumentLinesModel> wanted = new HashSet<DocumentLinesModel>(linesList, SameInstanceComparer.Instance);

            // prima le righe scomparse
            for (int i = _billLines.Count - 1; i >= 0; i--)
            {
                if (!wanted.Contains(_billLines[i]))
                {
                    _billLines.RemoveAt(i);
                }
            }

            // poi le mancanti/fuori posto: ogni riga e' per identita', non per
            // indice
            for (int i = 0; i < linesList.Count; i++)
            {
                if (i < _billLines.Count && ReferenceEquals(_billLines[i], linesList[i]))
                {
                    continue;
                }

                int currentPosition = -1;
                // The search starts after i because positions before i are already aligned; a
                // match is moved with Move, so its element is kept instead of being rebuilt.
                for (int j = i + 1; j < _billLines.Count; j++)
                {
                    if (ReferenceEquals(_billLines[j], linesList[i]))
                    {
                        currentPosition = j;
                        break;
                    }
                }

                if (currentPosition >= 0)
                {
                    _billLines.Move(currentPosition, i);
                }
                else
                {
                    _billLines.Insert(i, linesList[i]);
                }
            }

            // Trims any entries left beyond the document's line count, so the two lists end with
            // the same length.
            while (_billLines.Count > linesList.Count)
            {
                _billLines.RemoveAt(_billLines.Count - 1);
            }

            // notifica le righe i cui valori mostrati sono cambiati
            Dictionary<DocumentLinesModel, object[]> nowShown = new Dictionary<DocumentLinesModel, object[]>(SameInstanceComparer.Instance);

            foreach (DocumentLinesModel r in _billLines)
            {
                object[] values = billRowValues(r);

                if (_billLinesShown.TryGetValue(r, out object[] seen) && !sameValues(seen, values))
                {
                    r.DataChanged();
                }

                nowShown[r] = values;
            }

            // Replacing the map drops snapshots of lines that are no longer shown.
            _billLinesShown = nowShown;

            // After the list changes, keyboard focus is taken out of the bill list: first onto the
            // window, and if it still stays inside the list, it is cleared.
            if (_itemControlBill.IsKeyboardFocusWithin)
            {
                Keyboard.Focus(this);

                if (_itemControlBill.IsKeyboardFocusWithin)
                {
                    Keyboard.ClearFocus();
                }
            }
        }

        // i campi mostrati nella riga del carrello, nello stesso ordine: basta
        // ridisegnare quando uno di questi e' davvero cambiato
        private static object[] billRowValues(DocumentLinesModel riga)
        {
            // The order must stay the same between calls, because sameValues compares the two
            // arrays by position; every array has the same eight entries.
            return new object[]
            {
                riga.Quantity,
                riga.Description,
                riga.ItemCode,
                riga.UnitPrice,
                riga.TotalLineVat,
                riga.UM,
                riga.DiscountUnitPrice,
                riga._priceDiscountPerc,
            };
        }

        /// <summary>
        /// Both arrays come from billRowValues and so have the same length. Equals compares boxed
        /// numbers by value, so 2.0 against 2.0 counts as unchanged.
        /// </summary>
        private static bool sameValues(object[] prima, object[] adesso)
        {
            for (int i = 0; i < prima.Length; i++)
            {
                if (!Equals(prima[i], adesso[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private void drawCustomer()
		{
			// A customer counts only when the object exists and its ID is positive; otherwise both
			// labels are emptied and collapsed.
			if (_currBill.Customer != null && _currBill.Customer.ID > 0)
			{
				_custBill.Content = Labels.Customer + ": " + _currBill.Customer.Customer;
				_custBill.Visibility = Visibility.Visible;
				// Points are refreshed before the label is made visible, so it does not briefly
				// show stale content.
				updatePoints();					
				_custPoint.Visibility = Visibility.Visible;
			}
			else
			{
				_custBill.Content = null;
				_custBill.Visibility = Visibility.Collapsed;
				_custPoint.Content = null;
				_custPoint.Visibility = Visibility.Collapsed;
			}
		}

        private void drawFidelityPromoShop(string cardCode)
        {
            // Visibility depends only on the bill's FidelityCode; cardCode only decides whether
            // the card number is added to the label text.
            if(!_currBill.FidelityCode.IsNullOrEmpties())
            {
                if (cardCode.IsNullOrEmpties())
                {
                    _custBill.Content = $"{Labels.FidelityCustomer}";
                }
                else
                {
                    _custBill.Content = $"{Labels.FidelityCustomer}: {cardCode}";
                }
                
                _custBill.Visibility = Visibility.Visible;
                updatePoints();
                _custPoint.Visibility = Visibility.Visible;
            }
            else
            {
                _custBill.Content = null;
                _custBill.Visibility = Visibility.Collapsed;
                _custPoint.Content = null;
                _custPoint.Visibility = Visibility.Collapsed;
            }

        }


        #endregion
    }
}
