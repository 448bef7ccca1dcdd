using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace DbCashManager
{
    public partial class SymeLorEntities
    {
        /// <summary>
        /// Items whose barcode, ID or code is the one given, one row for each price group that
        /// prices the item, in the order the till's price wins: the customer's group when it is
        /// not the default one, then the specific group, then the default one; an item that none
        /// of them prices comes once at price 0. Each row carries the promotion on the item that
        /// is active at <paramref name="ticks"/> (the one that started last), if any.
        /// </summary>
        public virtual IEnumerable<GetItemForSell_Result> GetItemForSell(long ticks, string barcode, long? itemId, string itemCode,
            long? defaultPriceGroup, long? specificPriceGroupId, long? custPriceGroup)
        {
            var groups = new[] { custPriceGroup != defaultPriceGroup ? custPriceGroup : null, specificPriceGroupId, defaultPriceGroup }
                .Where(g => g.HasValue).Select(g => g.Value).Distinct().ToList();

            var items = Items.AsNoTracking()
                .Where(i => (barcode != null && i.Barcodes.Any(b => b.Barcode == barcode))
                    || (itemId != null && i.ID == itemId)
                    || (itemCode != null && i.ItemCode == itemCode))
                .Select(i => new { Item = i, i.VAT.VatValue, CashCategoryOrder = (int?)i.CashCategories.CashOrder })
                .ToList();
            var ids = items.Select(i => i.Item.ID).ToList();

            var prices = PriceTable.AsNoTracking()
                .Where(p => ids.Contains(p.ItemID) && groups.Contains(p.PriceGroupID))
                .ToList();
            var promos = SellPromoLines.AsNoTracking().Include(l => l.SellPromo)
                .Where(l => ids.Contains(l.ID_Item) && l.SellPromo.FromDateTime <= ticks && l.SellPromo.ToDateTime >= ticks)
                .OrderByDescending(l => l.SellPromo.FromDateTime).ThenByDescending(l => l.ID)
                .ToList();

            var rows = (from g in groups
                        from i in items
                        from p in prices.Where(p => p.ItemID == i.Item.ID && p.PriceGroupID == g)
                        select new { i, g, p.Price })
                .Concat(from i in items where !prices.Any(p => p.ItemID == i.Item.ID) select new { i, g = defaultPriceGroup ?? 0, Price = 0.0 });

            return (from r in rows
                    let i = r.i
                    let promo = promos.FirstOrDefault(l => l.ID_Item == i.Item.ID)
                    select new GetItemForSell_Result
                    {
                        ID = i.Item.ID,
                        ItemCode = i.Item.ItemCode,
                        Description = i.Item.Description,
                        UM = i.Item.UM,
                        VatId = i.Item.VatID,
                        VatValue = i.VatValue,
                        CashCategory = i.Item.CashCategory,
                        CashCategoryOrder = i.CashCategoryOrder,
                        DepartmentID = i.Item.DepartmentID,
                        State = i.Item.State,
                        Type = i.Item.Type,
                        SellType = i.Item.SellType,
                        Variant1 = i.Item.Variant1,
                        Variant2 = i.Item.Variant2,
                        PriceGroupID = r.g,
                        DefaultPrice = r.Price,
                        Promo = promo != null,
                        PricePromo = promo?.PricePromo,
                        Take = promo?.Take ?? 0,
                        Buy = promo?.Buy ?? 0,
                        OnlyOne = promo?.OnlyOne ?? false,
                        ExtraPoint = promo?.ExtraPoint ?? 0,
                        MaxQuantityPromo = promo?.MaxQuantityPromo ?? 0,
                        CashOnlyFidelity = promo?.SellPromo.CashOnlyFidelity,
                        CashFromAge = promo?.SellPromo.CashFromAge,
                        CashToAge = promo?.SellPromo.CashToAge,
                        CashGender = promo?.SellPromo.CashGender,
                        CashMinPoint = promo?.SellPromo.CashMinPoint,
                        CashValidityPeriods = promo?.SellPromo.CashValidityPeriods
                    }).ToList();
        }
    }
}
