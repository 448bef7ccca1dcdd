/*
 * Builds a touch numeric keypad under the dashboard's operative panel and turns pad presses, typed
 * text and carriage-return-terminated input into item reads. Pad buttons edit the current text box
 * at a caret position held in _currCaretIndex, and _manageInput tells the TextChanged handler that
 * a change came from the pad. OnPreviewTextInput collects typed characters in _manualBarcode and,
 * on carriage return, hands the code to readOrInputItem, as the OK button does; both can first
 * split off a quantity prefix written as "n*". readOrInputItem tries, in turn, a fidelity card
 * prefix, the Barcodes table, weighed bags, PLU labels, "99" promo codes and a plain code lookup,
 * then adds the item or only shows it when _funcReadCode is set. drawingNumTab must run before any
 * input handler, since those handlers use _txtNumDigit and the buttons it creates.
 */
#region Library

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Service.ServiceModel.CashBarrier;

using DbCashManager;

using SymeLor.Classes;
using SymeLor.Db;
using SymeLor.Utility;

using CynerenLabels._Labels;

using ServiceStack;

using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.Helper;
using StandardHelper.Models;

using VisualApplicationFramework;

using _Labels = CynerenLabels._Labels.Labels;

#endregion

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Lays out a text box docked at the top and a 3-column, 6-row grid of buttons below it.
        /// Digits, ".", "&lt;", "C" and "X" edit the text through attachButtonInput. R, OK, € and %
        /// have their own click handlers.
        /// </summary>
        private void drawingNumTab()
        {
            _numTabPanel = CiD.AddDockPanel(_operativePanel, DockPanelDictionary.TabelOnTabNumPad);
            DockPanel.SetDock(_numTabPanel, Dock.Bottom);

            _txtNumDigit = new TextBox();
            // Caret tracking has to be attached before any pad button is used, because the buttons
            // insert at _currCaretIndex rather than at the TextBox's own caret.
            attachInputControl(_txtNumDigit);
            ResizedView.AddElementFont(_txtNumDigit, StandardHelper.Enum.FontSize.Huge);
            _numTabPanel.Children.Add(_txtNumDigit);
            DockPanel.SetDock(_txtNumDigit, Dock.Top);

            Grid pad = new Grid();
            pad.ColumnDefinitions.Add(new ColumnDefinition());
            pad.ColumnDefinitions.Add(new ColumnDefinition());
            pad.ColumnDefinitions.Add(new ColumnDefinition());
            pad.RowDefinitions.Add(new RowDefinition());
            pad.RowDefinitions.Add(new RowDefinition());
            pad.RowDefinitions.Add(new RowDefinition());
            pad.RowDefinitions.Add(new RowDefinition());
            pad.RowDefinitions.Add(new RowDefinition());
            // The sixth row is kept in LastRow. It holds the €, % and X buttons.
            LastRow = new RowDefinition();
            pad.RowDefinitions.Add(LastRow);
            _numTabPanel.Children.Add(pad);

            // riga is the grid row, advanced once per group of three buttons. The last argument of
            // each createButtonNumTab call is the column, from 0 to 2.
            int riga = 0;
            _btnNum7 = createButtonNumTab(pad, "7", riga, 0);
            attachButtonInput(_btnNum7, "7");
            _btnNum8 = createButtonNumTab(pad, "8", riga, 1);
            attachButtonInput(_btnNum8, "8");
            _btnNum9 = createButtonNumTab(pad, "9", riga, 2);
            attachButtonInput(_btnNum9, "9");

            riga++;
            _btnNum4 = createButtonNumTab(pad, "4", riga, 0);
            attachButtonInput(_btnNum4, "4");
            _btnNum5 = createButtonNumTab(pad, "5", riga, 1);
            attachButtonInput(_btnNum5, "5");
            _btnNum6 = createButtonNumTab(pad, "6", riga, 2);
            attachButtonInput(_btnNum6, "6");

            riga++;
            _btnNum1 = createButtonNumTab(pad, "1", riga, 0);
            attachButtonInput(_btnNum1, "1");
            _btnNum2 = createButtonNumTab(pad, "2", riga, 1);
            attachButtonInput(_btnNum2, "2");
            _btnNum3 = createButtonNumTab(pad, "3", riga, 2);
            attachButtonInput(_btnNum3, "3");

            riga++;
            _btnNum0 = createButtonNumTab(pad, "0", riga, 0);
            attachButtonInput(_btnNum0, "0");
            _btnNumCom = createButtonNumTab(pad, ".", riga, 1);
            attachButtonInput(_btnNumCom, ".");
            _btnNumRem = createButtonNumTab(pad, "<", riga, 2);
            attachButtonInput(_btnNumRem, "<");

            riga++;
            // R inserts no text. Its click toggles return mode.
            _btnNumReturn = createButtonNumTab(pad, "R", riga, 0);
            _btnNumReturn.Click += btnNumReturn_Click;
            // C gets two click handlers: the one from attachButtonInput calls resetVariable, and
            // the lambda below collapses the item panel.
            _btnNumC = createButtonNumTab(pad, "C", riga, 1);
            attachButtonInput(_btnNumC, "C");
            _btnNumC.Click += (sender, e) =>
            {
                hiddenPanelItems();
            };
            _btnNumOk = createButtonNumTab(pad, "OK", riga, 2);
            _btnNumOk.Click += btnNumOk_Click;

            riga++;
            // € and % only choose the discount kind through _funcPerc. X goes through
            // attachButtonInput and inserts the "*" quantity separator.
            _btnNumXDiscVal = createButtonNumTab(pad, "€", riga, 0, null, null, ButtonDictionary.XDiscVal);
            _btnNumXDiscVal.Click += btnNumXDiscVal_Click;
            _btnNumXDiscPerc = createButtonNumTab(pad, "%", riga, 1, null, null, ButtonDictionary.XDiscVal);
            _btnNumXDiscPerc.Click += btnNumXDiscPerc_Click;
            _btnNumX = createButtonNumTab(pad, "X", riga, 2, null, null, ButtonDictionary.XDiscVal);
            attachButtonInput(_btnNumX, "X");
        }

        /// <summary>
        /// Collapses the item panel only when it is currently visible, so calling it on a hidden
        /// panel changes nothing.
        /// </summary>
        private void hiddenPanelItems()
        {
            if (_itemPanelBorder.Visibility == Visibility.Visible)
            {
                _itemPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        #region Bottoni

        /// <summary>
        /// Runs for text input anywhere on the page. Characters are appended to _manualBarcode and
        /// still reach the text box, because the event is marked handled only when a code is
        /// submitted on carriage return.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            if (_currTextBox == null)
            {
                _currTextBox = _txtNumDigit;
            }

            // If a mouse click made some other box current, that box is focused here. Whenever the
            // event carries text, focus then moves to _txtNumDigit, so typed characters land in
            // the digit box.
            if (_currTextBox != null && !_currTextBox.IsFocused)
            {
                _currTextBox.Focus();
            }

            if (e.Text != null && e.Text != "")
            {
                if (!_txtNumDigit.IsFocused)
                {
                    _txtNumDigit.Focus();
                }

                // A carriage return ends the buffered code. Any other text is appended to the
                // buffer.
                if (e.Text == "\r")
                {
                    if (!_busy)
                    {
                        // A buffer that is null or only blanks submits nothing, and in that case
                        // the carriage return is left unhandled.
                        if (_manualBarcode != null && !string.IsNullOrEmpty(_manualBarcode.Trim()))
                        {
                            string num = _txtNumDigit.Text;
                            // The text box and the buffer differ when part of the text came from
                            // pad buttons, which never feed the buffer. Example: the pad gives
                            // "3*" and then "8001" is typed, so the box holds "3*8001" and the
                            // buffer holds "8001".
                            if (_manualBarcode != num)
                            {
                                // The split happens only with exactly one "*" that is neither
                                // first nor last. Example: "3*8001" gives numX ["3","8001"], the
                                // box keeps "3*" and "8001" is read.
                                if (num.Contains('*') && num.CountOccurrencesOf('*') == 1 && num[0] != '*' && num[num.Length - 1] != '*')
                                {
                                    string[] numX = num.Split('*');
                                    _manualBarcode = numX[1];
                                    _txtNumDigit.Text = numX[0] + "*";
                                }
                            }
                            _txtNumDigit.Focus();
                            readOrInputItem(_manualBarcode.Trim());
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        // While busy the code is dropped, with a log entry and a forced alert. A
                        // blank buffer is dropped silently.
                        if (_manualBarcode != null && !string.IsNullOrEmpty(_manualBarcode.Trim()))
                        {
                            Logger.Warning(_Labels.WaitSystemBusy + " '" + _manualBarcode.Trim() + "'");
                            alert(_Labels.WaitSystemBusy, true);
                        }
                    }
                    // The buffer is cleared after every carriage return, whether or not anything
                    // was read, so the next code starts empty.
                    _manualBarcode = "";
                }
                else
                {
                    _manualBarcode += e.Text;

                }
            }
        }

        /// <summary>
        /// Submits the trimmed box text. With exactly two parts around "*", the box keeps "qty*"
        /// and only the second part is read. Example: "2*ABC" leaves "2*" and reads "ABC", while
        /// "2*3*4" has three parts and is read whole.
        /// </summary>
        private void btnNumOk_Click(object sender, RoutedEventArgs e)
        {
            if (_txtNumDigit.Text.Trim().Contains('*'))
            {
                string[] num = _txtNumDigit.Text.Trim().Split('*');
                if (num.Length == 2)
                {
                    _txtNumDigit.Text = num[0] + "*";
                    readOrInputItem(num[1]);
                    return;
                }
            }
            readOrInputItem(_txtNumDigit.Text.Trim());
        }

        /// <summary>
        /// Toggles return mode. The toggle is refused while an old ticket is being edited, and
        /// otherwise needs the ReturnEnabled cash privilege.
        /// </summary>
        private void btnNumReturn_Click(object sender, RoutedEventArgs e)
        {
            //Impedisce il reso se si è in Modifica Scontrino
            if (stopEditTicket())
            {
                return;
            }

            if (UtilityModules.CashPermissionAuth(CashPriviledge.ReturnEnabled, true, true))
            {
                setFunctionReturn(!_returnFunction);
            }
        }

        /// <summary>
        /// The flag is assigned before the button is coloured, so it is already set even if
        /// colouring throws. Active mode shows LightCoral and inactive mode shows LightGray.
        /// </summary>
        private void setFunctionReturn(bool active)
        {
            try
            {
                _returnFunction = active;
                if (_returnFunction)
                {
                    _btnNumReturn.Background = Brushes.LightCoral;
                }
                else
                {
                    _btnNumReturn.Background = Brushes.LightGray;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// The NAK sound is requested on every call, and the always flag is passed through to it.
        /// The popup appears only when always is true or the DisplayAlertOnSuspectReadings setting
        /// is on.
        /// </summary>
        private void alert(string msg, bool always = false)
        {
            //Emit sound
            playNakSound(always);
            if (always || GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.DisplayAlertOnSuspectReadings))
            {
                // Invoke runs the popup synchronously on the UI thread. With a null Dispatcher
                // nothing is shown.
                this.Dispatcher?.Invoke(() =>
                {
                    //Disabilitare scanner
                    if (_scanner != null)
                        _scanner.SendCommand(SerialReader.CommandToSend.DisableScanner);
                    PopUp popUp = new PopUp(TypePopUp.YesNo, msg);
                    Logger.Warning("Alert: " + msg);
                    popUp.ForceClick();
                    popUp.ShowEx();
                    //Rabilitare scanner
                    if (_scanner != null)
                        _scanner.SendCommand(SerialReader.CommandToSend.EnableScanner);
                });
            }
        }

        /// <summary>
        /// Logs the code, forces the popup and empties _queueInput, so any inputs still queued are
        /// dropped.
        /// </summary>
        private void alertItemNotFound(string code)
        {
            Logger.Warning(_Labels.ItemNotFound + " '" + code + "'");
            alert(_Labels.ItemNotFound + " '" + code + "'", true);
            _queueInput.Clear();
        }

        /// <summary>
        /// Selects a value discount by setting _funcPerc to false. The change is refused while an
        /// old ticket is being edited.
        /// </summary>
        private void btnNumXDiscVal_Click(object sender, RoutedEventArgs e)
        {
            //Impedisce lo sconto se si è in Modifica Scontrino
            if (stopEditTicket())
            {
                return;
            }
            _funcPerc = false;
        }

        /// <summary>
        /// Selects a percentage discount by setting _funcPerc to true. Like the value button, it is
        /// blocked while an old ticket is being edited.
        /// </summary>
        private void btnNumXDiscPerc_Click(object sender, RoutedEventArgs e)
        {
            //Impedisce lo sconto se si è in Modifica Scontrino
            if (stopEditTicket())
            {
                return;
            }
            _funcPerc = true;
        }
        #endregion


        #region Num Tab Input Control

        /// <summary>
        /// Each button edits _currTextBox at _currCaretIndex. _manageInput is true for the whole
        /// edit so the TextChanged handler does not overwrite the index. Example: with text "12",
        /// caret 1 and "5" pressed, the text becomes "152" and the caret moves to 2.
        /// </summary>
        private void attachButtonInput(Button button, string sendChar)
        {
            button.Click += (sender, e) =>
            {
                _manageInput = true;

                if (_currTextBox == null)
                {
                    _currTextBox = _txtNumDigit;
                }

                // Backspace removes the character before the caret and does nothing when the caret
                // is at position 0.
                if (sendChar == "<")
                {
                    if (_currCaretIndex > 0)
                    {
                        _currTextBox.Text = _currTextBox.Text.Remove(_currCaretIndex - 1, 1);
                        _currCaretIndex--;
                    }
                }
                else if (sendChar == "C")
                {
                    resetVariable();
                }
                else if (sendChar == "X")
                {
                    // Only one "*" is allowed in the text, and only one "." below, so further
                    // presses of X or "." are ignored.
                    if (!_currTextBox.Text.Contains("*"))
                    {
                        _currTextBox.Text = _currTextBox.Text.Insert(_currCaretIndex, "*");
                        _currCaretIndex++;
                    }
                }
                else if (sendChar == ".")
                {
                    if (!_currTextBox.Text.Contains("."))
                    {
                        _currTextBox.Text = _currTextBox.Text.Insert(_currCaretIndex, ".");
                        _currCaretIndex++;
                    }
                }
                else
                {
                    _currTextBox.Text = _currTextBox.Text.Insert(_currCaretIndex, sendChar);
                    _currCaretIndex++;
                }

                // Setting Text moves the TextBox's own caret, so the tracked index is written back
                // after focusing.
                _currTextBox.Focus();
                _currTextBox.CaretIndex = _currCaretIndex;
                _manageInput = false;
                e.Handled = true;
            };
        }

        //Gestisce il cursore
        private void attachInputControl(TextBox textBox)
        {
            // A mouse click records both the box that was clicked and where its caret landed, so
            // later pad presses insert there.
            textBox.PreviewMouseUp += (sender, e) =>
            {
                _currCaretIndex = textBox.CaretIndex;
                _currTextBox = textBox;
            };

            // Text changed by typing updates the tracked caret. Changes made by pad buttons are
            // skipped because they manage the index themselves.
            textBox.TextChanged += (sender, e) =>
            {
                if (!_manageInput)
                {
                    _currCaretIndex = textBox.CaretIndex;
                }
            };
        }
        #endregion
        #region Cash

        /// <summary>
        /// Blocca operazioni in caso di ticket aperto in modifica
        /// </summary>
        private bool stopEditTicket(bool isPos = false, bool isCash = false)
        {
            // The result depends only on whether _currOldTicketId is set: true means an old ticket
            // is open for editing and the caller should stop.
            if (_currOldTicketId != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called at the start of each accepted read. When an old ticket is being edited, it calls
        /// setTicketAsync with resetPayment set.
        /// </summary>
        private void resetTicket()
        {
            if (stopEditTicket())
            {
                setTicketAsync(false, _currentOpenBillIndex, resetPayment: true);
            }
        }

        /// <summary>
        /// The busy value is captured on entry so the finally block can tell whether this call was
        /// accepted. If this call was refused, the flag is left to the operation that set it.
        /// </summary>
        private void readOrInputItem(string code)
        {
            var busy = _busy;
            try
            {
                // A read needs the system not to be busy and _balances to be loaded. If either
                // fails, the busy alert is shown and the queue is cleared.
                if (!_busy && _balances != null)
                {
                    resetTicket();
                    // An empty code or a missing price group skips every lookup and ends in the
                    // item-not-found alert below.
                    if (!string.IsNullOrEmpty(code) && _currentPriceGroup != null)
                    {
                        //Fidelity Card
                        var printFidelityCardCode = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.PrintFidelityCardCode);
                        // A non-empty PrintFidelityCardCode setting acts as a prefix. A matching
                        // code is handled as a fidelity card and no item is read.
                        if (!printFidelityCardCode.IsNullOrEmpty() && code.StartsWith(printFidelityCardCode))
                        {
                            readAndSetFidelityCard(code);
                            return;
                        }



                        long? itemId = null;
                        //Parse code
                        ParseCodePluModel res = PluHelper.ParseBarcode(code, _balances);

                        //Parsing eccezioni verificando tabella Barcode
                        if (code.StartsWith("2") && code.Length >= 7)
                        {
                            using (var context = new SymeLorEntities())
                            {
                                itemId = context.Barcodes.AsNoTracking()
                                    .Where(w =>
                                        //Controllo se tipo 4 o 5
                                        (w.Type == 4 || w.Type == 5) &&
                                        code.Substring(0, 7) == w.Barcode)
                                    .Select(s => s.ItemId).FirstOrDefault();
                            }

                            //Se non trovato con 7 cifre provo con 6
                            if (itemId == null)
                            {
                                using (var context = new SymeLorEntities())
                                {
                                    itemId = context.Barcodes.AsNoTracking()
                                        .Where(w =>
                                            //Controllo se tipo 4 o 5
                                            (w.Type == 4 || w.Type == 5) &&
                                            code.Substring(0, 6) == w.Barcode)
                                        .Select(s => s.ItemId).FirstOrDefault();
                                }
                            }
                            // An ItemId of 0 counts as not found, so the code goes on to the parse
                            // result below.
                            if (itemId == 0)
                            {
                                itemId = null;
                            }
                        }
                        Logger.DebugInfo($"Read code '{code}' => isPlu: {res.IsPlu}, isBag: {res.IsBag}," +
                                         " balance: " + (res.Balance != null ? res.Balance.Balance : "") + ", " +
                                         $"plu: {res.Plu}, price: {res.Price}, weight: {res.Weight},  balanceGroup: {res.BalanceGroup}");
                        //Lettura da codice a barre
                        if (itemId != null)
                        {
                            //Recupero l'articolo tramite quel codice di barre
                            ItemCashModel item = Queries.GetItemForSell(null, itemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, specificPriceGroupsID: _specificPriceGroupsID);
                            //Se non ho l'articolo su db, errore
                            if (item == null)
                            {
                                alertItemNotFound(code);
                                return;
                            }
                            //Qualora fosse un elemento di peso, popopu di warning
                            if (res.IsPlu || res.IsBag)
                            {
                                var error = string.Format(_Labels.ItemMismatch, item.ItemCode,
                                    item.Description, res.Plu, res.BalanceGroup);
                                alert(error);
                            }

                            if (_funcReadCode)
                            {
                                updateDisplayFromItem(item);
                            }
                            else
                            {
                                addItem(item, null, code, null, null, false, true);
                            }
                            return;
                        }
                        else
                        {
                            //Codice a barre prefissato
                            if (res.IsBag)
                            {
                                if (res.BalanceGroup != null)
                                {
                                    if (_funcReadCode)
                                    {
                                        resetVariable(true);
                                        return;
                                    }
                                    double prezzoTot = 0;
                                    string descrizioneItemGruppoBil = "";
                                    // The bag contents come from the service. Each bag line is
                                    // matched to an item through PLUTable, using the balance ID of
                                    // the parsed code and the line's PLU.
                                    GetBagResponse bagResponse = _client.EncryptedClient.Post(new GetBagRequest(res.BalanceGroup.Value, res.Bag.Value));
                                    if (bagResponse.Result)
                                    {
                                        using (SymeLorEntities context = new SymeLorEntities())
                                        {
                                            // The description is taken from the first non-slave
                                            // balance in the group and is used as the single
                                            // display line for the whole bag.
                                            descrizioneItemGruppoBil = context.Balances.Where(w => w.BalanceGroup == res.BalanceGroup.Value && w.SlaveBalance == false).Select(s => s.Balance).FirstOrDefault();
                                        }

                                        if (bagResponse.Bags.Any())
                                        {
                                            List<string> pluNotFounds = new List<string>();
                                            // Found lines are added at the bag line's own price
                                            // and summed into prezzoTot. PLUs that cannot be
                                            // resolved are collected and reported together after
                                            // the loop, so one missing PLU does not stop the rest.
                                            foreach (var line in bagResponse.Bags)
                                            {
                                                long itemIdFromPlu;
                                                using (SymeLorEntities context = new SymeLorEntities())
                                                {
                                                    itemIdFromPlu = context.PLUTable.AsNoTracking().Where(w =>
                                                        //Id bilancia e lo stesso del plu trovato
                                                        w.BalanceID == res.Balance.ID
                                                        //Dato del plu uguale al plu della busta
                                                        && w.PLU == line.Plu)
                                                        //Recupero itemId della tabella pluTable
                                                        .Select(s => s.ItemID).FirstOrDefault();
                                                }
                                                //Se diverso da null cerco l'articolo
                                                ItemCashModel itemFromPlu = itemIdFromPlu > 0
                                                    ? Queries.GetItemForSell(null, itemIdFromPlu, null,
                                                        _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, specificPriceGroupsID: _specificPriceGroupsID)
                                                    : null;

                                                //Se non null ho un prezzo, quindi aggiungo il prodotto
                                                if (itemFromPlu != null)
                                                {
                                                    addItem(itemFromPlu, null, code, line.Price, res.Weight, true, false, null);
                                                    prezzoTot += line.Price;
                                                }
                                                //Ho un plu su lista busta che non riesco a trovare
                                                else
                                                {
                                                    //Aggiunto PLU a lista PLU non trovati
                                                    pluNotFounds.Add(line.Plu.ToString());
                                                }
                                            }

                                            // The customer display gets a 20-character description
                                            // padded on the right and the total right-aligned in
                                            // 20 characters. Example: a total of 12.5 is formatted
                                            // "12.50" and left-padded to 20.
                                            if (_cashRt != null)
                                            {
                                                string line = "1" + " x " + descrizioneItemGruppoBil;
                                                line = line.PadRight(20, ' '); //40 caratteri a riga
                                                string price = (prezzoTot.ToString("0.00") ?? "").PadLeft(20, ' '); //40 caratteri a riga
                                                _cashRt.SendToDisplay("", "", line, price);
                                            }

                                            //Modifica etichette display con riga 1
                                            _lblDisplayLeft.Content = "  " + 1 + " x ";
                                            _lblDisplayRowMain.Content = "" + descrizioneItemGruppoBil;
                                            _lblDisplayRowSub.Content = "" + code;
                                            _lblDisplayRight.Content = prezzoTot.ToString("0.00") + " €" + "  ";

                                            //Checko se ho plu non trovati
                                            if (pluNotFounds.Any())
                                            {
                                                alertItemNotFound("PLU " + string.Join(", ", pluNotFounds));
                                            }
                                            return;
                                        }
                                    }
                                    // Reached when the service reports failure or returns an empty
                                    // bag.
                                    alertItemNotFound(code);
                                    return;
                                }
                            }
                            //Codice Plu
                            if (res.IsPlu)
                            {
                                using (SymeLorEntities context = new SymeLorEntities())
                                {
                                    // The label carries price in hundredths and weight in
                                    // thousandths. Example: price 1250 gives 12.50, and weight
                                    // 1250 gives 1.250.
                                    double? price = res.Price != null ? Math.Round(res.Price.Value / 100.0, 2) : (double?)null;
                                    double? quantity = res.Weight != null ? Math.Round(res.Weight.Value / 1000.0, 3) : (double?)null;
                                    // The item is found through PLUTable using the balance ID from
                                    // the parsed code and the PLU that was read. When no row
                                    // matches, the item ID is 0.
                                    long itemIdDaPlu = context.PLUTable.AsNoTracking().Where(w =>
                                                                                            //Id bilancia e lo stesso del plu trovato
                                                                                            w.BalanceID == res.Balance.ID
                                                                                            //Dato del plu uguale al plu letto
                                                                                            && w.PLU == res.Plu)
                                                                                            //Recupero itemId della tabella pluTable
                                                                                            .Select(s => s.ItemID).FirstOrDefault();
                                    //Se diverso da null cerco l'articolo
                                    ItemCashModel itemDaPlu = Queries.GetItemForSell(null, itemIdDaPlu, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, specificPriceGroupsID: _specificPriceGroupsID);
                                    if (itemDaPlu != null)
                                    {
                                        if (_funcReadCode)
                                        {
                                            updateDisplayFromItem(itemDaPlu);
                                        }
                                        else
                                        {
                                            addItem(itemDaPlu, null, code, price, quantity, false, false);
                                        }
                                        return;
                                    }
                                    alertItemNotFound(code);
                                    return;
                                }
                            }
                            //Se ancora non ho trovato nulla provo a leggerlo nel db
                            ItemCashModel item = null;
                            // Only 13-character codes starting with "99" are looked up in
                            // SellPromoLastCall.
                            if (code.StartsWith("99") && code.Length == 13)
                            {
                                //Se di tipo 99 (offerta) cerco nelle sell last call
                                using (SymeLorEntities context = new SymeLorEntities())
                                {
                                    SellPromoLastCall promo = context.SellPromoLastCall.AsNoTracking().Where(w => w.Code == code).FirstOrDefault();
                                    if (promo != null)
                                    {
                                        //Se esiste cerco item
                                        item = Queries.GetItemForSell(null, promo.ID_Item, null, _currentPriceGroup?.ID, custPriceGroupIdForPrices, _currBill, specificPriceGroupsID: _specificPriceGroupsID);
                                        if (item != null)
                                        {
                                            //Se il prezzo promo attuale è nullo oppure è maggiore di quello salvato dalla promo setto quello in promo
                                            if (item.PricePromo == null || item.PricePromo > promo.PriceDiscount)
                                            {
                                                item.PricePromo = promo.PriceDiscount;
                                            }
                                        }
                                    }
                                }
                            }
                            // Without a promo hit, the plain lookup passes the code in both the
                            // first and the third argument of GetItemForSell.
                            if (item == null)
                            {
                                item = Queries.GetItemForSell(code, null, code, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, specificPriceGroupsID: _specificPriceGroupsID);
                            }
                            //Recupero eventuali varianti
                            ItemVariantSelectedModel itemVariants = UtilityModules.GetItemVariants(item);
                            if (item != null)
                            {
                                if (_funcReadCode)
                                {
                                    updateDisplayFromItem(item);
                                    return;
                                }
                                else
                                {
                                    addItem(item, itemVariants, code);
                                    return;
                                }
                            }
                            else
                            {
                                // The input is reset, and control then falls through to the
                                // item-not-found alert after this block.
                                resetVariable(true);
                            }
                        }
                    }
                    // Reached for an empty code, a missing price group, or a code that no lookup
                    // resolved.
                    alertItemNotFound(code);
                }
                else
                {
                    alert(_Labels.WaitSystemBusy, true);
                    _queueInput.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any exception raises a forced error popup and is logged. The finally block still
                // runs afterwards.
                alert(_Labels.Error, true);
                Logger.Error(ex);
            }
            finally
            {
                // The input is reset, even after a successful add, an early return or an
                // exception, so the next read starts from a clean state. A read refused while
                // busy leaves the busy flag to the operation that set it.
                if (!busy) resetVariable();
            }
        }

        #endregion

    }
}
