/*
 * Builds and runs the dashboard's cash withdrawal, deposit, transfer and check popups, plus a
 * denomination counter that can fill in the cash amount. createCashWithdrawalDeposit stores a
 * fresh WithdrawalDepositModel in the shared _withdrawalDepositModel field, and setTypeOperation
 * routes it by TypePopUp to one of four open methods. Each open method builds input fields on
 * model.MainPopUp and wires a confirm handler that runs the operation and reports the result
 * through endCashOperation. The counter button closes the operation popup and shows
 * cashCounterAsync. reCalCounter then writes the counted total into CashValue, and the same
 * operation is reopened, so CashValue outranks any other prefill. _lastCounter, _counters and
 * _txtTotalCounter are shared fields that are replaced at the start of each operation or count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using AutomaticCashManager;
using Common.GlobalProperties;
using Common.Helper;
using SymeLor.Db;
using CynerenLabels;
using StandardHelper.Enum;
using VirtualKeyboard.Wpf.Keyboards;
using VisualApplicationFramework;
using Xceed.Wpf.Toolkit;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ToolTip;
using System.Security.Policy;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Withdrawal And Deposit

        /// <summary>
        /// Carries one cash operation from the moment createCashWithdrawalDeposit builds it until
        /// it ends. The counter round trip reopens the operation from this same instance, so values
        /// set on it, such as CashValue, survive the popup being closed and reopened.
        /// </summary>
        class WithdrawalDepositModel
        {
            /// <summary>
            /// Read from the ChangeCassetteInventory privilege. When false, every amount field
            /// starts with a null content value, and in the check flow the reset question is
            /// skipped and the counter is aligned without asking.
            /// </summary>
            public bool CashContentPermission { get; internal set; }
            /// <summary>
            /// Snapshot from Queries.GetCashContent taken at creation; the check flow reloads it
            /// before choosing between a withdrawal and a deposit.
            /// </summary>
            public StandardHelper.Models.CashContentModel CashContent { get; internal set; }
            public string Title { get; internal set; }
            public string Info { get; internal set; }
            /// <summary>
            /// Value of the CashFound setting; it is compared with CashContent.Cash to prefill
            /// deposit and withdrawal and to choose which of them follows a check.
            /// </summary>
            public double CashFound { get; internal set; }
            /// <summary>
            /// Selects which of the four open methods setTypeOperation calls; any other value opens
            /// nothing.
            /// </summary>
            public TypePopUp TypePopUp { get; internal set; }
            public PopUp MainPopUp { get; internal set; }
            /// <summary>
            /// Caller-supplied amount that overrides the computed difference but is itself
            /// overridden by CashValue.
            /// </summary>
            public double? DefaultValue { get; internal set; }
            /// <summary>
            /// Total from the last confirmed denomination count; when set, it wins over every other
            /// prefill of the cash field.
            /// </summary>
            public double? CashValue { get; internal set; }
            public bool AlignAutomaticDrawner { get; internal set; }
            /// <summary>
            /// Set to true only after the operation reports success; passed to endCashOperation to
            /// choose between the completed and failed messages.
            /// </summary>
            public bool OperationDone { get; internal set; }
        }
        /// <summary>
        /// Open a popup to make a deposit
        /// </summary>
        /// <param name="model">The data of the operation</param>
        void openCashOperationDeposit(WithdrawalDepositModel model)
        {
            try
            {
                // Runs before any field is added, since every field below is placed on
                // model.MainPopUp.
                setPopUpCashOperation(model);

                // The current content is passed as the starting value only with the inventory
                // permission; otherwise null is passed.
                DoubleUpDown cash = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Cash, model.CashContentPermission ? model.CashContent?.Cash : null);
                // The counter button is placed in the same StackPanel as the cash field.
                setCounterDetail(cash.Parent as StackPanel, model);

                TextBox txtInfo = setAdditionalInfo(model.MainPopUp, "");
                txtInfo.Text = model.Info;

                // Prefills the shortfall up to the cash found: content 80 and cash found 100 give
                // 20. DefaultValue and then CashValue overwrite it, so the last one set wins.
                if (model.CashContent.Cash < model.CashFound)
                { cash.Value = Math.Round((model.CashFound - model.CashContent.Cash), 2); }
                if (model.DefaultValue != null)
                { cash.Value = model.DefaultValue; }
                if (model.CashValue != null)
                { cash.Value = model.CashValue; }

                model.MainPopUp.OnConfirm += new PopUp.OnClickEvent(async (senderOnConfirm, eOnConfirm) =>
                {
                    model.MainPopUp.Close();
                    // Text and amount are read here on the UI thread, because WPF controls have
                    // thread affinity and cannot be read from the Task.Run thread below.
                    var info = txtInfo.Text;
                    var cashVal = cash.Value;
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            // A false result leaves OperationDone false, so endCashOperation
                            // reports a failure. endCashOperation marshals to the dispatcher
                            // itself, so it can be called from this worker thread.
                            if (await executeDepositAsync(cashVal, info, model.AlignAutomaticDrawner))
                            {
                                model.OperationDone = true;
                            }
                            endCashOperation(model.OperationDone);
                        }
                        catch (Exception eRun)
                        {
                            // An exception skips endCashOperation, so the failure message is shown
                            // here through the dispatcher instead.
                            this.Dispatcher?.Invoke(() =>
                            {
                                new PopUp(TypePopUp.ErrorMsg, CynerenLabels._Labels.Labels.OperationFailed, null, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows).ShowEx();
                            });
                            Logger.Error(eRun);
                        }
                        finally
                        {
                            // The shared model is cleared once the deposit ends, whether it
                            // succeeded, failed or threw, unless a newer operation replaced it.
                            System.Threading.Interlocked.CompareExchange(ref _withdrawalDepositModel, null, model);
                        }
                    });

                });
                model.MainPopUp.ShowEx();
            }
            catch (Exception e)
            {
                // A failure while building the popup is reported as failed, and the shared model
                // is dropped so that no stale operation remains.
                Logger.Error(e);
                endCashOperation(false);
                _withdrawalDepositModel = null;
            }
        }

        void openCashOperationWithdrawal(WithdrawalDepositModel model)
        {
            try
            {
                setPopUpCashOperation(model);

                DoubleUpDown cash = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Cash, model.CashContentPermission ? model.CashContent?.Cash : null);
                // Prefills the surplus above the cash found: content 150 and cash found 100 give
                // 50. DefaultValue and then CashValue override it in that order.
                if (model.CashContent.Cash > model.CashFound)
                { cash.Value = Math.Round((model.CashContent.Cash - model.CashFound), 2); }
                if (model.DefaultValue != null)
                { cash.Value = model.DefaultValue; }
                if (model.CashValue != null)
                { cash.Value = model.CashValue; }
                // The shared field is passed here rather than the parameter. Through
                // setTypeOperation both refer to the same instance.
                setCounterDetail(cash.Parent as StackPanel, _withdrawalDepositModel);
                // Besides cash, a withdrawal asks for the electronic, ticket, coupon, credit and
                // fidelity amounts, each prefilled from the matching CashContent value under the
                // same permission rule.
                DoubleUpDown pos = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.PaymentElettronic, model.CashContentPermission ? model.CashContent?.Pos : null);
                DoubleUpDown ticket = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Ticket, model.CashContentPermission ? model.CashContent?.Ticket : null);
                DoubleUpDown coupon = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Coupon, model.CashContentPermission ? model.CashContent?.Coupon : null);
                DoubleUpDown credit = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Credits, model.CashContentPermission ? model.CashContent?.Credit : null);
                DoubleUpDown fidelity = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Fidelity, model.CashContentPermission ? model.CashContent?.Fidelity : null);
                TextBox txtInfo = setAdditionalInfo(model.MainPopUp, "");
                txtInfo.Text = model.Info;
                // Unlike a deposit, the withdrawal is awaited on the UI thread, and the popup
                // closes only on success. After a failure it stays open for another try, while the
                // failed message is still shown.
                model.MainPopUp.OnConfirm += new PopUp.OnClickEvent(async (senderOnConfirm, eOnConfirm) =>
                {
                    if (await executeWithdrawalAsync(model.CashContent, cash.Value, pos.Value, ticket.Value, coupon.Value, credit.Value, fidelity.Value, txtInfo.Text, model.AlignAutomaticDrawner))
                    {
                        model.OperationDone = true;
                        model.MainPopUp.Close();
                    }
                    endCashOperation(model.OperationDone);
                });

                model.MainPopUp.ShowEx();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                endCashOperation(false);
                _withdrawalDepositModel = null;
            }

        }

        void openCashOperationTransfer(WithdrawalDepositModel model)
        {
            try
            {
                setPopUpCashOperation(model);

                // The trailing true is a setCashWithdrawalDeposit option that only the transfer
                // fields pass.
                DoubleUpDown cash = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Cash, model.CashContentPermission ? model.CashContent?.Cash : null, true);
                setCounterDetail(cash.Parent as StackPanel, _withdrawalDepositModel);
                if (model.CashValue != null)
                { cash.Value = model.CashValue; }
                DoubleUpDown pos = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.PaymentElettronic, model.CashContentPermission ? model.CashContent?.Pos : null, true);
                DoubleUpDown ticket = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Ticket, model.CashContentPermission ? model.CashContent?.Ticket : null, true);
                DoubleUpDown coupon = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Coupon, model.CashContentPermission ? model.CashContent?.Coupon : null, true);
                DoubleUpDown credit = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Credits, model.CashContentPermission ? model.CashContent?.Credit : null, true);
                DoubleUpDown fidelity = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Fidelity, model.CashContentPermission ? model.CashContent?.Fidelity : null, true);
                TextBox txtInfo = setAdditionalInfo(model.MainPopUp, "");
                txtInfo.Text = model.Info;

                //OnAbort
                model.MainPopUp.OnAbort += new PopUp.OnClickEvent((senderOnAbort, eOnAbort) =>
                {
                    // Abort only closes the popup; no result message is raised.
                    model.MainPopUp.Close();
                });

                //OnConfirm
                model.MainPopUp.OnConfirm += new PopUp.OnClickEvent((senderOnConfirm, eOnConfirm) =>
                {
                    // executeTransfer runs synchronously. On failure the popup stays open and the
                    // failed message is shown.
                    if (executeTransfer(model.CashContent, cash.Value, pos.Value, ticket.Value, coupon.Value, credit.Value, fidelity.Value, txtInfo.Text))
                    {
                        model.OperationDone = true;
                        model.MainPopUp.Close();
                    }
                    endCashOperation(model.OperationDone);
                });

                model.MainPopUp.ShowEx();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                endCashOperation(false);
                _withdrawalDepositModel = null;
            }
        }

        void openCashOperationCheck(WithdrawalDepositModel model)
        {
            try
            {
                setPopUpCashOperation(model);

                // These fields pass false and then true, a combination used only by the check.
                DoubleUpDown cash = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Cash, model.CashContentPermission ? model.CashContent?.Cash : null, false, true);
                setCounterDetail(cash.Parent as StackPanel, _withdrawalDepositModel);

                if (model.CashValue != null)
                { cash.Value = model.CashValue; }
                DoubleUpDown pos = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.PaymentElettronic, model.CashContentPermission ? model.CashContent?.Pos : null, false, true);
                DoubleUpDown ticket = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Ticket, model.CashContentPermission ? model.CashContent?.Ticket : null, false, true);
                DoubleUpDown coupon = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Coupon, model.CashContentPermission ? model.CashContent?.Coupon : null, false, true);
                DoubleUpDown credit = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Credits, model.CashContentPermission ? model.CashContent?.Credit : null, false, true);
                DoubleUpDown fidelity = setCashWithdrawalDeposit(model.MainPopUp, CynerenLabels._Labels.Labels.Fidelity, model.CashContentPermission ? model.CashContent?.Fidelity : null, false, true);
                TextBox txtInfo = setAdditionalInfo(model.MainPopUp, "");
                txtInfo.Text = model.Info;

                //OnAbort
                model.MainPopUp.OnAbort += new PopUp.OnClickEvent((senderOnAbort, eOnAbort) =>
                {
                    model.MainPopUp.Close();
                });

                //OnConfirm
                model.MainPopUp.OnConfirm += new PopUp.OnClickEvent((senderOnConfirm, eOnConfirm) =>
                {
                    // The popup closes before the check runs, so a failed check cannot be retried
                    // in place and goes straight to the failed message.
                    model.MainPopUp.Close();
                    if (executeCheckMoney(model.CashContent, cash.Value, pos.Value, ticket.Value, coupon.Value, credit.Value, fidelity.Value, txtInfo.Text, model.CashContentPermission))
                    {
                        PopUp? popYesNo = null;
                        // With the inventory permission, the user is asked whether to reset the
                        // cash content.
                        if (model.CashContentPermission)
                        {
                            popYesNo = new PopUp(TypePopUp.QuestionMsg, CynerenLabels._Labels.Labels.DoYouWantResetCashContent, this, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows);
                            popYesNo.ShowEx();
                        }
                        // Without the permission the counter is always aligned; with it, only on a
                        // yes. The answer is read as soon as ShowEx returns.
                        if (!model.CashContentPermission || popYesNo?.DialogResult == true)
                        {
                            // An empty cash field aligns with 0.
                            Queries.AlignAndClearCashCounter(cash.Value.GetValueOrDefault());
                        }
                        // The same variable is reused for the second question, about creating a
                        // movement toward the cash found.
                        popYesNo = new PopUp(TypePopUp.QuestionMsg, CynerenLabels._Labels.Labels.DoYouWantCreateMovementToCashFound, this, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows);
                        popYesNo.ShowEx();
                        // Set before reading the answer, so a no ends the check as completed.
                        model.OperationDone = true;
                        if (popYesNo?.DialogResult == true)
                        {
                            // On a yes the check does not report itself: OperationDone is reset,
                            // and the follow-up withdrawal or deposit shows its own result.
                            model.OperationDone = false;
                            // Reloaded because the alignment above may have changed the content.
                            model.CashContent = Queries.GetCashContent();
                            // Content above the cash found opens a withdrawal with the CashFound
                            // label as info. Content equal to or below it opens a deposit, which
                            // prefills the difference only when strictly below. Either way,
                            // createCashWithdrawalDeposit replaces _withdrawalDepositModel with a
                            // new model.
                            if (model.CashContent.Cash > model.CashFound)
                            { createCashWithdrawalDeposit(CynerenLabels._Labels.Labels.Withdrawal, TypePopUp.WithdrawalMoneyOperation, CynerenLabels._Labels.Labels.CashFound); }
                            else
                            { createCashWithdrawalDeposit(CynerenLabels._Labels.Labels.Deposit, TypePopUp.DepositMoneyOperation); }
                        }
                        else
                        { endCashOperation(model.OperationDone); }
                    }
                    else
                    { endCashOperation(false); }
                });

                model.MainPopUp.ShowEx();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                endCashOperation(false);
                _withdrawalDepositModel = null;
            }
        }
        /// <summary>
        /// Open a popup to make a withdrawal/deposit
        /// </summary>
        /// <param name="title">Name of the PopUp</param> 
        /// <param name="typePopUp">Select if is a withdrawal or deposit PopUp</param>/// 
        /// <param name="info">Additional information to place before textbox</param>
        void createCashWithdrawalDeposit(string title, TypePopUp typePopUp, string info = "", double? defaultValue = null, bool alignAutomaticDrawner = false)
        {
            try
            {
                // Clears the counts of any earlier operation before a new one starts.
                _lastCounter = new ConcurrentDictionary<int, int>();
                // Each call builds a new model with a fresh setting, permission and content
                // snapshot, replacing any previous model in the shared field.
                _withdrawalDepositModel = new WithdrawalDepositModel
                {
                    OperationDone = false,
                    CashFound = GlobalPropertyCash.Instance().GetSetting<double>(CashSetting.CashFound),
                    CashContentPermission = GlobalPropertyCash.Instance().CashUser.HasCashPermission(CashPriviledge.ChangeCassetteInventory),
                    CashContent = Queries.GetCashContent(),
                    Info = info,
                    Title = title,
                    TypePopUp = typePopUp,
                    DefaultValue = defaultValue,
                    AlignAutomaticDrawner = alignAutomaticDrawner
                };
                setTypeOperation(_withdrawalDepositModel);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private void setTypeOperation(WithdrawalDepositModel model)
        {
            try
            {
                // Each branch passes the shared field rather than the parameter, so the counter
                // callback reopens whichever model the field holds at that moment.
                if (model.TypePopUp == TypePopUp.DepositMoneyOperation)
                {
                    openCashOperationDeposit(_withdrawalDepositModel);
                }
                else if (model.TypePopUp == TypePopUp.WithdrawalMoneyOperation)
                {
                    openCashOperationWithdrawal(_withdrawalDepositModel);
                }
                else if (model.TypePopUp == TypePopUp.TransferMoneyOperation)
                {
                    openCashOperationTransfer(_withdrawalDepositModel);
                }
                else if (model.TypePopUp == TypePopUp.CheckMoneyOperation)
                {
                    openCashOperationCheck(_withdrawalDepositModel);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private void endCashOperation(bool? opDone)
        {
            // BeginInvoke queues the message on the UI thread, so worker threads can call this
            // method; it returns before the message appears.
            Dispatcher?.BeginInvoke(() =>
            {
                // null shows nothing and only clears the counters; true shows the completed
                // message, and false shows the failed one.
                if (opDone != null)
                {
                    if ((bool)opDone)
                    {
                        new PopUp(TypePopUp.ValidationMsg, CynerenLabels._Labels.Labels.OperationComplete, this, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows).ShowEx();
                    }
                    else
                    {
                        new PopUp(TypePopUp.ErrorMsg, CynerenLabels._Labels.Labels.OperationFailed, this, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows).ShowEx();
                    }
                }
                // Counts are cleared after every operation, whether it succeeded or failed.
                _lastCounter = new ConcurrentDictionary<int, int>();
            });
        }

        void setCounterDetail(StackPanel sp, WithdrawalDepositModel model)
        {
            Button btnCounter = CiD.AddButton(sp, CynerenLabels._Labels.Labels.CashCounter_Img, ButtonDictionary.CashCounter, ImageDictionary.Nothing);
            btnCounter.Click += new RoutedEventHandler(async (sender, e) =>
            {
                // The operation popup closes before counting and is reopened by setTypeOperation.
                // If the count was confirmed, the reopened form shows model.CashValue; a cancelled
                // count reopens it unchanged.
                model.MainPopUp?.Close();
                await cashCounterAsync(model);
                setTypeOperation(model);
                e.Handled = true;
            });
        }

        public int? getCounterLimit(TotalContentResponse totals, double key)
        {
            // Without device totals, no limit is returned.
            if (totals is null) { return null; }
            int? result = null;
            // Denominations of 5 and above are looked up among notes, smaller ones among coins: 5
            // reads NotePayable, and 2 reads CoinPayable.
            if (key >= 5)
            {

                // The dictionary keys are float, so the double is cast; a missing denomination
                // yields null.
                if (totals.NotePayable.TryGetValue((float)key, out var val))
                {
                    result = val;
                }
            }
            else
            {
                if (totals.CoinPayable.TryGetValue((float)key, out var val))
                {
                    result = val;
                }
            }
            return result;
        }

        async Task cashCounterAsync(WithdrawalDepositModel model)
        {
            try
            {
                // Stays null if the device is absent or fails, so every counter gets a null limit
                // and the count still opens.
                TotalContentResponse totals = null;
                try
                {
                    // The explicit cast throws if _iAutoCash does not implement
                    // IAutomaticCashFull, and the inner catch logs it and continues. A null
                    // _iAutoCash casts to null and is skipped.
                    IAutomaticCashFull iFull = (IAutomaticCashFull)_iAutoCash;
                    if (iFull != null)
                    {
                        totals = await iFull?.GetTotalContentAsync();
                    }
                }
                catch (Exception eAutomat)
                {
                    Logger.Error(eAutomat);
                }

                // A new dictionary is created for each count, so reCalCounter sums only this
                // popup's counters.
                _counters = new ConcurrentDictionary<int, IntegerUpDown>();
                var pop = new PopUp(TypePopUp.CashCounter, CynerenLabels._Labels.Labels.Counter, null, TextBlockDictionary.Nothing, LabelDictionary.Ok, WindowsDictionary.AllWindows)
                {
                    AutoClose = true,
                    IsManipulationEnabled = false
                };
                // Each row passes a label, the denomination in cents and its device limit. Cents
                // keep the keys integral, for example 50000 for 500.00 and 1 for 0.01, and
                // reCalCounter divides by 100 to get euros back.
                setCashCounter(pop, "500.00 €", 50000, getCounterLimit(totals, 500));
                setCashCounter(pop, "200.00 €", 20000, getCounterLimit(totals, 200));
                setCashCounter(pop, "100.00 €", 10000, getCounterLimit(totals, 100));
                setCashCounter(pop, " 50.00 €", 5000, getCounterLimit(totals, 50));
                setCashCounter(pop, " 20.00 €", 2000, getCounterLimit(totals, 20));
                setCashCounter(pop, " 10.00 €", 1000, getCounterLimit(totals, 10));
                setCashCounter(pop, "  5.00 €", 500, getCounterLimit(totals, 5));
                setCashCounter(pop, "  2.00 €", 200, getCounterLimit(totals, 2));
                setCashCounter(pop, "  1.00 €", 100, getCounterLimit(totals, 1));
                setCashCounter(pop, "  0.50 €", 50, getCounterLimit(totals, .50));
                setCashCounter(pop, "  0.20 €", 20, getCounterLimit(totals, .20));
                setCashCounter(pop, "  0.10 €", 10, getCounterLimit(totals, .10));
                setCashCounter(pop, "  0.05 €", 5, getCounterLimit(totals, .05));
                setCashCounter(pop, "  0.02 €", 2, getCounterLimit(totals, .02));
                setCashCounter(pop, "  0.01 €", 1, getCounterLimit(totals, .01));
                // The read-only total field is kept in _txtTotalCounter so that reCalCounter can
                // write to it.
                _txtTotalCounter = CiD.AddTextBox(pop.ControlWrapPanel, CynerenLabels._Labels.Labels.Total, TextBoxDictionary.Nothing, LabelDictionary.TotalCounter);
                _txtTotalCounter.IsReadOnly = true;

                pop.ShowEx();
                // Only a confirmed count changes CashValue; otherwise the model is left untouched.
                if (pop.DialogResult == true)
                {
                    reCalCounter(model);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        void reCalCounter(WithdrawalDepositModel model)
        {
            var total = 0d;
            foreach (var item in _counters)
            {
                // Converts the key from cents back to euros: 2000 gives 20.00.
                var key = item.Key / 100d;
                var val = item.Value.Value;
                // A null count adds nothing. Rounding each step to two decimals keeps binary error
                // out of the total: two 500.00 notes and three 0.20 coins give 1000.60.
                total = Math.Round(total + (key * (val ?? 0)), 2);
            }
            // Stored on the model so that the reopened operation uses it as the cash prefill.
            model.CashValue = total;
            if (_txtTotalCounter != null)
            {
                _txtTotalCounter.Text = total.ToString("0.00 €");
            }
        }

        #endregion
    }
}
