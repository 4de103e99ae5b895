/*
 * Drives the running program through the shared App: each test plugs in a unit by writing
 * key=value lines to the unit file, then acts on widgets and window handlers by reflection and
 * checks labels, popups and the settings read back. Actions that open a modal dialog go through
 * Post, because the dialog runs its own loop on the GTK thread. The test then finds the dialog
 * with WaitForWindow and answers it with Run. Every test starts with Plug, which first unplugs any
 * unit left by an earlier test, so the tests do not rest on each other's order while sharing one
 * window.
 */
using System;
using System.IO;
using System.Linq;
using Gtk;
using Shared;
using Xunit;

namespace Tallarix.Tests
{
    /// <summary>
    /// The jobs on a connected unit, through MainWindow and Controller as the program joins them,
    /// with DeviceAPI on the device stand-in.
    /// </summary>
    public class DeviceJobTests
    {
        /// <summary>
        /// A transmitter unit with two registered receivers and three failsafe channels, one
        /// key=value per line; the tests vary single keys of it through With.
        /// </summary>
        private static readonly string[] TxUnit =
        {
            "side=TX", "serial=TLX000000012345", "amn=2.1.3", "product=UAV200", "region=1", "subregion=0",
            "fixedfreq_support=1", "frequencies=5745:1:1,5765:1:2,5785:1:1,5805:1:2,5825:2:0",
            "receivers=02:11:22:33:44:55/RXS00000000000777,02:11:22:33:44:66/RXS00000000000888",
            "channels=H,50,-100",
        };

        private readonly App app = App.Instance;

        private InfoPanelControl Info => app.Widget<InfoPanelControl>("InfoPanel1");
        /// <summary>
        /// Reads the firmware panel's status label on the GTK thread; the tests compare it with
        /// whole messages, line breaks included.
        /// </summary>
        private string Status => app.Label(app.Widget<FWUpgradePanel>("FWUpgradePanel"), "DeviceStatusLabel");

        /// <summary>
        /// Drops the TxUnit lines whose key, the text before '=', matches a given line, then
        /// appends the given lines: With("amn=2.x") removes "amn=2.1.3" and ends with "amn=2.x",
        /// while a key TxUnit lacks, such as boot, is simply added.
        /// </summary>
        private static string[] With(params string[] lines) =>
            TxUnit.Where(l => !lines.Any(n => n.Split('=')[0] == l.Split('=')[0])).Concat(lines).ToArray();

        [Fact]
        public void ConnectShowsTheUnitAndItsTabsAndUnplugGoesBackToNoConnection()
        {
            app.Plug(TxUnit);
            Assert.Equal("Air Unit", app.Label(Info, "ModuleLabel"));
            Assert.Equal("2.1.3", app.Label(Info, "FWLabel"));
            Assert.Equal("UAV200", app.Label(Info, "ProductLabel"));
            // The 15-character serial TLX000000012345 shows as its last six characters.
            Assert.Equal("012345", app.Label(App.Get<SnTooltipWidget>(Info, "SNWidget"), "SnLabel"));
            Assert.Equal("(0)", app.Label(Info, "SubRegionLabel"));
            Assert.Equal("Device is OK", Status);
            // Shows reads widget visibility, so it is wrapped in Run to execute on the GTK thread.
            Assert.True(app.Run(() => app.Shows("TabLinkConfigLabel") && app.Shows("TabFailSafeLabel")));

            // A firmware version that is no version reads as none, and the next unit is read as usual.
            app.Plug(With("amn=2.x"));
            Assert.Equal("N/A", app.Label(Info, "FWLabel"));
            Assert.Equal("Problem with the device\nPress the button to upgrade the firmware", Status);

            app.Plug(With("side=RX"));
            Assert.Equal("Ground Unit", app.Label(Info, "ModuleLabel"));
            Assert.False(app.Run(() => app.Shows("TabLinkConfigLabel")));

            app.Plug(With("boot=1"));
            Assert.Equal("Problem with the device\nPress the button to upgrade the firmware", Status);
            Assert.Equal("N/A", app.Label(Info, "FWLabel"));
            Assert.False(app.Run(() => app.Shows("TabLinkConfigLabel")));

            // An unknown side leaves no upgrade button, and the status asks for bootloader mode
            // instead of an upgrade.
            app.Plug(With("side=unknown"));
            Assert.Equal("Problem with the device\nPut device into bootloader mode and try again", Status);
            Assert.False(app.Visible(app.Widget<FWUpgradePanel>("FWUpgradePanel"), "UpgradeFWEventBox"));

            // Unplugging deletes the unit file; the info panel returns to its no-connection label
            // and the firmware panel hides.
            app.Unplug();
            Assert.True(app.Visible(Info, "NoConnectionLabel1"));
            Assert.False(app.Run(() => app.Shows("FWUpgradePanel")));
        }

