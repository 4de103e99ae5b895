/*
 * Edits a device's fail-safe settings through a timeout combobox, an S.BUS rate combobox and
 * sixteen channel rows. Initialize keeps the loaded DeviceInfo and a clone of it. Each combobox
 * change or row event runs ConfigurationDataChanged, which rewrites the clone from the widgets and
 * enables Update only if the clone differs from the original. Clicking Update refreshes the clone
 * once more and raises UpdateClick so the owner can act on NewDeviceInfo. The ignore flag and a
 * null DeviceInfo both stop that rebuild while code itself is setting widget state.
 */
using System;
using System.Linq;

using Gtk;

using Shared;

namespace Tallarix
{
    [System.ComponentModel.ToolboxItem(true)]
    public partial class SbusControl : Gtk.Bin
    {
        #region Members

        /// <summary>
        /// Values as loaded from the device, used as the baseline for change detection; null until
        /// Initialize accepts a device with fail-safe support.
        /// </summary>
        public DeviceInfo DeviceInfo;
        /// <summary>
        /// Clone of DeviceInfo that ConfigurationDataChanged overwrites from the widgets; owners
        /// read it after UpdateClick.
        /// </summary>
        public DeviceInfo NewDeviceInfo;
        /// <summary>
        /// Set while code assigns combobox state, so the Changed handlers it triggers skip
        /// ConfigurationDataChanged.
        /// </summary>
        private bool _ignoreSettingSelectedIndex;

        #endregion

        #region ctors

        public SbusControl()
        {
            Build();
            int index = 0;
            while (index < 16)
            {
                // Row numbers are 1-based. The row index selects the table row, spanning index to
                // index+1 in column 0..1.
                var item = new ChannelSettingsItem((uint)index + 1);
                // Both row events feed the same change check as the comboboxes.
                item.ChRadioChanged += ConfigurationDataChanged;
                item.DataChanged += ConfigurationDataChanged;
                ChannelSettingsTable.Attach(item, 0, 1, (uint)index, (uint)index + 1);
                index++;
            }
            TimeoutTooltip.SetText("Set SBUS fail safe timeout");
            SbusRateTooltip.SetText("Manually setting the out coming Gimbal SBUS Bit-Rate");
            ChannelSettingsTooltip.SetText("Select for each channel if Hold (keep last value) or Set (custom value) \n" +
                                      "Custom value should be -100 to 100");
        }

        #endregion

        #region Public Functions

