using System;
using System.Linq;
using Common.Enum;
using Common.Model;
using StandardHelper.Enum;

namespace DbCashManager
{
    public partial class SymeLorEntities
    {
        // The Sell operation of the sale that UpdateCashContent put in the drawer, whose other
        // tenders UpdateDocuments then adds from the bill, and whether that sale is a void.
        private CashOperations _sale;
        private bool _isVoid;

        /// <summary>
        /// Puts a closed sale in the drawer totals, or takes a voided one out: the cash it leaves
        /// in the till (<paramref name="totalCalc"/>, cash less change) goes to Cash, and the
        /// movement is logged as a Sell operation of <paramref name="user"/>, with the fiscal
        /// printer's refund and hopper counters in its info. UpdateDocuments, in the same
        /// transaction, adds the bill's other tenders each to its own part. Returns the totals.
        /// </summary>
        public CashContent UpdateCashContent(bool isVoid, double? refundCounter, string user, double totalCollected,
            double? hopperCounter, double totalCalc)
        {
            var now = DateTime.Now;
            var variation = isVoid ? -totalCalc : totalCalc;
            GetOrCreateCashContent();
            var cashContent = CashContent.Find(0L);

            cashContent.Cash = Math.Round(cashContent.Cash + variation, 2);
            cashContent.Total = Math.Round(cashContent.Cash + cashContent.Pos + cashContent.Ticket + cashContent.Coupon + cashContent.Credit + cashContent.Fidelity, 2);
            cashContent.LastOperation = now.Ticks;
            cashContent.LastOperationDate = now.ToString("dd/MM/yyyy HH:mm:ss");

            _isVoid = isVoid;
            _sale = CashOperations.Add(new CashOperations
            {
                CreationDate = now.Ticks,
                OperationType = (int)CashOperationType.Sell,
                Operator = user,
                CashVariation = variation,
                TotalVariation = variation,
                AdditionalInfo = $"Incassato {totalCollected:0.00}; resi {refundCounter:0.00}; hopper {hopperCounter:0.00}"
            });
            SaveChanges();

            return cashContent;
        }

