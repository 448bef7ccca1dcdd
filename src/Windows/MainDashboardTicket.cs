/*
 * Builds the bill lines for one item entered at the till, turning a scan, a price or weight label,
 * or a typed quantity into one or more DocumentLinesModel rows. addItemBase first settles a unit
 * price from calcRowPrice, then derives the quantity from an external-weight barcode or a label,
 * then applies promotion rules that read the current bill in _currBill. Promotions can take
 * existing lines off the bill through removeItem and rebuild them as pack lines, so the returned
 * list may hold more units than were entered. A plain row is added last unless a promotion already
 * covered the units, and it may be merged into a matching bill row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using DbCashManager;
using CynerenLabels;
using PosManager;
using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;
using StandardHelper.Helper.Extention;
using StandardHelper.Models;
using VisualApplicationFramework;

namespace SymeLor.Windows
{
    /// <summary>
    /// Interaction logic for MainDashboard.xaml
    /// </summary>
    public partial class MainDashboard : PageCashAncestral
    {
		/// <summary>
		/// Other items whose units count toward the take-X-pay-Y packs of the item being added.
		/// </summary>
		private readonly List<long?> _takePackSharingItemIds = new List<long?>();

		/// <summary>
		/// Returns the rows to add. The list is empty when the item or its barcode is not usable,
		/// and the result is null when a price label cannot be turned into a quantity because the
		/// unit price is zero. Bill lines that are absorbed or removed are taken off the bill
		/// before returning. reternedLineId is used only when the plain row ends with a negative
		/// quantity.
		/// </summary>
		private List<DocumentLinesModel> addItemBase(double quantity, ItemCashModel itemCashModel,
		                                             ItemVariantSelectedModel selectedVariant, string code, double? pricePlu,
		                                             double? quantityPlu, bool isBag, bool islast, bool isExternalWeight,
		                                             double priceForItemValue = 0.0, long? reternedLineId = null)
		{
			// Local copy of the merge switch, cleared further down for take-X-pay-Y and weight
			// items without changing the field itself.
			bool canMarge = _canMarge;
			(double itemPri, double? itemPriDisc, bool isDiscountPrice) = calcRowPrice(itemCashModel);


			// Items not sold by weight need a list or discount price, or a price entered at the
			// till. On failure an empty list is returned, and no row is added.
			if (itemCashModel.SellType != SellType.Weight && itemPri == 0.0 && (itemPriDisc == null || itemPriDisc == 0.0) && priceForItemValue <= 0.0)
			{
				Logger.Error("Item price configuration not valid: " +
				             itemCashModel.ItemCode + "-" +
				             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
				return new List<DocumentLinesModel>();
			}

			// Return entry, with a negative quantity or label weight: a positive discount price
			// becomes the list price and the discount is dropped. For example, list 2.00 with
			// discount 1.50 gives a return row at 1.50 with no discount.
			if (quantity < 0.0 || (quantityPlu.HasValue && quantityPlu.Value < 0.0))
			{
				if (itemPriDisc != null && itemPriDisc > 0)
				{
					itemPri = itemPriDisc.Value;
				}

				itemPriDisc = null;
				isDiscountPrice = false;
			}
			
			// A price entered at the till is the fallback only when no list price exists; a list
			// price always wins over it.
			if (itemPri <= 0.0 && priceForItemValue > 0.0)
			{
				itemPri = priceForItemValue;
			}

			// Only externally weighed weight items may go on without a price here, because their
			// price can come from the barcode.
			if (!(itemCashModel.SellType == SellType.Weight && isExternalWeight) && itemPri <= 0.0)
			{
				Logger.Error("Item configuration not valid: " +
				             itemCashModel.ItemCode + "-" +
				             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
				return new List<DocumentLinesModel>();
			}

			if (isExternalWeight)
			{
				// Price used to turn barcode amounts into a quantity: the discount price when
				// calcRowPrice returned one without flagging it, otherwise the list price.
				double unitPrice = ((itemPriDisc != null && !isDiscountPrice) ? itemPriDisc.Value : itemPri);
				// Zero-based characters 7 to 11 of the barcode hold a five-digit value, read as a
				// price or a weight depending on the barcode type; a code shorter than 12
				// characters makes Substring throw.
				if (!int.TryParse(code.Substring(7, 5), NumberStyles.Integer, null, out var barcodeValue))
				{
					Logger.Error("Price not valid: " +
					             itemCashModel.ItemCode + "-" +
					             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
					return new List<DocumentLinesModel>();
				}

				// The barcode record is looked up by its seven-character prefix first and then by
				// its six-character prefix, both restricted to this item.
				string bar = code.Left(7);
				string bar6 = code.Left(6);
				Barcodes barcodes = null;
				// Read-only lookups with AsNoTracking; the context is disposed before the rest of
				// the method runs.
				using (SymeLorEntities context = new SymeLorEntities(useProxyDetection: true))
				{
					barcodes = context.Barcodes.AsNoTracking()
					          .FirstOrDefault((Barcodes w) => w.ItemId == itemCashModel.ID && w.Barcode == bar);
					if (barcodes == null)
					{
						barcodes = context.Barcodes.AsNoTracking()
						          .FirstOrDefault((Barcodes w) => w.ItemId == itemCashModel.ID && w.Barcode == bar6);
					}
				}

				if (barcodes == null)
				{
					Logger.Error("Barcode Not found for External Weight: " + bar, (int)LogCodes.ExceptionRaised);
					return new List<DocumentLinesModel>();
				}

				// Type 4 carries the price in hundredths, e.g. 01250 gives 12.50.
				if (barcodes.Type == 4)
				{
					double barcodePrice = Math.Round(barcodeValue / 100.0, 2);
					// A weight item priced by label is sold as one unit at the barcode price.
					if (itemCashModel.SellType == SellType.Weight)
					{
						unitPrice = barcodePrice;
						quantity = 1.0;
						itemPri = barcodePrice;
					}
					else if (unitPrice > 0.0)
					{
						// Other items derive the quantity from the price, truncated to three
						// decimals: 12.50 / 5.00 gives 2.5, and 10.00 / 3.00 gives 3.333.
						quantity = Math.Round(Math.Truncate((1000.0 * barcodePrice) / unitPrice) / 1000.0, 3);
					}
					else
					{
						Logger.Error("Item configuration not valid: " +
						             itemCashModel.ItemCode + "-" +
						             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
						return new List<DocumentLinesModel>();
					}

					// In return mode the derived quantity becomes negative, so the plain row below
					// becomes a return line.
					if (_returnFunction)
					{
						quantity = -quantity;
					}
				}
				else if (barcodes.Type == 5)
				{
					// An unflagged discount price is dropped, so the row uses the list price.
					if (!isDiscountPrice)
					{
						itemPriDisc = null;
					}

					// Type 5 carries the weight in thousandths, e.g. 01250 gives 1.250; the unit
					// price is only checked for being positive.
					double barcodeWeight = Math.Round(barcodeValue / 1000.0, 3);
					if (unitPrice > 0.0)
					{
						quantity = barcodeWeight;
					}
					else
					{
						Logger.Error("Item configuration not valid: " +
						             itemCashModel.ItemCode + "-" +
						             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
						return new List<DocumentLinesModel>();
					}

					if (_returnFunction)
					{
						quantity = -quantity;
					}
				}
				else
				{
					// Any other barcode type is rejected.
					Logger.Error("Item configuration not valid: " +
					             itemCashModel.ItemCode + "-" +
					             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
					return new List<DocumentLinesModel>();
				}
			}
			else if (pricePlu.HasValue)
			{
				// Price label: the quantity is the label price over the unit price, rounded to
				// three decimals away from zero, e.g. 3.00 / 1.20 gives 2.5.
				double pluUnitPrice = ((itemPriDisc != null && !isDiscountPrice) ? itemPriDisc.Value : itemPri);
				if (pluUnitPrice > 0.0)
				{
					quantity = Math.Round(pricePlu.Value / pluUnitPrice, 3, MidpointRounding.AwayFromZero);
				}
				else
				{
					Logger.Error("Item quantity not valid: "+
					             itemCashModel.ItemCode + "-" +
					             itemCashModel.Description, (int)LogCodes.ExceptionRaised);
					// This failure returns null, while the other failures return an empty list.
					return null;
				}

				// Both are negated so the label price still matches the quantity when the plain
				// row recomputes it below.
				if (_returnFunction)
				{
					quantity = -quantity;
					pricePlu = -pricePlu;
				}
			}
			else if (quantityPlu.HasValue)
			{
				// A scale label that carries a weight: the weight is the quantity, negative in return mode.
				quantity = _returnFunction ? -quantityPlu.Value : quantityPlu.Value;
			}

			// Take-X-pay-Y and weight items never merge into an existing row, so each pack or
			// weighing stays its own line.
			if (itemCashModel.Buy > 0 || itemCashModel.Take > 0 || itemCashModel.SellType == SellType.Weight)
			{
				canMarge = false;
			}

			// canBuyTakePromo is turned off as soon as trigger promotions are checked, so they and
			// take-X-pay-Y never apply together; addStandardRow is turned off where pack lines
			// replace the plain row; remainderQuantity holds units left over after packs.
			bool canBuyTakePromo = true;
			bool addStandardRow = true;
			int remainderQuantity = 0;
			List<DocumentLinesModel> lines = new List<DocumentLinesModel>();
			// Starts empty so that adding it back on the error path adds nothing when no lines
			// were removed.
			DocumentLinesModel[] removedLines = new DocumentLinesModel[0];
			// Trigger promotions apply only to plain positive entries without a label or barcode
			// quantity, in a price group that allows promotions. bestTriggerPrice ends as the
			// lowest DiscountPrice among the triggers that still grant a discounted unit.
			if (!pricePlu.HasValue && !quantityPlu.HasValue && !isExternalWeight && quantity > 0.0 &&
			    _currentPriceGroup.CanPromo && itemCashModel.SellPromoTriggerModel.Length != 0)
			{
				canBuyTakePromo = false;
				double bestTriggerPrice = double.MaxValue;
				SellPromoTriggerModel[] sellPromoTriggerModel = itemCashModel.SellPromoTriggerModel;
				for (int i = 0; i < sellPromoTriggerModel.Length; i++)
				{
					var trigger = sellPromoTriggerModel[i];
					// TriggerValue 0 with a positive TriggerItemId is a quantity trigger on an
					// item; other triggers fall through to the bill-value or group checks below.
					if (trigger.TriggerValue == 0.0)
					{
						long? triggerItemId = trigger.TriggerItemId;
						if (triggerItemId.HasValue && triggerItemId > 0L)
						{
							// The item triggers itself: every TriggerQuantity + 1 units form a
							// pack.
							if (triggerItemId == trigger.ItemId)
							{
								addStandardRow = false;
								
								// Units of this item already on the bill plus the units being
								// added, with fractions cut off by the int conversion.
								int totalQuantity = (_currBill.DocLinesModel.Where((DocumentLinesModel g) => g.ItemId == trigger.ItemId)
								.GroupBy(g => g.ItemId)
								.Select(s => s.Sum(mm => mm.Quantity)).FirstOrDefault().ToInt() + (int)quantity);
								int promoPacks = 0;
								// Counts whole packs of TriggerQuantity + 1. For example,
								// TriggerQuantity 2 with 2 units on the bill and 2 entered gives
								// total 4, one pack and 1 unit left. The inner check always holds
								// for whole numbers once the loop condition does.
								while (totalQuantity > trigger.TriggerQuantity)
								{
									if (totalQuantity >= trigger.TriggerQuantity + 1)
									{
										totalQuantity -= trigger.TriggerQuantity + 1;
										promoPacks++;
									}
								}

								if (promoPacks > 0)
								{
									// Units of the packs that must come from lines already on the
									// bill; in the example 3 - 2 = 1. A negative value means the
									// entry alone exceeds the packs: 4 entered with nothing on the
									// bill gives -1 and one remainder unit.
									int quantityToRemove = promoPacks * (trigger.TriggerQuantity + 1) - (int)quantity;
									// Scanned units beyond the packs go on the remainder line.
									remainderQuantity = Math.Max(0, -quantityToRemove);
									// A pack costs TriggerQuantity units at list price plus
									// DiscountPrice for the extra unit, with 0.01 as the floor;
									// e.g. 2 x 2.00 + 0.50 = 4.50, so 1.50 per unit.
									double packPrice = itemPri * trigger.TriggerQuantity + trigger.DiscountPrice;
									if (packPrice <= 0.0)
									{
										packPrice = 0.01;
									}

									if (quantityToRemove > 0)
									{
										// Existing lines of this item are taken off largest first
										// until the needed units are covered. The unneeded units
										// of a partly used line go back as the remainder, so a
										// line of 2 when 1 is needed leaves a remainder of 1.
										removedLines = _currBill.DocLinesModel.Where((DocumentLinesModel o) => o.ItemId == itemCashModel.ID)
											.OrderByDescending((DocumentLinesModel o) => o.Quantity).ToArray();
										foreach (DocumentLinesModel existingLine in removedLines)
										{
											if (existingLine.Quantity <= quantityToRemove)
											{
												removeItem(existingLine);
												quantityToRemove -= (int)existingLine.Quantity;
											}
											else
											{
												removeItem(existingLine);
												remainderQuantity = (int)existingLine.Quantity - quantityToRemove;
												quantityToRemove = 0;
											}

											if (quantityToRemove == 0)
											{
												break;
											}
										}
									}

									for (int k = 0; k < promoPacks; k++)
									{
										// Each pack is its own line at the averaged unit price,
										// rounded to three decimals.
										DocumentLinesModel promoLine = new DocumentLinesModel
										{
											ItemId = itemCashModel.ID,
											ItemCode = itemCashModel.ItemCode,
											Description = itemCashModel.Description,
											Quantity = trigger.TriggerQuantity + 1,
											UM = itemCashModel.UM,
											UnitPrice = itemPri,
											                              DiscountUnitPrice =
												                              Math.Round(packPrice / (trigger.TriggerQuantity + 1), 3),
											DocLineType = DocumentLineType.SellItem,
											VatValue = itemCashModel.VatValue,
											PriceGroupID = (_custPriceGroup != null
												? _custPriceGroup.ID
												: _currentPriceGroup.ID),
											                              ExtraPoint = itemCashModel.ExtraPoint * (trigger.TriggerQuantity + 1),
											                              _sellType = itemCashModel.SellType,
											                              ItemDepartmentId = itemCashModel.DepartmentId
										                              };
										// TotalLineNoVat strips VAT from the gross total, so
										// VatValue is a fraction (12.20 with 0.22 gives 10.00);
										// TotalDiscount is the list value minus the charged total.
										promoLine.TotalLineVat =
											Math.Round(promoLine.Quantity * promoLine._price, 2);
										promoLine.TotalLineNoVat = Math.Round(
											promoLine.TotalLineVat / (1.0 + itemCashModel.VatValue), 2);
										promoLine.TotalDiscount =
											Math.Round(
											itemPri * promoLine.Quantity -
											           promoLine.TotalLineVat, 2);
										promoLine.SetVariants(itemCashModel.Description, selectedVariant);
										lines.Add(promoLine);
										updateDisplayFromRow(promoLine, code);
										DocumentLinesModel simRow;
										// A matching bill row is taken off the bill and folded
										// into this pack line, which takes over its ID and its
										// totals.
										if (canMarge && isSimilarRow(promoLine, out simRow))
										{
											_currBill.DocLinesModel.Remove(simRow);
											removeDocumentLine(simRow);
											promoLine.Quantity += simRow.Quantity;
											promoLine.TotalLineNoVat += simRow.TotalLineNoVat;
											promoLine.TotalLineVat += simRow.TotalLineVat;
											promoLine.TotalDiscount =
												Math.Round(
												promoLine.TotalDiscount +
												simRow.TotalDiscount, 2);
											promoLine.ID = simRow.ID;
										}
									}

									// Leftover units that do not fill a pack go on one line at the
									// normal or discount price.
									if (remainderQuantity > 0)
									{
										DocumentLinesModel promoLine = new DocumentLinesModel
										{
											ItemId = itemCashModel.ID,
											ItemCode = itemCashModel.ItemCode,
											Description = itemCashModel.Description,
											Quantity = remainderQuantity,
											UM = itemCashModel.UM,
											UnitPrice = itemPri,
											DiscountUnitPrice = itemPriDisc,
											DocLineType = DocumentLineType.SellItem,
											VatValue = itemCashModel.VatValue,
											PriceGroupID = (_custPriceGroup != null
												? _custPriceGroup.ID
												: _currentPriceGroup.ID),
											                              ExtraPoint = itemCashModel.ExtraPoint * remainderQuantity,
											                              _sellType = itemCashModel.SellType,
											                              ItemDepartmentId = itemCashModel.DepartmentId
										                              };
										promoLine.SetVariants(itemCashModel.Description, selectedVariant);
										promoLine.TotalLineVat =
											Math.Round(promoLine.Quantity * promoLine._price, 2);
										promoLine.TotalLineNoVat = Math.Round(
											promoLine.TotalLineVat / (1.0 + itemCashModel.VatValue), 2);
										promoLine.TotalDiscount =
											Math.Round(itemPri * promoLine.Quantity - promoLine.TotalLineVat, 2);
										lines.Add(promoLine);
										updateDisplayFromRow(promoLine, code);
									}

									// Once packs are built the standard row stays off for this
									// trigger. If no pack was formed, the code after this block turns it back on.
									continue;
								}

								// No pack formed, so the entered units go on the plain row and the
								// loop moves on to the next trigger.
								addStandardRow = true;
								continue;
							}

							// Another item triggers this one: each TriggerQuantity units of the
							// trigger item on the bill grant one discounted unit, and the discount
							// applies while this item's units on the bill are fewer than that,
							// e.g. 5 trigger units with TriggerQuantity 2 grant 2. The units being
							// added are not counted, and TriggerQuantity must be non-zero for the
							// integer division.
							int triggerQuantity = _currBill.DocLinesModel.Where((DocumentLinesModel g) => g.ItemId == trigger.TriggerItemId)
								.GroupBy(g => g.ItemId)
								.Select(s => s.Sum(mm => mm.Quantity)).FirstOrDefault().ToInt();
							int promoQuantity = (_currBill.DocLinesModel.Where((DocumentLinesModel g) => g.ItemId == trigger.ItemId)
								.GroupBy(g => g.ItemId)
								.Select(s => s.Sum(mm => mm.Quantity)).FirstOrDefault().ToInt());
							if (triggerQuantity / trigger.TriggerQuantity > promoQuantity && bestTriggerPrice > trigger.DiscountPrice)
							{
								bestTriggerPrice = trigger.DiscountPrice;
							}

							continue;
						}
					}

					// Bill-value trigger: each full TriggerValue of the bill total grants one
					// discounted unit, e.g. total 45 with TriggerValue 20 grants 2. A bill total
					// of zero or less sends the trigger to the group check instead.
					if (trigger.TriggerValue > 0.0 && _currBill.Total > 0.0)
					{
						double total = _currBill.Total;
						int promoQuantity = (_currBill
							  .DocLinesModel.Where((DocumentLinesModel g) => g.ItemId == trigger.ItemId)
							  .GroupBy(g => g.ItemId)
							  .Select(s => s.Sum(mm => mm.Quantity))
							  .FirstOrDefault()
							  .ToInt());

						if ((int)Math.Truncate(total / trigger.TriggerValue) > promoQuantity && bestTriggerPrice > trigger.DiscountPrice)
						{
							bestTriggerPrice = trigger.DiscountPrice;
						}
					}
					else if (trigger.GroupItemIDs != null && trigger.GroupItemIDs.Any())
					{
						// Group trigger: each TriggerQuantity units of the listed items together
						// grant one discounted unit of this item.
						int groupQuantity = _currBill.DocLinesModel.Where((DocumentLinesModel g) => trigger.GroupItemIDs.Contains(g.ItemId))
							.GroupBy(g => 1)
							.Select(s => s.Sum(mm => mm.Quantity)).FirstOrDefault().ToInt();
						int promoQuantity = _currBill.DocLinesModel.Where((DocumentLinesModel g) => g.ItemId == trigger.ItemId)
							.GroupBy(g => 1)
							.Select(s => s.Sum(mm => mm.Quantity)).FirstOrDefault().ToInt();
						if (groupQuantity / trigger.TriggerQuantity > promoQuantity && bestTriggerPrice > trigger.DiscountPrice)
						{
							bestTriggerPrice = trigger.DiscountPrice;
						}
					}
				}

				// The best trigger price becomes the discount price only when it is positive, when
				// some trigger qualified, and when it beats the item's own PricePromo.
				if (bestTriggerPrice > 0.0 && bestTriggerPrice != double.MaxValue)
				{
					double? pricePromo = itemCashModel.PricePromo;
					if (!pricePromo.HasValue || pricePromo.GetValueOrDefault() > bestTriggerPrice)
					{
						itemPriDisc = bestTriggerPrice;
					}
				}
			}

			int missingQuantity = -1;
			int takePacks = 0;
			// Take-X-pay-Y, meaning Take units for the price of Buy, applies only to whole
			// positive quantities that are typed or scanned, and only when no trigger promotions
			// were checked.
			if (canBuyTakePromo && !isExternalWeight && !pricePlu.HasValue && !quantityPlu.HasValue && _currentPriceGroup.CanPromo &&
			    itemCashModel.Buy > 0 && itemCashModel.Take > itemCashModel.Buy && quantity % 1.0 == 0.0 &&
			    quantity > 0.0)
			{
				int take = itemCashModel.Take;
				// Items in _takePackSharingItemIds count toward the same take-X-pay-Y packs as this item.
				double promoQuantityInBill = (_currBill.DocLinesModel.Where((DocumentLinesModel w) => IQueryableExtension.In<long?>(w.ItemId, _takePackSharingItemIds.Concat(new long?[1] { itemCashModel.ID })))
						.Sum((DocumentLinesModel s) => s.Quantity));
				// With OnlyOne, once the bill holds a full Take of these units no further packs
				// form; missingQuantity stays -1 and a plain row is added.
				if (!(itemCashModel.OnlyOne && promoQuantityInBill >= take))
				{
					// Only units not yet in complete packs count. Take 3, 4 units on the bill and
					// 2 entered gives 4 % 3 + 2 = 3, one pack, and missingQuantity 3 - 2 = 1 unit
					// to take from the bill. With nothing on the bill and 4 entered,
					// missingQuantity is 3 - 4 = -1.
					double promoQuantityTotal = (int)promoQuantityInBill % itemCashModel.Take + quantity;
					takePacks = (int)promoQuantityTotal / itemCashModel.Take;
					missingQuantity = takePacks * itemCashModel.Take - (int)quantity;
				}

				if (takePacks > 0)
				{
					if (missingQuantity > 0)
					{
						// Lines of this item and of the sharing items are taken off largest first
						// until the missing units are covered; the rest of a partly used line
						// becomes the remainder.
						removedLines = _currBill.DocLinesModel
							.Where((DocumentLinesModel w) => IQueryableExtension.In<long?>(w.ItemId, _takePackSharingItemIds.Concat(new long?[1] { itemCashModel.ID })))
							.OrderByDescending((DocumentLinesModel o) => o.Quantity)
							.ToArray();
						foreach (DocumentLinesModel existingLine in removedLines)
						{
							if (existingLine.Quantity <= missingQuantity)
							{
								removeItem(existingLine);
								missingQuantity -= (int)existingLine.Quantity;
							}
							else
							{
								removeItem(existingLine);
								remainderQuantity = (int)existingLine.Quantity - missingQuantity;
								missingQuantity = 0;
							}

							if (missingQuantity == 0)
							{
								break;
							}
						}
					}
					else if (missingQuantity < 0)
					{
						// Units entered beyond the packs go on a separate line at the normal or
						// discount price, and the packs are then built as an exact fit; in the
						// example, 1 unit here and one pack of 3 below.
						DocumentLinesModel promoLine = new DocumentLinesModel
						{
							ItemId = itemCashModel.ID,
							ItemCode = itemCashModel.ItemCode,
							Description = itemCashModel.Description,
							Quantity = -missingQuantity,
							UM = itemCashModel.UM,
							UnitPrice = itemPri,
							DiscountUnitPrice = itemPriDisc,
							DocLineType = DocumentLineType.SellItem,
							VatValue = itemCashModel.VatValue,
							PriceGroupID = (_custPriceGroup != null ? _custPriceGroup.ID : _currentPriceGroup.ID),
							                          ExtraPoint = -itemCashModel.ExtraPoint * missingQuantity,
							                          _sellType = itemCashModel.SellType,
							                          ItemDepartmentId = itemCashModel.DepartmentId
						                          };
						promoLine.SetVariants(itemCashModel.Description, selectedVariant);
						promoLine.TotalLineVat = Math.Round(promoLine.Quantity * promoLine._price, 2);
						promoLine.TotalLineNoVat =
							Math.Round(promoLine.TotalLineVat / (1.0 + itemCashModel.VatValue), 2);
						promoLine.TotalDiscount =
							Math.Round(
							itemPri * promoLine.Quantity - promoLine.TotalLineVat,
							2);
						lines.Add(promoLine);
						missingQuantity = 0;
					}
				}

				// missingQuantity below zero here means no pack formed, so the entry becomes a
				// plain row.
				if (missingQuantity < 0)
				{
					addStandardRow = true;
				}
				else if (missingQuantity > 0)
				{
					// The bill did not hold enough units, so every matched line was removed; all
					// of them are returned to be added back, together with a plain row.
					new PopUp(TypePopUp.Error, "Promo Take x Buy error.", this).ShowEx();
					lines.AddRange(removedLines);
					addStandardRow = true;
				}
				else
				{
					// Exact fit: one line per pack, each priced at the list price scaled by Buy /
					// Take, e.g. 3.00 x 2 / 3 = 2.00 per unit.
					addStandardRow = false;
					for (int l = 0; l < takePacks; l++)
					{
						DocumentLinesModel promoLine = new DocumentLinesModel
						{
							ItemId = itemCashModel.ID,
							ItemCode = itemCashModel.ItemCode,
							Description = itemCashModel.Description,
							Quantity = itemCashModel.Take,
							UM = itemCashModel.UM,
							UnitPrice = itemPri,
							DiscountUnitPrice = itemPri
							                    * ((itemCashModel.Buy * 1.0) / (itemCashModel.Take * 1.0)),
							DocLineType = DocumentLineType.SellItem,
							VatValue = itemCashModel.VatValue,
							PriceGroupID = (_custPriceGroup != null ? _custPriceGroup.ID : _currentPriceGroup.ID),
							                              ExtraPoint = itemCashModel.ExtraPoint * itemCashModel.Take,
							                              _sellType = itemCashModel.SellType,
							                              ItemDepartmentId = itemCashModel.DepartmentId
						                              };
						promoLine.TotalLineVat =
							Math.Round(promoLine.Quantity * promoLine._price, 2);
						promoLine.TotalLineNoVat =
							Math.Round(promoLine.TotalLineVat / (1.0 + itemCashModel.VatValue), 2);
						promoLine.TotalDiscount =
							Math.Round(
							itemPri * promoLine.Quantity - promoLine.TotalLineVat,
							2);
						promoLine.SetVariants(itemCashModel.Description, selectedVariant);
						lines.Add(promoLine);
						updateDisplayFromRow(promoLine, code);
					}

					// Units left from a partly used bill line go back on their own line.
					if (remainderQuantity > 0)
					{
						DocumentLinesModel promoLine = new DocumentLinesModel
						{
							ItemId = itemCashModel.ID,
							ItemCode = itemCashModel.ItemCode,
							Description = itemCashModel.Description,
							Quantity = remainderQuantity,
							UM = itemCashModel.UM,
							UnitPrice = itemPri,
							DiscountUnitPrice = itemPriDisc,
							DocLineType = DocumentLineType.SellItem,
							VatValue = itemCashModel.VatValue,
							PriceGroupID = (_custPriceGroup != null ? _custPriceGroup.ID : _currentPriceGroup.ID),
							                              ExtraPoint = itemCashModel.ExtraPoint * remainderQuantity,
							                              _sellType = itemCashModel.SellType,
							                              ItemDepartmentId = itemCashModel.DepartmentId
						                              };
						promoLine.SetVariants(itemCashModel.Description, selectedVariant);
						promoLine.TotalLineVat =
							Math.Round(promoLine.Quantity * promoLine._price, 2);
						promoLine.TotalLineNoVat =
							Math.Round(promoLine.TotalLineVat / (1.0 + itemCashModel.VatValue), 2);
						promoLine.TotalDiscount =
							Math.Round(
							itemPri * promoLine.Quantity - promoLine.TotalLineVat,
							2);
						lines.Add(promoLine);
						updateDisplayFromRow(promoLine, code);
					}
				}
			}

			// Plain row for the entry, used when no promotion covered its units.
			if (addStandardRow)
			{
				DocumentLinesModel line = new DocumentLinesModel
				{
					ItemId = itemCashModel.ID,
					ItemCode = itemCashModel.ItemCode,
					Description = itemCashModel.Description,
					Quantity = quantity,
					UM = itemCashModel.UM,
					UnitPrice = itemPri,
					DiscountUnitPrice = itemPriDisc,
					DocLineType = DocumentLineType.SellItem,
					VatValue = itemCashModel.VatValue,
					PriceGroupID = (_custPriceGroup != null ? _custPriceGroup.ID : _currentPriceGroup.ID),
					                              ExtraPoint = (quantity % 1.0 == 0.0
						                              ? (itemCashModel.ExtraPoint * (int)quantity)
						                              : 0),
					                              _sellType = itemCashModel.SellType,
					                              ItemDepartmentId = itemCashModel.DepartmentId
				                              };
				// A negative quantity makes this a return row, linked to the returned line when
				// one is given.
				if (line.Quantity < 0.0)
				{
					line.DocLineType = DocumentLineType.ReturnItem;
					line.ReturnedOfLineID = reternedLineId;
				}

				double lineTotal;
				// With a price label, the label price is the line total and the quantity is
				// recomputed from it, e.g. 3.00 at 1.20 gives 2.5. When calcRowPrice flagged a
				// discount price, the total is quantity times the row price instead.
				if (pricePlu.HasValue && isDiscountPrice)
				{
					lineTotal = line.Quantity * line._price;
				}
				else if (pricePlu.HasValue)
				{
					lineTotal = pricePlu.Value;
					quantity = Math.Round(lineTotal / line._price, 3);
					line.Quantity = quantity;
				}
				else
				{
					lineTotal = line.Quantity * line._price;
				}

				line.SetVariants(itemCashModel.Description, selectedVariant);
				line.TotalLineVat = Math.Round(lineTotal, 2);
				line.TotalLineNoVat = Math.Round(lineTotal / (1.0 + itemCashModel.VatValue), 2);
				// Uses the possibly recomputed quantity, so the discount is the list value minus
				// what the row charges.
				line.TotalDiscount = Math.Round(itemPri * quantity - lineTotal, 2);
				// Only the last entry of a batch, and never a bag, updates the display through
				// updateDisplayFromRow.
				if (islast && !isBag)
				{
					updateDisplayFromRow(line, code);
				}

				DocumentLinesModel simRow;
				// Merging removes the matching row from the bill and its lines, sums the quantity
				// and totals into this row and keeps the old ID, so this row replaces the one it
				// absorbed.
				if (canMarge && isSimilarRow(line, out simRow))
				{
					_currBill.DocLinesModel.Remove(simRow);
					removeDocumentLine(simRow);
					line.Quantity += simRow.Quantity;
					line.TotalLineNoVat += simRow.TotalLineNoVat;
					line.TotalLineVat += simRow.TotalLineVat;
					line.TotalDiscount = Math.Round(line.TotalDiscount + simRow.TotalDiscount,
					                                          2);
					line.ID = simRow.ID;
				}

				lines.Add(line);
			}

			// Removed bill lines are in this list only on the take-X-pay-Y error path.
			return lines;
		}
	}
}
