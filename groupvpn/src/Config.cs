using System;

namespace groupvpn
{
    public static class Config
    {
        /// <summary>
        /// The app's folder, ending in a separator; server/vpnserver_global.ovpn ships there.
        /// </summary>
        public static string AppSettingsPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
