/*
 * Handles the till's operations menu and the dialogs reached from it. btnOperations_Click builds
 * the menu popup, stores it in _operationalPopUp and adds buttons according to the user's cash
 * permissions and level. Most sub-handlers close that popup before opening their own dialog, and
 * the cash-operation handler swaps it for a second menu held in _cashOperationalPopUp. Other
 * helpers add or update a customer through a wizard, pick items or ticket lines to add to the
 * current bill _currBill, show the cash totals, and edit the bill's info text. Nearly every
 * handler catches its own exceptions and logs them instead of passing them on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using Common.GlobalProperties;
using AutomaticCashManager;
using Labels = CynerenLabels._Labels.Labels;
using UserLevel = Common.Enum.UserLevel;
using CashPriviledge = StandardHelper.Enum.CashPriviledge;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        /// <summary>
        /// Shows the customer wizard as a modal dialog and returns the saved customer, or null. If
        /// the dialog is not confirmed it returns null with no message. If it is confirmed,
        /// TryGetModel must yield a model. The service then saves it, and a non-null result is also
        /// stored locally before being returned. A failed model extraction or a null service result
        /// shows the same error popup and returns null.
        /// </summary>
        private Common.Model.CustomerModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var wizard = new PageWizard(this, ancestralStepWizard, Labels.Customer, logo, (t) => true, false) { IsCash = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // ShowDialog returns a nullable bool and .Value reads it directly, so only a true
            // result goes on to read the wizard's model.
            if (wizard.ShowDialog().Value)
            {
                Common.Model.CustomerModel customerModel;
                if (wizard.TryGetModel(out customerModel))
                {
                    // The service's returned model, not the wizard's input, is what is stored
                    // locally and returned. Any changes the service makes therefore reach the
                    // caller.
                    var result =  _service.AddOrUpdateCustomer(customerModel);
                    if (result == null)
                        new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                    else
                    {
                        // The local store is updated only after the service has accepted the
                        // customer, so a service failure leaves local data untouched.
                        SymeLor.Db.Queries.AddClient(result);
                        return result;
                    }

                }
                else
                    new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
            }
            return null;
        }

        /// <summary>
        /// Opens the item search in single-selection mode, limited to the current price group. When
        /// an item is confirmed, it loads that item's sale data with every price-group input of the
        /// current context. It then works out the variant selection and adds the item to the bill.
        /// Cancelling does nothing, and errors are only logged.
        /// </summary>
        private void btnItems_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var discoveryItem = new Windows.Discovery.DiscoveryItem(System.Windows.Controls.SelectionMode.Single, "", _currentPriceGroup.ID) { IsCash = true };


                discoveryItem.ShowEx();

                // GetValueOrDefault treats a null dialog result as a cancel. The item is used only
                // when the dialog was confirmed and something was selected.
                if (discoveryItem.DialogResult.GetValueOrDefault() &&
                    discoveryItem.SelectedItem != null)
                {
                    // The item is looked up by ID, with both leading code arguments left null. The
                    // price inputs passed are the current price group, the customer's price group,
                    // the open bill and the specific price groups.
                    Common.Model.ItemCashModel itemCashModel = SymeLor.Db.Queries.GetItemForSell(
                         null,
                         discoveryItem.SelectedItem.ID,
                        null,
                        _currentPriceGroup.ID,
                        custPriceGroupIdForPrices,
                        _currBill,
                        _specificPriceGroupsID);

                    // The variant selection is derived from the loaded sale model and passed to
                    // addItem along with the discovered item code.
                    StandardHelper.Models.ItemVariantSelectedModel itemVariantSelectedModel = Utility.UtilityModules.GetItemVariants(itemCashModel);

                    this.addItem(itemCashModel, itemVariantSelectedModel, discoveryItem.SelectedItem.ItemCode);
                }

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }


        /// <summary>
        /// Reads the current cash totals and shows them in an information popup, one title/value
        /// label pair per tender type. Total is drawn last with the large label styles so it stands
        /// out.
        /// </summary>
        private void btnCashContent_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                // Each amount below uses the custom format "0.00 €". For example, 12.5 shows as
                // 12.50 € and 3 as 3.00 €. The decimal separator follows the current culture.
                var cashContent = SymeLor.Db.Queries.GetCashContent();

                var popup = new PopUp(TypePopUp.Information, Labels.CashContent, this);


                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Cash, cashContent.Cash.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.PaymentElettronic, cashContent.Pos.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Ticket, cashContent.Ticket.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Coupon, cashContent.Coupon.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Credits, cashContent.Credit.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Fidelity, cashContent.Fidelity.ToString("0.00 €"), LabelDictionary.PopUpLabelValue, LabelDictionary.PopUpLabelTitle);
                CiD.AddDoubleLabelBaseStyle(popup.ControlWrapPanel, Labels.Total, cashContent.Total.ToString("0.00 €"), LabelDictionary.PopupLabelLargeValue, LabelDictionary.PopupLabelLargeTitle
                    );




                popup.ShowEx();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }






        /// <summary>
        /// Builds the operations menu popup and keeps it in _operationalPopUp so the button
        /// handlers can close it before opening their own dialogs. Some buttons are always added.
        /// Others depend on CashPermissionAuth, called here with both flags false, or on the user's
        /// level. The permission check here only decides whether a button appears, and handlers
        /// such as btnReturnFromTicket check again with their own flags.
        /// </summary>
        private void btnOperations_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp = new PopUp(TypePopUp.BaseWrapPanel, Labels.Operations, this, Labels.Operations_Img);

                // The operation buttons go into this inner wrap panel, while Close is added later
                // straight to the popup's own panel.
                var wrap = CiD.AddWrapPanel(_operationalPopUp.ControlWrapPanel, WrapPanelDictionary.PopupOperationList);

                // The inner panel's height is capped at 500 so a long button list is bounded
                // inside the popup.
                wrap.MaxHeight = 500;

                var rePrintTicket = CiD.AddButton(wrap, Labels.RePrintTicket, Labels.RePrintTicket_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                rePrintTicket.Click += btnRePrintTicket_Click;




                var invoice = CiD.AddButton(wrap, Labels.Invoice, Labels.CustInvoice_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                invoice.Click += btnInvoice_Click;

                // Cash operations, daily closing and daily read each need their own privilege. A
                // user lacking one simply does not see that button.
                if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.CASH_OPERATION, false, false))
                {
                    var cashOperationBtn = CiD.AddButton(wrap, Labels.CashOperation, Labels.CashOperation_Img
                         , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                         , imageDictionary: ImageDictionary.Base,
                         labelDictionary: LabelDictionary.ButtonBase);

                    cashOperationBtn.Click += btnCashOperation_Click;
                }

                if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.DAILY_CLOSING, false, false))
                {
                    var dailyClosingBtn = CiD.AddButton(wrap, Labels.DailyClosing, Labels.DailyClosing_Img
                    , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                    , imageDictionary: ImageDictionary.Base,
                    labelDictionary: LabelDictionary.ButtonBase);

                    dailyClosingBtn.Click += btnDailyClosing_Click;
                }


                if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.DAILY_READ, false, false))
                {
                    var dailyReadBtn = CiD.AddButton(wrap, Labels.DailyRead, Labels.DailyRead_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                    dailyReadBtn.Click += btnDailyRead_Click;
                }


                // UserLevel values are compared by their enum order. Any level at or above
                // ConfiguratoreSoftware gets the three send buttons that follow, and each of them
                // repeats the same check.
                if (GlobalPropertyCash.Instance().CashUser.UserLevel >= UserLevel.ConfiguratoreSoftware)
                {
                    var sendRtDefaults = CiD.AddButton(wrap, Labels.SendRtDefaultSettings, Labels.Default_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                    sendRtDefaults.Click += btnSendRtDefaultSettings_Click;
                }

                if (GlobalPropertyCash.Instance().CashUser.UserLevel >= UserLevel.ConfiguratoreSoftware)
                {
                    var sendRt = CiD.AddButton(wrap, Labels.SendRT, Labels.SendRT_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                    sendRt.Click += btnSendRT_Click;
                }

                if (GlobalPropertyCash.Instance().CashUser.UserLevel >= UserLevel.ConfiguratoreSoftware)
                {
                    var sendLottery = CiD.AddButton(wrap, Labels.SendLottery, Labels.SendLottery_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                    sendLottery.Click += btnSendLottery_Click;
                }

                // The lottery code typed here is printed on the receipt closed next.
                var setLottery = CiD.AddButton(wrap, NerpLabels._Labels.Labels.LotteryCode, Labels.SendLottery_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                setLottery.Click += btnSetLottery_Click;


                // One privilege controls both pre-bill buttons, the plain one and the delivery
                // one, so they always appear or are hidden together.
                if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.PRE_BILL_PRINT, false, false))
                {

                    var printPreBill = CiD.AddButton(wrap, Labels.PreBill, Labels.Bills_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                    printPreBill.Click += btnPreBill_Click;



                    var printPreBillDelivery = CiD.AddButton(wrap, Labels.PreBillDelivery, Labels.PreBillDelivery_Img
                  , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                  , imageDictionary: ImageDictionary.Base,
                  labelDictionary: LabelDictionary.ButtonBase);

                    printPreBillDelivery.Click += btnPreBillDelivery_Click;

                }


                // Cancel ticket is always added but can be disabled just below.
                var cancelTicket = CiD.AddButton(wrap, Labels.CancelTicket, Labels.CancelTicket_Img
                    , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                    , imageDictionary: ImageDictionary.Base,
                    labelDictionary: LabelDictionary.ButtonBase);

                cancelTicket.Click += btnCancelTicket_Click;

                // The button stays visible but greyed out when there is no current bill, or the
                // bill is already void or reverted.
                if (_currBill == null || _currBill.IsVoid || _currBill.Reverted)
                    cancelTicket.IsEnabled = false;

                if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.PERMISSION_UPDATE_BILL, false, false))
                {
                    var updateBtn = CiD.AddButton(wrap, Labels.Update, Labels.Update_Img
                    , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                    , imageDictionary: ImageDictionary.Base,
                    labelDictionary: LabelDictionary.ButtonBase);

                    updateBtn.Click += btnUpdate_Click;
                }


                var warehouseMovement = CiD.AddButton(wrap, Labels.WarehouseMovement, Labels.WarehouseAdj_Img
                  , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                  , imageDictionary: ImageDictionary.Base,
                  labelDictionary: LabelDictionary.ButtonBase);

                warehouseMovement.Click += btnWarehouseMovement_Click;

                // The content, collect and restart buttons for the automatic cash device appear
                // only when the device object implements IAutomaticCashFull.
                if (_iAutoCash != null && _iAutoCash is IAutomaticCashFull)
                {
                    var printAutoCashContent = CiD.AddButton(wrap, Labels.ContentAutoCash, Labels.ContentAutoCash_Img
                     , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                     , imageDictionary: ImageDictionary.Base,
                     labelDictionary: LabelDictionary.ButtonBase);

                    printAutoCashContent.Click += btnPrintContentAutoCash_ClickAsync;


                    var collectAutoCash = CiD.AddButton(wrap, Labels.CollectAutoCash, Labels.CollectAutoCash_Img
                     , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                     , imageDictionary: ImageDictionary.Base,
                     labelDictionary: LabelDictionary.ButtonBase);

                    collectAutoCash.Click += btnCollectAutoCash_ClickAsync;



                    var btnRestartAppAutomaticCash = CiD.AddButton(wrap, Labels.RestartAppAutomaticCash, Labels.RestartAppAutomaticCash_Img
                     , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                     , imageDictionary: ImageDictionary.Base,
                     labelDictionary: LabelDictionary.ButtonBase);

                    btnRestartAppAutomaticCash.Click += btnRestartAppAutomaticCash_ClickAsync;
                }


                var returnFromTicket = CiD.AddButton(wrap, Labels.ReturnFromTicket, Labels.Deposit_Img
                     , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                     , imageDictionary: ImageDictionary.Base,
                     labelDictionary: LabelDictionary.ButtonBase);

                returnFromTicket.Click += btnReturnFromTicket;

                var addInfo = CiD.AddButton(wrap, Labels.AddInfo, Labels.Edit_Img
                 , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                 , imageDictionary: ImageDictionary.Base,
                 labelDictionary: LabelDictionary.ButtonBase);

                addInfo.Click += btnAddInfo;

                // Close sits outside the capped inner panel, so it is not placed among the
                // operation buttons.
                var btnclose = CiD.AddButton(_operationalPopUp.ControlWrapPanel, Labels.Close, Labels.Close_Img
                    , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                    , imageDictionary: ImageDictionary.Base,
                    labelDictionary: LabelDictionary.ButtonBase);

                // The lambda captures the field, so it closes whatever popup _operationalPopUp
                // holds when Close is clicked.
                btnclose.Click += (s, ee) => { _operationalPopUp.Close(); };




                _operationalPopUp.ShowEx();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Closes the menu, checks the return privilege with both flags true and stops if it is
        /// refused. It then lets the user choose a ticket and mark lines on it. The chosen lines
        /// are added to the bill in return mode at their original prices. The finally block always
        /// calls setFunctionReturn(false), whether the method returns early, completes or throws.
        /// </summary>
        private void btnReturnFromTicket(object sender, RoutedEventArgs e)
        {
            try
            {
                _operationalPopUp?.Close();

                if (!Utility.UtilityModules.CashPermissionAuth(CashPriviledge.RETURN_FROM_TICKET, true, true))
                {
                    return;
                }

                var keyValueLong = this.ticketDiscovery();

                // A null result from ticketDiscovery means no ticket was chosen, so nothing
                // further happens.
                if (keyValueLong != null)
                {
                    // The ticket's value and display text come from the discovery result, and
                    // several lines can be picked at once.
                    var discoveryTicket = new Windows.Discovery.DiscoveryTicket(SelectionMode.Multiple, keyValueLong.Value, keyValueLong.Display);

                    discoveryTicket.ShowEx();

                    // The null-conditional check treats a null selection the same as an empty one,
                    // and in both cases no return is made.
                    if (discoveryTicket.SelectedItems?.Any() == true)
                    {
                        // Return mode is switched on before any line is added, so every line of
                        // this loop is added as a return.
                        setFunctionReturn(true);
                        _returnFunction = true;

                        foreach (var item in discoveryTicket.SelectedItems)
                        {
                            // For each line the numeric entry box is set just before its addItem
                            // call. For example, quantity 2 gives the text "2*".
                            _txtNumDigit.Text = $"{item.Quantity}*";

                            // The item is reloaded by both ID and code against the current price
                            // group and bill. No customer or specific price groups are passed
                            // here.
                            var itemCashModel = SymeLor.Db.Queries.GetItemForSell(null, item.ItemId, item.ItemCode
                                 , _currentPriceGroup.ID, null, _currBill, null);

                            // The promo price is cleared and the default price is replaced by the
                            // price from the ticket line. The returned line is therefore valued at
                            // the old ticket's price, not at today's price.
                            itemCashModel.PricePromo = 0;
                            itemCashModel.DefaultPrice = item._price;

                            // No variant selection is passed here, and the original ticket line's
                            // ID goes in as the last argument.
                            this.addItem(itemCashModel, null, item.ItemCode, null, null, false, false, item.ID);
                        }
                    }

                }



            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                setFunctionReturn(false);
            }
        }

        /// <summary>
        /// Closes the menu and shows a text popup pre-filled with the current bill's info, or empty
        /// when that info is null. When the popup is confirmed, the edited text is written back to
        /// the bill, then the document header and the info display are refreshed in that order.
        /// </summary>
        private void btnAddInfo(object sender, RoutedEventArgs e)
        {

            try
            {
                _operationalPopUp?.Close();

                var popUp = new PopUp(TypePopUp.TextAndLabel, Labels.AddInfo, this);

                var txt = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Info,
                    TextBoxDictionary.NormalWidth,
                    LabelDictionary.PopUpLabelValue);

                txt.Text = _currBill.Info ?? "";
                // Focus is given and the caret moved to the end so the user continues typing after
                // the existing text.
                txt.Focus();
                if (!string.IsNullOrEmpty(txt.Text))
                    txt.CaretIndex = txt.Text.Length;


                popUp.ShowEx();

                // A null or false dialog result leaves the bill's info unchanged.
                if (popUp.DialogResult.GetValueOrDefault())
                {

                    this._currBill.Info = txt.Text;

                    this.updateDocumentHeader();

                    this.setInfoBill();
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                // As in the return handler, return mode is reset here on every exit path.
                setFunctionReturn(false);
            }
        }

        /// <summary>
        /// Asks the RT printer object to reprint the last ticket. If that object is null or the
        /// call returns false, the menu closes and a failure popup is shown. On success the menu
        /// closes and a confirmation is shown. An exception is logged and also reported with the
        /// failure popup.
        /// </summary>
        private void btnRePrintTicket_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (_cashRt != null && _cashRt.RePrintLastTicket())
                {
                    _operationalPopUp.Close();

                    new PopUp(TypePopUp.Confirm, Labels.OperationDone, this).ShowEx();
                    return;
                }

                _operationalPopUp.Close();
                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);

                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
            }
        }


        /// <summary>
        /// Closes the operations menu if it exists and opens a second menu with the cash
        /// operations: user closing, withdrawal, deposit, transfer, check and close. The new popup
        /// is kept in _cashOperationalPopUp so its Close button can reach it.
        /// </summary>
        private void btnCashOperation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (_operationalPopUp != null)
                    _operationalPopUp.Close();

                _cashOperationalPopUp = new PopUp(TypePopUp.BaseWrapPanel, Labels.CashOperation, this,
                    Labels.CashOperation_Img);

                var btnUserCashClosing = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.UserCashClosing, Labels.UserCashClosing_Img
                , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                , imageDictionary: ImageDictionary.Base,
                labelDictionary: LabelDictionary.ButtonBase);

                btnUserCashClosing.Click += btnUserClosing_Click;


                var btnWithdrawal = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.Withdrawal, Labels.Withdrawal_Img
  , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
  , imageDictionary: ImageDictionary.Base,
  labelDictionary: LabelDictionary.ButtonBase);

                btnWithdrawal.Click += btnWithdrawal_Click;

                var btnDeposit = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.Deposit, Labels.Deposit_Img
, buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
, imageDictionary: ImageDictionary.Base,
labelDictionary: LabelDictionary.ButtonBase);

                btnDeposit.Click += btnDeposit_Click;


                var btnTransfer = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.Transfer, Labels.Transfer_Img
, buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
, imageDictionary: ImageDictionary.Base,
labelDictionary: LabelDictionary.ButtonBase);

                btnTransfer.Click += btnTransfer_Click;


                var btnCheck = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.Check, Labels.CheckMoney_Img
, buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
, imageDictionary: ImageDictionary.Base,
labelDictionary: LabelDictionary.ButtonBase);

                btnCheck.Click += btnCheck_Click;



                var btnclose = CiD.AddButton(_cashOperationalPopUp.ControlWrapPanel, Labels.Close, Labels.Close_Img
                   , buttonDictionary: ButtonDictionary.BigWidthAvailableButtonBase
                   , imageDictionary: ImageDictionary.Base,
                   labelDictionary: LabelDictionary.ButtonBase);

                // This closes only the cash-operation menu, since the operations menu was already
                // closed above.
                btnclose.Click += (s, ee) => { _cashOperationalPopUp.Close(); };


                _cashOperationalPopUp.ShowEx();


            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Prepares, but does not show, a popup whose type and title come from the model, and hands
        /// it back through model.MainPopUp. AutoClose is switched off, and the abort event closes
        /// the popup explicitly. If construction throws, the error is logged and MainPopUp is left
        /// as it was.
        /// </summary>
        void setPopUpCashOperation(WithdrawalDepositModel model)
        {
            try
            {
                var popUp = new PopUp(model.TypePopUp, model.Title, this);

                popUp.AutoClose = false;

                popUp.OnAbort += (senderOnAbort, eOnAbort) =>
                {
                    popUp.Close();
                };

                model.MainPopUp = popUp;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
    }
}
