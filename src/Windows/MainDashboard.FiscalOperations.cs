/*
 * Dashboard button handlers that drive the fiscal device wrapper `_cashRt` and the ticket printer.
 * They cover daily closing and reading, sending settings, fees and lottery data, voiding the
 * current bill, printing pre-bills, barcode input, opening the drawer and typing a lottery code.
 * Most handlers follow one path: a yes/no popup, then a boolean call on `_cashRt`, then an
 * OperationDone or OperationFailed popup and closing `_operationalPopUp`, with any exception
 * logged and reported as an error popup. Handlers that finish a bill share `_currBill` and call
 * `closeDocument`, then `resetVariable(true)`, then `updateSysVar()`. Barcode and lottery input
 * only set flags and fields that are read outside this file.
 */
using CashRt;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Printers;
using DbCashManager;
using E_Payments;
using FidelityEngineManager;
using SymeLor.Properties;
using SymeLor.Utility;
using NerpLabels._Labels;
using ServiceStack.Text;
using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;
using StandardHelper.Models;
using System;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using VisualApplicationFramework;
using DocumentsModel = Common.Model.DocumentsModel;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Asks for confirmation, then runs the device's daily closing; cancelling the dialog
        /// returns before touching the device or `_operationalPopUp`.
        /// </summary>
        private void btnDailyClosing_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmDailyClosing, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                pop.ShowEx();
                // `DialogResult` is a nullable bool, so both false and null (dialog closed without
                // a choice) count as a refusal.
                if (pop.DialogResult != true)
                    return;
                // A null `_cashRt` short-circuits the condition, so a missing device shows the
                // same OperationFailed popup as a `false` return from DailyClosing.
                if (_cashRt != null && _cashRt.DailyClosing(true))
                {
                    // `_operationalPopUp` is closed before the result popup opens, in both the
                    // success and failure branches.
                    _operationalPopUp.Close();
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationDone, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
                else
                {
                    _operationalPopUp.Close();
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
            }
            catch (Exception ex)
            {
                // The log entry records the method name via reflection, so each handler's failures
                // can be told apart in the log even though the catch blocks are identical.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Same confirm-call-report flow as the daily closing handler, but calls the device's
        /// DailyRead with no arguments.
        /// </summary>
        private void btnDailyRead_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmDailyRead, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                pop.ShowEx();
                if (pop.DialogResult != true)
                    return;
                if (_cashRt != null && _cashRt.DailyRead())
                {
                    _operationalPopUp.Close();
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationDone, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
                else
                {
                    _operationalPopUp.Close();
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Confirms, then asks the device to apply its base settings via BaseSetting.
        /// </summary>
        private void btnSendRtDefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmSendRtDefaultSettings, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                pop.ShowEx();
                if (pop.DialogResult != true)
                    return;
                if (_cashRt != null && _cashRt.BaseSetting())
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationDone, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                else
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                // Here `_operationalPopUp` closes only after the result popup has been dismissed,
                // the reverse of the order used by the daily closing and reading handlers.
                _operationalPopUp.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx(); 
            }
        }

        /// <summary>
        /// Confirms, then calls SendFeesRT on the device; the result popup and closing order match
        /// the settings handler.
        /// </summary>
        private void btnSendRT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmSendRT, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                pop.ShowEx();
                if (pop.DialogResult != true)
                    return;
                if (_cashRt != null && _cashRt.SendFeesRT())
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationDone, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                else
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                _operationalPopUp.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Unlike the other device handlers, this one closes `_operationalPopUp` before asking for
        /// confirmation, using a null-conditional call, so a cancelled confirmation still leaves it
        /// closed.
        /// </summary>
        private void btnSendLottery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();
                var pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmSendLottery, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                pop.ShowEx();
                if (pop.DialogResult != true)
                    return;
                if (_cashRt != null && _cashRt.SendLottery())
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationDone, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                else
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Adds one to the stored printer ticket number. The value is read as an Int32 through the
        /// setting cache and written back as a string through the database, e.g. 41 is read and
        /// "42" is stored.
        /// </summary>
        void increasePrinterTicketNo()
        {
            int ticketNo = GlobalPropertyCash.Instance().GetSetting<Int32>(CashSetting.PrinterTicketNo);
            ticketNo++;

            Db.Queries.SetSetting(CashSetting.PrinterTicketNo, ticketNo.ToString());
        }

        /// <summary>
        /// Voids the current bill after three gates: the bill must not already be reverted, the
        /// user must pass the Sell permission check, and the user must confirm. The void is then
        /// done electronically or through the device.
        /// </summary>
        private void btnCancelTicket_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An already reverted bill stops here with an info popup, before any permission
                // prompt is shown.
                if (_currBill.Reverted)
                {
                    new PopUp(TypePopUp.INFO, NerpLabels._Labels.Labels.DocumentAlreadyVoid, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    return;
                }
                if (UtilityModules.CashPermissionAuth(CashPriviledge.Sell, true, true, UserLevel.Admin))
                {
                    PopUp pop = new PopUp(TypePopUp.YN, NerpLabels._Labels.Labels.ConfirmCancelTicket, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                    pop.ShowEx();
                    if (pop.DialogResult != true)
                        return;
                    // Sale rows and payments are built from `_currBill` before the branch, and
                    // `pym` is passed to `closeDocument` on both success paths.
                    SellRow[] sell = GetSellRow(_currBill);
                    Payments pym = GetPayments(_currBill);
                    if (GlobalPropertyCash.Instance().GetSetting<Boolean>(CashSetting.ElectronicReceiptActive))
                    {
                        // With electronic receipts active, no device is contacted; the document id
                        // is the current tick count as a decimal string, so two voids in the same
                        // tick would get the same id.
                        var ticketId = DateTime.Now.Ticks.ToString();
                        // Uses the same `closeDocument` flag combination as the device path below;
                        // only the source of the document id differs.
                        closeDocument(ticketId, false, true, pym, false, true);
                        resetVariable(true);
                        updateSysVar();
                    }
                    else if (_cashRt != null && _currOldTicketId != null) //null to be sure i acted on actual ticket
                    {
                        string retRicevuta;
                        // CancelReceipt returns success and, through the out parameter, the
                        // receipt id that becomes the id of the closed document. On failure the
                        // bill stays as it is and a CashOperationError popup is shown.
                        if (_cashRt.CancelReceipt(_currBill, sell, out retRicevuta))
                        {
                            closeDocument(retRicevuta, false, true, pym, false, true);
                            resetVariable(true);
                            updateSysVar();
                        }
                        else
                        {
                            _operationalPopUp?.Close();
                            new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.CashOperationError, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                        }
                    }
                    else
                    {
                        // Reached when there is no device or `_currOldTicketId` is null; nothing
                        // is closed or reset.
                        _operationalPopUp?.Close();
                        new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    }
                }
                else
                {
                    _operationalPopUp?.Close();
                    new PopUp(TypePopUp.INFO, NerpLabels._Labels.Labels.NotAuth, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
                // Runs after every branch that did not return early, including the success paths,
                // so `_operationalPopUp` is closed whether or not the void happened.
                _operationalPopUp?.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Prints a non-fiscal delivery pre-bill without closing the bill or touching the ticket
        /// counter. A bill carrying coupons, either as a string or in the list, is refused first.
        /// </summary>
        private void btnPreBillDelivery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(_currBill.Coupons) || _currBill.CouponsList.Any())
                {
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    return;
                }
                SellRow[] sell = GetSellRow(_currBill);
                Payments pym = GetPayments(_currBill);
                var cname = GlobalPropertyCash.Instance().GetSetting<String>(CashSetting.PrinterCaption);
                // With electronic receipts active, nothing is printed at all; the method only
                // closes `_operationalPopUp`.
                if (!GlobalPropertyCash.Instance().GetSetting<Boolean>(CashSetting.ElectronicReceiptActive))
                {
                    if (GlobalPropertyCash.Instance().GetSetting<PrinterModel>(CashSetting.PrinterModel) != PrinterModel.RT)
                    {
                        // Non-RT printers get a plain ticket with the configured caption; the
                        // returned ticket id is not used here.
                        _printer.PrintTicket(sell, pym, _currBill.Customer, false, false, null, cname);
                    }
                    else
                    if (_cashRt != null)
                    {
                        // RT printers print through SellNoFiscal; a false return shows
                        // CashOperationError, while a missing device falls through to
                        // OperationFailed.
                        if (!_cashRt.SellNoFiscal(sell, pym, _currBill.Customer, false, ""))
                            new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.CashOperationError, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    }
                    else
                        new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }
                _operationalPopUp?.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Prints a pre-bill and, except on the RT device path, closes the bill as a document,
        /// resets the sale state and bumps the printer ticket number. Bills with coupons are
        /// refused as in the delivery variant.
        /// </summary>
        private void btnPreBill_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(_currBill.Coupons) || _currBill.CouponsList.Any())
                {
                    new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    return;
                }
                SellRow[] sell = GetSellRow(_currBill);
                Payments pym = GetPayments(_currBill);
                var cname = GlobalPropertyCash.Instance().GetSetting<String>(CashSetting.PrinterCaption);
                if (GlobalPropertyCash.Instance().GetSetting<Boolean>(CashSetting.ElectronicReceiptActive))
                {
                    // In electronic mode the document id is the tick count, and the counter is
                    // increased only after the document is closed and state reset.
                    var ticketId = DateTime.Now.Ticks.ToString();
                    closeDocument(ticketId, false, false, pym, true, false);
                    resetVariable(true);
                    updateSysVar();
                    increasePrinterTicketNo();
                }
                else
                {
                    var printerModel = GlobalPropertyCash.Instance().GetSetting<PrinterModel>(CashSetting.PrinterModel);
                    bool printLayout = GlobalPropertyCash.Instance().GetSetting<Boolean>(CashSetting.PrinterPrintLayout);
                    // A layout print needs both the layout setting and a non-RT printer; a non-RT
                    // printer with layout off falls to the `_cashRt` branch below.
                    if (printLayout && printerModel != PrinterModel.RT)
                    {
                        // The id returned by PrintTicket becomes the document id, and the counter
                        // is increased before `closeDocument` here, the reverse of the electronic
                        // branch.
                        var printerTicket = _printer.PrintTicket(sell, pym, _currBill.Customer, false, false, null, cname);
                        increasePrinterTicketNo();
                        closeDocument(printerTicket, false, false, pym, true, false);
                        resetVariable(true);
                        updateSysVar();
                    }
                    else
                    if (_cashRt != null)
                    {
                        // The RT path only prints the non-fiscal sale; the bill is not closed,
                        // reset or counted, so it stays current after printing.
                        if (!_cashRt.SellNoFiscal(sell, pym, _currBill.Customer, false, ""))
                            new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.CashOperationError, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                    }
                    else
                        new PopUp(TypePopUp._OK, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
                }

                _operationalPopUp?.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.OperationFailed, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect).ShowEx();
            }
        }

        /// <summary>
        /// Returns true only when exactly one of the six payment totals is positive. For example,
        /// cash 10 with card 5 returns false at the card check, card 5 alone returns true, and all
        /// totals at zero or below return false. The order of checks changes only where the method
        /// exits, not its result.
        /// </summary>
        private bool checkPaymentForInvoice(Payments payments)
        {
            bool paymentTypeFound = false;

            if (payments.TotalCash > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            if (payments.TotalCheck > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            if (payments.TotalCoupon > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            if (payments.TotalCredit > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            if (payments.TotalTicket > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            if (payments.TotalCard > 0)
            {
                if (paymentTypeFound)
                    return false;
                paymentTypeFound = true;
            }
            // Reached with every total at zero or below, which is treated as not valid for an
            // invoice.
            if (!paymentTypeFound)
                return false;
            return true;
        }

        /// <summary>
        /// Puts the dashboard into barcode-waiting mode. It sets `_funcReadCode`, shows the waiting
        /// label on the main row, and blanks the sub-row and both side labels so no old amounts
        /// stay visible.
        /// </summary>
        private void btnBarcodeRead_Click(object sender, RoutedEventArgs e)
        {
            _funcReadCode = true;
            _lblDisplayRowMain.Content = NerpLabels._Labels.Labels.WaitingBarcode;
            _lblDisplayRowSub.Content = "";
            _lblDisplayLeft.Content = "";
            _lblDisplayRight.Content = "";
            // The same waiting text is mirrored to the device's customer display when a device is
            // present; without a device only the on-screen labels change.
            if (_cashRt != null)
                _cashRt.SendToDisplay("", "", NerpLabels._Labels.Labels.WaitingBarcode, " ");
        }

        /// <summary>
        /// Opens the cash drawer through the device. A missing device does nothing, and an
        /// exception is only logged, with no popup shown to the user.
        /// </summary>
        private void btnOpenDrawner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_cashRt != null)
                    _cashRt.OpenCash();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Asks for a lottery code in an OK/Cancel popup and stores it in `_lotteryCode` only when
        /// the user confirms. `_funcManualRead` and `_txtManualRead` are set only while the dialog
        /// is open.
        /// </summary>
        private void btnSetLottery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _funcManualRead = true;
                PopUp pop = new PopUp(TypePopUp.OKCancel, NerpLabels._Labels.Labels.InputLotteryCode, this, labelDictionary: LabelDictionary._LabelDisplay, windowsDictionary: WindowsDictionary._DateSelect);
                // The text box is created inside the popup's wrap panel and kept in
                // `_txtManualRead` so it can be read after the dialog closes.
                _txtManualRead = CiD.AddTextBox(pop.ControlWrapPanel, NerpLabels._Labels.Labels.LotteryCode, TextBoxDictionary._VirtualTextBox042019, LabelDictionary._LabelInLineMini);

                // Clearing `IsDefault` and `IsCancel` stops WPF from firing these buttons on Enter
                // or Escape, so those keys cannot end the dialog while the code is being typed.
                pop.Button_Ok.IsDefault = false;
                pop.Button_Yes.IsDefault = false;
                pop.Button_No.IsCancel = false;
                // Focus is set on Loaded because the text box can only take focus once the popup
                // is shown.
                pop.Loaded += (s, ee) => _txtManualRead.Focus();

                pop.ShowEx();

                if (pop.DialogResult == true)
                {
                    // The text is stored as typed, with no check, so an empty box on OK stores an
                    // empty code.
                    _lotteryCode = _txtManualRead.Text;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // The `finally` block clears the flag and the text box reference on every exit,
                // including cancel and exceptions, so later input is not treated as manual lottery
                // entry.
                _funcManualRead = false;
                _txtManualRead = null;
            }
        }
    }
}
