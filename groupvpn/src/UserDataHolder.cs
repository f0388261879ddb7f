using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace groupvpn
{
    /// <summary>
    /// The settings the windows read and write. Each field is kept as a registry value of the
    /// same name under HKEY_CURRENT_USER\ + Constants.SETTINGS_REGKEY.
    /// </summary>
    public class UserDataHolder
    {
        /// <summary>
        /// The protocol choices of the settings window: a RAS VPN strategy, or -1 for OpenVPN.
        /// The first one is the setting on a first run.
        /// </summary>
        public static readonly KeyValuePair<int, string>[] VPNSTRATEGIES =
        {
            new KeyValuePair<int, string>(5, "SSTP"),
            new KeyValuePair<int, string>(7, "IKEv2"),
            new KeyValuePair<int, string>(3, "L2TP/IPsec"),
            new KeyValuePair<int, string>(-1, "OpenVPN"),
        };

        public static UserDataHolder Data = new UserDataHolder();

        /// <summary>
        /// True while the VPN is connected.
        /// </summary>
        public static bool IsConnection = false;

        public string HOSTNAME = "";
        public string RADUSER = "";
        /// <summary>
        /// Encrypted with Util.pwdenc.
        /// </summary>
        public string RADPASS = "";
        public int SAVEINFO = 0;
        public int VPNSTRATEGY = VPNSTRATEGIES[0].Key;
        public string VPNSTRATEGYNAME = VPNSTRATEGIES[0].Value;
        public int AUTOSTART = 0;
        public int ISLASTSUCCESS = 0;
        public int LASTACCESSVPN = 0;
        public string SSHOST = "";
        public int LOGIN = 0;

        /// <summary>
        /// Reads the saved values into Data, creating the key on a first run. A value that is not
        /// saved keeps its default.
        /// </summary>
        public static void Load()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.SETTINGS_REGKEY))
            {
                foreach (FieldInfo field in typeof(UserDataHolder).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = key.GetValue(field.Name);
                    if (value != null)
                    {
                        field.SetValue(Data, Convert.ChangeType(value, field.FieldType));
                    }
                }
            }
        }

        public static void Save()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.SETTINGS_REGKEY))
            {
                foreach (FieldInfo field in typeof(UserDataHolder).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    key.SetValue(field.Name, field.GetValue(Data));
                }
            }
        }
    }
}