        [Fact]
        public void ClickingTheTabImageSwitchesPagesByItsBands()
        {
            var notebook = app.Widget<Notebook>("notebook1");
            app.Plug(TxUnit);
            // OnTabClick takes a horizontal position on the tab image: with three tabs, 50 gives
            // page 0, 200 page 1, and both 336 and 400 give page 2.
            Assert.Equal(1, app.Run(() => { app.Window.OnTabClick(200); return notebook.Page; }));
            Assert.Equal(2, app.Run(() => { app.Window.OnTabClick(336); return notebook.Page; }));
            Assert.Equal(2, app.Run(() => { app.Window.OnTabClick(400); return notebook.Page; }));
            Assert.Equal(0, app.Run(() => { app.Window.OnTabClick(50); return notebook.Page; }));

            // AMN 1.x: two tabs, so the third band selects nothing.
            app.Plug(With("amn=1.9.0"));
            Assert.False(app.Run(() => app.Shows("TabFailSafeLabel")));
            // With two tabs, 336 falls outside every band and the page stays at 0, left there by
            // the click at 50 above; 283 still reaches page 1.
            Assert.Equal(0, app.Run(() => { app.Window.OnTabClick(336); return notebook.Page; }));
            Assert.Equal(1, app.Run(() => { app.Window.OnTabClick(283); return notebook.Page; }));
        }

        /// <summary>
        /// Calls the upgrade-button handler with a null sender through Post, since the chooser it
        /// opens runs its own loop, and returns the chooser once it is visible.
        /// </summary>
        private FileChooserDialog OpenChooser()
        {
            app.Post(() => App.Call(app.Window, "OnFWUpgradePanelUpgradeButtonClick", null, EventArgs.Empty));
            return app.WaitForWindow<FileChooserDialog>("the firmware chooser");
        }

        private void Choose(string path)
        {
            var chooser = OpenChooser();
            app.Run(() => chooser.SetFilename(path));
            // The chooser's Filename is read back before accepting, so the Accept response is sent
            // only once the chosen path is in place.
            app.WaitFor(() => chooser.Filename == path, "the chosen file");
            app.Run(() => chooser.Respond(ResponseType.Accept));
        }

        [Fact]
        public void FirmwareUpgradeFromAFileBurnsItAndReportsEachStage()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tallarix-tests-fw");
            Directory.CreateDirectory(dir);
            var image = Path.Combine(dir, "fw_2.2.0_UAV200_test.amn");
            var foreign = Path.Combine(dir, "fw_2.2.0_OTHER1_test.amn");
            // The image is 20000 bytes of i*7 cut to a byte, so its burned copy can be compared
            // byte for byte; the foreign file differs in the product part of its name and holds
            // only zeros.
            File.WriteAllBytes(image, Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray());
            File.WriteAllBytes(foreign, new byte[5000]);
            // The burned copy lands next to the unit file with .fw added; deleting it first means
            // the later comparison can only see this burn.
            File.Delete(app.UnitFile + ".fw");
            app.Plug(TxUnit);
            var panel = app.Widget<FWUpgradePanel>("FWUpgradePanel");

            var cancelled = OpenChooser();
            // The chooser filters by AMN files; closing it without a choice must give back both
            // the upgrade button and window closing.
            Assert.Equal("AMN files", app.Run(() => cancelled.Filter.Name));
            app.Run(() => cancelled.Respond(ResponseType.Close));
            app.WaitFor(() => panel.UpgradeButtonEnabled && app.Window.IsFormClosingEnabled, "the button after cancelling");

            Choose(image);
            app.WaitFor(() => app.Shows("FWProgressPanel"), "the progress panel");
            // A delete event while the progress panel shows must open a refusing dialog rather
            // than close the window; it is posted because that dialog is modal.
            app.Post(() => App.Call(app.Window, "OnDeleteEvent", app.Window, new DeleteEventArgs()));
            var refused = app.WaitForWindow<OkDialog>("the dialog that refuses closing");
            Assert.Equal("Application can't be closed during firmware upgrade", app.Label(refused, "PopupText"));
            app.Run(() => App.Call(refused, "OnOkEventButtonPressEvent", null, null));

