/*
 * NCMgr writes a RASENTRY with RasSetEntryProperties, dials that entry with RasDial and
 * RASDIALPARAMS, ties its close event to the connection with RasConnectionNotification, polls
 * RASCONNSTATUS through RasGetConnectStatus and ends the link with RasHangUp. Each structure is
 * passed by reference, and its dwSize must first be set to Marshal.SizeOf of the struct so the
 * native side can tell which layout it received. Fields that NCMgr does not set stay zero or null,
 * which marshal as zeroed numbers and empty strings.
 */
using System;
using System.Runtime.InteropServices;

namespace groupvpn
{
    /// <summary>
    /// The rasapi32 calls and structures that the Windows dial-up VPN connection uses, in their
    /// Unicode forms. Each call returns 0 on success, or a RAS error code.
    /// </summary>
    public static class Rasapi32Utils
    {
        /// <summary>
        /// Lengths in characters without the terminating null; the string fields below add 1 for
        /// it, so szLocalPhoneNumber takes up to 128 characters in a 129-character buffer.
        /// </summary>
        public const int RAS_MaxEntryName = 256;
        public const int RAS_MaxPhoneNumber = 128;
        public const int RAS_MaxDeviceType = 16;
        public const int RAS_MaxDeviceName = 128;
        public const int MAX_PATH = 260;

        /// <summary>
        /// Option bits that NCMgr ORs into dwfOptions: send all traffic through the VPN, require
        /// data encryption and require MS-CHAP v2.
        /// </summary>
        public const uint RASEO_RemoteDefaultGateway = 0x00000010;
        public const uint RASEO_RequireDataEncryption = 0x00001000;
        public const uint RASEO_RequireMsCHAP2 = 0x20000000;
        public const uint RASNP_Ip = 0x00000004;
        public const uint RASFP_Ppp = 0x00000001;
        public const uint RASET_Vpn = 2;
        public const uint ET_Require = 1;
        public const string RASDT_Vpn = "vpn";
        /// <summary>
        /// Passed to RasConnectionNotification so that the event is signalled when the connection
        /// ends; RASCS_Connected is the rasconnstate value that GetRASConnStatus treats as
        /// connected.
        /// </summary>
        public const uint RASCN_Disconnection = 0x00000002;
        public const int RASCS_Connected = 0x2000;

        [StructLayout(LayoutKind.Sequential)]
        public struct RASIPADDR
        {
            /// <summary>
            /// One byte for each dotted part of an IPv4 address, in written order.
            /// </summary>
            public byte a, b, c, d;
        }

        /// <summary>
        /// The 16 bytes of an IPv6 address.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RASIPV6ADDR
        {
            /// <summary>
            /// Only the 16-byte size matters to the layout here; NCMgr leaves these addresses zero.
            /// </summary>
            public int a, b, c, d;
        }

        /// <summary>
        /// A phone-book entry, in the layout of Windows 7 and later.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RASENTRY
        {
            /// <summary>
            /// Field order and sizes must match the native struct exactly; moving, adding or
            /// dropping a field shifts every later one and changes the size that NCMgr passes, and
            /// a size the API does not know makes the call fail.
            /// </summary>
            public int dwSize;
            public uint dwfOptions;
            public int dwCountryID;
            public int dwCountryCode;
            /// <summary>
            /// ByValTStr with CharSet.Unicode makes each such field an inline array of SizeConst
            /// UTF-16 characters, the null included; a longer string is cut to fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string szAreaCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szLocalPhoneNumber;
            public int dwAlternateOffset;
            public RASIPADDR ipaddr;
            public RASIPADDR ipaddrDns;
            public RASIPADDR ipaddrDnsAlt;
            public RASIPADDR ipaddrWins;
            public RASIPADDR ipaddrWinsAlt;
            public int dwFrameSize;
            public uint dwfNetProtocols;
            public uint dwFramingProtocol;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szScript;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szAutodialDll;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szAutodialFunc;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string szX25PadType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
            public string szX25Address;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
            public string szX25Facilities;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
            public string szX25UserData;
            public int dwChannels;
            public int dwReserved1;
            public int dwReserved2;
            public int dwSubEntries;
            public int dwDialMode;
            public int dwDialExtraPercent;
            public int dwDialExtraSampleSeconds;
            public int dwHangUpExtraPercent;
            public int dwHangUpExtraSampleSeconds;
            public int dwIdleDisconnectSeconds;
            public uint dwType;
            public uint dwEncryptionType;
            public int dwCustomAuthKey;
            public Guid guidId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szCustomDialDll;
            /// <summary>
            /// Takes the strategy from the settings, as NCMgr.StartConnection passes it in.
            /// </summary>
            public int dwVpnStrategy;
            public uint dwfOptions2;
            public uint dwfOptions3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDnsSuffix;
            public int dwTcpWindowSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szPrerequisitePbk;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szPrerequisiteEntry;
            public int dwRedialCount;
            public int dwRedialPause;
            public RASIPV6ADDR ipv6addrDns;
            public RASIPV6ADDR ipv6addrDnsAlt;
            public int dwIPv4InterfaceMetric;
            public int dwIPv6InterfaceMetric;
            public RASIPV6ADDR ipv6addr;
            public int dwIPv6PrefixLength;
            public int dwNetworkOutageTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
            public string szIDi;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
            public string szIDr;
            /// <summary>
            /// A C# bool in a marshalled struct becomes a 4-byte Win32 BOOL, which matches the
            /// native field size.
            /// </summary>
            public bool fIsImsConfig;
            public int IdiType;
            public int IdrType;
            public bool fDisableIKEv2Fragmentation;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RASDIALPARAMS
        {
            public int dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szEntryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szPhoneNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szCallbackNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
            public string szUserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
            public string szPassword;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szDomain;
            public int dwSubEntry;
            /// <summary>
            /// Pointer-sized, so the size of this struct, and thus dwSize, differs between 32-bit
            /// and 64-bit processes.
            /// </summary>
            public IntPtr dwCallbackId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RASCONNSTATUS
        {
            public int dwSize;
            /// <summary>
            /// Compared with RASCS_Connected; dwError holds the RAS error of a failed connection.
            /// </summary>
            public int rasconnstate;
            public int dwError;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szPhoneNumber;
        }

        /// <summary>
        /// A null phone book means the user's default one, as in the calls below.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasDeleteEntry(string lpszPhonebook, string lpszEntry);

        /// <summary>
        /// Creates the entry or replaces its properties; no device data is passed, hence
        /// IntPtr.Zero and 0.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasSetEntryProperties(string lpszPhonebook, string lpszEntry, ref RASENTRY lpRasEntry, int dwEntryInfoSize, IntPtr lpbDeviceInfo, int dwDeviceInfoSize);

        /// <summary>
        /// With notifier type 0 and a null notifier the call blocks until the dial ends; lphRasConn
        /// must be IntPtr.Zero on entry, and a handle returned alongside an error still has to be
        /// hung up.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasDial(IntPtr lpRasDialExtensions, string lpszPhonebook, ref RASDIALPARAMS lpRasDialParams, uint dwNotifierType, IntPtr lpvNotifier, ref IntPtr lphRasConn);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasConnectionNotification(IntPtr hrasconn, IntPtr hEvent, uint dwFlags);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetConnectStatus(IntPtr hrasconn, ref RASCONNSTATUS lprasconnstatus);

        /// <summary>
        /// Ends the connection of that handle, after which the handle is no longer valid.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasHangUp(IntPtr hrasconn);
    }
}
