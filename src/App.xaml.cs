/*
 * Starts the cash WPF application and lets a user log in. OnStartup stops if another process with
 * the same name is running. Otherwise it initializes the database and queries, writes the
 * update-checker config file, turns on the virtual keyboard, starts the background daily-closing
 * loop and shows the Login window. OnLogin checks the entered credentials through tryLogin, which
 * stores the user in the GlobalPropertyCash singleton, then opens MainDashboard and starts the
 * HTTP listener. The worker loop and the UI thread share _continue and _waitPopUp, and the popup
 * is only touched through the Dispatcher.
 */
using Common.GlobalProperties;
using Common.Helper;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SymeLor.Db;
using DbCashManager;
using StandardHelper.Enum;
using CashRt;
using System.IO;
using VisualApplicationFramework;
using StandardHelper.Models.Internal;
using ServiceStack.Text;
using System.Threading;
using Common.Helper.Extention;
using Common.Model;
using VirtualKeyboard.Wpf;
using System.Windows.Controls;
using Common.MessageDictionary;
using CynerenLabels._Labels;
using SymeLor.Windows;

namespace SymeLor
{
    /// <summary>
    /// Logica di interazione per App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Created in OnStartup. OnLogin reads its Username and Password fields and closes it after
        /// a successful login, and tryLogin uses it as the owner of its error popup.
        /// </summary>
        private Login _login;
        /// <summary>
        /// Keeps the daily-closing worker looping. OnStartup sets it to true before the worker is
        /// started.
        /// </summary>
        private bool _continue;
        /// <summary>
        /// The wait popup shown during a daily closing. The worker creates and closes it only
        /// through Dispatcher calls, so the WPF object is used on the UI thread.
        /// </summary>
        private PopUp _waitPopUp;

        /// <summary>
        /// Counts running processes whose name matches this one. The count includes the current
        /// process, so a value above 1 means another instance is running. On any exception it logs
        /// and returns false, so startup goes on.
        /// </summary>
        public bool AlreadyOpen()
        {
            try
            {
                // for finding the count of the same process currently running based on process name
                int count = Process.GetProcesses().Count(p => p.ProcessName == Process.GetCurrentProcess().ProcessName);
                if (count > 1)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            _continue = true;
            // Shuts down and returns at once, so a second instance never touches the database or
            // opens windows.
            if (AlreadyOpen())
            {
                Shutdown();
                return;
            }

            // The AddressDb app setting is optional, and the database host falls back to
            // "localhost" when it is absent.
            SymeLorEntities.Init(ConfigurationManager.AppSettings["AddressDb"] ?? "localhost", GlobalStaticMethods.UserDb, GlobalStaticMethods.PswDb, Common.GlobalProperties.GlobalStaticMethods.CashDbName);
            Common.Helper.ZZZHelper.InitZZZ();

            // CashBasePath must be set before SetCheckerUpdate, which writes it into the update
            // config.
            GlobalPropertyCash.Instance().CashBasePath = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                // A failure here is reported to the user as a missing database and ends the
                // application before any window opens.
                Queries.Init();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.danger, Labels.DbNotFound, null, TextBlockDictionary.TextBlockLarge).ShowEx();
                Shutdown();
                return;
            }
            GlobalPropertyCash.Instance().CurrentApplication = this;
            // CashVersion is set before SetCheckerUpdate serializes it.
            GlobalPropertyCash.Instance().CashVersion = 45;
            GlobalPropertyCash.Instance().Licensed = true;
            SetCheckerUpdate();
            // Registers each control type with the property the virtual keyboard edits.
            // PasswordBox uses Password because it has no Text.
            VKeyboard.Listen<ComboBox>(ee => ee.Text);
            VKeyboard.Listen<TextBox>(ee => ee.Text);
            VKeyboard.Listen<PasswordBox>(ee => ee.Password);
            VKeyboard.Enabled = true;

