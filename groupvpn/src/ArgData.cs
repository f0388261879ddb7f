/*
 * Declares a serializable struct with sequential layout and ANSI strings, each marshalled inline
 * as a fixed-size buffer of 50 to 512 characters; a longer string is truncated, and the last
 * character is kept for the terminating null.
 */
using System;
using System.Runtime.InteropServices;

namespace groupvpn
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ArgData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string appName;
        
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string forwarding;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sshServer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sshPort;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string configFile;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string privateKeyFile;
    }
}
