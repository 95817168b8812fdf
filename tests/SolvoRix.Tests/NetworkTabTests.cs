using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>
    /// The Network tab of the main window (UC_NetworkSetting in FRM_Main), in-process on the test
    /// display: log in with the param file's AdminPassword, change, validate, save, apply.
    /// </summary>
    public class NetworkTabTests
    {
        private const string Password = "shop123";
        private static readonly string PasswordBase64 = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Password));

        /// <summary>A player folder with a param file, Global set up from it, FRM_Main shown on its Network tab.</summary>
        private sealed class NetworkTab : IDisposable
        {
            public readonly PlayerFolder Folder = new PlayerFolder();
            public readonly FRM_Main Form;
            public readonly List<string> Alerts = new List<string>();
            public readonly string OldStamp;
            private readonly int WmiAtStart;

            public NetworkTab(params string[] settings)
            {
                Folder.UseInProcess();
                Environment.SetEnvironmentVariable("SOLVORIX_WMI_LOG", Folder.PathOf("wmi.log"));
                var names = new List<string> { "AdminPassword=" + PasswordBase64, "ServerURL=http://127.0.0.1:9/", "NetworkType=DHCP",
                    "PlayerStaticIP=", "PlayerSubNetMask=", "Gateway=", "DNSIP=", "SecondaryDNSIP=", "ProxyIP=", "ProxyPort=", "ProxyUserName=", "ProxyPassword=" };
                foreach (string setting in settings)
                {
                    names.RemoveAll(n => n.StartsWith(setting.Substring(0, setting.IndexOf('=') + 1)));
                    names.Add(setting);
                }
                string param = PlayerData.Param(names.ToArray());
                OldStamp = param.Substring(0, param.IndexOf('|'));
                Folder.WriteEncrypted(ParamPath, param);
                Assert.True(Global.InitSystemVariables());
                Global.IntervalConnectionStartTime = DateTime.MaxValue;
                WmiAtStart = Wmi.Length;
                Form = new FRM_Main();
                Form.Show();
                Find<TabControl>("TC_Main").SelectedTab = Find<TabPage>("TP_Network");
                Application.DoEvents();
            }

            public string ParamPath { get { return "download/" + PlayerData.Serial + ".param"; } }

            public T Find<T>(string name) where T : Control { return (T)Form.Controls.Find(name, true).Single(); }

            public void Fill(string box, string text) { Find<TextBox>(box).Text = text; }

            /// <summary>Clicks a button; closes each message box it opens and returns their texts.</summary>
            public string[] Click(string button)
            {
                Alerts.Clear();
                Type messageBox = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
                FieldInfo textField = messageBox.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                var closed = new HashSet<Form>();
                using (var timer = new Timer { Interval = 50 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                            if (open.GetType() == messageBox && open.Visible && closed.Add(open))
                            {
                                Alerts.Add((string)textField.GetValue(open));
                                open.Close();
                            }
                    };
                    timer.Start();
                    Find<Button>(button).PerformClick();
                }
                return Alerts.ToArray();
            }

            public void LogIn()
            {
                Fill("TB_Password", Password);
                Assert.Empty(Click("BTN_Login"));
                Assert.True(Find<Panel>("GB_InternetSetting").Visible);
            }

            /// <summary>The param file as "name=value" (timestamps in Stamps).</summary>
            public Dictionary<string, string> ParamFile(out Dictionary<string, string> stamps)
            {
                var lines = Folder.ReadEncrypted(ParamPath).Split('\n').Where(l => l.Contains("|") && l.Contains("="));
                stamps = lines.ToDictionary(l => l.Substring(l.IndexOf('|') + 1, l.IndexOf('=') - l.IndexOf('|') - 1), l => l.Substring(0, l.IndexOf('|')));
                return lines.ToDictionary(l => l.Substring(l.IndexOf('|') + 1, l.IndexOf('=') - l.IndexOf('|') - 1), l => l.Substring(l.IndexOf('=') + 1));
            }

            public string[] Wmi { get { string path = Folder.PathOf("wmi.log"); return File.Exists(path) ? File.ReadAllLines(path) : new string[0]; } }

            /// <summary>The adapter calls since the start-up ones (InstallUpdates.ConnectionInfo).</summary>
            public string[] WmiSinceStart { get { return Wmi.Skip(WmiAtStart).ToArray(); } }

            public void Dispose()
            {
                Form.Dispose();
                Environment.SetEnvironmentVariable("SOLVORIX_WMI_LOG", null);
                Folder.Dispose();
            }
        }

        [Fact]
        public void LogInSwitchToStaticIpWithProxyAndSaveWritesParamFileLogAndAdapter()
        {
            using (var tab = new NetworkTab())
            {
                Assert.True(tab.Find<Panel>("GB_Login").Visible);
                Assert.False(tab.Find<Panel>("GB_InternetSetting").Visible);
                tab.LogIn();
                Assert.False(tab.Find<Panel>("GB_Login").Visible);
                Assert.Equal("DHCP", tab.Find<ComboBox>("CMB_NetworkType").Text);
                Assert.False(tab.Find<CheckBox>("CB_Proxy").Checked);
                Assert.False(tab.Find<Panel>("PNL_StaticIP").Visible);
                Assert.Equal(tab.Find<Panel>("PNL_StaticIP").Top, tab.Find<Panel>("Pnl_Button").Top);

                // Proxy alone moves its panel up where the static IP panel sits; Static IP puts it back below.
                tab.Find<CheckBox>("CB_Proxy").Checked = true;
                Assert.True(tab.Find<Panel>("PNL_Proxy").Visible);
                Assert.Equal(tab.Find<Panel>("PNL_StaticIP").Top, tab.Find<Panel>("PNL_Proxy").Top);
                Assert.Equal("3128", tab.Find<TextBox>("TB_ProxyPort").Text);
                tab.Find<ComboBox>("CMB_NetworkType").SelectedIndex = 1;
                Assert.True(tab.Find<Panel>("PNL_StaticIP").Visible);
                Assert.True(tab.Find<Panel>("PNL_Proxy").Top >= tab.Find<Panel>("PNL_StaticIP").Bottom);
                Assert.True(tab.Find<Panel>("Pnl_Button").Top > tab.Find<Panel>("PNL_Proxy").Bottom);

                tab.Fill("TB_PlayerStaticIP", "192.0.2.50");
                tab.Fill("TB_PlayerSubNetMask", "255.255.255.0");
                tab.Fill("TB_Gateway", "192.0.2.1");
                tab.Fill("TB_DNSIP", "192.0.2.53");
                tab.Fill("TB_SecondaryDNSIP", "192.0.2.54");
                tab.Fill("TB_ProxyIP", "127.0.0.1");
                tab.Fill("TB_ProxyPort", "8080");
                tab.Fill("TB_ProxyUserName", "shop");
                tab.Fill("TB_ProxyPassword", "secret");
                Assert.Equal(new[] { "Internet connection configuration has been saved successfully." }, tab.Click("BTN_Save"));

                var expected = new Dictionary<string, string> {
                    { "NetworkType", "STATICIP" }, { "PlayerStaticIP", "192.0.2.50" }, { "PlayerSubNetMask", "255.255.255.0" },
                    { "Gateway", "192.0.2.1" }, { "DNSIP", "192.0.2.53" }, { "SecondaryDNSIP", "192.0.2.54" },
                    { "ProxyIP", "127.0.0.1" }, { "ProxyPort", "8080" }, { "ProxyUserName", "shop" }, { "ProxyPassword", "secret" } };
                Dictionary<string, string> stamps;
                var file = tab.ParamFile(out stamps);
                string[] syncLog = tab.Folder.ReadLog("MenuSyncParam.log");
                foreach (var pair in expected)
                {
                    Assert.Equal(pair.Value, Global.SysParam[pair.Key]);
                    Assert.Equal(pair.Value, file[pair.Key]);
                    Assert.NotEqual(tab.OldStamp, stamps[pair.Key]);
                    Assert.Contains(syncLog, l => l.EndsWith("|SYNCPARA|Update Param Routine|" + pair.Key + "=" + pair.Value));
                }
                Assert.Equal(tab.OldStamp, stamps["AdminPassword"]);
                Assert.Equal(expected.Count, syncLog.Length);

                string[] wmi = tab.WmiSinceStart;
                Assert.Equal(3, wmi.Length);
                Assert.EndsWith("|DefaultIPGateway=192.0.2.1", wmi[0]);
                Assert.EndsWith("|IPAddress=192.0.2.50|SubnetMask=255.255.255.0", wmi[1]);
                Assert.EndsWith("|DNSServerSearchOrder=192.0.2.53,192.0.2.54", wmi[2]);
                Assert.Contains("|SetGateways|", wmi[0]);
                Assert.Contains("|EnableStatic|", wmi[1]);
                Assert.Contains("|SetDNSServerSearchOrder|", wmi[2]);
            }
        }

        [Fact]
        public void EmptyOrWrongPasswordKeepsTheLoginPanel()
        {
            using (var tab = new NetworkTab())
            {
                // The stored base64 text itself is not the password: it is decoded first.
                foreach (var typed in new[] { new[] { "  ", "Please enter password" }, new[] { "wrong", "Error: Invalid password." }, new[] { PasswordBase64, "Error: Invalid password." } })
                {
                    tab.Fill("TB_Password", typed[0]);
                    Assert.Equal(new[] { typed[1] }, tab.Click("BTN_Login"));
                    Assert.True(tab.Find<Panel>("GB_Login").Visible);
                    Assert.False(tab.Find<Panel>("GB_InternetSetting").Visible);
                }
                Assert.Equal("", tab.Find<TextBox>("TB_Password").Text);
            }
        }

        [Fact]
        public void SaveRejectsEachInvalidFieldAndSavesNothing()
        {
            using (var tab = new NetworkTab())
            {
                tab.LogIn();
                tab.Find<ComboBox>("CMB_NetworkType").SelectedIndex = 1;
                tab.Find<CheckBox>("CB_Proxy").Checked = true;
                var valid = new Dictionary<string, string> {
                    { "TB_PlayerStaticIP", "192.0.2.50" }, { "TB_PlayerSubNetMask", "255.255.255.0" }, { "TB_Gateway", "192.0.2.1" },
                    { "TB_DNSIP", "192.0.2.53" }, { "TB_SecondaryDNSIP", "192.0.2.54" }, { "TB_ProxyIP", "127.0.0.1" }, { "TB_ProxyPort", "8080" } };
                var cases = new[] {
                    new[] { "TB_PlayerStaticIP", "", "Error: Invalid IP address" },
                    new[] { "TB_PlayerStaticIP", "192.0.2", "Error: Invalid IP address" },
                    new[] { "TB_PlayerStaticIP", "192.0.2.1.5", "Error: Invalid IP address" },
                    new[] { "TB_PlayerStaticIP", "192.0.2.256", "Error: Invalid IP address" },
                    new[] { "TB_PlayerStaticIP", "192.0.+2.1", "Error: Invalid IP address" },
                    new[] { "TB_PlayerStaticIP", "192.0.x.1", "Error: Invalid IP address" },
                    new[] { "TB_PlayerSubNetMask", "255.255.0", "Error: Invalid Subnet Mask" },
                    new[] { "TB_Gateway", "", "Error: Invalid Gateway" },
                    new[] { "TB_DNSIP", "192.0.2.300", "Error: Invalid Primary DNS IP address" },
                    new[] { "TB_SecondaryDNSIP", "192..2.54", "Error: Invalid Secondary DNS IP address" },
                    new[] { "TB_ProxyIP", "proxy", "Error: Invalid Proxy IP address" },
                    new[] { "TB_ProxyPort", "0", "Error: Invalid IP port" },
                    new[] { "TB_ProxyPort", "-1", "Error: Invalid IP port" },
                    new[] { "TB_ProxyPort", "x80", "Error: Invalid IP port" } };
                foreach (string[] c in cases)
                {
                    foreach (var pair in valid) tab.Fill(pair.Key, pair.Value);
                    tab.Fill(c[0], c[1]);
                    Assert.Equal(new[] { c[2] }, tab.Click("BTN_Save"));
                }
                Assert.Equal("DHCP", Global.SysParam["NetworkType"]);
                Assert.Equal("", Global.SysParam["PlayerStaticIP"]);
                Assert.Empty(tab.Folder.ReadLog("MenuSyncParam.log"));
                Assert.Empty(tab.WmiSinceStart);

                // Empty DNS and proxy fields are allowed; the proxy fields are not checked without Proxy.
                tab.Fill("TB_DNSIP", "");
                tab.Fill("TB_SecondaryDNSIP", "");
                tab.Fill("TB_ProxyIP", "");
                tab.Fill("TB_ProxyPort", "");
                Assert.Equal(new[] { "Internet connection configuration has been saved successfully." }, tab.Click("BTN_Save"));
                tab.Find<CheckBox>("CB_Proxy").Checked = false;
                tab.Fill("TB_ProxyIP", "proxy");
                Assert.Equal(new[] { "Internet connection configuration has been saved successfully." }, tab.Click("BTN_Save"));
                Assert.Equal("", Global.SysParam["ProxyIP"]);
            }
        }

        [Fact]
        public void EmptyDnsFieldsTakeTheDefaultsOnStaticIp()
        {
            using (var tab = new NetworkTab("DefaultPrimaryDNSIP=127.0.0.53", "DefaultSecondaryDNSIP=127.0.0.54"))
            {
                tab.LogIn();
                tab.Find<ComboBox>("CMB_NetworkType").SelectedIndex = 1;
                tab.Fill("TB_PlayerStaticIP", "192.0.2.50");
                tab.Fill("TB_PlayerSubNetMask", "255.255.255.0");
                tab.Fill("TB_Gateway", "192.0.2.1");
                Assert.Single(tab.Click("BTN_Save"));

                var file = tab.ParamFile(out _);
                Assert.Equal("127.0.0.53", file["DNSIP"]);
                Assert.Equal("127.0.0.54", file["SecondaryDNSIP"]);
                Assert.Equal("127.0.0.53", tab.Find<TextBox>("TB_DNSIP").Text);
                Assert.EndsWith("|DNSServerSearchOrder=127.0.0.53,127.0.0.54", tab.Wmi.Last());
            }
        }

        [Fact]
        public void StaticIpIsAppliedAtStartAndDhcpClearsTheStaticFields()
        {
            using (var tab = new NetworkTab("NetworkType=STATICIP", "PlayerStaticIP=192.0.2.50", "PlayerSubNetMask=255.255.255.0", "Gateway=192.0.2.1",
                "DNSIP=192.0.2.53", "SecondaryDNSIP=", "ProxyIP=127.0.0.1", "ProxyPort=8080", "ProxyUserName=shop", "DefaultPrimaryDNSIP=127.0.0.53"))
            {
                // At start-up InstallUpdates.ConnectionInfo applies the saved static settings.
                Assert.Contains(tab.Wmi, l => l.Contains("|EnableStatic|") && l.EndsWith("|IPAddress=192.0.2.50|SubnetMask=255.255.255.0"));
                // With no secondary DNS address only the primary one is set (no empty entry).
                Assert.Contains(tab.Wmi, l => l.EndsWith("|DNSServerSearchOrder=192.0.2.53"));

                tab.LogIn();
                Assert.Equal("Static IP", tab.Find<ComboBox>("CMB_NetworkType").Text);
                Assert.Equal("192.0.2.50", tab.Find<TextBox>("TB_PlayerStaticIP").Text);
                Assert.Equal("192.0.2.1", tab.Find<TextBox>("TB_Gateway").Text);
                Assert.True(tab.Find<CheckBox>("CB_Proxy").Checked);
                Assert.Equal("shop", tab.Find<TextBox>("TB_ProxyUserName").Text);

                tab.Find<ComboBox>("CMB_NetworkType").SelectedIndex = 0;
                Assert.False(tab.Find<Panel>("PNL_StaticIP").Visible);
                tab.Find<CheckBox>("CB_Proxy").Checked = false;
                Assert.Single(tab.Click("BTN_Save"));

                var file = tab.ParamFile(out _);
                foreach (string name in new[] { "PlayerStaticIP", "PlayerSubNetMask", "Gateway", "SecondaryDNSIP", "ProxyIP", "ProxyUserName" })
                {
                    Assert.Equal("", file[name]);
                    Assert.Equal("", Global.SysParam[name]);
                }
                Assert.Equal("DHCP", file["NetworkType"]);
                Assert.Equal("3128", file["ProxyPort"]);
                // A DNS address that was set goes back to the default; an empty one stays empty.
                Assert.Equal("127.0.0.53", file["DNSIP"]);
                Assert.Single(tab.WmiSinceStart);
                Assert.Contains("|EnableDHCP|", tab.WmiSinceStart[0]);
            }
        }
    }
}
