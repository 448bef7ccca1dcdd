/*
 * Applies cashier edits to ticket lines (new quantity, new amount or percent discount, re-pricing
 * for the active customer price group or fidelity code) and recomputes the bill totals from those
 * lines. Each edit handler first checks stopEditTicket, then changes the line, recomputes its
 * totals, saves it with saveDocumentLine, and finishes with showBillLines and updateTotal.
 * updateTotal adds up every line into _currBill. It then either refreshes the payment display or
 * writes the header through updateDocumentHeader, and it runs again while valueTriggerToCheck
 * reports promotion changes after the total drops. _currBill, _currentPriceGroup, _custPriceGroup
 * and _funcPerc are shared by all of these, and updateTotal resets _funcPerc after each run.
 */
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using DbCashManager;
using SymeLor.Classes.CashControl;
using SymeLor.Db;
using SymeLor.Utility;
using CynerenLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VirtualKeyboard.Wpf;
using VisualApplicationFramework;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Methods
        /// <summary>
        /// Reads the new quantity for the row's line in the unit of its UM. On a sold line, growth
        /// is added back through addItemBase2 so promotions fire for each unit. On a returned line
        /// the quantity is written directly. Early returns after a popup skip the final refresh of
        /// lines and totals.
        /// </summary>
        private void updateItemQuantity(BillRow billRow)
        {
            //ON CHANGING Quantity            
            if (stopEditTicket(false)) return;
            var obj = billRow.DataContext;
            var line = obj as DocumentLinesModel;

            if (line != null)
            {
                if (line.UM != null)
                {
                    // A null result skips every edit below, but the lines and totals are still
                    // refreshed at the end.
                    var num = getQuantityDigit(line.UM.Value, true);

                    // A sold line cannot be turned into a return by entering a negative quantity.
                    if (num < 0 && line.Quantity > 0)
                    {
                        var msg = new PopUp
                            (TypePopUp.AutoClose, Labels.CantEditQuantity, this);
                        msg.ShowEx();
                        return;
                    }

                    if (num != null)
                    {
                        // A line that returns a line of an earlier ticket may only grow. A
                        // negative value, or any value below the current quantity, is refused.
                        if (line.ReturnedOfLineID != null 
                            && (num < 0 || num < line.Quantity))
                        {
                            var msg = new PopUp(TypePopUp.AutoClose,
                                Labels.CantEditQuantityForReturnedLineFromTicket, this);
                            msg.ShowEx();
                            return;
                        }

                        // Rounded to 3 decimals to absorb floating error on weighed quantities.
                        // Examples: current 2, entered 5 gives 3; current 2, entered 1.25 gives
                        // -0.75.
                        double diff = Math.Round(num.Value - line.Quantity, 3);

                        // The branch follows the sign of the current quantity, not of the entered
                        // one.
                        if (line.Quantity > 0)//vendita
                        {
                            line.DocLineType = DocumentLineType.SellLine;

                            // Shrinking removes the line and re-adds the whole new quantity. For
                            // 1.25 the loop then runs for i = 1 and i = 2, and the second pass is
                            // the last one. Entering 0 leaves diff at 0, so the line is simply
                            // removed; entering the current quantity adds nothing.
                            if (diff < 0)
                            {
                                removeItem(line);
                                diff = num.Value;
                            }

                            // The item is read fresh with the current, customer and specific price
                            // groups, so the added units are priced against the bill as it is now.
                            var item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                            bool checkTrigger = true;
                            bool error = false;

                            // Units are added one at a time so each addition can fire promotions,
                            // a fraction of a unit (weighed goods) on the last pass. That pass
                            // tells addItemBase2 it is the final unit (i >= diff).
                            for (int i = 1; i < diff + 1; i++)
                            {
                                // Items with no pair or sell-promo triggers take the line's
                                // current unit and discounted prices, so added units keep a price
                                // already set on the line rather than the list price.
                                if (!item.PairTriggerModel.Any() && !item.SellPromoTriggerModel.Any())
                                {                                    
                                    if ((item.PricePromo != line.DiscountUnitPrice || item.DefaultPrice != line.UnitPrice))
                                    {
                                        item.PricePromo = line.DiscountUnitPrice;
                                        item.DefaultPrice = line.UnitPrice;
                                        item.PriceTable = null;

                                        //COLLEGATO ALLE PROMO PER IMPORTARE DATA                                
                                        item.Promo = item.PricePromo > 0;
                                    }
                                }

                                // Variant lines are resolved from the line's Variant1/Variant2 IDs
                                // so that added units carry the same variant. Without Variant1
                                // both lists stay empty and both selections are null.
                                var variant1s = new List<ItemVariantLineModel>();
                                var variant2s = new List<ItemVariantLineModel>();
                                if (line.Variant1 != null)
                                {
                                    (variant1s, variant2s) = Queries.GetItemVariantLines((long)line.Variant1, line.Variant2);
                                }

                                var selectedVariant = new StandardHelper.Models.ItemVariantSelectedModel()
                                {
                                    Result = true
                                    ,SelectedVariantLineID1 = variant1s.Where(w => w.ID == line.Variant1).FirstOrDefault()
                                    ,SelectedVariantLineID2 = variant2s.Where(w => w.ID == line.Variant2).FirstOrDefault()
                                };

                                addItemBase2(unitPiece(diff, i), item, selectedVariant, line.ItemCode, null, null, false, false, i >= diff, null
                                    , ref checkTrigger, ref error, null);
                                // Once addItemBase2 clears checkTrigger, the units still missing
                                // are added in one call and the loop stops. Example: diff 5,
                                // cleared at i = 1, so rest = 4.
                                if (!checkTrigger && i < diff)
                                {
                                    var rest = diff - i;
                                    addItemBase2(rest, item, selectedVariant, line.ItemCode, null, null, false, false, true, null
                                        , ref checkTrigger, ref error, null);
                                    break;
                                } 
                            }
                        }
                        else if (line._price > 0 && num.Value != 0)//reso
                        {
                            // Reached only when the current quantity is not positive, the line has
                            // a positive price and a non-zero value was entered. Example with
                            // quantity -2, _price 4.50, UnitPrice 5 and VatValue 0.22:
                            // TotalLineVat is -9.00, TotalLineNoVat is -7.38 and TotalDiscount is
                            // -1.00.
                            line.DocLineType = DocumentLineType.ReturnedLine;
                            line.Quantity = num.Value;
                            line.TotalLineVat = Math.Round(line.Quantity * line._price, 2);
                            line.TotalLineNoVat = Math.Round(line.TotalLineVat / (1 + line.VatValue), 2);
                            line.TotalDiscount = Math.Round((line.UnitPrice * line.Quantity) - line.TotalLineVat, 2);
                            line.DataChanged();
                            saveDocumentLine(line);
                        }
                    }
                }
            }

            // Payments are reset here because any change to a line invalidates the payments
            // already entered.
            showBillLines();
            updateTotal(true, true);
        }

        /// <summary>
        /// Entry point from a bill row; it forwards only rows bound to a DocumentLinesModel.
        /// </summary>
        private void updateItemPrice(BillRow billRow)
        {
            if (stopEditTicket(false)) return;

            DocumentLinesModel line = billRow.DataContext as DocumentLinesModel;
            if (line != null)
            {
                updateItemPrice(line);
            }
        }

        /// <summary>
        /// Reads a value from the digit input. A Kit line takes it as an amount that becomes its
        /// unit price. Otherwise, with _funcPerc set it is a discount percent, and without it an
        /// amount for the whole line. Lines that return an earlier ticket are refused, as is any
        /// edit when the price group disallows discounts.
        /// </summary>
        private void updateItemPrice(DocumentLinesModel line)
        {
            if (stopEditTicket(false)) return;

            //attributi
            if (!_currentPriceGroup.CanDiscount)
            {
                var msg = new PopUp(TypePopUp.AutoClose, Labels.CantApplyDiscount, this);
                msg.ShowEx();
                return;
            }

            if (line.ReturnedOfLineID != null)
            {
                var msg = new PopUp(TypePopUp.AutoClose,
                    Labels.CantEditPriceForReturnedLineFromTicket, this);
                msg.ShowEx();
                return;
            }

            double? dgt = getValueDigit();
            if (dgt == null)
                return;

            var prevDiscount = line.DiscountUnitPrice;
            // Spreads the entered amount over the quantity to give a per-unit price, for example
            // 9.00 on quantity 3 gives 3.00.
            double prc = Math.Round(dgt.Value / line.Quantity, 2);

            if (dgt != null)
            {
                // A Kit line takes the value as its new unit price and no discount is applied.
                if (line._sellType == SellType.Kit)
                {
                    // Non decurto se richiedo articolo di tipo "Kit"!
                    line.UnitPrice = prc;
                }
                else
                {
                    // Example: unit price 10 with 15 gives 8.50. Authorization is asked for when
                    // the user lacks ManageDiscount or the percent exceeds MaxDiscountOperator; a
                    // null maximum means no limit. Once authorized, 0 clears the discount, values
                    // below 100 set it, and 100 or more leaves it unchanged.
                    if (_funcPerc)
                    {
                        double discountedPrice = line.UnitPrice * (1 - dgt.Value / 100);
                        bool authorized = true;
                        if (!GlobalPropertyCash.Instance().CashUser.HasCashPermission(CashPriviledge.ManageDiscount)
                           || (GlobalPropertyCash.Instance().CashUser.MaxDiscountOperator ?? double.MaxValue) < (100 * (line.UnitPrice - discountedPrice) / line.UnitPrice))
                        {
                            if (!SymeLor.Utility.UtilityModules.CashPermissionAuth(CashPriviledge.ManageDiscount))
                            {
                                var msg = new PopUp(TypePopUp.AutoClose, Labels.NotAuth, this);
                                msg.ShowEx();
                                authorized = false;
                            }
                        }
                        if (authorized)
                        {
                            if (dgt == 0)
                                line.DiscountUnitPrice = null;
                            else if (dgt < 100)
                                line.DiscountUnitPrice = Math.Round(discountedPrice, 2);
                        }
                    }
                    else
                    {
                        // Entering 0 or the line's full list amount clears the discount, and this
                        // needs the ManageReturnedDoc permission.
                        if (dgt == 0 || dgt == Math.Round(line.UnitPrice * line.Quantity, 2))
                        {
                            if (SymeLor.Utility.UtilityModules.CashPermissionAuth(CashPriviledge.ManageReturnedDoc))
                            {
                                line.DiscountUnitPrice = null;//REMOVE DICOUNT ON ZERO
                            }
                            else
                            {
                                var msg = new PopUp(TypePopUp.AutoClose, Labels.NotAuth, this);
                                msg.ShowEx();
                            }
                        }
                        else if (line.UnitPrice * line.Quantity > dgt)//to ADD DISCOUNT 
                        {
                            // Entering less than the list amount becomes a per-unit discounted
                            // price; for example unit 5, quantity 2, entered 8 gives 4.00. A
                            // refused authorization leaves the line unchanged and shows no
                            // message.
                            if (SymeLor.Utility.UtilityModules.CashPermissionAuth(CashPriviledge.ManageDiscount))
                            {
                                line.DiscountUnitPrice = prc;//ADD DISCOUNT 
                            }
                        }
                        else if (line.UnitPrice * line.Quantity < dgt)//ADD EXPENSE  
                        {
                            // Entering more than the list amount raises the unit price instead and
                            // drops any discount; for example unit 5, quantity 2, entered 12 gives
                            // UnitPrice 6. This requires ManageReturnedDoc.
                            if (SymeLor.Utility.UtilityModules.CashPermissionAuth(CashPriviledge.ManageReturnedDoc))
                            {
                                line.UnitPrice = Math.Abs(prc);
                                line.DiscountUnitPrice = null; 
                            }
                        }
                    }
                }

                // If the resulting discount percent exceeds the price group's maximum, the
                // discounted price goes back to its value before this edit. A unit price changed
                // above is not restored.
                if (line._priceDiscountPerc > _currentPriceGroup.MaxDiscountPercent)
                {
                    var msg = new PopUp(TypePopUp.AutoClose, Labels.CantApplyDiscountIsTooHigh, this);
                    msg.ShowEx();
                    line.DiscountUnitPrice = prevDiscount;
                }

                // A negative discounted price is clamped to 0.01.
                if (line.DiscountUnitPrice < 0)
                {
                    line.DiscountUnitPrice = 0.01;
                }
                // Line totals are recomputed as in the quantity edit, so the saved line matches
                // the new prices.
                line.TotalLineVat = Math.Round(line.Quantity * line._price, 2);
                line.TotalLineNoVat = Math.Round(line.TotalLineVat / (1 + line.VatValue), 2);
                line.TotalDiscount = Math.Round(line.UnitPrice * line.Quantity - line.TotalLineVat, 2);

                line.DataChanged();

                saveDocumentLine(line);
            }
            showBillLines();
            updateTotal(true, true);
        }

        /// <summary>
        /// Re-prices a line when its price group is not the active one (the customer group if any,
        /// otherwise the current group) or when the bill has a fidelity code. stopEditTicket is
        /// checked only just before a field actually changes, so lines that need no change are
        /// never blocked. updTotal decides whether totals are recomputed afterwards.
        /// </summary>
        private void changeItemPrice(DocumentLinesModel line, bool updTotal = false)
        {
            if(line.ReturnedOfLineID != null)
            {
                var msg = new PopUp(TypePopUp.AutoClose,
                    Labels.CantEditPriceForReturnedLineFromTicket, this);
                msg.ShowEx();
                return;
            }

            // Lines with no item, or with item ID 0, are left alone.
            if (line.ItemId == null || line.ItemId == 0) return;

            // && binds tighter than ||, so the fidelity-code test alone is enough to re-price the
            // line.
            if (_custPriceGroup != null && line.PriceGroupID != _custPriceGroup.ID
                || (_custPriceGroup == null && line.PriceGroupID != _currentPriceGroup.ID)
                 || !_currBill.FidelityCode.IsNullOrEmpties()
                )
            {
                var item = Queries.GetItemForSell(null, line.ItemId.Value, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);

                if (item.SellType != SellType.Kit
                    && item.SellType != SellType.Film)
                {   //if sell promo last call
                    // If the line's current discount matches a last-call promotion price, that
                    // price caps the item's PricePromo so re-pricing does not lose it.
                    var lastCallPrice = getLastCallPriceOfLine(line);
                    if (lastCallPrice != null)
                    {
                        if (item.PricePromo == null || item.PricePromo > lastCallPrice) item.PricePromo = lastCallPrice;
                    }
                    (var unitPrice, var prcDisc, var appliedCardDiscount) = calcRowPrice(item);
                    // A calculated unit price of zero or less leaves the line untouched, including
                    // its PriceGroupID.
                    if (unitPrice > 0)
                    {
                        if (line.UnitPrice != unitPrice)
                        {
                            if (stopEditTicket(false)) return;
                            line.UnitPrice = unitPrice;
                        }

                        // For items with a buy/take offer (take above buy), take-buy promotions or
                        // trigger promotions, the existing discount on the line is kept.
                        if (!(item.Buy > 0 && item.Take > item.Buy)
                            && !item.SellPromoTakeBuyModel.Any()
                            && !item.SellPromoTriggerModel.Any()
                            )
                        {
                            if (line.DiscountUnitPrice != prcDisc)
                            {
                                if (stopEditTicket(false)) return;
                                line.DiscountUnitPrice = prcDisc;
                            }
                        }
                        // Stamping the active group means a later call with the same group and no
                        // fidelity code skips this line.
                        line.PriceGroupID = _custPriceGroup == null ? _currentPriceGroup.ID : _custPriceGroup.ID;

                        line = updateRowTotal(line);
                        line.DataChanged();
                        saveDocumentLine(line);
                    }

                }
                else if (item != null && item.SellType == SellType.Film && custCardDiscountPercent > 0)
                {
                    (var unitPrice, var prcDisc, var appliedCardDiscount) = calcRowPrice(item);
                    // A Film line only gets a card discount, and only when its quantity is
                    // positive, it has no discount yet and it still carries the calculated unit
                    // price.
                    if (appliedCardDiscount && line.Quantity > 0)
                    {
                        if (line.DiscountUnitPrice == null && line.UnitPrice == unitPrice)
                        {
                            if (stopEditTicket(false)) return;
                            line.DiscountUnitPrice = prcDisc;
                            line.PriceGroupID = _custPriceGroup.ID;
                            line = updateRowTotal(line);
                            line.DataChanged();
                            saveDocumentLine(line);
                        }
                    }
                }

                showBillLines();
                if (updTotal)
                {
                    updateTotal(true, true);
                }
            }
        }
        /// <summary>
        /// Returns the last-call promotion price for the line's item that matches its discounted
        /// price within 0.0005, or null. It also returns null when the line has no item or its
        /// discount is null or not positive.
        /// </summary>
        private double? getLastCallPriceOfLine(DocumentLinesModel line)
        {
            double? price;
            if (line.DiscountUnitPrice == null || line.DiscountUnitPrice <= 0 
                || line.ItemId == null)
            { return null; }

            price = line.DiscountUnitPrice.Value;
            var itemID = line.ItemId.Value;
            using (var cash = new SymeLorEntities(true, 60))
            {
                // Every last-call price for the item is loaded and compared in memory with the
                // tolerance below, rather than with an exact equality in the query.
                double[] prices = cash.SellPromoLastCall.Where(w => w.ID_Item == itemID).Select(s => s.PriceDiscount).ToArray();
                foreach (double prc in prices)
                {
                    if (Math.Abs(prc - price.Value) < 0.0005)
                    {
                        return prc;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sums all lines into _currBill. Sold lines add their totals and ExtraPoint. Returned
        /// lines add their totals as stored, subtract ExtraPoint and feed TotalDiscountReturn with
        /// the negated line total. Any other line type throws; the catch logs it, and the bill
        /// keeps its previous totals because they are assigned only after the loop.
        /// </summary>
        private void updateTotal(bool resetPayment = false, bool updatePaymentDisplay = true, bool resetDiscount = true)
        {
            try
            {
                HasSubTotal = false;
                double oldTotal = _currBill.Total;
                if (resetPayment) resetPaymentsAndDiscount(resetDiscount);

                var rows = _currBill.DocLinesModel;
                int point = 0;
                double tmpTotal = 0;
                double tmpTotalNoVat = 0;
                double tmpTotalDiscountReturn = 0;
                double tmpTotalDiscount = 0;
                int tmpRow = 0;
                int tmpTotItms = 0;
                foreach (var row in rows)
                {
                    // Weighed lines count as one item each, while others add their quantity
                    // truncated, so 2.7 adds 2 and a returned -3 subtracts 3.
                    var umType = row.UM.GetAttribute<UMsDescriptorAttribute>();
                    int qInc = 1;

                    if (row.DocLineType == DocumentLineType.SellLine)
                    {
                        if (row.DiscountUnitPrice != null)
                        {
                            // The row discount is the list-minus-discounted difference times the
                            // quantity, rounded at every step of the running sum.
                            tmpTotalDiscount = Math.Round(tmpTotalDiscount + (row.UnitPrice - row.DiscountUnitPrice.Value)
                                * row.Quantity, 2);
                        }

                        tmpTotalNoVat += row.TotalLineNoVat;
                        tmpTotal += row.TotalLineVat;
                        point += row.ExtraPoint;
                    }
                    else if (row.DocLineType == DocumentLineType.ReturnedLine)
                    {
                        if (row.DiscountUnitPrice != null)
                        {
                            tmpTotalDiscount = Math.Round(tmpTotalDiscount + (row.UnitPrice - row.DiscountUnitPrice.Value)
                                * row.Quantity, 2);
                        }
                        tmpTotalNoVat += row.TotalLineNoVat;
                        tmpTotal += row.TotalLineVat;
                        point -= row.ExtraPoint;

                        tmpTotalDiscountReturn += -row.TotalLineVat;
                    }
                    else
                    {
                        throw new Exception($" Document line type unmanaged {row.DocLineType}");
                    }

                    if (umType.IsBalanceWeight) { tmpTotItms += qInc; }
                    else { tmpTotItms += qInc * (int)row.Quantity; }
                    ++tmpRow;
                }
                if (_currBill.TotalDiscountHeader != 0)
                {
                    // Average VAT rate weighted by line value, used to take the VAT out of the
                    // header discount. It divides by the sum of the lines worked out above.
                    var prc = (_currBill.DocLinesModel.Sum(s => s.TotalLineVat * s.VatValue)
                        / tmpTotal);
                    // Example: lines of 12.20 at 0.22 and 10.40 at 0.04 give a weighted rate of
                    // 3.10 / 22.60 = 0.137, so a header discount of 5 cuts TotalNoVat by about
                    // 4.40 and Total by 5.
                    tmpTotalNoVat -= _currBill.TotalDiscountHeader / (1 + prc);
                    tmpTotal -= _currBill.TotalDiscountHeader;
                }

                tmpTotal = Math.Round(tmpTotal, 2);
                tmpTotalNoVat = Math.Round(tmpTotalNoVat, 2);

                _currBill.TotalNoVat = tmpTotalNoVat;
                _currBill.Total = tmpTotal;

                if (_currentCashForPoint > 0)
                {
                    // One point per whole block of _currentCashForPoint, which may be a
                    // fraction: total 47.80 with 10 per point gives 4 points, with 0.5 gives 95.
                    point += (int)(tmpTotal / _currentCashForPoint);
                }
                _currBill.TotalDiscountReturn = tmpTotalDiscountReturn;
                _currBill.TotalDiscountRow = tmpTotalDiscount;
                // The total discount combines the row discounts with the header discount.
                _currBill.TotalDiscount = Math.Round(tmpTotalDiscount + _currBill.TotalDiscountHeader, 2);
                _currBill.TotalRow = tmpRow;
                _currBill.TotalPoint = point;
                _currBill.TotalItems = tmpTotItms;

                // Clears the digit input so the next entry starts empty.
                _txtNumDigit.Text = null;

                // When the display is refreshed, the header is not written here. Otherwise it is
                // persisted through updateDocumentHeader.
                if (updatePaymentDisplay)
                {
                    setTotalItemsAndTotalToPaidWithTickets();
                    _lblTotal.Content = tmpTotal.ToString("0.00 €");
                    _lblTotalDiscount.Content = _currBill.TotalDiscountRow.ToString("0.00 €");
                    updatePoints();
                    updateSunkenAndRest();
                    notifyCustomerDisplay();
                }
                else
                {
                    updateDocumentHeader();
                }

                // When valueTriggerToCheck, told whether the total dropped, returns true, totals
                // are recomputed with resetDiscount forced on. This repeats until it returns
                // false.
                if (valueTriggerToCheck(_currBill.Total < oldTotal))//UPD PROMO TO TOTAL DECREASING
                {
                    updateTotal(resetPayment, updatePaymentDisplay, true);
                }

                // Percent mode lasts only until the next total update, so later values are read as
                // amounts again.
                _funcPerc = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Rounds the bill total to a multiple of _round when _round is above 0.01 and the total
        /// exceeds it. The adjustment is stored in Quotation, and TotalNoVat is reduced by it less
        /// the weighted VAT.
        /// </summary>
        private void roundTotal()
        {
            double q = 0;

            if (_round > 0.01 && _currBill.Total > _round)
            {
                // The remainder is taken in decimal so that, for example, 10.07 % 0.10 gives
                // exactly 0.07.
                double t = (double)Math.Round((decimal)_currBill.Total % (decimal)_round, 2);

                if (t > 0)
                {
                    // Devo arrotondare per eccesso!!
                    if (Math.Round(_round / 2, 2, MidpointRounding.ToEven) + 0.01 > t)
                        q = t;
                    else
                        // Devo arrotondare per difetto!!
                        q = -Math.Round(_round - t, 2, MidpointRounding.ToEven);

                    // With _round 0.10 the threshold is 0.06. At 10.04, t = 0.04 gives q = 0.04
                    // and a total of 10.00. At 10.07, t = 0.07 gives q = -0.03 and a total of
                    // 10.10.
                    q = Math.Round(q, 2);
                    var prc = (_currBill.DocLinesModel.Sum(s => s.TotalLineVat * s.VatValue)
                        / _currBill.Total);
                    // The no-VAT total is reduced by q plus the previous Quotation, divided by one
                    // plus the line-weighted VAT rate.
                    _currBill.TotalNoVat -= ((q + (_currBill.Quotation ?? 0)) / (1 + prc));
                    _currBill.TotalNoVat = Math.Round(_currBill.TotalNoVat, 2);

                    _currBill.Total -= q;
                }

                // Quotation becomes 0 when the remainder is 0. It is left unchanged when rounding
                // does not apply at all.
                _currBill.Quotation = q;
            }
        }

        /// <summary>
        /// Amount that can be paid with tickets: the VAT-inclusive total of lines whose department
        /// has EnabledTicket. Discounted lines count only where EnabledTicketDiscount is set, and
        /// lines without a matching department are excluded. With no departments loaded, the whole
        /// bill total is returned.
        /// </summary>
        private double getTotalForTicket()
        {
            double tot = 0;
            if (_departments==null)
            {
                return _currBill.Total;
            }
            foreach (var line in _currBill.DocLinesModel)
            {
                var dep = _departments.Where(w => w.ID == line.ItemDepartmentId).FirstOrDefault();
                if (dep != null && dep.EnabledTicket)
                {
                    if (line.TotalDiscount > 0)//sconto sull'articolo
                    {
                        if (dep.EnabledTicketDiscount) tot += line.TotalLineVat;
                    }
                    else tot += line.TotalLineVat;
                }
            }
            // Capped at TotalToPaid when it is set: eligible 30 with TotalToPaid 25 gives 25.
            return Math.Round(tot >= (_currBill.TotalToPaid ?? tot) ? (_currBill.TotalToPaid ?? tot) : tot, 2);
        }

        /// <summary>
        /// Writes the bill's totals, payments and ticket data onto its Documents row in one update,
        /// and only while that row is not closed. A closed document is left untouched.
        /// </summary>
        private void updateDocumentHeader()
        {
            using (var cash = new SymeLorEntities(true, 60))
            {
                long? custID = _currBill.Customer != null && _currBill.Customer.ID != 0 ? (long?)_currBill.Customer.ID : null;
                // A customer missing from the database is reported and written as null.
                // _currBill.Customer itself is not changed.
                if (custID != null && !cash.Customers.Where(w => w.ID == custID).Any())
                {
                    var log = new PopUp(TypePopUp.AutoClose, Labels.CustomerNotFoundUpdateCash, null);
                    log.ShowEx();
                    custID = null;
                }
                cash.Documents.Where(w => w.ID == _currBill.ID && w.Closed == false)
                    .UpdateFromQuery(u => new Documents
                        {
                            Total = _currBill.Total
                            ,
                            TotalNoVat = _currBill.TotalNoVat
                            ,
                            TotalRow = _currBill.TotalRow
                            ,
                            CustomerId = custID
                            ,
                            TotalPoint = _currBill.TotalPoint
                            ,
                            TotalDiscount = _currBill.TotalDiscount
                            ,
                            TotalDiscountRow = _currBill.TotalDiscountRow
                            ,
                            TotalDiscountHeader = _currBill.TotalDiscountHeader
                            ,
                            PaymentCash = _currBill.PaymentCash
                            ,
                            PaymentCoupon = _currBill.PaymentCoupon
                            ,
                            PaymentFidelity = _currBill.PaymentFidelity
                            ,
                            PaymentPos = _currBill.PaymentPos
                            ,
                            PaymentTicket = _currBill.PaymentTicket
                            ,
                            PaymentTicketCollected = _currBill.PaymentTicketCollected
                            ,
                            Credits = _currBill.Credits
                            ,
                            Quotations = _currBill.Quotation
                            ,
                            Reverted = _currBill.Reverted
                            ,
                            TotalToPaid = _currBill.TotalToPaid
                            ,
                            TotalItems = _currBill.TotalItems
                            ,
                            CashIn = _currBill.CashIn
                            ,
                            CashOut = _currBill.CashOut
                            ,
                            IsVoid = _currBill.IsVoid
                            ,
                            FidelityCard = _currBill.FidelityCode
                            ,
                            TicketSingleValue = _currBill.TicketSingleValue
                            ,
                            TicketsNumber = _currBill.TicketsNumber
                            ,
                            TicketsTypeID = _currBill.TicketsTypeID
                            ,
                            Info = _currBill.Info
                            ,
                            Coupons = _currBill.Coupons
                        });
            }
        }
        #endregion
    }
}
