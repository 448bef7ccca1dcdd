/*
 * Handles the payment and discount buttons of the cash dashboard for the current bill `_currBill`.
 * Each payment handler reads the amount typed in the numeric field and caps it where needed. It
 * stores the amount in one payment field, shows it on its button and calls updateSunkenAndRest.
 * That method sums every payment, works out the rest and the amount still to pay, and refreshes
 * the document header. Handlers first save HasSubTotal and call subTotal again at the end when it
 * was set. Ticket payments can also open popups to choose a ticket type and a unit value, and the
 * other-payments popup sends its choice to the coupon, fidelity and credits handlers.
 */
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using StandardHelper;
using StandardHelper.Enum;
using DbCashManager;
using DbManager;
using SymeLor.Db;
using SymeLor.Utility;
using CynerenLabels;
using CynerenLabels._Labels;
using System;
using System.Collections.Generic;
using Common.Helper.Extention;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using VisualApplicationFramework;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Function
        /// <summary>
        /// Adds the six payment fields, counting null as zero, and derives the rest and the amount
        /// still owed. For example, with Total 50, cash 30 and POS 25, sunken is 55, rest is 5.00
        /// and TotalToPaid comes out as -5, which is clamped to 0.
        /// </summary>
        private void updateSunkenAndRest()
        {
            double sunken = 0, rest = 0;
            sunken += _currBill.PaymentCash ?? 0;
            sunken += _currBill.PaymentFidelity ?? 0;
            sunken += _currBill.PaymentCoupon ?? 0;
            sunken += _currBill.PaymentPos ?? 0;
            sunken += _currBill.PaymentTicket ?? 0;
            sunken += _currBill.Credits ?? 0;
            // A positive rest is change to give back; a negative rest is the part still unpaid. It
            // is rounded to two decimals.
            rest = Math.Round(sunken - _currBill.Total, 2);
            _currBill.Sunken = sunken;
            _currBill.Rest = rest;
            _lblSunken.Content = sunken.ToString("0.00 €");
            _lblRest.Content = rest.ToString("0.00 €");

            // Reads Sunken, which was just assigned, so this must stay after the assignments
            // above.
            _currBill.TotalToPaid = Math.Round(_currBill.Total - (_currBill.Sunken ?? 0), 2);
            _currBill.CashIn = _currBill.Sunken;
            _currBill.CashOut = _currBill.Rest;
            if (_currBill.TotalToPaid < 0) _currBill.TotalToPaid = 0;
            // Empties the typed number so the next button press does not reuse an amount that has
            // already been applied.
            _txtNumDigit.Text = string.Empty;

            updateDocumentHeader();
        }

        /// <summary>
        /// Clears the transient input state after an operation. With all set, it also drops the
        /// lottery code and the item filter and refreshes balance, departments and item trigger
        /// values. resetDisplay blanks the customer display even when no read-code function was
        /// active. It always ends with setBusy(false).
        /// </summary>
        private void resetVariable(bool all = true, bool resetDisplay = false)
        {
            // Clearing HasSubTotal here is why the click handlers save it before calling
            // resetVariable.
            HasSubTotal = false;
            _usedCoupon.Clear();
            hiddenPanelItems();

            _returnFunction = false;

            _specificPriceGroupsID = GlobalPropertyCash.Instance().GetSetting<long>(CashSetting.DefaultPriceGroupsID);
            // A setting of 0 is stored as null, meaning no specific price group.
            if (_specificPriceGroupsID == 0) _specificPriceGroupsID = null;

            if (_btnNumReturn != null) _btnNumReturn.Background = Brushes.LightGray;

            _currCaretIndex = 0;
            if (_txtNumDigit != null) _txtNumDigit.Text = string.Empty;

            // The display is blanked only when a read-code function was active or when the caller
            // asks for it.
            if (_funcReadCode || resetDisplay)
            {
                if (_txtItemFilter != null) _txtItemFilter.Text = string.Empty;
                blankDisplay();
            }

            _funcReadCode = false;

            if (all)
            {
                _lotteryCode = null;
                if (_txtItemFilter != null) _txtItemFilter.Text = string.Empty;
                updateBalance();
                updateDepartments();
                updateItemTriggerValue();
            }

            setBusy(false);
        }
        /// <summary>
        /// Sends four single-space rows to _cashRt when it exists and empties the four on-screen
        /// display labels.
        /// </summary>
        private void blankDisplay()
        {
            if (_cashRt != null) _cashRt.SendToDisplay(" ", " ", " ", " ");
            _lblDisplayLeft.Content = "";
            _lblDisplayRight.Content = "";
            _lblDisplayRowMain.Content = "";
            _lblDisplayRowSub.Content = "";
        }
        /// <summary>
        /// Zeroes every payment and the ticket-type details, then calls setPayment. With
        /// resetDiscount it also drops the header discount and the coupons on both the bill and
        /// each of its lines.
        /// </summary>
        private void resetPaymentsAndDiscount(bool resetDiscount)
        {
            _currBill.Credits = 0;
            _currBill.PaymentFidelity = 0;
            _currBill.PaymentCoupon = 0;
            // Tickets already collected are kept, so the ticket payment returns to that amount
            // instead of to zero.
            _currBill.PaymentTicket = _currBill.PaymentTicketCollected ?? 0;
            _currBill.PaymentPos = 0;
            _currBill.PaymentCash = 0;
            _currBill.TicketsTypeID = null;
            _currBill.TicketsNumber = null;
            _currBill.TicketSingleValue = null;
            if (resetDiscount)
            {
                _currBill.TotalDiscountHeader = 0;
                _currBill.Coupons = null;
                _currBill.CouponsList = new List<CouponModel>();

                _currBill.DocLinesModel.ForEach(f => f.Coupons = null);
            }
            _currBill.Quotation = 0;
            setPayment();
        }
        #endregion
        #region Event
        /// <summary>
        /// Applies a discount on the whole bill. The typed value is an amount, or a percentage when
        /// _funcPerc is set.
        /// </summary>
        private void btnDiscount_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, false))
                return;

            double? currDigit = getValueDigit();
            // The percentage is taken on the gross total, Total plus TotalDiscount. For example,
            // Total 90, TotalDiscount 10 and a typed 10 give 10.00.
            if (_funcPerc) currDigit = Math.Round((_currBill.Total + _currBill.TotalDiscount) * (currDigit ?? 0) / 100, 2);

            // A null limit for the operator means no limit.
            double maxDiscount = GlobalPropertyCash.Instance().CashUser.MaxDiscountOperator ?? double.MaxValue;

            // The discount is allowed without asking when the user holds the permission and the
            // discount, as a percentage of Total, is within the limit. Otherwise supervisor
            // authorisation is requested. For example, with a limit of 5, a discount of 6 on a
            // total of 100 is 6 %, so a supervisor is needed. A null amount makes the comparison
            // false.
            if (
                (GlobalPropertyCash.Instance().CashUser.HasCashPermission(CashPriviledge.SetDiscountOnTotal) &&
                    maxDiscount >= (100 * currDigit) / _currBill.Total)
                || UtilityModules.CashPermissionAuth(CashPriviledge.SetDiscountOnTotal, true, true, UserLevel.Supervisor))
            {
                updateTotalDiscountHeader(currDigit);
                updateTotal(false, true, true);
                updateSunkenAndRest();
            }
            else
            {
                new PopUp(TypePopUp.Alert, Labels.NotAuth, this).ShowEx();
            }
            // Runs in both branches and clears HasSubTotal, so the value saved at the start
            // decides whether subTotal runs again.
            resetVariable();
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// A discount that is not below Total, or that is null, resets the header discount to 0.
        /// For example, a discount of 25 on a total of 20 becomes 0.
        /// </summary>
        private void updateTotalDiscountHeader(double? totalDiscountHeader)
        {
            if (totalDiscountHeader < _currBill.Total) _currBill.TotalDiscountHeader = totalDiscountHeader ?? 0;
            else _currBill.TotalDiscountHeader = 0;
            _currBill.TotalDiscountHeader = Math.Round(_currBill.TotalDiscountHeader, 2);

            _btnDiscount.Content = _currBill.TotalDiscountHeader.ToString("0.00 €");

        }

        /// <summary>
        /// Sets the cash payment. Unlike the other payment buttons, the amount is not capped, so
        /// cash can produce change.
        /// </summary>
        private void btnCash_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, true))
                return;

            double? currDigit = getValueDigit();

            // When the bill is already covered, a typed amount that is not above the cash already
            // given is ignored. For example, with PaymentCash 50, typing 40 is ignored but typing
            // 60 is accepted and raises the change. Empty input does not stop here.
            if (_currBill.TotalToPaid == 0 && currDigit != 0 && (currDigit <= _currBill.PaymentCash))
            {
                _txtNumDigit.Text = null;
                return;
            }

            _currBill.Quotation = 0;
            updateTotal(false, true, true);

            roundOperation(currDigit);
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// With no typed amount, it sets cash to cover what remains: Total minus Sunken plus the
        /// current cash. For example, with Total 50 and Sunken 30, of which cash is 10, cash
        /// becomes 30. A typed amount is stored as it is. roundTotal is skipped only when the typed
        /// amount is 0 or negative.
        /// </summary>
        private void roundOperation(double? currDigit = null)
        {
            double? total;
            if (!currDigit.HasValue)
            {
                roundTotal();
                // If Sunken is null the sum is null, the check below is false and cash stays as it
                // was.
                total = (_currBill.Total - _currBill.Sunken) + (_currBill.PaymentCash ?? 0);
                if (total > 0)
                    _currBill.PaymentCash = Math.Round(total ?? 0, 2);
            }
            else
            {
                if (currDigit > 0) roundTotal();
                _currBill.PaymentCash = currDigit;
            }

            setPayment();

            _btnCash.Content = (_currBill.PaymentCash ?? 0).ToString("0.00 €");

            updateSunkenAndRest();
        }

        /// <summary>
        /// Sets the electronic (POS) payment, capped at TotalToPaid, so it never creates change.
        /// </summary>
        private void btnBancomat_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(true, false))
                return;

            double? currDigit = getValueDigit();

            // When the bill is already covered, any press except an explicit 0 clears the input
            // and returns. Empty input counts as not 0 here. A typed 0 goes on and sets the
            // payment to 0.
            if (_currBill.TotalToPaid == 0 && currDigit != 0)
            {
                _txtNumDigit.Text = null;
                return;
            }

            if (currDigit.HasValue)
            {
                if (currDigit <= _currBill.TotalToPaid) _currBill.PaymentPos = currDigit;
                else _currBill.PaymentPos = _currBill.TotalToPaid;
            }
            else
            {
                double currPay;
                // Fills the remaining amount plus what POS already holds. For example, with Total
                // 50 and Sunken 20, of which POS is 5, POS becomes 35. A null Sunken gives 0, and
                // nothing is set.
                double? total = (_currBill.Total - _currBill.Sunken) + (_currBill.PaymentPos ?? 0);
                currPay = total == null ? 0 : (double)total;
                if (currPay > 0)
                    _currBill.PaymentPos = Math.Round(currPay, 2);
            }

            _btnElectronic.Content = (_currBill.PaymentPos ?? 0).ToString("0.00 €");

            updateSunkenAndRest();
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// Adds a ticket payment on top of the tickets already collected, capped at TotalToPaid. It
        /// can then ask for the ticket type and unit value. Focus returns to the numeric field on
        /// both the blocked path and the normal path.
        /// </summary>
        private void btnTicket_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, false))
            {
                _txtNumDigit.Focus();
                return;
            }
            double? currDigit = getValueDigitTicket(getTotalForTicket());
            var ticketAmount = 0.00;
            if (_currBill.TotalToPaid == 0 && currDigit != 0)
            {
                _txtNumDigit.Text = null;
                return;
            }
            if (currDigit.HasValue)
            {
                if (currDigit <= _currBill.TotalToPaid) ticketAmount = (Double)currDigit;
                else ticketAmount = _currBill.TotalToPaid ?? 0;
            }
            else
            {
                // Empty input leaves only the collected tickets as the ticket payment.
                ticketAmount = 0;
            }

            // For example, with 10 collected, 15 typed and TotalToPaid 12, the amount is capped to
            // 12 and PaymentTicket becomes 22.
            _currBill.PaymentTicket = (_currBill.PaymentTicketCollected ?? 0) + ticketAmount;

            _btnTicket.Content = (_currBill.PaymentTicket ?? 0).ToString("0.00 €");

            setSpecificTicketsForBill();

            updateSunkenAndRest();
            _txtNumDigit.Focus();
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// Clears the ticket-type details first, so they stay empty unless a type is chosen. The
        /// popup appears only when the ticket payment is positive and the setting is on. It has one
        /// button per ticket type and a Close button.
        /// </summary>
        private void setSpecificTicketsForBill()
        {
            try
            {
                _currBill.TicketsTypeID = null;
                _currBill.TicketsNumber = null;
                _currBill.TicketSingleValue = null;
                if (_currBill.PaymentTicket > 0 && GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.ManageSpecificTicketsForBill))
                {
                    _specificTypeTicketPopUp = new PopUp(TypePopUp.ButtonListImg, Labels.TicketsTypes, this, 0, LabelDictionary.Appesantito, WindowsDictionary.DefaultNoText, Labels.TicketsType_Img);
                    TicketsTypeModel[] ticketsType = Queries.GetTicketTypes();
                    for (int i = 0; i < ticketsType.Length; i++)
                    {
                        TicketsTypeModel current = ticketsType[i];
                        // `current` is a fresh local on each iteration, so each button's handler
                        // receives its own ticket type.
                        _specificTypeTicketPopUp.ControlWrapPanel.AddButton(current.Description).Click += (s, ee) => setSpecificTicketsForBillValue(current);
                    }
                    _specificTypeTicketPopUp.ControlWrapPanel.AddButton(Labels.Close, Labels.Close_Img).Click += (s, ee) => { _specificTypeTicketPopUp.Close(); };
                    _specificTypeTicketPopUp.ShowEx();
                    // The ticket payment is zeroed only when the popup's DialogResult comes back
                    // false. Choosing a type sets it to true in setSpecificTicketsForBillValue.
                    if (!_specificTypeTicketPopUp.DialogResult ?? false)
                    {
                        _currBill.PaymentTicket = 0;
                        _btnTicket.Content = (_currBill.PaymentTicket ?? 0).ToString("0.00 €");
                        updateSunkenAndRest();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Marks the type popup as confirmed and closes it. It then asks for the unit value in a
        /// numpad until the value is accepted or the numpad is cancelled. The numpad is prefilled
        /// with the type's own value, or with _ticketUnitVal when the type has none.
        /// </summary>
        private void setSpecificTicketsForBillValue(TicketsTypeModel ticketsType)
        {
            try
            {
                _specificTypeTicketPopUp.DialogResult = true;
                _specificTypeTicketPopUp?.Close();

                Boolean askUnitValue = true;
                while (askUnitValue)
                {
                    Window numpadWindow = setNumpadPopUp(Labels.SpecificTicketUnitValue, ticketsType.ValueForTicket ?? _ticketUnitVal);

                    numpadWindow.ShowDialog();

                    if (numpadWindow.DialogResult ?? false)
                    {
                        // Text that cannot be read as a number becomes 0, which the remainder
                        // check below rejects.
                        var valUnit = Common.Helper.Extention.StringExtender.ToDoubleOrNull(_currTextBoxPopUp.Text) ?? 0;
                        // The remainder is worked out in decimal to avoid binary rounding. For
                        // example, 21.00 % 7.00 = 0, which gives 3 tickets of 7.00, while 21.00 %
                        // 8.00 leaves 5.00 and is rejected. A unit value of zero is rejected too.
                        var remainder = valUnit == 0 ? -1m : Math.Round((decimal)_currBill.PaymentTicket % (decimal)valUnit, 2);

                        // A unit value of 1 records only the ticket type, with no count or single
                        // value.
                        if (valUnit == 1)
                        {
                            _currBill.TicketsTypeID = ticketsType.ID;
                            _currBill.TicketsNumber = null;
                            _currBill.TicketSingleValue = null;
                            askUnitValue = false;
                        }
                        else if (remainder == 0)
                        {
                            _currBill.TicketsTypeID = ticketsType.ID;
                            // The count comes from an exact decimal division. For example, 21.00 /
                            // 7.00 gives 3.
                            _currBill.TicketsNumber = (int)Math.Round((decimal)_currBill.PaymentTicket / (decimal)valUnit);
                            _currBill.TicketSingleValue = valUnit;
                            askUnitValue = false;
                        }
                        else
                        {
                            // After the alert the loop asks again. Only a valid value or a cancel
                            // ends it.
                            new PopUp(TypePopUp.Alert, Labels.InvalidSingleTicketValue, this).ShowEx();
                        }
                    }
                    else
                    {
                        askUnitValue = false;

                        // Cancelling the numpad drops the whole ticket payment, not only the type
                        // details.
                        _currBill.PaymentTicket = 0;
                        _btnTicket.Content = (_currBill.PaymentTicket ?? 0).ToString("0.00 €");
                        updateSunkenAndRest();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Offers fidelity, coupon and credits, each only when its setting is enabled, in a
        /// scrollable panel up to 500 high.
        /// </summary>
        private void btnOtherPayments_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The typed amount is saved before the popup opens and written back before the
                // chosen handler runs, so that handler reads the amount the operator typed.
                string typedAmount = _txtNumDigit.Text;
                _otherPaymentsPopUp = new PopUp(TypePopUp.ButtonListImg, Labels.OtherPayments, this, 0, LabelDictionary.Appesantito, WindowsDictionary.DefaultNoText, Labels.Menu_Img);
                var panel = _otherPaymentsPopUp.ControlWrapPanel.AddWrapPanel(WrapPanelDictionary.DefaultVerticalScrollable);
                panel.MaxHeight = 500;
                GlobalPropertyCash globalProperty = GlobalPropertyCash.Instance();
                if (globalProperty.GetSetting<Boolean>(CashSetting.ManageFidelity)) panel.AddButton(Labels.Fidelity, Labels.Fidelity_Img).Click += (s, ee) =>
                {
                    _otherPaymentsPopUp.Close();
                    _txtNumDigit.Text = typedAmount;
                    btnFidelity_Click(s, ee);
                };
                if (globalProperty.GetSetting<Boolean>(CashSetting.ManageCoupon)) panel.AddButton(Labels.Coupon, Labels.Coupon_Img).Click += (s, ee) =>
                {
                    _otherPaymentsPopUp.Close();
                    _txtNumDigit.Text = typedAmount;
                    btnCoupon_Click(s, ee);
                };
                if (globalProperty.GetSetting<Boolean>(CashSetting.ManageCredits)) panel.AddButton(Labels.Credits, Labels.Credits_Img).Click += (s, ee) =>
                {
                    _otherPaymentsPopUp.Close();
                    _txtNumDigit.Text = typedAmount;
                    btnCredits_Click(s, ee);
                };
                _otherPaymentsPopUp.ControlWrapPanel.AddButton(Labels.Close, Labels.Close_Img).Click += (s, ee) => { _otherPaymentsPopUp.Close(); };
                _otherPaymentsPopUp.ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Sets a manual coupon payment, capped at TotalToPaid. It requires the coupon permission
        /// or supervisor authorisation.
        /// </summary>
        private void btnCoupon_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, false))
                return;

            if (!UtilityModules.CashPermissionAuth(CashPriviledge.ChildCoupon, true, true, UserLevel.Supervisor))
                return;

            double? currDigit = getValueDigit();

            if (_currBill.TotalToPaid == 0 && currDigit != 0)
            {
                _txtNumDigit.Text = null;
                return;
            }

            // A typed amount is refused when coupons are already listed, because a manual amount
            // cannot be mixed with them.
            if (_currBill.CouponsList.Any() && currDigit > 0)
            {
                alert(Labels.CannotManageManualCoupon);
                _txtNumDigit.Text = null;
                return;
            }

            if (currDigit.HasValue)
            {
                if (currDigit <= _currBill.TotalToPaid) _currBill.PaymentCoupon = currDigit;
                else _currBill.PaymentCoupon = _currBill.TotalToPaid;
            }
            else
            {
                // With empty input, a payment coming from listed coupons is kept; without coupons,
                // it is reset to 0.
                if (!_currBill.CouponsList.Any()) _currBill.PaymentCoupon = 0;
            }

            // A zero coupon payment also removes any listed coupons, so the list and the amount
            // stay in step.
            if (_currBill.PaymentCoupon == 0) _currBill.CouponsList.Clear();

            _btnCoupon.Content = (_currBill.PaymentCoupon ?? 0).ToString("0.00 €");

            updateOtherPaymentsButton();

            updateSunkenAndRest();
            if (hasSubTotal)
                subTotal();
        }

        /// <summary>
        /// Pays from the gift card, and only when its residual is positive; otherwise nothing
        /// changes apart from the subTotal refresh. A typed amount is capped at TotalToPaid.
        /// </summary>
        private void btnFidelity_Click(object sender, RoutedEventArgs e)
        {
            bool hasSubTotal = HasSubTotal;
            if (stopEditTicket(false, false))
            {
                return;
            }

            if (!UtilityModules.CashPermissionAuth(CashPriviledge.ChildFideslity, true, true, UserLevel.Supervisor))
                return;

            if (_currBill.GiftCard?.Residual > 0)
            {
                double? currDigit = getValueDigit();

                if (_currBill.TotalToPaid == 0 && currDigit != 0)
                {
                    _txtNumDigit.Text = null;
                    return;
                }

                // A typed amount above the residual is not refused. It is handled like empty
                // input, which fills the remaining amount.
                if (currDigit.HasValue && currDigit <= _currBill.GiftCard?.Residual)
                {
                    if (currDigit <= _currBill.TotalToPaid) _currBill.PaymentFidelity = currDigit;
                    else _currBill.PaymentFidelity = _currBill.TotalToPaid;
                }
                else
                {
                    double total = (_currBill.Total - (_currBill.Sunken ?? 0)) + (_currBill.PaymentFidelity ?? 0);
                    if (total > 0)
                    {
                        // The filled amount is capped at the residual. For example, with a
                        // residual of 20 and 35 remaining, fidelity becomes 20.
                        if (total > _currBill.GiftCard?.Residual) _currBill.PaymentFidelity = _currBill.GiftCard?.Residual;
                        else _currBill.PaymentFidelity = Math.Round(total, 2);
                    }
                }

                _btnFidelity.Content = (_currBill.PaymentFidelity ?? 0).ToString("0.00 €");

                updateOtherPaymentsButton();

                updateSunkenAndRest();
            }

            // Runs even when there is no gift card balance, so a subtotal shown before the click
            // is restored in every case.
            if (hasSubTotal)
                subTotal();
        }

        #endregion

    }
}
