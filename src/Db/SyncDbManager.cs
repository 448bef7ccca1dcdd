/*
 * Loads the cash categories once, when the class is first used, into a static dictionary keyed by
 * category ID. Each model carries its VAT code and value. The query includes the VAT entity so
 * those fields can be read while each row is copied into a CashCategoryModel.
 */
using Common.Model;
using DbCashManager;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Controls;

namespace SymeLor.Db
{
    public static class SyncDbManager
    {

        public static Dictionary<long, CashCategoryModel> CashCategories;

        static SyncDbManager()
        {
            CashCategories = new Dictionary<long, CashCategoryModel>();
            InitDb();
        }

        private static void InitDb()
        {
            using (SymeLorEntities context = new SymeLorEntities(true, 10))
            {
                CashCategories = context.CashCategories
                    .Include(i => i.VAT).AsEnumerable()
                    .Select(s => new CashCategoryModel()
                    {
                        ID = s.ID,
                        CashOrder = s.CashOrder ?? 1000,
                        Color = s.Color,
                        Name = s.Name,
                        VatId = s.VatID,
                        VatCode = s.VAT.VatCode,
                        VatValue = s.VAT.VatValue,
                        ImagePath = s.ImagePath,
                    }).OrderBy(o => o.CashOrder)
                    .ThenBy(o => o.Name)
                    .ToDictionary(d => d.ID);
            }

        }

        private static void SyncDb()
        {
        }

    }
}
