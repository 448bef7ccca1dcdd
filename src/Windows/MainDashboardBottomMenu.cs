/*
 * Builds the bottom area of the cash dashboard and handles the buttons placed there. The summary
 * rows and the Clear/Bill pair are laid out in a six-column grid supplied by the caller, and a
 * hidden-scrollbar strip holds the main menu buttons, some of them added only after a permission
 * check. The account popup reads open documents from the database to mark which of ten account
 * slots already hold lines, then passes the chosen slot number to setTicketAsync. State shared
 * with the rest of the class includes _btnBill, _btnCashContent, _selectAccPopUp, _bottomScroll,
 * _bottomStackPanel, _downEventStart and HasSubTotal.
 */
using CashRt;
using Common.Enum;
using Common.Model;
using DbCashManager;
using SymeLor.Classes;
using NerpLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using Expr = System.Linq.Expressions.Expression;


namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Methods

        #region Bottom Bar 

        /// <summary>
        /// Adds one summary row to a grid that is expected to have six columns: a border across all
        /// six, the caption in columns 0 to 3 and an empty value label in columns 4 and 5. The
        /// border is added first so it draws beneath both labels, since later Grid children render
        /// on top. Only the value label is returned, and the caller sets its Content.
        /// ContentStringFormat then renders that content as currency.
        /// </summary>
        private Label createRowSunken(Grid grid, int row)
        {
            Border border = new Border()
            {
                BorderThickness = new Thickness(0.5),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(0),
                Background = new System.Windows.Media.SolidColorBrush(
                    (Color)System.Windows.Media.ColorConverter.ConvertFromString("#183c59"))
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            // Attached Grid properties may be set before or after the element is added, so setting
            // them after Children.Add here is as valid as the order used for the value label
            // below.
            Label labelValue = new Label()
            {
                Content = Labels.Sunken,

                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
            };

            Classes.ResizedView.AddElementFont(labelValue, StandardHelper.Enum.FontSize.Font22);
            grid.Children.Add(labelValue);
            Grid.SetRow(labelValue, row);
            Grid.SetColumn(labelValue, 0);
            Grid.SetColumnSpan(labelValue, 4);

            // The variable is reused, so the caption label stays in grid.Children but is no longer
            // referenced. Only this second label reaches the caller.
            labelValue = new Label()
            {
                ContentStringFormat = Labels.SF_Currency,
                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 10, 0),
            };
            Classes.ResizedView.AddElementFont(labelValue, StandardHelper.Enum.FontSize.Font22);
            Grid.SetRow(labelValue, row);
            Grid.SetColumn(labelValue, 4);
            Grid.SetColumnSpan(labelValue, 2);
            grid.Children.Add(labelValue);

            // The caller keeps this label and writes the amount into Content. A plain number is
            // formatted by SF_Currency.
            return labelValue;
        }

        /// <summary>
        /// Same layout as createRowSunken, but the caption reads "Rest". The returned label is the
        /// one the caller fills with the amount.
        /// </summary>
        private Label createRowRest(Grid grid, int row)
        {
            // The border goes in before the labels so that, under Grid's child-order z-ordering,
            // it sits underneath them.
            Border border = new Border()
            {
                BorderThickness = new Thickness(0.5),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(0),
                Background = new System.Windows.Media.SolidColorBrush(
                    (Color)System.Windows.Media.ColorConverter.ConvertFromString("#183c59"))
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            Label labelValue = new Label()
            {
                Content = Labels.Rest,

                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
            };
            Classes.ResizedView.AddElementFont(labelValue, StandardHelper.Enum.FontSize.Font22);
            grid.Children.Add(labelValue);
            Grid.SetRow(labelValue, row);
            Grid.SetColumn(labelValue, 0);
            Grid.SetColumnSpan(labelValue, 4);

            // This value label is the one returned. The caption label above is reachable only
            // through grid.Children.
            labelValue = new Label()
            {
                ContentStringFormat = Labels.SF_Currency,
                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 10, 0),
            };
            Classes.ResizedView.AddElementFont(labelValue, StandardHelper.Enum.FontSize.Font22);
            Grid.SetRow(labelValue, row);
            Grid.SetColumn(labelValue, 4);
            Grid.SetColumnSpan(labelValue, 2);
            grid.Children.Add(labelValue);
            return labelValue;
        }

        /// <summary>
        /// Fills one grid row with two buttons of equal width: Clear in columns 0 to 2 and Bill in
        /// columns 3 to 5, over a background border spanning all six. Clear is held only in a
        /// local, while Bill is stored in _btnBill so other members of the class can reach it.
        /// </summary>
        private void createRowClearAndBill(Grid grid, int row)
        {
            Border border = new Border()
            {
                Background = new System.Windows.Media.SolidColorBrush(
                    (Color)System.Windows.Media.ColorConverter.ConvertFromString("#183c59"))
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);
            Button btnClear = new Button()
            {
                Content = Labels.Clear,
                FontWeight = FontWeights.DemiBold,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderBrush = Brushes.White,
            };
            btnClear.Style = CiD.GetStyle("ButtonBaseCashClear");
            Classes.ResizedView.AddElementFont(btnClear, StandardHelper.Enum.FontSize.Font22);
            btnClear.Click += btnClear_Click;
            grid.Children.Add(btnClear);
            Grid.SetRow(btnClear, row);
            Grid.SetColumn(btnClear, 0);
            Grid.SetColumnSpan(btnClear, 3);

            //Inizio inizializzazione di  _btnBill
            _btnBill = new Button()
            {
                Content = Labels.Bill,
                FontWeight = FontWeights.DemiBold,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            _btnBill.Style = CiD.GetStyle("ButtonBaseCashTotal");
            Classes.ResizedView.AddElementFont(_btnBill, StandardHelper.Enum.FontSize.Font22);
            _btnBill.Click += btnBill_ClickAsync;
            // Both the stylus and mouse preview-down events on the bill button record when a press
            // began, through setDownEventStart. Preview events tunnel, so they fire before the
            // button's own Click handling.
            _btnBill.PreviewStylusDown += Button_StylusDown;
            _btnBill.PreviewMouseDown += Button_PreviewMouseDown;
            Grid.SetRow(_btnBill, row);
            Grid.SetColumn(_btnBill, 3);
            Grid.SetColumnSpan(_btnBill, 3);
            grid.Children.Add(_btnBill);
            //Fine inizializzazione di    _btnBill

        }

        /// <summary>
        /// Mouse path for recording the start of a press on the bill button.
        /// </summary>
        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            setDownEventStart();
        }

        /// <summary>
        /// Stylus path for the same start-of-press timestamp, so pen and touch input also set it.
        /// </summary>
        private void Button_StylusDown(object sender, StylusDownEventArgs e)
        {
            setDownEventStart();
        }
        /// <summary>
        /// Keeps _downEventStart as the time of the first press in a window of ten seconds. If it
        /// is unset, it takes the current time. If it is older than ten seconds, it is reset to
        /// now. Otherwise it is left alone. Example: a press at t=0s stores 0, a press at t=5s
        /// keeps 0, and a press at t=12s stores 12 because 12 minus 0 exceeds the ten-second span.
        /// </summary>
        private void setDownEventStart()
        {
            if (_downEventStart != null)
            {
                // Subtracting from a nullable DateTime gives a nullable TimeSpan. The null check
                // above means the comparison here is always made against a real value.
                if ((DateTime.Now - _downEventStart) > new TimeSpan(0, 0, 10)) _downEventStart = DateTime.Now;
            }
            else _downEventStart = DateTime.Now;
        }

        /// <summary>
        /// Hands the scroll to the UI thread through a thread-pool task. The method returns at
        /// once, and because the UI thread is still busy running the caller, ScrollToBottom runs
        /// only after the calling UI code has finished.
        /// </summary>
        private void scrollToBottomTicket()
        {

            Task.Run(() =>
            {
                // Dispatcher.Invoke is needed because _billScroll is a WPF control and can only be
                // touched on the thread that owns it.
                this.Dispatcher.Invoke(() => { _billScroll.ScrollToBottom(); });
            });
        }




        /// <summary>
        /// Builds the bottom menu strip inside _bottomDock: a scroll view with both scrollbars
        /// hidden, holding a centred stack panel, with one ButtonCust added per action. Each button
        /// is added straight into _bottomStackPanel, so the order of the AddButton calls is the
        /// order the buttons appear on screen. Every button is created with an empty caption and an
        /// image, and its font is registered with ResizedView at Font11.
        /// </summary>
        private void drawingBottomMenu()
        {
            _bottomScroll = CiD.AddScrollView(_bottomDock, ScrollViewDictionary.CashTicketComposition);
            _bottomScroll.HorizontalAlignment = HorizontalAlignment.Stretch;
            _bottomScroll.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            _bottomScroll.VerticalAlignment = VerticalAlignment.Stretch;
            _bottomScroll.VerticalContentAlignment = VerticalAlignment.Stretch;
            // The scrollbars are hidden while the viewer remains, so content wider than the strip
            // is clipped and not given a visible bar.
            _bottomScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _bottomScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _bottomStackPanel = CiD.AddStackPanel(_bottomScroll, StackPanelDictionary.CashRowButtons);
            _bottomStackPanel.HorizontalAlignment = HorizontalAlignment.Center;
            _bottomStackPanel.VerticalAlignment = VerticalAlignment.Stretch;
            _bottomStackPanel.Background = (new BrushConverter().ConvertFromString("#183c59") as Brush);
            Common.GlobalProperties.GlobalPropertyCash.Instance();

            ButtonCust btnSubTotal = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                               Labels.SubTotal_Img,
                                                                               ButtonDictionary.CashBottomOrder23,
                                                                               ImageDictionary.CashBottomImage,
                                                                               LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnSubTotal, StandardHelper.Enum.FontSize.Font11);
            btnSubTotal.Click += btnSubTotal_Click;

            ButtonCust btnPayment = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                              Labels.Account_Img,
                                                                              ButtonDictionary.CashBottomOrder23,
                                                                              ImageDictionary.CashBottomImage,
                                                                              LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnPayment, StandardHelper.Enum.FontSize.Font11);
            btnPayment.Click += btnAccounts_Click;

            // The Settings button is added only when the permission check returns true. When it
            // returns false, the strip has one button fewer and the buttons after it move left.
            if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.CanAccessSettings, false, false, UserLevel.GroupAdmin))
            {
                ButtonCust btnSettings = CiD.AddButton(_bottomStackPanel, string.Empty, Labels.Settings_Img,
                                                                               ButtonDictionary.CashBottomOrder23,
                                                                               ImageDictionary.CashBottomImage,
                                                                               LabelDictionary.CashBottomFontBold);
                ResizedView.AddElementFont(btnSettings, StandardHelper.Enum.FontSize.Font11);
                btnSettings.Click += btnSettings_Click;
            }
           

            ButtonCust btnCustomers = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                                Labels.Customers_Img,
                                                                                ButtonDictionary.CashBottomOrder23,
                                                                                ImageDictionary.CashBottomImage,
                                                                                LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnCustomers, StandardHelper.Enum.FontSize.Font11);
            btnCustomers.Click += btnCustomers_Click;

            ButtonCust btnItems = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                          Labels.Items_Img,
                                                                          ButtonDictionary.CashBottomOrder23,
                                                                          ImageDictionary.CashBottomImage,
                                                                          LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnItems, StandardHelper.Enum.FontSize.Font11);
            btnItems.Click += btnItems_Click;

            // _btnCashContent is assigned only when this permission check passes. Otherwise the
            // field keeps whatever value it already had.
            if (Utility.UtilityModules.CashPermissionAuth(CashPriviledge.CanSeeCashContent, false, false, UserLevel.GroupAdmin))
            {
                _btnCashContent = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                 Labels.CashContent_Img,
                                                                 ButtonDictionary.CashBottomOrder23,
                                                                 ImageDictionary.CashBottomImage,
                                                                 LabelDictionary.CashBottomFontBold);
                ResizedView.AddElementFont(_btnCashContent, StandardHelper.Enum.FontSize.Font11);
                _btnCashContent.Click += btnCashContent_Click;

            }

            ButtonCust btnOperations = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                          Labels.Operations_Img,
                                                                          ButtonDictionary.CashBottomOrder23,
                                                                          ImageDictionary.CashBottomImage,
                                                                          LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnOperations, StandardHelper.Enum.FontSize.Font11);
            // Wrapping the handler in a RoutedEventHandler is the same as the method-group form
            // used for the other buttons.
            btnOperations.Click += new RoutedEventHandler(btnOperations_Click);





            ButtonCust btnReadBarcode = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                                 Labels.BarcodeRead_Img,
                                                                                 ButtonDictionary.CashBottomOrder23,
                                                                                 ImageDictionary.CashBottomImage,
                                                                                 LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnReadBarcode, StandardHelper.Enum.FontSize.Font11);
            btnReadBarcode.Click += btnBarcodeRead_Click;

            ButtonCust btnOpenDrawer = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                                 Labels.OpenDrawner_Img,
                                                                                 ButtonDictionary.CashBottomOrder23,
                                                                                 ImageDictionary.CashBottomImage,
                                                                                 LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnOpenDrawer, StandardHelper.Enum.FontSize.Font11);
            btnOpenDrawer.Click += btnOpenDrawner_Click;

            ButtonCust btnFidelityCards = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                                 Labels.Fidelity_Img,
                                                                                 ButtonDictionary.CashBottomOrder23,
                                                                                 ImageDictionary.CashBottomImage,
                                                                                 LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnFidelityCards, StandardHelper.Enum.FontSize.Font11);
            btnFidelityCards.Click += btnFidelityMenu_Click;




            ButtonCust btnChangeOperator = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                                 Labels.Users_Img,
                                                                                 ButtonDictionary.CashBottomOrder23,
                                                                                 ImageDictionary.CashBottomImage,
                                                                                 LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnChangeOperator, StandardHelper.Enum.FontSize.Font11);
            btnChangeOperator.Click += btnChangeOperator_Click;

            ButtonCust btnClose = CiD.AddButton(_bottomStackPanel, string.Empty,
                                                                            Labels.Close_Img,
                                                                            ButtonDictionary.CashBottomOrder23,
                                                                            ImageDictionary.CashBottomImage,
                                                                            LabelDictionary.CashBottomFontBold);
            ResizedView.AddElementFont(btnClose, StandardHelper.Enum.FontSize.Font11);
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
        }

        /// <summary>
        /// Asks for confirmation through a PopUp before closing the application. ShowEx is followed
        /// by a read of DialogResult, which is a nullable bool, so only an explicit true shuts
        /// down. Both false and null leave the application running.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            PopUp popUp = new PopUp(TypePopUp.AskContinue, Labels.CloseConfirm, this, TextBlockDictionary.PopUpAsk,
                    LabelDictionary.PopUp, WindowsDictionary.CashMain);
            popUp.ShowEx();
            if (popUp.DialogResult == true)
            {
                // The shutdown goes through the Application instance held by the global cash
                // properties, not through this page's window.
                Common.GlobalProperties.GlobalPropertyCash.Instance().CurrentApplication.Shutdown();
            }
        }




        /// <summary>
        /// Click entry point that only forwards to subTotal, so the same logic can be called from
        /// elsewhere.
        /// </summary>
        private void btnSubTotal_Click(object sender, RoutedEventArgs e)
        {
            subTotal();
        }

        /// <summary>
        /// Shows the subtotal on the external display when _cashRt exists, then sets HasSubTotal.
        /// With no _cashRt, the display step is skipped but the flag is still set. If SendToDisplay
        /// throws, the flag assignment is skipped and the exception is only logged.
        /// </summary>
        private void subTotal()
        {
            try
            {
                if (_cashRt != null)
                {
                    // Total is formatted with "0.00", so 12.5 is shown as "EURO 12.50" on the
                    // fourth display argument.
                    _cashRt.SendToDisplay("", "", "SUBTOTALE", "EURO " + _currBill.Total.ToString("0.00"));
                }

                HasSubTotal = true;
            }
            catch (Exception EX)
            {

                Common.Helper.Logger.Error(EX);
            }

        }



        /// <summary>
        /// Opens a popup of eleven buttons: ten numbered account slots and an undo button. Slots 1
        /// to 5 go in the first stack panel, and slots 6 to 10 plus undo go in the second. The
        /// popup is kept in _selectAccPopUp so btnAccount_Click can close it. Any failure,
        /// including a database error, is logged, and the popup is not shown.
        /// </summary>
        private void btnAccounts_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _selectAccPopUp = new PopUp(TypePopUp.Operator, Labels.SelectAccount, this, TextBlockDictionary.PopUpAsk, LabelDictionary.PopUp, WindowsDictionary.CashMain);
                _selectAccPopUp.MainBorder.Style = CiD.GetStyle(BorderDictionary.CashPopUpAccount.ToString());

                _selectAccPopUp.ControlWrapPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
                _selectAccPopUp.ControlWrapPanel.Margin = new Thickness(50);
                // ResizedView.UpdatePopUp is called after the border style, orientation and margin
                // are set, so that these settings are already in place when it runs.
                ResizedView.UpdatePopUp(_selectAccPopUp);

                var stack = CiD.AddStackPanel(_selectAccPopUp.ControlWrapPanel, StackPanelDictionary.CashRowButtons);
                var stack2 = CiD.AddStackPanel(_selectAccPopUp.ControlWrapPanel, StackPanelDictionary.CashRowButtons);


                byte[] imageBitmap = null;

                int[] accWithText;

                // The context is disposed before the buttons are built. Only the plain int array
                // is used afterwards.
                using (SymeLorEntities ent = new SymeLorEntities(true, 60))
                {
                    // Collects the OpenBill numbers of every document that has an OpenBill value
                    // and at least one line. These are the slots already holding items. Duplicates
                    // do no harm, because the array is used only with Contains.
                    accWithText = ent.Documents.Where(w => w.OpenBill.HasValue && w.DocumentLines.Any()).Select(s => s.OpenBill.Value).ToArray();
                }

                // Index i maps to slot number i + 1. Example: if a document with OpenBill 3 has
                // lines, then at i = 2 Contains(3) is true and the "wait" image for three is used
                // in place of the plain one.
                for (int i = 0; i < 11; i++)
                {
                    StackPanel stackToAdd = null;

                    if (i == 0)
                    {
                        stackToAdd = stack;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.NumberOneWait_Img;
                        else imageBitmap = Labels.Number_One_img;
                    }
                    else if (i == 1)
                    {
                        stackToAdd = stack;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.NumberTwoWait_Img;
                        else imageBitmap = Labels.Number_Two_img;
                    }
                    else if (i == 2)
                    {
                        stackToAdd = stack;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.NumberThreeWait_Img;
                        else imageBitmap = Labels.Number_Three_img;
                    }
                    else if (i == 3)
                    {
                        stackToAdd = stack;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.NumberFourWait_Img;
                        else imageBitmap = Labels.Number_Four_img;
                    }
                    else if (i == 4)
                    {
                        stackToAdd = stack;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.NumberFiveWait_Img;
                        else imageBitmap = Labels.Number_Five_img;
                    }
                    else if (i == 5)
                    {
                        stackToAdd = stack2;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.Number_SixWait_img;
                        else imageBitmap = Labels.Number_Six_img;
                    }
                    else if (i == 6)
                    {
                        stackToAdd = stack2;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.Number_SevenWait_img;
                        else imageBitmap = Labels.Number_Seven_img;
                    }
                    else if (i == 7)
                    {
                        stackToAdd = stack2;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.Number_EightWait_img;
                        else imageBitmap = Labels.Number_Eight_img;
                    }
                    else if (i == 8)
                    {
                        stackToAdd = stack2;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.Number_NineWait_img;
                        else imageBitmap = Labels.Number_Nine_img;
                    }
                    else if (i == 9)
                    {
                        stackToAdd = stack2;
                        if (accWithText.Contains(i + 1)) imageBitmap = Labels.Number_TenWait_img;
                        else imageBitmap = Labels.Number_Ten_img;
                    }
                    else if (i == 10)
                    {
                        stackToAdd = stack2;
                        // Index 10 is the undo button. It gets Data 11 and ignores accWithText.
                        imageBitmap = Labels.Undo_Img;
                    }
                    else break;
                    var button = CiD.AddButton(stackToAdd, string.Empty, imageBitmap, ButtonDictionary.CashAccountNumber, ImageDictionary.CashAccountNumber, LabelDictionary.CashAccountNumber);
                    // Data holds the slot number, 1 to 11, which btnAccount_Click reads back with
                    // an int cast.
                    button.Data = i + 1;
                    ResizedView.AddElementFont(button, StandardHelper.Enum.FontSize.Font11, true);
                    button.Click += btnAccount_Click;

                }

                _selectAccPopUp.ShowEx();
            }
            catch (Exception ex)
            {

                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Handles a press on any account-popup button. Slots 1 to 10 pass their number to
        /// setTicketAsync with false as the first argument. The undo button, with Data 11, skips
        /// that call. In both cases the popup is closed. If the sender is not a ButtonCust, nothing
        /// runs and the popup stays open.
        /// </summary>
        private void btnAccount_Click(object s, RoutedEventArgs ee)
        {
            ButtonCust btn = s as ButtonCust;
            if (btn != null)
            {

                if ((int)btn.Data <= 10)
                {
                    // The result of setTicketAsync is not awaited, so the popup closes without
                    // waiting for it to complete.
                    setTicketAsync(false, (int)btn.Data);

                }
                _selectAccPopUp.Close();
            }

        }




        /// <summary>
        /// Forwards to drawSettings. This handler is attached only when the settings permission
        /// passed in drawingBottomMenu.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            drawSettings();
        }

        /// <summary>
        /// Lets the user pick or create the customer for the current sale. The busy state is set
        /// before the discovery dialog opens and is always cleared in finally, even when an
        /// exception is logged. When the user asks to add a new customer and confirms, a customer
        /// wizard runs through addOrUpdate on an empty CustomerModel, and its result goes to
        /// setCustomer. Otherwise a confirmed, non-null selection is used. A cancelled dialog
        /// changes nothing.
        /// </summary>
        private void btnCustomers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                setBusy(true);
                // The dialog is limited to a single selection and filtered by the current price
                // group's ID. If _currentPriceGroup is null, the exception is caught and logged,
                // and the busy state is still cleared.
                Discovery.DiscoveryCustomer discoverCustomer = new Discovery.DiscoveryCustomer(SelectionMode.Single, "", _currentPriceGroup.ID) { IsCash = true };
                discoverCustomer.ShowEx();
                if (discoverCustomer.AddNewCustomer)
                {
                    if (discoverCustomer.DialogResult == true)
                    {
                        var newCustomWitzard = new Wizard.Wizard_Customer(new CustomerModel(), Labels.Customer, _service, _client);
                        // The wizard gets the edit image converted from bytes to a bitmap.
                        // Whatever addOrUpdate returns, including a possible null, is passed on
                        // unchanged.
                        var cust = addOrUpdate(newCustomWitzard, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.Edit_Img));
                        setCustomer(cust);
                    }
                }
                else
                {
                    // Both conditions are needed: the dialog can be confirmed without a selection,
                    // and setCustomer is only called with a real item.
                    if (discoverCustomer.DialogResult == true && discoverCustomer.SelectedItem != null)
                    {
                        setCustomer(discoverCustomer.SelectedItem);
                    }
                }
            }
            catch (Exception ex)
            {

                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                setBusy(false);
            }
        }

        #endregion
        #endregion
    }
}
