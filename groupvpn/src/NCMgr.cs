using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SBCommon;

namespace groupvpn
{
    /// <summary>
    /// Opens and closes the VPN link: a Windows dial-up VPN through RAS, or the OpenVPN client that
    /// GroupVPNService runs, through its management interface. Each start is handed two events: the
    /// connect event is set once the link is up, the close event when it ends or fails.
    /// </summary>
    public static class NCMgr
    {
        /// <summary>
        /// The phone-book entry that is dialled; MainWindow deletes it on load.
        /// </summary>
        private const string ENTRY_NAME = "groupvpn";

        /// <summary>
        /// The port of the OpenVPN management interface, as server/vpnserver_global.ovpn opens it.
        /// </summary>
        public const int MANAGEMENT_PORT = 7505;

        private static IntPtr _hRasConn = IntPtr.Zero;
        private static uint _rasErrorCode = 0;
        private static bool _rasCancel = false;

        private static readonly object _ovpnLock = new object();
        private static TcpClient _ovpnClient = null;
        private static StreamWriter _ovpnWriter = null;
        private static bool _ovpnStopping = false;
        private static string _ovpnErrMsg = "";

        /// <summary>
        /// Writes the phone-book entry as a VPN entry to host with the given VPN strategy and dials
        /// it on a worker thread. On failure the RAS error code is kept and closeEvent is set.
        /// </summary>
        public static void StartConnection(string host, string user, string password, int strategy, IntPtr connectEvent, IntPtr closeEvent)
        {
            _rasErrorCode = 0;
            _rasCancel = false;
            new Thread(() =>
            {
                var entry = new Rasapi32Utils.RASENTRY
                {
                    dwSize = Marshal.SizeOf(typeof(Rasapi32Utils.RASENTRY)),
                    dwfOptions = Rasapi32Utils.RASEO_RemoteDefaultGateway | Rasapi32Utils.RASEO_RequireDataEncryption | Rasapi32Utils.RASEO_RequireMsCHAP2,
                    szLocalPhoneNumber = host,
                    dwfNetProtocols = Rasapi32Utils.RASNP_Ip,
                    dwFramingProtocol = Rasapi32Utils.RASFP_Ppp,
                    szDeviceType = Rasapi32Utils.RASDT_Vpn,
                    dwType = Rasapi32Utils.RASET_Vpn,
                    dwEncryptionType = Rasapi32Utils.ET_Require,
                    dwVpnStrategy = strategy,
                };
                uint result = Rasapi32Utils.RasSetEntryProperties(null, ENTRY_NAME, ref entry, entry.dwSize, IntPtr.Zero, 0);
                if (result == 0)
                {
                    var dialParams = new Rasapi32Utils.RASDIALPARAMS
                    {
                        dwSize = Marshal.SizeOf(typeof(Rasapi32Utils.RASDIALPARAMS)),
                        szEntryName = ENTRY_NAME,
                        szUserName = user,
                        szPassword = password,
                    };
                    IntPtr hRasConn = IntPtr.Zero;
                    result = Rasapi32Utils.RasDial(IntPtr.Zero, null, ref dialParams, 0, IntPtr.Zero, ref hRasConn);
                    if (result == 0 && !_rasCancel)
                    {
                        result = Rasapi32Utils.RasConnectionNotification(hRasConn, closeEvent, Rasapi32Utils.RASCN_Disconnection);
                    }
                    if (result == 0 && !_rasCancel)
                    {
                        _hRasConn = hRasConn;
                        Win32API.SetEvent(connectEvent);
                        return;
                    }
                    if (hRasConn != IntPtr.Zero)
                    {
                        Rasapi32Utils.RasHangUp(hRasConn);
                    }
                }
                _rasErrorCode = result;
                Win32API.SetEvent(closeEvent);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 1 while the RAS connection is connected, else 0.
        /// </summary>
        public static int GetRASConnStatus()
        {
            var status = new Rasapi32Utils.RASCONNSTATUS { dwSize = Marshal.SizeOf(typeof(Rasapi32Utils.RASCONNSTATUS)) };
            if (_hRasConn != IntPtr.Zero
                && Rasapi32Utils.RasGetConnectStatus(_hRasConn, ref status) == 0
                && status.rasconnstate == Rasapi32Utils.RASCS_Connected)
            {
                return 1;
            }
            return 0;
        }

        public static uint GetRASErrorCode()
        {
            return _rasErrorCode;
        }

        /// <summary>
        /// Hangs up the RAS connection; a dial still under way is hung up when it ends.
        /// </summary>
        public static void StopConnection()
        {
            _rasCancel = true;
            if (_hRasConn != IntPtr.Zero)
            {
                Rasapi32Utils.RasHangUp(_hRasConn);
                _hRasConn = IntPtr.Zero;
            }
        }

        /// <summary>
        /// On a worker thread, releases the OpenVPN client from its hold and answers its user and
        /// password request. connectEvent is set when the client reports it is connected, and
        /// closeEvent when the link ends or the client can't be reached; the client's error text is
        /// kept for GetOVPNErrMsg. The host is the one written into the client's config.
        /// </summary>
        public static void StartOVPNConnection(string host, string user, string password, IntPtr connectEvent, IntPtr closeEvent)
        {
            _ovpnErrMsg = "";
            _ovpnStopping = false;
            new Thread(() =>
            {
                string error;
                try
                {
                    TcpClient client = ConnectManagement();
                    lock (_ovpnLock)
                    {
                        _ovpnClient = client;
                        _ovpnWriter = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                    }
                    error = ReadManagement(new StreamReader(client.GetStream()), user, password, connectEvent);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                CloseManagement();
                if (!_ovpnStopping)
                {
                    _ovpnErrMsg = error;
                    SystemLog.WriteLine("OpenVPN: " + error);
                }
                Win32API.SetEvent(closeEvent);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Copies the client's error text, at most size - 1 characters; "" when there is none.
        /// </summary>
        public static void GetOVPNErrMsg(StringBuilder sb, int size)
        {
            string message = _ovpnErrMsg;
            sb.Append(message, 0, Math.Min(message.Length, size - 1));
        }

        /// <summary>
        /// Ends the OpenVPN link and leaves the client holding for the next connect.
        /// </summary>
        public static void StopOVPNConnection()
        {
            _ovpnStopping = true;
            CloseManagement();
        }

        /// <summary>
        /// The client opens its management interface shortly after the service starts it, so a
        /// refused connection is tried again for a few seconds.
        /// </summary>
        private static TcpClient ConnectManagement()
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", MANAGEMENT_PORT);
                }
                catch (SocketException) when (attempt < 10)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Reads the management interface's messages until the link ends, and returns why.
        /// </summary>
        private static string ReadManagement(StreamReader reader, string user, string password, IntPtr connectEvent)
        {
            SendManagement("state on", "hold release");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith(">PASSWORD:Need 'Auth'"))
                {
                    SendManagement("username \"Auth\" " + Quote(user), "password \"Auth\" " + Quote(password));
                }
                else if (line.StartsWith(">PASSWORD:Verification Failed") || line.StartsWith(">FATAL:"))
                {
                    return line.Substring(1);
                }
                else if (line.StartsWith(">STATE:"))
                {
                    string state = line.Split(',')[1];
                    if (state == "CONNECTED")
                    {
                        Win32API.SetEvent(connectEvent);
                    }
                    else if (state == "RECONNECTING" || state == "EXITING")
                    {
                        return line.Substring(1);
                    }
                }
            }
            return "The management interface closed.";
        }

        private static void SendManagement(params string[] commands)
        {
            lock (_ovpnLock)
            {
                foreach (string command in commands)
                {
                    _ovpnWriter.WriteLine(command);
                }
            }
        }

        /// <summary>
        /// Puts the client back on hold, restarts it so that the link ends, and disconnects from
        /// the management interface; nothing when not connected to it.
        /// </summary>
        private static void CloseManagement()
        {
            lock (_ovpnLock)
            {
                if (_ovpnClient == null)
                {
                    return;
                }
                try
                {
                    SendManagement("hold on", "signal SIGHUP");
                }
                catch (IOException)
                {
                    // The client has gone; there is nothing to hold.
                }
                _ovpnClient.Close();
                _ovpnClient = null;
                _ovpnWriter = null;
            }
        }

        /// <summary>
        /// Quotes a value for the management interface, escaping backslashes and double quotes.
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
