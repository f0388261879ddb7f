/*
 * Runs a WPF connection window that starts and stops a VPN session and mirrors its state in the
 * UI. A click on the connection button starts a background task that shows the connecting state,
 * builds fresh event handles in StartRASEvent and passes them to NCMgr through StartConnection. A
 * positive strategy uses NCMgr.StartConnection and -1 uses the ovpn path. One waiter task blocks
 * on the connect event, then shows the connected look, starts an elapsed-time timer and fetches
 * the public address. A second waiter blocks on the close event, cancels the first through the
 * shared CancellationTokenSource, reports errors and resets the UI. The file also covers window
 * dragging, update and notice banners, menus and shutdown, and declares Constants with the server
 * names, registry path and wait-timeout code.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Microsoft.Win32;
using groupvpn;
using System.Windows.Threading;
using SBCommon;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace groupvpn
{
    public partial class ConnectionWindow : Window
    {
        /// <summary>
        /// Set back to 0 by doConnection once it reaches 4.
        /// </summary>
        int _VPNSTRATEGIES_INDEX = 0;
        /// <summary>
        /// Strategy captured at the start of each attempt. StopConnection and both waiter tasks
        /// read this copy, so changing the setting mid-session does not change which stop routine
        /// runs.
        /// </summary>
        int _CURRENT_VPNSTRATEGY = 0;
        /// <summary>
        /// Stopped and disposed only in ConnectionButton_Click; when it is null there is nothing to
        /// stop.
        /// </summary>
        Timer _AutoConnectionTimer = null;

        /// <summary>
        /// Button state: 0 idle, 1 connecting, 2 connected. It is written only inside
        /// ChangeConnButtonImg, on the UI thread, and ConnectionButton_Click switches on it to
        /// decide between connecting and disconnecting.
        /// </summary>
        int _statConnect = 0;

        /// <summary>
        /// Cursor position inside the window where the current header drag was first seen; the pair
        /// 0,0 means it has not been captured yet.
        /// </summary>
        double _preX = 0;
        double _preY = 0;
        /// <summary>
        /// True from a header mouse-down until a move arrives with the left button released.
        /// </summary>
        bool _InMove = false;

        /// <summary>
        /// If set, it is cancelled whenever ChangeConnButtonImg switches to state 0 or 2.
        /// </summary>
        System.Threading.CancellationTokenSource _textUpdateTokenSource = null;

        /// <summary>
        /// Ticks once a second while connected and adds to _elapsedts. The connect waiter creates
        /// it once and reuses it across sessions; it is only paused with Change(Infinite, Infinite)
        /// and never disposed here.
        /// </summary>
        System.Threading.Timer _timer = null;
        TimeSpan _elapsedts = new TimeSpan(0, 0, 0, 0);

        /// <summary>
        /// Shared by the two waiter tasks. The connect waiter creates it and checks it between
        /// steps, the close waiter cancels it, and the connect waiter's finally disposes it and
        /// sets it back to null.
        /// </summary>
        System.Threading.CancellationTokenSource _tokenSource = null;

        string _openconnect_err_msg = "";

        private System.Diagnostics.Process _ovpnProcess;

        private bool _userCancel = false;

        private System.Windows.Controls.Image _connectionButtonImg = null;

        /// <summary>
        /// Runs the start sequence off the UI thread: show state 1, replace the event handles,
        /// re-enable the button, pause 500 ms, read the selected strategy, then connect.
        /// StartRASEvent must come before StartConnection, because the handles it creates are the
        /// ones NCMgr receives.
        /// </summary>
        protected void doConnection()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                ChangeConnButtonImg(1);

                StartRASEvent();

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The click handler disabled the button. Enabling it again here lets a second
                    // click during state 1 cancel the attempt through the disconnect branch.
                    ConnectionButton.IsEnabled = true;
                }));
                Thread.Sleep(500);
                _CURRENT_VPNSTRATEGY = UserDataHolder.Data.VPNSTRATEGY;
                Console.WriteLine("StartCOnnection : " + _CURRENT_VPNSTRATEGY.ToString());
                if (_VPNSTRATEGIES_INDEX >= 4)
                {
                    _VPNSTRATEGIES_INDEX = 0;
                }
                this.StartConnection(_CURRENT_VPNSTRATEGY);
            });
        }


        /// <summary>
        /// These handles are replaced by StartRASEvent before every connection attempt. The
        /// initial unnamed events exist only so the fields are not zero beforehand.
        /// </summary>
        private IntPtr _hRASConnectEvent = Win32API.CreateEvent(IntPtr.Zero, false, false, null);
        private IntPtr _hRASCloseEvent = Win32API.CreateEvent(IntPtr.Zero, false, false, null);
        private IntPtr _hAutoConnectEvent = Win32API.CreateEvent(IntPtr.Zero, false, false, null);

        public ConnectionWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Shows the strategy name and starts with the update row collapsed. A background task
        /// loads update data and, after a one-second pause, grows the row and the window by 30
        /// pixels if an update is needed, and the window by another 50 pixels if there is a notice
        /// message.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            IsAutoText.Text = UserDataHolder.Data.VPNSTRATEGYNAME;
            ProgressPanel.Visibility = Visibility.Hidden;

            if (UserDataHolder.Data.AUTOSTART == 1)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // BeginInvoke queues the synthetic click, so it runs after this handler
                    // returns. Autostart then takes exactly the same path as a user click.
                    this.ConnectionButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent, this.ConnectionButton));
                }));
            }

            MainGrid.RowDefinitions[2].Height = new System.Windows.GridLength(0);

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                UpdateUri.LoadData();
                Thread.Sleep(1000);
                if (UpdateUri.IsNeedUpdate)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MainGrid.RowDefinitions[2].Height = new System.Windows.GridLength(30);
                        // ToString(3) keeps three version fields, for example 2.1.0, and the text
                        // asks the user to update to that version.
                        updateLinkText.Text = "v" + UpdateUri.version.ToString(3) + "にアップデートしてください";
                        this.Height += 30;
                    }));
                }
                if (UpdateUri.message.Length > 0)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        messageText.Text = "お知らせ:" + UpdateUri.message;
                        this.Height += 50;
                    }));
                }

            });
        }
        private void minimizelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void HeaderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _preX = 0;
            _preY = 0;
            _InMove = true;
        }

        /// <summary>
        /// Moves the window by the cursor's offset from the point where the drag was first seen.
        /// For example, grabbed at X=100 and now at X=130, Left grows by 30. Because the window
        /// moves with the cursor, the next relative position is back near 100, so offsets do not
        /// pile up.
        /// </summary>
        private void HeaderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_InMove == false)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Released)
            {
                _InMove = false;
                _preX = 0;
                _preY = 0;
                return;
            }

            // The 0,0 sentinel is reset by HeaderPanel_MouseDown, so the grab point is recaptured
            // on the first move of each drag.
            if (_preX == 0 && _preY == 0)
            {
                _preX = e.GetPosition(this).X;
                _preY = e.GetPosition(this).Y;
            }
            double nowLeft = this.Left + (e.GetPosition(this).X - _preX);
            double nowTop = this.Top + (e.GetPosition(this).Y - _preY);
            this.Left = nowLeft;
            this.Top = nowTop;
        }

        private void SettingsPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SettingsPanel.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Uses Invoke rather than BeginInvoke, so background callers continue only after
        /// _statConnect and the UI show the new state. State 0 is gray, enables settings, sets the
        /// default tray icon and clears IsConnection. State 1 is orange and disables settings but
        /// leaves the tray icon alone. State 2 is green, sets the connected tray icon and sets
        /// IsConnection.
        /// </summary>
        private void ChangeConnButtonImg(int status)
        {
            this.Dispatcher.Invoke(() =>
            {
                _statConnect = status;
                BitmapImage image = new BitmapImage();

                switch (status)
                {
                    case 0:
                        if (_textUpdateTokenSource != null)
                        {
                            _textUpdateTokenSource.Cancel();
                        }
                        image.BeginInit();
                        image.UriSource = new Uri("pack://application:,,,/ico/connect/connect_button_gray.png");
                        image.EndInit();
                        SettingsPanel.IsEnabled = true;
                        connectionText.Text = "未接続";
                        connectionBar.Background = new SolidColorBrush(Color.FromArgb(255, 187, 187, 187));
                        App.NotifyIcon.changeicon(TaskTrayIcon.TaskAppIcon.DEFAULT);
                        UserDataHolder.IsConnection = false;
                        break;
                    case 1:
                        image.BeginInit();
                        image.UriSource = new Uri("pack://application:,,,/ico/connect/connect_button_orange.png");
                        image.EndInit();
                        SettingsPanel.IsEnabled = false;
                        connectionBar.Background = new SolidColorBrush(Color.FromArgb(255, 255, 155, 0));
                        connectionText.Text = "接続中";
                        break;
                    case 2:
                        if (_textUpdateTokenSource != null)
                        {
                            _textUpdateTokenSource.Cancel();
                        }
                        image.BeginInit();
                        image.UriSource = new Uri("pack://application:,,,/ico/connect/connect_button_green.png");
                        image.EndInit();
                        SettingsPanel.IsEnabled = false;
                        connectionText.Text = "接続中";
                        connectionBar.Background = new SolidColorBrush(Color.FromArgb(255, 118, 197, 0));
                        App.NotifyIcon.changeicon(TaskTrayIcon.TaskAppIcon.CONNECTED);
                        UserDataHolder.IsConnection = true;
                        break;
                }
                // Relies on connectionButton_Initialized having already stored the image control.
                this._connectionButtonImg.Source = image;
            });
        }

        private void ChangeIPAddr(string ipaddr)
        {
            // BeginInvoke queues the update, so background tasks that report the address do not
            // wait for the UI thread.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IPAddrText.Text = ipaddr;
            }));
        }
        private void UpdateTime(string time)
        {
            // Called from the timer callback every second; the update is queued rather than waited
            // on.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                TimeText.Text = time;
            }));
        }
        /// <summary>
        /// Writes a copy of the config with the first matching remote line pointed at the current
        /// HOSTNAME; the source file is never changed. The pattern must match a whole line,
        /// ignoring case: remote, a name in literal brackets, the fixed server suffix and 123. With
        /// HOSTNAME abc, that line becomes remote abc plus the suffix and 123. If no line matches,
        /// nothing is written to newFilePath.
        /// </summary>
        private static void UpdateOVPNFile(string filePath, string newFilePath)
        {
            // 新しいホスト名を取得
            string newHostName = UserDataHolder.Data.HOSTNAME;

            // ファイルを読み込む
            string[] lines = File.ReadAllLines(filePath);

            // 変更フラグ
            bool updated = false;

            // 正規表現パターンを定義
            var pattern = @"^remote\s+\[(.+?)\]\.vpnserver\.example\s+123$";
            var regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // 行ごとに検索して置換
            for (int i = 0; i < lines.Length; i++)
            {
                var match = regex.Match(lines[i]);
                if (match.Success)
                {
                    // 正規表現にマッチした場合、新しいホスト名で置き換える
                    lines[i] = "remote " + newHostName + ".vpnserver.example 123";
                    updated = true;
                    // Only the first match is replaced; later matching lines are copied unchanged.
                    break; // 置き換えが完了したらループを抜ける
                }
            }

            // 変更があった場合のみファイルを書き込む
            if (updated)
            {
                File.WriteAllLines(newFilePath, lines);
                Console.WriteLine("ホスト名を更新しました。");
            }
            else
            {
                Console.WriteLine("対象の行が見つかりませんでした。");
            }
        }

        /// <summary>
        /// The server host defaults to Constants.SERVER_URL, built from HOSTNAME, and a TESTHOST
        /// value in the settings registry key overrides it. The password is passed through
        /// Util.pwddec before it reaches NCMgr.
        /// </summary>
        private void StartConnection(int vpnstrategy)
        {
            UserDataHolder.Data.SSHOST = Constants.SERVER_URL;

            // Open the key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.SETTINGS_REGKEY))
            {
                var value = key.GetValue("TESTHOST");
                if (value != null)
                {
                    UserDataHolder.Data.SSHOST = value.ToString();
                }
            }

            // The strategy number is passed straight to NCMgr. Zero, or a negative value other
            // than -1, starts nothing here.
            if (vpnstrategy > 0)
            {
                NCMgr.StartConnection(UserDataHolder.Data.SSHOST, UserDataHolder.Data.RADUSER, Util.pwddec(UserDataHolder.Data.RADPASS), vpnstrategy, _hRASConnectEvent, _hRASCloseEvent);
            }
            else if (vpnstrategy == (-1))
            {
                // 設定ファイルパス
                string filePath = Config.AppSettingsPath + @"server/vpnserver_global.ovpn";
                // ファイル名を取得
                string directory = Path.GetDirectoryName(filePath);
                string fileName = Path.GetFileName(filePath);

                // 新しいファイル名を作成
                string newFileName = UserDataHolder.Data.HOSTNAME + "_" + fileName;

                // 新しいファイルパスを作成
                string newFilePath = Path.Combine(directory, newFileName);

                UpdateOVPNFile(filePath, newFilePath);

                // When Util.CheckOVPNConfig returns false, Util.CreateProcessAsUAC is called
                // before the connection starts.
                if(Util.CheckOVPNConfig()==false)
                {
                    Util.CreateProcessAsUAC();
                }
                NCMgr.StartOVPNConnection(UserDataHolder.Data.SSHOST, UserDataHolder.Data.RADUSER, Util.pwddec(UserDataHolder.Data.RADPASS), _hRASConnectEvent, _hRASCloseEvent);
            }
        }
        /// <summary>
        /// Picks the stop routine from the strategy captured at connect time, not from the current
        /// setting. Other values stop nothing.
        /// </summary>
        private void StopConnection()
        {
            if (_CURRENT_VPNSTRATEGY > 0)
            {

                NCMgr.StopConnection();
            }
            else if (_CURRENT_VPNSTRATEGY == (-1))
            {
                NCMgr.StopOVPNConnection();
            }
        }
        /// <summary>
        /// State 0 starts a connection and disables the button until doConnection enables it again.
        /// States 1 and 2 disconnect: mark the cancel as the user's, stop any auto-connect timer,
        /// call StopConnection, then set the close event, which wakes the close waiter that resets
        /// the UI.
        /// </summary>
        private void ConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("raise ConnectionButton_Click status: " +this._statConnect.ToString());
            switch (this._statConnect)
            {
                case 0:
                    // Cleared so that the end of the new session is not treated as a user cancel.
                    this._userCancel = false;
                    // 接続していない
                    ConnectionButton.IsEnabled = false;
                    this.doConnection();
                    break;
                case 1:
                case 2:
                    // 切断
                    Console.WriteLine("1");

                    // Read by the close waiter: it switches to state 0 right away and stops error
                    // code 0 from being forced to 926.
                    this._userCancel = true;
                    Console.WriteLine("2");
                    Console.WriteLine("3");
                    // 自動接続タイマー停止
                    if (this._AutoConnectionTimer != null)
                    {
                        Console.WriteLine("4");
                        // Stopping the schedule before Dispose means no further callback is
                        // queued.
                        this._AutoConnectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        this._AutoConnectionTimer.Dispose();
                        this._AutoConnectionTimer = null;
                    }
                    Console.WriteLine("5");
                    this.StopConnection();
                    Console.WriteLine("6");
                    Console.WriteLine("7");
                    Win32API.SetEvent(_hRASCloseEvent);
                    Console.WriteLine("8");
                    break;
                default:
                    return;
            }
        }
        private void connectionButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Closes the previous handles and creates named auto-reset events that start unsignalled,
        /// so each SetEvent releases one wait. Then it starts two tasks. The connect waiter waits
        /// for the connect event for up to the RASCONNECTION_TIMEOUT registry value in
        /// milliseconds. The close waiter waits on the close event with no time limit.
        /// </summary>
        private void StartRASEvent()
        {
            Console.WriteLine("StartRASEvent");
            if (_hRASConnectEvent != IntPtr.Zero)
            {           
                Win32API.CloseHandle(_hRASConnectEvent);
                _hRASConnectEvent = IntPtr.Zero;
            }
            _hRASConnectEvent = Win32API.CreateEvent(IntPtr.Zero, false, false,"_hRASConnectEvent");

            if (_hRASCloseEvent != IntPtr.Zero)
            {
                Win32API.CloseHandle(_hRASCloseEvent);
                _hRASCloseEvent = IntPtr.Zero;
            }
            _hRASCloseEvent = Win32API.CreateEvent(IntPtr.Zero, false, false, "_hRASCloseEvent");


            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // A new source is created only when none exists. The previous run's finally
                    // sets it back to null.
                    if (_tokenSource == null)
                    {
                        _tokenSource = new CancellationTokenSource();
                    }
                    if (_tokenSource != null)
                    {
                        SBCommon.SystemLog.WriteLine("ThrowIfCancellationRequested");
                        // Each of these checks turns a cancel from the close waiter into an
                        // OperationCanceledException, which is handled below by clearing the
                        // address text.
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }
                    Console.WriteLine("RASConnectEvent set");

                    // Open the key.
                    uint waitTime = 60000;
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.SETTINGS_REGKEY))
                    {
                        var value = key.GetValue("RASCONNECTION_TIMEOUT");
                        if (value != null)
                        {
                            try
                            {
                                // For example, a registry value of 30000 gives a 30-second wait. A
                                // value that cannot be converted keeps the 60000 default.
                                waitTime = Convert.ToUInt32(value);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Only WAIT_TIMEOUT is treated as failure. Any other result goes on, including
                    // the wake-up that the close waiter forces by setting this event; the
                    // cancellation check below catches that case.
                    uint rcode = Win32API.WaitForSingleObject(_hRASConnectEvent, waitTime);

                    Win32API.CloseHandle(_hRASConnectEvent);
                    _hRASConnectEvent = IntPtr.Zero;
                    Console.WriteLine("RASConnectEvent recv");
                    if (rcode == Constants.WAIT_TIMEOUT)
                    {
                        Console.WriteLine("RASConnectEvent WAIT TIMEOUT");
                        SBCommon.SystemLog.WriteLine("Connect Event WAIT TIMEOUT");

                        this.StopConnection();
                        return;
                    }
                    if (_tokenSource != null)
                    {
                        SBCommon.SystemLog.WriteLine("ThrowIfCancellationRequested");
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }
                    // Records the attempt as the last success and remembers which strategy it
                    // used.
                    UserDataHolder.Data.ISLASTSUCCESS = 1;
                    UserDataHolder.Data.LASTACCESSVPN = _CURRENT_VPNSTRATEGY;

                    // For strategies above 0, a status other than 1 from NCMgr.GetRASConnStatus
                    // stops the connection instead of showing connected. The ovpn path skips this
                    // check.
                    if (this._CURRENT_VPNSTRATEGY > 0 && NCMgr.GetRASConnStatus() != 1)
                    {
                        this.StopConnection();
                        return;
                    }

                    if (_tokenSource != null)
                    {
                        SBCommon.SystemLog.WriteLine("ThrowIfCancellationRequested");
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }

                    ChangeConnButtonImg(2);

                    if (_tokenSource != null)
                    {
                        SBCommon.SystemLog.WriteLine("ThrowIfCancellationRequested");
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }

                    // The timer is created paused and only once. The elapsed span is then reset
                    // and TimeText briefly shows the current date and time. Change(0, 1000) fires
                    // at once, so the first tick shows 00:00:01.
                    if (this._timer == null)
                    {
                        TimerCallback timerDelegate = new TimerCallback((state) =>
                        {
                            this._elapsedts = this._elapsedts.Add(new TimeSpan(0, 0, 1));
                            UpdateTime(this._elapsedts.ToString());

                        });
                        this._timer = new System.Threading.Timer(timerDelegate, null, Timeout.Infinite, Timeout.Infinite);

                    }
                    this._elapsedts = new TimeSpan(0, 0, 0, 0);
                    UpdateTime(System.DateTime.Now.ToString());
                    this._timer.Change(0, 1000);

                    if (_tokenSource != null)
                    {
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }

                    try
                    {
                        System.Net.HttpWebRequest httpReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Constants.remote_addr_url);
                        System.Net.HttpWebResponse httpRes = (System.Net.HttpWebResponse)httpReq.GetResponse();
                        System.IO.Stream resStream = httpRes.GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(resStream, System.Text.Encoding.GetEncoding("UTF-8"));

                        string res = sr.ReadToEnd();

                        // The response is split on colons, CR and LF, and element 1 is shown. For
                        // example, a body of name:value gives value; a body with no separator
                        // shows nothing.
                        char[] separator = { ':', '\r', '\n' };
                        var strAry = res.Split(separator);
                        if (strAry.Length >= 2)
                        {
                            this.ChangeIPAddr(strAry[1]);
                        }

                        sr.Close();
                        resStream.Close();
                        httpRes.Close();
                    }
                    catch (Exception e)
                    {
                        SBCommon.SystemLog.WriteLine(e);
                        this.StopConnection();
                        return;
                    }

                    if (_tokenSource != null)
                    {
                        SBCommon.SystemLog.WriteLine("ThrowIfCancellationRequested");
                        _tokenSource.Token.ThrowIfCancellationRequested();
                    }
                }
                catch (OperationCanceledException e)
                {
                    SBCommon.SystemLog.WriteLine(SystemLog.LOG_LEVEL.INFO, e);
                    ChangeIPAddr("");
                    return;
                }

                catch (Exception e)
                {
                    SBCommon.SystemLog.WriteLine(e);
                }
                finally
                {
                    if (_tokenSource != null)
                    {
                        _tokenSource.Dispose();
                    }
                    _tokenSource = null;
                }
            });

            // After the close event fires, this task cancels the connect waiter's source. It also
            // sets the connect event if that handle is still open, which releases a connect waiter
            // that is still waiting, before resetting the address, timer and time text.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Console.WriteLine("RASCloseEvent set");

                Win32API.WaitForSingleObject(_hRASCloseEvent, Win32API.INFINITE);

                Win32API.CloseHandle(_hRASCloseEvent);
                _hRASCloseEvent = IntPtr.Zero;
                Console.WriteLine("RASCloseEvent recv");
                if (this._tokenSource != null)
                {
                    this._tokenSource.Cancel();
                }
                if (_hRASConnectEvent != IntPtr.Zero)
                {
                    Win32API.SetEvent(_hRASConnectEvent);
                }

                // A user cancel switches to state 0 at once. Every path also switches to 0 at the
                // end, after any error message.
                if (this._userCancel)
                {
                    ChangeConnButtonImg(0);
                }
                ChangeIPAddr("");

                if (this._timer != null)
                {
                    this._timer.Change(Timeout.Infinite, Timeout.Infinite);

                }
                UpdateTime("00:00:00");

                // For RAS strategies, a close the user did not ask for that reports error code 0
                // is replaced with 926, so the drop is still reported. Any non-zero code shows the
                // fixed failure message.
                if (this._CURRENT_VPNSTRATEGY > 0)
                {
                    uint errcode = NCMgr.GetRASErrorCode();
                    if (this._userCancel == false && errcode == 0)
                    {
                        errcode = 926;
                    }
                    if (errcode > 0)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            MessageBox.Show("VPN接続に失敗しました。プロトコルを変更して再接続してください。", "グループ専用VPN", MessageBoxButton.OK, MessageBoxImage.Information);
                        }));
                    }
                }
                else if (_CURRENT_VPNSTRATEGY == (-1))
                {
                    // NCMgr.GetOVPNErrMsg fills a 1024-character buffer. Any non-empty text shows
                    // the fixed failure message instead of the returned text.
                    int messageSizeWithNul = 1024;
                    var sb = new System.Text.StringBuilder(messageSizeWithNul);
                    NCMgr.GetOVPNErrMsg(sb, messageSizeWithNul);
                    string errmsg = sb.ToString();
                    if (errmsg.Length>0)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            errmsg = "VPN接続に失敗しました。プロトコルを変更して再接続してください。";
                            MessageBox.Show(errmsg, "グループ専用VPN", MessageBoxButton.OK, MessageBoxImage.Information);
                        }));
                    }
                }

                ChangeConnButtonImg(0);
            });
        }

        /// <summary>
        /// The settings dialog is modal; the strategy name is refreshed after it closes, since the
        /// selection may have changed.
        /// </summary>
        private void MenuItem_Click_Settings(object sender, RoutedEventArgs e)
        {
            SettingsWindow sw = new SettingsWindow();
            sw.Owner = this;
            sw.ShowDialog();

            IsAutoText.Text = UserDataHolder.Data.VPNSTRATEGYNAME;

        }
        /// <summary>
        /// Hides this window and brings the main window forward. Setting Topmost true and then
        /// false raises it without leaving it always on top.
        /// </summary>
        public void CloseWindow()
        {
            Visibility = Visibility.Hidden;
            Application.Current.MainWindow.Visibility = Visibility.Visible;
            Application.Current.MainWindow.Topmost = true;
            Application.Current.MainWindow.Topmost = false;
            Application.Current.MainWindow.WindowState = WindowState.Normal;

        }
        /// <summary>
        /// Queues the close path on this window's dispatcher so it runs on the UI thread.
        /// </summary>
        public void TerminateWindow()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // 切断
                closelbl_MouseDown(null, null);
            }));
        }
        /// <summary>
        /// Closes the main window. Only if Application.Current.MainWindow is null afterwards does
        /// it stop the connection and pause the timer.
        /// </summary>
        private void closelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // アプリケーションを終了する
            Application.Current.MainWindow.Close();
            if (Application.Current.MainWindow == null)
            {
                this.StopConnection();
                if (this._timer != null)
                {
                    this._timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }
        private void MenuItem_Click_Close(object sender, RoutedEventArgs e)
        {
            // アプリケーションを終了する
            closelbl_MouseDown(null, null);
        }

        private void MenuItem_Click_Version(object sender, RoutedEventArgs e)
        {
            VersionWindow vw = new VersionWindow();
            vw.Owner = this;
            vw.ShowDialog();

        }

        /// <summary>
        /// Stores the button's image control for ChangeConnButtonImg to update.
        /// </summary>
        private void connectionButton_Initialized(object sender, EventArgs e)
        {
            this._connectionButtonImg = (System.Windows.Controls.Image)sender;
        }

        /// <summary>
        /// Opens the download address only when the user answers Yes.
        /// </summary>
        private void Hyperlink_RequestNavigate_Update(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (MessageBox.Show("グループ専用VPNのアップデートがあります。\r\nダウンロードURLを表示しますか？",
               "グループ専用VPN",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {

                Process.Start(UpdateUri.downloadurl);
            }
        }

        /// <summary>
        /// UseShellExecute hands the address to its default handler. Setting Handled stops the
        /// hyperlink from navigating on its own.
        /// </summary>
        private void Hyperlink_RequestNavigate_Message(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var psi = new ProcessStartInfo
            {
                FileName = UpdateUri.messageurl,
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(psi);
            e.Handled = true;
        }
    }

    /// <summary>
    /// AuthHostURL and SERVER_URL are rebuilt from the current HOSTNAME on every read. For example,
    /// HOSTNAME abc gives abc plus the server suffix.
    /// </summary>
    public static class Constants
    {
        public const string OVPN_FILE_URL = "https://www.vendor.example/support/vpn/groupvpn/vpnserver.global.ovpn";

        public static string AuthHostURL
        {
            get { return "https://" + UserDataHolder.Data.HOSTNAME + ".vpnserver.example:8443/sekai_cm/auth/chrome"; }
        }

        public static string SERVER_URL
        {
            get { return UserDataHolder.Data.HOSTNAME + ".vpnserver.example"; }
        }
        public static string update_url = "https://www.vendor.example/support/vpn/groupvpn/app_update.xml";
        public static string remote_addr_url = "https://www.vendor.example/support/vpn/cgi-bin/remote.cgi";

        public static string SERVER_PORT_URL = "https://www.vendor.example/support/browser/groupvpn.xml";
        /// <summary>
        /// Key under the current user's registry hive. StartConnection reads TESTHOST from it, and
        /// StartRASEvent reads RASCONNECTION_TIMEOUT.
        /// </summary>
        public const string SETTINGS_REGKEY = @"Software\ExampleVendor\Group`VPN\SETTINGS";

        /// <summary>
        /// WaitForSingleObject returns this value when the wait times out; the connect waiter
        /// compares against it.
        /// </summary>
        public const uint WAIT_TIMEOUT = 0x00000102;
    }
}
