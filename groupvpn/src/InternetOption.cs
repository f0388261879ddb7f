/*
 * Declares WinINet interop types: the per-connection option code 75, and a sequential struct laid
 * out like INTERNET_PER_CONN_OPTION_LIST, whose options field points to an unmanaged option array.
 */
using System;
using System.Runtime.InteropServices;

namespace groupvpn
{
    public enum InternetOption : uint
    {
        INTERNET_OPTION_PER_CONNECTION_OPTION = 75,
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct InternetPerConnOptionList
    {
        public int dwSize;
        public IntPtr szConnection;
        public int dwOptionCount;
        public int dwOptionError;
        public IntPtr options;
    }
}
