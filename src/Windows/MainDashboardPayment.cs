/*
 * Charges the card share of a bill on a POS terminal, as one step of closing a sale on the main
 * dashboard. automaticPaymentCard picks the invoice terminal or the receipt terminal from the cash
 * settings, builds the matching IPos client and awaits its payment request while a wait popup is
 * shown. ShowPopupWaitPosPayment and automaticPaymentCard share _popupPayment and _waitPopUp: the
 * flag is set before the popup is queued and cleared before it is closed, so a popup whose turn
 * comes too late never opens. A failed charge can still be forced through by a user with
 * back-office rights; otherwise false is returned and PosPayment is not assigned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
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
using System.Net.Http.Headers;
using SymeLor.Db;
using SymeLor.Utility;
using DbManager;
using StandardHelper.Enum;
using Common.Service.ServiceModel;
using System.Data.SqlClient;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;
using DbCashManager;
using PosManager;
using E_Payments;
namespace SymeLor.Windows
{
    public partial class MainDashboard
    {
        /// <summary>True while the card terminal is charging.</summary>
        private bool _popupPayment;

        /// <summary>
        /// Queued on the dispatcher by automaticPaymentCard: shows the wait popup unless the
        /// payment has already ended.
        /// </summary>
        private void ShowPopupWaitPosPayment()
        {
            // _waitPopUp is the same field that automaticPaymentCard closes once the terminal has
            // answered.
            if (_popupPayment)
            {
                _waitPopUp = new PopUp(TypePopUp.WaitCustum, _Labels.Labels.PaymentOnProgress, this);
                _waitPopUp.ShowEx();
            }
        }

        private async Task<bool> automaticPaymentCard(Payments payments)
        {
            try
            {
                // A zero or negative card total skips every terminal step and falls through to the
                // final return true.
                if (payments.TotalCard > 0)
                {
                    var posOrNormalPayment = false;
                    var _globalProperty = GlobalPropertyCash.Instance();

                    #region PosEnabled
                    // With neither terminal enabled nothing is charged and the method still
                    // returns true.
                    if (_globalProperty.GetSetting<bool>(CashSetting.PosEnabled) ||
                        _globalProperty.GetSetting<bool>(CashSetting.PosReceiptEnabled))
                    {
                        // The question is asked only when both terminals are enabled. With just
                        // one enabled, that terminal is used: posOrNormalPayment is true only when
                        // the receipt terminal is the one switched on.
                        if (_globalProperty.GetSetting<bool>(CashSetting.PosEnabled) &&
                            _globalProperty.GetSetting<bool>(CashSetting.PosReceiptEnabled))
                        {
                            var popup = new PopUp(TypePopUp.YesNo, _Labels.Labels.DoYouWantUsePos2, this);
                            popup.ShowEx();
                            // A dialog closed without an answer has a null DialogResult, which
                            // counts as No, so the invoice terminal is used.
                            if ((popup.DialogResult ?? false)) posOrNormalPayment = true;
                        }
                        else posOrNormalPayment = _globalProperty.GetSetting<bool>(CashSetting.PosReceiptEnabled);

                        IPos pos = null;

                        #region posOrNormalPayment

                        if (!posOrNormalPayment)
                        {
                            #region InvoicePos

                            var typePos = _globalProperty.GetSetting<PosType>(CashSetting.PosType);
                            // Only two PosType values build a client; any other type leaves pos
                            // null and is caught by the check below.
                            switch (typePos)
                            {
                                case PosType.Protocol7A_REC__TECNOBOX__ICS2000__NEXI:
                                    {
                                        var ipAddress = _globalProperty.GetSetting<string>(CashSetting.PosIp);
                                        var port = _globalProperty.GetSetting<int>(CashSetting.PosPort);
                                        var serialNumber = _globalProperty.GetSetting<string>(CashSetting.TerminalCode);
                                        var source = _globalProperty.GetSetting<string>(CashSetting.PosMerchant);
                                        var waitResponse = _globalProperty.GetSetting<int>(CashSetting.PosWaitResponse);
                                        pos = new Protocollo17(ipAddress, port, serialNumber, source, waitResponse);
                                        break;
                                    }
                                case PosType.GLOBALPAY:
                                    {
                                        var port = _globalProperty.GetSetting<int>(CashSetting.PosPort);
                                        var source = _globalProperty.GetSetting<string>(CashSetting.PosMerchant);
                                        // This terminal type takes no IP address: only the port,
                                        // the merchant setting and an api_key read from an ini
                                        // file are used.
                                        pos = new GdoPayConnector(IniHelper.GetIniKey("gdopaysrv.ini", "api_key"), port,
                                            source);
                                        break;
                                    }
                            }
                            #endregion
                        }
                        else
                        {
                            #region NoInvoicePos

                            // The receipt terminal supports just this one protocol; any other
                            // configured type leaves pos null.
                            if (_globalProperty.GetSetting<PosType>(CashSetting.PosReceiptType) == PosType.Protocol7A_REC__TECNOBOX__ICS2000__NEXI)
                            {
                                var ipAddress = _globalProperty.GetSetting<string>(CashSetting.PosReceiptIp);
                                var port = _globalProperty.GetSetting<int>(CashSetting.PosReceiptPort);
                                var serialNumber = _globalProperty.GetSetting<string>(CashSetting.PosReceiptSerialNumber);
                                var source = _globalProperty.GetSetting<string>(CashSetting.PosReceiptMerchant);
                                var waitResponse = _globalProperty.GetSetting<int>(CashSetting.PosReceiptWaitResponse);

                                pos = new Protocollo17(ipAddress, port, serialNumber, source, waitResponse);
                            }
                            #endregion
                        }

                        #endregion

                        if (pos == null)
                        {
                            // No usable client means no charge is attempted, yet success is
                            // reported, so closing the bill goes on without a card payment record.
                            return true;
                        }

                        //mostra popup di attesa pagamento pos.
                        _popupPayment = true;
                        // BeginInvoke only queues the call; because the flag is already true, the
                        // popup opens when the dispatcher runs it, unless the payment has ended
                        // first.
                        Dispatcher.BeginInvoke(new Action(ShowPopupWaitPosPayment));

                        // The amount is formatted with the current culture, e.g. 12.5 gives "12.50
                        // €" where the decimal separator is a dot.
                        updateDisplayFromPayment(_Labels.Labels.PaymentElettronicPos, payments.TotalCard.ToString("0.00 €"));
                        _lblDisplayRowMain.Content = _Labels.Labels.PaymentElettronicPos + " " + _Labels.Labels.InProgress;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = payments.TotalCard.ToString("0.00 €");
                        var bankit = _globalProperty.GetSetting<bool>(CashSetting.BankitEnabled);
                        // The terminal code passed here follows the same choice as the client: the
                        // receipt serial number for the receipt terminal, TerminalCode for the
                        // invoice one.
                        var paymentResult = await(pos.PaymentRequest(bankit, payments.TotalCard,
                            _globalProperty.GetSetting<string>(posOrNormalPayment ? CashSetting.PosReceiptSerialNumber : CashSetting.TerminalCode)));

                        //Chiude popup di attesa pagamento pos.
                        _popupPayment = false;
                        // The null check covers the case where the queued show has not yet created
                        // a popup.
                        _waitPopUp?.Close();
                        // Item1 is the success flag; Item2 holds the payment records kept below.
                        if (!paymentResult.Item1)
                        {

                            // Without a fiscal unit only the on-screen labels report the failure.
                            _cashRt?.SendToDisplay(_Labels.Labels.PaymentFailed, " ",
                            _Labels.Labels.PaymentFailed, " ");

                            _lblDisplayRowMain.Content = _Labels.Labels.PaymentFailed;
                            _lblDisplayRowSub.Content = "";
                            _lblDisplayLeft.Content = "";
                            _lblDisplayRight.Content = "";

                            new PopUp(TypePopUp.Information, _Labels.Labels.PosPaymentOnError, this).ShowEx();

                            // The && short-circuits, so the force question is asked only after the
                            // back-office permission check passes, and a No answer falls through
                            // to return false.
                            if (UtilityModules.CashPermissionAuth(null, true, false,
                                    UserLevel.BackOfficeRestricted)
                                && new PopUp(TypePopUp.YesNo,
                                    _Labels.Labels.DoYouWantForcePayment, this).ShowEx())
                            {
                                _cashRt?.SendToDisplay(_Labels.Labels.PaymentCompleted, " ",
                            _Labels.Labels.PaymentCompleted, " ");

                                _lblDisplayRowMain.Content = _Labels.Labels.PaymentCompleted;
                                // A forced success returns true without setting PosPayment, so the
                                // payment carries no terminal records.
                                return true;
                            }

                            return false;
                        }

                        // Records are stored only for a charge the terminal confirmed.
                        payments.PosPayment = paymentResult.Item2.ToArray();

                        _cashRt?.SendToDisplay(_Labels.Labels.PaymentCompleted, " ",
                            _Labels.Labels.PaymentCompleted, " ");

                        _lblDisplayRowMain.Content = _Labels.Labels.PaymentCompleted;
                        _lblDisplayRowSub.Content = "";
                        _lblDisplayLeft.Content = "";
                        _lblDisplayRight.Content = "";
                    }

                    #endregion
                }
                // Reached after a confirmed charge and also whenever no terminal step ran.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The caller closes the wait popup; the cleared flag keeps a still-queued
                // ShowPopupWaitPosPayment from opening it after that.
                _popupPayment = false;
                // Any exception, thrown by the terminal client or by the UI updates, is treated as
                // a failed payment.
                return false;
            }
        }
    }
}
