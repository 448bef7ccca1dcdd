/*
 * Collects cash from an automatic cash device and prints receipts for the collection or the
 * device's contents. It also saves the current bill as a warehouse movement document and handles
 * the login window. The collect handler runs confirmation popups, then the device call, then
 * printCollect. The print methods send their text lines to _cashRt when it is set, otherwise to
 * _printer. closeWarehouseMovement reads _currBill and the user that tryLogin stores in
 * GlobalPropertyCash. It posts the document through _client and only then prints and clears the
 * ticket. Every method catches its own exceptions and logs them, so none propagate to the caller.
 */
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Service.ServiceModel.Documents.Request;
using Common.Service.ServiceModel.Documents.Response;
using Common.Service.ServiceModel.Numerations.Request;
using Common.Service.ServiceModel.Numerations.Response;
using Common.Service.ServiceModel.ServerConfig;
using CR_ClientManagerService;
using DbCashManager;
using Common.Model.Filter;
using NerpLabels;
using ServiceStack;
using StandardHelper.Enum;
using StandardHelper.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualApplicationFramework;

namespace SymeLor.Windows
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class MainDashboard
    {
        /// <summary>
        /// The device is used only when _iAutoCash implements IAutomaticCashFull. A null device or
        /// a different implementation falls through to the failure popup after the if block.
        /// Because the whole body, including the awaited Collect, sits inside the try, exceptions
        /// from this async void handler are logged and shown instead of escaping.
        /// </summary>
        private async void btnCollectAutoCash_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any open operational popup is closed before the confirmation appears. Cancelling
                // the confirmation returns without touching the device.
                _operationalPopUp?.Close();
                var popUp = new PopUp(TypePopUp.Info, NerpLabels._Labels.Labels.ConfirmOperation, this);
                popUp.ShowEx();
                if (!popUp.DialogResult.GetValueOrDefault()) return;

                if (_iAutoCash != null)
                {
                    if (_iAutoCash is AutomaticCashManager.IAutomaticCashFull auto)
                    {
                        var collectModePopUp = new PopUp(TypePopUp.Info, NerpLabels._Labels.Labels.CollectOnlyExcedeed, this);
                        collectModePopUp.ShowEx();
                        // The flag is the inverse of the answer. Confirming the popup
                        // (DialogResult true) gives collectOnlyExceeded false, so the full content
                        // is collected. Declining or closing it (false or null) gives true.
                        var collectOnlyExceeded = !collectModePopUp.DialogResult.GetValueOrDefault();

                        var result = await auto.Collect(collectOnlyExceeded);
                        if (result.Result)
                        {
                            // The receipt is printed only when the device reports success. A
                            // failed collect shows the failure popup and prints nothing.
                            printCollect(result);
                            new PopUp(TypePopUp.InfoChiudi, NerpLabels._Labels.Labels.OperationDone, this).ShowEx();
                        }
                        else new PopUp(TypePopUp.ErrorChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
                        // This return keeps a handled device result from also reaching the generic
                        // failure popup below.
                        return;
                    }
                }
                new PopUp(TypePopUp.ErrorChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                new PopUp(TypePopUp.ErrorChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
            }
        }
        /// <summary>
        /// Builds four sections of lines: payable coins, payable notes, bank coins and bank notes.
        /// Each line has the form denomination x count = amount. Example: key 0.5 and value 12 give
        /// "0.50 E" padded to 10 characters, "   12" padded to 5, and 6.00 formatted the same way.
        /// Because the format has no zero after E, the E is a literal suffix, not scientific
        /// notation. Section totals and the grand total are read from the response, not summed from
        /// the printed lines. The "@" and "@--...--@" prefixes are passed to the print methods
        /// unchanged.
        /// </summary>
        private void printInventaryAutoCash(AutomaticCashManager.TotalContentResponse res)
        {
            try
            {
                var text = new List<string>();
                text.Add("@--" + NerpLabels._Labels.Labels.CashContent + "--@");
                text.Add("");
                text.Add("");
                text.Add("@--" + NerpLabels._Labels.Labels.CoinPayable + "--@");
                foreach (var item in res.CoinPayable)
                {
                    text.Add("@" + item.Key.ToString("0.00 E").PadLeft(10) + " x " + item.Value.ToString().PadLeft(5) + " = " + Math.Round(item.Key * item.Value, 2).ToString("0.00 E").PadLeft(10));
                }
                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.TotalCoinPayable + " = " + Math.Round(res.TotalPayableCoin, 2).ToString("0.00 E").PadLeft(10));
                text.Add("");
                text.Add("");
                text.Add("@--" + NerpLabels._Labels.Labels.NotePayable + "--@");

                foreach (var item in res.NotePayable)
                {
                    text.Add("@" + item.Key.ToString("0.00 E").PadLeft(10) + " x " + item.Value.ToString().PadLeft(5) + " = " + Math.Round(item.Key * item.Value, 2).ToString("0.00 E").PadLeft(10));
                }

                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.TotalNotePayable + " = " + Math.Round(res.TotalPayableNote, 2).ToString("0.00 E").PadLeft(10));
                text.Add("");
                text.Add("");
                text.Add("@--" + NerpLabels._Labels.Labels.CoinBank + "--@");
                foreach (var item in res.CoinBank)
                {
                    text.Add("@" + item.Key.ToString("0.00 E").PadLeft(10) + " x " + item.Value.ToString().PadLeft(5) + " = " + Math.Round(item.Key * item.Value, 2).ToString("0.00 E").PadLeft(10));
                }
                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.TotalCoinBank + " = " + Math.Round(res.TotalBankCoin, 2).ToString("0.00 E").PadLeft(10));
                text.Add("");
                text.Add("");
                text.Add("@--" + NerpLabels._Labels.Labels.NoteBank + "--@");

                foreach (var item in res.NoteBank)
                {
                    text.Add("@" + (item.Key.ToString("0.00 E")).PadLeft(10) + " x " + item.Value.ToString().PadLeft(5) + " = " + Math.Round(item.Key * item.Value, 2).ToString("0.00 E").PadLeft(10));
                }
                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.TotalNoteBank + " = " + Math.Round(res.TotalBankNote, 2).ToString("0.00 E").PadLeft(10));

                text.Add("");
                text.Add("");
                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.Total + " = " + Math.Round(res.TotalContent, 2).ToString("0.00 E").PadLeft(10));

                // The printer choice prefers _cashRt, then _printer with the cashier-copy flag
                // from printCasherCopy(). If neither is set, a failure popup is shown. Exceptions
                // during formatting or printing are only logged, with no popup.
                if (_cashRt != null) _cashRt.PrintManageDocument(text.ToArray());
                else if (_printer != null) _printer.PrintManageDocument(text.ToArray(), null, "", printCasherCopy(), false);
                else new PopUp(TypePopUp.ErrorChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Uses the same line format as the inventory receipt. Per-denomination lines appear only
        /// when CashIn is not null. The coin, note and overall totals are always printed, taken
        /// directly from the collect result.
        /// </summary>
        private void printCollect(AutomaticCashManager.CollectResult collectResult)
        {
            try
            {
                var text = new List<string>();
                text.Add("@--" + NerpLabels._Labels.Labels.CollectAutoCash + "--@");
                if (collectResult.CashIn != null)
                {
                    foreach (var item in collectResult?.CashIn)
                    {
                        text.Add("@" + (item.Key).ToString("0.00 E").PadLeft(10) + " x " + item.Value.ToString().PadLeft(5) + " = " + Math.Round(item.Key * item.Value, 2).ToString("0.00 E").PadLeft(10));
                    }
                    text.Add("");
                }
                text.Add("@" + NerpLabels._Labels.Labels.TotalCoin + " = " + Math.Round(collectResult.TotalCoin, 2).ToString("0.00 E").PadLeft(10));
                text.Add("@" + NerpLabels._Labels.Labels.TotalNote + " = " + Math.Round(collectResult.TotalNote, 2).ToString("0.00 E").PadLeft(10));
                text.Add("");
                text.Add("@" + NerpLabels._Labels.Labels.Total + " = " + Math.Round(collectResult.TotalCashIn, 2).ToString("0.00 E").PadLeft(10));

                if (_cashRt != null) _cashRt.PrintManageDocument(text.ToArray());
                else if (_printer != null) _printer.PrintManageDocument(text.ToArray(), null, "", printCasherCopy(), false);
                else new PopUp(TypePopUp.ErrorChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Saves the current bill as a Storage document for the given numeration. The bill's
        /// quantities become load and unload lines. On success the bill's receipt is printed with
        /// the movement details appended, and the ticket is cleared. Cancelling the info prompt
        /// returns before anything is built or posted. The wait popup opened here is closed in
        /// finally, so every exit path removes it.
        /// </summary>
        private void closeWarehouseMovement(Common.Model.NumerationsModel numerationsModel)
        {
            // FAI UN DOCUMENTO DI MOVIMENTAZIONE 

            try
            {
                _warehouseMovementPopUp?.Close();
                var popUp = new PopUp(TypePopUp.Input, NerpLabels._Labels.Labels.MovementInfo, this);
                var txtBox = popUp.ControlWrapPanel.AddTextBox(NerpLabels._Labels.Labels.Info);
                popUp.ShowEx();
                if (!popUp.DialogResult.GetValueOrDefault()) return;
                // The user is the one stored by tryLogin. If nobody is logged in, the user is null
                // and the audit fields are filled with null.
                var user = Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser?.Username;
                var date = DateTime.Now;
                var info = txtBox.Text;

                _waitPopUp = new PopUp(TypePopUp.Wait, NerpLabels._Labels.Labels.WaitSaveCompleted, this);
                _waitPopUp.Show();
                // crea la stampa scontrino
                var selRow = GetSellRow(_currBill);
                var payments = GetPayments(_currBill);
                var movementInfo = new List<string>()
                {
                    "--",
                    "Variazione di magazzino:",
                    numerationsModel.Name ?? "",
                    "-Movimento del " + date.ToString("G"),
                    "["+info+"] Operatore: " + user + " ",
                    "--",
                };
                // The movement block is appended after the existing end strings, so it prints at
                // the bottom of the receipt.
                payments.EndStrings = payments.EndStrings.Concat((movementInfo)).ToArray();

                // The search window is the current calendar month. Example: a call on 15 March
                // searches from 1 March to 1 April.
                var fromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                var documentsResponse = _client.EncryptedClient.Post(new GetDocumentsRequest(new DocumentsFilter(true, Common.Enum.DocumentType.Storage, false, false)
                {
                    FromDate = fromDate,
                    ToDate = fromDate.AddMonths(1),
                    NumerationID = numerationsModel.ID,
                    Confirmed = false,
                    All = true,
                    WithLine = true
                }));
                Common.Model.DocumentsModel newdoc;
                // An unconfirmed Storage document of this numeration already in the month is
                // reused, and its lines were requested with WithLine = true. The new lines are
                // therefore added to that document. A new number is taken only when no such
                // document exists.
                if (documentsResponse.Result && documentsResponse.DocumentsModels.Any())
                {
                    newdoc = documentsResponse.DocumentsModels.First();
                    newdoc.UpdateBy = user;
                    newdoc.UpdateDate = date;
                }
                else
                {
                    var numReg = _client.EncryptedClient.Post(new TakeNumerationRequest(numerationsModel, true));
                    var warehouseResponse = _client.EncryptedClient.Post(new GetDefaultWarehouseRequest());
                    // A missing number, a failed warehouse lookup or a null warehouse ID stops the
                    // save before anything is posted. The finally block still closes the wait
                    // popup.
                    if (!numReg.Result || !warehouseResponse.Result || warehouseResponse.WarehouseID == null)
                    {
                        new PopUp(TypePopUp.InfoChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
                        return;
                    }
                    newdoc = new DocumentsModel(Common.Enum.DocumentType.Storage)
                    {
                        DocumentCode = numReg.NumerationsModel.GetNumerationCode(),
                        NumerationID = numReg.NumerationsModel.ID,
                        Date = DateTime.Now.Date,
                        _warehouseId = (long)warehouseResponse.WarehouseID,
                        CreatedBy = user,
                        CreationDate = date,
                        UpdateBy = user,
                        UpdateDate = date,
                    };
                }

                // A content line with the time, info text and operator opens each movement block.
                // The "---" line at the end closes it, so repeated movements in one document stay
                // separated.
                newdoc.DocLinesModel.Add(new DocumentLinesModel()
                {
                    CreatedBy = user,
                    CreationDate = date,
                    UpdateBy = user,
                    UpdateDate = date,
                    Description = "-Mov. del " + date.ToString("G") + " [" + info + "] Op." + user + " ",
                    DocLineType = Common.Enum.DocumentLineType.Content,
                });

                foreach (var item in _currBill.DocLinesModel)
                {
                    newdoc.DocLinesModel.Add(new DocumentLinesModel()
                    {
                        CreatedBy = user,
                        CreationDate = date,
                        UpdateBy = user,
                        UpdateDate = date,
                        Description = item.Description,
                        DocLineType = item.Quantity > 0 ?  Common.Enum.DocumentLineType.Load : Common.Enum.DocumentLineType.Unload,
                        Quantity = Math.Abs(item.Quantity),
                        ItemCode = item.ItemCode,
                        ItemId = item.ItemId,
                        UM = item.UM
                     });
                }


                newdoc.DocLinesModel.Add(new DocumentLinesModel()
                {
                    CreatedBy = user,
                    CreationDate = date,
                    UpdateBy = user,
                    UpdateDate = date,
                    Description = "---",
                    DocLineType = Common.Enum.DocumentLineType.Content,
                });

                // The header totals are set to zero before the save, whatever the lines contain.
                newdoc.TotalItems = 0;
                newdoc.TotalRow = 0;
                newdoc.Total = 0;

                var resp = _client.EncryptedClient.Post(new AddOrUpdateDocumentsRequest(newdoc, true));

                _waitPopUp?.Close();
                if (resp.Result)
                {
                    if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.BypassPeripheral))
                    {
                        Common.Helper.Logger.Info("Bypass Peripheral");
                    }
                    else if (_printer != null)
                    {
                        // The ticket is printed twice, differing only in the fifth argument
                        // (false, then true). The ticket counter is increased once after both
                        // prints.
                        _printer.PrintTicket(selRow, payments, _currBill.Customer, true, false, "", numerationsModel.Name);
                        
                        _printer.PrintTicket(selRow, payments, _currBill.Customer, true, true, "", numerationsModel.Name);
                        increasePrinterTicketNo();
                    }
                    else if (_cashRt != null)
                    {
                        // An end-of-paper state only shows a warning. SellNoFiscal is still
                        // attempted, and its failure shows a printer error popup.
                        if (_cashRt.LastState.HasFlag(CashRt.RtState.EndPaper))
                        {
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.RtEndPaper, this).ShowEx();
                        }
                        if (!_cashRt.SellNoFiscal(selRow, payments, null, false))
                        {
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.PrinterError, this).ShowEx();
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.PeripheralsNotFound, this).ShowEx();
                    }

                    // Success is reported and the ticket cleared even when printing failed or no
                    // peripheral was found. Only a failed save leaves the current bill in place.
                    new PopUp(TypePopUp.InfoChiudi, NerpLabels._Labels.Labels.OperationDone, this).ShowEx();
                    clearTicket();
                }
                else
                {
                        
                     new PopUp(TypePopUp.InfoChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                new PopUp(TypePopUp.InfoChiudi, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
            }
            finally
            {
                _waitPopUp?.Close();
            }
        }
        /// <summary>
        /// Both fields must be filled before any lookup. The username is lowercased and the
        /// password passed unchanged. On success the name is stored in the login buffer, a new
        /// MainDashboard is shown and the login window is closed. On failure an error is shown and
        /// the login window stays open. Exceptions thrown here are only logged.
        /// </summary>
        private void OnLogin(object sender, OnLoginEventArgs e)
        {
            try
            {
                if ((_login.Username.Text).IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.UsernameMissing).ShowDialog();
                    return;
                }
                if (_login.Password.Password.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.PasswordMissing).ShowDialog();
                    return;
                }

                GlobalStaticMethods.MouseStateWait();
                var userName = _login.Username.Text.ToLower();
                var pwd = _login.Password.Password;

                if (tryLogin(userName, pwd))
                {
                    _login.UpdateBuffer(userName);
                    MainDashboard dashboard = new MainDashboard();
                    dashboard.Show();
                    _login.Close();
                    GlobalStaticMethods.MouseStateArrow();
                }
                else
                {
                    new PopUp(TypePopUp.ErrorEx, NerpLabels._Labels.Labels.UsernameOrPasswordNotCorrect).ShowEx();
                }
                GlobalStaticMethods.MouseStateArrow();

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Loads the message dictionary before opening the data context. It then looks up a user
        /// whose username matches case-insensitively and whose stored password equals the given one
        /// exactly. No match, or a match with ID 0, returns false without changing the current
        /// user.
        /// </summary>
        private bool tryLogin(string user, string password)
        {
            try
            {
                MessageDictonaryManager.Instance(); //carico i message dictionary
                using (var mngNerp = new SymeLorEntities(true, 60))
                {
                     
                    var operatore = mngNerp.Users.Where(w => w.Username.ToLower() == user.ToLower() && w.Password == password).FirstOrDefault();
                        
                    if (operatore == null || operatore.ID == 0)
                        return false;
                    else
                    {
                        // The database row is copied into a UserModel and stored as the global
                        // CashUser, which other screens read later. A CashPriviledges value that
                        // does not convert gives 0.
                        var cashUser = new Common.Model.UserModel()
                        {
                            Cell = operatore.Cell,
                            ID = operatore.ID,
                            Username = operatore.Username,
                            Email = operatore.Email,
                            Info = operatore.Info,
                            Name = operatore.Name,
                            Password = operatore.Password,
                            Surname = operatore.Surname,
                            UpdateDate = operatore.UpdateDate.ToDateTime(),
                            UserLevel = operatore.UserLevel.ToEnum<Common.Enum.UserLevel>(),
                            MaxDiscountOperator = operatore.MaxDiscountOperator,
                            MaxIncrementOperator = operatore.MaxIncrementOperator,
                            CashPriviledges = operatore.CashPriviledges.ToEnumOrNull<CashPriviledge>() ?? 0
                        };


                        GlobalPropertyCash.Instance().CashUser = cashUser;
                    }
                }

                //BEGIN CONVERTIRE IN EURO
                Thread.CurrentThread.CurrentCulture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = "";
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = ",";
                //END CONVERTIRE IN EURO
                return true;
            }
            catch (Exception ex)
            {
                // On an exception the cursor is restored, the error is logged, its message is
                // shown over the login window, and the login is reported as failed.
                Common.GlobalProperties.GlobalStaticMethods.MouseStateArrow();

                Common.Helper.Logger.Error(ex);
                PopUp popUp = new PopUp(TypePopUp.Error, ex.Message, _login);
                popUp.ShowEx();
                return false;
            }
        }
    }
}