            var progress = app.Widget<FWProgressPanel>("FWProgressPanel");
            // The test waits for the reset stage to move off 0%, by which point download and
            // install are expected at 100%.
            app.WaitFor(() => App.Get<Label>(progress, "DeviceResetPercent").Text != "0%", "the reset stage");
            Assert.Equal("100%", app.Label(progress, "SWDownloadPercent"));
            Assert.Equal("100%", app.Label(progress, "InstallVersionPercent"));
            app.ExpectPopup("Update Succeeded!");
            Assert.Contains("Ground Unit", app.Run(() => App.Get<Label>(App.Get<Popup>(app.Window, "PopupNotification"), "RemarkLabel").Text));
            Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(app.UnitFile + ".fw"));

            // Protected upgrade (branding CheckProductId): another product's image is refused.
            File.Delete(app.UnitFile + ".fw");
            // The same chooser path with another product's image ends in a failure popup and
            // writes no .fw file.
            Choose(foreign);
            app.ExpectPopup("Update Failed!");
            Assert.False(File.Exists(app.UnitFile + ".fw"));
        }

        /// <summary>
        /// Returns the position of text in the model's first column, or -1 when it is absent or the
        /// model is empty; -1 as Active leaves no item selected.
        /// </summary>
        private static int IndexOf(ComboBox box, string text)
        {
            TreeIter it;
            int i = 0;
            if (box.Model.GetIterFirst(out it))
            {
                do
                {
                    if ((string)box.Model.GetValue(it, 0) == text) return i;
                    i++;
                } while (box.Model.IterNext(ref it));
            }
            return -1;
        }

        [Fact]
        public void LinkParametersAreSetOnTheUnitAndReadBack()
        {
            app.Plug(TxUnit);
            var link = app.Widget<LinkParametersControl>("LinkParametersControl");
            DeviceInfo Applied() => App.Get<DeviceInfo>(link, "_deviceInfo");

            // Choosing 40 MHz first asks a question, so the change is posted and the question
            // answered Yes in its dialog.
            app.Post(() => App.Get<RadioButton>(link, "M40RadioButton").Active = true);
            var question = app.WaitForWindow<YesNoDialog>("the bandwidth question");
            app.Run(() => App.Call(question, "OnYesEventboxButtonPressEvent", null, null));
            app.Run(() =>
            {
                var frequency = App.Get<ComboBox>(link, "FrequencyCombobox");
                // 5795 MHz is the 40 MHz centre of the TxUnit pair 5785 and 5805.
                frequency.Active = IndexOf(frequency, "5795MHz");
                App.Call(app.Window, "OnLinkParametersControlUpgradeClick", link, EventArgs.Empty);
            });
            app.ExpectPopup("Update Succeeded!");
            // Applied reads _deviceInfo, which is expected to show the new bandwidth and frequency
            // only after the unit is read back.
            app.WaitFor(() => Applied().Bandwidth == Bandwidth._40M && Applied().FixedFrequency == "5795", "40 MHz at 5795 read back");

            // Link mode 1 opens a note that the fixed frequency goes to Auto; after OK the unit is
            // expected to read back sub-region SRD with Auto.
            app.Post(() => App.Get<ComboBox>(link, "LinkModeCombobox").Active = 1);
            var note = app.WaitForWindow<OkDialog>("the link mode note");
            Assert.Contains("Fixed frequency will be set to 'Auto'", app.Label(note, "PopupText"));
            app.Run(() => App.Call(note, "OnOkEventButtonPressEvent", null, null));
            app.ExpectPopup("Update Succeeded!");
            app.WaitFor(() => Applied().SubRegion == SubRegion.SRD && Applied().FixedFrequency == "Auto", "air to ground on Auto read back");
        }

        [Fact]
        public void RestoreDefaultsGoesBackToTheUnitsDefaults()
        {
            // bandwidth=20 makes 20 MHz the unit's setting at plug-in, which restoring defaults
            // must bring back after the change to 40 MHz.
            app.Plug(With("bandwidth=20"));
            var link = app.Widget<LinkParametersControl>("LinkParametersControl");
            Assert.True(app.Visible(link, "RestoreDefaultsButton"));
            app.Run(() =>
            {
                link.NewDeviceInfo.Bandwidth = Bandwidth._40M;
                App.Call(app.Window, "OnLinkParametersControlUpgradeClick", link, EventArgs.Empty);
            });
            app.ExpectPopup("Update Succeeded!");
            app.WaitFor(() => App.Get<DeviceInfo>(link, "_deviceInfo").Bandwidth == Bandwidth._40M, "40 MHz applied");

            app.Run(() => App.Call(app.Window, "OnLinkParametersControlRestoreAllClick", link, EventArgs.Empty));
            app.ExpectPopup("Restore Succeeded!");
            app.WaitFor(() => App.Get<DeviceInfo>(link, "_deviceInfo").Bandwidth == Bandwidth._20M, "20 MHz restored");
        }

        [Fact]
        public void ReceiversAreUnregisteredOneAndAllBehindTheApprovalPopup()
        {
            app.Plug(TxUnit);
            var receivers = app.Widget<RegisteredReceiversControl>("RegisteredReceiversControl");
            var approval = app.Widget<ApprovalPopup>("ReceiversApprovalPopup");
            // Joins the row labels with '|', empty rows as empty text: "00000777|00000888||" is
            // two receivers, each shown as the last eight characters of its serial, and two empty
            // rows.
            string Rows() => string.Join("|", receivers.DeviceLabels.Select(l => l.Text));
            app.WaitFor(() => Rows() == "00000777|00000888||", "the receiver rows");

            // The second row's delete button only opens the approval popup naming that serial;
            // nothing is unregistered until the window's OK handler runs.
            app.Run(() => App.Call(receivers, "OnDeleteReceiver2ButtonPressEvent", null, null));
            Assert.True(app.Run(() => approval.Visible));
            Assert.Equal("Do you want to unregister receiver \n00000888?", app.Run(() => approval.Text));
            app.Run(() => App.Call(app.Window, "OnReceiversApprovalPopupOkClick", approval, EventArgs.Empty));
            app.ExpectPopup("Unregister succeed!");
            app.WaitFor(() => Rows() == "00000777|||", "one receiver left");

            // Unregister-all reuses the same approval popup and OK handler, with its own question.
            app.Run(() => App.Call(app.Window, "OnRegisteredReceiversControlButtonClick", receivers, EventArgs.Empty));
            Assert.Equal("Do you want to unregister all receivers?", app.Run(() => approval.Text));
            app.Run(() => App.Call(app.Window, "OnReceiversApprovalPopupOkClick", approval, EventArgs.Empty));
            app.ExpectPopup("Unregister succeed!");
            app.WaitFor(() => Rows() == "|||" && !App.Get<EventBox>(receivers, "UnregisterEventbox").Visible, "no receivers");
        }

        [Fact]
        public void FailSafeTimeoutAndChannelsAreSetOnTheUnitAndReadBack()
        {
            app.Plug(TxUnit);
            var sbus = app.Widget<SbusControl>("SBusControl");
            app.Run(() =>
            {
                // Table children come back last-added first, so the last child is the first
                // channel row.
                var channel1 = (ChannelSettingsItem)App.Get<Table>(sbus, "ChannelSettingsTable").Children.Last();
                channel1.SetRadioButton.Active = true;
                channel1.DataEntry.Text = "25";
                // Timeout index 2 reads back as 3, one more than the index.
                App.Get<ComboBox>(sbus, "TimeoutCombobox").Active = 2;
                App.Call(sbus, "OnUpdateFailSafeParametersEventboxButtonPressEvent", null, null);
            });
            app.ExpectPopup("Update Succeeded!");
            app.WaitFor(() => sbus.DeviceInfo.FailSafeTimeout == 3, "the timeout read back");
            Assert.Equal(new byte[] { 1, 1, 1, 0 }, app.Run(() => sbus.DeviceInfo.FailSafeChannelUpdate.Take(4).ToArray()));
            // Channel one becomes 25, and channels two and three keep 50 and -100 from the
            // channels line, the latter as the byte 0x9C (256 - 100); the update flags mark those
            // three channels.
            Assert.Equal(new byte[] { 25, 50, 0x9C, 0 }, app.Run(() => sbus.DeviceInfo.FailSafeChannelData.Take(4).ToArray()));
        }
    }
}
