/*
 * Displays the connected device's module side, firmware version, product ID and serial number, or
 * a no-connection message when no device is given. Build lays out labels at fixed pixel offsets
 * and hides the data labels. InitializeUI applies theme colours and fonts, and Initialize fills
 * the labels from a DeviceInfo and switches which group is visible. Label positions can be
 * overridden by integer theme properties named after each widget, looked up each time Initialize
 * runs, so any Move that follows such a lookup wins over the theme.
 */
using System;
using System.Linq;
using Gtk;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Shared;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public class InfoPanelControl : Gtk.Bin
	{
        private Gtk.Fixed InfoPanelFixed;
        private Gtk.Image InfoPanelBackground;
        private Gtk.Label ConnectedDeviceLabel;
        private Gtk.Label ModuleTextLabel;
        private Gtk.Label FWTextLabel;
        private Gtk.Label ModuleLabel;
        private Gtk.Label FWLabel;
        private Gtk.Label ProductLabel;
        private Gtk.Label NoConnectionLabel2;
        private Gtk.Label ProductTextLabel;
        private Gtk.Label NoConnectionLabel1;
        private Gtk.Label SNTextLabel;
        /// <summary>
        /// Shows a possibly shortened serial number, with the full value passed as the second
        /// argument of SetText.
        /// </summary>
        private SnTooltipWidget SNWidget;
        private Gtk.Label SubRegionLabel;

		public InfoPanelControl ()
		{
            Build ();
		}

		public void InitializeUI()
		{
            // The first no-connection line is drawn in red; the other labels take the theme's
            // MainForeground colour.
            NoConnectionLabel1.ModifyFg(StateType.Normal, new Gdk.Color(255, 0, 0));
		    NoConnectionLabel1.ModifyFont(FontCreator.GetHeaderFont(12));
            ConnectedDeviceLabel.ModifyFont(FontCreator.GetHeaderFont(12));
		    Gdk.Color fgColor = new Gdk.Color(0, 0, 0); Gdk.Color.Parse(BrandingResourceResolver.GetThemeProperty("MainForeground"), ref fgColor);
            SNWidget.Color = fgColor;
		    NoConnectionLabel2.ModifyFg(StateType.Normal, fgColor);
		    ConnectedDeviceLabel.ModifyFg(StateType.Normal, fgColor);
            ModuleLabel.ModifyFg(StateType.Normal, fgColor);
		    ModuleTextLabel.ModifyFg(StateType.Normal, fgColor);
		    SNTextLabel.ModifyFg(StateType.Normal, fgColor);
		    FWLabel.ModifyFg(StateType.Normal, fgColor);
		    FWTextLabel.ModifyFg(StateType.Normal, fgColor);
		    ProductTextLabel.ModifyFg(StateType.Normal, fgColor);
		    ProductLabel.ModifyFg(StateType.Normal, fgColor);
		    SubRegionLabel.ModifyFg(StateType.Normal, fgColor);

            ModuleLabel.ModifyFont(FontCreator.GetNormalFont());
            ModuleTextLabel.ModifyFont(FontCreator.GetBoldFont());
            SNWidget.Font = FontCreator.GetNormalFont(); SNTextLabel.ModifyFont(FontCreator.GetBoldFont());
            FWLabel.ModifyFont(FontCreator.GetNormalFont()); SubRegionLabel.ModifyFont(FontCreator.GetNormalFont()); FWTextLabel.ModifyFont(FontCreator.GetBoldFont()); 
            ProductLabel.ModifyFont(FontCreator.GetNormalFont()); ProductTextLabel.ModifyFont(FontCreator.GetBoldFont());

            // Applies any theme position override to the second no-connection line once, since
            // Initialize never repositions it.
            InitLabelPosition(NoConnectionLabel2);
            NoConnectionLabel2.Text = BrandingResourceResolver.GetString("NoConnection");
            NoConnectionLabel2.ModifyFont(FontCreator.GetHeaderFont(9));
		}

		public void Initialize (DeviceInfo deviceInfo, bool UIUpdatingInProgress = false)
		{
            bool isShowed = deviceInfo != null;
		    // Device data is filled in only when a device exists and no UI update is running;
		    // otherwise the placeholder branch shows "Getting data...".
		    if (!UIUpdatingInProgress && isShowed)
		    {
		        string amnVer = deviceInfo.IsAmnValid ? string.Format("{0}.{1}.{2}", deviceInfo.AmnVersion.Major, deviceInfo.AmnVersion.Minor, deviceInfo.AmnVersion.Build) : "N/A";
		        string sn = deviceInfo.SerialNumber ?? "N/A";

                // Only RX and TX map to branded strings; any other board side shows N/A.
                var side = deviceInfo.BoardSide == SIDE.RX ? BrandingResourceResolver.GetString("RX") :
                       deviceInfo.BoardSide == SIDE.TX ? BrandingResourceResolver.GetString("TX") : "N/A";

                ModuleLabel.Text = side;
                FWTextLabel.Text = "Firmware Version:";
                // With the long "Firmware Version:" caption, the value sits further right than in
                // the placeholder branch (230). The theme lookup at the end of this branch can
                // still replace this position.
                InfoPanelFixed.Move(FWLabel, 265, 100);
                FWLabel.Text = amnVer;

                string sNText = sn;
                // Any non-alphanumeric character, such as the '/' in the "N/A" fallback, turns the
                // whole value into N/A. An empty serial passes this test and stays empty.
                if (!sNText.All(char.IsLetterOrDigit))
				{
					sNText = "N/A";
				}

                // The first nine characters are dropped and the rest is capped at 17 characters
                // plus an ellipsis. A 12-character serial keeps its last 3 characters; a
                // 30-character one keeps characters 10 to 26 followed by "...".
                if (sNText.Length > 9)
                {
                    sNText = sNText.Substring(9);
                }
                if (sNText.Length > 17)
                {
                    sNText = sNText.Substring(0, 17) + "...";
                }
                // The tooltip text uses the raw serial, so it is just "SN:" when SerialNumber is
                // null.
                SNWidget.SetText(sNText, "SN:" + deviceInfo.SerialNumber);
                // When this test fails, the label keeps its previous text; only the placeholder
                // branch clears it.
                if (BrandingResourceResolver.CheckFeature("ShowSubregion") && deviceInfo.InBootMode == false)
                {
                    InfoPanelFixed.Move(SubRegionLabel, 275, 85);
                    // The sub-region enum is shown as its numeric value in brackets, for example
                    // "(3)".
                    SubRegionLabel.Text = string.Format("({0})", (int)deviceInfo.SubRegion);
                }
                ProductLabel.Text = string.IsNullOrEmpty(deviceInfo.ProductID) ? "N/A" : deviceInfo.ProductID;

                InitLabelPosition(FWLabel);

            } else {
                // Here the theme lookup comes first and the Move below overrides it, so FWLabel
                // ends at 230,100 regardless of theme.
                InitLabelPosition(FWLabel);
                SubRegionLabel.Text = string.Empty;
                FWTextLabel.Text = "FW Version:";
                InfoPanelFixed.Move(FWLabel, 230, 100);
                // The chained assignment sets all three value labels to the same placeholder.
                ProductLabel.Text = FWLabel.Text = ModuleLabel.Text = "Getting data...";
                SNWidget.SetText("Getting data...", string.Empty);
            }

		    InfoPanelBackground.Pixbuf = Utils.ResolveImage(isShowed ? "back_usb_on" : "back_no_usb");
		    // Data labels and the serial widget are visible exactly when a device is present, and
		    // both no-connection labels exactly when it is not.
		    ConnectedDeviceLabel.Visible =  ModuleTextLabel.Visible = FWTextLabel.Visible = SNTextLabel.Visible = 
            ProductTextLabel.Visible = ModuleLabel.Visible = FWLabel.Visible = ProductLabel.Visible = SNWidget.Visible = isShowed;
            NoConnectionLabel1.Visible = NoConnectionLabel2.Visible = !isShowed;

            InitLabelPosition(ModuleTextLabel);
            InitLabelPosition(ModuleLabel);
            InitLabelPosition(FWTextLabel);
            InitLabelPosition(ProductTextLabel);
            InitLabelPosition(ProductLabel);
            InitLabelPosition(ConnectedDeviceLabel);
        }

        private void InitLabelPosition(Label label)
        {
            InitWidgetPosition(InfoPanelFixed, label);
        }

        /// <summary>
        /// Reads theme properties "&lt;name&gt;_X" and "&lt;name&gt;_Y", for example "FWLabel_X",
        /// using the widget's Name set in Build. A missing or non-integer value leaves that
        /// coordinate unchanged. The container must be a Fixed holding the widget, or the cast
        /// throws.
        /// </summary>
        private void InitWidgetPosition(Container container, Widget widget)
        {
            var widgetChild = (Fixed.FixedChild)container[widget];

            Action<string, Action<int>> trySetPosition = (positionParam, setter) =>
                {
                    int value;
                    if (int.TryParse(BrandingResourceResolver.GetThemeProperty(string.Format("{0}_{1}", widgetChild.Child.Name, positionParam)), out value))
                    {
                        setter(value);
                    }
                };

            trySetPosition("X", value => widgetChild.X = value);
            trySetPosition("Y", value => widgetChild.Y = value);
        }

        protected virtual void Build()
        {
            Stetic.Gui.Initialize(this);
            Stetic.BinContainer.Attach(this);
            Name = "Tallarix.InfoPanelControl";

            InfoPanelFixed = new Fixed { Name = "InfoPanelFixed", HasWindow = false };

            InfoPanelBackground = new Gtk.Image { Name = "InfoPanelBackground", Xalign = 0f };
            InfoPanelBackground.Pixbuf = Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.FirmwareUpgrade.back_usb_on.png");
            InfoPanelFixed.Add(InfoPanelBackground);

            ConnectedDeviceLabel = new Label { Name = "ConnectedDeviceLabel", LabelProp = "Connected Device", UseMarkup = true };
            InfoPanelFixed.Put(ConnectedDeviceLabel, 155, 8);

            ModuleTextLabel = new Label { Name = "ModuleTextLabel", LabelProp = "Module:" };
            InfoPanelFixed.Put(ModuleTextLabel, 155, 45);

            FWTextLabel = new Label { Name = "FWTextLabel", LabelProp = "Firmware Version:" };
            InfoPanelFixed.Put(FWTextLabel, 155, 100);

            ModuleLabel = new Label { Name = "ModuleLabel" };
            InfoPanelFixed.Put(ModuleLabel, 205, 45);

            FWLabel = new Label { Name = "FWLabel" };
            InfoPanelFixed.Put(FWLabel, 280, 100);

            ProductLabel = new Label { Name = "ProductLabel" };
            InfoPanelFixed.Put(ProductLabel, 376, 100);

            NoConnectionLabel2 = new Label { Name = "NoConnectionLabel2", LabelProp = "Please connect the Air/Ground unit with a USB cable. " };
            InfoPanelFixed.Put(NoConnectionLabel2, 150, 75);

            ProductTextLabel = new Label { Name = "ProductTextLabel", LabelProp = "Product:" };
            InfoPanelFixed.Put(ProductTextLabel, 322, 100);

            NoConnectionLabel1 = new Label { Name = "NoConnectionLabel1", LabelProp = "No USB connection." };
            InfoPanelFixed.Put(NoConnectionLabel1, 235, 50);

            SNTextLabel = new Label { Name = "SNTextLabel", LabelProp = "SN:" };
            InfoPanelFixed.Put(SNTextLabel, 322, 45);

            SNWidget = new SnTooltipWidget();
            SNWidget.Events = Gdk.EventMask.ButtonPressMask;
            SNWidget.Name = "SNWidget";
            InfoPanelFixed.Put(SNWidget, 345, 45);

            SubRegionLabel = new Label { Name = "SubRegionLabel" };
            InfoPanelFixed.Put(SubRegionLabel, 266, 100);

            // ShowAll makes every child visible, and then the data labels and the panel are hidden
            // until Initialize sets visibility. The serial widget, sub-region and no-connection
            // labels stay shown inside the hidden panel.
            Add(InfoPanelFixed);
            if (Child != null)
            {
                Child.ShowAll();
            }
            ConnectedDeviceLabel.Hide();
            ModuleTextLabel.Hide();
            FWTextLabel.Hide();
            ModuleLabel.Hide();
            FWLabel.Hide();
            ProductLabel.Hide();
            ProductTextLabel.Hide();
            SNTextLabel.Hide();
            Hide();
        }
	}
}