            // Starts the worker before the login window appears. The worker only acts while
            // IsOnLogin is true.
            dailyClosingCheck();
            _login = new Login(true, Queries.GetCeDiType())
            {
                Name = nameof(Login)
            };
            _login.OnLogin += OnLogin;
            _login.Show();
        }

        /// <summary>
        /// Runs a loop on a pool thread: one 5-second wait, then a check about every second. When
        /// IsOnLogin is set and DoDailyClosing returns true, it queues the wait popup, raises
        /// DailyClosingProgress, creates the cash device, records the closing, runs
        /// DailyClosing(true) and shows a success or warning popup. Exceptions are logged and the
        /// loop keeps running.
        /// </summary>
        private void dailyClosingCheck()
        {
            Task.Run(() =>
            {
                // Delays the first check by 5 seconds after startup.
                Thread.Sleep(5000);
                while (_continue)
                {
                    try
                    {
                        if (GlobalPropertyCash.Instance().IsOnLogin)
                        {
                            var chkDailyClosing = Queries.DoDailyClosing();
                            if (chkDailyClosing)
                            {
                                // Queued now, at the priority of the closes below, so it opens before they run.
                                this.Dispatcher?.BeginInvoke(new Action(() =>
                                {
                                    _waitPopUp = new PopUp(TypePopUp.wait, Labels.DailyClosingOnProgress);
                                    _waitPopUp.ShowEx();
                                }), DispatcherPriority.Normal);
                                // Raised after the popup is queued. The finally block clears it on
                                // every iteration, whatever the outcome.
                                GlobalPropertyCash.Instance().DailyClosingProgress = true;

                                var cashRt = new CashFactory(this.Dispatcher).CreateCashRt();
                                // When the factory returns null, nothing is recorded and no result
                                // popup appears, but the finally block still closes the wait
                                // popup.
                                if (cashRt != null)
                                {
                                    // Runs before the device call, so it has already run even when
                                    // DailyClosing throws.
                                    Queries.UpdateDailyClosing();
                                    bool res;
                                    try
                                    {
                                        res = cashRt.DailyClosing(true);
                                    }
                                    finally
                                    {
                                        // Releases the device even when DailyClosing throws. The
                                        // exception then reaches the outer catch and is logged,
                                        // and no result popup is shown.
                                        cashRt.Close();
                                    }

                                    // Invoke blocks the worker until the delegate finishes on the
                                    // UI thread.
                                    this.Dispatcher?.Invoke(() =>
                                    {
                                        _waitPopUp?.Close();
                                        if (res)
                                        {
                                            new PopUp(TypePopUp.success, Labels.DailyClosingSuccess).ShowEx();
                                        }
                                        else
                                        {
                                            new PopUp(TypePopUp.warning, Labels.DailyClosingOnError).ShowEx();
                                        }
                                    }, DispatcherPriority.Normal);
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
                        // Runs on every pass, including the ones where no closing happened. The ?.
                        // on _waitPopUp only covers the time before any popup exists.
                        GlobalPropertyCash.Instance().DailyClosingProgress = false;
                        this.Dispatcher?.Invoke(() =>
                        {
                            _waitPopUp?.Close();
                        }, DispatcherPriority.Normal);
                        // Sets the one-second polling interval.
                        Thread.Sleep(1000);
                    }
                }
            } );
        }

        /// <summary>
        /// Builds the folder from the first character of the base directory, the drive letter. For
        /// example, a base directory on drive D gives a folder under D:\. A JSON file describing
        /// this installation is rewritten there on every start.
        /// </summary>
        private void SetCheckerUpdate()
        {
            //replace file update checker

            var updateCheckerDir = $"{AppDomain.CurrentDomain.BaseDirectory.Trim().Substring(0, 1)}:\\Cyneren\\CynerenUpdateChecker";
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(updateCheckerDir);

            var updateConfig = JsonSerializer.SerializeToString(new ServiceUpdateModel()
            {
                Directory = GlobalPropertyCash.Instance().CashBasePath,
                CynerenAppType = CynerenAppType.Cash,
                Version = GlobalPropertyCash.Instance().CashVersion
            });
            // The file name comes from the enum value Cash plus a fixed extension, so each start
            // overwrites the previous file.
            File.WriteAllText($"{updateCheckerDir}\\{CynerenAppType.Cash}.cynerenCfg", updateConfig);
        }

        /// <summary>
        /// The username match ignores case, but the password must match exactly. No matching row,
        /// or a row with ID 0, returns false. On success it copies the row into a UserModel, stores
        /// it as CashUser and adjusts this thread's number format. Any exception shows its message,
        /// and OnLogin then also shows the wrong-credentials warning.
        /// </summary>
        private bool tryLogin(string user, string password)
        {
            try
            {
                MessageDictonaryManager.Instance();
                // The context is disposed when the using block ends, after the needed fields are
                // copied out.
                using (var context = new SymeLorEntities(true, 60))
                {
                    var u = context.Users.Where(w => w.Username.ToLower() == user.ToLower() && w.Password == password).FirstOrDefault();
                    if (u == null || u.ID == 0)
                    {
                        return false;
                    }

                    // GetValueOrDefault turns a null result from ToEnumOrNull into the enum's
                    // default value.
                    var usr = new UserModel()
                    {
                        Cell = u.Cell,
                        ID = u.ID,
                        Username = u.Username,
                        Email = u.Email,
                        Info = u.Info,
                        Name = u.Name,
                        Password = u.Password,
                        Surname = u.Surname,
                        UpdateDate = u.UpdateDate.ToDateTime(),
                        UserLevel = u.UserLevel.ToEnum<Common.Enum.UserLevel>(),
                        MaxDiscountOperator = u.MaxDiscountOperator,
                        MaxIncrementOperator = u.MaxIncrementOperator,
                        CashPriviledges = u.CashPriviledges.ToEnumOrNull<StandardHelper.Enum.CashPriviledge>().GetValueOrDefault(),
                    };
                    GlobalPropertyCash.Instance().CashUser = usr;
                }
                // The culture is cloned before editing because the current culture object may be
                // read-only. The changes apply only to this thread.
                Thread.CurrentThread.CurrentCulture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = "";
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";

                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = ",";
                return true;
            }
            catch (Exception ex)
            {
                // The cursor is reset here because OnLogin sets the wait cursor before calling.
                GlobalStaticMethods.MouseStateArrow();
                Logger.Error(ex);
                var popup = new PopUp(TypePopUp.danger, ex.Message, _login);
                popup.ShowEx();
                return false;
            }
        }

        /// <summary>
        /// Shows a modal popup if either field is empty. Otherwise it sets the wait cursor and
        /// calls tryLogin with the lowercased username. On success it updates the login buffer,
        /// shows MainDashboard, closes the login window and starts the listener. Any exception is
        /// only logged.
        /// </summary>
        private void OnLogin(object sender, OnLoginEventArgs e)
        {
            try
            {
                if (_login.Username.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.danger, Labels.UsernameMissing).ShowDialog();
                }
                else if (_login.Password.Password.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.danger, Labels.PasswordMissing).ShowDialog();
                }
                else
                {
                    GlobalStaticMethods.MouseStateWait();
                    // Lowercased here, so UpdateBuffer also gets the lowercase name.
                    var user = _login.Username.Text.ToLower();
                    var psw = _login.Password.Password;

                    if (tryLogin(user, psw))
                    {
                        _login.UpdateBuffer(user);
                        var mw = new MainDashboard();
                        mw.Show();
                        _login.Close();
                        GlobalStaticMethods.MouseStateArrow();
                        // The HTTP listener starts only after a successful login.
                        startListner();
                    }
                    else
                    {
                        new PopUp(TypePopUp.warning, Labels.UsernameOrPasswordNotCorrect, null, TextBlockDictionary.TextBlockLarge).ShowEx();
                    }
                    // The arrow cursor is restored on both the success and failure paths.
                    GlobalStaticMethods.MouseStateArrow();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void startListner()
        {
            try
            {
                int port = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.ListenHttpPort);
                var listner = new SymeLor.Listners.ListnerHttp(new[] { $"http://localhost:{port}/" });
                listner.Start();
                GlobalPropertyCash.Instance().ListnerHttp = listner;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
