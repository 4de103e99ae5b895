/*
 * Checks the rules the online jobs rest on, one layer below the window. Check drives WebApi's
 * firmware check against the local version service, or against an address where nothing answers,
 * and returns the callback's four values. Shown feeds failure texts to a fresh FWUpgradePanel and
 * reads back the status line each one produces.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Shared;
using Tallarix.LogServer;
using Tallarix.SyleDex;
using Xunit;

namespace Tallarix.Tests
{
    /// <summary>The rules the online jobs rest on.</summary>
    public class OnlineRuleTests
    {
        private readonly App app = App.Instance;

        /// <summary>DesktopSpecific's clients, but at another address.</summary>
        private sealed class At : IPlatformSpecific
        {
            private readonly DesktopSpecific desktop = new DesktopSpecific();
            private readonly string url;
            public At(string url) { this.url = url; }
            public string GetFullVersionNumber() => desktop.GetFullVersionNumber();
            public string GetShortVersionNumber() => desktop.GetShortVersionNumber();
            public string GetAppFileName() => desktop.GetAppFileName();
            public string GetTallarixUidPath() => desktop.GetTallarixUidPath();
            public OperationModeEnum GetOperationMode() => desktop.GetOperationMode();
            public string ClientOS => desktop.ClientOS;
            /// <summary>
            /// Transport security makes the binding use https, as the service's listener does, and
            /// the path matches its VersionManagement route.
            /// </summary>
            public VersionManagementClient GetVersionManagementClient() =>
                new VersionManagementClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress(url + "/VersionManagement/v1/basic"));
            public LoggingClient GetLoggingClient() => desktop.GetLoggingClient();
        }

        /// <summary>
        /// Subscribes before the call and blocks up to 30 seconds for the event; the tuple holds
        /// version, newer-exists, success and message in callback order.
        /// </summary>
        private static Tuple<string, bool, bool, string> Check(IPlatformSpecific platform, string product, string version)
        {
            var web = new WebApi(platform);
            Tuple<string, bool, bool, string> answer = null;
            var done = new ManualResetEvent(false);
            web.CheckForNewFwVersionEvent += (v, exists, ok, message) => { answer = Tuple.Create(v, exists, ok, message); done.Set(); };
            web.CheckForNewFwVersion(new DeviceInfo { ProductID = product, SerialNumber = App.Serial, AmnVersion = Version.Parse(version), BoardSide = SIDE.TX });
            Assert.True(done.WaitOne(30000));
            return answer;
        }

        [Fact]
        public void WebApiPassesTheServersMessageANewerVersionOrUpToDate()
        {
            var desktop = new DesktopSpecific();
            // An unknown product gives a failed check that carries the service's "Product not
            // found" message.
            Assert.Equal(Tuple.Create<string, bool, bool, string>(null, false, false, "Product not found"), Check(desktop, "NOSUCH1", "2.1.3"));
            // Firmware 2.2.0 is above 2.1.3, so a newer version is reported with no message.
            Assert.Equal(Tuple.Create<string, bool, bool, string>("2.2.0", true, true, null), Check(desktop, "UAV200", "2.1.3"));
            // At 2.2.0 the check succeeds with nothing newer and no version.
            Assert.Equal(Tuple.Create<string, bool, bool, string>(null, false, true, null), Check(desktop, "UAV200", "2.2.0"));
            // On port 1 no service answers; the failed call yields empty strings rather than
            // nulls.
            Assert.Equal(Tuple.Create("", false, false, ""), Check(new At("https://localhost:1"), "UAV200", "2.1.3"));
        }

        [Fact]
        public void FailureTextsAreMappedByTheirStart()
        {
            // A new panel for each text keeps an earlier label from showing through; it is
            // destroyed after being read.
            string Shown(string failure) => app.Run(() =>
            {
                var panel = new FWUpgradePanel();
                panel.OnNewVersionResponse(false, false, null, failure);
                var text = App.Get<Gtk.Label>(panel, "DeviceStatusLabel").Text;
                panel.Destroy();
                return text;
            });

            Assert.Equal("Unable to locate TALLARIX module on server.", Shown("Product not found in catalogue"));
            Assert.Equal("Unable to locate TALLARIX version on server.", Shown("No version file set to specified product"));
            // An empty failure text is shown as the no-connection message, line break included.
            Assert.Equal("No server connection!\r\nPlease check your Internet connection.", Shown(""));
        }
    }
}
