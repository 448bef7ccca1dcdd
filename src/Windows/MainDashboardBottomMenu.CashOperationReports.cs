/*
 * Builds the text rows for printed cash reports and handles the dashboard's bottom-menu buttons.
 * The row helpers each append strings starting with "@" to a list that the caller owns. The
 * user-closing handler reads today's documents and cash operations, totals them per operator,
 * turns the totals into rows and sends them to _cashRt.PrintManageDocument in a single call. The
 * withdrawal, deposit, transfer and check buttons first close any open operational popup, then
 * open a new one through createCashWithdrawalDeposit with their own label and popup type. Each
 * handler catches and logs exceptions, so a failure never leaves the click event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Helper.Extention;
using NerpLabels._Labels;
using StandardHelper.Enum;
using VisualApplicationFramework;
using Common.Helper;
using Common.GlobalProperties;
using DbCashManager;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Stampa

        /// <summary>
        /// Aggiunta al report delle informazioni riguardanti l'operatore
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="withName"></param>
        private void addOperatorRow(List<string> rows, bool withName)
        {
            // Both branches add the same username row first, so withName only adds a second row
            // with the user's name and surname.
            if (withName)
            {
                rows.Add($"@{Labels.User}: {GlobalPropertyCash.Instance().CashUser.Username}");
                rows.Add($"@{GlobalPropertyCash.Instance().CashUser.Name} {GlobalPropertyCash.Instance().CashUser.Surname}");
            }
            else
            {
                rows.Add($"@{Labels.User}: {GlobalPropertyCash.Instance().CashUser.Username}");
            }
        }

        /// <summary>
        /// Aggiunta al report delle informazioni riguardanti la cassa
        /// </summary>
        /// <param name="rows"></param>
        private void addCashRow(List<string> rows)
        {
            // If the setting is null, the interpolation prints nothing after the label, so the row
            // still appears.
            var currentCashName = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CurrentCashName);
            rows.Add($"@{Labels.Cash_}: {currentCashName}");
        }

        /// <summary>
        /// Aggiunta al report delle informazioni riguardanti la firma
        /// </summary>
        /// <param name="rows"></param>
        private void addSignatureRows(List<string> rows)
        {
            // Writes a fixed block of eight rows, first for the operator and then for the manager:
            // a label, two blank rows that leave space to sign, and a dashed row.
            rows.Add($"@{Labels.Operator}:");
            rows.Add($"@ ");
            rows.Add($"@ ");
            rows.Add("@----@");
            rows.Add($"@{Labels.Manager}:");
            rows.Add($"@ ");
            rows.Add($"@ ");
            rows.Add("@----@");
        }

        /// <summary>
        /// Aggiunta al report delle informazioni riguardanti l'operatore di cassa e la cassa attuale
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="info"></param>
        /// <param name="withName"></param>
        private void addInfoRow(List<string> rows, string info, bool withName = false)
        {
            // The order is operator rows, then the cash row, then the info row; a null or empty
            // info prints as "--", so the info row is always present.
            addOperatorRow(rows, withName);
            addCashRow(rows);
            if(!String.IsNullOrEmpty(info))
                rows.Add($"@{Labels.Info}: {info}");
            else
                rows.Add($"@{Labels.Info}: --");
        }


        /// <summary>
        /// Aggiunta al report di una riga
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rows"></param>
        /// <param name="title"></param>
        /// <param name="info"></param>
        private void addRow<T>(List<string> rows, string title, T info)
        {
            // The branch depends on the type argument T, not on the runtime type of info. For
            // strings, a non-empty value is printed after the title padded to 20 characters, so
            // "Totale" gets 14 trailing spaces; a null or empty value prints the unpadded title
            // followed by "--".
            if (typeof(T) == typeof(string))
            {
                if (!String.IsNullOrEmpty(info as string))
                    rows.Add($"@{title.PadRight(20)}: {info}");
                else
                    rows.Add($"@{title}: --");
            }
            else
            {
                // Only a boxed double or a non-null double? passes the "as double?" test, so an
                // int or any other type adds no row and no error. Example: title padded to 25,
                // value 3.5 becomes "3.50" and is padded left to 10 as "      3.50", with the
                // decimal separator taken from the current culture.
                if ((info as double?)!=null)
                    rows.Add($"@{title.PadRight(25)}: {((double?)(object)info).Value.ToString("0.00").PadLeft(10)}");
            }
        }

        #endregion

        #region BottomButtonsEvents

        /// <summary>
        /// The null-conditional Close shuts any popup that is still open before a new one is
        /// created, so only one operational popup is open at a time.
        /// </summary>
        private void btnWithdrawal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cashOperationalPopUp?.Close();
                createCashWithdrawalDeposit(Labels.Withdrawal, TypePopUp.Withdrawal);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void btnUserClosing_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The day range is half-open: it starts at today's midnight (inclusive) and ends
                // at tomorrow's midnight (exclusive), both as tick counts, to match the stored
                // Date and CreationDate values they are compared with.
                var dateFrom = DateTime.Now.Date.Ticks;
                var dateTo = DateTime.Now.Date.AddDays(1).Ticks;

                #region Operatori

                // The report is built only when _cashRt is set; otherwise the click does nothing
                // at all.
                if (_cashRt != null)
                {
                    Documents[] findedDocuments;
                    CashOperations[] findedCashOperations;
                    // Both queries end in ToArray inside the using block, so their results are
                    // fully loaded before the context is disposed and can be read afterwards.
                    using (var dbContext = new SymeLorEntities(true, 60))
                    {
                        // The date and OpenBill filters run in the database; documents whose
                        // OpenBill has a value are excluded. After AsEnumerable, grouping by
                        // UpdateBy and all the sums run in memory, and each group becomes one
                        // Documents object. PaymentCash is not the sum of the stored column: for
                        // documents with a nonzero PaymentCash it is computed as Total minus the
                        // other payments and Credits, for example 50 − 20 POS − 10 ticket = 20. A
                        // null in any of those terms makes that document's value null, and Sum
                        // skips it.
                        findedDocuments = dbContext.Documents.AsNoTracking()
                            .Where(w =>
                            w.Date >= dateFrom && w.Date < dateTo
                && !w.OpenBill.HasValue)
                            .AsEnumerable().GroupBy(g=> g.UpdateBy)
                            .Select(s=> new Documents
                            {
                                UpdateBy=s.Key,
                                Total = s.Sum(ss=>ss.Total),
                                Credits = s.Sum(ss => ss.Credits),
                                PaymentCash = s.Where(w=>w.PaymentCash != 0)
                                    .Sum(ss => (ss.Total - ss.PaymentCoupon - ss.PaymentFidelity - ss.PaymentPos - ss.PaymentTicket - ss.Credits)),
                                PaymentCoupon = s.Sum(ss => ss.PaymentCoupon),
                                PaymentFidelity = s.Sum(ss => ss.PaymentFidelity),
                                PaymentPos = s.Sum(ss => ss.PaymentPos),
                                PaymentTicket = s.Sum(ss => ss.PaymentTicket),
                                TotalDiscount = s.Sum(ss => ss.TotalDiscount),
                                TotalDiscountHeader = s.Sum(ss => ss.TotalDiscountHeader),
                                TotalDiscountRow = s.Sum(ss => ss.TotalDiscountRow),
                            }).ToArray();

                        // Filtered to the same day range, then grouped in memory by operator and
                        // operation type, so each operator has at most one summed entry per type.
                        findedCashOperations = dbContext.CashOperations.AsNoTracking().Where(w => w.CreationDate >= dateFrom && w.CreationDate < dateTo).AsEnumerable()
                            .GroupBy(g=> new {g.Operator,g.OperationType})
                            .Select(s=> new CashOperations
                            {
                                Operator = s.Key.Operator,
                                OperationType = s.Key.OperationType,
                                CashVariation = s.Sum(ss=> ss.CashVariation),
                                CouponVariation = s.Sum(ss=> ss.CouponVariation),
                                CreditVariation = s.Sum(ss => ss.CreditVariation),
                                FidelityVariation=s.Sum(ss=> ss.FidelityVariation),
                                PosVariation=s.Sum(ss=> ss.PosVariation),
                                TicketVariation=s.Sum(ss=> ss.TicketVariation),
                                TotalVariation = s.Sum(ss => ss.TotalVariation),
                            })
                            .ToArray();
                    }

                    // All rows are collected here first and sent to the printer in one call at the
                    // end.
                    var rows = new List<string>();
                    // Operators come from both sources, so someone with cash movements but no
                    // closed sales still gets a section. The union and the lookups below match
                    // names exactly, so names differing only in case print as separate sections,
                    // each with its own data.
                    string[] operators = findedDocuments.Select(s => s.UpdateBy).Distinct()
                                    .Union(findedCashOperations.Select(s => s.Operator)
                                    .Distinct()).Distinct().ToArray();
                    // The header is three rows: the title, today's date as dd-MM-yyyy, and a
                    // dashed row.
                    rows.Add($"@Report Operatori@");
                    rows.Add($"@del {DateTime.Now.Date.ToString("dd-MM-yyyy")}@");
                    rows.Add($"@---@");
                    foreach (var op in operators)
                    {
                        // Grouping by UpdateBy gives at most one entry per operator; the result is
                        // null for an operator who only has cash operations, and the sales block
                        // is then skipped.
                        var documents = findedDocuments.Where(w => w.UpdateBy == op).FirstOrDefault();
                        rows.Add($"@Operatore: {op}");
                        // The sales summary needs a positive total. Each payment line also needs a
                        // positive amount, and a null amount compares as false, so zero, negative
                        // and null amounts are left out. Labels are padded to 20 and amounts
                        // padded left to 6, so 20.5 prints as " 20.50".
                        if (documents != null && documents.Total > 0)
                        {
                            rows.Add($"@ Riepilogo vendite:");
                            if (documents.PaymentCash > 0)
                                rows.Add($"@{"   Contanti:".PadRight(20)}{documents.PaymentCash?.ToString("0.00").PadLeft(6)}");
                            if (documents.PaymentPos > 0)
                                rows.Add($"@{"   Elettronico:".PadRight(20)}{documents.PaymentPos?.ToString("0.00").PadLeft(6)}");
                            if (documents.PaymentTicket > 0)
                                rows.Add($"@{"   Buoni Pasto:".PadRight(20)}{documents.PaymentTicket?.ToString("0.00").PadLeft(6)}");
                            if (documents.PaymentCoupon > 0)
                                rows.Add($"@{"   Buoni Sconto:".PadRight(20)}{documents.PaymentCoupon?.ToString("0.00").PadLeft(6)}");
                            if (documents.PaymentFidelity > 0)
                                rows.Add($"@{"   Fidelity:".PadRight(20)}{documents.PaymentFidelity?.ToString("0.00").PadLeft(6)}");
                            if (documents.Credits > 0)
                                rows.Add($"@{"   Credito:".PadRight(20)}{documents.Credits?.ToString("0.00").PadLeft(6)}");

                            // Once the sales block is printed, the total row always appears, even
                            // if no single payment line was printed.
                            rows.Add($"@{"  Totale:".PadRight(20)}{documents.Total.ToString("0.00").PadLeft(6)}");
                        }
                        
                        // This query is lazy: it runs once for Any and again for the foreach
                        // below.
                        var cashOperations = findedCashOperations.Where(w => w.Operator == op);

                        if (cashOperations.Any())
                        {
                            // The heading is printed whenever the operator has any operation
                            // group, including groups of the Sale type, which add no rows below.
                            rows.Add($"@Riepilogo operazioni:");
                            foreach (var co in cashOperations)
                            {
                                // ToEnum turns the stored OperationType into CashOperationType.
                                // Sale groups add no rows because sales appear only in the
                                // document summary, and any type not listed here adds nothing,
                                // since the switch has no default.
                                switch (co.OperationType.ToEnum<CashOperationType>())
                                {
                                    case CashOperationType.Sale:
                                        continue;
                                    // Transfer labels are padded to 30 characters, while deposit
                                    // and withdrawal labels are padded to 20. Each amount is
                                    // printed only when it is nonzero, so negative amounts do
                                    // appear.
                                    case CashOperationType.Transfert:
                                        rows.Add($"@  Trasferimenti:");
                                        if (co.CashVariation != 0)
                                            rows.Add($"@{"   Contanti:".PadRight(30)}{co.CashVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.PosVariation != 0)
                                            rows.Add($"@{"   Elettronico:".PadRight(30)}{co.PosVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TicketVariation != 0)
                                            rows.Add($"@{"   Buoni Pasto:".PadRight(30)}{co.TicketVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CouponVariation != 0)
                                            rows.Add($"@{"   Buoni Sconto:".PadRight(30)}{co.CouponVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.FidelityVariation != 0)
                                            rows.Add($"@{"   Fidelity:".PadRight(30)}{co.FidelityVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CreditVariation != 0)
                                            rows.Add($"@{"   Credito:".PadRight(30)}{co.CreditVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TotalVariation != 0)
                                            rows.Add($"@  Totale: {co.TotalVariation.ToString("0.00").PadLeft(6)}");
                                        // The blank row separates this group from the next group
                                        // or from the closing dashed row.
                                        rows.Add($"@  ");
                                        continue;
                                    // Prints the same fields as transfers, with labels indented by
                                    // four spaces and padded to 20.
                                    case CashOperationType.Deposit:
                                        rows.Add($"@  Depositi:");
                                        if (co.CashVariation != 0)
                                            rows.Add($"@{"    Contanti:".PadRight(20)}{co.CashVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.PosVariation != 0)
                                            rows.Add($"@{"    Elettronico:".PadRight(20)}{co.PosVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TicketVariation != 0)
                                            rows.Add($"@{"    Buoni Pasto:".PadRight(20)}{co.TicketVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CouponVariation != 0)
                                            rows.Add($"@{"    Buoni Sconto:".PadRight(20)}{co.CouponVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.FidelityVariation != 0)
                                            rows.Add($"@{"    Fidelity:".PadRight(20)}{co.FidelityVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CreditVariation != 0)
                                            rows.Add($"@{"    Credito:".PadRight(20)}{co.CreditVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TotalVariation != 0)
                                            rows.Add($"@  Totale: {co.TotalVariation.ToString("0.00").PadLeft(6)}");
                                        rows.Add($"@  ");
                                        continue;
                                    // Same layout as deposits, except that the total row is
                                    // indented by three spaces instead of two.
                                    case CashOperationType.Withdrawal:
                                        rows.Add($"@  Prelievi:");
                                        if (co.CashVariation != 0)
                                            rows.Add($"@{"    Contanti:".PadRight(20)}{co.CashVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.PosVariation != 0)
                                            rows.Add($"@{"    Elettronico:".PadRight(20)}{co.PosVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TicketVariation != 0)
                                            rows.Add($"@{"    Buoni Pasto:".PadRight(20)}{co.TicketVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CouponVariation != 0)
                                            rows.Add($"@{"    Buoni Sconto:".PadRight(20)}{co.CouponVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.FidelityVariation != 0)
                                            rows.Add($"@{"    Fidelity:".PadRight(20)}{co.FidelityVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.CreditVariation != 0)
                                            rows.Add($"@{"    Credito:".PadRight(20)}{co.CreditVariation.ToString("0.00").PadLeft(6)}");
                                        if (co.TotalVariation != 0)
                                            rows.Add($"@   Totale: {co.TotalVariation.ToString("0.00").PadLeft(6)}");
                                        rows.Add($"@  ");
                                        continue;
                                }
                            }
                        }
                        // Every operator section ends with a dashed row, even one that only holds
                        // the operator's name.
                        rows.Add($"@---@");
                    }

                    // Printing happens only after all operators are done; an exception thrown here
                    // is caught and logged below, like any other failure in the report.
                    _cashRt.PrintManageDocument(rows.ToArray());
                }

                #endregion
            }
            catch (Exception mex)
            {
                // A failure in the queries, the formatting or the printing is logged, and the
                // handler then returns normally without printing a partial report.
                Logger.Error(mex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the withdrawal button: close any open popup, then open a
        /// deposit popup.
        /// </summary>
        private void btnDeposit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cashOperationalPopUp?.Close();
                createCashWithdrawalDeposit(Labels.Deposit, TypePopUp.Deposit);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern, opening the popup with the transfer label and popup type.
        /// </summary>
        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cashOperationalPopUp?.Close();
                createCashWithdrawalDeposit(Labels.Transfer, TypePopUp.Transfer);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern, opening the popup with the check label and popup type.
        /// </summary>
        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cashOperationalPopUp?.Close();
                createCashWithdrawalDeposit(Labels.Check, TypePopUp.Check);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion
    }
}
