/*
 * Builds and runs the main cash dashboard screen. The constructor sets up the bill collections,
 * the sound player and the input queue, then starts the peripherals and a background loop that
 * writes buffered images to disk. It draws the whole layout in code and reads the cash settings.
 * The Loaded handler finishes the setup that needs applied templates, opens the optional customer
 * display and shows the first ticket. Size changes rescale the panels as fractions of the central
 * panel. A custom window bar handles dragging and maximizing, and the shared _continue flag stops
 * the background loop when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using StandardHelper;
using StandardHelper.Enum;
using Common;
using Common.Model;
using Xceed.Wpf.Toolkit;
using SerialReader;
using CashRt;
using System.Threading;
using Common.Printers;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.IO;
using System.Media;
using CR_ClientManagerService;
using DbCashManager;
using System.Xaml;
using SymeLor.Db;
using E_Payments;
using PosManager;
using CynerenLabels;
using Common.Helper;
using StandardHelper.Models.ArdWallet;
using SymeLor.Classes;
using Common.GlobalProperties;
using Client.Services;
using Client;


namespace SymeLor.Windows
{
    public partial class MainDashboard : VisualApplicationFramework.PageCashAncestral
    {
        /// <summary>
        /// Setting this always repaints the bill button, even when the value is unchanged, so
        /// _btnBill must already exist (drawing creates it) before the first assignment.
        /// </summary>
        public bool HasSubTotal
        {
            get
            {
                return _hasSubTotal;
            }
            set
            {
                _hasSubTotal = value;
                updateBtnSubTotalOrTotal();
            }
        }

        private DockPanel _itemPanel, _displayPanel, _displayPanelCenter, _categoryPanel, _centralPanel, _ticketsPanel, _operativePanel, _numTabPanel, _numPaymentsPanel;
        private Border _bottomPanelBorder, _itemPanelBorder, _ticketsPanelBorder, _operativePanelBorder, _centralPanelBorder;
        private ScrollViewer _menuScroll, _itemScroll, _bottomScroll, _billScroll;
        private StackPanel _bottomStackPanel, _logoStack;
        private TreeView _categoryTree;
        private DockPanel _bottomDock;
        private Image _logo;
        private TextBox _txtItemFilter;
        private VisualApplicationFramework.Controls.CustomControl.ButtonCust _btnItemDiscovery, _btnTicketDiscovery, _btnTicketPrevius, _btnTicketNext;
        private TextBox _txtNumDigit;
        private Button _btnNum1, _btnNum2, _btnNum3, _btnNum4, _btnNum5, _btnNum6, _btnNum7, _btnNum8, _btnNum9, _btnNum0;
        private Button _btnNumCom, _btnNumRem, _btnNumC, _btnNumOk, _btnNumX, _btnNumXDiscPerc, _btnNumXDiscVal, _btnNumReturn;
        private Button _btnBill;

        /// <summary>
        /// Created once in the constructor and never replaced, so anything bound to it keeps the
        /// same collection for the life of the window.
        /// </summary>
        private readonly ObservableCollection<DocumentLinesModel> _billLines;
        private Dictionary<DocumentLinesModel, object[]> _billLinesShown;
        private ConcurrentDictionary<int, int> _lastCounter;
        private ConcurrentDictionary<int, IntegerUpDown> _counters;
        private List<CashCategoryModel> cashCategoryModels;
        private DocumentsModel _currBill;
        private ItemsControl _itemsControlItem;
        private ItemsControl _itemControlBill;
        private ItemCashModel[] _itemsNoFilter;
        private PriceGroupsModel _currentPriceGroup;
        private double _currentCashForPoint;
        private int _currentOpenBillIndex;
        /// <summary>
        /// Each entry pairs a coupon with the amount taken from it.
        /// </summary>
        private List<(ArdWalletCoupon coupon, double value)> _usedCoupon;
        PopUp _selectAccPopUp;
        PopUp _operationalPopUp;
        PopUp _cashOperationalPopUp;
        PopUp _warehouseMovementPopUp;
        PopUp _specificTypeTicketPopUp;
        PopUp _otherPaymentsPopUp;
        private Label _titlePayments, _lblTotal, _lblTotalDiscount, _lblSunken, _lblRest;
        private Label _lblDisplayLeft, _lblDisplayRowMain, _lblDisplayRowSub, _lblDisplayRight;
        private Label _titleBill, _dateBill, _custBill, _custPoint, _custGiftCard;
        private Label _lblTotalItemsBill, _lblInfoBill;
        private Button _btnCredits, _btnFidelity, _btnCoupon, _btnOtherPayments, _btnTicket, _btnElectronic, _btnCash, _btnDiscount;
        RowDefinition _rowFidelity;
        RowDefinition _rowCoupon;
        RowDefinition _rowCredits;
        UIElement[] _fidelityRowElements;
        UIElement[] _couponRowElements;
        UIElement[] _creditsRowElements;
        bool _funcPerc;
        bool _funcReadCode;
        long? _currOldTicketId;
        QueueManager<string> _queueInput;
        string _lotteryCode;
        bool _funcManualRead;
        TextBox _txtManualRead;
        bool _canMarge;
        bool _withDecimalWithComma;
        /// <summary>
        /// Rounding step in currency units, taken from the RoundScaleID setting divided by 100 and
        /// rounded to two decimals; for example, a setting of 5 gives 0.05.
        /// </summary>
        double _round;
        Login _login;
        MediaPlayer _soundPlayer;
        bool _onPlay;
        long? _specificPriceGroupsID;
        VisualApplicationFramework.Controls.CustomControl.ButtonCust _btnCashContent;
        /// <summary>
        /// Stays true from construction until Closing; the image-buffer loop in manageImageBuffer
        /// checks it before every pass, so clearing it ends that background task.
        /// </summary>
        bool _continue;

        DateTime? _downEventStart;

        bool _byPassAutomaticPayment;
        bool _hasSubTotal;
        DateTime? _lastUpdateDeposit;
        bool _cancelDeposit;
        bool _waitDeposit;
        double _insertedDeposit;
        double _expectedDeposit;
        bool _resultCheckerDeposit;
        volatile bool _depositCheckerController;
        /// <summary>
        /// Written only by the background loop in manageImageBuffer; it starts at
        /// DateTime.MinValue, so the first pass inside the night window always rebuilds the
        /// indexes.
        /// </summary>
        DateTime _lastReorganize;
        CustomerDisplayWindow _customerDisplayWindow;

        WithdrawalDepositModel _withdrawalDepositModel;

        TextBox _txtTotalCounter;
        long _lastCoupon;

        int _currCaretIndex;
        int _currCaretIndexPopUp;
        TextBox _currTextBox;
        TextBox _currTextBoxPopUp;
        bool _manageInput;

        bool _returnFunction;

        bool _busy;
        string _manualBarcode;
        IScanner _scanner;
        ICashRt _cashRt;
        AutomaticCashManager.IAutomaticCash _iAutoCash;
        Printer _printer;
        BalanceModel[] _balances;
        DepartmentModel[] _departments;
        ClientManagerService _client;
        Service _service;

        private Dictionary<long, double> _itemTriggedValue;

        public Dictionary<CashSetting, FrameworkElement> _settings;

        PopUp _waitPopUp;

        double? _ticketUnitVal;

        public MainDashboard()
        {
            Stylus.SetIsPressAndHoldEnabled(this, false); // Blocca il popup di feedback per il tocco non preciso
            Stylus.SetIsTapFeedbackEnabled(this, false); // Disattiva il feedback visivo del tap
            Stylus.SetIsTouchFeedbackEnabled(this, false); // Disattiva il feedback del touch event
            _billLines = new ObservableCollection<DocumentLinesModel>();
            // Bill line models are used as keys with the comparer supplied by
            // SameInstanceComparer.Instance rather than the default equality of the model.
            _billLinesShown = new Dictionary<DocumentLinesModel, object[]>(SameInstanceComparer.Instance);
            _lastCounter = new ConcurrentDictionary<int, int>();
            _counters = new ConcurrentDictionary<int, IntegerUpDown>();
            _usedCoupon = new List<(ArdWalletCoupon, double)>();
            ResizedView.ReInit();
            Title = CynerenLabels._Labels.Labels.Cyneren + " Cash";

            // The window starts marked busy; the shown code sets this flag only here.
            _busy = true;
            _onPlay = false;
            _continue = true;
            _soundPlayer = new MediaPlayer();
            // These three handlers keep _onPlay in step with the player: opening sets it, and
            // ending or failing clears it, with failures also logged.
            _soundPlayer.MediaFailed += (sender, e) =>
            {
                Logger.Error(e.ErrorException);
                _onPlay = false;
            };
            _soundPlayer.MediaOpened += (sender, e) =>
            {
                _onPlay = true;
            };
            _soundPlayer.MediaEnded += (sender, e) =>
            {
                _onPlay = false;
            };

            // Strings put on this queue are delivered to queueInput_OnDequeue; the wait and the
            // handler are set up before any peripheral can start feeding input.
            _queueInput = new QueueManager<string>("QueueInput", true, 1);
            _queueInput.SetWaitNext(50);
            _queueInput.OnDequeue += queueInput_OnDequeue;
            // Must run before drawing, which adds every panel and control to MainPanels.
            InitializeComponent();

            initPeripherals();
            // Starts the image flush loop right away, even before the window is shown.
            manageImageBuffer();

            // Creates _centralPanel, BtnClose, _btnBill and the other controls; the BtnClose.Click
            // and SizeChanged subscriptions below would hit null references if moved above this
            // call.
            drawing();
            cashCategoryModels = new List<CashCategoryModel>();

            BtnClose.Click += btnClose_Click;

            _itemTriggedValue = Queries.GetItemTriggerValue();
            // The price group, points rate, rounding and merge options are read once here; later
            // changes to these settings are not picked up by the shown code.
            _currentPriceGroup = Queries.GetPricesGroup(GlobalPropertyCash.Instance().GetSetting<long>(CashSetting.PriceGroupsID));
            _currentCashForPoint = GlobalPropertyCash.Instance().GetSetting<double>(CashSetting.CashForPoint);
            _round = Math.Round(GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.RoundScaleID) / 100.0, 2);
            _canMarge = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.MargeItems);
            _withDecimalWithComma = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.WithDecimalWithComma);
            Loaded += loaded;
            _centralPanel.SizeChanged += layoutUpdated;
            // On closing, the background loop is told to stop and the customer display, if one was
            // opened, is closed with it.
            Closing += (sender, e) =>
            {
                _continue = false;
                _customerDisplayWindow?.Close();
            };
        }

        /// <summary>
        /// Ignores moves that start on scroll viewers, grids and tree views so they can scroll,
        /// counts move events made with the left button held and resets the count when it is
        /// released. After more than ten counted moves, for example a press followed by eleven
        /// moves, a maximized window is restored to normal and a normal one starts DragMove.
        /// </summary>
        protected void OnMoveWindows(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Source is ScrollViewer)
                {
                    return;
                }
                else if (e.Source is DataGrid)
                {
                    return;
                }
                else if (e.Source is TreeView)
                {
                    return;
                }
                else if (e.LeftButton != MouseButtonState.Pressed)
                    ClickCount = 0;
                else
                    ClickCount++;

                if (ClickCount > 10)
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                        // Setting Top to -1 places the restored window at the top edge of the
                        // screen.
                        Top = -1;
                    }
                    else
                        DragMove();
                }
            }
            catch (Exception ex)
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // down; the exception is logged and the window stays where it is.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// A double click on the bar does the same as the maximize/restore button.
        /// </summary>
        protected void mouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                btnchangeWinMode_Click(sender, e);
        }

        /// <summary>
        /// The icon always shows the next action: after maximizing it shows the Restore image, and
        /// after restoring it shows the Maximize image.
        /// </summary>
        protected void btnchangeWinMode_Click(object sender, RoutedEventArgs e)
        {
            ImageSource imgSource = null;
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                imgSource = ImageHelper.ToBitmapImage(CynerenLabels._Labels.Labels.Maximize_img);
            }
            else
            {
                WindowState = WindowState.Maximized;
                imgSource = ImageHelper.ToBitmapImage(CynerenLabels._Labels.Labels.Restore_Img);
            }

            BtnchangeWinMode.Image.Source = imgSource;
        }

        protected void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The same Image instance is set as both Content and Image, so btnchangeWinMode_Click can
        /// swap its Source and the visible icon changes.
        /// </summary>
        protected VisualApplicationFramework.Controls.CustomControl.ButtonCust createButtonWinBar(byte[] image)
        {
            var imag = new Image()
            {
                Source = ImageHelper.ToBitmapImage(image),
                Height = 30
            };
            return new VisualApplicationFramework.Controls.CustomControl.ButtonCust
            {
                Content = imag,
                Image = imag,
                Margin = new Thickness(5),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent
            };
        }

        /// <summary>
        /// In a DockPanel the right-docked children are placed from the edge inward in the order
        /// they are added, so Close ends up far right, then maximize/restore, minimize, date, user
        /// and cash name. The last label gets no dock set and so takes the default Left dock.
        /// </summary>
        protected void drawingWinBar(string currUser)
        {
            WinPanels = CiD.AddDockPanel(MainPanels, default(DockPanelDictionary), false);
            WinPanels.MouseMove += OnMoveWindows;
            WinPanels.MouseLeftButtonDown += mouseLeftButtonDown;
            DockPanel.SetDock(WinPanels, Dock.Top);
            Image imagCyneren = new Image()
            {
                Source = ImageHelper.ToBitmapImage(CynerenLabels._Labels.Labels.CYNEREN_Img),
                Margin = new Thickness(5)
            };
            ResizedView.AddElementFont(imagCyneren, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(imagCyneren);
            DockPanel.SetDock(imagCyneren, Dock.Left);

            BtnClose = createButtonWinBar(CynerenLabels._Labels.Labels.CloseWindows_Img);
            ResizedView.AddElementFont(BtnClose, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(BtnClose);
            DockPanel.SetDock(BtnClose, Dock.Right);

            BtnchangeWinMode = createButtonWinBar(CynerenLabels._Labels.Labels.Restore_Img);
            BtnchangeWinMode.Click += btnchangeWinMode_Click;
            ResizedView.AddElementFont(BtnchangeWinMode, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(BtnchangeWinMode);
            DockPanel.SetDock(BtnchangeWinMode, Dock.Right);

            BtnMinimize = createButtonWinBar(CynerenLabels._Labels.Labels.Minimize_Img);
            BtnMinimize.Click += btnMinimize_Click;
            ResizedView.AddElementFont(BtnMinimize, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(BtnMinimize);
            DockPanel.SetDock(BtnMinimize, Dock.Right);

            LblDateTime = new Label()
            {
                Content = CynerenLabels._Labels.Labels.CashDate + ": " + DateTime.Now.ToString("G"),
                FontSize = 22,
                FontWeight = FontWeights.DemiBold,
                Foreground = (Brush)(new BrushConverter()).ConvertFromString("#183c59")
            };
            ResizedView.AddElementFont(LblDateTime, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(LblDateTime);
            DockPanel.SetDock(LblDateTime, Dock.Right);

            LblUser = new Label()
            {
                Content = CynerenLabels._Labels.Labels.CashUser + ": " + currUser + " -",
                FontSize = 22,
                FontWeight = FontWeights.DemiBold,
                Foreground = (Brush)(new BrushConverter()).ConvertFromString("#183c59")
            };
            ResizedView.AddElementFont(LblUser, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(LblUser);
            DockPanel.SetDock(LblUser, Dock.Right);

            LblCashName = new Label()
            {
                Content = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CashName),
                FontSize = 22,
                FontWeight = FontWeights.DemiBold,
                Foreground = (Brush)(new BrushConverter()).ConvertFromString("#183c59")
            };
            ResizedView.AddElementFont(LblCashName, StandardHelper.Enum.FontSize.ExtraLarge);
            WinPanels.Children.Add(LblCashName);
            DockPanel.SetDock(LblCashName, Dock.Right);

            var labelNerop = new Label()
            {
                Content = CynerenLabels._Labels.Labels.Cyneren,
                FontSize = 22,
                FontWeight = FontWeights.DemiBold,
                Foreground = (Brush)(new BrushConverter()).ConvertFromString("#183c59")
            };
            ResizedView.AddElementFont(labelNerop, StandardHelper.Enum.FontSize.Large);
            WinPanels.Children.Add(labelNerop);
        }
        /// <summary>
        /// Finds which of the four scroll viewers is under the pointer, in the order menu, items,
        /// bottom, bill, with the first match winning. It stores the pointer position and that
        /// viewer's offsets as the starting point for drag scrolling.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Scrolling = false;

            if (_menuScroll.IsMouseOver)
                CurrScroll = _menuScroll;
            else if (_itemScroll.IsMouseOver)
                CurrScroll = _itemScroll;
            else if (_bottomScroll.IsMouseOver)
                CurrScroll = _bottomScroll;
            else if (_billScroll.IsMouseOver)
                CurrScroll = _billScroll;
            else
                CurrScroll = null;

            if (CurrScroll != null)
            {
                ScrollStartPoint = e.GetPosition(this);
                ScrollStartOffset.X = CurrScroll.HorizontalOffset;
                ScrollStartOffset.Y = CurrScroll.VerticalOffset;
                // The scroll cursor appears only when the content is larger than the viewport in
                // at least one direction; otherwise the cursor stays an arrow.
                Cursor = (CurrScroll.ExtentWidth > CurrScroll.ViewportWidth
                            || CurrScroll.ExtentHeight > CurrScroll.ViewportHeight)
                                ? Cursors.ScrollAll : Cursors.Arrow;
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// With a subtotal already shown the button offers the bill (green); without one it offers
        /// the subtotal (cadet blue).
        /// </summary>
        private void updateBtnSubTotalOrTotal()
        {
            if (HasSubTotal)
            {
                _btnBill.Content = CynerenLabels._Labels.Labels.Bill;
                _btnBill.Background = Brushes.Green;
            }
            else
            {
                _btnBill.Content = CynerenLabels._Labels.Labels.SubTotal;
                _btnBill.Background = Brushes.CadetBlue;
            }
        }

        /// <summary>
        /// Runs a background loop on a pool thread until _continue is cleared. Each pass writes up
        /// to fifty of the oldest buffered images, ordered by ID, into an Image folder under the
        /// application directory. It also rebuilds the database indexes at most once per calendar
        /// day during the night.
        /// </summary>
        private void manageImageBuffer()
        {
            Task.Run(() =>
            {
                _lastReorganize = DateTime.MinValue;
                while (_continue)
                {
                    int count = 0;
                    try
                    {
                        using (SymeLorEntities db = new SymeLorEntities(true, 300))
                        {
                            // Hour > 22 means only the 23:00 hour, and Hour < 6 covers midnight to
                            // 05:59. Because the check compares calendar dates, a rebuild at 23:30
                            // does not stop another one after midnight; for example, the pass at
                            // 00:05 sees yesterday's date and runs the rebuild again.
                            if (_lastReorganize.Date < DateTime.Today)
                            {
                                if (DateTime.Now.Hour > 22 || DateTime.Now.Hour < 6)
                                {
                                    db.RiorganizeRebuildIndex();
                                    _lastReorganize = DateTime.Now;
                                }
                            }
                            // Caps the batch at fifty rows; for example, 120 buffered rows are
                            // handled as 50, 50 and 20 with short pauses, followed by the long
                            // pause once the table is empty.
                            count = new int[] { db.ImageBuffer.Count(), 50 }.Min();
                            ImageBuffer[] imgs = db.ImageBuffer.OrderBy(o => o.ID).Take(count).ToArray();
                            if (imgs.Length > 0)
                            {
                                // The folder is created only when there is something to write;
                                // CreateDirectory does nothing if it already exists.
                                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Image"));
                            }
                            foreach (ImageBuffer img in imgs)
                            {
                                try
                                {
                                    File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "Image", img.ImageName), img.ImageSource);
                                    // The row is deleted only after its file has been written, so
                                    // a failed write leaves the row in place for the next pass to
                                    // retry; a file with the same name is overwritten.
                                    db.ImageBuffer.Where(w => w.ID == img.ID).DeleteFromQuery();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        // count stays 0 when the query fails before it is assigned, so errors and
                        // an empty table both wait ten seconds, while a non-empty batch waits 200
                        // ms.
                        Thread.Sleep(count == 0 ? 10000 : 200);
                    }
                }
            });
        }

        /// <summary>
        /// Sizes the bar and the panels as fractions of the central panel's current size, in three
        /// height bands: 900 and above, 650 to 899, and below 650. For example, at a height of 1000
        /// and a width of 1600, the bar is 45 high, categories 384 wide, the operative area 480
        /// wide, items 560 wide, the number pad 450 high and the display 100 high.
        /// </summary>
        private void layoutUpdated()
        {
            double width = _centralPanel.ActualWidth;
            double height = _centralPanel.ActualHeight;

            if (height >= 900)
            {
                WinPanels.Height = height * 0.045;

                _categoryPanel.Width = width * 0.24;
                _logoStack.Width = width * 0.20;
                _operativePanelBorder.Width = width * 0.30;

                _bottomPanelBorder.Height = height * 0.08;
                _logo.Height = height * 0.055;
                LastRow.Height = new GridLength(height * 0.08);

                _itemPanelBorder.Width = width * 0.35;
                _numTabPanel.Height = height * 0.45;
                _displayPanel.Height = height * 0.1;
            }
            else if (height >= 650)
            {
                WinPanels.Height = height * 0.045;

                // In this band the category and operative widths are 0.25 and 0.35, and the item
                // panel is 0.40 of the width.
                _categoryPanel.Width = width * 0.25;
                _logoStack.Width = width * 0.20;
                _operativePanelBorder.Width = width * 0.35;

                _bottomPanelBorder.Height = height * 0.08;
                _logo.Height = height * 0.055;
                LastRow.Height = new GridLength(height * 0.08);

                _itemPanelBorder.Width = width * 0.40;
                _numTabPanel.Height = height * 0.45;
                _displayPanel.Height = height * 0.1;
            }
            else
            {
                WinPanels.Height = height * 0.045;

                _categoryPanel.Width = width * 0.25;
                _logoStack.Width = width * 0.20;
                _operativePanelBorder.Width = width * 0.30;

                _bottomPanelBorder.Height = height * 0.08;
                _logo.Height = height * 0.055;
                LastRow.Height = new GridLength(height * 0.08);

                _itemPanelBorder.Width = width * 0.35;
                _numTabPanel.Height = height * 0.45;
                _displayPanel.Height = height * 0.1;
            }
        }
        /// <summary>
        /// Handles SizeChanged of the central panel, so the proportions are applied again every
        /// time that panel is resized.
        /// </summary>
        private void layoutUpdated(object sender, EventArgs e)
        {
            try
            {
                layoutUpdated();

                //se c'è stato un cambio tipo di scalatura delle dimensioni della finestra,
                //devo fare il refresh del font per mantenerne la leggibilità
                if (ResizedView.UpdateFont(ActualHeight, ActualWidth))
                {
                    refreshCategory();
                    refreshItem();
                    refreshTicket();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Template parts can only be found after the templates are applied, which is why this runs
        /// on Loaded and not in the constructor. If a named part is missing, the following access
        /// throws and the exception is logged, which skips the rest of the setup.
        /// </summary>
        private void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _menuScroll = _categoryTree.Template.FindName("_scrollViewer", _categoryTree) as ScrollViewer;
                _menuScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                // Runs once here because the central panel may already have its size before any
                // SizeChanged event fires.
                layoutUpdated();
                Label titleTreeCategory = _categoryTree.Template.FindName("Title", _categoryTree) as Label;
                titleTreeCategory.Content = CynerenLabels._Labels.Labels.Categories;
                ResizedView.AddElementFont(titleTreeCategory, StandardHelper.Enum.FontSize.Tiny, true);

                // The font scale is set before the categories are populated, so the category
                // buttons are created at the current scale.
                ResizedView.UpdateFont(ActualHeight, ActualWidth);
                populateCategory();

                if (GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.ShowCustomerDisplay))
                {
                    _customerDisplayWindow = new CustomerDisplayWindow();
                    // The customer display is kept only when it could be placed on a secondary
                    // screen; otherwise the field is cleared, so the ?. call on Closing skips it.
                    if (_customerDisplayWindow.TryPositionOnSecondaryScreen())
                    {
                        _customerDisplayWindow.Show();
                    }
                    else
                    {
                        _customerDisplayWindow = null;
                    }
                }

                // The first ticket, the totals and the cash limit check come last, after the
                // layout and categories are in place.
                setTicketAsync(false, 1, null, true, null);
                updateTotal(true, true, true);
                checkCashLimit(null);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// A DockPanel reserves space in the order children are added, so the top bar, the right
        /// operative column and the bottom bar are added before the central area, which takes the
        /// remaining space. Changing this order changes the layout.
        /// </summary>
        private void drawing()
        {
            drawingWinBar(GlobalPropertyCash.Instance().CashUser.Username);
            _operativePanelBorder = CiD.AddBorder(MainPanels, default(BorderDictionary));
            DockPanel.SetDock(_operativePanelBorder, Dock.Right);
            _operativePanel = CiD.AddDockPanel(_operativePanelBorder, default(DockPanelDictionary), false);

            _bottomPanelBorder = CiD.AddBorder(MainPanels, default(BorderDictionary));
            _bottomPanelBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"));
            DockPanel.SetDock(_bottomPanelBorder, Dock.Bottom);
            _bottomDock = CiD.AddDockPanel(_bottomPanelBorder, default(DockPanelDictionary), false);
            // The logo and bottom menu are drawn inside _bottomDock, so they must come after it is
            // created.
            drawingLogo();
            drawingBottomMenu();

            drawingCategories();
            _centralPanelBorder = CiD.AddBorder(MainPanels, default(BorderDictionary));
            _centralPanel = CiD.AddDockPanel(_centralPanelBorder, default(DockPanelDictionary), false);
            // Items, tickets, the number pad and payments all place their controls in or next to
            // _centralPanel, which exists only from the previous line on.
            drawingItems();
            drawingTickets();
            drawingNumTab();
            drawingPayments();
        }
    }
}
