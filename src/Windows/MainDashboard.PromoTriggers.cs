/*
 * Re-prices promotion rewards on the current bill after its lines change. Both checks follow one
 * pattern: a line is taken out of _currBill.DocLinesModel and removed through removeDocumentLine,
 * and the item is fetched again with Queries.GetItemForSell using the current price groups. Its
 * quantity is then added back through addItemBase in pieces from unitPiece, and each resulting
 * line is passed through saveDocumentLine and appended to the bill. itemTriggerToCheck works from
 * item quantities, comparing the rewards the trigger item earns with the reward units already
 * discounted. valueTriggerToCheck does the same against the bill total using the thresholds in
 * _itemTriggedValue, stops at the first item whose discount changes, and otherwise refreshes the
 * displayed lines.
 */
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using SymeLor.Db;
using StandardHelper.ExceptionH;
using StandardHelper.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using VisualApplicationFramework;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// The size of the <paramref name="piece"/>-th piece (from 1) when a quantity is re-added
        /// one unit at a time: a whole unit, or the fractional rest for the last piece.
        /// </summary>
        private static double unitPiece(double quantity, int piece)
        {
            // Example: for a quantity of 2.5, pieces 1, 2 and 3 give min(1, 2.5) = 1, min(1, 1.5)
            // = 1 and 0.5. Rounding to three places keeps floating-point noise from the
            // subtraction out of the last piece, so 2.3 gives 0.3 rather than 0.29999… A piece
            // beyond the quantity would come out as zero or negative, so callers stop the loop at
            // the last piece.
            return Math.Min(1d, Math.Round(quantity - piece + 1, 3));
        }

        /// <summary>
        /// Re-prices the bill for the quantity-based triggers that involve itemCashModel. It
        /// returns true when the item has pair triggers or the trigger query reports triggers, even
        /// if no line was rebuilt. selectedVariant and isExternalWeight are passed unchanged to
        /// every addItemBase call.
        /// </summary>
        private bool itemTriggerToCheck(ItemCashModel itemCashModel, ItemVariantSelectedModel selectedVariant, bool isExternalWeight)
        {
            bool triggerChecked = false;
            SellPromoTriggerModel[] triggers;

            // Pair triggers come with the item model itself. Only those whose reward item is also
            // the trigger item lead to work here; the others only make the result true.
            if (itemCashModel.PairTriggerModel.Any())
            {
                triggerChecked = true;
                foreach (SellPromoTriggerModel ptm in itemCashModel.PairTriggerModel)
                {
                    // A trigger whose item triggers itself is handled here by re-adding every sale
                    // line of that item; return lines stay as they are. This lets the promotion be
                    // applied again to the whole quantity.
                    if (ptm.ItemId == ptm.TriggerItemId)
                    {
                        // ToArray takes a snapshot, so the loop can remove and add lines of the
                        // same item without changing the sequence it walks. Lines added inside the
                        // loop are not visited again.
                        foreach (DocumentLinesModel line in _currBill.DocLinesModel.Where(w => w.ItemId == ptm.ItemId && w.Quantity > 0d).ToArray())
                        {
                            _currBill.DocLinesModel.Remove(line);
                            removeDocumentLine(line);
                            // The item is read again with the current price group, customer price
                            // group and specific price groups, so the re-added units get their
                            // prices from this lookup.
                            ItemCashModel item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                            // The loop runs once per started unit: for 3 it runs 1 to 3, and for
                            // 2.5 it also runs 1 to 3 with a last piece of 0.5. For 0.5 it runs
                            // once with a piece of 0.5.
                            for (int quantity = 1; quantity < line.Quantity + 1; quantity++)
                            {
                                foreach (DocumentLinesModel newLine in addItemBase(unitPiece(line.Quantity, quantity), item, selectedVariant, item.ItemCode, null, null, false, quantity >= line.Quantity, isExternalWeight, 0d, null))
                                {
                                    _currBill.DocLinesModel.Add(saveDocumentLine(newLine));
                                    newLine.DataChanged();
                                }
                            }
                        }
                    }
                }
            }

            // GetItemTriggerForCheck reports through its return value whether triggers exist for
            // this item and hands them back in triggers. A true result marks the item as checked
            // even if no trigger passes the filter below.
            if (Queries.GetItemTriggerForCheck(itemCashModel.ID, out triggers))
            {
                triggerChecked = true;
                foreach (SellPromoTriggerModel trigger in triggers)
                {
                    // Triggers without a positive required quantity or without a trigger item are
                    // skipped. The positive check also keeps the integer division below from
                    // dividing by zero.
                    if (trigger.TriggerQuantity > 0 && trigger.TriggerItemId > 0)
                    {
                        // Sums every line of the trigger item, so returned lines with negative
                        // quantities lower the count. With no such line, FirstOrDefault yields 0.
                        int triggerQuantity = _currBill.DocLinesModel
                            .Where(w => w.ItemId == trigger.TriggerItemId)
                            .GroupBy(g => g.ItemId)
                            .Select(s => s.Sum(mm => mm.Quantity))
                            .FirstOrDefault().ToInt();
                        // Reward units already discounted. A null DiscountUnitPrice compares false
                        // against 0, so such lines are not counted here.
                        int discountedQuantity = _currBill.DocLinesModel
                            .Where(w => w.ItemId == trigger.ItemId && w.DiscountUnitPrice > 0d)
                            .GroupBy(g => g.ItemId)
                            .Select(s => s.Sum(mm => mm.Quantity))
                            .FirstOrDefault().ToInt();
                        // Reward units at full price, meaning the discount is either zero or
                        // missing.
                        int fullPriceQuantity = _currBill.DocLinesModel
                            .Where(w => w.ItemId == trigger.ItemId && (w.DiscountUnitPrice == 0d || !w.DiscountUnitPrice.HasValue))
                            .GroupBy(g => g.ItemId)
                            .Select(s => s.Sum(mm => mm.Quantity))
                            .FirstOrDefault().ToInt();

                        // Integer division: 5 trigger units with a TriggerQuantity of 2 earn 2
                        // rewards, and the fifth unit earns nothing.
                        int rewardsDue = triggerQuantity / trigger.TriggerQuantity;
                        // More rewards are earned than given, and there are full-price units to
                        // convert, so the full-price reward lines are rebuilt to let addItemBase
                        // discount the missing units. Example: 2 due, 1 discounted and 3 at full
                        // price leads to a rebuild of those 3 units.
                        if (rewardsDue > discountedQuantity && fullPriceQuantity > 0)
                        {
                            foreach (DocumentLinesModel line in _currBill.DocLinesModel.Where(w => w.ItemId == trigger.ItemId && w.Quantity > 0d && (w.DiscountUnitPrice == 0d || !w.DiscountUnitPrice.HasValue)).ToArray())
                            {
                                _currBill.DocLinesModel.Remove(line);
                                removeDocumentLine(line);
                                ItemCashModel item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                                // Each line is re-added one unit at a time so that pricing runs
                                // per unit and can discount some units but not others; a fractional
                                // rest goes in last. The eighth argument is true only for the last
                                // piece of the line.
                                for (int quantity = 1; quantity < line.Quantity + 1; quantity++)
                                {
                                    foreach (DocumentLinesModel newLine in addItemBase(unitPiece(line.Quantity, quantity), item, selectedVariant, item.ItemCode, null, null, false, quantity >= line.Quantity, isExternalWeight, 0d, null))
                                    {
                                        _currBill.DocLinesModel.Add(saveDocumentLine(newLine));
                                        newLine.DataChanged();
                                    }
                                }
                            }
                        }
                        else if (rewardsDue < discountedQuantity)
                        {
                            foreach (DocumentLinesModel line in _currBill.DocLinesModel.Where(w => w.ItemId == trigger.ItemId && w.Quantity > 0d && w.DiscountUnitPrice > 0d).ToArray())
                            {
                                _currBill.DocLinesModel.Remove(line);
                                removeDocumentLine(line);
                                ItemCashModel item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                                // Same per-unit rebuild as above, this time applied to the
                                // discounted lines.
                                for (int quantity = 1; quantity < line.Quantity + 1; quantity++)
                                {
                                    foreach (DocumentLinesModel newLine in addItemBase(unitPiece(line.Quantity, quantity), item, selectedVariant, item.ItemCode, null, null, false, quantity >= line.Quantity, isExternalWeight, 0d, null))
                                    {
                                        _currBill.DocLinesModel.Add(saveDocumentLine(newLine));
                                        newLine.DataChanged();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return triggerChecked;
        }

        /// <summary>
        /// Rebalances rewards that depend on the bill total. When decreaseTotal is true, it removes
        /// excess discounted units; otherwise it converts full-price units into rewards. Returns
        /// true only if a rebuilt line's discount changed.
        /// </summary>
        private bool valueTriggerToCheck(bool decreaseTotal)
        {
            try
            {
                // _itemTriggedValue maps an item id to the bill total that earns one discounted
                // unit of it. With no entries, nothing is checked and no refresh happens.
                if (_itemTriggedValue != null && _itemTriggedValue.Any())
                {
                    if (decreaseTotal)
                    {
                        // Rows without an item id, return rows and undiscounted rows are left out.
                        var discountedRows = _currBill.DocLinesModel
                            .Where(w => w.ItemId.HasValue && w.Quantity > 0d && w.DiscountUnitPrice > 0d)
                            .Select(s => new { ItemID = s.ItemId.Value, Row = s })
                            .ToArray();
                        // Only one discounted line per item is kept: the dictionary holds the
                        // first row found for each item id, and later rows of the same item are
                        // skipped.
                        Dictionary<long, DocumentLinesModel> discountedLines = new Dictionary<long, DocumentLinesModel>();
                        foreach (var row in discountedRows)
                        {
                            if (!discountedLines.ContainsKey(row.ItemID))
                                discountedLines.Add(row.ItemID, row.Row);
                        }

                        // Only items that are both discounted on the bill and have a value trigger
                        // are checked. ToList fixes the key set before any lines change.
                        foreach (long itemToCheck in discountedLines.Keys.Intersect(_itemTriggedValue.Keys).ToList())
                        {
                            double triggerValue;
                            DocumentLinesModel line;
                            if (_itemTriggedValue.TryGetValue(itemToCheck, out triggerValue) && discountedLines.TryGetValue(itemToCheck, out line))
                            {
                                double total = _currBill.Total;
                                int discountedQuantity = _currBill.DocLinesModel
                                    .Where(w => w.ItemId == itemToCheck && w.DiscountUnitPrice > 0d)
                                    .GroupBy(g => g.ItemId)
                                    .Select(s => s.Sum(mm => mm.Quantity))
                                    .FirstOrDefault().ToInt();

                                // Example: a total of 95 with a threshold of 50 allows 1
                                // discounted unit. With 2 discounted units, the first discounted
                                // line of the item is rebuilt.
                                if ((int)Math.Truncate(total / triggerValue) < discountedQuantity)
                                {
                                    _currBill.DocLinesModel.Remove(line);
                                    removeDocumentLine(line);
                                    ItemCashModel item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                                    bool changed = false;
                                    for (int quantity = 1; quantity < line.Quantity + 1; quantity++)
                                    {
                                        // The variant is taken from the removed line for each
                                        // piece, so the re-added units keep it. On this path the
                                        // last-piece flag is always true and external weight is
                                        // always false.
                                        ItemVariantSelectedModel variant = new ItemVariantSelectedModel(line);
                                        foreach (DocumentLinesModel newLine in addItemBase(unitPiece(line.Quantity, quantity), item, variant, item.ItemCode, null, null, false, true, false, 0d, null))
                                        {
                                            _currBill.DocLinesModel.Add(saveDocumentLine(newLine));
                                            // Compares the nullable discounts, so a change from a
                                            // value to null also counts as a change.
                                            changed |= newLine.DiscountUnitPrice != line.DiscountUnitPrice;
                                            newLine.DataChanged();
                                        }
                                    }
                                    // Returns after rebuilding the first item whose discount
                                    // really changed. Further items are checked only by a later
                                    // call, and the refresh below is not reached on this path.
                                    if (changed)
                                        return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Full price here means DiscountUnitPrice is null. A line whose discount
                        // is 0 is not picked, unlike in itemTriggerToCheck.
                        var fullPriceRows = _currBill.DocLinesModel
                            .Where(w => w.ItemId.HasValue && w.Quantity > 0d && !w.DiscountUnitPrice.HasValue)
                            .Select(s => new { ItemID = s.ItemId.Value, Row = s })
                            .ToArray();
                        Dictionary<long, DocumentLinesModel> fullPriceLines = new Dictionary<long, DocumentLinesModel>();
                        foreach (var row in fullPriceRows)
                        {
                            if (!fullPriceLines.ContainsKey(row.ItemID))
                                fullPriceLines.Add(row.ItemID, row.Row);
                        }

                        foreach (long itemToCheck in fullPriceLines.Keys.Intersect(_itemTriggedValue.Keys).ToList())
                        {
                            double triggerValue;
                            DocumentLinesModel line;
                            // The total minus one unit of the item must still reach the threshold,
                            // so the reward unit does not count toward its own trigger. Example: a
                            // total of 120, a unit price of 20 and a threshold of 100 give 100 >=
                            // 100, which passes.
                            if (_itemTriggedValue.TryGetValue(itemToCheck, out triggerValue) && fullPriceLines.TryGetValue(itemToCheck, out line) && _currBill.Total - line.UnitPrice >= triggerValue)
                            {
                                double total = _currBill.Total;
                                int discountedQuantity = _currBill.DocLinesModel
                                    .Where(w => w.ItemId == itemToCheck && w.Quantity > 0d && w.DiscountUnitPrice > 0d)
                                    .GroupBy(g => g.ItemId)
                                    .Select(s => s.Sum(mm => mm.Quantity))
                                    .FirstOrDefault().ToInt();

                                // Continuing the example: truncate(120 / 100) is 1, so with no
                                // discounted unit yet, the first full-price line is rebuilt and
                                // one unit can be discounted.
                                if ((int)Math.Truncate(total / triggerValue) > discountedQuantity)
                                {
                                    _currBill.DocLinesModel.Remove(line);
                                    removeDocumentLine(line);
                                    ItemCashModel item = Queries.GetItemForSell(null, line.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
                                    bool changed = false;
                                    for (int quantity = 1; quantity < line.Quantity + 1; quantity++)
                                    {
                                        ItemVariantSelectedModel variant = new ItemVariantSelectedModel(line);
                                        foreach (DocumentLinesModel newLine in addItemBase(unitPiece(line.Quantity, quantity), item, variant, item.ItemCode, null, null, false, true, false, 0d, null))
                                        {
                                            _currBill.DocLinesModel.Add(saveDocumentLine(newLine));
                                            changed |= newLine.DiscountUnitPrice != line.DiscountUnitPrice;
                                            newLine.DataChanged();
                                        }
                                    }
                                    if (changed)
                                        return true;
                                }
                            }
                        }
                    }

                    // Reached when no rebuilt line changed its discount, including when nothing
                    // matched. The bill lines are then redrawn and scrolled to the end.
                    showBillLines(false);
                    scrollToBottomTicket();
                }
            }
            catch (Exception ex)
            {
                // Any failure during a rebuild is logged and the method returns false. Lines
                // changed before the exception stay as they are.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
            }
            return false;
        }
    }
}
