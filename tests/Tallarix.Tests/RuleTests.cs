/*
 * Checks rules of the program's own classes with worked inputs, mostly on new controls built and
 * destroyed inside Run on the GTK thread, and a few through the shared App with a unit plugged in.
 * Covered are frequency lists and choices, failsafe values, link changes without optional data,
 * closing the connection, shortened serials and receiver rows.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Shared;
using Xunit;

namespace Tallarix.Tests
{
    /// <summary>The rules the device jobs rest on, on the program's own classes.</summary>
    public class RuleTests
    {
        private readonly App app = App.Instance;

        /// <summary>
        /// Builds a frequency from whole MHz; the entry holds the value times 1000, so 5745 is
        /// stored as 5745000.
        /// </summary>
        private static Frequency F(int mhz, TRANSMIT_TYPE transmit, BOUNDING_CHANNEL bonding) =>
            new Frequency(new FrequencyInfoEntry { Frequency = mhz * 1000, TransmitType = transmit, BoundingChannel = bonding });

        [Fact]
        public void FrequencyListIsSortedFor20MhzAndPairedToCentresFor40Mhz()
        {
            var list = new Frequencies();
            list.AddFrequency(F(5805, TRANSMIT_TYPE.TRANSMIT_TYPE_ALLOW, BOUNDING_CHANNEL.BOUNDING_CHANNEL_20MHZ_RIGHT));
            list.AddFrequency(F(5745, TRANSMIT_TYPE.TRANSMIT_TYPE_ALLOW, BOUNDING_CHANNEL.BOUNDING_CHANNEL_20MHZ_LEFT));
            list.AddFrequency(F(5825, TRANSMIT_TYPE.TRANSMIT_TYPE_40MHZ_ONLY, BOUNDING_CHANNEL.BOUNDING_CHANNEL_NONE));
            list.AddFrequency(F(5765, TRANSMIT_TYPE.TRANSMIT_TYPE_ALLOW, BOUNDING_CHANNEL.BOUNDING_CHANNEL_20MHZ_RIGHT));
            list.AddFrequency(F(5785, TRANSMIT_TYPE.TRANSMIT_TYPE_ALLOW, BOUNDING_CHANNEL.BOUNDING_CHANNEL_20MHZ_LEFT));

            // At 20 MHz the list is sorted and leaves out 5825, which is marked for 40 MHz only.
            Assert.Equal(new[] { "5745", "5765", "5785", "5805" }, list.GetSortedList(new DeviceInfo { Bandwidth = Bandwidth._20M }));
            // At 40 MHz each left and right pair becomes its centre: 5745 and 5765 give 5755, 5785
            // and 5805 give 5795.
            Assert.Equal(new[] { "5755", "5795" }, list.GetSortedList(new DeviceInfo { Bandwidth = Bandwidth._40M }));
        }

        [Fact]
        public void OnlyRegularFrequenciesThatMayTransmitAreOffered()
        {
            // Only the first two entries are offered after Auto: 5785 carries 0 in its second
            // field and 5805 has an extra fourth field; fixedfreq=5765 becomes the selected item.
            app.Plug("side=TX", "fixedfreq_support=1", "fixedfreq=5765", "frequencies=5745:1:1,5765:1:2,5785:0:0,5805:1:0:1");
            var box = App.Get<ComboBox>(app.Widget<LinkParametersControl>("LinkParametersControl"), "FrequencyCombobox");
            var items = app.Run(() =>
            {
                var texts = new List<string>();
                TreeIter it;
                if (box.Model.GetIterFirst(out it))
                    do texts.Add((string)box.Model.GetValue(it, 0)); while (box.Model.IterNext(ref it));
                return texts;
            });
            Assert.Equal(new[] { "Auto", "5745MHz", "5765MHz" }, items);
            Assert.Equal("5765MHz", app.Run(() => box.ActiveText));
        }

        [Fact]
        public void FailSafeValuesAreOneSignedByteEachWayAndChangesEnableUpdate()
        {
            app.Run(() =>
            {
                // FailSafeTimeout 2 is expected at timeout index 1 and SBUSRate 15000 at rate
                // index 1; only the first of the 18 channel slots is filled.
                var device = new DeviceInfo { BoardSide = SIDE.TX, HasFailSafe = true, FailSafeTimeout = 2, SBUSRate = 15000 };
                var channels = new SbusFailsafeChannel[18];
                channels[0] = new SbusFailsafeChannel { Type = SBUS_FAILSAFE_CHANNEL_TYPE.SBUS_FAILSAFE_CHANNEL_TYPE_SET, Value = 0x9C };
                device.SetFailSafeData(channels);
                var sbus = new SbusControl();
                sbus.Initialize(device);
                // Reversing the table children puts the first channel row first.
                var rows = App.Get<Table>(sbus, "ChannelSettingsTable").Children.Reverse().Cast<ChannelSettingsItem>().ToArray();

                // 0x9C is shown as the signed byte -100, and the unfilled second slot shows as a
                // channel row.
                Assert.Equal("-100", rows[0].DataEntry.Text);
                Assert.True(rows[0].SetRadioButton.Active);
                Assert.True(rows[1].ChRadioButton.Active);
                Assert.Equal(1, App.Get<ComboBox>(sbus, "TimeoutCombobox").Active);
                Assert.Equal(1, App.Get<ComboBox>(sbus, "SBusRateCombobox").Active);
                // Update stays insensitive until a value differs from the device's.
                Assert.False(App.Get<EventBox>(sbus, "UpdateFailSafeParametersEventbox").Sensitive);

                rows[1].SetRadioButton.Active = true;
                // -5 is stored as 0xFB (256 - 5), and 150 is clamped to 100 in both the entry and
                // the data.
                rows[1].DataEntry.Text = "-5";
                rows[2].SetRadioButton.Active = true;
                rows[2].DataEntry.Text = "150";

                Assert.Equal("100", rows[2].DataEntry.Text);
                Assert.Equal(new byte[] { 0x9C, 0xFB, 100, 0 }, sbus.NewDeviceInfo.FailSafeChannelData.Take(4).ToArray());
                Assert.Equal(new byte[] { 1, 1, 1, 0 }, sbus.NewDeviceInfo.FailSafeChannelUpdate.Take(4).ToArray());
                Assert.True(App.Get<EventBox>(sbus, "UpdateFailSafeParametersEventbox").Sensitive);

                // Any side: 2 s is the second item. No channels held: all 18 are sent as Hold.
                device.BoardSide = SIDE.RX;
                // Initializing again as RX still puts 2 s at index 1; a fresh DeviceInfo with no
                // failsafe data reports Hold for each channel.
                sbus.Initialize(device);
                Assert.Equal(1, App.Get<ComboBox>(sbus, "TimeoutCombobox").Active);
                Assert.All(new DeviceInfo().GetFailSafeData(), c => Assert.Equal(SBUS_FAILSAFE_CHANNEL_TYPE.SBUS_FAILSAFE_CHANNEL_TYPE_HOLD, c.Type));
                sbus.Destroy();
            });
        }

        [Fact]
        public void LinkChangesNeedNeitherALinkModeMapNorABandwidthList()
        {
            app.Run(() =>
            {
                var link = new LinkParametersControl();
                // An RX unit with a null BandwidthList must not throw when its configuration
                // changes, and the link mode box stays hidden.
                link.Initialize(new DeviceInfo { BoardSide = SIDE.RX, Region = Region.INDUSTRIAL, BandwidthList = null });
                link.ConfigurationDataChanged();
                Assert.False(App.Get<ComboBox>(link, "LinkModeCombobox").Visible);
                link.Destroy();
            });
        }

        [Fact]
        public void ClosingTheConnectionReportsOneDisconnectAndNoneWhenNothingIsOpen()
        {
            // A unit is plugged so that Open can succeed; Close before any Open raises no
            // UsbDisconnected, and one after Open raises exactly one.
            app.Plug("side=TX");
            var usb = new UsbConnection();
            int disconnects = 0;
            usb.UsbDisconnected += () => disconnects++;
            usb.Close();
            Assert.Equal(0, disconnects);
            Assert.True(usb.Open());
            usb.Close();
            Assert.Equal(1, disconnects);
        }

        [Fact]
        public void SerialNumbersAreShortenedForTheInfoPanel()
        {
            string Shown(string serial) => app.Run(() =>
            {
                var panel = new InfoPanelControl();
                panel.Initialize(new DeviceInfo { BoardSide = SIDE.TX, InBootMode = false, SerialNumber = serial });
                var text = App.Get<Label>(App.Get<SnTooltipWidget>(panel, "SNWidget"), "SnLabel").Text;
                panel.Destroy();
                return text;
            });

            // Short serials show unchanged, the 15-character one as its last six characters, the
            // 29-character one as 17 characters from its tenth plus "...", and one with '-' as
            // N/A.
            Assert.Equal("TLX12345", Shown("TLX12345"));
            Assert.Equal("012345", Shown("TLX000000012345"));
            Assert.Equal("0123456789ABCDEFG...", Shown("ABCDEFGHI0123456789ABCDEFGHIJ"));
            Assert.Equal("N/A", Shown("TLX-0001"));
        }

        [Fact]
        public void ReceiverRowsListReceiversOnlyWithDeleteButtonsFromAmn2()
        {
            // Two receivers and one transmitter; the TX entry never gets a row.
            var list = new List<RegisteredDeviceInfo>
            {
                new RegisteredDeviceInfo { BoardSide = SIDE.RX, MacId = new byte[6], Sn = "RXS00000000000777" },
                new RegisteredDeviceInfo { BoardSide = SIDE.TX, MacId = new byte[6], Sn = "TXS000000000000001" },
                new RegisteredDeviceInfo { BoardSide = SIDE.RX, MacId = new byte[6], Sn = "RX12345678" },
            };
            string Rows(RegisteredReceiversControl c) => string.Join("|", c.DeviceLabels.Select(l => l.Text));
            bool[] Deletes(RegisteredReceiversControl c) =>
                new[] { "DeleteReceiver1", "DeleteReceiver2", "DeleteReceiver3" }.Select(n => App.Get<EventBox>(c, n).Visible).ToArray();

            app.Run(() =>
            {
                var control = new RegisteredReceiversControl();
                control.Initialize();
                control.OnRegisteredDevicesChange(list, new DeviceInfo { AmnVersion = new System.Version(1, 9, 0) });
                // The 17-character RX serial shows its last eight characters and the shorter one
                // in full; before AMN 2 no delete buttons show.
                Assert.Equal("00000777|RX12345678||", Rows(control));
                Assert.Equal(new[] { false, false, false }, Deletes(control));
                Assert.True(control.Sensitive && control.DeviceExisting);

                // From AMN 2.0 each filled row shows its delete button.
                control.OnRegisteredDevicesChange(list, new DeviceInfo { AmnVersion = new System.Version(2, 0, 0) });
                Assert.Equal(new[] { true, true, false }, Deletes(control));

                // A list without receivers and a null DeviceInfo empty every row, make the control
                // insensitive and hide unregister-all.
                control.OnRegisteredDevicesChange(list.Where(d => d.BoardSide == SIDE.TX).ToList(), null);
                Assert.Equal("|||", Rows(control));
                Assert.False(control.Sensitive || App.Get<EventBox>(control, "UnregisterEventbox").Visible);
                control.Destroy();
            });
        }
    }
}
