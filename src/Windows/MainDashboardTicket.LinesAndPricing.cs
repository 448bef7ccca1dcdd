/*
 * Manages the lines of the open receipt and their prices. It finds a matching existing line, plays
 * feedback sounds, writes to the on-screen labels and the device display, and computes line
 * totals. Prices are resolved from the customer price group, a specific price group or the default
 * price, then a promo or a cascading loyalty-card discount is applied. The customer and fidelity
 * setters first assign _custPriceGroup and then call changeItemPrice on every line and
 * updateTotal. That order matters because custCardDiscountPercent and custPriceGroupIdForPrices
 * are both read from _custPriceGroup. Database writes each open their own short-lived
 * SymeLorEntities context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using VisualApplicationFramework;
using Common;
using Common.Model;
using Common.Helper;
using DbCashManager;
using CashRt;
using Common.GlobalProperties;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;
using CR_ClientManagerService;
using CynerenLabels._Labels;
using StandardHelper.Models;
using ServiceStack.Text;
using static Common.GlobalProperties.GlobalPropertyCash;
using Common.Service.ServiceModel.Customers;
using ServiceStack;
using SymeLor.Classes.CashControl;
using System.Windows.Interop;
using System.Windows.Threading;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Listino del cliente associato al documento (null se nessun cliente).
        /// Usato per applicare uno sconto cascata sullo scontrino in base alla percentuale
        /// configurata su PriceGroups.CardDiscountPercent.
        /// </summary>
        private PriceGroupsModel _custPriceGroup;

        /// <summary>
        /// Returns the first line with the same item, the same variants (null counts as 0, so null
        /// and 0 match), the same quantity sign and the same _price. Example: currLine with
        /// quantity 2 and price 1.50 matches an existing line with quantity 1 and price 1.50. A
        /// zero quantity is neither positive nor negative, so it never matches. The sell-type test
        /// is made on currLine, so a current line that is not SellType.Normal never finds a match.
        /// </summary>
        private bool isSimilarRow(DocumentLinesModel currLine, out DocumentLinesModel similarRow)
        {
            similarRow = null;

            // When the input is missing, the error is logged and false is returned with similarRow
            // left null.
            if (currLine == null || _currBill?.DocLinesModel == null)
            {
                Logger.Error($"isSimilarRow: dati non pronti (currLine null: {currLine == null}, _currBill null: {_currBill == null}, DocLinesModel null: {_currBill?.DocLinesModel == null})", (int)LogCodes.ExceptionRaised, nameof(isSimilarRow));
                return false;
            }

            similarRow = _currBill.DocLinesModel.Where(w => w != null &&
                w.ItemId == currLine.ItemId &&
                (w.Variant1 ?? 0) == (currLine.Variant1 ?? 0) &&
                (w.Variant2 ?? 0) == (currLine.Variant2 ?? 0) &&
                ((currLine.Quantity > 0 && w.Quantity > 0) || (currLine.Quantity < 0 && w.Quantity < 0)) &&
                currLine._sellType == SellType.Normal &&
                w._price == currLine._price).FirstOrDefault();

            return similarRow != null;
        }

        /// <summary>
        /// Playback runs when always is true or when the PlayNAKSoundDisable setting reads true.
        /// Any exception is logged and swallowed, so a missing sound file never interrupts the
        /// sale.
        /// </summary>
        private void playNakSound(bool always = false)
        {
            try
            {
                if (always || GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.PlayNAKSoundDisable))
                {
                    // A sound still flagged as playing is stopped before the player is reopened on
                    // the new file.
                    if (_onPlay)
                        _soundPlayer.Stop();

                    var basePath = AppDomain.CurrentDomain.BaseDirectory;
                    // The path is resolved against the application base directory, not the current
                    // working directory.
                    var path = System.IO.Path.Combine(basePath, "Sounds/Nak.wav");

                    _soundPlayer.Open(new Uri(path));
                    _soundPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, "playNakSound");
            }
        }

        /// <summary>
        /// Same flow as playNakSound for Ack.wav, gated only by the PlayACKSoundDisable setting and
        /// with no override parameter.
        /// </summary>
        private void playAckSound()
        {
            try
            {
                if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.PlayACKSoundDisable))
                {
                    if (_onPlay)
                        _soundPlayer.Stop();

                    var basePath = AppDomain.CurrentDomain.BaseDirectory;
                    var path = System.IO.Path.Combine(basePath, "Sounds/Ack.wav");

                    _soundPlayer.Open(new Uri(path));
                    _soundPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, "playAckSound");
            }
        }

        /// <summary>
        /// Fills the four on-screen labels and, when a device is connected, sends two 20-character
        /// rows to the customer display. PadRight does not truncate, so a long description makes
        /// row1 longer than 20.
        /// </summary>
        private void updateDisplayFromRow(DocumentLinesModel line, string code)
        {
            var total = line._price;
            // A fractional quantity (weighed goods) shows the line total instead of the unit
            // price; 1.5 % 1 is 0.5 and -1.5 % 1 is -0.5, so the total is used.
            if (line.Quantity % 1 != 0)
                total = line.TotalLineVat;

            // Example: quantity 2, description MILK and unit price 1.2 give "2xMILK" padded to 20
            // and "1.20" right-aligned in 20.
            string row1 = $"{line.Quantity}x{line.Description}".PadRight(20, ' ');
            string row2 = total.ToString("0.00").PadLeft(20, ' ');

            _lblDisplayLeft.Content = "  " + line.Quantity + " x ";
            _lblDisplayRowMain.Content = line.Description;
            _lblDisplayRowSub.Content = code;
            _lblDisplayRight.Content = total.ToString("0.00") + " €  ";

            if (_cashRt != null)
                _cashRt.SendToDisplay("", "", row1, row2);
        }

        /// <summary>
        /// The value is right-aligned in 20 characters under the header row, and only the device
        /// display is updated.
        /// </summary>
        private void updateDisplayFromPayment(string header, string val)
        {
            if (_cashRt != null)
                _cashRt.SendToDisplay("", "", header, val.PadLeft(20, ' '));
        }

        /// <summary>
        /// Shows a price-check result for an item without adding a line. The promo price is used
        /// only when it is present and positive, otherwise DefaultPrice is used.
        /// </summary>
        private void updateDisplayFromItem(ItemCashModel item)
        {
            double price = 0;
            var priceTot = item.DefaultPrice;
            var pricePromo = item.PricePromo;

            if (pricePromo != null && pricePromo > 0)
                price = pricePromo.Value;
            else
                price = priceTot;

            string row1 = $"{item.Description}".PadRight(20, ' ');
            string row2 = price.ToString("0.00").PadLeft(20, ' ');

            _lblDisplayLeft.Content = $" ";
            _lblDisplayRowMain.Content = Labels.WatchPrice;
            _lblDisplayRowSub.Content = $"{item.Description}";
            // With a promo the right label shows the base price in parentheses before the promo,
            // for example "(2.00 €) 1.50 €".
            _lblDisplayRight.Content = pricePromo == null || pricePromo <= 0 ? $"{price:0.00} €  " : $"({priceTot:0.00} €) {price:0.00} €  ";

            if (_cashRt != null)
                _cashRt.SendToDisplay("", "", row1, row2);

            // Clears _funcReadCode after the price is shown.
            _funcReadCode = false;
        }

        /// <summary>
        /// Any change to a line total first resets payments and bill discount, so a changed line
        /// never leaves stale payments behind. The VAT-inclusive total is pluTotal when given,
        /// otherwise Quantity times _price. The net total divides by 1 + VatValue, so VatValue is a
        /// fraction. TotalDiscount is the gap from UnitPrice times Quantity.
        /// </summary>
        private DocumentLinesModel updateRowTotal(DocumentLinesModel dl, double? pluTotal = null)
        {
            resetPaymentsAndDiscount(true);
            // Example: quantity 3, _price 0.90, UnitPrice 1.00 and VatValue 0.22 give a total of
            // 2.70, a net of 2.70/1.22 = 2.2131 rounded to 2.21, and a discount of 3.00 − 2.70 =
            // 0.30. Math.Round with no mode rounds midpoints to even.
            dl.TotalLineVat = Math.Round(pluTotal != null ? pluTotal.Value : dl.Quantity * dl._price, 2);
            dl.TotalLineNoVat = Math.Round(dl.TotalLineVat / (1 + dl.VatValue), 2);
            dl.TotalDiscount = Math.Round((dl.UnitPrice * dl.Quantity) - dl.TotalLineVat, 2);

            return dl;
        }

        #region "-- Sconto Cartafedeltà (cascata su listino cliente) --"

        /// <summary>
        /// Percentuale di sconto aggiuntivo applicata al listino del cliente (0 se non definito).
        /// </summary>
        private double custCardDiscountPercent =>
            (_custPriceGroup?.CardDiscountPercent ?? 0) > 0 ? _custPriceGroup.CardDiscountPercent : 0;

        /// <summary>
        /// ID del listino cliente da passare alle query dei prezzi;
        /// null quando è attivo lo sconto cartafedeltà.
        /// </summary>
        private long? custPriceGroupIdForPrices =>
            custCardDiscountPercent > 0 ? null : _custPriceGroup?.ID;

        /// <summary>
        /// Prezzo cascata sulla riga dello scontrino: prezzo base scontato di
        /// <paramref name="percent"/>%, arrotondato a 2 decimali.
        /// </summary>
        internal static double? CardDiscountPrice(double price, double percent)
        {
            // No discount is returned for a non-positive price, or for a percent that is zero or
            // less or 100 or more.
            if (price <= 0 || percent <= 0 || percent >= 100) return null;
            // Midpoints round away from zero. Example: 1.05 at 5% is 0.9975, which rounds to 1.00,
            // and 2.50 at 10% is 2.25.
            var discounted = Math.Round(price * (1.0 - percent / 100.0), 2, MidpointRounding.AwayFromZero);
            // Null is returned when rounding leaves the price unchanged or at zero. Example: 0.01
            // at 10% is 0.009, which rounds back to 0.01, so the result is null.
            return discounted > 0 && discounted < price ? discounted : (double?)null;
        }

        /// <summary>
        /// Riga applicata con sconto cartafedeltà: prezzo cascata del listino card
        /// calcolato sullo stesso UnitPrice della riga.
        /// </summary>
        internal static bool IsCardDiscountLine(DocumentLinesModel line, Common.Model.PriceGroupsModel custPriceGroup)
        {
            double percent; double? expected;
            // The line counts only when the group has a positive card percent, the line belongs to
            // that same price group and the line has a discount price at all.
            if ((custPriceGroup?.CardDiscountPercent ?? 0) <= 0 || line == null ||
                line.PriceGroupID != custPriceGroup.ID || line.DiscountUnitPrice == null)
            {
                return false;
            }

            percent = custPriceGroup.CardDiscountPercent;
            // The card price is recomputed from the line's own UnitPrice. Any DiscountUnitPrice
            // within 0.0001 of that price counts as a card-discount line, whatever produced it.
            expected = CardDiscountPrice(line.UnitPrice, percent);
            return expected.HasValue && Math.Abs(line.DiscountUnitPrice.Value - expected.Value) < 0.0001;
        }

        /// <summary>
        /// Evaluates against the customer price group currently held by the dashboard, so the
        /// result changes once a setter replaces _custPriceGroup.
        /// </summary>
        private bool isCardDiscountLine(DocumentLinesModel line)
            => IsCardDiscountLine(line, _custPriceGroup);

        /// <summary>
        /// True se la riga NON ha diritto allo sconto cartafedeltà aggiuntivo:
        /// promo UNO (Buy/Take > 1), promo DUE (trigger) o mix&match.
        /// </summary>
        private static bool excludedFromCardDiscount(ItemCashModel item)
        {
            // && binds tighter than ||, so each of the four tests excludes on its own. Example:
            // Buy 2 and Take 3 excludes, and any non-empty take-buy, trigger or pair list also
            // excludes.
            return item.Buy > 0 && item.Take > item.Buy ||
                item.SellPromoTakeBuyModel != null && item.SellPromoTakeBuyModel.Any() ||
                item.SellPromoTriggerModel != null && item.SellPromoTriggerModel.Any() ||
                item.PairTriggerModel != null && item.PairTriggerModel.Any();
        }

        /// <summary>
        /// Calcola il prezzo da applicare a una riga (anagrafica o variabile).
        /// Tuple:
        ///   Price        → prezzo unitario base del listino del cliente, o PriceTable del listino specifico, oppure DefaultPrice
        ///   PricePromo   → null se non c'è promo applicabile (o listino cliente diverso), altrimenti
        ///                  prezzo promo: ItemCash.PricePromo (se valorizzato) oppure, in cascata,
        ///                  Price × (1 − CardDiscountPercent/100) quando la promo non c'è ma il cliente
        ///                  ha diritto a uno sconto cartafedeltà.
        ///   AppliedCardDiscount → true se il fallback cascata percentuale è stato applicato.
        /// </summary>
        private (double Price, double? PricePromo, bool AppliedCardDiscount) calcRowPrice(ItemCashModel itemCashModel)
        {
            // Exceptions are logged and swallowed, so the tuple carries whatever was set before
            // the failure. A failure before price is assigned returns (0, null, false).
            double price = 0;
            double? pricePromo = null;
            var appliedCardDiscount = false;

            try
            {
                // SN sell-type items always take DefaultPrice, with no promo and no card discount.
                if (itemCashModel.SellType == SellType.SN)
                {
                    price = itemCashModel.DefaultPrice;
                    pricePromo = null;
                }
                else
                {
                    // Resolve price source:
                    // - Without customer-card percent: customer price-group price, when it differs from the current one.
                    // - Otherwise: specific price-group price if set, else the default price.
                    var cardPercentForPrices = custCardDiscountPercent;
                    var usingCardDiscount = cardPercentForPrices > 0;
                    // The customer price group supplies the base price only when it differs from
                    // the current group and no card percent is active. With a card percent the
                    // customer group serves only as the source of the discount.
                    if (_custPriceGroup != null && _custPriceGroup.ID != _currentPriceGroup.ID && !usingCardDiscount)
                    {
                        // A missing PriceTable throws into the catch below, so the line ends up
                        // priced at 0.
                        if (itemCashModel.PriceTable == null)
                            throw new DataMisalignedException($"(CustPriceGroup) Price Missed for item {itemCashModel.ItemCode} - {itemCashModel.Description}");

                        // Only a price-table entry with ID > 0 counts. Without one the price falls
                        // back to DefaultPrice.
                        var pt = itemCashModel.PriceTable.Where(w => w.PriceGroupID == _custPriceGroup.ID).FirstOrDefault();
                        if (pt != null && pt.ID > 0)
                            price = pt.Price;
                        else
                            price = itemCashModel.DefaultPrice;
                    }
                    else if (_specificPriceGroupsID.HasValue)
                    {
                        // Same rule as for the customer group, keyed on the specific price group.
                        if (itemCashModel.PriceTable == null)
                            throw new DataMisalignedException($"(Specific Price) Price Missed for item {itemCashModel.ItemCode} - {itemCashModel.Description}");

                        var pt = itemCashModel.PriceTable.Where(w => w.PriceGroupID == _specificPriceGroupsID.Value).FirstOrDefault();
                        if (pt != null && pt.ID > 0)
                            price = pt.Price;
                        else
                            price = itemCashModel.DefaultPrice;
                    }
                    else
                    {
                        price = itemCashModel.DefaultPrice;
                    }

                    // Promo (l'ItemCash.PricePromo resta la fonte di verità). Valida per
                    // il listino di default o con sconto cartafedeltà attivo.
                    if (_currentPriceGroup.CanPromo &&
                        (_custPriceGroup == null || _custPriceGroup.ID == _currentPriceGroup.ID || usingCardDiscount) &&
                        itemCashModel.Promo)
                    {
                        // A promo is used only when it is strictly lower than the resolved base
                        // price.
                        if (itemCashModel.PricePromo != null && itemCashModel.PricePromo < price)
                        {
                            // With a cap, the promo is granted only while the positive quantities
                            // already billed for this item at the promo price add up to less than
                            // MaxQuantityPromo. Example: with a cap of 3 and 2 units billed the
                            // promo applies, and with 3 billed it does not. The sum is checked
                            // before the new quantity is added.
                            if (itemCashModel.MaxQuantityPromo > 0)
                            {
                                if (_currBill.DocLinesModel.Where(w => w.ItemId == itemCashModel.ID &&
                                    w.Quantity > 0 &&
                                    w._price == itemCashModel.PricePromo).Sum(s => s.Quantity) < itemCashModel.MaxQuantityPromo)
                                    pricePromo = itemCashModel.PricePromo;
                            }
                            else
                            {
                                pricePromo = itemCashModel.PricePromo;
                            }
                        }
                    }

                    // Sconto cartafedeltà cascata: in assenza di promo, prezzo base
                    // scontato della % del listino card.
                    // Escluso: promo UNO (Buy/Take > 1), promo DUE (trigger) e mix&match.
                    if (usingCardDiscount && !pricePromo.HasValue && !excludedFromCardDiscount(itemCashModel))
                    {
                        // Example: a base price of 4.00 at 15% gives 3.40 with the flag set to
                        // true. When CardDiscountPrice returns null, pricePromo stays null and the
                        // flag stays false.
                        pricePromo = CardDiscountPrice(price, cardPercentForPrices);
                        appliedCardDiscount = pricePromo.HasValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised, "calcRowPrice");
            }

            return (price, pricePromo, appliedCardDiscount);
        }

        #endregion

        /// <summary>
        /// Deletes the row only in the database. The in-memory bill lines are left untouched.
        /// </summary>
        private void removeDocumentLine(DocumentLinesModel dl)
        {
            using (var db = new SymeLorEntities(true, 60))
            {
                db.DocumentLines.Where(w => w.ID == dl.ID).DeleteFromQuery();
            }
        }

        /// <summary>
        /// Writes the line through a fresh entity and copies the resulting ID back into dl, so
        /// later saves of the same line merge into the same row.
        /// </summary>
        private DocumentLinesModel saveDocumentLine(DocumentLinesModel dl)
        {
            using (var db = new SymeLorEntities(true, 60))
            {
                var dlDB = getDocumentLineEntity(dl);
                // A variant of 0 is stored as null, which mirrors the ?? 0 comparison in
                // isSimilarRow.
                dlDB.Variant1 = dlDB.Variant1 == 0 ? null : dlDB.Variant1;
                dlDB.Variant2 = dlDB.Variant2 == 0 ? null : dlDB.Variant2;

                db.DocumentLines.SingleMerge(dlDB);

                dl.ID = dlDB.ID;

                // When the in-memory bill has no lines at save time, the document creation date is
                // reset to now, stored as Ticks, and shown in the header in general short format.
                if (_currBill.DocLinesModel.Count == 0)
                {
                    _currBill.CreationDate = DateTime.Now;
                    db.Documents.Where(w => w.ID == _currBill.ID).UpdateFromQuery(u => new Documents
                    {
                        CreationDate = _currBill.CreationDate.Ticks
                    });

                    _dateBill.Content = $"{Labels.Date}: {_currBill.CreationDate.ToString("g")} ({_currBill.CreatedBy})";
                }
            }

            return dl;
        }

        /// <summary>
        /// Builds a new entity on every call. DocumentId always comes from _currBill rather than
        /// from the line, and TotalLineVat maps to TotalLine.
        /// </summary>
        private DocumentLines getDocumentLineEntity(DocumentLinesModel dl)
        {
            return new DbCashManager.DocumentLines()
            {
                ID = dl.ID,
                DocumentId = _currBill.ID,
                Description = dl.Description,
                Quantity = dl.Quantity,
                PriceUnit = dl.UnitPrice,
                DiscountPrice = dl.DiscountUnitPrice,
                ItemId = dl.ItemId,
                LineType = (int)dl.DocLineType,
                TotalDiscount = dl.TotalDiscount,
                TotalLine = dl.TotalLineVat,
                TotalLineNoVat = dl.TotalLineNoVat,
                PriceGroupID = dl.PriceGroupID,
                VatValue = dl.VatValue,
                ExtraPoint = dl.ExtraPoint,
                Info = dl.Info,
                DepartmentId = dl.ItemDepartmentId,
                Variant1 = dl.Variant1,
                Variant2 = dl.Variant2,
                ReturnedOfLineID = dl.ReturnedOfLineID,
                ReturnedQuantity = dl.ReturnedQuantity,
                Coupons = dl.Coupons
            };
        }

        /// <summary>
        /// Deletes every database line of the current document. The in-memory collection and the
        /// totals are not changed here.
        /// </summary>
        private void clearBill()
        {
            using (var db = new SymeLorEntities(true, 60))
            {
                db.DocumentLines.Where(w => w.DocumentId == _currBill.ID).DeleteFromQuery();
            }
        }

        /// <summary>
        /// The edit-lock check runs first, and only a row whose DataContext is a DocumentLinesModel
        /// is removed.
        /// </summary>
        private void removeItem(BillRow billRow)
        {
            // blocco modifica scontrino
            if (stopEditTicket())
                return;

            var docLine = billRow.DataContext as DocumentLinesModel;
            if (docLine != null)
                removeItem(docLine);
        }

        /// <summary>
        /// Removes the line from memory, redraws, deletes it from the database and recomputes
        /// totals. It then reloads the item with the current price groups and runs the trigger
        /// check on it, so promo lines that depend on the removed item are updated before the final
        /// redraw.
        /// </summary>
        private void removeItem(DocumentLinesModel docLine)
        {
            _currBill.DocLinesModel.Remove(docLine);

            showBillLines();

            using (var db = new SymeLorEntities(true, 60))
            {
                db.DocumentLines.Where(w => w.ID == docLine.ID).DeleteFromQuery();
            }

            updateTotal(true, true, true);

            // custPriceGroupIdForPrices is null while a card percent is active, so the query does
            // not use the customer price group then.
            var item = SymeLor.Db.Queries.GetItemForSell(null, docLine.ItemId, null, _currentPriceGroup.ID, custPriceGroupIdForPrices, _currBill, _specificPriceGroupsID);
            var variantSelected = new ItemVariantSelectedModel(docLine);
            itemTriggerToCheck(item, variantSelected, false);

            showBillLines();
        }

        /// <summary>
        /// A null customer only clears the customer and its price group, with no repricing and no
        /// redraw. A non-null customer reloads the price group from the customer's
        /// _PriceGroupidLocal, reprices every line and recomputes the total.
        /// </summary>
        private void setCustomer(CustomerModel customer)
        {
            _currBill.Customer = customer;

            // Listino cliente per lo sconto cartafedeltà cascata.
            if (customer == null)
                _custPriceGroup = null;

            if (customer != null)
            {
                _currBill.Customer = customer;
                drawCustomer();

                if (customer == null)
                    _custPriceGroup = null;
                else
                    _custPriceGroup = SymeLor.Db.Queries.GetPricesGroup(customer._PriceGroupidLocal);

                using (var db = new SymeLorEntities(true, 60))
                {
                    for (int i = 0; i < _currBill.DocLinesModel.Count; i++)
                    {
                        changeItemPrice(_currBill.DocLinesModel[i]);
                    }
                }

                updateTotal(false, false, true);
            }
        }

        /// <summary>
        /// Leaves _custPriceGroup as it is, but reprices every line and recomputes the totals.
        /// </summary>
        private void setFidelityPromoShop(string fidelityCode)
        {
            _currBill.FidelityCode = fidelityCode;

            drawFidelityPromoShop(fidelityCode);

            using (var db = new SymeLorEntities(true, 60))
            {
                for (int i = 0; i < _currBill.DocLinesModel.Count; i++)
                {
                    changeItemPrice(_currBill.DocLinesModel[i]);
                }
            }

            updateTotal(false, true, true);
        }

        /// <summary>
        /// A null card clears both the fidelity code and the gift card, and still reprices every
        /// line. With a linked customer, the customer is fetched through the encrypted client and
        /// their price group is loaded.
        /// </summary>
        private void setFidelityCyneren(GiftCardsModel giftCardsModel)
        {
            _currBill.FidelityCode = giftCardsModel?.CardCode;
            _currBill.GiftCard = giftCardsModel;

            if (giftCardsModel != null)
            {
                if (giftCardsModel.CustomerID > 0)
                {
                    _currBill.Customer = _client.EncryptedClient.Post(new GetCustomerRequest(giftCardsModel.CustomerID.Value))?.CustomerModel;

                    var priceGroupCard = SymeLor.Db.Queries.GetPricesGroup(_currBill.Customer?._PriceGroupidLocal);

                    // A card price group replaces the current one only with a positive percent.
                    // Otherwise the current group is dropped only when it is itself a card group,
                    // and a plain customer price group is kept.
                    if (priceGroupCard?.CardDiscountPercent > 0)
                        _custPriceGroup = priceGroupCard;
                    else if (custCardDiscountPercent > 0)
                        _custPriceGroup = null;
                }
            }

            drawFidelityNerp(giftCardsModel);

            using (var db = new SymeLorEntities(true, 60))
            {
                for (int i = 0; i < _currBill.DocLinesModel.Count; i++)
                {
                    changeItemPrice(_currBill.DocLinesModel[i]);
                }
            }

            updateTotal(false, true, true);
        }

        private void setFidelityArd(string fidelityCode, string name)
        {
            _currBill.FidelityCode = fidelityCode;

            // The card price group is looked up by fidelity code. When none is found, the current
            // customer's own group is used instead, but only if it carries a card percent.
            var priceGroupCard = SymeLor.Db.Queries.GetCardPriceGroupByCustomerCode(fidelityCode);
            if (priceGroupCard == null && _currBill.Customer?.ID > 0)
            {
                var priceGroupCustomer = SymeLor.Db.Queries.GetPricesGroup(_currBill.Customer._PriceGroupidLocal);
                if (priceGroupCustomer?.CardDiscountPercent > 0)
                    priceGroupCard = priceGroupCustomer;
            }

            // Any group returned by the lookup is assigned as it is, without checking its percent.
            // When nothing is found, only an active card group is cleared.
            if (priceGroupCard != null)
                _custPriceGroup = priceGroupCard;
            else if (custCardDiscountPercent > 0)
                _custPriceGroup = null;

            // The label reads as the name followed by the code in parentheses.
            drawFidelityArd($"{name} ({fidelityCode})");

            using (var db = new SymeLorEntities(true, 60))
            {
                for (int i = 0; i < _currBill.DocLinesModel.Count; i++)
                {
                    changeItemPrice(_currBill.DocLinesModel[i]);
                }
            }

            updateTotal(false, true, true);
        }

    }
}
