/*
 * Builds the dashboard's fidelity pop-up menu and handles its card actions: checking a fidelity
 * card's balance or status, attaching a fidelity card to the sale, and applying a gift card. The
 * FidelityEngine setting decides which buttons appear and which service checks a code. That
 * setting is read from GlobalPropertyCash.Instance() each time it is needed. Each input handler
 * closes the shared _operationalPopUp, sets _funcManualRead, stores its text box in
 * _txtManualRead, shows an OK/Cancel dialog, reads its DialogResult once ShowEx returns, and
 * clears both fields in finally. Valid codes reach the sale through setFidelityCyneren,
 * setFidelityPromoShop or setFidelityArd.
 */
using Common.Enum;
using CynerenLabels._Labels;
using StandardHelper.Enum;
using StandardHelper.Models.ArdWallet;
using System;
using System.Windows;
using VisualApplicationFramework;
using Common.Helper;
using Common.ExternalFidelity;
using Common.Helper.Extention;
using Common.Service.ServiceModel.GiftCard;
using StandardHelper.ExceptionH;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {         

        #region Fidelity Menu

        /// <summary>
        /// Creates a fresh operational pop-up on every click and fills it from current settings, so
        /// a settings change shows on the next opening without a restart. The pop-up is kept in
        /// _operationalPopUp so that the button handlers can close it before opening their own
        /// dialogs.
        /// </summary>
        private void btnFidelityMenu_Click(object sender, RoutedEventArgs e)
        {
            // Any exception while building or showing the menu is logged and swallowed, so a
            // failing click leaves the dashboard running with no menu shown.
            try
            {
                // Replaces whatever pop-up the field held before. The handlers wired below close
                // the instance stored here.
                this._operationalPopUp = new PopUp(TypePopUp.Operational, Labels.Fidelity, this, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren, Labels.Fidelity_Img);
                // Fidelity, coupon and ticket buttons go into this inner wrap panel. The Close
                // button is added to the pop-up's own panel instead, so it stays outside the
                // height limit set next.
                System.Windows.Controls.WrapPanel wrapPanelFidelity = CiD.AddWrapPanel(this._operationalPopUp.ControlWrapPanel, WrapPanelDictionary.CynerenPopUp);

                #region Altezza
                // Caps the button area at 500 units; the WrapPanel wraps its buttons into further
                // columns once this height is reached.
                wrapPanelFidelity.MaxHeight = 500;
                #endregion

                Common.GlobalProperties.GlobalPropertyCash globalProperty = Common.GlobalProperties.GlobalPropertyCash.Instance();

                #region  Fidelity
                // When fidelity is disabled the engine switch is skipped entirely, whatever engine
                // is configured.
                if (globalProperty.GetSetting<bool>(CashSetting.FidelityIsEnabled))
                {
                    switch (globalProperty.GetSetting<FidelityEngine>(CashSetting.FidelityEngine))
                    {
                        // Cyneren offers only the gift-card action. PromoShops and ArdWallet
                        // offer setting and reading a fidelity card. Other engines add no fidelity
                        // button.
                        case FidelityEngine.Cyneren:
                            CiD.AddButton(wrapPanelFidelity, Labels.UseGiftCard, Labels.GiftCard_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnUseGiftCard_Click);
                            break;
                        case FidelityEngine.PromoShops:
                            CiD.AddButton(wrapPanelFidelity, Labels.SetFidelityCard, Labels.FidelityCard_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnSetFidelityCard_Click);
                            CiD.AddButton(wrapPanelFidelity, Labels.ReadFidelityCard, Labels.ReadFidelityCard_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnReadFidelityCard_ClickAsync);
                            break;
                        case FidelityEngine.ArdWallet:
                            CiD.AddButton(wrapPanelFidelity, Labels.SetFidelityCard, Labels.FidelityCard_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnSetFidelityCard_Click);
                            CiD.AddButton(wrapPanelFidelity, Labels.ReadFidelityCard, Labels.ReadFidelityCard_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnReadFidelityCard_ClickAsync);
                            break;
                        default:
                            break;
                    }
                }
                #endregion

                #region Coupon

                // Coupon availability is a separate setting, so the coupon button can appear even
                // when fidelity is disabled.
                if (globalProperty.GetSetting<bool>(CashSetting.CashCouponIsActive))
                {
                    CiD.AddButton(wrapPanelFidelity, Labels.UseCoupon, Labels.Coupon_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnUseCoupon_Click);
                }
                #endregion

                #region Ticket
                // Both conditions are needed: the paper-ticket flag and the GdoPay automatic
                // type, the only one whose handler takes a paper voucher.
                if (globalProperty.GetSetting<bool>(CashSetting.PaperTicketActivationPoint) && globalProperty.GetSetting<TicketAutomaticType>(CashSetting.TicketAutomaticType) == TicketAutomaticType.GdoPay)
                {
                    // This button passes an empty image array, where the other buttons pass an
                    // image label.
                    CiD.AddButton(wrapPanelFidelity, Labels.UsePaperTicket, new byte[0], ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += new RoutedEventHandler(this.btnUsePaperTicket_Click);
                }
                #endregion

                // Close
                CiD.AddButton(this._operationalPopUp.ControlWrapPanel, Labels.Close, Labels.Close_Img, ButtonDictionary.Cyneren1, ImageDictionary.CashButton, LabelDictionary.CashButton).Click += delegate
                {
                    // Only closes the pop-up; it does not reset _funcManualRead or _txtManualRead,
                    // which the finally below clears.
                    _operationalPopUp.Close();
                };

                // The shared manual-read fields are cleared in finally once ShowEx returns or an
                // exception occurs.
                this._operationalPopUp.ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
            }
            finally
            {
                // Resets the manual-read state on every exit path, including after an exception,
                // so a flag set by a button handler is not left behind.
                _funcManualRead = false;
                _txtManualRead = null;
            }
        }

        /// <summary>
        /// Looks up a card and only shows the result: the balance for PromoShops, or the holder's
        /// name and active state for ArdWallet. Nothing is attached to the sale. Because the method
        /// is async void, its finally runs only after the awaited service call ends, so
        /// _funcManualRead stays true during the lookup.
        /// </summary>
        private async void btnReadFidelityCard_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the menu first, so the input dialog is not stacked on top of it.
                this._operationalPopUp.Close();
                // Set before the dialog opens and cleared in finally, marking that a code is being
                // entered by hand.
                this._funcManualRead = true;

                PopUp popUpFidelityCard = new PopUp(TypePopUp.OkCancel, Labels.InputFidelityCard, this, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren);
                this._txtManualRead = CiD.AddTextBox(popUpFidelityCard.ControlWrapPanel, Labels.FidelityCard, TextBoxDictionary.Cyneren1, LabelDictionary.Global);
                // With these flags off, Enter does not press OK or Yes and Escape does not press
                // No. Typing the code and pressing Enter therefore does not confirm or cancel the
                // dialog through those buttons.
                popUpFidelityCard.Button_Ok.IsDefault = false;
                popUpFidelityCard.Button_Yes.IsDefault = false;
                popUpFidelityCard.Button_No.IsCancel = false;
                // Gives the text box keyboard focus once the dialog has loaded, so the code can be
                // typed at once.
                popUpFidelityCard.Loaded += delegate
                {
                    _txtManualRead.Focus();
                };
                popUpFidelityCard.ShowEx();

                // DialogResult is a nullable bool, so both Cancel (false) and a dialog closed
                // without a result (null) skip the lookup. A blank code skips it as well.
                if (popUpFidelityCard.DialogResult == true && !StringExtender.IsNullOrEmpties(this._txtManualRead.Text))
                {
                    var globalProperty = Common.GlobalProperties.GlobalPropertyCash.Instance();
                    var endpoint = globalProperty.GetSetting<string>(CashSetting.FidelityEndPoint);
                    var fidelityEngine = globalProperty.GetSetting<FidelityEngine>(CashSetting.FidelityEngine);
                    var pass = globalProperty.GetSetting<string>(CashSetting.FidelityPass);
                    var society = globalProperty.GetSetting<string>(CashSetting.FidelitySocietyCode);
                    // Copies the typed code into a local, which is then used in the Information
                    // message.
                    var fidelityCard = this._txtManualRead.Text;

                    switch (fidelityEngine)
                    {
                        // Settings are checked in a fixed order: endpoint, then society code, then
                        // password. Only the first missing one is reported, and the method returns
                        // before any network call.
                        case FidelityEngine.PromoShops:
                            if (StringExtender.IsNullOrEmpties(endpoint))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelityEndpointNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else if (StringExtender.IsNullOrEmpties(society))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelitySocietyCodeNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else if (StringExtender.IsNullOrEmpties(pass))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelityPasswordNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else
                            {
                                // PromoShops needs all three settings plus the card code. On
                                // success the method shows a message and returns without attaching
                                // the card.
                                var res = await FidelityEngineManager.PromoShops.PromoShopManager.GetCustomerPoint(endpoint, society, this._txtManualRead.Text, pass);
                                // Only the exact string "OK" counts as success; any other outcome,
                                // such as a differing case, is treated as an invalid card.
                                if (res.esito != "OK")
                                {
                                    new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                    return;
                                }

                                // The balance is formatted with two decimals in the current
                                // culture, for example 12.5 shows as "12.50", or "12,50" under a
                                // culture that uses a comma.
                                new PopUp(TypePopUp.Information, string.Format(Labels.FidelityCheck, fidelityCard, res.saldo_cliente.ToString("0.00")), null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }

                        // Same settings checks, in the same order, as the PromoShops case above.
                        case FidelityEngine.ArdWallet:
                            if (StringExtender.IsNullOrEmpties(endpoint))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelityEndpointNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else if (StringExtender.IsNullOrEmpties(society))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelitySocietyCodeNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else if (StringExtender.IsNullOrEmpties(pass))
                            {
                                new PopUp(TypePopUp.Error, Labels.FidelityPasswordNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                return;
                            }
                            else
                            {
                                // ArdWallet reports failure through a non-null Ex on the response
                                // rather than through an exception.
                                var res = await ArdWalletManager.Instance(endpoint, society, pass).ReadCode(this._txtManualRead.Text);
                                if (res.Ex != null)
                                {
                                    new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                    return;
                                }
                                else
                                {
                                    // Unlike the set path, an inactive card is not an error here:
                                    // its name is shown with the Inactive label.
                                    new PopUp(TypePopUp.Information, string.Format(Labels.FidelityCheckArd, res.name, res.status ? Labels.Active : Labels.Inactive), null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                                }
                            }
                            break;
                        // A Cyneren engine, or any other, gets no balance check here even after
                        // the dialog succeeds.
                        default: break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
            }
            finally
            {
                this._funcManualRead = false;
                this._txtManualRead = null;
            }
        }

        /// <summary>
        /// An async void wrapper lets synchronous click handlers start the lookup without awaiting
        /// it. Any exception from the base method is caught here, logged and shown as an error
        /// alert. Exceptions that escape an async void method are not returned to the caller, so
        /// this catch is where they are handled.
        /// </summary>
        private async void readAndSetFidelityCard(string fidelityCard)
        {
            try
            {
               // For PromoShops and ArdWallet this await lets the UI thread keep running while the
               // remote check is pending.
               await readAndSetFidelityCardBase(fidelityCard);
            }
            catch(Exception ex)
            {
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
                this.alert(Labels.Error, true);
            }
        }

        /// <summary>
        /// Validates the card with the configured engine and attaches it to the sale. On any
        /// failure the card becomes null. For PromoShops and ArdWallet the setter is still called
        /// with null, so a failed read clears any card already attached. Cyneren instead returns
        /// early and leaves the current card unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task readAndSetFidelityCardBase(string fidelityCard)
        {
            // Reads all engine settings up front, even though the Cyneren case uses none of them.
            Common.GlobalProperties.GlobalPropertyCash globalProperty = Common.GlobalProperties.GlobalPropertyCash.Instance();
            #region Endpoint

            var endpoint = globalProperty.GetSetting<string>(CashSetting.FidelityEndPoint);
            var fidelityEngine = globalProperty.GetSetting<FidelityEngine>(CashSetting.FidelityEngine);
            var pass = globalProperty.GetSetting<string>(CashSetting.FidelityPass);
            var society = globalProperty.GetSetting<string>(CashSetting.FidelitySocietyCode);

            #endregion

            // No case covers other engine values, so for them the method returns without calling
            // any setter and without showing a message.
            switch (fidelityEngine)
            {
                case FidelityEngine.Cyneren:
                    {
                        // The Cyneren check is a synchronous service call on the calling thread.
                        var res = _client.EncryptedClient.Post(new GetGiftCardForCashRequest(fidelityCard));
                        if (!res.Result)
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                            return;
                        }
                        else
                        {
                            // Passes the gift-card model from the response rather than the typed
                            // code.
                            this.setFidelityCyneren(res?.GiftCardsModel);
                            break;
                        }
                    }

                // Each failed check nulls the card and shows its own error, then falls through to
                // the setter. Example: with no society code configured, the society-code error is
                // shown and setFidelityPromoShop(null) runs.
                case FidelityEngine.PromoShops:
                    {
                        if (StringExtender.IsNullOrEmpties(endpoint))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelityEndpointNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else if (StringExtender.IsNullOrEmpties(society))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelitySocietyCodeNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else if (StringExtender.IsNullOrEmpties(pass))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelityPasswordNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else
                        {
                            // Runs only when endpoint, society code and password are all present.
                            var res = await FidelityEngineManager.PromoShops.PromoShopManager.GetCustomerPoint(endpoint, society, fidelityCard, pass);
                            if (res.esito != "OK")
                            {
                                fidelityCard = null;
                                new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                            }
                        }

                        // Called on both success and failure, with the typed code or with null.
                        this.setFidelityPromoShop(fidelityCard);
                        break;
                    }
                case FidelityEngine.ArdWallet:
                    {
                        // Stays null when a setting is missing, so res?.name below yields a null
                        // name.
                        ArdWalletReadResponse res = null;
                        if (StringExtender.IsNullOrEmpties(endpoint))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelityEndpointNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else if (StringExtender.IsNullOrEmpties(society))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelitySocietyCodeNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else if (StringExtender.IsNullOrEmpties(pass))
                        {
                            fidelityCard = null;
                            new PopUp(TypePopUp.Error, Labels.FidelityPasswordNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        }
                        else
                        {
                            // Same endpoint, society code and password order as the PromoShops
                            // case.
                            res = await ArdWalletManager.Instance(endpoint, society, pass).ReadCode(fidelityCard);
                            // Stricter than the read-only check: here an inactive card (status
                            // false) is rejected just like a failed lookup.
                            if (res.Ex != null || !res.status)
                            {
                                fidelityCard = null;
                                new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                            }
                        }

                        // When a card is rejected after a successful lookup, the card is null but
                        // the name from the response is still passed. Example: an inactive card
                        // gives setFidelityArd(null, holder name).
                        this.setFidelityArd(fidelityCard, res?.name);
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies a gift card only when the engine is Cyneren; any other engine does nothing. The
        /// card is checked again against the service here, even though the caller has already
        /// checked it.
        /// </summary>
        private void readAndSetGiftCard(string giftCard)
        {
            // Only the engine setting is needed here; the gift-card service takes just the code.
            Common.GlobalProperties.GlobalPropertyCash globalProperty = Common.GlobalProperties.GlobalPropertyCash.Instance();
            #region Endpoint

            var fidelityEngine = globalProperty.GetSetting<FidelityEngine>(CashSetting.FidelityEngine);

            #endregion

            if (fidelityEngine == FidelityEngine.Cyneren)
            {
                // Sends the code as received, so the caller's checks decide whether an empty code
                // reaches the service.
                var res = _client.EncryptedClient.Post(new GetGiftCardForCashRequest(giftCard));
                if (!res.Result)
                {
                    giftCard = null;
                    new PopUp(TypePopUp.Error, Labels.FidelityCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                    return;
                }
                else
                {
                    // The model, not the code string, is what gets attached to the sale.
                    this.setFidelityCyneren(res?.GiftCardsModel);
                    return;
                }
            }
        }

        /// <summary>
        /// Collects a fidelity card code and hands it to readAndSetFidelityCard, which validates it
        /// against the configured engine and attaches or clears it.
        /// </summary>
        private void btnSetFidelityCard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._operationalPopUp.Close();
                this._funcManualRead = true;

                PopUp popUpFidelityCard = new PopUp(TypePopUp.OkCancel, Labels.InputFidelityCard, this, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren);
                this._txtManualRead = CiD.AddTextBox(popUpFidelityCard.ControlWrapPanel, Labels.FidelityCard, TextBoxDictionary.Cyneren1, LabelDictionary.Global);
                // Same key handling as the read dialog: Enter and Escape are not bound to the
                // dialog's buttons.
                popUpFidelityCard.Button_Ok.IsDefault = false;
                popUpFidelityCard.Button_Yes.IsDefault = false;
                popUpFidelityCard.Button_No.IsCancel = false;
                popUpFidelityCard.Loaded += delegate
                {
                    _txtManualRead.Focus();
                };
                popUpFidelityCard.ShowEx();

                // Cancel, a closed dialog or a blank code leaves the current fidelity card
                // untouched.
                if (popUpFidelityCard.DialogResult == true && !StringExtender.IsNullOrEmpties(this._txtManualRead.Text))
                {
                    // The Text value is passed as a string, so clearing _txtManualRead in finally
                    // does not affect the lookup still running. Because this call is not awaited,
                    // the finally below can run before the lookup ends.
                    this.readAndSetFidelityCard(this._txtManualRead.Text);
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised after the first await in readAndSetFidelityCard are caught
                // there, not here.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
            }
            finally
            {
                this._funcManualRead = false;
                this._txtManualRead = null;
            }
        }

        /// <summary>
        /// Collects a gift-card code and applies it through readAndSetGiftCard once the service
        /// accepts it.
        /// </summary>
        private void btnUseGiftCard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._operationalPopUp.Close();
                this._funcManualRead = true;

                // The title and field label say gift card, but the dialog has the same layout and
                // key handling as the fidelity dialogs.
                PopUp popUpGiftCard = new PopUp(TypePopUp.OkCancel, Labels.InputGiftCard, this, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren);
                this._txtManualRead = CiD.AddTextBox(popUpGiftCard.ControlWrapPanel, Labels.GiftCard, TextBoxDictionary.Cyneren1, LabelDictionary.Global);
                popUpGiftCard.Button_Ok.IsDefault = false;
                popUpGiftCard.Button_Yes.IsDefault = false;
                popUpGiftCard.Button_No.IsCancel = false;
                popUpGiftCard.Loaded += delegate
                {
                    _txtManualRead.Focus();
                };
                popUpGiftCard.ShowEx();

                // The engine is read again here, not taken from when the menu was built, so the
                // gift card is applied only if the engine is still Cyneren. An empty code is not
                // filtered out here, unlike the fidelity paths; the service decides whether it is
                // valid.
                if (popUpGiftCard.DialogResult == true && Common.GlobalProperties.GlobalPropertyCash.Instance().GetSetting<FidelityEngine>(CashSetting.FidelityEngine) == FidelityEngine.Cyneren)
                {
                    // A rejected code shows the gift-card-specific message. Rejections found later
                    // inside readAndSetGiftCard use the fidelity-card message instead.
                    if (!_client.EncryptedClient.Post(new GetGiftCardForCashRequest(_txtManualRead.Text)).Result)
                    {
                        new PopUp(TypePopUp.Error, Labels.GiftCardNotValid, null, TextBlockDictionary.Cyneren, LabelDictionary.Cyneren, WindowsDictionary.Cyneren).ShowEx();
                        // The finally below still runs on this return and clears the manual-read
                        // fields.
                        return;
                    }
                    else
                    {
                        // The code is sent to the service a second time inside readAndSetGiftCard,
                        // which then attaches the returned model.
                        this.readAndSetGiftCard(this._txtManualRead.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                // Service or dialog exceptions are logged and swallowed, so the cashier sees no
                // message for them.
                Logger.Error(ex, (int)LogCodes.ExceptionRaised);
            }
            finally
            {
                // Runs after readAndSetGiftCard has finished, because that call is synchronous, so
                // _txtManualRead is still set while it reads the text.
                this._funcManualRead = false;
                this._txtManualRead = null;
            }
        }
        #endregion        
    }
}
