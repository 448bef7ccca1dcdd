/*
 * Handles several commands on the main cash dashboard: a coupon redeemed against the current bill,
 * a paper ticket paid through a GdoPay connector, switching operator, launching an update console,
 * choosing a warehouse-adjustment numeration, and resetting or reading the content of an automatic
 * cash device. Most handlers first close _operationalPopUp, then drive the user through PopUp
 * dialogs shown with ShowEx and read DialogResult afterwards. The two manual-read handlers share
 * _funcManualRead and _txtManualRead with the rest of the class and reset both in finally. Payment
 * changes go into _currBill and are then passed on through setPayment followed by
 * updateSunkenAndRest.
 */
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.GiftCard;
using Common.Service.ServiceModel.Numerations.Request;
using Common.Service.ServiceModel.Numerations.Response;
using CR_ClientManagerService;
using DbCashManager;
using DbManager;
using E_Payments;
using SymeLor.Db;
using SymeLor.Utility;
using NerpLabels;
using _Labels = NerpLabels._Labels;
using PosManager;
using ServiceStack;
using StandardHelper;
using StandardHelper.Enum;
using System;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VisualApplicationFramework;
using AC = AutomaticCashManager;
using CE = Common.Enum;
using MF = FidelityEngineManager;

namespace SymeLor.Windows
{
    // MainDashboard
    public partial class MainDashboard : PageCashAncestral, IComponentConnector
    {
        /// <summary>
        /// Reads a typed coupon code and turns it into a payment or a header discount on _currBill.
        /// The code must pass these checks in order, each ending with an information popup and a
        /// return: not on the bill already, not queued in CouponsToSend, found by the server, not
        /// consumed, not expired, inside its validity dates, and with a minimum total the bill
        /// meets.
        /// </summary>
        private void btnUseCoupon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp.Close();

                // Raised only while the manual-read dialog runs; the finally block lowers it and
                // clears _txtManualRead on every exit, including early returns and exceptions.
                _funcManualRead = true;

                PopUp _pu = new PopUp(TypePopUp.Confirm,
                                        _Labels.Labels.InputCoupon,
                                        this,
                                        TextBlockDictionary.TitleLeft);

                _txtManualRead = CiD.AddTextBox(_pu.ControlWrapPanel, _Labels.Labels.Coupon, TextBoxDictionary.Default, LabelDictionary.Menu);
                // In WPF, IsDefault and IsCancel let Enter and Escape trigger a button; turning
                // them off stops those keys from closing the dialog while the operator types in
                // the text box.
                _pu.Button_Ok.IsDefault = false;
                _pu.Button_Yes.IsDefault = false;
                _pu.Button_No.IsCancel = false;
                // Focus is set once the window has loaded, so the cursor lands in the code box.
                _pu.Loaded += (s, ee)=>
                {
                    _txtManualRead.Focus();
                };

