using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VisualApplicationFramework;
using StandardHelper;
using Newtonsoft.Json;

using CashRt;
using StandardHelper.Models;
using Common.Service.ServiceModel.Documents;
using Common.Enum;
using SymeLor.Classes;
using Common.GlobalProperties;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using AutomaticCashManager;
using System.Timers;
using Common.ExternalFidelity;
using StandardHelper.Helper;
using Common.Helper;
using Common.Helper.Extention;
using System.Net.Http.Headers;
using SymeLor.Utility;
using DbManager;
using StandardHelper.Enum;
using SymeLor.Db;
using System.Security.Policy;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Input.StylusPlugIns;
using PosManager;
using E_Payments;
using StandardHelper.Models.ArdWallet;
using FidelityEngineManager;

namespace SymeLor.Windows
{
    public partial class MainDashboard
    {
        /// <summary>
        /// Closes the current bill as a receipt or, when invoice is true, as an invoice. It checks
        /// the ticket, settles tenders, takes the card payment, then issues the document on the
        /// fiscal unit or the plain printer. Only a non-empty ticket number lets the sale be
        /// recorded and reset. It is async void, so errors are caught and logged here, and the
        /// finally block clears the busy flag when this close set it.
        /// </summary>
        private async void closeDocument(bool invoice, GetDefaultNumerationDefaultResponse takeNumerationResponse)
        {
            bool busySet = false;
            try
            {
                // Only one close may run at a time, and it holds the busy flag from before the
                // payment; a close refused here leaves the flag to whoever set it.
                if (_busy)
                {
                    new PopUp(TypePopUp.Information, _Labels.Labels.SystemBusy, this).ShowEx();
                    return;
                }
                else
                {
                    setBusy(true);
                    busySet = true;
                }

                if (!checkTicket()) return;

                //Colleziona la forma di pagamento
                automaticTender();
                // Any remaining balance stops the close. A positive balance also asks for payment
                // methods. A negative or null balance returns without a message.
                if (_currBill.TotalToPaid != 0)
                {
                    if (_currBill.TotalToPaid != null && _currBill.TotalToPaid > 0)
                        new PopUp(TypePopUp.Ok, "Definire metodi di pagamento.", null).ShowEx();
                    return;
                }

                //Colleziona gli articoli.
                var sellRow = GetSellRow(_currBill);
                var payments = GetPayments(_currBill);

                //Controlla se tutti gli articoli della gift card abbiano stessi dati.
                if (!checkGiftCard(_currBill.FidelityCode, payments.TotalFidelity)) return;

                // se è una fattura imposta il barcode
                if (invoice)
                {
                    //controlla che il tipo di pagamento sia stato impostato prima di fare la fattura, altrimenti esci.
                    if (!checkPaymentForInvoice(payments))
                    {
                        // An invoice accepts a single kind of payment, which
                        // checkPaymentForInvoice enforces.
                        new PopUp(TypePopUp.Warning, _Labels.Labels.OnlyOneKindOfPaymentForInvoice, this).ShowEx();
                        return;
                    }
                    // la fattura elettronica si stampa solo con il barcode
                    payments.PrintBarcode = true;
                }

                //Automatic Payment.
                if (!GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.ExecutionTestNoPeripheral) /* Se non sono attive le periferiche, salta */
                 && !_byPassAutomaticPayment /* Se le operazioni non necessitano finanziaria di avvenire */
                )
                    if (!await automaticPayment(payments))
                        return;

                updateDisplayFromPayment(_Labels.Labels.Total, payments.Total.ToString("0.00 €"));
                payments.LotteryCode = _lotteryCode;

                string ticketNo = null;

                //Se è una fattura, o uno scontrino e è attiva l'invio all'sdi.
                if (invoice)
                {
                    if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.ExecutionTestNoPeripheral))
                    {
                        // In test mode with no peripherals, the clock ticks serve as a unique
                        // ticket number, so the flow can finish without hardware.
                        ticketNo = DateTime.Now.Ticks.ToString();
                        Logger.Info("Bypass Peripheral");
                    }
                    else
                    {
                        if (_cashRt != null)
                        {
                            // An out-of-paper state from the last reading aborts before anything
                            // is sent to the fiscal unit.
                            if (_cashRt.LastState.HasFlag(CashRt.RtState.CASH_RT__exState_Paper_End))
                            {
                                new PopUp(TypePopUp.Information, _Labels.Labels.RtEndPaper, this).ShowEx();
                                return;
                            }
                            // The invoice header shows the VAT number when present, otherwise the
                            // fiscal code.
                            var codFisPiva = _currBill.Customer.VatNumber.IsNullOrEmpties() ? _currBill.Customer.FiscalCode : _currBill.Customer.VatNumber;
                            // Null customer fields become empty lines so the receipt keeps a fixed
                            // line layout. City and province are always printed, even when empty,
                            // as e.g. "Roma (RM)".
                            var invoiceHeaderLines = new List<string>
                                        {
                                            $"Segue fattura N. {takeNumerationResponse.NumerationsModel.GetNumerationCode()}",
                                            "Intestata a:",
                                _currBill.Customer.Customer!=null? _currBill.Customer.Customer:"",
                                   codFisPiva!=null? codFisPiva:"",
                           
                             $"{_currBill.Customer.City} ({_currBill.Customer.Province})" ,
                                   _currBill.Customer.PostalCode!=null? _currBill.Customer.PostalCode:"" ,
                                _currBill.Customer.Address!=null? _currBill.Customer.Address:""  ,
                                    };
                            // The invoice lines are appended after any existing end strings rather
                            // than replacing them.
                            payments.EndStrings = payments.EndStrings.Concat(invoiceHeaderLines).ToArray();

                            createCouponTicketDetail(payments);

                            // Sell fills ticketNo by ref. A true result with no number is still
                            // caught by the empty check further down.
                            var success = _cashRt.Sell(sellRow, payments,
                                     _currBill.Customer, ref ticketNo);
                            if (!success)
                            {
                                new PopUp(TypePopUp.Information, _Labels.Labels.CashOperationError, this).ShowEx();
                                return;
                            }
                        }
                        else if (_printer != null)
                        {
                            // This branch sits inside the invoice path, so invoice is always true
                            // here and the else never runs.
                            if (invoice)
                            {
                                // A 12-digit timestamp plus "0" gives 13 digits. For example,
                                // 240315143005 becomes 2403151430050, which EanNum turns into an
                                // EAN number.
                                ticketNo = DateTime.Now.ToString("yyMMddHHmmss") + "0";
                                ticketNo = EanHelper.EanNum(ticketNo);
                            }
                            else
                            {
                                ticketNo = DateTime.Now.Ticks.ToString();
                            }

                            var bankCode = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CashBankCode);

                            // The invoice is printed twice with the same ticket number; only the
                            // fifth argument differs, false and then true.
                            _printer.PrintTicket(sellRow, payments, _currBill.Customer, true, false, ticketNo, bankCode);
                            _printer.PrintTicket(sellRow, payments, _currBill.Customer, true, true, ticketNo, bankCode);
                            increasePrinterTicketNo();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Information, _Labels.Labels.PeripheralsNotFound, this)
                                    .ShowEx();
                            return;
                        }
                    }
                }
                else
                {
                    //Se viene forzato di non avere una periferica disponibile.
                    if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.ExecutionTestNoPeripheral))
                    {
                        ticketNo = DateTime.Now.Ticks.ToString();
                        Logger.Info("Bypass Peripheral");
                    }
                    else
                    {
                        if (_cashRt != null)
                        {

                            if (_cashRt.LastState.HasFlag(CashRt.RtState.CASH_RT__exState_Paper_End))
                            {
                                new PopUp(TypePopUp.Information, _Labels.Labels.RtEndPaper, this).ShowEx();
                                return;
                            }
                            else
                            {
                                createCouponTicketDetail(payments);

                                var success = _cashRt.Sell(sellRow, payments,
                              _currBill.Customer, ref ticketNo);

                                if (!success)
                                {
                                    new PopUp(TypePopUp.Information, _Labels.Labels.CashOperationError, this)
                                    .ShowEx();
                                    return;
                                }
                            }
                        }
                        else if (_printer != null)
                        {
                            var bankCode = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CashBankCode);

                            // For a plain receipt, the printer itself supplies the ticket number.
                            ticketNo = _printer.PrintTicket(sellRow, payments, _currBill.Customer, false, false, "", bankCode);
                            increasePrinterTicketNo();
                        }
                    }
                }

                // An empty number means no document was issued, so the sale is neither recorded
                // nor reset. This also covers a non-invoice sale with no peripheral at all, where
                // ticketNo stays null.
                if (ticketNo.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Ok, _Labels.Labels.TicketNoNotValid, this)
                        .ShowEx();
                    return;
                }

                // The sale is recorded with the issued number before the bill state is reset,
                // since resetVariable clears the data that closeDocument needs.
                closeDocument(ticketNo, invoice, false, payments, false, false, takeNumerationResponse);

                resetVariable();

                updateSysVar();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Information, _Labels.Labels.OperationFailed, this)
                    .ShowEx();
            }
            finally
            {
                if (busySet) setBusy(false);
            }

        }

    }
}
