using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace GroupVPN.Tests
{
    /// <summary>
    /// Points HKLM\SOFTWARE\GroupVPN at a client script that records its process id, working
    /// folder and arguments, one a line, then waits to be ended.
    /// </summary>
    public sealed class ServiceTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "groupvpn service " + Guid.NewGuid().ToString("N"));
        private readonly string _configDir;
        private readonly string _logDir;
        private readonly string _record;
        private readonly string _workingDirectory = Environment.CurrentDirectory;

        private class StartableService : GroupVPNService.GroupVPNService
        {
            public void Start() { OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        public ServiceTests()
        {
            _configDir = Directory.CreateDirectory(Path.Combine(_dir, "config dir")).FullName;
            _logDir = Directory.CreateDirectory(Path.Combine(_dir, "log")).FullName;
            File.WriteAllText(Path.Combine(_configDir, "notes.txt"), "");
            File.WriteAllText(Path.Combine(_configDir, "client.ovpn"), "");
            _record = Path.Combine(_dir, "record");
            string client = Path.Combine(_dir, "client.sh");
            File.WriteAllText(client, "#!/bin/sh\n{ echo $$; pwd; printf '%s\\n' \"$@\"; } > \"" + _record + ".tmp\"\nmv \"" + _record + ".tmp\" \"" + _record + "\"\nexec sleep 60\n");
            Process.Start("chmod", "+x \"" + client + "\"").WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\GroupVPN"))
            {
                key.SetValue("exe_path", client);
                key.SetValue("config_dir", _configDir);
                key.SetValue("config_ext", "ovpn");
                key.SetValue("log_dir", _logDir);
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\GroupVPN", false);
            Environment.CurrentDirectory = _workingDirectory;
            if (File.Exists(_record) && IsRunning(ReadRecord()[0]))
                Process.GetProcessById(int.Parse(ReadRecord()[0])).Kill();
            Directory.Delete(_dir, true);
        }

        private string[] ReadRecord()
        {
            for (int i = 0; i < 100 && !File.Exists(_record); i++)
                Thread.Sleep(100);
            return File.ReadAllLines(_record);
        }

        private static bool IsRunning(string pid)
        {
            try
            {
                return !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
            }
            catch (IOException)
            {
                return false;
            }
        }

        [Fact]
        public void HelpAndAFailedInstallAreHandledAndAnUnknownSwitchFallsThroughToTheService()
        {
            var output = new StringWriter();
            var errors = new StringWriter();
            Console.SetOut(output);
            Console.SetError(errors);

            Assert.True(GroupVPNService.Program.ServiceInstall("--HELP"));
            Assert.Contains("usage: GroupVPNService.exe /i", output.ToString());
            // Mono has no service installer, so /i fails here as it does without administrator rights.
            Assert.True(GroupVPNService.Program.ServiceInstall("/i"));
            Assert.NotEqual("", errors.ToString());
            Assert.False(GroupVPNService.Program.ServiceInstall("/start"));
        }

        [Fact]
        public void DebugLaunchesTheRegisteredClientWithTheFirstConfigAndTheLog()
        {
            Assert.True(GroupVPNService.Program.ServiceInstall("/debug"));

            string[] record = ReadRecord();
            Assert.Equal(_configDir, record[1]);
            Assert.Equal(new[] { "--config", Path.Combine(_configDir, "client.ovpn"), "--log", _logDir + "\\openvpn.log" },
                new ArraySegment<string>(record, 2, record.Length - 2));
        }

        [Fact]
        public void ServiceStartLaunchesTheClientAndStopEndsIt()
        {
            var service = new StartableService();

            service.Start();
            string pid = ReadRecord()[0];
            Assert.True(IsRunning(pid));

            service.Stop();
            for (int i = 0; i < 50 && IsRunning(pid); i++)
                Thread.Sleep(100);
            Assert.False(IsRunning(pid));
        }
    }
}
