using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using groupvpn;
using Microsoft.Win32;
using Xunit;

// The tests share the registry and static settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GroupVPN.Tests
{
    public sealed class SettingsTests : IDisposable
    {
        public SettingsTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Constants.SETTINGS_REGKEY, false);
            UserDataHolder.Data = new UserDataHolder();
        }

        [Fact]
        public void SettingsAreKeptInTheRegistryAndReadBack()
        {
            UserDataHolder.Load();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.SETTINGS_REGKEY))
            {
                Assert.NotNull(key);
            }
            Assert.Equal(UserDataHolder.VPNSTRATEGIES[0].Key, UserDataHolder.Data.VPNSTRATEGY);
            Assert.Equal(UserDataHolder.VPNSTRATEGIES[0].Value, UserDataHolder.Data.VPNSTRATEGYNAME);

            UserDataHolder.Data.HOSTNAME = "group1";
            UserDataHolder.Data.VPNSTRATEGY = -1;
            UserDataHolder.Data.VPNSTRATEGYNAME = "OpenVPN";
            UserDataHolder.Data.AUTOSTART = 1;
            UserDataHolder.Save();
            UserDataHolder.Data = new UserDataHolder();
            UserDataHolder.Load();

            Assert.Equal("group1", UserDataHolder.Data.HOSTNAME);
            Assert.Equal(-1, UserDataHolder.Data.VPNSTRATEGY);
            Assert.Equal("OpenVPN", UserDataHolder.Data.VPNSTRATEGYNAME);
            Assert.Equal(1, UserDataHolder.Data.AUTOSTART);
        }

        [Fact]
        public void PasswordIsSavedEncryptedAndReadBackAndEmptyStaysEmpty()
        {
            string saved = Util.pwdenc("pa\"ss 1");

            Assert.DoesNotContain("pa\"ss 1", saved);
            Assert.Equal("pa\"ss 1", Util.pwddec(saved));
            Assert.Equal("", Util.pwdenc(""));
            Assert.Equal("", Util.pwddec(""));
        }
    }

    public sealed class UpdateUriTests : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();
        private readonly string _url = Constants.update_url;

        public UpdateUriTests()
        {
            Constants.update_url = _file;
        }

        public void Dispose()
        {
            Constants.update_url = _url;
            File.Delete(_file);
        }

        private void Load(string xml)
        {
            File.WriteAllText(_file, xml);
            UpdateUri.LoadData();
        }

        [Fact]
        public void ANewerVersionAsksForTheUpdateAndCarriesTheNotice()
        {
            Load("<update><version>99.1.0</version><downloadurl>https://download.example/</downloadurl>"
                + "<message>メンテナンスのお知らせ</message><messageurl>https://news.example/</messageurl></update>");

            Assert.True(UpdateUri.IsNeedUpdate);
            Assert.Equal("99.1.0", UpdateUri.version.ToString(3));
            Assert.Equal("https://download.example/", UpdateUri.downloadurl);
            Assert.Equal("メンテナンスのお知らせ", UpdateUri.message);
            Assert.Equal("https://news.example/", UpdateUri.messageurl);
        }

        [Fact]
        public void TheRunningVersionAsksForNoUpdate()
        {
            Load("<update><version>1.0.0</version><downloadurl/><message/><messageurl/></update>");

            Assert.False(UpdateUri.IsNeedUpdate);
            Assert.Equal("", UpdateUri.message);
        }

        [Fact]
        public void ABrokenNoticeLeavesNoMessage()
        {
            Load("<update><version>99.1.0</version><message>old</message></update>");
            Load("<update><version>");

            Assert.Equal("", UpdateUri.message);
        }
    }

    public sealed class OVPNConfigTests : IDisposable
    {
        private readonly string _configDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "groupvpn config " + Guid.NewGuid().ToString("N"))).FullName;
        private readonly string _generated = Path.Combine(Config.AppSettingsPath, "server", "group1_vpnserver_global.ovpn");

        public OVPNConfigTests()
        {
            UserDataHolder.Data = new UserDataHolder { HOSTNAME = "group1" };
            File.WriteAllText(_generated, "remote group1.vpnserver.example 123\n");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\GroupVPN"))
            {
                key.SetValue("config_dir", _configDir);
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\GroupVPN", false);
            UserDataHolder.Data = new UserDataHolder();
            File.Delete(_generated);
            Directory.Delete(_configDir, true);
        }

        [Fact]
        public void TheServiceMustHoldThisHostsConfigAndItsManagementPortMustAnswer()
        {
            string installed = Path.Combine(_configDir, "group1_vpnserver_global.ovpn");
            var management = new TcpListener(IPAddress.Loopback, NCMgr.MANAGEMENT_PORT);
            management.Start();
            try
            {
                Assert.False(Util.CheckOVPNConfig());
                File.Copy(_generated, installed);
                Assert.True(Util.CheckOVPNConfig());
                File.AppendAllText(installed, "verb 4\n");
                Assert.False(Util.CheckOVPNConfig());
            }
            finally
            {
                management.Stop();
            }
            File.Copy(_generated, installed, true);
            Assert.False(Util.CheckOVPNConfig());
        }
    }
}
