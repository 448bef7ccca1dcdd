using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A bill: its lines, customer, loyalty card, totals and payments. DataChanged tells what is
    /// bound to it to read the values again.
    /// </summary>
    public class DocumentsModel : Models, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DocumentsModel()
        {
            DocLinesModel = new List<DocumentLinesModel>();
            CouponsList = new List<CouponModel>();
        }

        public DocumentsModel(DocumentType documentType) : this()
        {
            DocumentType = documentType;
        }

        public DocumentType DocumentType { get; set; }
        public string DocumentCode { get; set; }
        public DateTime Date { get; set; }
        public long NumerationID { get; set; }
        public long _warehouseId { get; set; }
        public bool Closed { get; set; }
        public bool IsVoid { get; set; }
        public bool Reverted { get; set; }
        public string Info { get; set; }

        public CustomerModel Customer { get; set; }
        public string FidelityCode { get; set; }
        public GiftCardsModel GiftCard { get; set; }
        /// <summary>Code of the coupon the bill's total has been discounted by.</summary>
        public string Coupons { get; set; }
        /// <summary>Coupons read for this bill.</summary>
        public List<CouponModel> CouponsList { get; set; }
        public List<DocumentLinesModel> DocLinesModel { get; set; }

        public double Total { get; set; }
        public double TotalNoVat { get; set; }
        public double TotalDiscount { get; set; }
        public double TotalDiscountHeader { get; set; }
        public double TotalDiscountRow { get; set; }
        public double TotalDiscountReturn { get; set; }
        public int TotalRow { get; set; }
        public int TotalItems { get; set; }
        public int TotalPoint { get; set; }
        public double? TotalToPaid { get; set; }
        /// <summary>Rounding of the total.</summary>
        public double? Quotation { get; set; }

        public double? PaymentCash { get; set; }
        public double? PaymentPos { get; set; }
        public double? PaymentTicket { get; set; }
        public double? PaymentTicketCollected { get; set; }
        public double? PaymentCoupon { get; set; }
        public double? PaymentFidelity { get; set; }
        public double? Credits { get; set; }
        /// <summary>All that has been paid.</summary>
        public double? Sunken { get; set; }
        /// <summary>What has been paid beyond the total (the change).</summary>
        public double? Rest { get; set; }
        public double? CashIn { get; set; }
        public double? CashOut { get; set; }

        public long? TicketsTypeID { get; set; }
        public int? TicketsNumber { get; set; }
        public double? TicketSingleValue { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string UpdateBy { get; set; }
        public DateTime UpdateDate { get; set; }

        /// <summary>ID of the bill's customer, 0 without one.</summary>
        public long _custId
        {
            get
            {
                return Customer?.ID ?? 0;
            }
        }

        public void DataChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
