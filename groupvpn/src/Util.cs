using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using SBCommon;

namespace groupvpn
{
    public static class Util
    {
        /// <summary>
        /// Encrypts the password for the current user, as Base64 text. "" stays "".
        /// </summary>
        public static string pwdenc(string password)
        {
            if (password.Length == 0)
            {
                return "";
            }
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        public static string pwddec(string encrypted)
        {
            if (encrypted.Length == 0)
            {
                return "";
            }
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// The OpenVPN config that ConnectionWindow writes for the signed-in host.
        /// </summary>
        private static string OVPNFilePath
        {
            get { return Path.Combine(Config.AppSettingsPath, "server", UserDataHolder.Data.HOSTNAME + "_vpnserver_global.ovpn"); }
        }

        /// <summary>
        /// GroupVPNService's settings key, looked up as the service does: the 32-bit registry view
        /// first, then the 64-bit one. Null when neither holds it.
        /// </summary>
        private static RegistryKey ServiceKey()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\GroupVPN")
                ?? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\GroupVPN");
        }

        /// <summary>
        /// True when the service's config folder holds this host's config with the same content
        /// and the OpenVPN management interface answers.
        /// </summary>
        public static bool CheckOVPNConfig()
        {
            using (RegistryKey key = ServiceKey())
            {
                if (key == null)
                {
                    return false;
                }
                string installed = Path.Combine((string)key.GetValue("config_dir"), Path.GetFileName(OVPNFilePath));
                if (!File.Exists(installed) || File.ReadAllText(installed) != File.ReadAllText(OVPNFilePath))
                {
                    return false;
                }
            }
            try
            {
                using (new TcpClient("127.0.0.1", NCMgr.MANAGEMENT_PORT))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one elevated command that makes this host's config the only one in the service's
        /// config folder and restarts the service, and waits for it. A refused elevation is logged.
        /// </summary>
        public static void CreateProcessAsUAC()
        {
            try
            {
                string configDir, configExt;
                using (RegistryKey key = ServiceKey())
                {
                    configDir = (string)key.GetValue("config_dir");
                    configExt = (string)key.GetValue("config_ext");
                }
                var psi = new ProcessStartInfo("cmd.exe",
                    "/c del /q \"" + Path.Combine(configDir, "*." + configExt) + "\" & copy /y \"" + OVPNFilePath + "\" \"" + configDir + "\""
                    + " & net stop GroupVPNService & net start GroupVPNService")
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using (Process process = Process.Start(psi))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                SystemLog.WriteLine(e);
            }
        }
    }
}