        public void InitializeUI()
        {
            UpdateLabel.ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255));
            // The Update label's y position is 202 on Windows and 204 elsewhere.
            FailSafeParametersFixed.Move(UpdateLabel, 199, Utils.IsItWindows() ? 202 : 204);
            UpdateLabel.ModifyFont(FontCreator.GetBoldFont());
            FailSafeParametersHeaderLabel.ModifyFont(FontCreator.GetHeaderFont(10));
            ChannelSettingsHeaderLabel.ModifyFont(FontCreator.GetHeaderFont(10));
            ChannelTableHeaderLabel.ModifyFont(FontCreator.GetHeaderFont(9));
        }

        #endregion

        #region Private Functions

        public event EventHandler UpdateClick;

        protected void OnUpdateFailSafeParametersEventboxEnterNotifyEvent(object o, EnterNotifyEventArgs args)
        {
            UpdateFailSafeParametersImage.Pixbuf = Utils.ResolveImage("update_button_blue");
        }

        protected void OnUpdateFailSafeParametersEventboxLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
        {
            UpdateFailSafeParametersImage.Pixbuf = Utils.ResolveImage("update_button_green");
        }

        public void SetTable(DeviceInfo device)
        {
            // Device slot k pairs with Children[length - k]. With 16 rows, length is 15, so slot 0
            // goes to the last child and slot 15 to the first. ConfigurationDataChanged walks the
            // same order, so values written back land in the slots they came from.
            int length = ChannelSettingsTable.Children.Length - 1;
            for (int i = length; i >= 0; i--)
            {
                ((ChannelSettingsItem)ChannelSettingsTable.Children[i]).ChRadioButton.Active = Convert.ToBoolean(device.FailSafeChannelUpdate[length - i]);
                ((ChannelSettingsItem)ChannelSettingsTable.Children[i]).SetRadioButton.Active = Convert.ToBoolean(device.FailSafeChannelUpdate[length - i]);

                if (((ChannelSettingsItem)ChannelSettingsTable.Children[i]).SetRadioButton.Active)
                {
                    // Stored bytes are signed; see ByteToInt.
                    var intValue = ByteToInt(device.FailSafeChannelData[length - i]);
                    ((ChannelSettingsItem)ChannelSettingsTable.Children[i]).DataEntry.Text = intValue.ToString();
                    ((ChannelSettingsItem)ChannelSettingsTable.Children[i]).DataEntry.Sensitive = true;
                }
            }
        }

        private int ByteToInt(byte b)
        {
            // Reads the byte as signed 8-bit: when the high bit is set, it is cleared and 128 is
            // subtracted. Example: 0x9C clears to 28, and 28 − 128 = −100, while 0x64 returns 100
            // unchanged.
            if ((b & 0x80) > 0)
            {
                b = (byte)(b & ~0x80); // set sign bit to 0  
                return b - 128;
            }
            else
            {
                return b;
            }
        }

        private void Reset()
        {
            // A null DeviceInfo and the flag both make ConfigurationDataChanged return early while
            // the widgets go back to their defaults.
            DeviceInfo = NewDeviceInfo = null;
            _ignoreSettingSelectedIndex = true;
            TimeoutCombobox.Active = SBusRateCombobox.Active = 0;
            ResetTable();
            _ignoreSettingSelectedIndex = false;
        }

        private void ResetTable()
        {
            // Every table child is cast to ChannelSettingsItem, so the table must hold nothing
            // else. Each row returns to Hold with an empty, disabled entry.
            foreach (ChannelSettingsItem item in ChannelSettingsTable)
            {
                item.ChRadioButton.Active = true;
                item.SetRadioButton.Active = item.DataEntry.Sensitive = false;
                item.DataEntry.Text = string.Empty;
            }
        }

        public void EnableComboboxes(bool isEnabled)
        {
            TimeoutCombobox.Sensitive = SBusRateCombobox.Sensitive = isEnabled;
        }

        public void Initialize(DeviceInfo device)
        {
            // Devices without fail-safe hide the whole control; the images below are reloaded
            // either way.
            if (device != null && device.HasFailSafe)
            {
                Reset();
                SetComboboxes(device);
                SetTable(device);
                // DeviceInfo is assigned only after the widgets are filled, so row events raised
                // by SetTable find it null and skip the rebuild. The clone starts equal, so Update
                // stays disabled. SetValues must come after this assignment because it reads
                // DeviceInfo.
                this.DeviceInfo = device;
                NewDeviceInfo = device.Clone();

                UpdateFailSafeParametersEventbox.Sensitive =
                UpdateLabel.Sensitive = false;
                Visible = true;
                SetValues(device);
            }
            else
            {
                Visible = false;
            }
            FailSafeParametersBackgroundImage.Pixbuf = Utils.ResolveImage("back_link_parameters");
            UpdateFailSafeParametersImage.Pixbuf = Utils.ResolveImage("update_button_green");
            image2.Pixbuf = Utils.ResolveImage("back_channel_settings");
        }

        protected void OnUpdateFailSafeParametersEventboxButtonPressEvent(object o, ButtonPressEventArgs args)
        {
            // Refreshes NewDeviceInfo from the widgets so UpdateClick handlers see current values.
            ConfigurationDataChanged();
            if (UpdateClick != null)
                UpdateClick(this, args);
        }

        private void SetValues(DeviceInfo device)
        {
            // Only the TX side is handled here. The timeout index is the timeout minus one. The
            // rate combobox stays visible only for 6300 or 15000, since selectedIndex is used for
            // nothing else.
            if (device.BoardSide == SIDE.TX)
            {
                _ignoreSettingSelectedIndex = true;
                TimeoutCombobox.Active = device.FailSafeTimeout - 1;
                int selectedIndex;
               
                switch (DeviceInfo.SBUSRate)
                {
                    case 6300:
                        selectedIndex = 0;
                        break;
                   
                    case 15000:
                        selectedIndex = 1;
                        break;
                   
                    default:
                        selectedIndex = -1;
                        break;
                }

                SBusRateCombobox.Visible = selectedIndex != -1;  
                _ignoreSettingSelectedIndex = false;
            }
        }

        private void SetComboboxes(DeviceInfo device)
        {
            _ignoreSettingSelectedIndex = true;
            // Timeouts 1 to 3 map to indices 0 to 2. Any rate other than 6300 selects the 15000
            // entry.
            TimeoutCombobox.Active = device.FailSafeTimeout - 1;

            //Sbus Rate manual selection
            SBusRateCombobox.Active = device.SBUSRate == 6300 ? 0 : 1;
            _ignoreSettingSelectedIndex = false;
        }

        private void ConfigurationDataChanged()
        {
            if (_ignoreSettingSelectedIndex || DeviceInfo == null)
                return;

            if (DeviceInfo != null)
            {
                bool isChanged = false;
                // Inverse of SetComboboxes: index 0 becomes 6300, and any other index becomes
                // 15000.
                NewDeviceInfo.FailSafeTimeout = TimeoutCombobox.Active + 1;
                isChanged |= NewDeviceInfo.FailSafeTimeout != this.DeviceInfo.FailSafeTimeout;
                NewDeviceInfo.SBUSRate = SBusRateCombobox.Active == 0 ? 6300 : 15000;
                isChanged |= NewDeviceInfo.SBUSRate != this.DeviceInfo.SBUSRate;
                int length = ChannelSettingsTable.Children.Length - 1;
                int j = 0;
                int value;

                // j counts up while i counts down, matching the slot order used by SetTable.
                for (int i = length; i >= 0; i--)
                {
                    Console.WriteLine(((ChannelSettingsItem)ChannelSettingsTable.Children[i]).Header + " " + ((ChannelSettingsItem) ChannelSettingsTable.Children[i]).DataEntry.Text);
                    // Hold rows have empty text and store 0. Values are clamped to −100..100 again
                    // in case the entry text has not been corrected yet.
                    if (!int.TryParse(((ChannelSettingsItem) ChannelSettingsTable.Children[i]).DataEntry.Text,
                                     out value))
                        value = 0;

                    if (value > 100)
                        value = 100;
                    else if (value < -100)
                        value = -100;
                    
                    // Keeps the lowest byte of the int; on little-endian systems −100 gives 0x9C,
                    // which ByteToInt turns back into −100.
                    NewDeviceInfo.FailSafeChannelData[j] = BitConverter.GetBytes(value)[0];

                    // The update flag is 1 for a Set row and 0 for Hold.
                    NewDeviceInfo.FailSafeChannelUpdate[j] =
                        Convert.ToByte(((ChannelSettingsItem) ChannelSettingsTable.Children[i]).SetRadioButton.Active);
                    j++;
                }

                // Any difference in timeout, rate, flags or data enables Update, and a change the
                // user undoes disables it again.
                isChanged |= !NewDeviceInfo.FailSafeChannelUpdate.SequenceEqual(this.DeviceInfo.FailSafeChannelUpdate);
                isChanged |= !NewDeviceInfo.FailSafeChannelData.SequenceEqual(this.DeviceInfo.FailSafeChannelData);
                UpdateFailSafeParametersEventbox.Sensitive =
                UpdateLabel.Sensitive = isChanged;
            }
        }

        protected void OnTimeoutComboboxChanged(object sender, EventArgs e)
        {
            ConfigurationDataChanged();
        }

        #endregion

        protected void OnSBusRateComboboxChanged(object sender, EventArgs e)
        {
            ConfigurationDataChanged();
        }

        public void ClosePopups()
        {
            // Closes any open combobox lists.
            TimeoutCombobox.Popdown();
            SBusRateCombobox.Popdown();
        }
    }
}
