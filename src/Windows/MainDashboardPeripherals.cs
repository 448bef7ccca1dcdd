/*
 * Brings up and tears down the page's peripherals: the server connection, the barcode scanner, the
 * RT cash register, the printer, one or two POS terminals and the automatic drawer. All of them
 * are configured from the shared GlobalPropertyCash settings. initPeripherals shows a wait popup
 * and runs each device's init on a background task. Its finally block then resets the page and
 * clears _busy on the UI thread, while deInitPeripherals closes the connections in turn. Device
 * failures are caught inside each init, logged and shown in error popups through
 * Dispatcher.Invoke. Scanner lines are split into codes queued on _queueInput, and the register's
 * daily-close events drive _busy and the wait popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using AutomaticCashManager;
using CashRt;
using Client.Services;
using Common;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Printers;
using CR_ClientManagerService;
using DbManager;
using SerialReader;
using StandardHelper.Enum;
using VisualApplicationFramework;
using Labels = CynerenLabels._Labels.Labels;
using Printer = Common.Printers.Printer;

namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
        #region Peripherals initializzation

        /// <summary>
        /// Reads the settings and starts the server on the calling thread, then returns at once.
        /// The devices come up on a background task, so a caller cannot rely on any peripheral
        /// being ready when this method returns.
        /// </summary>
        private void initPeripherals()
        {
            LoggerLevel debugLevel = GlobalPropertyCash.Instance().GetSetting<LoggerLevel>(CashSetting.DebugLevel);
            // When BypassAllPeripherals is true, only initServer, updateBalance and
            // updateDepartments run. Every device step below is skipped, but the finally block
            // still resets the page and closes the wait popup.
            bool bypass = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.BypassAllPeripherals);
            int iMachineCode = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.MachineId);
            long llMachineId = GlobalPropertyCash.Instance().GetSetting<long>(CashSetting.MachineCode);


            // Both identifiers are stored on the shared settings instance before any device
            // starts, so later code reads them from CashCode and CashID.
            GlobalPropertyCash.Instance().CashCode = iMachineCode;
            GlobalPropertyCash.Instance().CashID = llMachineId;

            // livello di log
            Logger.SetLogLevel(debugLevel);

            // start init server
            initServer();

            // initServer has already returned by now but connects on its own background task, so
            // the server connection and the device init below run in parallel.
            Task.Run(() =>
            {
                try
                {
                    #region Device initialize

                    // Invoke is synchronous, so the popup exists and _waitPopUp is set before any
                    // init below can try to close it.
                    Dispatcher?.Invoke(() =>
                    {
                        Logger.Info("Start Init");
                            _waitPopUp = new PopUp(TypePopUp.WaitingPopUp, Labels.SystemStartup, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp);
                        _waitPopUp.Show();
                    });

                    updateBalance();
                    updateDepartments();

                    // _busy is raised only after balance and departments are loaded, and it stays
                    // true until the finally block clears it on the UI thread.
                    _busy = true;

                    if (!bypass)
                    {
                        Logger.Info("Start init Scanner");
                        initScanner();

                        Logger.Info("Start init RT");
                        initRT();

                        // The boolean results of initRT and initPrinter are ignored here; each one
                        // shows its own error popup on failure.
                        initPrinter();

                        Logger.Info("Start init POS");
                        // These tasks are not awaited. A POSTel_IP check has no await, so it
                        // completes synchronously here. A GdoPay check resumes after its polling
                        // call, possibly after the finally block has closed the wait popup and
                        // cleared _busy. Each method catches its own exceptions, so nothing
                        // escapes the unobserved task.
                        checkPosAsync();
                        checkPos2Async();

                        Logger.Info("Start init AutomaticDrawer");

                        // _iAutoCash is assigned before the second bypass block, so
                        // postinitAutomaticDrawer runs after initAutomaticDrawer has returned.
                        _iAutoCash = initAutomaticDrawer();
                    }

                    if (!bypass)
                    {
                        postinitAutomaticDrawer();
                    }

                    #endregion
                }
                catch (Exception e)
                {
                    // Only exceptions that escape the individual init methods land here. The
                    // remaining steps of the try are then skipped, but the finally block still
                    // runs.
                    Logger.Error(e);
                }
                finally
                {
                    // Runs whatever happened above, so the page always leaves the busy state and
                    // the startup popup is closed even after a failure.
                    Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                            Logger.Info("Reset variable");
                            resetVariable(true, false);
                            _busy = false;

                            Logger.Info("End Init.");

                            _waitPopUp?.Close();
                            
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                        }
                    });
                }
            });
        }
        /// <summary>
        /// Holds _busy for the length of the teardown, then closes the server, scanner, RT and
        /// drawer in that order on the calling thread, without a background task.
        /// </summary>
        private void deInitPeripherals()
        {
            _busy = true;

            // Chiusura connessione server
            deInitServer();
            // chiusura connessione scanner
            deInitScanner();
            // chiusura connessione RT
            deInitRT();
            // chiusura connessione Cassetto
            deInitAutomaticDrawer();



            _busy = false;
        }

        /// <summary>
        /// Checks the first POS terminal once and reports problems with popups. No connection stays
        /// open, because each connector is disposed at the end of its using block. Returns at once
        /// when PosEnabled is false, and connection types other than the two handled ones get no
        /// check.
        /// </summary>
        private async Task checkPosAsync()
        {
            try
            {
                var config = GlobalPropertyCash.Instance();

                if (!config.GetSetting<bool>(CashSetting.PosEnabled))
                    return;

                switch (config.GetSetting<PosType>(CashSetting.POSConnectionType))
                {
                    case PosType.POSTel_IP:

                        var ipAddress = config.GetSetting<string>(CashSetting.POSTelIpAddress);

                        var port = config.GetSetting<int>(CashSetting.POSTelIpPort);

                        var param2 = config.GetSetting<string>(CashSetting.POSTelIpParam2);

                        var param1 = config.GetSetting<string>(CashSetting.POSTelIpParam1);
                        var param3 = config.GetSetting<int>(CashSetting.POSTelIpParam3);

                        // CheckState runs even when Init fails, so a terminal that cannot be
                        // initialised can show both the InitPosError and the PosOnError popups.
                        using (var pos = new PosManager.Protocollo17(ipAddress, port, param1, param2, param3))
                        {
                            if (!pos.Init())
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.InitPosError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                                

                            if (!pos.CheckState())
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.PosOnError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                        }

                        break;
                    case PosType.GdoPay:
                        // For GdoPay the port setting holds the terminal identifier and Param2
                        // holds the pairing code. The API key comes from gdopaysrv.ini rather than
                        // from the settings.
                        var gdoPayIdentifier = config.GetSetting<int>(CashSetting.POSTelIpPort);
                        var gdoPayPairingCode = config.GetSetting<string>(CashSetting.POSTelIpParam2);

                        var apiKey = IniHelper.GetIniKey(@"gdopaysrv.ini", "api_key");


                        using (var pos = new E_Payments.GdoPayConnector(apiKey, gdoPayIdentifier, gdoPayPairingCode))
                        {
                            var request = new E_Payments.GdoPayPollingRequest();

                            var pollingResponse = await pos.PollingAsync(request);

                            // The terminal counts as ready only when polling reports the
                            // no_active_transaction error. A null response, or any other error
                            // value including a null one, shows PosOnError.
                            if (pollingResponse == null || pollingResponse.error != "no_active_transaction")
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.PosOnError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                        }

                        break;


                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Unlike the checks above, this path leaves the wait popup open: the error popup
                // is shown over it and the exception is logged afterwards.
                Dispatcher?.Invoke(() =>
                {
                    new PopUp(TypePopUp.ErrorPopUp, Labels.InitPosError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                });
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Runs the same check as checkPosAsync for the second terminal. It uses the POS2
        /// connection type and the POSTel2 settings and is guarded by Pos2Enabled.
        /// </summary>
        private async Task checkPos2Async()
        {
            try
            {
                var config = GlobalPropertyCash.Instance();

                if (!config.GetSetting<bool>(CashSetting.Pos2Enabled))
                    return;

                // After the guard above this is always true, so the same-address test below
                // depends only on the two addresses.
                var pos2Enabled = config.GetSetting<bool>(CashSetting.Pos2Enabled);

                var pos1IpAddress = config.GetSetting<string>(CashSetting.POSTelIpAddress);

                switch (config.GetSetting<PosType>(CashSetting.POS2ConnectionType))
                {
                    case PosType.POSTel_IP:

                        var ipAddress2 = config.GetSetting<string>(CashSetting.POSTel2IpAddress);

                        var port2 = config.GetSetting<int>(CashSetting.POSTel2IpPort);

                        var param2_2 = config.GetSetting<string>(CashSetting.POSTel2IpParam2);

                        var param1_2 = config.GetSetting<string>(CashSetting.POSTel2IpParam1);
                        var param3_2 = config.GetSetting<int>(CashSetting.POSTel2IpParam3);

                        // Only the second address is trimmed before it is compared with the first.
                        // A stray space around POS2's address still matches POS1, while a stray
                        // space around POS1's does not. On a match the second terminal is not
                        // contacted, and the method returns. The test exists only in the POSTel_IP
                        // branch.
                        if (pos2Enabled && ipAddress2.Trim() == pos1IpAddress)
                        {
                            Dispatcher?.Invoke(() =>
                            {
                                _waitPopUp?.Close();
                                new PopUp(TypePopUp.ErrorPopUp, Labels.Pos1AndPos2HaveTheSameIp, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                            });
                            return;
                        }

                        using (var pos = new PosManager.Protocollo17(ipAddress2, port2, param1_2, param2_2, param3_2))
                        {
                            if (!pos.Init())
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.InitPosError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                                

                            if (!pos.CheckState())
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.PosOnError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                        }

                        break;
                    case PosType.GdoPay:
                        // As for the first terminal, the POS2 port and Param2 settings carry the
                        // GdoPay identifier and pairing code. Both terminals share the API key
                        // from gdopaysrv.ini.
                        var gdoPayIdentifier2 = config.GetSetting<int>(CashSetting.POSTel2IpPort);
                        var gdoPayPairingCode2 = config.GetSetting<string>(CashSetting.POSTel2IpParam2);

                        var apiKey = IniHelper.GetIniKey(@"gdopaysrv.ini", "api_key");

                        using (var pos = new E_Payments.GdoPayConnector(apiKey, gdoPayIdentifier2, gdoPayPairingCode2))
                        {
                            var request = new E_Payments.GdoPayPollingRequest();

                            var pollingResponse = await pos.PollingAsync(request);

                            if (pollingResponse == null || pollingResponse.error != "no_active_transaction")
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    _waitPopUp?.Close();
                                    new PopUp(TypePopUp.ErrorPopUp, Labels.PosOnError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            }
                        }

                        break;


                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // As in checkPosAsync, the wait popup stays open under this error popup.
                Dispatcher?.Invoke(() =>
                {
                    new PopUp(TypePopUp.ErrorPopUp, Labels.InitPosError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                });
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds the server client from the logged-in cash user and the network settings on the
        /// calling thread, then connects on a background task. _client is set before this method
        /// returns, so deInitServer can reach it while the connection attempt is still pending. A
        /// null CashUser would throw here, outside the task, and reach the caller of
        /// initPeripherals.
        /// </summary>
        private void initServer()
        {
            GlobalPropertyCash config = GlobalPropertyCash.Instance();
            UserModel user = config.CashUser;
            string serverAddress = config.GetSetting<string>(CashSetting.NetworkServerAddress);
            int serverPort = config.GetSetting<int>(CashSetting.NetworkServerPort);
            _client = new ClientManagerService(user.Username, user.Password, serverAddress, GlobalPropertyCash.Instance().CashVersion, serverPort);

            Task.Run(async () =>
            {
                try
                {
                    bool connected = await _client.Connect();

                    if (connected)
                    {
                        // _service is created only after a successful connect, with the Login
                        // result unchecked. When the connect fails, _service keeps whatever value
                        // it had.
                        _client.Login();

                        // carico la classe di iterazione con il server
                        _service = new Service(_client);
                    }
                    else
                    {
                        Dispatcher?.Invoke(() =>
                        {
                            new PopUp(TypePopUp.ErrorPopUp, Labels.ComunicationWithServerOnError, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp)?.ShowEx();
                        });

                        // The throw only routes the failure into the catch below so that it gets
                        // logged; it never leaves the task.
                        throw new Exception("Client not connected to server.");
                    }

                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });
        }
        private void deInitServer()
        {
            _client?.Disconnect();
        }




        /// <summary>
        /// Opens the serial barcode scanner described by the settings. Only the two Magellan VSI
        /// models create a DatalogicMagellan27. Any other model leaves _scanner as it was, so with
        /// no earlier scanner nothing is opened and no error is shown.
        /// </summary>
        private void initScanner()
        {
            try
            {
                ScannerModel model = GlobalPropertyCash.Instance().GetSetting<ScannerModel>(CashSetting.ScannerModel);
                string serialName = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.ScannerSerialPort);
                int serialBaudRate = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.ScannerSerialBaudRate);
                Parity parity = GlobalPropertyCash.Instance().GetSetting<Parity>(CashSetting.ScannerSerialParity);
                int dataBits = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.ScannerSerialDataBits);
                StopBits stopBits = GlobalPropertyCash.Instance().GetSetting<StopBits>(CashSetting.ScannerSerialStopBits);
                Handshake handshake = GlobalPropertyCash.Instance().GetSetting<Handshake>(CashSetting.ScannerSerialHandshake);
                if (model == ScannerModel.BarcodeDatalogicMagellan3100VSI || model == ScannerModel.BarcodeDatalogicMagellan3120VSI)
                    _scanner = new DatalogicMagellan27(serialName, serialBaudRate, parity, dataBits, stopBits, handshake);

                if (_scanner != null)
                {
                    // The handler is attached before Open, so it is already in place for any line
                    // the scanner delivers once opened.
                    _scanner.OnReadNewLine += scannerOnReadNewLine;
                    _scanner.Open();
                }
            }
            catch (Exception e)
            {
                // Scanner failures are only logged; unlike the printer and the RT, no popup is
                // shown.
                Logger.Error(e);
            }
        }
        private void deInitScanner()
        {
            try
            {
                if (_scanner != null)
                {
                    // Unsubscribing before Close keeps lines that arrive during shutdown from
                    // reaching the handler. A failure in either step is logged by the inner catch.
                    try { _scanner.OnReadNewLine -= scannerOnReadNewLine; _scanner.Close(); } catch (Exception e) { Logger.Error(e); }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }


        /// <summary>
        /// Handles codes taken from _queueInput, on the UI thread. The length test uses the
        /// untrimmed value. A code of 8 or more characters is looked up after trimming; anything
        /// shorter is reported as not found, including the empty strings the scanner handler can
        /// queue. For example 8001234 (7 digits) goes to alertItemNotFound, while 80012345 goes to
        /// readOrInputItem.
        /// </summary>
        private void queueInput_OnDequeue(object sender, DequeueEventArgs<string> e)
        {
            Dispatcher?.Invoke(() =>
            {
                hiddenPanelItems();

                if (e.Data.Length >= 8)
                {
                    readOrInputItem(e.Data.Trim());
                }
                else
                {
                    alertItemNotFound(e.Data);
                }
            });
        }
        /// <summary>
        /// In manual-read mode the line, minus CR and LF, goes into the manual text box and nothing
        /// is queued. Otherwise the line is split into codes for _queueInput.
        /// </summary>
        private void scannerOnReadNewLine(object sender, string line)
        {
            try
            {
                #region Controllo manual read

                if (_funcManualRead)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        _txtManualRead.Text = line.Replace("\n", "").Replace("\r", "");
                    });

                    return;
                }
                #endregion

                // Accodo il codice
                foreach (string code in line.Split('F'))
                {
                    // A line can carry several codes separated by the letter F. Blank segments are
                    // skipped, and each kept segment is reduced to digits and dots. For example
                    // 8001234567890F12A3 queues 8001234567890 and 123. A segment made only of
                    // other characters, such as AB, passes the blank test but still queues an
                    // empty string.
                    if (string.IsNullOrEmpty(code.Trim()))
                        continue;
                    string codeClean = System.Text.RegularExpressions.Regex.Replace(code, "[^0-9.]", "").Replace("\n", "").Replace("\r", "");
                    _queueInput.Enqueue(codeClean);
                }
            }
            catch (Exception e)
            {

                Logger.Error(e);
            }
        }

        /// <summary>
        /// Returns true when no printer is configured or a supported printer was created, and false
        /// otherwise. Only the TSP_POS_100iii model is accepted, over USB or LAN; any other model
        /// returns false at once without a popup. On success a test slip with the current date and
        /// time in the G format (short date, long time) is printed.
        /// </summary>
        private bool initPrinter()
        {
            try
            {
                PrinterModel model = GlobalPropertyCash.Instance().GetSetting<PrinterModel>(CashSetting.PrinterModel);
                if (model == PrinterModel.None)
                    return true;
                if (GlobalPropertyCash.Instance().GetSetting<PrinterConnectionType>(CashSetting.PrinterConnectionType) == PrinterConnectionType.USB)
                {
                    string path = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.PrinterPathUsb);
                    if (!path.IsNullOrEmpties())
                    {
                        if (model != PrinterModel.None && model == PrinterModel.TSP_POS_100iii)
                        {
                            _printer = new Printer(path);
                        }
                        else
                        {
                            return false;
                        }


                        if (_printer != null)
                        {
                            _printer.InitPrinter();
                            _printer.WriteLine(DateTime.Now.ToString(@"G"));
                            _printer.CloseAndCut();
                            _printer.Print();
                        }
                    }
                    else
                    {
                        // An empty USB path is only logged here. The null check at the end then
                        // shows the PrinterError popup, unless _printer still holds a printer from
                        // an earlier call.
                        Logger.Error("Usb path for Printer not valid.");
                    }
                }
                else
                {
                    string ip = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.PrinterPathLan);
                    int port = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.PrinterPathPort);
                    // A LAN printer needs both a non-empty address and a positive port. For
                    // example, port 0 logs an error and falls through to the popup below.
                    if (!ip.IsNullOrEmpties() && port > 0)
                    {
                        if (model != PrinterModel.None && model == PrinterModel.TSP_POS_100iii)
                        {
                            _printer = new Printer(ip, port);
                        }
                        else
                        {
                            return false;
                        }

                        if (_printer != null)
                        {
                            _printer.InitPrinter();
                            _printer.WriteLine(DateTime.Now.ToString(@"G"));
                            _printer.CloseAndCut();
                            _printer.Print();
                        }
                    }
                    else
                    {
                        Logger.Error("Ip or port for Printer not valid.");
                    }
                }

                // _printer is null here only when the configured path or address was rejected. The
                // wait popup is closed before the error is shown.
                if (_printer == null)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        _waitPopUp?.Close();
                        new PopUp(TypePopUp.ErrorPopUp, Labels.PrinterError, null, TextBlockDictionary.TextBlock, LabelDictionary.WaitPopup, WindowsDictionary.PopUp).ShowEx();
                    });
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Dispatcher?.Invoke(() =>
                {
                    _waitPopUp?.Close();
                    new PopUp(TypePopUp.ErrorPopUp, Labels.PrinterError, null, TextBlockDictionary.TextBlock, LabelDictionary.WaitPopup, WindowsDictionary.PopUp).ShowEx();
                });
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Creates the RT cash register through CashFactory, except when the configured model is
        /// None, which counts as success. Returns false with a CashOperationError popup when the
        /// factory returns null or an exception is thrown, and true otherwise.
        /// </summary>
        public bool initRT()
        {
            try
            {
                if (GlobalPropertyCash.Instance().GetSetting<CashRtModel>(CashSetting.CashRtModelPresent) == CashRtModel.None)
                    return true;

                CashFactory cashFactory = new CashFactory(Dispatcher);

                // The factory attaches the daily-closing query, which the register uses to decide
                // when a fiscal close is due.
                _cashRt = cashFactory.CreateCashRt();

                if (_cashRt != null)
                {
                    // The event handlers, the welcome text and the fiscal-close check are set up
                    // only when the printer serial can be read. If it cannot, the register is kept
                    // with no handlers and the method still returns true.
                    if (_cashRt.GetSerialPrinter(out string printerSerial))
                    {
                        _cashRt.OnCommandError += cashRt_OnCommandError;
                        _cashRt.OnStatusChanged += cashRt_OnStatusChanged;
                        _cashRt.OnDailyClosing += cashRt_OnDailyClosing;
                        _cashRt.OnDailyClosed += cashRt_OnDailyClosed;

                        _cashRt.SendToDisplay("", "", Labels.Welcome, Labels.NextCustomer);

                        // When called from initPeripherals, the bypass setting is already known to
                        // be false here. The warning is posted from a separate task, so initRT
                        // does not wait on the UI thread for it.
                        if (!GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.BypassAllPeripherals) && _cashRt != null && _cashRt.IsNecessaryFiscalClose())
                        {
                            Task.Run(() =>
                            {
                                Dispatcher?.Invoke(() =>
                                {
                                    new PopUp(TypePopUp.WarningPopUp, Labels.IsNecessaryFiscalClose, this,
                                        labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                                });
                            });
                        }
                    }

                }
                else
                {
                    // A null register from the factory is logged here and then reported by the
                    // popup below.
                    Logger.Error("Cash RT not initializable.");
                }
                if (_cashRt == null)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        _waitPopUp?.Close();
                        new PopUp(TypePopUp.ErrorPopUp, Labels.CashOperationError, null, TextBlockDictionary.TextBlock, LabelDictionary.WaitPopup, WindowsDictionary.PopUp).ShowEx();
                    });
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Dispatcher?.Invoke(() =>
                {
                    _waitPopUp?.Close();
                    new PopUp(TypePopUp.ErrorPopUp, Labels.CashOperationError, null, TextBlockDictionary.TextBlock, LabelDictionary.WaitPopup, WindowsDictionary.PopUp).ShowEx();
                });
                Logger.Error(e);
                return false;
            }
        }
        private void deInitRT()
        {
            try
            {
                if (_cashRt != null)
                {
                    // Each unsubscription has its own empty catch, so a failure in one still lets
                    // the others and Close run. A failure in Close is logged by the outer catch.
                    try { _cashRt.OnCommandError -= cashRt_OnCommandError; } catch (Exception) { }
                    try { _cashRt.OnStatusChanged -= cashRt_OnStatusChanged; } catch (Exception) { }
                    try { _cashRt.OnDailyClosing -= cashRt_OnDailyClosing; } catch (Exception) { }
                    try { _cashRt.OnDailyClosed -= cashRt_OnDailyClosed; } catch (Exception) { }
                    _cashRt.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Raised when the register finishes the daily close. The closing is recorded in the
        /// database and busy is cleared whatever the result; a false res or a failed record shows
        /// the warning popup instead of the success one.
        /// </summary>
        private void cashRt_OnDailyClosed(object sender, bool res)
        {
            try
            {
                // If this update throws, the closing is reported as failed, and busy is still
                // cleared and the wait popup closed.
                try { Db.Queries.UpdateDailyClosing(); } catch (Exception ex) { Logger.Error(ex); res = false; }
                _busy = false;
                // Invoke waits for the UI thread, so the result popup is created before this
                // handler returns, and _busy is already false by then.
                Dispatcher?.Invoke(() =>
                {
                    _waitPopUp?.Close();
                    if (res)
                    {
                        new PopUp(TypePopUp.SuccessPopUp, Labels.DailyClosingSuccess, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                    }
                    else
                    {
                        new PopUp(TypePopUp.WarningPopUp, Labels.DailyClosingOnError, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp).ShowEx();
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
        /// <summary>
        /// Marks the page busy as soon as the register starts the daily close and shows a wait
        /// popup, which replaces the _waitPopUp reference. cashRt_OnDailyClosed later closes that
        /// popup and clears _busy. The popup is posted from a separate task, so this handler
        /// returns without waiting for the UI thread.
        /// </summary>
        private void cashRt_OnDailyClosing(object sender, bool res)
        {
            _busy = true;
            Task.Run(() =>
            {
                Dispatcher?.Invoke(() =>
                {
                    _waitPopUp = new PopUp(TypePopUp.WaitingPopUp, Labels.DailyClosingOnProgress, this, labels: LabelDictionary.WaitPopup, windows: WindowsDictionary.PopUp);
                    _waitPopUp.ShowEx();
                });
            });
        }

        #endregion
    }
}
