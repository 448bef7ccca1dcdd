/*
 * Records cash-drawer withdrawals, deposits and transfers, each as one cash operation saved to the
 * database, and prints a receipt for it. Each method checks the requested amounts against the
 * drawer content, builds the receipt rows, saves the operation and then prints unless the
 * stand-alone setting is on. A print failure is logged and does not undo the saved operation. With
 * a full automatic cash machine, a withdrawal first asks the machine to dispense notes. A deposit
 * waits for notes to be inserted, using shared fields written by the machine's update event, a
 * background checker and the wait popup's buttons. Every method runs checkCashLimit in its finally
 * block, so it runs on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using NerpLabels;
using VisualApplicationFramework;
using Common.Helper;
using Common.Helper.Extention;
using Common.GlobalProperties;
using Common;
using DbCashManager;

using Xceed.Wpf.Toolkit;

using StandardHelper.Enum;
using AutomaticCashManager;
using CashRt;
using StandardHelper.Models;
using System.Dynamic;

namespace SymeLor.Windows
{
    public partial class MainDashboard
    {
        #region ExecuteWithdrawal

        /// <summary>
        /// Returns false when a requested kind exceeds its content, the machine refuses to pay out,
        /// or an exception occurs. It returns true when the operation is saved, and also when every
        /// amount is null or zero, in which case nothing is saved or printed.
        /// </summary>
        private async Task<bool> executeWithdrawalAsync(StandardHelper.Models.CashContentModel cc, double? cash, double? pos, double? ticket, double? coupon, double? credit, double? fidelity, string info, bool alignAutoDrowner)
        {
            try
            {
                // When this is true, the operation is still saved but nothing is sent to the
                // printer.
                bool byPassPeripherals = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.setStandAlone);
                List<string> rows = new List<string>();



                var current = DateTime.Now;

                // Stamped with the local time in ticks; each accepted kind then fills its own
                // variation and adds to TotalVariation.
                var op = new CashOperations()
                {
                    CreationDate = current.Ticks,
                    OperationType = CashOperationType.Withdrawal.ToInt(),
                    AdditionalInfo = info
                };

                // Receipt rows are built in order: title, info, one row per kind, total,
                // separator, then signature rows.
                rows.Add($"@--{NerpLabels._Labels.Labels.Withdrawal}--@");
                addInfoRow(rows, info);


                if (cash != null && cash > 0)
                {
                    // Cash is checked first. If the machine dispenses below and a later kind fails
                    // its own check, the notes are already paid but nothing is saved.
                    if (cash <= cc.Cash)
                    {
                        // The machine dispenses notes only when this is not an alignment-only
                        // operation, the drawer supports full cash handling and no kind below
                        // exceeds its content (that one stops the withdrawal with nothing paid).
                        if (!alignAutoDrowner && _iAutoCash != null && !(pos > Math.Max(cc.Pos, 0) || ticket > Math.Max(cc.Ticket, 0) || coupon > Math.Max(cc.Coupon, 0) || credit > Math.Max(cc.Credit, 0) || fidelity > Math.Max(cc.Fidelity, 0)))
                        {
                            // Verifica con le logiche del cassetto

                            if (_iAutoCash is IAutomaticCashFull cashFull)
                            {
                                // Built only for machines with full cash handling; other drawers
                                // skip dispensing and the withdrawal is just recorded.
                                CashOutRequest request = new CashOutRequest();

                                // When the counter holds any pieces, the request lists pieces
                                // per denomination. Keys are in cents, so 500 becomes 5.00.
                                // Otherwise the machine is asked for the total amount.
                                if (_lastCounter.Values.Any(v => v > 0))
                                {
                                    // Entries with a zero count are left out, so only
                                    // denominations actually counted go into the request.
                                    foreach (var item in _lastCounter)
                                    {
                                        if (item.Value > 0)
                                        {
                                            request.AddCashOut(Math.Round(item.Key / 100.0, 2), item.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    request.TotalToSet = (double)cash;
                                }


                                // A refused payout stops the withdrawal before anything is
                                // recorded or printed.
                                if ((await cashFull.CashoutAsync(request)).Result == false)
                                {
                                    return false;
                                }

                            }
                        }

                        // Reached both after a successful payout and when no dispensing was
                        // needed, for example during an alignment or with a drawer that lacks full
                        // cash handling.
                        op.CashVariation = (double)cash;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)cash, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.Cash}", (double)cash);
                    }
                    else
                    {
                        // An amount larger than the cash content stops the whole withdrawal,
                        // including any kinds that would have passed.
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }
                }
                // The other kinds follow the same rule as cash: a positive amount must not exceed
                // its content, and any failure shows the alarm and abandons the operation.
                if (pos != null && pos > 0)
                {
                    if (pos <= cc.Pos)
                    {
                        op.PosVariation = (double)pos;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)pos, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.PaymentElettronic}", (double)pos);
                    }
                    else
                    {
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }
                }
                if (ticket != null && ticket > 0)
                {
                    if (ticket <= cc.Ticket)
                    {
                        op.TicketVariation = (double)ticket;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)ticket, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.Ticket}", (double)ticket);
                    }
                    else
                    {
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }
                }
                if (coupon != null && coupon > 0)
                {
                    if (coupon <= cc.Coupon)
                    {
                        op.CouponVariation = (double)coupon;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)coupon, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.Coupon}", (double)coupon);
                    }
                    else
                    {
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }
                }
                if (credit != null && credit > 0)
                {
                    if (credit <= cc.Credit)
                    {
                        op.CreditVariation = (double)credit;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)credit, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.Credits}", (double)credit);
                    }
                    else
                    {
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }
                }
                if (fidelity != null && fidelity > 0)
                {
                    if (fidelity <= cc.Fidelity)
                    {
                        op.FidelityVariation = (double)fidelity;
                        op.TotalVariation = Math.Round(op.TotalVariation + (double)fidelity, 2);

                        addRow(rows, $"{NerpLabels._Labels.Labels.Fidelity}", (double)fidelity);
                    }
                    else
                    {
                        new VisualApplicationFramework.PopUp(TypePopUp.Alarm, NerpLabels._Labels.Labels.CantWithdrawalMoreThanContent, this).ShowEx();
                        return false;
                    }

                }

                // An operation that changes nothing is neither saved nor printed. For example,
                // with 10.00 cash and 5.25 POS, the total row shows 15.25.
                if (op.TotalVariation > 0)
                {
                    addRow(rows, $"{NerpLabels._Labels.Labels.Total}", op.TotalVariation);
                    rows.Add($"@----@");
                    addSignatureRows(rows);

                    // Saved before printing, so a printer failure cannot lose the record.
                    Db.Queries.AddCashOperation(op, GlobalPropertyCash.Instance().CashUser.Username);

                    try
                    {

                        // The fiscal device prints the document twice, and the second copy carries
                        // the extra marker row. The plain printer instead receives the user's
                        // answer to the cashier-copy question.
                        if (!byPassPeripherals)
                        {
                            if (_cashRt != null)
                            {
                                _cashRt.PrintManageDocument(rows.ToArray());

                                // These rows are appended after the first print, so only the
                                // second copy contains them.
                                rows.Add($"@COPIA CASSIERE@");
                                rows.Add($"@----@");
                                _cashRt.PrintManageDocument(rows.ToArray());
                            }
                            else if (_printer != null)
                            {
                                // printCasherCopy is evaluated first, so the question popup
                                // appears before printing starts.
                                _printer.PrintManageDocument(rows.ToArray(), null, null, printCasherCopy());
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Printing errors are only logged, and the withdrawal still counts as
                        // done.
                        Logger.Error(ex);
                    }
                }

                return true;


            }
            catch (Exception ex)
            {
                // Any exception, including one from the database save, makes the caller see a
                // failed withdrawal.
                Logger.Error(ex);
                return false;
            }
            finally
            {
                // Runs even after an early return false.
                checkCashLimit();
            }
        }

        /// <summary>
        /// Can be called from a background thread: Dispatcher.Invoke shows the popup on the UI
        /// thread and blocks until it closes. A missing dispatcher or a dismissed dialog with no
        /// result both count as "no".
        /// </summary>
        private bool printCasherCopy()
        {
            return Dispatcher?.Invoke(() =>
            {
                var poupCopy = new VisualApplicationFramework.PopUp(TypePopUp.Question, NerpLabels._Labels.Labels.PrintCasherCopy, this);
                poupCopy.ShowEx();
                return poupCopy.DialogResult ?? false;
            }) ?? false;
        }

        #endregion ExecuteWithdrawal

        #region ExecuteDeposit


        /// <summary>
        /// Starts one background loop that ends a deposit once the inserted amount reaches the
        /// expected one and has stayed unchanged for a while. It shares state with
        /// executeDepositAsync through the _waitDeposit, _cancelDeposit, _insertedDeposit,
        /// _expectedDeposit, _lastUpdateDeposit and _resultCheckerDeposit fields.
        /// </summary>
        private void depositAutomaticDrawnerChecker()
        {
            // Prevents a second checker from starting while one is still running.
            if (_depositCheckerController)
            {
                return;
            }

            // The inserted amount is reset here, so the checker starts counting from zero.
            _depositCheckerController = true;
            _cancelDeposit = false;
            _insertedDeposit = 0;

            // Fire-and-forget task; it reports its outcome only through _resultCheckerDeposit and
            // _waitDeposit.
            _ = Task.Run(() =>
                {

                    try
                    {

                        // With any other kind of drawer the task ends at once, leaving the flags
                        // untouched.
                        if (_iAutoCash is IAutomaticCashFull cashFull)
                        {
                            // The loop also ends when the wait popup's Confirm or Abort clears
                            // _waitDeposit.
                            while (_waitDeposit && !_cancelDeposit)
                            {
                                // While less than the expected amount has been inserted, nothing
                                // happens here; the user can still confirm or abort from the
                                // popup.
                                if (_insertedDeposit >= _expectedDeposit)
                                {
                                    if (_expectedDeposit > 0)
                                    {

                                        // Inside this branch the expected amount is positive, so
                                        // the wait is always 5 seconds.
                                        TimeSpan ts = new TimeSpan(0, 0, 5);

                                        if (_expectedDeposit == 0)
                                        {
                                            ts = new TimeSpan(0, 0, 10);
                                        }


                                        // The deposit is settled only after no machine update has
                                        // arrived for the wait period. For example, with 50.00
                                        // expected and 50.00 inserted, the checker acts on the
                                        // first poll at least 5 seconds after the last update.
                                        if (_lastUpdateDeposit == null || (DateTime.Now - _lastUpdateDeposit) >= ts)
                                        {
                                            if (_insertedDeposit > 0)
                                            {
                                                // An exact match is accepted without asking the
                                                // user.
                                                if (_insertedDeposit == _expectedDeposit)
                                                {
                                                    _resultCheckerDeposit = true;
                                                    // The popup is closed on the UI thread, while
                                                    // cash-in is stopped from this thread.
                                                    Dispatcher.Invoke(async () =>
                                                    {


                                                        _waitPopUp.Close();

                                                    });

                                                    // StopCashin is not awaited here, and _waitDeposit
                                                    // is cleared right after so the waiting deposit can
                                                    // continue.
                                                    cashFull.StopCashin();
                                                    _waitDeposit = false;
                                                }
                                                else if (_insertedDeposit > _expectedDeposit)
                                                {
                                                    // Too much was inserted: the user either accepts the
                                                    // larger amount or cancels the cash-in. The trailing
                                                    // Wait blocks this thread until the dialog and the
                                                    // awaited stop or cancel have finished.
                                                    Dispatcher.Invoke(async () =>
                                                    {
                                                        _waitPopUp.Close();
                                                        var sdPopUp = new VisualApplicationFramework.PopUp(TypePopUp.Question, String.Format(NerpLabels._Labels.Labels.DepositExceededConfirmed, _expectedDeposit.ToString("0.00 €"), _insertedDeposit.ToString("0.00 €")));
                                                        sdPopUp.ShowEx();

                                                        if (sdPopUp.DialogResult == true)
                                                        {
                                                            // Raising the expected amount to the inserted one
                                                            // means the larger amount is what gets recorded; for
                                                            // example, 50.00 requested and 60.00 inserted
                                                            // records 60.00.
                                                            _expectedDeposit = _insertedDeposit;
                                                            _resultCheckerDeposit = true;
                                                            await cashFull.StopCashin();
                                                        }
                                                        else
                                                        {
                                                            // Setting the cancel flag also ends this polling
                                                            // loop on its next check.
                                                            _resultCheckerDeposit = false;
                                                            _cancelDeposit = true;
                                                            await cashFull.CancelCashin();
                                                        }

                                                        _waitDeposit = false;


                                                    }).Wait();


                                                }
                                            }
                                        }
                                    }
                                }

                                // Polls about every 400 ms.
                                Thread.Sleep(400);
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        // A failure in the checker makes the pending deposit fail.
                        Logger.Error(ex);
                        _resultCheckerDeposit = false;
                    }
                    finally
                    {
                        // Cleared in every case, so the next deposit can start a new checker.
                        _depositCheckerController = false;
                    }
                });
        }

        /// <summary>
        /// With a full cash machine and no alignment, the amount recorded is the one the machine
        /// counted, not the cash argument. It returns false on a failed start, an abort, a refused
        /// excess or an exception.
        /// </summary>
        private async Task<bool> executeDepositAsync(double? cash, string info, bool alignAutoDrowner)
        {
            try
            {
                bool byPassPeripherals = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.setStandAlone);
                List<string> rows = new List<string>();

                var current = DateTime.Now;

                var op = new CashOperations()
                {
                    CreationDate = current.Ticks,
                    OperationType = CashOperationType.Deposit.ToInt(),
                    AdditionalInfo = info
                };

                rows.Add($"@--{NerpLabels._Labels.Labels.Deposit}--@");
                addInfoRow(rows, info);

                // With alignment, or without a full cash machine, the given cash is recorded as it
                // is.
                if (!alignAutoDrowner)
                {
                    if (_iAutoCash != null)
                    {
                        if (_iAutoCash is IAutomaticCashFull cashFull)
                        {
                            // If cash is null, .Value throws here and the outer catch returns
                            // false.
                            _expectedDeposit = cash.Value;

                            // Each machine update stores the inserted amount, rounded to two
                            // decimals, and its time for the checker. It then refreshes the popup
                            // text on the UI thread.
                            UpdatePayment onUpdate = new UpdatePayment(
                                (amount, inserted, rest, notDispensed) =>
                                {
                                    _lastUpdateDeposit = DateTime.Now;
                                    // The amount is rounded so that the checker's equality test
                                    // compares two-decimal values.
                                    _insertedDeposit = Math.Round(inserted, 2);
                                    // update operation percentage
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (_waitPopUp != null)
                                            _waitPopUp.Message.Text = updateDepositReport(inserted);
                                    }));

                                });
                            cashFull.UpdatePaymentEvent += onUpdate;

                            // Must be set before the checker starts, or its loop would exit at
                            // once.
                            _waitDeposit = true;

                            // BeginInvoke queues the popup, so cash-in starts without waiting for
                            // the popup to appear.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                _waitPopUp = new VisualApplicationFramework.PopUp(
                                    VisualApplicationFramework.TypePopUp.Working,
                                    updateDepositReport(0),
                                    this);

                                // Abort ends the wait with a failed result and cancels the
                                // machine's cash-in.
                                _waitPopUp.OnAbort += (sender, e) =>
                                {
                                    _waitDeposit = false;
                                    _cancelDeposit = true;
                                    _resultCheckerDeposit = false;
                                    cashFull.CancelCashin();
                                };

                                // Confirm accepts whatever has been inserted so far, even less
                                // than requested, and stops cash-in.
                                _waitPopUp.OnConfirm += (sender, e) =>
                                {
                                    _waitDeposit = false;
                                    _resultCheckerDeposit = true;
                                    _cancelDeposit = false;
                                    cashFull.StopCashin();
                                };

                                _waitPopUp.ShowEx();
                            }));

                            // Awaited after the event handler is attached, so no update is missed.
                            var startCashInResult = await cashFull.StartCashin();

                            // A failed start unsubscribes the handler and abandons the deposit.
                            if (startCashInResult.Result == false)
                            {
                                cashFull.UpdatePaymentEvent -= onUpdate;
                                return false;
                            }

                            // Started only after cash-in has begun; the checker then resets the
                            // inserted amount to zero.
                            depositAutomaticDrawnerChecker();
                            // Waits without blocking, checking every 200 ms, until the checker or
                            // a popup button clears the flag.
                            while (_waitDeposit)
                            {
                                await Task.Delay(200);
                            }
                            // Unsubscribing keeps later machine updates from changing the shared
                            // fields.
                            cashFull.UpdatePaymentEvent -= onUpdate;

                            if (_resultCheckerDeposit == false)
                            {
                                return false;
                            }
                            else
                            {
                                // The machine's counted amount replaces the requested amount.
                                cash = _insertedDeposit;
                            }
                        }
                    }
                }

                // A null cash on this path throws here, and the method returns false.
                op.CashVariation = (double)cash;
                op.TotalVariation = Math.Round(op.TotalVariation + op.CashVariation, 2);

                addRow(rows, $"{NerpLabels._Labels.Labels.Cash}", (double)cash);

                // A zero deposit is neither saved nor printed, but the method still returns true.
                if (op.TotalVariation > 0)
                {
                    addRow(rows, $"{NerpLabels._Labels.Labels.Total}", op.TotalVariation);
                    rows.Add($"@----@");
                    addSignatureRows(rows);

                    Db.Queries.AddCashOperation(op, GlobalPropertyCash.Instance().CashUser.Username);

                    try
                    {
                        if (!byPassPeripherals)
                        {
                            if (_cashRt != null)
                            {
                                _cashRt.PrintManageDocument(rows.ToArray());

                                rows.Add($"@COPIA CASSIERE@");
                                rows.Add($"@----@");
                                _cashRt.PrintManageDocument(rows.ToArray());
                            }
                            else if (_printer != null)
                            {
                                _printer.PrintManageDocument(rows.ToArray(), null, null, printCasherCopy());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // Unlike withdrawal and transfer, a deposit print failure is also shown to
                        // the user.
                        new VisualApplicationFramework.PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.PrinterError).ShowEx();
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
            finally
            {
                checkCashLimit();
            }
        }


        /// <summary>
        /// Moves value between kinds in one operation. Positive amounts raise a kind and negative
        /// amounts lower it, and the increases must exactly balance the decreases. It returns false
        /// when they do not, or on an exception.
        /// </summary>
        private bool executeTransfer(StandardHelper.Models.CashContentModel cc, double? cash, double? pos, double? ticket, double? coupon, double? credit, double? fidelity, string info)
        {

            try
            {
                bool byPassPeripherals = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.setStandAlone);

                // Sums the size of every decrease, to be compared with the increases gathered in
                // TotalVariation.
                double byPosTotal = 0;

                List<string> rows = new List<string>();

                var current = DateTime.Now;

                var op = new CashOperations()
                {
                    CreationDate = current.Ticks,
                    OperationType = CashOperationType.Transfer.ToInt(),
                    AdditionalInfo = info
                };

                rows.Add($"@--{NerpLabels._Labels.Labels.Transfer}--@");
                addInfoRow(rows, info);

                // Each kind is handled the same way: zero or null is ignored, and any other amount
                // goes through the content check below.
                if (cash != null && cash != 0)
                {
                    // A kind is accepted only if its content would not go below zero. A rejected
                    // kind is silently left out, with no row and no variation, which usually
                    // breaks the balance check further down.
                    if (cc.Cash + (double)cash >= 0)
                    {
                        op.CashVariation = (double)cash;

                        // Increases go to TotalVariation and decreases go to byPosTotal as
                        // positive numbers. For example, -20.00 cash adds 20.00 to byPosTotal.
                        if (cash > 0)
                        {
                            op.TotalVariation = Math.Round(op.TotalVariation + (double)cash, 2);
                        }
                        else
                        {
                            // Subtracting the negative amount adds its absolute value, rounded to
                            // two decimals.
                            byPosTotal = Math.Round(byPosTotal - (double)cash, 2);
                        }


                        addRow(rows, $"{NerpLabels._Labels.Labels.Cash}", (double)cash);
                    }
                }
                if (pos != null && pos != 0)
                {
                    if (cc.Pos + (double)pos >= 0)
                    {
                        op.PosVariation = (double)pos;

                        if (pos > 0)
                        {
                            op.TotalVariation = Math.Round(op.TotalVariation + (double)pos, 2);
                        }
                        else
                        {
                            byPosTotal = Math.Round(byPosTotal - (double)pos, 2);
                        }

                        addRow(rows, $"{NerpLabels._Labels.Labels.PaymentElettronic}", (double)pos);
                    }
                }
                if (ticket != null && ticket != 0)
                {
                    if (cc.Ticket + (double)ticket >= 0)
                    {
                        op.TicketVariation = (double)ticket;

                        if (ticket > 0)
                        {
                            op.TotalVariation = Math.Round(op.TotalVariation + (double)ticket, 2);
                        }
                        else
                        {
                            byPosTotal = Math.Round(byPosTotal - (double)ticket, 2);
                        }


                        addRow(rows, $"{NerpLabels._Labels.Labels.Ticket}", (double)ticket);
                    }
                }
                if (coupon != null && coupon != 0)
                {
                    if (cc.Coupon + (double)coupon >= 0)
                    {
                        op.CouponVariation = (double)coupon;

                        if (coupon > 0)
                        {

                            op.TotalVariation = Math.Round(op.TotalVariation + (double)coupon, 2);

                        }
                        else
                        {
                            byPosTotal = Math.Round(byPosTotal - (double)coupon, 2);
                        }


                        addRow(rows, $"{NerpLabels._Labels.Labels.Coupon}", (double)coupon);
                    }
                }
                if (credit != null && credit != 0)
                {
                    if (cc.Credit + (double)credit >= 0)
                    {
                        op.CreditVariation = (double)credit;

                        if (credit > 0)
                        {
                            op.TotalVariation = Math.Round(op.TotalVariation + (double)credit, 2);
                        }
                        else
                        {
                            byPosTotal = Math.Round(byPosTotal - (double)credit, 2);
                        }
                        addRow(rows, $"{NerpLabels._Labels.Labels.Credits}", (double)credit);
                    }
                }
                if (fidelity != null && fidelity != 0)
                {

                    if (cc.Fidelity + (double)fidelity >= 0)
                    {
                        op.FidelityVariation = (double)fidelity;
                        if (fidelity > 0)
                        {
                            op.TotalVariation = Math.Round(op.TotalVariation + (double)fidelity, 2);
                        }
                        else
                        {
                            byPosTotal = Math.Round(byPosTotal - (double)fidelity, 2);
                        }

                        addRow(rows, $"{NerpLabels._Labels.Labels.Fidelity}", (double)fidelity);
                    }
                }

                // The transfer is valid only when total increases equal total decreases, compared
                // exactly after rounding to two decimals. For example, cash -20.00 and POS +20.00
                // gives 20.00 on both sides. If the cash content were only 10.00, the cash row
                // would be skipped and 20.00 against 0 would fail.
                if (op.TotalVariation == byPosTotal)
                {

                    addRow(rows, $"{NerpLabels._Labels.Labels.Total} {NerpLabels._Labels.Labels.Variation}", op.TotalVariation);
                    rows.Add($"@----@");


                    // Here the operation is saved before the signature rows are added, but those
                    // rows are still added before printing.
                    Db.Queries.AddCashOperation(op, GlobalPropertyCash.Instance().CashUser.Username);

                    addSignatureRows(rows);


                    try
                    {

                        if (!byPassPeripherals)
                        {
                            if (_cashRt != null)
                            {
                                _cashRt.PrintManageDocument(rows.ToArray());
                                rows.Add($"@COPIA CASSIERE@");
                                rows.Add($"@----@");
                                _cashRt.PrintManageDocument(rows.ToArray());
                            }
                            else if (_printer != null)
                            {
                                _printer.PrintManageDocument(rows.ToArray(), null, null, printCasherCopy());
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
                else
                {

                    // An unbalanced transfer is neither saved nor printed.
                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
            finally
            {
                checkCashLimit();
            }
        }

        #endregion ExecuteTransfer
    }
}
