/*
 * Holds one sellable item for the cash register: codes, VAT, unit, dimensions, category and
 * department, barcodes, PLUs, promotion and price tables, and eligibility limits such as age,
 * gender, points and time windows. The constructor gives the collection properties it sets empty
 * arrays. Assigning CashValidityPeriods parses the string into CashValidityPeriodsInterval, and
 * HasAdvancedOption reports whether any eligibility limit is set.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Common.Enum;
using StandardHelper.Enum;
using Common.Helper.Extention;

namespace Common.Model
{
    [Serializable]
    public class ItemCashModel : Models
    {
        /// <summary>
        /// The raw validity string. The parsed interval array is kept in step with it only through
        /// the CashValidityPeriods setter.
        /// </summary>
        private string _cashValidityPeriods;
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public long VatId { get; set; }
        public double VatValue { get; set; }
        public UMs UM { get; set; }
        public int PxC { get; set; }
        public string Brand { get; set; }
        public SellType SellType { get; set; }
        public ItemsType ItemsType { get; set; }
        public ItemsState ItemsState { get; set; }
        public long CategoryId { get; set; }
        public string CategoryNames { get; set; }
        public double Volume { get; set; }
        public double Weight { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public double Thickness { get; set; }

        public bool Promo { get; set; }

        public long? CashCategoryId { get; set; }
        public int? CashCategoryOrder { get; set; }
        public long? DepartmentId { get; set; }
        public string Department { get; set; }


        public BarcodeModel[] Barcodes { get; set; }
        public SellPromoDiscountModel[] SellPromoDiscountModel { get; set; }
        public SellPromoTakeBuyModel[] SellPromoTakeBuyModel { get; set; }
        public SellPromoTriggerModel[] SellPromoTriggerModel { get; set; }
        public SellPromoExtraPointModel[] SellPromoExtraPointModel { get; set; }
        public SellPromoTriggerModel[] PairTriggerModel { get; set; }
        public PluModel[] PluModels { get; set; }
        public PriceTableModel[] PriceTable { get; set; }

        public double DefaultPrice { get; set; }
        public long PriceGroupID { get; set; }
        public double? PricePromo { get; set; }

        public int Take { get; set; }
        public int Buy { get; set; }
        public bool OnlyOne { get; set; }
        public int ExtraPoint { get; set; }
        public double MaxQuantityPromo { get; set; }
        public double TriggerValue { get; set; }
        public bool CashOnlyFidelity { get; set; }
        public int? CashFromAge { get; set; }
        public int? CashToAge { get; set; }
        public Genders? CashGender { get; set; }
        public int? CashMinPoint { get; set; }
        /// <summary>
        /// True when any eligibility limit is set. The null check is needed because
        /// CashValidityPeriodsInterval stays null until CashValidityPeriods is assigned for the
        /// first time.
        /// </summary>
        public bool HasAdvancedOption
        {
            get
            {
                return CashOnlyFidelity || CashFromAge.HasValue || CashToAge.HasValue || CashGender.HasValue || CashMinPoint.HasValue || (CashValidityPeriodsInterval != null && CashValidityPeriodsInterval.Any());
            }
        }

        public string CashValidityPeriods
        {
            get
            {
                return _cashValidityPeriods;
            }
            // Re-parses on every assignment, so the string and the intervals always match.
            set
            {
                _cashValidityPeriods = value;
                CashValidityPeriodsInterval = getValidityPeriodsInterval(value);
            }
        }

        public BitmapImage Image { get; set; }
        public string ImagePath { get; set; }

        /// <summary>
        /// Only the CashValidityPeriods setter writes this.
        /// </summary>
        public ValidityPeriodsInterval[] CashValidityPeriodsInterval { get; private set; }

        public long? Variant1 { get; set; }
        public long? Variant2 { get; set; }

        /// <summary>
        /// Sets empty arrays for barcodes, PLUs, the four promotion arrays and the price table, and
        /// an empty image.
        /// </summary>
        public ItemCashModel()
        {
            Barcodes = System.Array.Empty<BarcodeModel>();
            PluModels = Array.Empty<PluModel>();
            SellPromoDiscountModel = Array.Empty<SellPromoDiscountModel>();
            SellPromoTakeBuyModel = Array.Empty<SellPromoTakeBuyModel>();
            SellPromoTriggerModel = Array.Empty<SellPromoTriggerModel>();
            SellPromoExtraPointModel = Array.Empty<SellPromoExtraPointModel>();
            PriceTable = Array.Empty<PriceTableModel>();
            Image = new BitmapImage();
        }

        /// <summary>
        /// Expects segments separated by ';', each written as "HH:mm-HH:mm". A segment without
        /// exactly one '-', or whose sides are not both hour:minute, is skipped. For example,
        /// "08:00-12:30;14:00-13:00" yields one interval, 08:00:00 to 12:30:59. Any exception
        /// discards the intervals already parsed and returns an empty array.
        /// </summary>
        private ValidityPeriodsInterval[] getValidityPeriodsInterval(string validityPeriods)
        {
            try
            {
                var list = new System.Collections.Generic.List<ValidityPeriodsInterval>();
                if (!validityPeriods.IsNullOrEmpties())
                {
                    var allFasce = validityPeriods.Split(';');
                    if (allFasce.Any())
                    {
                        foreach (var fascia in allFasce)
                        {
                            var hourMinutes = fascia.Split('-');
                            if (hourMinutes.Length == 2)
                            {
                                var strTimeFrom = hourMinutes[0].Split(':');
                                var strTimeTo = hourMinutes[1].Split(':');

                                if (strTimeFrom.Length == 2 && strTimeTo.Length == 2)
                                {
                                    var from = new TimeSpan(strTimeFrom[0].ToInt(), strTimeFrom[1].ToInt(), 0);
                                    // Seconds are set to 59 so the whole end minute counts as
                                    // inside the interval.
                                    var to = new TimeSpan(strTimeTo[0].ToInt(), strTimeTo[1].ToInt(), 59);

                                    // Equal or reversed bounds are dropped, so a window that
                                    // crosses midnight, such as 22:00-02:00, produces no interval.
                                    if (from >= to)
                                    {
                                        continue;
                                    }

                                    list.Add(new ValidityPeriodsInterval()
                                    {
                                        FromTime = from,
                                        ToTime = to
                                    });
                                }
                            }
                        }
                    }
                }
                return list.ToArray();
            }
            catch (Exception)
            {
                return new ValidityPeriodsInterval[] { };
            }
        }
    }
}