        /// <summary>
        /// Closes the bill's document under the number its receipt got: it leaves its slot,
        /// takes the kind of document (<paramref name="documentType"/>, else invoice or fiscal
        /// receipt), the date, the totals and payments the bill has now, and its lines get the
        /// receipt number and count against the lines they return. A pre-bill and the printer's
        /// sales counter go in its info; an invoice's <paramref name="numerationType"/> is
        /// already in its number. The bill's tenders other than cash go in the drawer with the
        /// sale UpdateCashContent logged. A void leaves the receipt as it was, under its own
        /// number, marked void, with the void's number in its info.
        /// </summary>
        public void UpdateDocuments(DocumentsModel bill, string ticketNo, bool forInvoice, bool preBill, double[] tickets,
            string salesCounter, DateTime now, string user, DocumentType? documentType, NumerationType? numerationType)
        {
            var document = Documents.Find(bill.ID);

            if (_sale != null)
            {
                var sign = _isVoid ? -1 : 1;
                var cashContent = CashContent.Find(0L);
                _sale.PosVariation = sign * (bill.PaymentPos ?? 0);
                _sale.TicketVariation = sign * (bill.PaymentTicket ?? 0);
                _sale.CouponVariation = sign * (bill.PaymentCoupon ?? 0);
                _sale.CreditVariation = sign * (bill.Credits ?? 0);
                _sale.FidelityVariation = sign * (bill.PaymentFidelity ?? 0);
                _sale.TotalVariation = Math.Round(_sale.CashVariation + _sale.PosVariation + _sale.TicketVariation + _sale.CouponVariation + _sale.CreditVariation + _sale.FidelityVariation, 2);
                cashContent.Pos = Math.Round(cashContent.Pos + _sale.PosVariation, 2);
                cashContent.Ticket = Math.Round(cashContent.Ticket + _sale.TicketVariation, 2);
                cashContent.Coupon = Math.Round(cashContent.Coupon + _sale.CouponVariation, 2);
                cashContent.Credit = Math.Round(cashContent.Credit + _sale.CreditVariation, 2);
                cashContent.Fidelity = Math.Round(cashContent.Fidelity + _sale.FidelityVariation, 2);
                cashContent.Total = Math.Round(cashContent.Cash + cashContent.Pos + cashContent.Ticket + cashContent.Coupon + cashContent.Credit + cashContent.Fidelity, 2);
            }

            if (_isVoid)
            {
                document.UpdateDate = now.Ticks;
                document.UpdateBy = user;
                document.IsVoid = document.Reverted = true;
                document.Info = string.Join(" ", new[] { document.Info, "Annullo " + ticketNo }.Where(w => !string.IsNullOrEmpty(w)));
                SaveChanges();
                return;
            }

            document.Code = ticketNo;
            document.Type = (int)(documentType ?? (forInvoice ? DocumentType.Invoices : DocumentType.Fiscal));
            document.Date = now.Ticks;
            document.UpdateDate = now.Ticks;
            document.UpdateBy = user;
            document.OpenBill = null;
            document.Closed = true;
            document.IsVoid = bill.IsVoid;
            document.CustomerId = bill.Customer != null && bill.Customer.ID != 0 ? (long?)bill.Customer.ID : null;
            document.FidelityCard = bill.FidelityCode;
            document.Total = bill.Total;
            document.TotalNoVat = bill.TotalNoVat;
            document.TotalRow = bill.TotalRow;
            document.TotalItems = bill.TotalItems;
            document.TotalPoint = bill.TotalPoint;
            document.TotalDiscount = bill.TotalDiscount;
            document.TotalDiscountRow = bill.TotalDiscountRow;
            document.TotalDiscountHeader = bill.TotalDiscountHeader;
            document.TotalToPaid = bill.TotalToPaid;
            document.PaymentCash = bill.PaymentCash;
            document.PaymentPos = bill.PaymentPos;
            document.PaymentTicket = bill.PaymentTicket;
            document.PaymentTicketCollected = bill.PaymentTicketCollected;
            document.PaymentCoupon = bill.PaymentCoupon;
            document.PaymentFidelity = bill.PaymentFidelity;
            document.Credits = bill.Credits;
            document.Quotations = bill.Quotation;
            document.CashIn = bill.CashIn;
            document.CashOut = bill.CashOut;
            document.Coupons = bill.Coupons;
            document.TicketsTypeID = bill.TicketsTypeID;
            document.TicketSingleValue = bill.TicketSingleValue;
            document.TicketsNumber = tickets != null && tickets.Length > 0 ? tickets.Length : bill.TicketsNumber;
            document.Info = string.Join(" ", new[] { preBill ? "Preconto" : null, bill.Info, "RT " + salesCounter }.Where(w => !string.IsNullOrEmpty(w)));

            foreach (var line in DocumentLines.Where(w => w.DocumentId == bill.ID).ToList())
            {
                line.Closed = true;
                line.TicketNo = ticketNo;
                MarkReturned(line);
            }

            SaveChanges();
        }

        /// <summary>
        /// Counts a return line against the line it returns (ReturnedOfLineID): ReturnedQuantity
        /// adds up the returned quantities, which are negative, and the line is Returned once
        /// nothing of it is left.
        /// </summary>
        internal void MarkReturned(DocumentLines line)
        {
            var returned = line.ReturnedOfLineID == null ? null : DocumentLines.Find(line.ReturnedOfLineID.Value);
            if (returned == null)
                return;
            returned.ReturnedQuantity = (returned.ReturnedQuantity ?? 0) + line.Quantity;
            returned.Returned = returned.Quantity + returned.ReturnedQuantity <= 0;
        }
    }
}
