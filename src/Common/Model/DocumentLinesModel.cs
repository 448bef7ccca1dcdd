using System;
using System.ComponentModel;
using System.Linq;
using Common.Enum;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace Common.Model
{
    /// <summary>
    /// A line of a bill. The screen rows bind to it; DataChanged tells them to read the values
    /// again after the line has been changed.
    /// </summary>
    public class DocumentLinesModel : Models, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public long DocumentId { get; set; }
        public DocumentLineType DocLineType { get; set; }
        public long? ItemId { get; set; }
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public UMs? UM { get; set; }
        public SellType _sellType { get; set; }
        public double Quantity { get; set; }
        public double UnitPrice { get; set; }
        public double? DiscountUnitPrice { get; set; }
        public double VatValue { get; set; }
        public double TotalDiscount { get; set; }
        public double TotalLineVat { get; set; }
        public double TotalLineNoVat { get; set; }
        public long PriceGroupID { get; set; }
        public int ExtraPoint { get; set; }
        public string ItemDepartment { get; set; }
        public long? ItemDepartmentId { get; set; }
        public long? Variant1 { get; set; }
        public long? Variant2 { get; set; }
        public long? ReturnedOfLineID { get; set; }
        public double? ReturnedQuantity { get; set; }
        public bool Returned { get; set; }
        public string Info { get; set; }
        public string Coupons { get; set; }
        public string TicketNo { get; set; }
        public bool Closed { get; set; }
        public bool Confirmed { get; set; }
        public double? CashIn { get; set; }
        public double? CashOut { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string UpdateBy { get; set; }
        public DateTime UpdateDate { get; set; }

        /// <summary>Ticked in the lists where several lines can be chosen.</summary>
        public bool Selected { get; set; }

        /// <summary>The unit price charged: the discounted price when there is one.</summary>
        public double _price
        {
            get
            {
                return DiscountUnitPrice ?? UnitPrice;
            }
        }

        /// <summary>The discount in percent of the unit price, or null without a discount price.</summary>
        public double? _priceDiscountPerc
        {
            get
            {
                if (!DiscountUnitPrice.HasValue || UnitPrice == 0)
                {
                    return null;
                }
                return Math.Round((UnitPrice - DiscountUnitPrice.Value) / UnitPrice * 100, 2);
            }
        }

        public void DataChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Takes the chosen variants: their IDs, and their descriptions after the item's.
        /// </summary>
        public void SetVariants(string description, ItemVariantSelectedModel selectedVariant)
        {
            Variant1 = selectedVariant?.SelectedVariantLineID1?.ID;
            Variant2 = selectedVariant?.SelectedVariantLineID2?.ID;

            var variants = new[] { selectedVariant?.SelectedVariantLineID1?.Description, selectedVariant?.SelectedVariantLineID2?.Description }
                .Where(w => !string.IsNullOrWhiteSpace(w));
            Description = string.Join(" ", new[] { description }.Concat(variants));
        }

        /// <summary>
        /// Makes this the text line that opens and closes the invoice made from a receipt: it
        /// names the receipt and carries its totals.
        /// </summary>
        public void InitStartEndCustomerInvoice(string user, DateTime date, int cashCode, string code, double totalDiscount, double totalNoVat, double total, bool closed)
        {
            CreatedBy = user;
            UpdateBy = user;
            CreationDate = date;
            UpdateDate = date;
            DocLineType = DocumentLineType.Content;
            Description = $"Scontrino n. {code} del {date:g} - Cassa {cashCode}";
            Info = $"SCONTRINO|{date:g}|CASSA {cashCode}|{code}";
            TicketNo = code;
            Quantity = 0;
            UnitPrice = 0;
            VatValue = 0;
            TotalDiscount = totalDiscount;
            TotalLineNoVat = totalNoVat;
            TotalLineVat = total;
            Closed = closed;
            Confirmed = closed;
        }
    }
}
