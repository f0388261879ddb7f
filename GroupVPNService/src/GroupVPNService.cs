/*
 * Runs as a Windows service. On start it resets a named TAP adapter to DHCP, then launches the
 * executable named under HKLM\SOFTWARE\GroupVPN with the first config file it finds. The launch
 * runs on a background task. A continuation logs any fault and is kept in _startTask, and OnStop
 * waits on that task before killing the child held in _ovpnProcess. Errors on every path are
 * logged or swallowed, so the service callbacks return normally.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace GroupVPNService
{
    public class GroupVPNService : ServiceBase
    {
        /// OpenVPNプロセス
        Process _ovpnProcess = null;

        /// 起動タスク
        Task _startTask = null;

        /// 本体実行ファイルパス
        public static string EXE_PATH;

        private IContainer components = null;

        public GroupVPNService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns once the launch task is queued, unless isDebug is set; then it blocks until the
        /// launch and its logging continuation finish. The outer catch covers only the scheduling.
        /// </summary>
        public void StartOpenVPN(bool isDebug = false)
        {
            try
            {
                Task task = Task.Factory.StartNew(() =>
                {

                    string exe_path = "";
                    string config_dir = "";
                    string config_ext = "";
                    string log_dir = "";

                    //レジストリから値を取得する 64bit
                    RegistryKey regKey64 = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry64);
                    //32bit
                    RegistryKey regKey32 = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32);
                    // The 32-bit registry view is tried first, and the 64-bit view only if that
                    // key is missing; if neither exists, the four settings keep their initial
                    // values.
                    regKey32 = regKey32.OpenSubKey("SOFTWARE\\GroupVPN");
                    if (regKey32 == null)
                        regKey32 = regKey64.OpenSubKey("SOFTWARE\\GroupVPN");
                    if (regKey32 != null)
                    {
                        exe_path = (string)regKey32.GetValue("exe_path");
                        config_dir = (string)regKey32.GetValue("config_dir");
                        config_ext = (string)regKey32.GetValue("config_ext");
                        log_dir = (string)regKey32.GetValue("log_dir");
                        regKey32.Dispose();
                    }

                    DirectoryInfo di = new DirectoryInfo(config_dir);
                    // The pattern adds the dot, so a config_ext of ovpn gives *.ovpn; if nothing
                    // matches, fis[0] throws and the task faults.
                    FileInfo[] fis = di.GetFiles("*." + config_ext);

                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.UseShellExecute = false;
                    psi.FileName = exe_path;
                    // Only the first match is used; for D:\cfg\a.ovpn and log_dir D:\log the
                    // arguments are --config "D:\cfg\a.ovpn" --log "D:\log\openvpn.log".
                    psi.Arguments = "--config \"" + fis[0].FullName + "\" --log \"" + log_dir + "\\openvpn.log\"";
                    psi.Verb = "runas";

                    // WorkingDirectory is left empty, so the child inherits this process's current
                    // directory; changing it first lets relative paths in the config resolve
                    // against config_dir, process-wide.
                    try
                    {
                        //OpenVPNを実行するカレント作業フォルダのパスをコンフィグファイルパスに変更する
                        Directory.SetCurrentDirectory(config_dir);
                        //プロセス起動        
                        _ovpnProcess = Process.Start(psi);
                    }
                    catch (Exception e)
                    {
                        // Launch errors caught here do not fault the task, so this call logs them
                        // instead of the continuation.
                        EventLog.WriteEntry(e.Message, EventLogEntryType.Error);
                    }
                    return;
                });
                // A failure before the launch, such as missing settings or no config file, also
                // goes to the service's event log. Stop waits for this before it ends the client.
                _startTask = task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        EventLog.WriteEntry(t.Exception.InnerException.Message, EventLogEntryType.Error);
                });

                if (isDebug)
                    _startTask.Wait();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnStart(string[] args)
        {

            ResetInterface();

            string mode = "OpenVPN";
            // A start parameter replaces the default mode; any value but the exact, case-sensitive
            // OpenVPN starts nothing after the reset.
            if (args.Length != 0)
            {
                mode = args[0];
            }

            if (mode == "OpenVPN")
            {
                StartOpenVPN();
            }
        }

        protected override void OnStop()
        {
            try
            {
                // Waiting ensures the launch has finished setting _ovpnProcess; if no process was
                // started, Kill throws and the empty catch ends the stop.
                _startTask?.Wait();
                _ovpnProcess.Kill();
                _ovpnProcess.Dispose();
                _ovpnProcess = null;
            }
            catch (Exception)
            {

            }
        }

        /// OpenVPNインターフェイス設定の初期化
        protected void ResetInterface()
        {
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapter"))
                {
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        // Only Ethernet 802.3 adapters (AdapterTypeId 0) are considered. Each
                        // object is disposed once it has been looked at.
                        if (mo["AdapterTypeId"] == null || mo["AdapterTypeId"].ToString() != "0")
                        {
                            mo.Dispose();
                            continue;
                        }
                        // A matching adapter without a ProductName makes ToString throw, ending
                        // the whole scan through the outer catch.
                        if ("TAP-SekaiVPN Adapter V9" == mo["ProductName"].ToString())
                        {
                            // For index 12 the commands are interface ip set address 12
                            // source=dhcp and the same for dns; netsh is not waited on, and
                            // Dispose releases only the handles.
                            var idx = mo["InterfaceIndex"].ToString();
                            Process.Start("netsh", "interface ip set address " + idx + " source=dhcp")?.Dispose();
                            Process.Start("netsh", "interface ip set dns " + idx + " source=dhcp")?.Dispose();
                            mo.Dispose();
                            break;
                        }
                        mo.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This name must equal Program.SERVICENAME, which the installer registers.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "GroupVPNService";
        }
    }
}
