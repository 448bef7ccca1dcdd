/*
 * Turns the current cash bill into a server-side invoice and handles the promo coupons tied to a
 * ticket. generateInvoice reads the bill from the local cash database and, inside one transaction
 * on the server database, writes an invoice header and its lines, using getPaymentType to choose
 * the payment type; it can then confirm the invoice and export its XML on a background task. The
 * coupon methods read their rules from GlobalPropertyCash settings: getTotalForCoupon finds the
 * qualifying amount, generateCoupon decides how many coupons to issue, preRegisterCoupon stores
 * each code locally, and printCoupon sends it to the _cashRt printer. createCouponTicketDetail
 * adds the coupons already used to a ticket's closing text.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using VisualApplicationFramework;
using StandardHelper.Models;
using Common.Helper.Extention;
using StandardHelper.ExceptionH;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {

        /// <summary>
        /// Copies the bill in _currBill into a new invoice. Any exception, including the one thrown
        /// below when the bill is missing, reaches the outer catch, which logs it and shows the
        /// generation-error popup.
        /// </summary>
        private void generateInvoice(Common.Service.ServiceModel.Documents.GetDefaultNumerationDefaultResponse takeNumerationResponse)
        {

            try
            {

                DbCashManager.Documents cashDoc = null;
                // Taken once so that CreationDate and UpdateDate hold the same ticks on the
                // invoice and on every line written below.
                var dt = DateTime.Now;
                using (DbCashManager.SymeLorEntities db = new DbCashManager.SymeLorEntities(true, 60))
                {
                    // Read untracked, with its lines eagerly included, because the entity is used
                    // only after this context has been disposed.
                    cashDoc = db.Documents.AsNoTracking().Where(w => w.ID == _currBill.ID)
                        .Include(i => i.DocumentLines)
                        .FirstOrDefault();
                }

                if (cashDoc is null)
                {
                    throw new System.DataMisalignedException($"Document id {_currBill.ID} not found.");
                }

                // The server database address and name come from the connected client when it has
                // them, with these settings as the fallback.
                var dbServerIpAddress = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<string>(StandardHelper.Enum.CashSetting.CashServerDbIp);
                var dbName = Common.GlobalProperties.GlobalStaticMethods.DbNameOrDefault(_client?.ServerDbName);
                var dbAddress = Common.GlobalProperties.GlobalStaticMethods.DbAddressOrDefault(_client?.ServerDbAddress, dbServerIpAddress);

                using (DbManager.DbOperatons.DatabaseEntities db = new DbManager.DbOperatons.DatabaseEntities(true, 5000, dbAddress, dbName, "sa", "DB_PASSWORD_PLACEHOLDER"))
                {
                    // Everything from the customer lookup to the bulk line insert runs in one
                    // transaction on the server database.
                    db.ExecuteTransaction((executeTransaction) =>
                    {

                        // First() throws when the bill's customer or this cash's barrier row is
                        // missing, and the outer catch then reports the failure.
                        var customer = db.Customers.Where(w => w.ID == cashDoc.CustomerId).First();
                        var cashId = Common.GlobalProperties.GlobalPropertyCash.Instance().CashID;
                        var cashBarrier = db.CashBarrier.Where(w => w.ID == cashId).First();
                        // The invoice keeps the bill's totals and payment split. It gets a new
                        // numeration code and the Invoices type, starts unclosed, and is flagged
                        // TicketForInvoice. Info is a pipe-separated trace of the bill's date, the
                        // cash code and the bill's own code.
                        var invoice = new DbManager.DbOperatons.Documents()
                        {
                            Code = takeNumerationResponse.NumerationsModel.GetNumerationCode(),
                            CashIn = cashDoc.CashIn,
                            CashOut = cashDoc.CashOut,
                            Closed = false,
                            Credits = cashDoc.Credits,
                            CustomerId = cashDoc.CustomerId,
                            Date = cashDoc.Date,
                            PaymentCash = cashDoc.PaymentCash,
                            PaymentCoupon = cashDoc.PaymentCoupon,
                            PaymentFidelity = cashDoc.PaymentFidelity,
                            PaymentPos = cashDoc.PaymentPos,
                            PaymentTicket = cashDoc.PaymentTicket,
                            Quotations = cashDoc.Quotations,
                            Reverted = cashDoc.Reverted,
                            TicketForInvoice = true,
                            Total = cashDoc.Total,
                            TotalNoVat = cashDoc.TotalNoVat,
                            TotalDiscount = cashDoc.TotalDiscount,
                            TotalDiscountHeader = cashDoc.TotalDiscountHeader,
                            TotalDiscountRow = cashDoc.TotalDiscountRow,
                            TotalItems = cashDoc.TotalItems,
                            TotalPoint = cashDoc.TotalPoint,
                            TotalRow = cashDoc.TotalRow,
                            Type = Common.Enum.DocumentType.Invoices.ToInt(),
                            TotalToPaid = cashDoc.TotalToPaid,
                            CreatedBy = Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser.Username,
                            UpdateBy = Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser.Username,
                            UpdateDate = dt.Ticks,
                            CreationDate = dt.Ticks,
                            Info = $"SCONTRINO|{_currBill.Date.ToString("g")}|CASSA {Common.GlobalProperties.GlobalPropertyCash.Instance().CashCode}|{cashDoc.Code}",
                            NumerationID = takeNumerationResponse.NumerationsModel.ID,
                            PaymentType = getPaymentType(customer, cashDoc),
                            TotalTicketInvoice = cashDoc.Total,
                            WarehouseId = cashBarrier.Warehouse,
                        };

                        // invoice.ID is read right after this insert, so that every line below can
                        // point at its invoice.
                        db.Documents.SingleInsert(invoice);

                        List<DbManager.DbOperatons.DocumentLines> lines = new List<DbManager.DbOperatons.DocumentLines>();
                        // Each bill line becomes an invoice line. A positive quantity gives
                        // RvtaArt, and zero or a negative quantity gives ResoArt; for example a
                        // returned item with quantity -1 is written as ResoArt.
                        foreach (var line in cashDoc.DocumentLines)
                        {
                            lines.Add(new DbManager.DbOperatons.DocumentLines()
                            {
                                DocumentId = invoice.ID,
                                CreatedBy = invoice.CreatedBy,
                                CreationDate = invoice.CreationDate,
                                UpdateBy = invoice.UpdateBy,
                                UpdateDate = invoice.UpdateDate,
                                CustomerID = invoice.CustomerId,
                                DateTimeTicket = invoice.Date,
                                Description = line.Description,
                                Info = invoice.Info,
                                ItemId = line.ItemId,
                                LineType = line.Quantity > 0 ? Common.Enum.DocLineType.RvtaArt.ToInt() : Common.Enum.DocLineType.ResoArt.ToInt(),
                                Quantity = line.Quantity,
                                PriceUnit = line.PriceUnit,
                                TicketNo = cashDoc.Code,
                                TotalDiscount = line.TotalDiscount,
                                TotalLine = line.TotalLine,
                                TotalLineNoVat = line.TotalLineNoVat,
                                VatValue = line.VatValue
                            });
                        }

                        // Builds the header and footer values that frame the copied lines, from
                        // the user, the bill date, the cash code, the bill code and the bill
                        // totals.
                        var model = new Common.Model.DocumentLinesModel();
                        model.InitStartEndCustomerInvoice(
                            Common.GlobalProperties.GlobalPropertyCash.Instance().CashUser.Username,
                            _currBill.Date,
                            Common.GlobalProperties.GlobalPropertyCash.Instance().CashCode,
                            cashDoc.Code,
                            cashDoc.TotalDiscount,
                            cashDoc.TotalNoVat,
                            cashDoc.Total,
                            false);


                        var head = new DbManager.DbOperatons.DocumentLines()
                        {
                            DocumentId = invoice.ID,
                            Closed = model.Closed,
                            Confirmed = model.Confirmed,
                            CreatedBy = model.CreatedBy,
                            UpdateBy = model.UpdateBy,
                            CreationDate = model.CreationDate.Ticks,
                            UpdateDate = model.UpdateDate.Ticks,
                            Description = model.Description,
                            LineType = model.DocLineType.ToInt(),
                            Quantity = model.Quantity,
                            TicketNo = model.TicketNo,
                            TotalDiscount = model.TotalDiscount,
                            TotalLineNoVat = model.TotalLineNoVat,
                            TotalLine = model.TotalLineVat,
                            PriceUnit = model.UnitPrice,
                            VatValue = model.VatValue,
                            Info = model.Info
                        };

                        // The footer uses the same model values as the header, but its description
                        // is a fixed "--".
                        var end = new DbManager.DbOperatons.DocumentLines()
                        {
                            DocumentId = invoice.ID,
                            Closed = model.Closed,
                            Confirmed = model.Confirmed,
                            CreatedBy = model.CreatedBy,
                            UpdateBy = model.UpdateBy,
                            CreationDate = model.CreationDate.Ticks,
                            UpdateDate = model.UpdateDate.Ticks,
                            Description = "--",
                            LineType = model.DocLineType.ToInt(),
                            Quantity = model.Quantity,
                            TicketNo = model.TicketNo,
                            TotalDiscount = model.TotalDiscount,
                            TotalLineNoVat = model.TotalLineNoVat,
                            TotalLine = model.TotalLineVat,
                            PriceUnit = model.UnitPrice,
                            VatValue = model.VatValue,
                            Info = model.Info
                        };

                        // Final order is header, the copied bill lines, then the footer, written
                        // in one bulk insert.
                        lines.Insert(0, head); lines.Add(end);
                        db.DocumentLines.BulkInsert(lines);

                        var xmlDir = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<string>(StandardHelper.Enum.CashSetting.XmlDirectory);
                        // XML export runs only when DoXmlFiles is set and an XML directory is
                        // configured.
                        if (Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<bool>(StandardHelper.Enum.CashSetting.DoXmlFiles) && !xmlDir.IsNullOrEmpties())
                        {
                            DbManager.DbManager dbm = new DbManager.DbManager();
                            // A failed confirmation shows its own popup and is logged but does not
                            // stop the XML export or undo the invoice.
                            try
                            {
                                dbm.ConfirmDocument(db, invoice.ID, false);
                            }
                            catch (Exception ex)
                            {
                                new PopUp(VisualApplicationFramework.TypePopUp.FAIL, NerpLabels._Labels.Labels.InvoiceConfirmError, windowsDictionary: VisualApplicationFramework.WindowsDictionary.ERROR, labelDictionary: LabelDictionary.Nerp).ShowEx();
                                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
                            }


                            // The export runs off the calling thread: it asks the service for the
                            // invoice XML and sends it into xmlDir as a file named after the
                            // invoice code.
                            Task.Run(() =>
                            {
                                try
                                {
                                    var doc = _client.EncryptedClient.Post(new Common.Service.ServiceModel.Documents.GetDocumentXmlRequest(invoice.ID));
                                    if (!doc.Result) throw new Exception($"XML Error {doc.MessageCode}");
                                    // Slashes in the code would read as folder separators, so both
                                    // kinds become underscores; for example a code "A/15" gives
                                    // "A_15.xml".
                                    var fileName = invoice.Code.ToString().Replace(@"/", "_").Replace(@"\", "_");
                                    var copy = _client.EncryptedClient.Post(new Common.Service.ServiceModel.File.SendFileRequest(xmlDir, $"{fileName}.xml", doc.Xml.ToBinary()));
                                    if (!copy.Result) throw new Exception($"XML Error copy {doc.MessageCode}");

                                }
                                catch (Exception ex)
                                {
                                    // The popup is a UI element, so it is created through the
                                    // Dispatcher rather than on the background thread.
                                    Dispatcher?.Invoke(() =>
                                    {
                                        new PopUp(VisualApplicationFramework.TypePopUp.FAIL, NerpLabels._Labels.Labels.InvoiceXMLGenerationError, windowsDictionary: VisualApplicationFramework.WindowsDictionary.ERROR, labelDictionary: LabelDictionary.Nerp).ShowEx();
                                    });
                                    Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
                                }
                            });
                        }

                    });
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
                new PopUp(VisualApplicationFramework.TypePopUp.FAIL, NerpLabels._Labels.Labels.InvoiceGenerationError, windowsDictionary: VisualApplicationFramework.WindowsDictionary.ERROR, labelDictionary: LabelDictionary.Nerp).ShowEx();
            }
        }

        /// <summary>
        /// The first nonzero payment amount, checked in the order cash, POS, fidelity, credits,
        /// ticket, coupon, picks the setting to read. A setting value above zero is returned;
        /// otherwise the customer's DefaultPayment is used, and the later payment kinds are not
        /// tried. For example PaymentCash 0 and PaymentPos 12.50 with the POS setting at 0 gives
        /// DefaultPayment even if PaymentCoupon is nonzero. Any exception is logged and gives null.
        /// </summary>
        private long? getPaymentType(DbManager.DbOperatons.Customers customer, DbCashManager.Documents cashDoc)
        {
            try
            {
                if (cashDoc.PaymentCash != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentCashId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                else if (cashDoc.PaymentPos != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentPosId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                else if (cashDoc.PaymentFidelity != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentFidelityId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                else if (cashDoc.Credits != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentCreditsId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                else if (cashDoc.PaymentTicket != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentTicketId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                else if (cashDoc.PaymentCoupon != 0)
                {
                    var paymentTypeId = Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<long>(StandardHelper.Enum.CashSetting.GenerateInvoicePaymentCouponId);
                    if (paymentTypeId > 0) return paymentTypeId;
                }
                return customer.DefaultPayment;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
                return null;
            }
        }

        /// <summary>
        /// Appends a coupon summary to payments.EndStrings when _usedCoupon has entries: a blank
        /// line, a count line, one line per coupon, then the total. With coupons worth 5 and 3.5
        /// the last line ends in "8.50 E.". Errors are logged and leave EndStrings as it was.
        /// </summary>
        private void createCouponTicketDetail(StandardHelper.Models.Payments payments)
        {
            try
            {
                if (_usedCoupon.Any())
                {
                    List<string> outputCoupon = new List<string>() { "", $"Coupon usati {_usedCoupon.Count}:" };

                    foreach ((StandardHelper.Models.ArdWallet.ArdWalletCoupon coupon, double value) in _usedCoupon)
                    {
                        // The euro sign is replaced with "E." and the text goes through
                        // PosRevHelper.CleanInputPosRev before it is added.
                        outputCoupon.Add(Common.Helper.PosRevHelper.CleanInputPosRev(("-" + coupon.name + " (" + value.ToString("0.00") + " E.)").Replace("€", "E.")));
                    }

                    outputCoupon.Add($"Valore totale coupon: {_usedCoupon.Select(s => s.value).Sum().ToString("0.00")} E.");
                    payments.EndStrings = payments.EndStrings.Concat(outputCoupon).ToArray();
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
            }
        }

        /// <summary>
        /// Coupon-out amount, taken from the PromoCouponOut settings.
        /// </summary>
        double getTotalForCouponOut()
            => getTotalForCoupon(
                StandardHelper.Enum.CashSetting.PromoCouponOutEnabledOnNegativeTicket,
                StandardHelper.Enum.CashSetting.PromoCouponOutBrands,
                StandardHelper.Enum.CashSetting.PromoCouponOutDepartments);

        /// <summary>
        /// Same calculation driven by the PromoCouponIn settings.
        /// </summary>
        double getTotalForCouponIn()
            => getTotalForCoupon(
                StandardHelper.Enum.CashSetting.PromoCouponInEnabledOnNegativeTicket,
                StandardHelper.Enum.CashSetting.PromoCouponInBrands,
                StandardHelper.Enum.CashSetting.PromoCouponInDepartments);


        /// <summary>
        /// Sums TotalLineVat over the bill lines that pass every active filter, then subtracts the
        /// bill's header discount. For example two passing lines of 30.00 and 20.00 with a header
        /// discount of 5.00 give 45.00. The header discount is subtracted in full however many
        /// lines the filters drop, so the result can be negative.
        /// </summary>
        double getTotalForCoupon(StandardHelper.Enum.CashSetting promoSetting, StandardHelper.Enum.CashSetting brandSetting, StandardHelper.Enum.CashSetting departmentSetting)
        {

            var setting = Common.GlobalProperties.GlobalPropertyCash.Instance();
            var promoEnabled = setting.GetSetting<bool>(promoSetting);
            // A null brand setting counts as empty. Entries may be separated by commas, semicolons
            // or line breaks, and they are trimmed, with blank ones dropped.
            var brands = (setting.GetSetting<string>(brandSetting) ?? "").Split(new char[] { ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(w => w.Length > 0).ToArray();
            // Department entries that are not numbers, or are zero or less, are dropped.
            var departments = setting.GetSetting<string>(departmentSetting).ToArrayable(',').Select(ss => long.TryParse(ss, out long nn) ? nn : 0).Where(w => w > 0).ToArray();

            var docLines = _currBill.DocLinesModel as IEnumerable<Common.Model.DocumentLinesModel>;
            // With the promo flag off, lines with a DiscountUnitPrice are excluded unless
            // isCardDiscountLine accepts them.
            if (!promoEnabled)
                docLines = docLines.Where(w => !w.DiscountUnitPrice.HasValue || isCardDiscountLine(w));
            // A line passes the brand filter when its description contains any listed brand,
            // ignoring case; lines with no description never pass.
            if (brands.Any())
                docLines = docLines.Where(w => !string.IsNullOrEmpty(w.Description)
                        && brands.Any(b => w.Description.IndexOf(b, StringComparison.OrdinalIgnoreCase) >= 0));
            // The filters stack, so a line must meet each of the active ones; an empty brand or
            // department list applies no filter.
            if (departments.Any())
                docLines = docLines.Where(w => w.ItemDepartmentId.HasValue && departments.Contains(w.ItemDepartmentId.Value));

            var discount = _currBill.TotalDiscountHeader;
            var totalLines = docLines.Select(s => s.TotalLineVat).Sum();
            return totalLines - discount;
        }

        /// <summary>
        /// Issues coupons for ticketNo when the promo is on, the coupon value and minimum spend are
        /// both above zero, and today is inside the enable window. A coupon is printed only after
        /// it has been registered; errors are logged and not rethrown.
        /// </summary>
        private void generateCoupon(string ticketNo)
        {

            try
            {
                var setting = Common.GlobalProperties.GlobalPropertyCash.Instance();
                var value = setting.GetSetting<double>(StandardHelper.Enum.CashSetting.PromoCouponValueDefault);
                var minTotalToUse = setting.GetSetting<double>(StandardHelper.Enum.CashSetting.PromoCouponMinTotalToUse);
                var dateFrom = setting.GetSetting<long>(StandardHelper.Enum.CashSetting.PromoCouponDateFrom);
                var dateTo = setting.GetSetting<long>(StandardHelper.Enum.CashSetting.PromoCouponDateTo);
                var minTotalToGenerateCoupon = setting.GetSetting<double>(StandardHelper.Enum.CashSetting.PromoCouponTicketMinToGenerate);
                var promoFrom = setting.GetSetting<long>(StandardHelper.Enum.CashSetting.PromoEnablePromoFrom);
                var promoTo = setting.GetSetting<long>(StandardHelper.Enum.CashSetting.PromoEnablePromoTo);
                var addText = setting.GetSetting<string>(StandardHelper.Enum.CashSetting.PromoCouponPrintAddText);

                // A stored value of zero or less means that date is not set, and an unset date
                // leaves that side of the range open.
                DateTime? dateFromDt = dateFrom <= 0 ? default(DateTime?) : dateFrom.ToDateTime();
                DateTime? dateToDt = dateTo <= 0 ? default(DateTime?) : dateTo.ToDateTime();
                DateTime? promoEnabledFromDt = promoFrom <= 0 ? default(DateTime?) : promoFrom.ToDateTime();
                DateTime? promoEnabledToDt = promoTo <= 0 ? default(DateTime?) : promoTo.ToDateTime();

                // The enable window compares whole dates with today and includes both ends: it
                // fails only when the start is after today or the end is before today.
                if (Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<bool>(
                    StandardHelper.Enum.CashSetting.PromoCouponEnabled)
                    && value > 0
                    && minTotalToUse > 0
                    && !(promoEnabledFromDt.HasValue && promoEnabledFromDt.Value.Date > DateTime.Today)
                    && !(promoEnabledToDt.HasValue && promoEnabledToDt.Value.Date < DateTime.Today))
                {

                    var total = getTotalForCouponOut();
                    // No coupon is issued when the qualifying total is below one coupon's value,
                    // for example 8.00 against a value of 10.00.
                    if (total >= value)
                    {

                        // In buy-one-get-one mode one coupon is issued, whatever the total.
                        if (Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<bool>(
                            StandardHelper.Enum.CashSetting.PromoCouponBuyOneGetOneEnabled))
                        {
                            if (preRegisterCoupon(ticketNo, value, minTotalToUse, dateFromDt, dateToDt, out string outCode))
                            {
                                printCoupon(value, dateFromDt, dateToDt, outCode, minTotalToUse, addText);
                            }
                        }
                        else
                        {
                            // Otherwise one coupon is issued for each full coupon value in the
                            // total: 45.00 with a value of 10.00 gives Truncate(4.5) = 4 coupons.
                            var numberOfCoupon = (int)Math.Truncate(total / value);

                            for (int i = 0; i < numberOfCoupon; i++)
                            {
                                if (preRegisterCoupon(ticketNo, value, minTotalToUse, dateFromDt, dateToDt, out string outCode))
                                {
                                    printCoupon(value, dateFromDt, dateToDt, outCode, minTotalToUse, addText);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
            }
        }

        /// <summary>
        /// Makes a new code and stores it in the local CouponsToSend table with its value, minimum
        /// spend, optional validity ticks and the ticket that produced it. Returns true on success;
        /// on failure it logs and returns false, and the caller then skips printing.
        /// </summary>
        bool preRegisterCoupon(string ticketNo, double value, double minTotalToUSe, DateTime? validityFrom, DateTime? validityTo, out string code)
        {
            code = string.Empty;
            try
            {
                long couponNumber = nextCouponNumber();
                // A draw equal to the previous code is moved up by one, so two coupons in a row
                // never share a number.
                if (couponNumber == _lastCoupon) couponNumber++;
                code = couponNumber.ToString();
                _lastCoupon = couponNumber;
                // The number text goes through EanHelper.EanNum before it is stored and printed.
                code = Common.Helper.EanHelper.EanNum(code);
                using (DbCashManager.SymeLorEntities nerp = new DbCashManager.SymeLorEntities(true, 60))
                {
                    nerp.CouponsToSend.SingleInsert(new DbCashManager.CouponsToSend()
                    {
                        Code = code,
                        CreationDate = DateTime.Now.Ticks,
                        MinTotal = minTotalToUSe,
                        TicketNoProducer = ticketNo,
                        ValidFrom = validityFrom?.Ticks,
                        ValidTo = validityTo?.Ticks,
                        Value = value,
                    });
                }

                return true;

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
                return false;
            }
        }

        /// <summary>
        /// Gives a 12-digit number between 100000000000 and 999999999999: random 64-bit value
        /// modulo 900000000000, plus 100000000000.
        /// </summary>
        private static long nextCouponNumber()
        {
            var bytes = new byte[8];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(bytes);
            return (long)(BitConverter.ToUInt64(bytes, 0) % 900000000000UL) + 100000000000L;
        }

        /// <summary>
        /// Builds the coupon's print lines and passes them, with the code, to
        /// _cashRt.PrintManageDocument; nothing is printed when _cashRt is null, and errors are
        /// logged.
        /// </summary>
        void printCoupon(double value, DateTime? validityFrom, DateTime? validityTo, string code, double minTicketForUse,string addText)
        {
            try
            {
                if (_cashRt != null)
                {
                    List<string> data = new List<string>();
                    data.Add("@COUPON@");
                    data.Add("@SCONTRINO N." + _currBill.DocumentCode); 
                    data.Add("@DEL " + DateTime.Now.Date.ToString("dd-MM-yyyy"));

                    // The validity block appears only when at least one of the dates is set, and
                    // then shows only the dates that are present.
                    if (validityFrom.HasValue || validityTo.HasValue)
                    {
                        data.Add("@ ");
                        data.Add("@VALIDITA COUPON:");
                        if (validityFrom.HasValue) data.Add("@DAL " + validityFrom.Value.ToString("dd-MM-yyyy"));
                        if (validityTo.HasValue) data.Add("@AL  " + validityTo.Value.ToString("dd-MM-yyyy"));
                    }

                    data.Add("@---@");
                    data.Add("@VALORE: " + value.ToString("0.00") + " EURO@");
                    data.Add("@---@");

                    // The minimum-spend lines are left out when the minimum is zero or less.
                    if (minTicketForUse > 0)
                    {
                        data.Add("@UTILIZZABILE CON UNA SPESA MINIMA");
                        data.Add("A PARTIRE DA " + minTicketForUse.ToString("0.00") + " EURO");
                    }

                    if (!addText.IsNullOrEmpties())
                    {
                        data.Add("@---@");

                        // Extra text is split on Environment.NewLine, and each part becomes its
                        // own print line with an "@" prefix.
                        foreach (var t in addText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                            data.Add("@" + t);

                    }

                    _cashRt.PrintManageDocument(data.ToArray(), code);
                }

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, CodeError: (int)LogCodes.ExceptionRaised);
            }
        }

    }
}
