/*
 * Loads either a stored past ticket or the open bill for one account slot into `_currBill`, and
 * refreshes the dashboard to show it. In history mode, `_currOldTicketId` acts as a cursor: `next`
 * moves to the nearest ticket ID above or below it, and no direction means the newest ticket. In
 * open-bill mode, the slot's bill is read, or an empty one is inserted when the slot has none.
 * Both paths then map the row and its lines into `DocumentsModel` and `DocumentLinesModel`, and
 * reset the customer labels. Open bills restore the customer or fidelity panel according to the
 * configured fidelity engine, and the method ends by recomputing totals.
 */
using System;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common.Enum;
using Common.GlobalProperties;
using CR_ClientManagerService;
using DbCashManager;
using Common.Helper;
using Common.Model;
using Common.Service.ServiceModel.Customers;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.GiftCard;
using Common.Helper.Extention;
using NerpLabels._Labels;
using ServiceStack;
using StandardHelper.Enum;
using StandardHelper.Models.ArdWallet;
using VisualApplicationFramework;
using Common.ExternalFidelity;
using System.Data.Entity;
using FidelityEngineManager;
using static System.Collections.Specialized.BitVector32;
using System.Windows.Markup;

namespace SymeLor.Windows
{
    /// <summary>
    /// Logica di interazione per MainDashboard.xaml
    /// </summary>
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Being `async void`, callers cannot await this method or observe its failures, so every
        /// exception, including any after the wallet await, is caught and reported below. `old`
        /// selects history mode, `account` is the open-bill slot, and `next` is true for forward,
        /// false for backward and null for none.
        /// </summary>
        private async void setTicketAsync(bool old = false, int account = 0, bool? next = null, bool resetPayment = false, long? oldTicketID = null)
        {
            try
            {
                #region SET CURRENT TICKET

                // The slot is stored before branching, so it is overwritten even in history mode,
                // where `account` is normally left at its default of 0.
                this._currentOpenBillIndex = account;
                CustomerModel customer = null;
                Documents ticket = null;

                if (old)
                {
                    using (var db = new SymeLorEntities(true, 60))
                    {
                        // Only rows whose `OpenBill` is null are candidates, which keeps the open
                        // bills of any slot out of history browsing. Lines and their `Items` are
                        // eager-loaded because the mapping below reads `docLine.Items` after this
                        // context is disposed.
                        var query = db.Documents.Include(i => i.DocumentLines).Include(i => i.DocumentLines.Select(s => s.Items)).Where(w => w.OpenBill == null);

                        if (oldTicketID != null)
                        {
                            // An explicit ticket ID takes precedence over any navigation request.
                            query = query.Where(w => w.ID == oldTicketID).OrderByDescending(o => o.ID);
                        }
                        else if (this.stopEditTicket())
                        {
                            // Directional navigation happens only when `stopEditTicket()` returned
                            // true; with `next` null, the newest ticket is picked.
                            if (next != null)
                            {
                                if (next.Value)
                                {
                                    // With a cursor at 120, forward navigation sorts IDs above 120
                                    // ascending, so the first row is the closest one, for example
                                    // 121. This needs `_currOldTicketId` set by an earlier history
                                    // load.
                                    query = query.Where(w => w.ID > this._currOldTicketId.Value).OrderBy(o => o.ID);
                                }
                                else
                                {
                                    // Backward navigation mirrors the forward case: IDs below the
                                    // cursor are sorted descending, so a cursor at 120 yields 119
                                    // or the nearest lower ID.
                                    query = query.Where(w => w.ID < this._currOldTicketId.Value).OrderByDescending(o => o.ID);
                                }
                            }
                            else
                            {
                                query = query.OrderByDescending(o => o.ID);
                            }
                        }
                        else
                        {
                            // When `stopEditTicket()` returns false, any `next` value is ignored
                            // and the newest past ticket is shown.
                            query = query.OrderByDescending(o => o.ID);
                        }

                        ticket = query.FirstOrDefault();

                        if (ticket != null)
                        {
                            if (ticket.CustomerId != null)
                            {
                                customer = this._client.EncryptedClient.Post(new GetCustomerRequest(ticket.CustomerId.Value))?.CustomerModel;
                            }

                            // The cursor moves to the ticket just loaded, so the next forward or
                            // backward step starts from here.
                            this._currOldTicketId = ticket.ID;
                        }
                        else
                        {
                            // No match, for instance stepping past the newest or oldest ticket,
                            // leaves the currently shown bill untouched, apart from the slot index
                            // already set.
                            return;
                        }
                    }
                }
                else
                {
                    // Clearing the cursor marks that history mode is left, so later navigation no
                    // longer starts from an old ticket.
                    this._currOldTicketId = null;

                    using (var db = new SymeLorEntities(true, 60))
                    {
                        // ottiene ultimo conto aperto
                        ticket = db.Documents.AsNoTracking().Include(i => i.DocumentLines).Include(i => i.DocumentLines.Select(s => s.Items))
                                    .FirstOrDefault(w => w.OpenBill == this._currentOpenBillIndex);

                        // A missing row or an ID of 0 both count as an empty slot, and a fresh
                        // open bill is created for it.
                        if (ticket == null || ticket.ID == 0)
                        {
                            var date = DateTime.Now;
                            // Dates are stored as tick counts and converted back with
                            // `ToDateTime()` when the model is built. `Code` reads the clock a
                            // second time, so it can differ slightly from `dateNow`.
                            long dateNow = date.Ticks;
                            string username = GlobalPropertyCash.Instance().CashUser.Username;

                            ticket = new Documents
                            {
                                Code = DateTime.Now.Ticks.ToString(),
                                CreatedBy = username,
                                CreationDate = dateNow,
                                Date = dateNow, // data creazione
                                OpenBill = this._currentOpenBillIndex,
                                Total = 0,
                                Type = (int)DocumentType.OpenBill,
                                UpdateBy = username,
                                UpdateDate = dateNow
                            };

                            db.Documents.SingleInsert(ticket);
                        }
                    }
                }

                #endregion

                // Only a positive customer ID triggers the lookup; a null or 0 `CustomerId` leaves
                // `customer` as whatever the history branch set.
                if (ticket.CustomerId != null && ticket.CustomerId > 0)
                {
                    customer = this._client?.EncryptedClient?.Post(new GetCustomerRequest(ticket.CustomerId.Value))?.CustomerModel;
                }

                // A new model replaces the previous bill entirely. Nullable totals, points and
                // flags fall back to 0 or false, so a row with null `TotalPoint` shows 0 points.
                this._currBill = new DocumentsModel(DocumentType.OpenBill)
                {
                    ID = ticket.ID,
                    CashIn = ticket.CashIn,
                    CashOut = ticket.CashOut,
                    Closed = ticket.Closed,
                    CreatedBy = ticket.CreatedBy,
                    UpdateBy = ticket.UpdateBy,
                    CreationDate = ticket.CreationDate.ToDateTime(),
                    UpdateDate = ticket.UpdateDate.ToDateTime(),

                    Credits = ticket.Credits,
                    Date = ticket.Date.ToDateTime(),
                    DocumentCode = ticket.Code,
                    Info = ticket.Info,
                    PaymentCoupon = ticket.PaymentCoupon,
                    PaymentCash = ticket.PaymentCash,
                    PaymentFidelity = ticket.PaymentFidelity,
                    PaymentTicket = ticket.PaymentTicket,
                    PaymentTicketCollected = ticket.PaymentTicketCollected,
                    PaymentPos = ticket.PaymentPos,
                    Quotation = ticket.Quotations,
                    Total = ticket.Total,
                    TotalDiscount = ticket.TotalDiscount,
                    TotalItems = ticket.TotalItems,
                    TotalNoVat = ticket.TotalNoVat,
                    TotalRow = ticket.TotalRow,
                    TotalToPaid = ticket.TotalToPaid,
                    TotalPoint = ticket.TotalPoint ?? 0,
                    TotalDiscountHeader = ticket.TotalDiscountHeader ?? 0,
                    TotalDiscountRow = ticket.TotalDiscountRow ?? 0,
                    IsVoid = ticket.IsVoid ?? false,
                    Reverted = ticket.Reverted ?? false,
                    FidelityCode = ticket.FidelityCard,
                    Coupons = ticket.Coupons,
                    TicketSingleValue = ticket.TicketSingleValue,
                    TicketsNumber = ticket.TicketsNumber,
                    TicketsTypeID = ticket.TicketsTypeID
                };

                if (customer != null)
                {
                    this._currBill.Customer = customer;
                }

                // Each stored line becomes a model line. `TotalLine` is mapped to `TotalLineVat`,
                // while the item code and unit of measure come from the eager-loaded `Items` row.
                foreach (var docLine in ticket.DocumentLines)
                {
                    this._currBill.DocLinesModel.Add(new DocumentLinesModel
                    {
                        ID = docLine.ID,
                        DocumentId = docLine.DocumentId,
                        CashIn = docLine.CashIn,
                        CashOut = docLine.CashOut,
                        Closed = docLine.Closed,
                        DocLineType = docLine.LineType.ToEnum<DocumentLineType>(),
                        ItemId = docLine.ItemId,
                        Quantity = docLine.Quantity,
                        TicketNo = docLine.TicketNo,
                        TotalDiscount = docLine.TotalDiscount,
                        TotalLineNoVat = docLine.TotalLineNoVat,
                        TotalLineVat = docLine.TotalLine,

                        Description = docLine.Description,
                        ItemCode = docLine.Items.ItemCode,
                        UM = docLine.Items.UM.ToEnum<UMs>(),
                        VatValue = docLine.VatValue,
                        UnitPrice = docLine.PriceUnit,
                        DiscountUnitPrice = docLine.DiscountPrice,
                        PriceGroupID = docLine.PriceGroupID,
                        ExtraPoint = docLine.ExtraPoint ?? 0,

                        ItemDepartmentId = docLine.DepartmentId,
                        Returned = docLine.Returned ?? false,
                        Coupons = docLine.Coupons,
                        ReturnedOfLineID = docLine.ReturnedOfLineID,
                        Variant1 = docLine.Variant1,
                        Variant2 = docLine.Variant2,
                    });
                }

                showBillLines(false);

                // The customer, points, gift card and info labels are reset so nothing from the
                // previously shown bill stays visible; the `set*` calls below fill them again
                // where needed.
                this._custBill.Content = null;
                this._custPoint.Visibility = Visibility.Collapsed;
                this._custPoint.Content = null;
                this._custGiftCard.Visibility = Visibility.Collapsed;
                this._custGiftCard.Content = null;
                this._lblInfoBill.Visibility = Visibility.Collapsed;
                this._lblInfoBill.Content = null;

                if (old)
                {
                    // `Reverted` is tested before `IsVoid`, so a ticket flagged both ways shows
                    // the asterisked bill title rather than the void title.
                    if (this._currBill.Reverted)
                    {
                        this._titleBill.Content = $"{Labels.Bill}*: {this._currBill.DocumentCode}";
                    }
                    else if (this._currBill.IsVoid)
                    {
                        this._titleBill.Content = $"{Labels.VoidBill}: {this._currBill.DocumentCode}";
                    }
                    else
                    {
                        this._titleBill.Content = $"{Labels.Bill}: {this._currBill.DocumentCode}";
                    }

                    // The `"g"` format gives the current culture's short date and short time,
                    // followed by the user who created the ticket.
                    this._dateBill.Content = $"{Labels.Date}: {this._currBill.Date.ToString("g")} ({this._currBill.CreatedBy})";
                    this.setInfoBill();
                    // Payment details are restored only for past tickets; open bills get theirs
                    // through `updateTotal` at the end.
                    this.setPayment();
                }
                else
                {
                    // Open bills are titled by slot number instead of by document code.
                    this._titleBill.Content = $"{Labels.Account}: {account}";

                    this.setInfoBill();
                    this.setDateBillCurr();

                    var settings = GlobalPropertyCash.Instance();

                    // Every engine branch falls back to `setCustomer` when the bill has no
                    // fidelity code; the branches differ only in how a stored code is resolved.
                    switch (settings.GetSetting<FidelityEngine>(CashSetting.FidelityEngine))
                    {
                        case FidelityEngine.Nerp:
                            if (this._currBill.FidelityCode.IsNullOrEmpties())
                            {
                                this.setCustomer(this._currBill.Customer);
                            }
                            else
                            {
                                // The gift card is looked up with the stored fidelity code; a null
                                // response passes a null model on to `setFidelityCyneren`.
                                var giftCardResponse = this._client.EncryptedClient.Post(new GetGiftCardForCashRequest(this._currBill.FidelityCode));
                                this.setFidelityCyneren(giftCardResponse?.GiftCardsModel);
                            }
                            break;

                        case FidelityEngine.PromoShop:
                            if (this._currBill.FidelityCode.IsNullOrEmpties())
                            {
                                this.setCustomer(this._currBill.Customer);
                            }
                            else
                            {
                                this.setFidelityPromoShop(this._currBill.FidelityCode);
                            }
                            break;

                        case FidelityEngine.ArdWallet:
                            // The wallet URL, shop and key are read even when the bill has no
                            // fidelity code and no wallet call is made.
                            string ardUrl = settings.GetSetting<string>(CashSetting.ArdWalletUrl);
                            string ardShop = settings.GetSetting<string>(CashSetting.ArdWalletShop);
                            string ardKey = settings.GetSetting<string>(CashSetting.ArdWalletKey);

                            if (this._currBill.FidelityCode.IsNullOrEmpties())
                            {
                                this.setCustomer(this._currBill.Customer);
                            }
                            else
                            {
                                // This is the method's only await. Without `ConfigureAwait`, the
                                // continuation returns to the WPF dispatcher, so the label updates
                                // that follow run on the UI thread.
                                var ardResponse = await ArdWalletManager.Instance(ardUrl, ardKey, ardShop).ReadCode(this._currBill.FidelityCode);
                                this.setFidelityArd(this._currBill.FidelityCode, ardResponse?.name);
                            }
                            break;

                        default:
                            // For any other engine, a bill that carries a fidelity code gets no
                            // customer or fidelity panel restored.
                            if (this._currBill.FidelityCode.IsNullOrEmpties())
                            {
                                this.setCustomer(this._currBill.Customer);
                            }
                            break;
                    }
                }

                this.setTotalItemsAndTotalToPaidWithTickets();
                this.scrollToBottomTicket();
                // The first flag is true only when `resetPayment` is set on an open bill, so past
                // tickets never get it. The second flag passes `resetPayment` through as given.
                this.updateTotal(resetPayment && !old, resetPayment, true);
            }
            catch (Exception exc)
            {
                exc.Error();
            }
        }
    }
}
