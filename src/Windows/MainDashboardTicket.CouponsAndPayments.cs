/*
 * Handles the payment side of the till page: setting credits, the bill button, loyalty-wallet
 * coupons, a ticket check and the automatic payment chain. The bill button works in two steps. The
 * first press applies coupons through checkFidelityUseAsync and then shows the subtotal; the next
 * press, with a subtotal showing, closes the document. Coupon handling reads the wallet for the
 * bill's fidelity code and clears earlier coupon codes from the bill and its lines. It then asks
 * the operator about each coupon and rewrites either the header discount or the matching lines.
 * automaticPayment runs the ticket, card and cash stages in that order, stopping at the first one
 * that returns false. All of these methods share and change _currBill, _usedCoupon, _waitPopUp and
 * the display labels.
 */
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Printers;
using Common.Service.ServiceModel.Documents;
using FidelityEngineManager;
using SymeLor.Utility;
using CynerenLabels._Labels;
using ServiceStack;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SymeLor.Windows
{
    using CashRt;
    using StandardHelper.Models;
    using StandardHelper.Models.ArdWallet;
    using System.Windows;
    using VisualApplicationFramework;
    using static Common.GlobalProperties.GlobalPropertyCash;

    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Sets the bill's credits from the digit field, or works them out when the field is empty,
        /// then refreshes the payment buttons and the amount still to pay.
        /// </summary>
        private void btnCredits_Click(object sender, RoutedEventArgs e)
        {

            // HasSubTotal is read before stopEditTicket runs, and that earlier value decides
            // whether the subtotal view is redrawn at the end.
            var hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, false))
                return;

            if (!UtilityModules.CashPermissionAuth(CashPriviledge.Payments, true, true, UserLevel.Company))
                return;

            // The typed amount may be null when nothing was entered.
            var amount = getValueDigit();
            // With nothing left to pay, a typed amount is thrown away and the field cleared. A
            // null amount also compares unequal to 0, so an empty field returns here too in that
            // case.
            if (_currBill.TotalToPaid == 0 && amount != 0)
            {
                _txtNumDigit.Text = null;
                return;
            }
            else
            {
                if (amount != null)
                {
                    // A typed amount is capped at what is still to pay: typing 50 with 30 to pay
                    // stores 30.
                    if (amount <= _currBill.TotalToPaid)
                        _currBill.Credits = amount;
                    else
                        _currBill.Credits = _currBill.TotalToPaid;
                }
                else
                {
                    // With no typed amount, credits become Total minus Sunken plus the current
                    // credits. For example, Total 40, Sunken 25 and Credits 5 give 20. A null
                    // result turns into 0, and only a positive result is stored, rounded to two
                    // decimals.
                    var credits = ((_currBill.Total - _currBill.Sunken) + (_currBill.Credits ?? 0)) ?? 0;
                    if (credits > 0)
                        _currBill.Credits = Math.Round(credits, 2);
                }
            }

            // The button shows 0.00 € when credits are null.
            _btnCredits.Content = (_currBill.Credits ?? 0).ToString("0.00 €");

            // The other payment buttons and the rest must be recomputed after credits change,
            // before any subtotal is redrawn.
            updateOtherPaymentsButton();
            updateSunkenAndRest();
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// The button is disabled for the whole async run so that a second press cannot start an
        /// overlapping close or coupon check. The finally block turns it back on even after an
        /// error, and errors are only logged.
        /// </summary>
        private async void btnBill_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                _btnBill.IsEnabled = false;

                // A press with a subtotal already showing closes the document. Otherwise coupons
                // are applied first and then the subtotal is shown, so coupon discounts are in the
                // subtotal the operator sees.
                if (HasSubTotal)
                {
                    closeDocument(false, null);
                }
                else
                {
                    await checkFidelityUseAsync();
                    subTotal();
                }

                // Both branches clear the pending down-event and the automatic-payment bypass
                // flag.
                _downEventStart = null;
                _byPassAutomaticPayment = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _btnBill.IsEnabled = true;
            }
        }


        /// <summary>
        /// Runs only when the fidelity engine setting is on, and only the arden connection type
        /// does anything. Any exception, including one passed up from checkFidelityUse_ARDAsync, is
        /// logged and shown as a popup, so the bill button still goes on to the subtotal.
        /// </summary>
        private async Task checkFidelityUseAsync()
        {
            try
            {
                if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.fidelity_engine_enable))
                {
                    switch (GlobalPropertyCash.Instance().GetSetting<FidelityEngine>(CashSetting.fidelity_engine_connection_type))
                    {
                        case FidelityEngine.arden:
                            await checkFidelityUse_ARDAsync();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Exclamation, Labels.FidelityUseFailed, this).ShowEx();
            }

        }

        /// <summary>
        /// Does nothing when the bill has no fidelity code. The wallet is read with the URL, user
        /// and password from the cash settings.
        /// </summary>
        private async Task checkFidelityUse_ARDAsync()
        {
            try
            {
                if (!_currBill.FidelityCode.IsNullOrEmpties())
                {
                    var wsUrl = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.fidelity_engine_url);
                    var wsUser = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.fidelity_engine_user);
                    var wsPasswd = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.fidelity_engine_password);
                    var coupon = await Common.ExternalFidelity.ArdWalletManager.Instance(wsUrl, wsUser, wsPasswd).ReadCode(_currBill.FidelityCode);

                    // An earlier header coupon's value leaves the header discount with its code,
                    // so accepting it again does not take it off twice.
                    var headerCoupon = coupon.coupons?.FirstOrDefault(o => o.type == "coupon-valore" && o.code == _currBill.Coupons);
                    if (headerCoupon != null)
                    {
                        // Math.Max keeps the header discount from going below zero when the old
                        // coupon value is taken off.
                        updateTotalDiscountHeader(Math.Max(0, _currBill.TotalDiscountHeader - headerCoupon.value));
                        updateTotal(true, true, false);
                    }
                    // Coupon codes on the bill and on every line are cleared, and _usedCoupon is
                    // emptied. This means each run rebuilds coupon use from the wallet's answer.
                    _currBill.Coupons = null;
                    _currBill.DocLinesModel.ForEach(o =>
                    {
                        o.Coupons = null;
                    });

                    _usedCoupon.Clear();
                    // A false status means the card is not valid. The operator is warned and the
                    // fidelity code is removed from the bill.
                    if (coupon.status)
                    {
                        // Coupons are tried from highest value down. Only one value coupon can be
                        // placed on the header, so the first one the operator accepts takes the
                        // slot.
                        foreach (var c in coupon.coupons.OrderByDescending(o => o.value))
                        {
                            // value holds the saving of a gift coupon for this pass, and stays 0
                            // for value coupons.
                            double value = 0;
                            List<DocumentLinesModel> linesToAdd = new List<DocumentLinesModel>();
                            List<DocumentLinesModel> linesToRemove = new List<DocumentLinesModel>();
                            // Dates use the yyyyMMdd format and both bounds count as valid days. A
                            // start date that cannot be parsed, or lies after today, skips the
                            // coupon. An end date is checked only when a start date is present.
                            if (!c.dateStart.IsNullOrEmpties())
                            {
                                if (!DateTime.TryParseExact(c.dateStart, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateStart))
                                    continue;
                                if (dateStart.Date > DateTime.Now.Date)
                                    continue;

                                if (!c.dateEnd.IsNullOrEmpties())
                                {
                                    if (!DateTime.TryParseExact(c.dateEnd, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateEnd))
                                        continue;
                                    if (dateEnd.Date < DateTime.Now.Date)
                                        continue;
                                }
                            }

                            switch (c.type)
                            {
                                case "coupon-valore":
                                    {
                                        // A value coupon needs all of these: no header coupon yet,
                                        // a bill total of at least c.amount, and a total that
                                        // stays above zero after c.value is taken off. The
                                        // operator's answer is asked for last, so the question
                                        // only appears once the other tests pass. For example,
                                        // Total 30, amount 25 and value 5 gives a header discount
                                        // 5 higher.
                                        if ((_currBill.Coupons.IsNullOrEmpties()) && (_currBill.Total >= c.amount) && (_currBill.Total - c.value > 0) && (useCoupon(c)))
                                        {
                                            _currBill.TotalDiscountHeader = Math.Round(_currBill.TotalDiscountHeader + c.value, 2);
                                            _usedCoupon.Add((c, c.value));
                                            _currBill.Coupons = c.code;
                                        }
                                    }
                                    break;
                                case "product-gift":
                                    {
                                        // A gift line is matched either by the item code looked up
                                        // for the coupon's product code or by the product code
                                        // itself. A seven-character code starting with 0 is also
                                        // tried without that zero, so "0123456" also matches
                                        // "123456".
                                        var itemCode = Db.Queries.GetItemCode(c.productCode);
                                        var itemCode2 = c.productCode;

                                        if (c.productCode.Count() == 7 && c.productCode.StartsWith("0"))
                                            itemCode2 = c.productCode.Substring(1);

                                        foreach (var line in _currBill.DocLinesModel)
                                        {
                                            // A line is a candidate only when it has no coupon
                                            // code and holds at least c.qty units.
                                            var isCardDscLine = isCardDiscountLine(line);

                                            if (line.Coupons.IsNullOrEmpties())
                                            {
                                                if (itemCode == line.ItemCode || itemCode2 == line.ItemCode)
                                                {
                                                    if (c.qty <= line.Quantity)
                                                    {
                                                        // The line must have no discount price yet, or it
                                                        // must be a card-discount line whose current price
                                                        // is above the coupon's price.
                                                        if (!line.DiscountUnitPrice.HasValue || (isCardDscLine && c.value < line._price))
                                                        {
                                                            if (useCoupon(c))
                                                            {
                                                                // When the line holds more units than the coupon
                                                                // covers, the line is replaced by two new lines. One
                                                                // keeps the remaining units at the old pricing, with
                                                                // the card discount price kept if there was one. The
                                                                // other carries c.qty units at c.value with the
                                                                // coupon code. value is the saving: a line of 3 at
                                                                // 4.00 with a coupon for 1 unit at 1.00 leaves 2
                                                                // units plus 1 coupon unit, and a saving of 3.00.
                                                                if (line.Quantity > c.qty)
                                                                {
                                                                    value = Math.Round(((line._price - c.value) * c.qty), 2);
                                                                    // The old line is collected here and taken out of
                                                                    // DocLinesModel only after the loop, so the list is
                                                                    // not changed while it is being enumerated.
                                                                    linesToRemove.Add(line);
                                                                    removeDocumentLine(line);

                                                                    var docLineModel = new DocumentLinesModel()
                                                                    {
                                                                        ItemId = (long)line.ItemId,
                                                                        ItemCode = line.ItemCode,
                                                                        Description = line.Description,
                                                                        Quantity = line.Quantity - c.qty,
                                                                        UM = line.UM,
                                                                        UnitPrice = line.UnitPrice,
                                                                        DiscountUnitPrice = isCardDscLine ? line.DiscountUnitPrice : null,
                                                                        DocLineType = DocumentLineType.Item,
                                                                        VatValue = line.VatValue,
                                                                        PriceGroupID = _custPriceGroup?.ID ?? _currentPriceGroup.ID,
                                                                        _sellType = line._sellType,
                                                                        ItemDepartmentId = line.ItemDepartmentId
                                                                    };

                                                                    // The VAT-inclusive total is quantity times _price.
                                                                    // The net total divides it by 1 plus VatValue, so a
                                                                    // total of 10.00 at 0.22 gives 8.20. The discount is
                                                                    // the gap to UnitPrice times quantity on card lines,
                                                                    // and 0 otherwise.
                                                                    docLineModel.TotalLineVat = Math.Round(docLineModel.Quantity * docLineModel._price, 2);
                                                                    docLineModel.TotalLineNoVat = Math.Round(docLineModel.TotalLineVat / (1 + docLineModel.VatValue), 2);
                                                                    docLineModel.TotalDiscount = isCardDscLine ? Math.Round((docLineModel.UnitPrice * docLineModel.Quantity) - docLineModel.TotalLineVat, 2) : 0;
                                                                    linesToAdd.Add(docLineModel);
                                                                    saveDocumentLine(docLineModel);

                                                                    docLineModel = new DocumentLinesModel()
                                                                    {
                                                                        ItemId = (long)line.ItemId,
                                                                        ItemCode = line.ItemCode,
                                                                        Description = line.Description,
                                                                        Quantity = c.qty,
                                                                        UM = line.UM,
                                                                        UnitPrice = line.UnitPrice,
                                                                        DiscountUnitPrice = c.value,
                                                                        DocLineType = DocumentLineType.Item,
                                                                        VatValue = line.VatValue,
                                                                        PriceGroupID = _custPriceGroup?.ID ?? _currentPriceGroup.ID,
                                                                        _sellType = line._sellType,
                                                                        ItemDepartmentId = line.ItemDepartmentId,
                                                                        Coupons = c.code
                                                                    };

                                                                    docLineModel.TotalLineVat = Math.Round(docLineModel.Quantity * docLineModel._price, 2);
                                                                    docLineModel.TotalLineNoVat = Math.Round(docLineModel.TotalLineVat / (1 + docLineModel.VatValue), 2);
                                                                    // The coupon line's discount is its UnitPrice total
                                                                    // minus its VAT-inclusive total.
                                                                    docLineModel.TotalDiscount = Math.Round((docLineModel.UnitPrice * docLineModel.Quantity) - docLineModel.TotalLineVat, 2);
                                                                    linesToAdd.Add(docLineModel);
                                                                    saveDocumentLine(docLineModel);
                                                                }
                                                                else if (c.value > 0)
                                                                {
                                                                    if (line._price > c.value)
                                                                    {
                                                                        value = Math.Round(((line._price - c.value) * c.qty), 2);
                                                                        line.Coupons = c.code;
                                                                        line.DiscountUnitPrice = c.value;
                                                                        line.TotalLineVat = Math.Round(line.Quantity * line._price, 2);
                                                                        line.TotalLineNoVat = Math.Round(line.TotalLineVat / (1 + line.VatValue), 2);
                                                                        line.TotalDiscount = Math.Round((line.UnitPrice * line.Quantity) - line.TotalLineVat, 2);
                                                                        line.DataChanged();
                                                                        saveDocumentLine(line);
                                                                    }
                                                                }

                                                                // A positive saving records the coupon and leaves
                                                                // the line loop, so each gift coupon applies to at
                                                                // most one line. If the operator accepted but no
                                                                // saving came out, the loop goes on and may ask
                                                                // again for a later line.
                                                                if (value > 0)
                                                                {
                                                                    _usedCoupon.Add((c, value));
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The line list and the bill are updated only when lines
                                        // were split.
                                        if (linesToRemove.Any() || linesToAdd.Any())
                                        {
                                            foreach (var removed in linesToRemove)
                                                _currBill.DocLinesModel.Remove(removed);

                                            foreach (var add in linesToAdd)
                                            {
                                                _currBill.DocLinesModel.Add(add);
                                                add.DataChanged();
                                            }

                                            _currBill.DataChanged();
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.Warning, Labels.FidelityCardNotValid).ShowEx();
                        _currBill.FidelityCode = null;
                    }


                    // Lines, header discount and totals are redrawn only when at least one coupon
                    // was used.
                    if (_usedCoupon.Any())
                    {
                        showBillLines(false);
                        updateTotalDiscountHeader(_currBill.TotalDiscountHeader);
                        updateTotal(true, true, false);
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors go up to checkFidelityUseAsync, which logs them and shows the failure
                // popup.
                throw ex;
            }
        }

        /// <summary>
        /// Asks the operator whether to use the named coupon. Only a DialogResult of true counts as
        /// yes; a closed dialog or any exception counts as no, and the exception is logged.
        /// </summary>
        private bool useCoupon(ArdWalletCoupon coupon)
        {
            try
            {
                var popup = new PopUp(TypePopUp.Question, string.Format(Labels.UseAvailableCoupon, coupon.name));
                popup.ShowEx();

                if (popup.DialogResult == true)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks the ticket before payment and stops at the first problem, showing its popup. The
        /// checks are, in order: a line with zero quantity, a total of zero or less, and a total
        /// above 1 on an unlicensed till.
        /// </summary>
        private bool checkTicket()
        {
            foreach (var docLine in _currBill.DocLinesModel)
            {
                if (docLine.Quantity == 0)
                {
                    new PopUp(TypePopUp.Exclamation, Labels.QuantityNotValid, this).ShowEx();
                    return false;
                }
            }

            if (_currBill.Total <= 0)
            {
                new PopUp(TypePopUp.Exclamation, Labels.TicketNegative, this).ShowEx();
                return false;
            }

            if (!GlobalPropertyCash.Instance().Licensed)
            {
                if (_currBill.Total > 1)
                {
                    new PopUp(TypePopUp.Exclamation, Labels.CashDemoLicense, this).ShowEx();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the stages in the order ticket, card, cash. After each success the matching paid
        /// flag is written to the database and any wait popup is closed. A failed stage stops the
        /// chain, and flags already written by earlier stages stay set.
        /// </summary>
        private async Task<bool> automaticPayment(Payments payments)
        {
            if (!await automaticPaymentTicket(payments))
                return false;
            Db.Queries.SetPaiedTicket(_currBill, true);
            _waitPopUp?.Close();

            if (!await automaticPaymentCard(payments))
            {
                _waitPopUp?.Close();
                return false;
            }
            Db.Queries.SetPaiedPos(_currBill, true);
            _waitPopUp?.Close();

            if (!await automaticPaymentCash(payments))
                return false;
            Db.Queries.SetPaiedCash(_currBill, true);
            _waitPopUp?.Close();
            return true;
        }

        /// <summary>
        /// Handles payment by ticket through GdoPayConnector. It runs only when the ticket share is
        /// positive and the automatic ticket setting is gdotl; otherwise it returns true without
        /// doing anything.
        /// </summary>
        private async Task<bool> automaticPaymentTicket(Payments payments)
        {
            bool canShow;
            try
            {
                if (payments.TotalTicket > 0)
                {
                    var cashProp = Common.GlobalProperties.GlobalPropertyCash.Instance();
                    
                    if (cashProp.GetSetting<TicketAutomaticType>(CashSetting.ticket_automatic_payment) != TicketAutomaticType.gdotl)
                        return true;
                    // Only the part not yet collected is requested, so a retry after a partial
                    // payment asks for the rest. For example, TotalTicket 20 with 12.50 collected
                    // requests 7.50, and nothing owed returns true.
                    double requestedAmount = Math.Round(payments.TotalTicket - (_currBill.PaymentTicketCollected ?? 0), 2);
                    if (requestedAmount <= 0)
                        return true;


                    // The API key comes from gdopaysrv.ini, while the port and master POS come
                    // from the cash settings.
                    var apiKey = Common.Helper.IniHelper.GetIniKey("gdopaysrv.ini", "api_key");
                    var gdoPort = cashProp.GetSetting<int>(CashSetting.gdo_pay_port);
                    var gdomasterpos = cashProp.GetSetting<string>(CashSetting.gdo_padscript_masterpos);


                    var gdoPay = new E_Payments.GdoPayConnector(apiKey, gdoPort, gdomasterpos);

                    // The wait popup is queued on the dispatcher and opens only if canShow is
                    // still true when it runs. Setting canShow to false after the payment keeps a
                    // late popup from opening once the payment has ended.
                    canShow = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (canShow)
                        {
                            _waitPopUp = new PopUp(TypePopUp.WaitCustum, Labels.PaymentOnProgress, this);
                            _waitPopUp.ShowEx();
                        }
                    }));

                    updateDisplayFromPayment(Labels.Ticket, requestedAmount.ToString("0.00 €"));
                    _lblDisplayRowMain.Content = Labels.Ticket + " " + Labels.InProgress;
                    _lblDisplayRowSub.Content = "";
                    _lblDisplayLeft.Content = "";
                    _lblDisplayRight.Content = requestedAmount.ToString("0.00 €");

                    E_Payments.GdoPayResult gdoRes = null;
                    try
                    {
                        // The amount is passed as a float. An exception is logged and leaves
                        // gdoRes null, which is then handled as a failure.
                        gdoRes = await gdoPay.PayBpeAsync((float)requestedAmount);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }

                    canShow = false;
                    _waitPopUp?.Close();

                    // Whatever was collected is added even on a failed or partial payment.
                    // TotalTicket is then set to the total collected, so later stages see the
                    // ticket share actually paid.
                    var gdoresp = gdoRes?.amount ?? 0;
                    _currBill.PaymentTicketCollected = (_currBill.PaymentTicketCollected ?? 0) + gdoresp;
                    _currBill.PaymentTicket = _currBill.PaymentTicketCollected;
                    payments.TotalTicket = (double)_currBill.PaymentTicketCollected;

                    // The POS receipt text is split into trimmed lines for payments.PosPayment,
                    // which stays null when there is no print data.
                    payments.PosPayment = gdoRes?.printData?.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).Select(x => x.Trim()).ToArray<string>();
                    _btnTicket.Content = ((double)_currBill.PaymentTicketCollected).ToString("0.00 €");
                    updateSunkenAndRest();

                    // A missing result, or a state other than Approved or Confirmed, counts as
                    // failure: the display is updated and a warning is shown.
                    if ((gdoRes == null) || ((gdoRes.state != "Approved") && (gdoRes.state != "Confirmed")))
                    {
                        _cashRt?.SendToDisplay(Labels.PaymentFailed, " ", Labels.PaymentFailed, " ");
                        _lblDisplayRowMain.Content = Labels.PaymentFailed;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = "";

                        new PopUp(TypePopUp.Warning, Labels.PosPaymentOnError, this).ShowEx();
                        return false;
                    }
                    else if (gdoresp < requestedAmount)
                    {
                        // A partial approval returns false with no popup, which stops the chain;
                        // the amount already collected is kept.
                        return false;
                    }
                    else
                    {
                        _cashRt?.SendToDisplay(Labels.PaymentCompleted, " ", Labels.PaymentCompleted, " ");
                        _lblDisplayRowMain.Content = Labels.PaymentCompleted;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = "";
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs a cash payment through the automatic cash device for the cash share minus the rest.
        /// It returns true without doing anything when that amount is not positive or no device is
        /// set.
        /// </summary>
        private async Task<bool> automaticPaymentCash(Payments payments)
        {
            try
            {
                if (payments.TotalCash - payments.Rest > 0)
                {
                    AutomaticCashManager.IAutomaticCash iAutoCash = _iAutoCash;

                    if (iAutoCash != null)
                    {
                        // The cancel flag is reset before the handlers are attached and the
                        // payment starts.
                        iAutoCash.CanceledPayment = false;

                        // Progress reports from the device are passed to the UI thread, where they
                        // rewrite the wait popup text with the amount due, inserted and rest.
                        AutomaticCashManager.UpdatePayment onUpdatePayment = (double amount, double inserted, double rest, double notDispensed) =>
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (_waitPopUp != null)
                                {
                                    _waitPopUp.Message.Text = updateCashPaymentReport(amount, inserted, rest);
                                }
                            }));
                        };
                        iAutoCash.UpdatePaymentEvent += onUpdatePayment;

                        // A device error is logged and the payment is cancelled. A failure while
                        // cancelling is only logged.
                        Action<Exception> onError = (ex) =>
                        {
                            try
                            {
                                Logger.Error(ex);
                                iAutoCash.CancelPayment();
                            }
                            catch (Exception exe)
                            {
                                Logger.Error(exe);
                            }
                        };
                        iAutoCash.ErrorResultEvent += onError;


                        // The popup is built on the UI thread, and its abort button cancels the
                        // payment on the device.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _waitPopUp = new PopUp(TypePopUp.WaitCanceCustum, updateCashPaymentReport(payments.TotalCash - payments.Rest),
                                this);
                            _waitPopUp.OnAbort += (sender, e) =>
                            {
                                iAutoCash.CancelPayment();
                            };

                            _waitPopUp.ShowEx();

                        }));

                        updateDisplayFromPayment(Labels.PaymentCash, (payments.TotalCash - payments.Rest).ToString("0.00 €"));
                        _lblDisplayRowMain.Content = Labels.PaymentCash + " " + Labels.InProgress;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = (payments.TotalCash - payments.Rest).ToString("0.00 €");

                        // The await ends when the device reports a result, which may come from
                        // completion, an abort or an error.
                        var resPayment = await iAutoCash.Payment(payments.TotalCash - payments.Rest);
                        // The handlers go with this payment, so the next one adds its own.
                        iAutoCash.UpdatePaymentEvent -= onUpdatePayment;
                        iAutoCash.ErrorResultEvent -= onError;

                        _waitPopUp?.Close();

                        // On failure the customer display and labels show the failed state, a
                        // warning is shown and the chain stops.
                        if (!resPayment.Result)
                        {
                            if (_cashRt != null)
                            {
                                _cashRt?.SendToDisplay(Labels.PaymentFailed, " ", Labels.PaymentFailed, " ");
                            }
                            _lblDisplayRowMain.Content = Labels.PaymentFailed;
                            _lblDisplayRowSub.Content = "";
                            _lblDisplayLeft.Content = "";
                            _lblDisplayRight.Content = "";

                            new PopUp(TypePopUp.Warning, Labels.CashPaymentOnError, this).ShowEx();
                            return false;
                        }

                        // The bill's cash is set to the amount actually inserted, not the amount
                        // requested.
                        _currBill.PaymentCash = resPayment.Insert;
                        payments.TotalCash = resPayment.Insert;
                        _btnCash.Content = _currBill.PaymentCash?.ToString("0.00 €");




                        // When the device could not give back all the change, a slip with the
                        // document code, today's date and the missing amount is printed. The
                        // fiscal device is used when present, otherwise the printer.
                        if (resPayment.NotDispensed > 0)
                        {
                            var resultPrint = new List<string>();

                            resultPrint.Add("@MANCATA EROGAZIONE RESTO@");
                            resultPrint.Add("@SCONTRINO N." + _currBill.DocumentCode);
                            resultPrint.Add("@DEL " + DateTime.Now.Date.ToString("dd-MM-yyyy"));
                            resultPrint.Add("@---@");
                            resultPrint.Add("@VALORE: " + resPayment.NotDispensed.ToString("0.00") + " EURO@");
                            resultPrint.Add("@---@");

                            if (_cashRt != null)
                            {
                                _cashRt?.PrintManageDocument(resultPrint.ToArray(), null);
                            }
                            else if (_printer != null)
                            {
                                _printer.PrintManageDocument(resultPrint.ToArray(), null, "DOCUMENTO GESTIONALE");
                            }
                        }

                        // The amount still to pay is recomputed with the inserted cash before the
                        // completed state is shown.
                        updateSunkenAndRest();
                        if (_cashRt != null)
                        {
                            _cashRt?.SendToDisplay(Labels.PaymentCompleted, " ", Labels.PaymentCompleted, " ");
                        }
                        
                        _lblDisplayRowMain.Content = Labels.PaymentCompleted;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = "";
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }



        /// <summary>
        /// Builds the text for the cash wait popup, with each amount right-aligned after its label.
        /// The label is padded to the width minus the field length; for example, "12.50 €" has 7
        /// characters, so the amount label is padded to 19 and the line is 26 characters wide.
        /// </summary>
        private string updateCashPaymentReport(double amount, double insert = 0, double rest = 0)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(Labels.PaymentOnProgress);
            sb.AppendLine("");


            string text = Labels.Amount + ":";
            string field = amount.ToString("0.00 €");
            sb.AppendLine(text.PadRight(26 - field.Length, ' ') + field);

            text = Labels.Insert + ":";
            field = insert.ToString("0.00 €");
            sb.AppendLine(text.PadRight(25 - field.Length, ' ') + field);

            text = Labels.Rest + ":";
            field = rest.ToString("0.00 €");
            sb.AppendLine(text.PadRight(25 - field.Length, ' ') + field);

            return sb.ToString();
        }
    }
}