                _pu.ShowEx();
                // Any result other than true, including a closed or cancelled dialog, leaves the
                // bill unchanged.
                if (_pu.DialogResult == true)
                {
                    var  cRead = _txtManualRead.Text;
                    // This match against coupons already on the bill is exact and case-sensitive,
                    // unlike the database check below, which lowercases both sides.
                    if (_currBill.CouponsList.Where(w => w.Code == cRead).Any())
                    {
                        var pu = new PopUp(TypePopUp.Information,
                                            _Labels.Labels.CouponReadYet,
                                            null,
                                            TextBlockDictionary.TitleLeft);
                        pu.ShowEx();
                        return;
                    }
                    else
                    {
                        using (var Db = new SymeLorEntities())
                        {
                            // A code that still has a row in CouponsToSend is refused here, before
                            // the server is asked about it.
                            if (Db.CouponsToSend.Where(w => w.Code.ToLower() == cRead.ToLower()).Any())
                            {
                                var pu = new PopUp(TypePopUp.Information,
                                                    _Labels.Labels.CouponNotAvailableRetry,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                                pu.ShowEx();
                                return;
                            }
                        }
                        var clResp = _client.EncryptedClient.Post(new GetCouponForCashRequest(cRead));
                        if (clResp.Result == false)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponReadFailed,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;
                        }
                        var aCoupon = clResp.CouponModel;
                        // Consumed and Expired are nullable-style comparisons, so only an explicit
                        // true rejects the coupon.
                        if (aCoupon.Consumed == true)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponConsumedYet,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;

                        }
                        if (aCoupon.Expired == true)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponExpired,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;
                        }
                        // A missing start date is treated like a future one, and only the date
                        // part is compared, so a coupon valid from today passes.
                        if (aCoupon.ValidityFrom == null  || aCoupon.ValidityFrom.Value.Date > DateTime.Today)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponNotYetValid,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;
                        }
                        // A missing end date gives the same not-yet-valid message as a missing
                        // start date.
                        if (aCoupon.ValidityTo == null)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponNotYetValid,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;
                        }
                        // Only the date part counts, so a coupon ending today is still accepted.
                        if (aCoupon.ValidityTo.Value.Date < DateTime.Today)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponExpired,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;
                        }
                        double total = getTotalForCouponIn();

                        // The total checked against the new coupon's minimum is the larger of the
                        // bill total and the sum of MinTotal over coupons already applied.
                        // Example: bill total 30, applied coupons with MinTotal 20 and 15 give 35,
                        // so a coupon with MinTotal 40 is refused and one with 35 is accepted.
                        double appliedCouponsMinTotal = _currBill.CouponsList.Select(s => s.MinTotal).Sum();
                        total = total > appliedCouponsMinTotal ? total : appliedCouponsMinTotal;
                        if (total < aCoupon.MinTotal)
                        {
                            var  pu = new PopUp(    TypePopUp.Information,
                                                    _Labels.Labels.CouponNotUsedForLowTotal,
                                                    null,
                                                    TextBlockDictionary.TitleLeft);
                            pu.ShowEx();
                            return;

                        }
                        var beDiscount = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.BeDiscount);
                        // Because ?? binds tighter than ?:, this is the smaller of the remaining
                        // coupon value and the amount to pay, with a null TotalToPaid giving 0
                        // (the comparison with null is false). Example: to pay 12 and remaining 20
                        // give 12; to pay 25 and remaining 20 give 20.
                        var couponAmount = _currBill.TotalToPaid > aCoupon.ValueRemaining ? aCoupon.ValueRemaining : _currBill.TotalToPaid ?? 0;
                        // The BeDiscount setting decides whether the coupon counts as a payment or
                        // is added to the header discount, in which case totals are recalculated.
                        if (!beDiscount)
                        {
                            _currBill.PaymentCoupon = (_currBill.PaymentCoupon ?? 0) + couponAmount;
                        }
                        else
                        {
                            updateTotalDiscountHeader(_currBill.TotalDiscountHeader + couponAmount);
                            updateTotal(false, true, true);
                        }
                        // PaymentPos is zeroed before the coupon is recorded and the payment
                        // fields are recomputed.
                        _currBill.PaymentPos = 0;
                        _currBill.CouponsList.Add(aCoupon);
                        setPayment();
                        updateSunkenAndRest();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _funcManualRead = false;
                _txtManualRead = null;
            }
        }

        /// <summary>
        /// Redeems a paper ticket typed by the operator through the GdoPay service and adds the
        /// confirmed amount to the ticket payment fields of _currBill. Nothing happens unless the
        /// TicketAutomaticType setting is GdoPay.
        /// </summary>
        async private void btnUsePaperTicket_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp.Close();

                GlobalPropertyCash  gp = GlobalPropertyCash.Instance();
                if (gp.GetSetting<TicketAutomaticType>(CashSetting.TicketAutomaticType) != TicketAutomaticType.GdoPay)
                {
                    return;
                }

                _funcManualRead = true;

                PopUp _pu = new PopUp(  TypePopUp.Confirm,
                                        _Labels.Labels.InputPaperTicket,
                                        this,
                                        TextBlockDictionary.TitleLeft);

                _txtManualRead = CiD.AddTextBox(_pu.ControlWrapPanel, _Labels.Labels.UsePaperTicket, TextBoxDictionary.Default, LabelDictionary.Default);
                _pu.Button_Ok.IsDefault = false;
                _pu.Button_Yes.IsDefault = false;
                _pu.Button_No.IsCancel = false;
                _pu.Loaded += (s, ee) =>
                {
                    _txtManualRead.Focus();
                };

                _pu.ShowEx();
                if (_pu.DialogResult == true)
                {
                    var  sText = _txtManualRead.Text;
                    // Empty or whitespace input returns without calling the service; the finally
                    // block still resets the manual-read state.
                    if (string.IsNullOrWhiteSpace(sText))
                    {
                        return;
                    }
                    #region Payment service
                    // The API key comes from the gdopaysrv.ini file, while the store id and base
                    // URL come from cash settings.
                    String apiKey               = IniHelper.GetIniKey("gdopaysrv.ini", "api_key");

                    // Intero
                    Int32 storeID               = gp.GetSetting<Int32>(CashSetting.GdoPaySrv_TerminalId);
                    String apiBaseUrl           = gp.GetSetting<String>(CashSetting.GdoPaySrv_ApiBaseUrl);
                    GdoPayConnector aConnector  = new GdoPayConnector(apiKey, storeID, apiBaseUrl);

                    bool    canShow = true;
                    // The wait popup is queued on the dispatcher and only shows once the UI thread
                    // is free, which normally happens during the await below. If the call finishes
                    // before the queued action runs, canShow is already false and the popup is
                    // never shown.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (canShow)
                        {
                            _waitPopUp = new PopUp( TypePopUp.Wait,
                                                            _Labels.Labels.PaymentOnProgress,
                                                            this,
                                                            TextBlockDictionary.TitleLeft);
                            _waitPopUp.ShowEx();
                        }
                    }));

                    GdoPayResult    aResult;
                    try
                    {
                        // A service exception is logged and treated like a failed payment, so the
                        // wait popup is still closed and the operator sees the not-valid message.
                        aResult = await aConnector.PayAndConfirmBpAsync(sText);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        aResult = null;
                    }
                    canShow = false;
                    _waitPopUp?.Close();

                    // Only the exact state string "Confirmed" is accepted; a null result or any
                    // other state rejects the ticket.
                    if (aResult?.state != "Confirmed")
                    {
                        var pu = new PopUp( TypePopUp.Information,
                                            _Labels.Labels.PaperTicketNotValid,
                                            null,
                                            TextBlockDictionary.TitleLeft);
                        pu.ShowEx();
                        return;
                    }

                    // A confirmed result with no amount adds 0; the same amount is added to both
                    // PaymentTicket and PaymentTicketCollected.
                    Double amount       = aResult.amount ?? 0D;
                    _currBill.PaymentTicket = (_currBill.PaymentTicket ?? 0D) + amount;
                    _currBill.PaymentTicketCollected = (_currBill.PaymentTicketCollected ?? 0D) + amount;

                    setPayment();
                    updateSunkenAndRest();
                    #endregion
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _funcManualRead  = false;
                _txtManualRead = null;
            }
        }


        /// <summary>
        /// Opens a new cash login window, subscribed to OnLogin, then releases the peripherals and
        /// closes this dashboard, so the next operator logs in from that window.
        /// </summary>
        private void btnChangeOperator_Click(object sender, RoutedEventArgs e)
        {
            _login = null;
            _login = new Login(true, Queries.GetCeDiType()) {IsCash = true};
            _login.OnLogin += OnLogin;
            _login.Name = "Login";
            _login.Show();

            deInitPeripherals();

            Close();
        }

        /// <summary>
        /// Starts the update console on a thread-pool task, asking Windows for elevation through
        /// the runas verb with shell execute. The try/catch here covers only closing the popup and
        /// scheduling the task; an exception thrown inside the task, such as from Process.Start,
        /// ends up on the task and is not logged here.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();
                Task.Run(() =>
                {
                    // Only the first character of CashBasePath is used as the drive. Example: a
                    // base path "D:\Cash" gives "D:\Nerp\NerpUpdateConsole\UpdateConsole.exe".
                    String driveLetter = GlobalPropertyCash.Instance().CashBasePath.Trim().Substring(0, 1);
                    Process p = new Process
                    {
                        StartInfo =
                        {
                            FileName = driveLetter + @":\Nerp\NerpUpdateConsole\UpdateConsole.exe",
                            UseShellExecute = true,
                            Verb = "runas"
                        }
                    };
                    p.Start();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// After a permission check at Director level and a confirmation, lists the open
        /// warehouse-adjustment numerations marked for cash operations as buttons in a popup;
        /// choosing one passes it to closeWarehouseMovement.
        /// </summary>
        private void btnWarehouseMovement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();

                if (UtilityModules.CashPermissionAuth(  CashPriviledge.Auth_Ins, 
                                                        true, 
                                                        true,
                                                        UserLevel.Director))
                {
                    PopUp   popUp           = new PopUp(TypePopUp.Question,
                                                        _Labels.Labels.ConfirmWarehouseMovement,
                                                        this,
                                                        TextBlockDictionary.TitleLeft);
                    popUp.ShowEx();
                    if (popUp.DialogResult != true)
                    {
                        return;
                    }

                    var     numResponse     = _client.EncryptedClient.Post(new GetNumerationsRequest(new NumerationsFilter(NumerationType.WarehouseAdj) {CashOperation = true, Closed = false, All = true}));
                    // Both a failed request and an empty list end in the same not-found warning.
                    if (!numResponse.Result || !numResponse.NumerationsModels.Any())
                    {
                        PopUp pu = new PopUp(   TypePopUp.Warning,
                                                _Labels.Labels.NumerationNotFound,
                                                this,
                                                TextBlockDictionary.TitleLeft);
                        pu.ShowEx();
                        return;
                    }
                    _warehouseMovementPopUp = new PopUp(TypePopUp.ControlWGrid,
                                                        _Labels.Labels.WarehouseMovement,
                                                        this,
                                                        TextBlockDictionary.TitleLeft,
                                                        LabelDictionary.Default,
                                                        WindowsDictionary.Default,
                                                        _Labels.Labels.WarehouseAdj_Img);

                    foreach (NumerationsModel num in numResponse.NumerationsModels)
                    {
                        // Each button gets an empty image array, and its handler captures the
                        // numeration of its own loop pass, so every button passes its own
                        // numeration.
                        Button b = CiD.AddButton(_warehouseMovementPopUp.ControlWrapPanel, num.Name, new byte[] {}, ButtonDictionary.Default, ImageDictionary.Default, LabelDictionary.Button);
                        b.Click +=((s, ee) =>
                        {
                            closeWarehouseMovement(num);
                        });
                    }
                    // The close button only closes the selection popup without choosing a
                    // numeration.
                    Button bClose = CiD.AddButton(_warehouseMovementPopUp.ControlWrapPanel, _Labels.Labels.Close, _Labels.Labels.Close_Img, ButtonDictionary.Default, ImageDictionary.Default, LabelDictionary.Button);
                    bClose.Click += ((s, ee) =>
                    {
                        _warehouseMovementPopUp.Close();
                    });
                    _warehouseMovementPopUp.ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }

        /// <summary>
        /// After confirmation, resets the automatic cash device through IAutomaticCashFull.Reset
        /// and reports the outcome. A device that is missing or does not implement that interface
        /// gets the same failure warning as a failed reset or an exception.
        /// </summary>
        async private void btnRestartAppAutomaticCash_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();

                PopUp   popUp           = new PopUp(TypePopUp.Question,
                                                        _Labels.Labels.ConfirmOperation,
                                                        this,
                                                        TextBlockDictionary.TitleLeft);
                popUp.ShowEx();
                if (popUp.DialogResult != true)
                {
                    return;
                }

                if (_iAutoCash != null && _iAutoCash is AC.IAutomaticCashFull cashFull)
                {
                    // The awaited Reset result's Result flag alone decides between the done and
                    // failed messages.
                    var result = await cashFull.Reset();
                    if (result.Result)
                    {
                        new PopUp(  TypePopUp.Message,
                                    _Labels.Labels.OperationDone,
                                    this,
                                    TextBlockDictionary.TitleLeft).ShowEx();
                    }
                    else
                    {
                        new PopUp(  TypePopUp.Warning,
                                    _Labels.Labels.OperationFailed,
                                    this,
                                    TextBlockDictionary.TitleLeft).ShowEx();

                    }
                }
                else
                {
                    new PopUp(  TypePopUp.Warning,
                                _Labels.Labels.OperationFailed,
                                this,
                                TextBlockDictionary.TitleLeft).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(  TypePopUp.Warning,
                            _Labels.Labels.OperationFailed,
                            this,
                            TextBlockDictionary.TitleLeft).ShowEx();
            }
        }

        /// <summary>
        /// Reads the total content of the automatic cash device, shows the coin, note, payable and
        /// bank totals in a message popup, and after a second confirmation prints it with
        /// printInventaryAutoCash. A missing device, a failed read or an exception all show the
        /// same failure warning.
        /// </summary>
        async private void btnPrintContentAutoCash_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();


                if (_iAutoCash != null && _iAutoCash is AC.IAutomaticCashFull cashFull)
                {
                    var aResponse = await cashFull.GetTotalContentAsync();
                    if (aResponse.Result)
                    {
                        PopUp contentPopUp = new PopUp(TypePopUp.Message,
                                                _Labels.Labels.ContentAutoCash,
                                                this,
                                                TextBlockDictionary.TitleLeft);
                        StringBuilder   sb       = new StringBuilder();
                        // A null ContentAutoCash label becomes an empty first line rather than
                        // failing.
                        sb.AppendLine(_Labels.Labels.ContentAutoCash ?? "");
                        sb.AppendLine(" ");
                        // The "0.00 €" format gives two decimals followed by the literal symbol,
                        // using the current culture's decimal separator; for example 1234.5
                        // becomes "1234.50 €".
                        sb.AppendLine(_Labels.Labels.TotalCoinPayable + ": " + aResponse.TotalPayableCoin.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalCoinBank + ": " + aResponse.TotalBankCoin.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalCoin + ": " + aResponse.TotalCoin.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalNotePayable + ": " + aResponse.TotalPayableNote.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalNoteBank + ": " + aResponse.TotalBankNote.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalNote + ": " + aResponse.TotalNote.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalPayable + ": " + aResponse.TotalPayable.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.TotalBank + ": " + aResponse.TotalBank.ToString("0.00 €"));
                        sb.AppendLine(_Labels.Labels.Total + ": " + aResponse.TotalContent.ToString("0.00 €"));
                        contentPopUp.Message.Text = sb.ToString();
                        // The content popup is shown before the print question, and the same
                        // response object is passed to printing, so the printed figures match the
                        // ones on screen.
                        contentPopUp.ShowEx();

                        PopUp popUp = new PopUp(TypePopUp.Question,
                                                _Labels.Labels.DoYouWantPrintContentAutoCash,
                                                this,
                                                TextBlockDictionary.TitleLeft);
                        popUp.ShowEx();
                        if (popUp.DialogResult != true)
                        {
                            return;
                        }
                        // Printing uses the response already read and does not query the device
                        // again.
                        printInventaryAutoCash(aResponse);
                    }
                    else
                    {
                        new PopUp(  TypePopUp.Warning,
                                    _Labels.Labels.OperationFailed,
                                    this,
                                    TextBlockDictionary.TitleLeft).ShowEx();
                    }

                }
                else
                {
                    new PopUp(  TypePopUp.Warning,
                                _Labels.Labels.OperationFailed,
                                this,
                                TextBlockDictionary.TitleLeft).ShowEx();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(  TypePopUp.Warning,
                            _Labels.Labels.OperationFailed,
                            this,
                            TextBlockDictionary.TitleLeft).ShowEx();
            }
        }
    }
}
