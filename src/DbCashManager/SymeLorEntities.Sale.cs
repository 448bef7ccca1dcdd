using System;
using System.Linq;
using Common.Enum;
using Common.Model;
using StandardHelper.Enum;

namespace DbCashManager
{
    public partial class SymeLorEntities
    {
        /// <summary>
        /// Puts a closed sale in the drawer totals, or takes a voided one out: what the payments
        /// left in the till (<paramref name="totalCalc"/>) is added to Cash and Total, and the
        /// movement is logged as a Sell operation of <paramref name="user"/>, with the fiscal
        /// printer's refund and hopper counters in its info. Returns the updated totals.
        /// </summary>
        public CashContent UpdateCashContent(bool isVoid, double? refundCounter, string user, double totalCollected,
            double? hopperCounter, double totalCalc)
        {
            var now = DateTime.Now;
            var variation = isVoid ? -totalCalc : totalCalc;
            var cashContent = GetOrCreateCashContent();

            cashContent.Cash = Math.Round(cashContent.Cash + variation, 2);
            cashContent.Total = Math.Round(cashContent.Cash + cashContent.Pos + cashContent.Ticket + cashContent.Coupon + cashContent.Credit + cashContent.Fidelity, 2);
            cashContent.LastOperation = now.Ticks;
            cashContent.LastOperationDate = now.ToString("dd/MM/yyyy HH:mm:ss");

            CashContent.SingleMerge(cashContent);
            CashOperations.SingleInsert(new CashOperations
            {
                CreationDate = now.Ticks,
                OperationType = (int)CashOperationType.Sell,
                Operator = user,
                CashVariation = variation,
                TotalVariation = variation,
                AdditionalInfo = $"Incassato {totalCollected:0.00}; resi {refundCounter:0.00}; hopper {hopperCounter:0.00}"
            });

            return cashContent;
        }

        /// <summary>
        /// Closes the bill's document under the number its receipt got: it leaves its slot,
        /// takes the kind of document (<paramref name="documentType"/>, else invoice or fiscal
        /// receipt), the date, the totals and payments the bill has now, and its lines get the
        /// receipt number. A pre-bill and the printer's sales counter go in its info; an
        /// invoice's <paramref name="numerationType"/> is already in its number.
        /// </summary>
        public void UpdateDocuments(DocumentsModel bill, string ticketNo, bool forInvoice, bool preBill, double[] tickets,
            string salesCounter, DateTime now, string user, DocumentType? documentType, NumerationType? numerationType)
        {
            var document = Documents.Find(bill.ID);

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

            foreach (var line in DocumentLines.Where(w => w.DocumentId == bill.ID))
            {
                line.Closed = true;
                line.TicketNo = ticketNo;
            }

            SaveChanges();
        }
    }
}
