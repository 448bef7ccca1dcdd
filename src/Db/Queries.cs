/*
 * Reads and writes the till database through one static class: settings, the lookup of an item for
 * sale with its promotion triggers, customer-based promotion filtering, price groups, balances,
 * departments, the running cash-drawer totals, the daily-closing flag and counter, variants,
 * ticket types, a category showcase and customer upsert. Init seeds any missing setting with its
 * descriptor default and loads the in-memory settings cache in GlobalPropertyCash. SetSetting and
 * UpdateDailyClosing later read and patch that cache, so Init must run before them. GetItemForSell
 * builds an ItemCashModel, attaches deduplicated promotion triggers and hands it to
 * checkAdvancedPromo, which strips the promotional fields when the current document's customer
 * fails the item's conditions. AddCashOperation updates the drawer's CashContent row and records
 * the operation inside one transaction, with GetOrCreateCashContent supplying that row.
 */
using Common.Helper.Extention;
using Common.Model;
using DbCashManager;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model.Internal;
using StandardHelper.Enum;
using StandardHelper.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SymeLor.Db
{

    /// <summary>
    /// Static data-access layer for the till. Every method opens and disposes its own
    /// SymeLorEntities context, so no tracked entity outlives a call.
    /// </summary>
    public static class Queries
    {
        /// <summary>
        /// Seeds the settings table: for each CashSetting enum value that has no stored row, it
        /// inserts one holding the attribute's DefaultValue. Rows that already exist keep their
        /// values, so running it again changes nothing in the database.
        /// </summary>
        public static void Init()
        {
            using (var db = new SymeLorEntities())
            {
                foreach (var setting in typeof(CashSetting).GetEnumValues().Cast<CashSetting>())
                {
                    // The descriptor is fetched for every key, but its DefaultValue is only read
                    // when the key has no row yet.
                    var descriptor = setting.GetAttribute<CashSettingDescriptorAttribute>();

                    // One existence query runs per enum value, so the cost grows with the number
                    // of CashSetting members.
                    if (!db.Settings.Any(w => w.SettingKey == (int)setting))
                    {
                        db.Settings.SingleInsert(new Settings() { SettingKey = (int)setting, SettingValue = descriptor.DefaultValue });
                    }
                }
            }

            // The cache is replaced only after the seeding context is disposed, so it already
            // contains the rows just inserted.
            GlobalPropertyCash.Instance().CashSettings = GetSettings();
        }

        /// <summary>
        /// Returns a new dictionary on every call, casting each stored integer key back to
        /// CashSetting. A stored key with no matching member still appears, as a numeric enum
        /// value. ToDictionary throws if two rows share a key.
        /// </summary>
        public static Dictionary<CashSetting, string> GetSettings()
        {
            using (var db = new SymeLorEntities())
            {
                return db.Settings.AsNoTracking().ToDictionary(k => (CashSetting)k.SettingKey, v => v.SettingValue);
            }
        }

        /// <summary>
        /// Upserts every pair in the dictionary and leaves settings absent from it untouched. It
        /// then reloads the whole cache from the database rather than patching it, so the cache
        /// also picks up rows written by others.
        /// </summary>
        public static void SetSettings(Dictionary<CashSetting, string> settings)
        {
            // The projection is lazy and is only enumerated when BulkMerge consumes it inside the
            // using block.
            var entities = settings.Select(s => new Settings
            {
                SettingKey = (int)s.Key,
                SettingValue = s.Value
            });

            using (var db = new SymeLorEntities())
            {
                // The merge inserts keys that are missing and updates the value of keys that
                // already exist.
                db.Settings.BulkMerge(entities);
            }

            GlobalPropertyCash.Instance().CashSettings = GetSettings();
        }

        /// <summary>
        /// Sets only the PaiedCash column of the row whose ID matches, through an update run in the
        /// database without loading the entity. The DocumentsModel passed in is not modified.
        /// </summary>
        public static void SetPaiedCash(DocumentsModel documents, bool paied)
        {
            using (var db = new SymeLorEntities())
            {
                db.Documents.Where(w => w.ID == documents.ID).UpdateFromQuery(u => new Documents { PaiedCash = paied });
            }
        }

        /// <summary>
        /// Same pattern as SetPaiedCash, applied to the PaiedPos column only.
        /// </summary>
        public static void SetPaiedPos(DocumentsModel documents, bool paied)
        {
            using (var db = new SymeLorEntities())
            {
                db.Documents.Where(w => w.ID == documents.ID).UpdateFromQuery(u => new Documents { PaiedPos = paied });
            }
        }

        /// <summary>
        /// Same pattern as SetPaiedCash, applied to the PaiedTicket column only.
        /// </summary>
        public static void SetPaiedTicket(DocumentsModel documents, bool paied)
        {
            using (var db = new SymeLorEntities())
            {
                db.Documents.Where(w => w.ID == documents.ID).UpdateFromQuery(u => new Documents { PaiedTicket = paied });
            }
        }

        /// <summary>
        /// Writes one setting, then patches the cache in place instead of reloading it.
        /// CashSettings must already be non-null, which Init or SetSettings ensures.
        /// </summary>
        public static void SetSetting(CashSetting cashSetting, string val)
        {
            using (var db = new SymeLorEntities())
            {
                db.Settings.SingleMerge(new Settings { SettingKey = (int)cashSetting, SettingValue = val });
            }

            if (GlobalPropertyCash.Instance().CashSettings.ContainsKey(cashSetting))
                GlobalPropertyCash.Instance().CashSettings[cashSetting] = val;
            else
                GlobalPropertyCash.Instance().CashSettings.Add(cashSetting, val);
        }

        /// <summary>
        /// Looks up an item by barcode, id or code through the context's GetItemForSell query,
        /// using today's date and the default, specific and customer price groups. It maps the
        /// first usable row to an ItemCashModel, attaches promotion triggers, then applies the
        /// customer-based promotion checks. It returns null when no row qualifies or when anything
        /// throws.
        /// </summary>
        public static ItemCashModel GetItemForSell(string barcode, long? itemId, string itemCode, long? defaultPriceGroup, long? custPriceGroup, DocumentsModel currDoc,
            long? specificPriceGroupsID)
        {
            Logger.DebugInfo("GetItemForSell barcode:" + barcode + " itemId:" + itemId + " itemCode:" + itemCode
                + " defaultPriceGroup:" + defaultPriceGroup + " custPriceGroup:" + custPriceGroup + " specificPriceGroupID:" + specificPriceGroupsID);
            using (var db = new SymeLorEntities())
            {
                try
                {
                    // Midnight of today in ticks serves both as the price-query date and as the
                    // promotion validity instant. A promotion whose ToDateTime is any time today
                    // or later therefore counts for the whole day.
                    var tickNow = DateTime.Now.Date.Ticks;
                    // Only rows with an open sell type or a positive default price qualify. For
                    // example, a fixed-price row with DefaultPrice 0 is skipped, and the next row
                    // is tried.
                    var item = db.GetItemForSell(tickNow, barcode, itemId, itemCode, defaultPriceGroup, specificPriceGroupsID, custPriceGroup).FirstOrDefault(w =>
                        w.SellType == (int)SellType.Open
                        || w.DefaultPrice > 0);

                    if (item == null)
                        return null;


                    // Numeric columns are cast straight to their enums. CashOnlyFidelity becomes
                    // true only when the stored value is exactly 1, and CashGender becomes a
                    // nullable Genders.
                    var res = new Common.Model.ItemCashModel
                    {
                        ID = item.ID,
                        ItemCode = item.ItemCode,
                        Description = item.Description,
                        UM = (UMs)item.UM,
                        VatId = item.VatId,
                        VatValue = item.VatValue,
                        CashCategoryId = item.CashCategory,
                        CashCategoryOrder = item.CashCategoryOrder,
                        ItemsState = (ItemsState)item.State,
                        ItemsType = (ItemsType)item.Type,
                        Promo = item.Promo,
                        SellType = (SellType)item.SellType,
                        DefaultPrice = item.DefaultPrice,
                        PriceGroupID = item.PriceGroupID,
                        PricePromo = item.PricePromo,
                        Take = item.Take,
                        Buy = item.Buy,
                        OnlyOne = item.OnlyOne,
                        ExtraPoint = item.ExtraPoint,
                        DepartmentId = item.DepartmentID,
                        MaxQuantityPromo = item.MaxQuantityPromo,
                        Variant1 = item.Variant1,
                        Variant2 = item.Variant2,

                        CashFromAge = item.CashFromAge,
                        CashToAge = item.CashToAge,
                        CashGender = item.CashGender.ToEnumOrNull<Genders>(),
                        CashMinPoint = item.CashMinPoint,
                        CashOnlyFidelity = item.CashOnlyFidelity == 1,
                        CashValidityPeriods = item.CashValidityPeriods
                    };

                    if (res == null || res.SellType != SellType.Open && res.DefaultPrice == 0)
                        return null;

                    // Triggers are loaded only for an item with a positive ID.
                    if ((res?.ID ?? 0) > 0)
                    {
                        // Selects the triggers whose target is this item and whose promotion
                        // window contains tickNow. The SellPromo navigation is included for the
                        // date filter.
                        var sellpromos = db.SellPromoTrigger
                            .Include(i => i.SellPromo)
                            .Where(v => v.SellPromo.FromDateTime <= tickNow && v.SellPromo.ToDateTime >= tickNow && v.ID_Item == res.ID);

                        // A missing trigger quantity becomes 1 here, while GetItemTriggerForCheck
                        // turns it into 0. A missing trigger value becomes 0.
                        var triggers = sellpromos.Select(trigger => new SellPromoTriggerModel
                        {
                            ItemId = trigger.ID_Item,
                            DiscountPrice = trigger.DiscountPrice,
                            TriggerQuantity = trigger.Quantity ?? 1,
                            TriggerValue = trigger.TriggerValue ?? 0,
                            TriggerItemId = trigger.TriggerItemID,
                            SellPromoID = trigger.ID_SellPromo,
                            TriggerGroupId = trigger.TriggerGroupID
                        }).ToArray();

                        // Triggers equal in target item, trigger item, quantity, discount price
                        // and group collapse to the first one. TriggerValue and SellPromoID are
                        // not part of the key, so the first duplicate's values win. For example,
                        // two promotions both giving item 5 at 1.50 for 2 units of item 5 leave
                        // one trigger.
                        var distinctTriggers = triggers.GroupBy(g => new { g.ItemId, g.TriggerItemId, g.TriggerQuantity, g.DiscountPrice, g.TriggerGroupId })
                            .Select(g => g.First()) // prendo il primo
                            .ToArray();

                        var pairTriggers = new List<SellPromoTriggerModel>();
                        var allTriggers = new List<SellPromoTriggerModel>();

                        // Classifies each distinct trigger into one of three cases.
                        foreach (var pt in distinctTriggers)
                        {
                            // A group trigger is expanded into the item IDs of its group, with one
                            // query per group trigger. The new model copies only the target item,
                            // discount, quantity and value, so TriggerItemId, SellPromoID and
                            // TriggerGroupId are not carried over.
                            if (pt.TriggerGroupId != null)
                            {
                                var groupItemIds = db.GroupLines.AsNoTracking().Where(w => w.GroupsID == pt.TriggerGroupId).Select(s => s.ItemID).ToArray();

                                allTriggers.Add(
                                    new SellPromoTriggerModel
                                    {
                                        ItemId = pt.ItemId,
                                        DiscountPrice = pt.DiscountPrice,
                                        TriggerQuantity = pt.TriggerQuantity,
                                        TriggerValue = pt.TriggerValue,
                                        GroupItemIDs = groupItemIds,
                                    });
                            }
                            else
                            {
                                // A trigger whose item triggers itself goes into both the pair
                                // list and the full list.
                                if (pt.ItemId == pt.TriggerItemId)
                                {
                                    pairTriggers.Add(pt);
                                    allTriggers.Add(pt);
                                }
                                else
                                {
                                    // A trigger fired by a different item goes only into the full
                                    // list.
                                    allTriggers.Add(pt);
                                }
                            }
                        }

                        // Both arrays are assigned only on this positive-ID path.
                        res.SellPromoTriggerModel = allTriggers.ToArray();
                        res.PairTriggerModel = pairTriggers.ToArray();

                    }

                    // The promotional fields just filled may be cleared again by the customer
                    // checks.
                    return checkAdvancedPromo(res, currDoc);
                }
                catch (Exception ex)
                {
                    // Errors are logged and reported the same way as "no item", so the caller sees
                    // only null.
                    Logger.Error(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns every line of one variant as models, in database order.
        /// </summary>
        static ItemVariantLineModel[] getVariants(long itemVariantID)
        {
            using (var db = new SymeLorEntities())
            {
                return db.ItemVariantLine.Where(pg => pg.ItemVariantID == itemVariantID).Select(pg => new ItemVariantLineModel
                {
                    ID = pg.ID,
                    ItemVariantID = pg.ItemVariantID,
                    Description = pg.Description,
                    VariantCode = pg.VariantCode
                }
                ).ToArray();
            }
        }


        /// <summary>
        /// Applies the item's advanced conditions against the current document: fidelity
        /// requirement, age range, gender, minimum points and time-of-day periods. When any
        /// condition fails, it clears every promotional field so the item sells at its normal
        /// price. Items without HasAdvancedOption pass through unchanged.
        /// </summary>
        static ItemCashModel checkAdvancedPromo(ItemCashModel itemCashModel, DocumentsModel currDoc)
        {
            try
            {
                var isNoPromo = false;
                // This is false for a null document, a null customer or an ID of 0 or less. Every
                // condition below that needs customer data then drops the promotion.
                var customerSelected = currDoc?.Customer?.ID > 0;

                if (itemCashModel.HasAdvancedOption)
                {
                    //Filtro Richiede Fidelity.
                    if (itemCashModel.CashOnlyFidelity && (currDoc?.FidelityCode).IsNullOrEmpties() && !customerSelected)
                    {
                        // A fidelity-only item keeps its promotion when the document has either a
                        // fidelity code or a selected customer; either one is enough.
                        isNoPromo = true;
                    }

                    // Check minimo e massimo età.
                    if (!isNoPromo && itemCashModel.CashFromAge != null || itemCashModel.CashToAge != null)
                    {
                        // Age rules need a selected customer with a birth date; without either,
                        // the promotion is dropped.
                        if (customerSelected)
                        {
                            if (currDoc.Customer.BirthDate.HasValue)
                            {
                                // Age is whole days since birth divided by 365 and truncated, with
                                // leap days not corrected. For example, 8,761 days gives 24.002,
                                // which truncates to 24.
                                var currentAge = (int)Math.Truncate((DateTime.Today - currDoc.Customer.BirthDate.Value.Date).TotalDays / 365);

                                // The lower bound is inclusive: an age equal to CashFromAge keeps
                                // the promotion.
                                if (itemCashModel.CashFromAge.HasValue)
                                {
                                    if (currentAge < itemCashModel.CashFromAge.Value)
                                        isNoPromo = true;
                                }
                                // The upper bound is inclusive too: an age equal to CashToAge
                                // keeps the promotion.
                                if (itemCashModel.CashToAge.HasValue)
                                {
                                    if (currentAge > itemCashModel.CashToAge.Value)
                                        isNoPromo = true;
                                }
                            }
                            else
                            {
                                isNoPromo = true;
                            }
                        }
                        else
                        {
                            isNoPromo = true;
                        }
                    }

                    // Check genere
                    if (!isNoPromo && itemCashModel.CashGender != null)
                    {
                        if (customerSelected)
                        {
                            // The customer's gender must equal the required one. A customer with
                            // no gender recorded fails a set gender rule.
                            if (itemCashModel.CashGender == currDoc.Customer.Gender)
                            { }
                            else
                            {
                                isNoPromo = true;
                            }
                        }
                        else
                        {
                            isNoPromo = true;
                        }
                    }

                    // Check minimo punti fidelity
                    if (!isNoPromo && itemCashModel.CashMinPoint != null)
                    {
                        if (customerSelected)
                        {
                            // A customer with null Points is treated as having 0. A CashMinPoint
                            // of 0 is therefore met by any selected customer.
                            if (itemCashModel.CashMinPoint <= (currDoc.Customer?.Points ?? 0))
                            { }
                            else
                            {
                                isNoPromo = true;
                            }
                        }
                        else
                        {
                            isNoPromo = true;
                        }
                    }

                    // CashValidityPeriodsInterval must not be null here, because Any() is called
                    // on it. When it is empty, there is no time restriction.
                    if (!isNoPromo && itemCashModel.CashValidityPeriodsInterval.Any())
                    {
                        // The current time of day is compared with each interval until one
                        // contains it.
                        var time = DateTime.Now.TimeOfDay;
                        var any = false;

                        foreach (var vpi in itemCashModel.CashValidityPeriodsInterval)
                        {
                            // Both comparisons are strict, so the exact FromTime and ToTime
                            // instants count as outside. An interval whose FromTime is later than
                            // its ToTime matches no time.
                            if (vpi.FromTime < time && vpi.ToTime > time)
                            {
                                any = true;
                                break;
                            }
                        }

                        if (!any)
                            isNoPromo = true;
                    }
                }

                // The reset covers promo price, take/buy quantities, extra points, both trigger
                // arrays, trigger value, the promo flag and discounts. DefaultPrice is left as it
                // was.
                if (isNoPromo)
                {
                    itemCashModel.PricePromo = null;
                    itemCashModel.Take = 0;
                    itemCashModel.Buy = 0;
                    itemCashModel.ExtraPoint = 0;
                    itemCashModel.PairTriggerModel = new SellPromoTriggerModel[0];
                    itemCashModel.SellPromoTriggerModel = new SellPromoTriggerModel[0];
                    itemCashModel.TriggerValue = 0;
                    itemCashModel.Promo = false;
                    itemCashModel.SellPromoDiscountModel = new SellPromoDiscountModel[0];
                }

                return itemCashModel;
            }
            catch (Exception ex)
            {
                // On error, the model is returned as it stood, so a check that throws leaves the
                // promotion in place.
                Logger.Error(ex);
                return itemCashModel;
            }
        }

        /// <summary>
        /// Returns every price group, blocked ones included, materialised before the context
        /// closes.
        /// </summary>
        public static IEnumerable GetPricesGroups()
        {
            using (var db = new SymeLorEntities())
            {
                return db.PriceGroups.Select(pg => new PriceGroupsModel
                {
                    ID = pg.ID,
                    Blocked = pg.Blocked,
                    CanDiscount = pg.CanDiscount,
                    CanPromo = pg.CanPromo,
                    Currency = (Currencies)pg.Currency,
                    MaxDiscountPercent = pg.MaxDiscountPercent,
                    CardDiscountPercent = pg.CardDiscountPercent,
                    PriceGroup = pg.PriceGroup
                }
                ).ToArray();
            }
        }

        /// <summary>
        /// A null id returns null without querying, and an unknown id also yields null.
        /// </summary>
        public static PriceGroupsModel GetPricesGroup(long? priceGroupidLocal)
        {
            if (!priceGroupidLocal.HasValue)
                return null;

            using (var db = new SymeLorEntities())
            {
                return db.PriceGroups.Where(pg => pg.ID == priceGroupidLocal).Select(pg => new PriceGroupsModel
                {
                    ID = pg.ID,
                    Blocked = pg.Blocked,
                    CanDiscount = pg.CanDiscount,
                    CanPromo = pg.CanPromo,
                    Currency = (Currencies)pg.Currency,
                    MaxDiscountPercent = pg.MaxDiscountPercent,
                    CardDiscountPercent = pg.CardDiscountPercent,
                    PriceGroup = pg.PriceGroup
                }
                ).FirstOrDefault();
            }
        }

        /// <summary>
        /// Restituisce il PriceGroup corrispondente all'utente match del codice.
        /// Applica sconti con scalto percentuale == 0 verranno scartati
        /// </summary>
        public static PriceGroupsModel GetCardPriceGroupByCustomerCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            // The trimmed code must equal CodeToShow exactly.
            var customerCode = code.Trim();

            long? priceGroupFromCustomer;

            using (var db = new SymeLorEntities())
            {
                // If several customers share the code, the first match is used. The result is null
                // when no customer matches or the customer has no price group.
                priceGroupFromCustomer = db.Customers.AsNoTracking().Where(w => w.CodeToShow == customerCode).Select(s => s.PriceGroup).FirstOrDefault();
            }

            var priceGroup = GetPricesGroup(priceGroupFromCustomer);

            // The group is returned only when its card discount is positive. For example, a
            // CardDiscountPercent of 0 or a missing group gives null, while 5 returns the group.
            return (priceGroup?.CardDiscountPercent ?? 0) <= 0 ? null : priceGroup;
        }

        /// <summary>
        /// Returns only balances flagged active, with brand and operation type cast to their enums.
        /// </summary>
        public static BalanceModel[] GetBalances()
        {
            using (var db = new SymeLorEntities())
            {
                return db.Balances.Where(b => b.Active == true).Select(b => new BalanceModel
                {
                    ID = b.ID,
                    Active = b.Active,
                    Balance = b.Balance,
                    BalanceBrand = (BalanceBrand)b.BalanceBrand,
                    BalanceGroup = b.BalanceGroup,
                    IpBalance = b.IpBalance,
                    Mask = b.Mask,
                    PluMax = b.PluMax,
                    PriceGroupId = b.PriceGroupId,
                    TypeOperation = (TypeOperation)b.TypeOperation
                }
                ).ToArray();
            }
        }

        /// <summary>
        /// Missing ticket flags on a department are read as false.
        /// </summary>
        public static DepartmentModel[] GetDepartments()
        {
            using (var db = new SymeLorEntities())
            {
                return db.Departments.Select(pg => new DepartmentModel
                {
                    ID = pg.ID,
                    Department = pg.Department,
                    DepartmentID = pg.DepartmentId,
                    EnabledTicket = pg.EnabledTicket ?? false,
                    EnabledTicketDiscount = pg.EnabledTicketDiscount ?? false,
                }).ToArray();
            }
        }

        /// <summary>
        /// Maps each item to the smallest positive TriggerValue among its triggers, ignoring
        /// promotion dates. For example, item 7 with triggers of 10 and 25 maps to 10. Any error
        /// yields an empty dictionary.
        /// </summary>
        public static Dictionary<long, double> GetItemTriggerValue()
        {
            try
            {
                using (var db = new SymeLorEntities())
                {
                    var res = db.SellPromoTrigger.Where(pg => (pg.TriggerValue != null && pg.TriggerValue > 0))
                        .Select(pg => new { ID_Item = pg.ID_Item, TriggerValue = pg.TriggerValue })
                            .GroupBy(g => g.ID_Item)
                                .Select(s => new { ID_Item = s.Key, Value = s.Min(m => m.TriggerValue.Value) })
                                    .AsEnumerable();

                    return res.ToDictionary(a => a.ID_Item, b => b.Value);
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                return new Dictionary<long, double>();
            }
        }

        /// <summary>
        /// Finds the triggers in which the given item fires a different item; self-triggers are
        /// excluded, since those reach sales through PairTriggerModel. No promotion date filter
        /// applies here.
        /// </summary>
        public static bool GetItemTriggerForCheck(long triggerItemId, out SellPromoTriggerModel[] sellPromoTriggers)
        {
            var lst = new List<SellPromoTriggerModel>();

            // The out array is set to empty before the try, so the caller gets an empty array,
            // never null, even when false is returned.
            sellPromoTriggers = new SellPromoTriggerModel[0];
            try
            {
                using (var db = new SymeLorEntities())
                {
                    lst.AddRange(db.SellPromoTrigger.AsNoTracking()
                        .Where(w => w.TriggerItemID == triggerItemId && w.TriggerItemID != w.ID_Item)
                        .Select(s => new SellPromoTriggerModel
                        {
                            DiscountPrice = s.DiscountPrice,
                            ItemId = s.ID_Item,
                            SellPromoID = s.ID_SellPromo,
                            TriggerQuantity = s.Quantity ?? 0,
                            TriggerItemId = s.TriggerItemID,
                            TriggerValue = s.TriggerValue ?? 0
                        }));
                }
                // Deduplication matches GetItemForSell's key except for the group id, which is not
                // selected here.
                sellPromoTriggers = lst.GroupBy(g => new { g.ItemId, g.TriggerItemId, g.TriggerQuantity, g.DiscountPrice })
                            .Select(g => g.First()) // prendo il primo
                            .ToArray();


                // True means the query ran, even when it found no triggers.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the drawer totals, creating the zeroed row first if it does not exist. Stored
        /// ticks are converted to DateTime values.
        /// </summary>
        public static CashContentModel GetCashContent()
        {
            CashContentModel res = null;

            using (var db = new SymeLorEntities())
            {
                var resDb = GetOrCreateCashContent(db);

                res = new CashContentModel
                {
                    ID = resDb.ID,
                    Cash = resDb.Cash,
                    Coupon = resDb.Coupon,
                    Credit = resDb.Credit,
                    Fidelity = resDb.Fidelity,
                    Pos = resDb.Pos,
                    Ticket = resDb.Ticket,
                    Total = resDb.Total,
                    LastOperation = resDb.LastOperation.ToDateTime(),
                    LastVariation = resDb.LastVariation.ToDateTime(),
                    LastReset = resDb.LastReset.ToDateTime()
                };
            }

            return res ?? new CashContentModel();
        }

        /// <summary>
        /// Uses the row with ID 0 as the single drawer record and works on the caller's context, so
        /// the caller controls its lifetime and transaction. The entity is read without tracking.
        /// When the row is missing, it is inserted with every amount at zero and LastVariation set
        /// to now. Errors are logged and rethrown.
        /// </summary>
        public static CashContent GetOrCreateCashContent(SymeLorEntities db)
        {
            try
            {
                var now = DateTime.Now;

                var resDb = db.CashContent.AsNoTracking().FirstOrDefault(w => w.ID == 0);

                if (resDb is null)
                {
                    resDb = new CashContent
                    {
                        ID = 0,
                        LastOperationDate = "",
                        LastVariationDate = "",
                        LastResetDate = "",
                        LastVariation = now.Ticks,
                        LastOperation = 0,
                        LastReset = 0,
                        Cash = 0,
                        Coupon = 0,
                        Credit = 0,
                        Fidelity = 0,
                        Pos = 0,
                        Ticket = 0,
                        Total = 0
                    };
                    // The inserted instance itself is returned, so callers can change and merge it
                    // like a loaded row.
                    db.CashContent.SingleInsert(resDb);
                }

                return resDb;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Applies one cash operation to the drawer totals and stores the operation, both inside
        /// one transaction. The operator is overwritten with the given user. An operation type not
        /// handled below throws inside the transaction delegate, before anything is written.
        /// </summary>
        public static void AddCashOperation(CashOperations cashOperations, string user)
        {
            using (var db = new SymeLorEntities())
            {
                db.ExecuteTransaction(executeTransaction =>
                {
                    // The row is read inside the transaction, so the update works from the latest
                    // stored totals.
                    var cashContent = GetOrCreateCashContent(db);

                    cashOperations.Operator = user;

                    switch (cashOperations.OperationType.ToEnum<CashOperationType>())
                    {
                        case CashOperationType.OpenCash:
                        case CashOperationType.Withdrawal:
                            // Opening the drawer and a withdrawal subtract each variation from its
                            // running total.
                            cashContent.Cash = Math.Round(cashContent.Cash - cashOperations.CashVariation, 2);
                            cashContent.Pos = Math.Round(cashContent.Pos - cashOperations.PosVariation, 2);
                            cashContent.Ticket = Math.Round(cashContent.Ticket - cashOperations.TicketVariation, 2);
                            cashContent.Coupon = Math.Round(cashContent.Coupon - cashOperations.CouponVariation, 2);
                            cashContent.Credit = Math.Round(cashContent.Credit - cashOperations.CreditVariation, 2);
                            cashContent.Fidelity = Math.Round(cashContent.Fidelity - cashOperations.FidelityVariation, 2);
                            break;

                        // Sales, deposits, transfers and checks add each variation, rounding each
                        // total to two decimals. For example, Cash 50 and Pos 30 with variations
                        // 10 and 5 become 60 and 35.
                        case CashOperationType.Sell:
                        case CashOperationType.Deposit:
                        case CashOperationType.Transfer:
                        case CashOperationType.Check:
                            cashContent.Cash = Math.Round(cashContent.Cash + cashOperations.CashVariation, 2);
                            cashContent.Pos = Math.Round(cashContent.Pos + cashOperations.PosVariation, 2);
                            cashContent.Ticket = Math.Round(cashContent.Ticket + cashOperations.TicketVariation, 2);
                            cashContent.Coupon = Math.Round(cashContent.Coupon + cashOperations.CouponVariation, 2);
                            cashContent.Credit = Math.Round(cashContent.Credit + cashOperations.CreditVariation, 2);
                            cashContent.Fidelity = Math.Round(cashContent.Fidelity + cashOperations.FidelityVariation, 2);
                            break;

                        // A refund also adds its variations, so it lowers the totals only when
                        // those variations are negative.
                        case CashOperationType.Refund:
                            cashContent.Cash = Math.Round(cashContent.Cash + cashOperations.CashVariation, 2);
                            cashContent.Pos = Math.Round(cashContent.Pos + cashOperations.PosVariation, 2);
                            cashContent.Ticket = Math.Round(cashContent.Ticket + cashOperations.TicketVariation, 2);
                            cashContent.Coupon = Math.Round(cashContent.Coupon + cashOperations.CouponVariation, 2);
                            cashContent.Credit = Math.Round(cashContent.Credit + cashOperations.CreditVariation, 2);
                            cashContent.Fidelity = Math.Round(cashContent.Fidelity + cashOperations.FidelityVariation, 2);
                            break;

                        // Cash is adjusted and the other five totals are reset to zero, so Total
                        // ends up equal to the new Cash.
                        case CashOperationType.Element:
                            cashContent.Cash = Math.Round(cashContent.Cash + cashOperations.CashVariation, 2);
                            cashContent.Pos = 0;
                            cashContent.Ticket = 0;
                            cashContent.Coupon = 0;
                            cashContent.Credit = 0;
                            cashContent.Fidelity = 0;
                            break;

                        default:
                            throw new InvalidOperationException(string.Format("CashOperationType {0} not managed.", cashOperations.OperationType.ToEnum<CashOperationType>()));
                    }

                    // Total is recomputed from the six rounded amounts instead of being
                    // incremented. With the example above and the other totals at zero, it is 95.
                    double total = cashContent.Cash + cashContent.Pos + cashContent.Ticket + cashContent.Coupon + cashContent.Credit + cashContent.Fidelity;

                    cashContent.Total = Math.Round(total, 2);

                    // LastOperation copies the operation's ticks, and LastOperationDate keeps the
                    // same instant as dd/MM/yyyy HH:mm:ss text.
                    cashContent.LastOperation = cashOperations.CreationDate;
                    cashContent.LastOperationDate = cashOperations.CreationDate.ToDateTime().ToString("dd/MM/yyyy HH:mm:ss");

                    // The updated row is merged before the operation is inserted, both inside the
                    // same transaction.
                    db.CashContent.SingleMerge(cashContent);
                    db.CashOperations.SingleInsert(cashOperations);
                });
            }
        }

        /// <summary>
        /// Zeroes every non-cash total on all CashContent rows in one database update. Each row's
        /// Total is set to its own Cash, which stays unchanged. Reset and operation timestamps take
        /// the same instant, and LastVariation is not touched.
        /// </summary>
        public static void ClearCashCounter()
        {
            var now = DateTime.Now;
            var nowTicks = now.Ticks;
            var nowText = now.ToString("dd/MM/yyyy HH:mm:ss");

            using (var db = new SymeLorEntities())
            {
                db.CashContent.UpdateFromQuery(u => new CashContent
                {
                    Coupon = 0,
                    Credit = 0,
                    Fidelity = 0,
                    Pos = 0,
                    Ticket = 0,
                    Total = u.Cash,
                    LastReset = nowTicks,
                    LastResetDate = nowText,
                    LastOperation = nowTicks,
                    LastOperationDate = nowText
                });

            }
        }
        /// <summary>
        /// Same as ClearCashCounter, but Cash and Total are set to the given counted amount.
        /// </summary>
        public static void AlignAndClearCashCounter(double cash)
        {
            var now = DateTime.Now;
            var nowTicks = now.Ticks;
            var nowText = now.ToString("dd/MM/yyyy HH:mm:ss");

            using (var db = new SymeLorEntities())
            {
                db.CashContent.UpdateFromQuery(u => new CashContent
                {
                    Cash = cash,
                    Coupon = 0,
                    Credit = 0,
                    Fidelity = 0,
                    Pos = 0,
                    Ticket = 0,
                    Total = cash,
                    LastReset = nowTicks,
                    LastResetDate = nowText,
                    LastOperation = nowTicks,
                    LastOperationDate = nowText
                });
            }
        }

        /// <summary>
        /// Returns code/ID pairs of the documents dated within the given day, from its midnight up
        /// to, but not including, the next midnight, whose OpenBill is null.
        /// </summary>
        internal static KeyValueLong[] GetTicketsFromDatetime(DateTime date)
        {
            long dateTickFrom, dateTickTo;

            dateTickFrom = date.Date.Ticks;
            dateTickTo = date.Date.AddDays(1).Date.Ticks;

            using (var db = new SymeLorEntities())
            {
                return db.Documents.Where(w => w.Date >= dateTickFrom && w.Date < dateTickTo && w.OpenBill == null)
                    .Select(s => new KeyValueLong() { Display = s.Code, Value = s.ID }).ToArray();
            }
        }

        /// <summary>
        /// Clears the daily-closing flag directly in the database; the cached copy of that flag is
        /// not updated. It then raises the closing counter by one from its cached value and writes
        /// it through SetSetting. For example, a counter of 41 becomes 42.
        /// </summary>
        public static void UpdateDailyClosing()
        {
            int closingValue;

            using (var db = new SymeLorEntities())
            {
                db.Settings.AsNoTracking().Where(w => w.SettingKey == (int)CashSetting.IsDailyCalling).UpdateFromQuery(u => new Settings { SettingValue = "0" });
            }

            closingValue = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.DailyClosingValue) + 1;

            SetSetting(CashSetting.DailyClosingValue, closingValue.ToString());
        }
        /// <summary>
        /// Reads the flag from the database rather than the cache. It is true only for the exact
        /// text "1", and a missing row gives false.
        /// </summary>
        public static bool DoDailyClosing()
        {
            string res;

            using (var db = new SymeLorEntities())
            {
                res = db.Settings.AsNoTracking().Where(w => w.SettingKey == (int)CashSetting.IsDailyCalling).Select(s => s.SettingValue).FirstOrDefault();
            }

            return res == "1";
        }

        /// <summary>
        /// restituisce l'item code corrispondente alla barcode passata
        /// </summary>
        public static string GetItemCode(string barcode)
        {
            // Input that IsNullOrEmpties reports as empty returns null without a query.
            if (barcode.IsNullOrEmpties())
                return null;

            using (var db = new SymeLorEntities())
            {
                try
                {
                    // Returns the code of the first item having any barcode equal to the input, or
                    // null when none matches.
                    var itemcode = db.Items.Where(w => w.Barcodes.Any(a => a.Barcode == barcode)).Select(s => s.ItemCode).FirstOrDefault();

                    return itemcode;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// restituisce il CeDiType secondo l'impostazione
        /// </summary>
        public static CeDiType GetCeDiType()
        {
            try
            {
                using (var db = new SymeLorEntities())
                {
                    // The stored text goes through ToIntOrNull and ToEnumOrNull. When either
                    // yields null, the enum's default value is returned.
                    var ceditype = db.Settings.AsNoTracking().Where(w => w.SettingKey == (int)CashSetting.CeDiType)
                        .Select(s => s.SettingValue).FirstOrDefault().ToIntOrNull().ToEnumOrNull<CeDiType>();

                    return ceditype.GetValueOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return default(CeDiType);
            }
        }
        /// <summary>
        /// Restituisce le taglie e i color dell'item passato.
        /// </summary>
        public static (List<ItemVariantLineModel> List1, List<ItemVariantLineModel> List2) GetItemVariantLines(long itemVariant1, long? itemVariant2 = null)
        {
            try
            {
                // Both lists are filled in one context. On error, the default tuple is returned,
                // with both lists null.
                List<ItemVariantLineModel> lines1;
                List<ItemVariantLineModel> lines2;

                using (var db = new SymeLorEntities())
                {
                    lines1 = db.ItemVariantLine.Where(w => w.ItemVariantID == itemVariant1).Select(s => new ItemVariantLineModel { ID = s.ID, ItemVariantID = s.ItemVariantID, Description = s.Description, VariantCode = s.VariantCode }).ToList();
                    lines2 = db.ItemVariantLine.Where(w => w.ItemVariantID == itemVariant2).Select(s => new ItemVariantLineModel { ID = s.ID, ItemVariantID = s.ItemVariantID, Description = s.Description, VariantCode = s.VariantCode }).ToList();

                    return (lines1, lines2);

                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return default;
            }
        }

        /// <summary>
        /// Restituisce i codici dei ticket presenti in db
        /// </summary>
        public static TicketsTypeModel[] GetTicketTypes()
        {
            // Returns every ticket type with its code, description and per-ticket value.
            using (var db = new SymeLorEntities())
            {
                return db.TicketsType.Select(pg => new TicketsTypeModel
                {
                    ID = pg.ID,
                    Code = pg.Code,
                    Description = pg.Description,
                    ValueForTicket = pg.ValueForTicket
                }
                ).ToArray();
            }
        }

        /// <summary>
        /// The sellable items of a till category for its showcase, by description, with the price
        /// and the promotion price GetItemForSell gives them (the customer's price group before
        /// the default one) and their image from the Image folder.
        /// </summary>
        public static ItemCashModel[] GetItemFromCashCategory(long cashCategoryId, long priceGroupId, long? custPriceGroupId)
        {
            var tickNow = DateTime.Now.Date.Ticks;

            using (var db = new SymeLorEntities())
            {
                // Only ID and image path are loaded first, ordered by description. That order is
                // kept in the result.
                var items = db.Items.AsNoTracking().Where(w => w.CashCategory == cashCategoryId).OrderBy(o => o.Description)
                    .Select(s => new { s.ID, s.ImagePath }).ToArray();

                // Runs one GetItemForSell query per item, without a specific price group, and
                // drops the items with no usable sell row. The resulting models carry no triggers
                // and skip the customer promotion checks.
                return items.Select(i => new
                {
                    Sell = db.GetItemForSell(tickNow, null, i.ID, null, priceGroupId, null, custPriceGroupId)
                        .FirstOrDefault(w => w.SellType == (int)SellType.Open || w.DefaultPrice > 0),
                    i.ImagePath
                })
                    .Where(w => w.Sell != null)
                    .Select(s =>
                    {
                        // Image paths are resolved under the Image folder of the application base
                        // directory.
                        var path = s.ImagePath.IsNullOrEmpties() ? null : System.IO.Path.Combine(AppContext.BaseDirectory, "Image", s.ImagePath);
                        var item = new ItemCashModel
                        {
                            ID = s.Sell.ID,
                            ItemCode = s.Sell.ItemCode,
                            Description = s.Sell.Description,
                            SellType = (SellType)s.Sell.SellType,
                            DefaultPrice = s.Sell.DefaultPrice,
                            PriceGroupID = s.Sell.PriceGroupID,
                            PricePromo = s.Sell.PricePromo,
                            ImagePath = s.ImagePath
                        };
                        // A missing or empty path, or a file that does not exist, leaves Image
                        // unset without failing the item.
                        if (path != null && System.IO.File.Exists(path))
                            item.Image = System.IO.File.ReadAllBytes(path).ToBitmapImage();
                        return item;
                    }).ToArray();
            }
        }

        /// <summary>
        /// Inserts or updates a customer from the model, converting dates to ticks. A null
        /// BirthDate stays null, while Gender and CodeType become nullable integers. It returns
        /// false, after logging, on any error.
        /// </summary>
        public static bool AddClient(CustomerModel customerModel)
        {
            using (var db = new SymeLorEntities())
            {
                try
                {
                    var client = new Customers
                    {
                        ID = customerModel.ID,
                        Cell = customerModel.Cell,
                        Email = customerModel.Email,
                        Address = customerModel.Address,
                        Customer = customerModel.Customer,
                        Fax = customerModel.Fax,
                        Country = customerModel.Country,
                        City = customerModel.City,
                        Bank = customerModel.Bank,

                        CreatedBy = customerModel.CreatedBy,
                        CreationDate = customerModel.CreationDate.Ticks,

                        FiscalCode = customerModel.FiscalCode,
                        IBAN = customerModel.IBAN,
                        PostalCode = customerModel.PostalCode,
                        Province = customerModel.Province,
                        SdiCode = customerModel.CodeSdi,
                        Tel = customerModel.Tel,
                        VatNumber = customerModel.VatNumber,
                        WebSite = customerModel.WebSite,
                        PriceGroup = customerModel._PriceGroupidLocal,
                        BirthDate = customerModel.BirthDate?.Ticks,
                        Genders = customerModel.Gender.ToIntOrNull(),

                        CodeToShow = customerModel.CodeToShow,
                        CodeType = customerModel.CodeType.ToIntOrNull(),
                        ExternalID = customerModel.ExternalID,
                        UpdateDate = customerModel.UpdateDate.Ticks,
                        UpdateBy = customerModel.UpdateBy,
                        Points = customerModel.Points,
                    };

                    // The merge updates the row whose key matches the model's ID, or inserts it
                    // when none exists.
                    db.Customers.SingleMerge(client);

                    return true;

                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return false;
                }
            }
        }


    }
}
