/*
 * Shows device health and firmware-upgrade status, with an image button whose visibility depends
 * on device state and on update-check results. Initialize sets the label and button from a
 * DeviceInfo. In online mode with a healthy device it raises CheckForNewVersion, whose subscriber
 * reports back through OnNewVersionResponse. A failed check starts a five-second timer that raises
 * the same event again with the stored device snapshot. Pointer enter and leave swap the button
 * image, and a press is forwarded as UpgradeButtonClick.
 */
using System;
using Gtk;
using Shared;
using Gdk;
using EventArgs = System.EventArgs;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public class FWUpgradePanel : Gtk.Bin
	{
        public delegate void CheckDeviceEventHandler(DeviceInfo deviceinfo);
        /// <summary>
        /// Raised with the cloned snapshot in _lastDeviceInfo, both from Initialize and from the
        /// retry timer.
        /// </summary>
        public event CheckDeviceEventHandler CheckForNewVersion;
        /// <summary>
        /// Copy of the most recent non-null DeviceInfo; a later Initialize(null) leaves it
        /// unchanged, so a pending retry still reports the last known device.
        /// </summary>
        private DeviceInfo _lastDeviceInfo;

        private Gtk.Fixed UpgradePanelFixed;
        private Gtk.Image UpgradePanelBackground;
        private Gtk.Label DeviceStatusLabel;
        private Gtk.EventBox UpgradeFWEventBox;
        private Gtk.Image UpgradeButtonImage;

		public FWUpgradePanel()
		{
            Build ();
		}

		public void InitializeUI()
		{
            // fgColor starts as black and is handed by reference to Parse together with the
            // theme's MainForeground string.
            Gdk.Color fgColor = new Gdk.Color(0, 0, 0); Gdk.Color.Parse(BrandingResourceResolver.GetThemeProperty("MainForeground"), ref fgColor);
            DeviceStatusLabel.ModifyFont(FontCreator.GetHeaderFont(11));
		    DeviceStatusLabel.ModifyFg(StateType.Normal, fgColor);
		}

		public bool UpgradeButtonEnabled
		{
			// Sensitivity is separate from visibility: Initialize and OnNewVersionResponse toggle
			// Visible on the same event box, not this flag.
			get => UpgradeFWEventBox.Sensitive;
            set => UpgradeFWEventBox.Sensitive = value;
        }
		
		public string StatusLabel{set => DeviceStatusLabel.Text = value;}

        public void Initialize (DeviceInfo deviceInfo, bool uiUpdatingInProgress = false)
        {
            if (deviceInfo != null)
            {
                _lastDeviceInfo = deviceInfo.Clone();
            }

            bool isShowed = deviceInfo != null;
            // The panel is hidden when no device is supplied, but the image updates at the end of
            // the method still run.
            Visible = isShowed;
            if (isShowed)
            {                 
	            DeviceStatusLabel.Text = deviceInfo.IsDeviceOk ? "Device is OK" : "Problem with the device\nPress the button to upgrade the firmware";
                // Only online mode with the OnlineMode feature consults the server; otherwise the
                // button is offered directly. On a healthy device the button keeps its current
                // visibility until OnNewVersionResponse decides.
                if (OperationMode.Get() == OperationModeEnum.Online && BrandingResourceResolver.CheckFeature("OnlineMode"))
                {
                    if (deviceInfo.IsDeviceOk)
                    {
                        if (CheckForNewVersion != null)
                        {
                            CheckForNewVersion(_lastDeviceInfo);
                        }
                    }
                    else
                    {
                        DeviceStatusLabel.Text = "Problem with the device\nPress the button to upgrade the firmware";
                        UpgradeFWEventBox.Visible=true;
                    }
                }
                else
                {
                    UpgradeFWEventBox.Visible=true;
                }
                // Checked after the branch above, so an unknown board side overrides the text and
                // button state set there.
                if (deviceInfo.BoardSide == SIDE.UNKNOWN)
                {
                    DeviceStatusLabel.Text = "Problem with the device\nPut device into bootloader mode and try again";
                    UpgradeFWEventBox.Visible = false;
                }
				// An update already in progress hides the button, whatever the earlier checks
				// chose.
				if(uiUpdatingInProgress)
				{
					UpgradeFWEventBox.Visible=false;
				}
                
            }

			// True when there is no device or an update is in progress; either case replaces the
			// status text with the checking message.
			if (!(!uiUpdatingInProgress && isShowed))
			{
				DeviceStatusLabel.Text = "Checking Device...";
			}

            UpgradePanelBackground.Pixbuf = Utils.ResolveImage("back_new_version_available");
            // Resets the button to its non-hover image; the enter and leave handlers switch it
            // afterwards.
            UpgradeButtonImage.Pixbuf = Utils.ResolveImage("upgrade_button_disable");
        }

		public void OnNewVersionResponse(bool isSuccess, bool isNewVersionExists, string version, string failureMsg)
		{
            if (isSuccess)
            {
                // On success the button appears only when a newer version exists; for example,
                // version "1.4.2" gives "Newer Firmware Version Exists 1.4.2".
                UpgradeFWEventBox.Visible = isNewVersionExists;
                DeviceStatusLabel.Text = isNewVersionExists ?
                    "Newer Firmware Version Exists " + version :
                    "Firmware Version is Up to Date";
            }
            else
            {
                string failure = failureMsg;
                // Server messages are matched by prefix, and anything else is reported as a
                // connection problem. failureMsg must be non-null here, since StartsWith is called
                // on it.
                if (failure.StartsWith("Product not found"))
                {
                    failure = "Unable to locate TALLARIX module on server.";
                }
                else if (failure.StartsWith("No version file set to specified product"))
                {
                    failure = "Unable to locate TALLARIX version on server.";
                }
                else
                {
                    failure = "No server connection!\r\nPlease check your Internet connection.";
                }
                DeviceStatusLabel.Text = failure;

                // A new timer is created per failure and fires once, because timer_Tick stops it
                // and detaches its handler. With no SynchronizingObject set, Elapsed is raised on
                // a thread-pool thread.
                var checkTimer = new Timer { Interval = 5000 };
                checkTimer.Elapsed += new ElapsedEventHandler(timer_Tick);
                checkTimer.Enabled = true;

                UpgradeFWEventBox.Visible = false;
            }
		}

        private void timer_Tick(object sender, ElapsedEventArgs e)
        {
            // sender is the timer created in OnNewVersionResponse.
            var t = (Timer)sender;
            t.Stop();
            t.Elapsed -= new ElapsedEventHandler(timer_Tick);
            if (CheckForNewVersion != null)
            {
                CheckForNewVersion(_lastDeviceInfo);
            }
        }

        public event EventHandler UpgradeButtonClick;
        protected void OnUpgradeFwEventBoxEnterNotifyEvent(object o, EnterNotifyEventArgs args)
        {
            UpgradeButtonImage.Pixbuf = Utils.ResolveImage("upgrade_button_enables");
        }

        protected void OnUpgradeFwEventBoxLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
        {
            UpgradeButtonImage.Pixbuf = Utils.ResolveImage("upgrade_button_disable");
        }

        protected void OnUpgradeFwEventBoxButtonPressEvent(object o, ButtonPressEventArgs args)
        {
            // The GTK ButtonPressEventArgs are passed through as the EventArgs of
            // UpgradeButtonClick.
            if (UpgradeButtonClick != null)
                UpgradeButtonClick(this, args);
        }

        protected virtual void Build()
        {
            Stetic.Gui.Initialize(this);
            Stetic.BinContainer.Attach(this);
            Name = "Tallarix.FWUpgradePanel";

            UpgradePanelFixed = new Gtk.Fixed { Name = "UpgradePanelFixed", HasWindow = false };

            UpgradePanelBackground = new Gtk.Image { Name = "UpgradePanelBackground" };
            // Fixed.Add places the background at 0,0, so the label and button sit at fixed offsets
            // over it.
            UpgradePanelBackground.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.FirmwareUpgrade.back_new_version_available.png");
            UpgradePanelFixed.Add(UpgradePanelBackground);

            DeviceStatusLabel = new Gtk.Label { Name = "DeviceStatusLabel", LabelProp = "Device is OK!" };
            UpgradePanelFixed.Put(DeviceStatusLabel, 25, 25);

            UpgradeFWEventBox = new Gtk.EventBox { Name = "UpgradeFWEventBox", VisibleWindow = false };
            UpgradeButtonImage = new Gtk.Image { Name = "UpgradeButtonImage", Xalign = 0f };
            UpgradeButtonImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.FirmwareUpgrade.upgrade_button_disable.png");
            UpgradeFWEventBox.Add(UpgradeButtonImage);
            UpgradePanelFixed.Put(UpgradeFWEventBox, 340, 17);

            Add(UpgradePanelFixed);
            if (Child != null)
            {
                Child.ShowAll();
            }
            // ShowAll made every child visible, so the button and the panel itself are hidden
            // again here; Initialize decides when each reappears.
            UpgradeFWEventBox.Hide();
            Hide();
            UpgradeFWEventBox.EnterNotifyEvent += OnUpgradeFwEventBoxEnterNotifyEvent;
            UpgradeFWEventBox.LeaveNotifyEvent += OnUpgradeFwEventBoxLeaveNotifyEvent;
            UpgradeFWEventBox.ButtonPressEvent += OnUpgradeFwEventBoxButtonPressEvent;
        }
    }
}
