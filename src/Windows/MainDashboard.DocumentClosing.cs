/*
 * Finishes a sale and keeps the till state around it up to date, working on the shared _currBill.
 * closeDocument is the main path: it stamps the bill with its number and time, then writes cash
 * content and the document in one database transaction. Next it refreshes the cash-limit button,
 * applies loyalty points or a gift-card debit for the configured fidelity engine, produces the
 * invoice and coupons, records consumed coupons, and finally calls setTicketAsync to start the
 * next bill. checkGiftCard only checks a card, while updateGiftCard saves the debit. GetPayments
 * and GetSellRow turn a DocumentsModel into the payment summary and sale rows for the sell report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.GiftCard;
using DbCashManager;
using FidelityEngineManager;
using FidelityEngineManager.PromoShops;
using SymeLor.Db;
using SymeLor.Utility;
using CynerenLabels._Labels;
using ServiceStack;
using StandardHelper.ExceptionH;
using VisualApplicationFramework;
using VirtualKeyboard.Wpf.Helpers.TouchScreenKeyboard;

namespace SymeLor.Windows
{
    public partial class MainDashboard
    {
        /// <summary>
        /// Compares document lines by object identity, so two distinct lines with equal field
        /// values stay separate entries in a set or dictionary.
        /// </summary>
        private sealed class SameInstanceComparer : IEqualityComparer<DocumentLinesModel>
        {
            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            public static readonly SameInstanceComparer Instance = new SameInstanceComparer(); // Singleton

            public bool Equals(DocumentLinesModel x, DocumentLinesModel y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(DocumentLinesModel obj)
            {
                // RuntimeHelpers.GetHashCode gives the identity hash and ignores any GetHashCode
                // override on the model, which keeps it consistent with the ReferenceEquals test
                // above.
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        private void card_ExceptionRaised(object sender, ExceptionEventArgs e)
        {
            // The error is only logged and playback is marked stopped; the exception goes no
            // further.
            Logger.Error(e.ErrorException, (int)LogCodes.ExceptionRaised, ".ctor", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboard.xaml.cs", 140);
            // Any card exception counts as the end of playback, the same as a normal MediaEnded.
            _onPlay = false;
        }

        private void media_MediaOpened(object sender, EventArgs e)
        {
            // _onPlay is true from the moment the media opens until it ends or an exception is
            // raised.
            _onPlay = true;
        }

        private void media_MediaEnded(object sender, EventArgs e)
        {
            _onPlay = false;
        }

        private void MainDashboard_Closing(object sender, CancelEventArgs e)
        {
            // Clearing _continue and closing the customer display happen on every close request,
            // because the CancelEventArgs is never cancelled here.
            _continue = false;
            _customerDisplayWindow?.Close();
        }

        #region "Payment and other"
        /// <summary>
        /// Builds the text shown while a deposit is in progress: a header line, a blank line, then
        /// the label and the inserted amount right-aligned within 26 characters.
        /// </summary>
        private string updateDepositReport(double inserted)
        {
            StringBuilder r = new StringBuilder();
            r.AppendLine(Labels.DepositOnProgress);

            r.AppendLine("");
            string label = Labels.Insert + ":";
            // The format keeps two decimals and appends the euro sign as literal text, using the
            // current culture's decimal separator.
            string amount = inserted.ToString("0.00" + " €");
            // The label is padded so the amount ends at column 26. For example, 12.5 gives "12.50
            // €" (7 characters), so the label is padded to 19. PadRight never truncates, so a
            // longer label pushes the amount further right.
            r.AppendLine(label.PadRight(26 - amount.Length, ' ') + amount);
            return r.ToString();
        }

        /// <summary>
        /// Puts the whole amount still owed onto the payment type chosen in the settings, so the
        /// bill is settled in one step.
        /// </summary>
        private void automaticTender()
        {
            // Does nothing when nothing is owed, so a zero or negative TotalToPaid never adds a
            // payment.
            if (_currBill.TotalToPaid > 0)
            {
                // When stopEditTicket returns true, the tender is abandoned before totals or
                // payments are touched.
                if (stopEditTicket())
                    return;
              
                // Totals are recalculated before TotalToPaid is added to a payment field.
                updateTotal();

                StandardHelper.Enum.CashPaymentType cashPaymentType = GlobalPropertyCash.Instance().
                  GetSetting<StandardHelper.Enum.CashPaymentType>(StandardHelper.Enum.CashSetting.AutomaticTender_CashPaymentType);
                switch (cashPaymentType)
                {                    
                    // Cash has no counter to increase here; roundOperation handles it.
                    case StandardHelper.Enum.CashPaymentType.Cash:                      
                        roundOperation();                                               
                        break;
                    case StandardHelper.Enum.CashPaymentType.Credito:
                        // A null payment field counts as 0. For example, PaymentPos null and
                        // TotalToPaid 12.5 give PaymentPos 12.5 and a button reading "12.50 €". A
                        // second tender adds to the existing value rather than replacing it.
                        _currBill.PaymentPos = (_currBill.PaymentPos ?? 0) + _currBill.TotalToPaid;
                        _btnElectronic.Content = _currBill.PaymentPos.GetValueOrDefault().ToString("0.00" + " €");                       
                        break;
                    case StandardHelper.Enum.CashPaymentType.Coupon:
                        _currBill.PaymentCoupon = (_currBill.PaymentCoupon ?? 0) + _currBill.TotalToPaid;
                        _btnCoupon.Content = _currBill.PaymentCoupon.GetValueOrDefault().ToString("0.00" + " €");
                        // Coupon, fidelity and credits refresh the grouped other-payments button.
                        // Card and ticket only update their own button.
                        updateOtherPaymentsButton();
                        break;
                    case StandardHelper.Enum.CashPaymentType.Fidelity:
                        _currBill.PaymentFidelity = (_currBill.PaymentFidelity ?? 0) + _currBill.TotalToPaid;
                        _btnFidelity.Content = _currBill.PaymentFidelity.GetValueOrDefault().ToString("0.00" + " €");
                        updateOtherPaymentsButton();

                        break;
                    case StandardHelper.Enum.CashPaymentType.Ticket:
                        _currBill.PaymentTicket = (_currBill.PaymentTicket ?? 0) + _currBill.TotalToPaid;
                        _btnTicket.Content = _currBill.PaymentTicket.GetValueOrDefault().ToString("0.00" + " €");                       
                        break;
                    case StandardHelper.Enum.CashPaymentType.Credits:
                        _currBill.Credits = (_currBill.Credits ?? 0) + _currBill.TotalToPaid;
                        _btnCredits.Content = _currBill.Credits.GetValueOrDefault().ToString("0.00" + " €");
                        updateOtherPaymentsButton();
                        break;
                    // An unknown payment type adds nothing, but updateSunkenAndRest still runs.
                    default:
                        break;
                }
                updateSunkenAndRest();
            }
        }

        #endregion
        
        #region "Close document"
        /// <summary>
        /// Runs as async void, so the caller cannot await it or catch its errors; every failure
        /// ends in the catch at the bottom. Steps that come after the await in the
        /// points-assignment branch run only once that call returns.
        /// </summary>
        private async void closeDocument(string ticketNo, bool forInvoice,
            bool resetPayment, StandardHelper.Models.Payments payments,
            bool preBill,bool isVoid, GetDefaultNumerationDefaultResponse takeNumerationResponse = null)
        {
            try
            {
                
                // A single timestamp is used for the bill date and the database update, so both
                // carry the same moment.
                DateTime now=DateTime.Now;
                
                _currBill.DocumentCode = ticketNo;
                _currBill.Date = now;

                string user = GlobalPropertyCash.Instance().CashUser.Username;
                CashContent cashContent=null;
                using (SymeLorEntities db = new SymeLorEntities(true, 60))
                {
                    // Cash content and the document are written in one transaction, so a failure
                    // in either leaves neither applied and skips every later step.
                    db.ExecuteTransaction(() =>
                    {
                        //update gettoniere
                        cashContent =
                            db.UpdateCashContent(isVoid, _cashRt?.GetRefundCounter(), user,
                                payments.TotalCollected, _cashRt?.GetHopperCounter(),
                                payments.TotalCalc);

                        // "-1" is passed as the sales counter when no cash register device is
                        // attached. The document and numeration types are null when no numeration
                        // response is given.
                        db.UpdateDocuments(_currBill, ticketNo, forInvoice, preBill, payments.Tickets,
                            (_cashRt != null ? _cashRt.GetSalesCounter() : "-1"), now, user,
                            takeNumerationResponse?.DocumentType, takeNumerationResponse?.NumerationType);
                    });
                    // The cash content returned by the transaction is reused, so the limit check
                    // needs no second read.
                    checkCashLimit(cashContent);
                }

                
                // Fidelity handling runs only when the bill carries a fidelity code and fidelity
                // is enabled in the settings.
                if (!_currBill.FidelityCode.IsNullOrEmpties())
                {
                    var gp = GlobalPropertyCash.Instance();
                    if (gp.GetSetting<bool>(StandardHelper.Enum.CashSetting.Fidelity_Enabled))
                    {
                        switch (gp.GetSetting<Common.Enum.FidelityEngine>(StandardHelper.Enum.CashSetting.Fidelity_Engine))
                        {
                            case Common.Enum.FidelityEngine.FidelityEngineCyneren:
                                // The gift card is debited only for a non-void sale that was
                                // partly paid with fidelity credit.
                                if (!isVoid && !_currBill.FidelityCode.IsNullOrEmpties() && payments.TotalFidelity > 0)
                                {
                                    updateGiftCard(_currBill.FidelityCode, payments.TotalFidelity);
                                }
                                break;
                            case Common.Enum.FidelityEngine.FidelityEnginePromoShop:
                                {
                                    string fidelityEndPoint = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_EndPoint);
                                    string fidelityPassword = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_Password);
                                    string fidelitySocietyCode = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_SocietyCode);
                                    // Store id is the part of the document code before the first
                                    // '-'. For example, "12-0034" gives 12; a first part that
                                    // yields no number gives 0.
                                    int storeId = _currBill.DocumentCode.Split('-').FirstOrDefault().ToIntOrNull().GetValueOrDefault();
                                    var amount = _currBill.Total;
                                    Common.Service.ServiceModel.FidelityPromoShop.FidelityETXPromoShopResponse assignPointsResponse =
                                        await PromoShopManager.AssignPoint(fidelityEndPoint, fidelitySocietyCode, _currBill.FidelityCode,
                                        fidelityPassword, 1, storeId, amount);
                                    // A refusal only shows a warning. The document is already
                                    // saved, so closing goes on either way.
                                    if (assignPointsResponse.esito != "OK")
                                    {
                                        new PopUp(TypePopUp.Warning, Labels.FidelityCardNotValid).ShowEx();
                                        break;
                                    }
                                    break;
                                }
                            case Common.Enum.FidelityEngine.FidelityEngineIdSquare:
                                // When the read-only setting is on, no points are sent for this
                                // engine.
                                if (!GlobalPropertyCash.Instance().GetSetting<bool>(StandardHelper.Enum.CashSetting.LuxuryStores_IdSquare_ReadOnly_Enabled))
                                {
                                    string fidelityEndPoint = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_EndPoint);
                                    string fidelityPassword = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_Password);
                                    string fidelitySocietyCode = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_SocietyCode);
                                    string cediCode = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.LuxuryStores_CediID);
                                    // Read now, because setTicketAsync below replaces _currBill
                                    // before the task runs.
                                    string fidelityCode = _currBill.FidelityCode, documentCode = _currBill.DocumentCode;
                                    // The call runs on a thread-pool task that is not awaited, so
                                    // closing goes on without waiting for it. Its errors are
                                    // handled inside the task because nothing observes the
                                    // discarded task.
                                    _ = System.Threading.Tasks.Task.Run(async () =>
                                    {
                                        try
                                        {
                                            string resultStr = "";
                                            await IDSquareManager.AssignTheLoyaltyPointsIdSquare(fidelityEndPoint, out resultStr, fidelitySocietyCode,
                                                fidelityCode, fidelityPassword, 1,
                                                documentCode, (decimal)payments.TotalToPay, cediCode);
                                            // The result text filled in through the out parameter
                                            // is logged at OK level whatever it says.
                                            Logger.Log(resultStr, (int)LogCodes.OK);
                                            // The task runs off the UI thread, so the digit box
                                            // and keyboard state are reset through the control's
                                            // dispatcher.
                                            _txtNumDigit.Dispatcher.Invoke(new Action(() =>
                                            {
                                                _txtNumDigit.Text = "";
                                                KeyboardRawInput.Instance.ResetState();
                                            }));
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.Error(e, (int)LogCodes.ExceptionRaised,
                                                "CloseDocument_", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboard.cs",3733);
                                        }


                                    });
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                // The invoice is produced only after the document is saved, with the same
                // numeration response.
                if (forInvoice)
                {
                    generateInvoice(takeNumerationResponse);
                }
                generateCoupon(ticketNo);
                // Consumed coupons must be recorded before setTicketAsync, because they are read
                // from _currBill.CouponsList.
                registerConsumedCoupon(ticketNo);
                // Called last because it replaces _currBill and resets the open bill slot;
                // resetPayment is passed through.
                setTicketAsync(false, _currentOpenBillIndex, null, resetPayment);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, (int)LogCodes.ExceptionRaised,
                    "closeDocument", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs",3733);
                // An async void method cannot hand the error to its caller, so it is shown here.
                new PopUp(TypePopUp.ErrorMsg, Labels.OperationFailed, this).ShowEx();
            }
        }

        /// <summary>
        /// Adds the fidelity amount to a stored gift card's Spent total and saves it back through
        /// the service. Errors are shown as a warning and never reach closeDocument, so the sale
        /// stays closed even if the debit fails.
        /// </summary>
        private void updateGiftCard(string fidelityCode, double fidelityAmount)
        {
            try
            {
                var gp = GlobalPropertyCash.Instance();
                string giftCardClientGuard = gp.GetSetting<string>(StandardHelper.Enum.CashSetting.Fidelity_GiftCard_ClientGuard);
                var response = this._client.EncryptedClient.Post(new GetGiftCardForCashRequest(fidelityCode));
                if (response.Result)
                {
                    var gc = response.GiftCardsModel;
                    // Residual is read after Spent is raised, so the closing test below sees the
                    // balance after this sale.
                    gc.Spent += fidelityAmount;
                    // The card is closed only when the remaining balance, in cents, is zero.
                    if (gc.Residual == 0)
                        gc.Closed = true;
                    // The card is sent back with any Closed change. A false Result is turned into
                    // an exception so it reaches the same log and warning path.
                    var rUpdate = this._client.EncryptedClient.Post(new AddOrUpdateGiftCardRequest(gc, true));
                    if (!rUpdate.Result)
                        throw new Exception("Gift card update failed.");
                }
                else
                    throw new Exception("Gift card not fond.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)StandardHelper.ExceptionH.LogCodes.ExceptionRaised,
                    "updateGiftCard", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 3768);
                new PopUp(TypePopUp.Warning, Labels.GiftCardPaymentFailed).ShowEx();
            }
        }

        /// <summary>
        /// Returns true without any lookup when fidelity is disabled, no code is set, or the engine
        /// is not Cyneren. Any failure shows a warning and returns false.
        /// </summary>
        private bool checkGiftCard(string fidelityCode, double fidelityAmount)
        {
            try
            {
                if (GlobalPropertyCash.Instance().GetSetting<bool>(StandardHelper.Enum.CashSetting.Fidelity_Enabled) &&
                    !_currBill.FidelityCode.IsNullOrEmpties() && GlobalPropertyCash.Instance().
                    GetSetting<Common.Enum.FidelityEngine>(StandardHelper.Enum.CashSetting.Fidelity_Engine) == Common.Enum.FidelityEngine.FidelityEngineCyneren)
                {
                    var response = this._client.EncryptedClient.Post(new GetGiftCardForCashRequest(fidelityCode));
                    // Only the date part is compared, so a card valid until today can still be
                    // used all of today.
                    DateTime dtNow = DateTime.Now.Date;
                    if (response.Result)
                    {
                        var gc = response.GiftCardsModel;
                        // A card whose validity starts after today is rejected with the same
                        // expired message as one whose validity has ended.
                        if (gc.ValidityFrom.HasValue && gc.ValidityFrom.Value.Date > dtNow)
                            throw new Exception("Gift card expired.");
                        if (gc.ValidityTo.HasValue && gc.ValidityTo.Value.Date < dtNow)
                            throw new Exception("Gift card expired.");
                        if (gc.Expired)
                            throw new Exception("Gift card expired.");
                        if (gc.Closed)
                            throw new Exception("Gift card closed.");
                        // Spent and Closed change only on the fetched model, which is never sent
                        // back. The saved debit happens in updateGiftCard when the document
                        // closes.
                        gc.Spent += fidelityAmount;
                        var remainingAmount = gc.Residual;
                        // A residual of exactly 0 is allowed. A negative one means the amount is
                        // larger than the card holds, and the check fails.
                        if (remainingAmount == 0)
                            gc.Closed = true;
                        else if (remainingAmount < 0) throw new Exception("Gift card insufficient.");
                    }
                    else
                        throw new Exception("Gift card not fond.");
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised,
                    "checkGiftCard", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 3835);
                new PopUp(TypePopUp.Warning, Labels.GiftCardPaymentNotValid).ShowEx();
                return false;
            }
        }
        #endregion

        #region "Cash management"
        /// <summary>
        /// Switches the cash-content button between its normal and alarm image. It reads current
        /// content from the database when none is passed in.
        /// </summary>
        private void checkCashLimit(CashContent cashContent = null)
        {
            try
            {
                // A new context is opened only when the caller passes no content, as closeDocument
                // does after its transaction.
                if (cashContent == null)
                    using (SymeLorEntities db = new SymeLorEntities(true, 60))
                        cashContent = db.GetOrCreateCashContent();
                // Without the button there is nothing to update, so the content is read but not
                // used.
                if (_btnCashContent != null)
                    if (cashContent != null && GlobalPropertyCash.Instance().CashSettings.TryGetValue(
                        StandardHelper.Enum.CashSetting.Cash_LimitValue, out string val)
                        && double.TryParse(val, out double limit) && cashContent.Cash > limit)
                    {
                        _btnCashContent.ChangeImageButton(Labels.CashContentAlarm_Img.ToBitmap());


                    }
                    else
                    {
                        // A missing or unreadable limit falls back to the normal image.
                        _btnCashContent.ChangeImageButton(Labels.CashContent_Img.ToBitmap());
                    }
            }
            catch (Exception e)
            {
                // Errors are only logged; the button keeps whatever image it had.
                Logger.Error(e, (int)LogCodes.ExceptionRaised,
                    "checkCashLimit", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 3869);
            }

        }
        #endregion

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // When stopEditTicket returns true, the ticket is reset at once, with no permission
            // check and no confirmation.
            if (stopEditTicket())
            {
                resetTicket();
                return;
            }

            // A user without the required privilege cannot clear the ticket.
            if (!UtilityModules.CashPermissionAuth(StandardHelper.Enum.CashPriviledge.Edit_Disabled, true))
                return;
            PopUp confirmPopUp = new PopUp(TypePopUp.YesNo, Labels.ConfirmClear, this);
            confirmPopUp.ShowEx();

            // Only an explicit No stops the clear. A null DialogResult still goes on to
            // clearTicket.
            if (confirmPopUp.DialogResult == false)
                return;
            clearTicket();

        }
 

        /// <summary>
        /// Empties the current bill and puts customer, fidelity, payments, totals and variables
        /// back to their starting state. An error part-way is only logged, so the bill may be left
        /// partly cleared.
        /// </summary>
        private void clearTicket()
        {
            try
            {
                // Lines are removed first, so every later refresh works on an empty bill.
                _currBill.DocLinesModel.Clear();
                showBillLines(false);
                clearBill();
                setCustomer(null);
                switch (GlobalPropertyCash.Instance().GetSetting<Common.Enum.FidelityEngine>(
                    StandardHelper.Enum.CashSetting.Fidelity_Engine))
                {
                    // Both points-based engines are reset through setFidelityPromoShop. Any other
                    // engine value leaves the fidelity state as it is.
                    case Common.Enum.FidelityEngine.FidelityEnginePromoShop:
                        setFidelityPromoShop(null);
                        break;
                    case Common.Enum.FidelityEngine.FidelityEngineCyneren:
                        setFidelityCyneren(null);
                        break;
                    case Common.Enum.FidelityEngine.FidelityEngineIdSquare:
                        setFidelityPromoShop(null);
                        break;
                }
                showBillLines(false);
                // The collected ticket amount is zeroed before resetPaymentsAndDiscount, so the
                // recomputed totals start from nothing.
                _currBill.PaymentTicketCollected = 0;
                resetPaymentsAndDiscount(true);
                updateTotal(true);
                resetVariable(true);

                // Reloads the default price group and cash-per-point value, so the next bill uses
                // the current settings.
                updateSysVar();
            }
            catch (Exception e)
            {
                Logger.Error(e, (int)StandardHelper.ExceptionH.LogCodes.ExceptionRaised,
                    "clearTicket", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 3927);
            }
        }


        #region "Sell report"

        /// <summary>
        /// Builds the payment summary for a document from its payment fields and print settings;
        /// any null payment field becomes 0.
        /// </summary>
        private StandardHelper.Models.Payments GetPayments(Common.Model.DocumentsModel documents)
        {
            bool printBarcode = GlobalPropertyCash.Instance().
                 GetSetting<bool>(StandardHelper.Enum.CashSetting.Fidelity_LoyaltyCode_PrintBarCode);
            bool seeUnitPrice = GlobalPropertyCash.Instance().
                GetSetting<bool>(StandardHelper.Enum.CashSetting.Sell_Payment_PrintUnitPrice);
            bool printCustomer = GlobalPropertyCash.Instance().
                  GetSetting<bool>(StandardHelper.Enum.CashSetting.Sell_PrintCustomer);
            string cashShopDataV3Extern = GlobalPropertyCash.Instance().
                GetSetting<string>(StandardHelper.Enum.CashSetting.CashShopDataV3Extern);
            string operatorStr = Labels.Operator + ": " +
                             GlobalPropertyCash.Instance().CashUser.Username;

            // Extra lines appear in this order: external shop data, operator name, then the
            // customer when enabled and present.
            List<string> extraLines = new List<string>();
            extraLines.Add(cashShopDataV3Extern);
            extraLines.Add(operatorStr);
            if (printCustomer && documents.Customer != null)
                extraLines.Add(Labels.Customer + ": " +
                               documents.Customer.Customer);
            // Cheque total is always 0, and the ticket and POS-payment arrays start empty.
            return new StandardHelper.Models.Payments()
            {
                Tickets = new double[] { },
                Total = documents.Total,
                TotalCard = documents.PaymentPos.GetValueOrDefault(),
                TotalCash = documents.PaymentCash.GetValueOrDefault(),
                TotalCheck = 0,
                TotalCoupon = documents.PaymentCoupon.GetValueOrDefault(),
                TotalTicket = documents.PaymentTicket.GetValueOrDefault(),
                TotalDiscount = Math.Round(documents.TotalDiscountHeader + documents.TotalDiscountReturn, 2),
                TotalCredit = documents.Credits.GetValueOrDefault(),
                TotalFidelity = documents.PaymentFidelity.GetValueOrDefault(),
                Arr = documents.Quotation.GetValueOrDefault(),
                EndStrings = extraLines.ToArray(),
                PosPayment = new string[] { },
                TotalIncrements = documents.TotalDiscountHeader < 0 ? documents.TotalDiscountHeader : 0,
                PrintBarcode = printBarcode,
                Rest = documents.Rest.GetValueOrDefault(),
                SeeUnitPrice = seeUnitPrice,



            };
        }

        /// <summary>
        /// Turns each document line into a sale row with a department, quantity and price
        /// adjustment; return rows are placed after all other rows. An unsupported VAT rate is
        /// logged and rethrown, so the whole call fails.
        /// </summary>
        private StandardHelper.Models.SellRow[] GetSellRow(Common.Model.DocumentsModel documents)
        {
            try
            {
                List<StandardHelper.Models.SellRow> standard = new List<StandardHelper.Models.SellRow>();
                List<StandardHelper.Models.SellRow> returned = new List<StandardHelper.Models.SellRow>();
                // Discounted lines get a "*" mark when the setting is on or the attached cash
                // register model is Custom.
                bool markDiscountedLines = GlobalPropertyCash.Instance().
                    GetSetting<bool>(StandardHelper.Enum.CashSetting.Sell_MarkDiscountedLines) ||
                    _cashRt?.CashRtModel == StandardHelper.Enum.CashRtModel.Custom;
                foreach (var line in documents.DocLinesModel)
                {
                    int dep = 0;
                    // Difference between list and charged unit price over the whole quantity,
                    // rounded to cents. For example, UnitPrice 10, _price 8 and quantity 3 give 6,
                    // a discount; a negative value is a surcharge.
                    double increments = Math.Round((line.UnitPrice - line._price) * line.Quantity, 2);
                    double trueVat = Math.Round(line.VatValue, 2);
                    // The VAT rate is rounded to two decimals before matching, so small
                    // floating-point drift still maps: 0.22 to 5, 0.1 to 4, 0.05 to 3, 0.04 to 2,
                    // 0 to 1.
                    if (trueVat == 0.22)
                        dep = 5;
                    else if (trueVat == 0.1)
                        dep = 4;
                    else if (trueVat == 0.05)
                        dep = 3;
                    else if (trueVat == 0.04)
                        dep = 2;
                    else if (trueVat == 0)
                        dep = 1;
                    else
                        throw new Exception(string.Format("Vat '{0}' not valid for item '{1}' with code '{2}'", line.VatValue, line.Description, line.ItemCode));

                    string description;
                    int mul;
                    // Whole quantities, negative ones included, become the row quantity as they
                    // are.
                    if (line.Quantity % 1 == 0)
                    {
                        description = line.Description;
                        mul = line.Quantity.ToInt();
                    }
                    else
                    {
                        // A fractional quantity is written into the description with three
                        // decimals, and the row quantity becomes just its sign. For example, 1.25
                        // gives "... 1.250 " with quantity 1, and -0.5 gives quantity -1.
                        description = line.Description + " " + Math.Round(line.Quantity, 3).ToString("0.000" + " ");
                        mul = Math.Sign(line.Quantity);
                    }

                    if (line.DocLineType == Common.Enum.DocumentLineType.Return)
                    {
                        string returnOfTicket = null;
                        DateTime? returnOfTicketDate = null;
                        // The original ticket is looked up only when the return points to a source
                        // line. Otherwise the ticket number and date stay null.
                        if (line.ReturnedOfLineID != null)
                        {
                            using (SymeLorEntities ctx = new SymeLorEntities(true, 60))
                            {
                                // Opens a separate database context for each returned line and
                                // takes the first document holding that line.
                                var relatedDoc = ctx.Documents.Where(w => w.DocumentLines.Any(a => a.ID == line.ReturnedOfLineID)).FirstOrDefault();
                                returnOfTicket = relatedDoc?.Code;
                                returnOfTicketDate = relatedDoc?.Date.ToDateTime();
                            }
                        }
                        returned.Add(new StandardHelper.Models.SellRow()
                        {
                            Department = dep,
                            Description = description,
                            Discount = increments > 0 ? increments : 0,
                            Free = false,
                            Increments = increments < 0 ? -increments : 0,
                            Price = line.TotalLineVat + increments,
                            Quantity = mul,
                            Return = true,
                            ReturnedTicketNo = returnOfTicket,
                            ReturnedTicketDateTime = returnOfTicketDate,
                        });
                    }
                    else if (markDiscountedLines && increments > 0)
                        standard.Add(new StandardHelper.Models.SellRow()
                        {
                            Department = dep,
                            Description = "*" + description,
                            Discount = 0,
                            Free = false,
                            Increments = increments < 0 ? -increments : 0,
                            Price = line.TotalLineVat,
                            Quantity = mul,
                            Return = false,
                        });
                    else
                        standard.Add(new StandardHelper.Models.SellRow()
                        {
                            Department = dep,
                            Description = description,
                            Discount = increments > 0 ? increments : 0,
                            Free = false,
                            Increments = increments < 0 ? -increments : 0,
                            Price = line.TotalLineVat + increments,
                            Quantity = mul,
                            Return = false,
                        });
                }
                // Returns are appended after the sales, whatever their position in the document.
                standard.AddRange(returned);
                return standard.ToArray();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, (int)LogCodes.ExceptionRaised,
                    "GetSellRow", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 4101);
                throw exception;
            }

        }
        #endregion       
      
        #region "Securities"
        private void updateSysVar()
        {
            // Reads the default price group and cash-per-point value from the settings into the
            // dashboard fields.
            _currentPriceGroup = Queries.GetPricesGroup(GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.Default_PriceGroup));
            _currentCashForPoint = GlobalPropertyCash.Instance().GetSetting<double>(StandardHelper.Enum.CashSetting.Fidelity_CashForPoint);
        }

        /// <summary>
        /// Stores one consumed-coupon record per coupon on the current bill, tagged with the ticket
        /// number. An empty list writes nothing.
        /// </summary>
        private void registerConsumedCoupon(string ticketNo)
        {
            try
            {
                if (_currBill.CouponsList.Any())
                {
                    foreach (CouponModel coupon in _currBill.CouponsList)
                    {
                        // Each coupon is written through its own context. An error logs and skips
                        // the coupons that follow.
                        using (SymeLorEntities db = new SymeLorEntities(true, 60))
                        {
                            db.CouponsToSend.SingleInsert(new CouponsToSend()
                            {
                                Code = coupon.Code,
                                Consumed = true,
                                Value = coupon.Value,
                                TicketNoConsumed = ticketNo,
                                CreationDate = DateTime.Now.Ticks
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, (int)LogCodes.ExceptionRaised,
                    "registerConsumedCoupon", "E:\\Cyneren\\SymeLor\\Windows\\MainDashboardTicket.cs", 4136);
            }
        }
        #endregion
    }
}
