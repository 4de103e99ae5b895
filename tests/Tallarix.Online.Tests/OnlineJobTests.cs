/*
 * Tests of the online jobs that drive the running program's window end to end: a simulated unit is
 * plugged in, the test waits for the status label, popups or quit count, and checks files in the
 * local version service's data folder. The service's answers follow from the data that
 * App.StartServer writes, so each expected text can be traced to those files. All tests share one
 * App, and the tests that change the data folder (lowest.txt, an extra firmware link) put it back
 * so that later tests see the same answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Shared;
using Xunit;

namespace Tallarix.Tests
{
    /// <summary>
    /// The online jobs, through MainWindow, Controller and WebApi as the program joins them, over
    /// the real WCF clients against the version-service stand-in.
    /// </summary>
    public class OnlineJobTests
    {
        /// <summary>
        /// A single shared instance, so the window, the data folder and the quit count carry over
        /// from one test to the next.
        /// </summary>
        private readonly App app = App.Instance;

        private string Status => app.Label(app.Widget<FWUpgradePanel>("FWUpgradePanel"), "DeviceStatusLabel");

        /// <summary>
        /// Polls the status label's text until it equals the text or the given seconds run out; the
        /// quoted text names the awaited state.
        /// </summary>
        private void WaitForStatus(string text, int seconds = 30)
        {
            var panel = app.Widget<FWUpgradePanel>("FWUpgradePanel");
            app.WaitFor(() => App.Get<Gtk.Label>(panel, "DeviceStatusLabel").Text == text, "\"" + text + "\"", seconds);
        }

        /// <summary>
        /// Default unit lines with any key that is given replaced: Unit("amn=2.2.0") keeps side,
        /// serial and product and puts amn=2.2.0 at the end in place of amn=2.1.3.
        /// </summary>
        private static string[] Unit(params string[] lines) =>
            new[] { "side=TX", "serial=" + App.Serial, "product=UAV200", "amn=2.1.3" }
                .Where(l => !lines.Any(n => n.Split('=')[0] == l.Split('=')[0])).Concat(lines).ToArray();

        [Fact]
        public void FirmwareCheckShowsANewerVersionUpToDateOrTheServersAnswerAndRetries()
        {
            var panel = app.Widget<FWUpgradePanel>("FWUpgradePanel");
            app.Plug(Unit());
            // The data folder holds UAV200 firmware 2.2.0 and 2.1.0; 2.2.0 is the newest and above
            // the unit's 2.1.3.
            WaitForStatus("Newer Firmware Version Exists 2.2.0");
            Assert.True(app.Visible(panel, "UpgradeFWEventBox"));

            // At 2.2.0 the unit matches the newest file, which is not greater, so no newer version
            // is reported and the upgrade button hides.
            app.Plug(Unit("amn=2.2.0"));
            WaitForStatus("Firmware Version is Up to Date");
            Assert.False(app.Visible(panel, "UpgradeFWEventBox"));

            // With no NEW123 file the service finds no firmware for the product and answers
            // "Product not found", which the panel shows as the module text.
            File.Delete(Path.Combine(app.Data, "firmware", "fw_3.0.0_NEW123_a.amn"));
            app.Plug(Unit("product=NEW123"));
            WaitForStatus("Unable to locate TALLARIX module on server.");
            File.WriteAllBytes(Path.Combine(app.Data, "firmware", "fw_3.0.0_NEW123_a.amn"), new byte[10]);
            // The unit is not plugged again, so the newer version can only appear through the
            // program asking the service again by itself within 15 seconds.
            WaitForStatus("Newer Firmware Version Exists 3.0.0", 15);
        }

        [Fact]
        public void OnlineUpgradeDownloadsTheFirmwareAndBurnsIt()
        {
            // Removing the earlier output makes the comparison below depend on this download.
            File.Delete(app.UnitFile + ".fw");
            app.Plug(Unit());
            WaitForStatus("Newer Firmware Version Exists 2.2.0");
            app.Run(() => App.Call(app.Window, "OnFWUpgradePanelUpgradeButtonClick", null, EventArgs.Empty));
            var progress = app.Widget<FWProgressPanel>("FWProgressPanel");
            app.WaitFor(() => App.Get<Gtk.Label>(progress, "SWDownloadPercent").Text != "0%", "download progress");
            app.ExpectPopup("Update Succeeded!", 90);
            // The unit file's ".fw" copy must equal the 12000-byte 2.2.0 firmware the service
            // sent.
            Assert.Equal(File.ReadAllBytes(app.Firmware), File.ReadAllBytes(app.UnitFile + ".fw"));

            // A newer file that the service fails to read: the download fails, and so does the upgrade.
            var unreadable = Path.Combine(app.Data, "firmware", "fw_2.3.0_UAV200_a.amn");
            // A symlink to a missing target is still listed, and its name parses to 2.3.0, above
            // 2.2.0; reading it throws, so the service answers GetNewVersion with a SOAP Fault and
            // status 500. This step needs the ln command.
            System.Diagnostics.Process.Start("ln", "-s missing " + unreadable).WaitForExit();
            try
            {
                app.Plug(Unit());
                WaitForStatus("Newer Firmware Version Exists 2.3.0");
                app.Run(() => App.Call(app.Window, "OnFWUpgradePanelUpgradeButtonClick", null, EventArgs.Empty));
                app.ExpectPopup("Update Failed!", 90);
            }
            finally
            {
                // Removing the link makes 2.2.0 the newest again for the other tests.
                File.Delete(unreadable);
            }
        }

        [Fact]
        public void ApplicationVersionCheckOffersNewerForcesObsoleteAndUpgradeInstallsAndCloses()
        {
            var popup = app.Widget<VersionAlertPopup>("VersionAlertPopup");
            // At start the stand-in knows a newer installer: the popup offers it.
            app.WaitFor(() => popup.Visible, "the newer-version popup");
            Assert.StartsWith("A newer version", app.Run(() => popup.Text));
            // The quit count before the test; each popup outcome is checked against it.
            int quits = app.Quits;
            app.Run(() => App.Call(app.Window, "OnVersionAlertPopupNotNowClick", popup, EventArgs.Empty));
            Assert.False(app.Run(() => popup.Visible));
            // Declining the newer-version offer leaves the program running.
            Assert.Equal(quits, app.Quits);

            // With the lowest supported version set to NewerClient, the reported version is below
            // it, so the service answers Obsolete.
            File.WriteAllText(Path.Combine(app.Data, "clients", "lowest.txt"), App.NewerClient);
            // A separate WebApi whose event feeds the main window's handler triggers a fresh
            // client check without restarting the program.
            var web = new WebApi(new DesktopSpecific());
            web.CheckForNewAppVersionEvent += app.Window.OnCheckForNewAppVersion;
            web.CheckClientVersion();
            app.WaitFor(() => popup.Visible, "the obsolete-version popup");
            Assert.StartsWith("Your version", app.Run(() => popup.Text));
            app.Run(() => App.Call(app.Window, "OnVersionAlertPopupNotNowClick", popup, EventArgs.Empty));
            // Declining on an obsolete version quits the program.
            app.WaitFor(() => app.Quits == quits + 1, "quitting");
            // Restoring 1.0.0 makes later checks answer NewerAvailable again.
            File.WriteAllText(Path.Combine(app.Data, "clients", "lowest.txt"), "1.0.0");

            // The installer is saved in the temp folder under the platform's app file name;
            // deleting it first makes the comparison depend on this download.
            var installer = Path.GetTempPath() + new DesktopSpecific().GetAppFileName();
            File.Delete(installer);
            app.Run(() => App.Call(app.Window, "OnVersionAlertPopupUpgradeClick", popup, EventArgs.Empty));
            app.WaitFor(() => app.Quits == quits + 2, "closing after the download", 60);
            // The service sends the newest installer, NewerClient's four bytes, not the one-byte
            // 1.0.0 package.
            Assert.Equal(File.ReadAllBytes(app.Installer), File.ReadAllBytes(installer));
        }

        [Fact]
        public void TitleCarriesTheClientAndCardTypesFromTheService()
        {
            app.Plug(Unit());
            var v = Assembly.GetEntryAssembly().GetName().Version;
            // With an entry version of 1.4.2 this reads "Tallarix 4.2 , Client: Beta, Card: Test";
            // Beta comes from clienttypes.txt under the program's uid and Test from cardtypes.txt
            // under Serial.
            var expected = $"Tallarix {v.Minor}.{v.Build} , Client: Beta, Card: Test";
            app.WaitFor(() => app.Window.Title == expected, expected);
        }

        [Fact]
        public void LogMessagesAndUserStatisticsReachTheService()
        {
            var log = Path.Combine(app.Data, "log.txt");
            app.Plug(Unit());
            // The service joins fields with " | ": serial, card firmware 2.1.3, subregion INDOOR,
            // bandwidth _20M, an empty list of registered devices, then the message.
            app.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains(App.Serial + " | 2.1.3 | INDOOR | _20M |  | Connected to device"), "the connect message");
            // The numbers match the statistics=0,0,1,0 line of StatisticsUnit; the wait allows up
            // to 40 seconds.
            app.WaitFor(() => File.ReadAllText(log).Contains("User Statistics:0,0,1,0,"), "the user statistics", 40);
            // Once sent, the temporary statistics files must be removed.
            app.WaitFor(() => Directory.GetFiles(Path.GetTempPath(), "tallarix_statistics_*").Length == 0, "the statistics file to be deleted");
        }
    }
}
