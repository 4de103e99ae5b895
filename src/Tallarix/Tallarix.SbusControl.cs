/*
 * Builds the fail-safe panel at fixed pixel positions: a background image, header, timeout and
 * S.BUS rate comboboxes, and an Update button made from an event box holding an image with a label
 * laid over it. It also adds a channel panel image with its headers, a scrolled table that
 * SbusControl fills with rows, and three tooltip widgets. After ShowAll, the Update button, its
 * label and the control itself are hidden, and event handlers are attached last.
 */
namespace Tallarix
{
    public partial class SbusControl
    {
        private Gtk.Fixed FailSafeParametersFixed;
        private Gtk.Image FailSafeParametersBackgroundImage;
        private Gtk.Label FailSafeParametersHeaderLabel;
        private Gtk.ComboBox TimeoutCombobox;
        private Gtk.EventBox UpdateFailSafeParametersEventbox;
        private Gtk.Image UpdateFailSafeParametersImage;
        private Gtk.Label UpdateLabel;
        private Gtk.Image image2;
        private Gtk.Label ChannelTableHeaderLabel;
        private Gtk.Label ChannelSettingsHeaderLabel;
        private Gtk.ScrolledWindow GtkScrolledWindow;
        private Gtk.Table ChannelSettingsTable;
        private TooltipWidget TimeoutTooltip;
        private TooltipWidget ChannelSettingsTooltip;
        private Gtk.ComboBox SBusRateCombobox;
        private TooltipWidget SbusRateTooltip;

        protected virtual void Build()
        {
            Stetic.Gui.Initialize(this);
            Stetic.BinContainer.Attach(this);
            this.Name = "Tallarix.SbusControl";

            FailSafeParametersFixed = new Gtk.Fixed();
            FailSafeParametersFixed.Name = "FailSafeParametersFixed";
            FailSafeParametersFixed.HasWindow = false;

            // Added first at the default position 0,0, so later children are drawn over it.
            FailSafeParametersBackgroundImage = new Gtk.Image();
            FailSafeParametersBackgroundImage.Name = "FailSafeParametersBackgroundImage";
            FailSafeParametersBackgroundImage.Pixbuf = Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.back_link_parameters.png");
            FailSafeParametersFixed.Add(FailSafeParametersBackgroundImage);

            FailSafeParametersHeaderLabel = new Gtk.Label();
            FailSafeParametersHeaderLabel.Name = "FailSafeParametersHeaderLabel";
            FailSafeParametersHeaderLabel.LabelProp = "Fail Safe Parameters";
            FailSafeParametersFixed.Add(FailSafeParametersHeaderLabel);
            var headerChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[FailSafeParametersHeaderLabel];
            headerChild.X = 20;
            headerChild.Y = 12;

            // Item order fixes the mapping used elsewhere: index i means a timeout of i+1 seconds.
            TimeoutCombobox = Gtk.ComboBox.NewText();
            TimeoutCombobox.AppendText("Timeout: 1 sec");
            TimeoutCombobox.AppendText("Timeout: 2 sec");
            TimeoutCombobox.AppendText("Timeout: 3 sec");
            TimeoutCombobox.WidthRequest = 200;
            TimeoutCombobox.HeightRequest = 25;
            TimeoutCombobox.Name = "TimeoutCombobox";
            TimeoutCombobox.HasFrame = false;
            FailSafeParametersFixed.Add(TimeoutCombobox);
            var timeoutChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[TimeoutCombobox];
            timeoutChild.X = 20;
            timeoutChild.Y = 50;

            // The invisible event box only catches clicks and pointer enter/leave for the image it
            // holds. Making it insensitive stops Update from being pressed.
            UpdateFailSafeParametersEventbox = new Gtk.EventBox();
            UpdateFailSafeParametersEventbox.WidthRequest = 110;
            UpdateFailSafeParametersEventbox.HeightRequest = 30;
            UpdateFailSafeParametersEventbox.Name = "UpdateFailSafeParametersEventbox";
            UpdateFailSafeParametersEventbox.VisibleWindow = false;

            UpdateFailSafeParametersImage = new Gtk.Image();
            UpdateFailSafeParametersImage.Name = "UpdateFailSafeParametersImage";
            UpdateFailSafeParametersImage.Pixbuf = Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
            UpdateFailSafeParametersEventbox.Add(UpdateFailSafeParametersImage);
            FailSafeParametersFixed.Add(UpdateFailSafeParametersEventbox);
            var updateBoxChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[UpdateFailSafeParametersEventbox];
            updateBoxChild.X = 165;
            updateBoxChild.Y = 195;

            UpdateLabel = new Gtk.Label();
            UpdateLabel.Name = "UpdateLabel";
            UpdateLabel.LabelProp = "Update";
            FailSafeParametersFixed.Add(UpdateLabel);
            var updateLabelChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[UpdateLabel];
            // The label sits over the 110x30 button area at 165,195; InitializeUI later moves it
            // to y 202 or 204.
            updateLabelChild.X = 199;
            updateLabelChild.Y = 198;

            image2 = new Gtk.Image();
            image2.Name = "image2";
            image2.Pixbuf = Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.FailSafe.back_channel_settings.png");
            FailSafeParametersFixed.Add(image2);
            var imageChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[image2];
            // Channel panel background at x 295; the channel headers and table are placed over it.
            imageChild.X = 295;

            ChannelTableHeaderLabel = new Gtk.Label();
            ChannelTableHeaderLabel.Name = "ChannelTableHeaderLabel";
            // Spaces in this text align the column titles with the row widgets' x positions.
            ChannelTableHeaderLabel.LabelProp = "Ch    Hold    Set        Data";
            FailSafeParametersFixed.Add(ChannelTableHeaderLabel);
            var tableHeaderChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[ChannelTableHeaderLabel];
            tableHeaderChild.X = 315;
            tableHeaderChild.Y = 41;

            ChannelSettingsHeaderLabel = new Gtk.Label();
            ChannelSettingsHeaderLabel.Name = "ChannelSettingsHeaderLabel";
            ChannelSettingsHeaderLabel.LabelProp = "Channel Settings";
            FailSafeParametersFixed.Add(ChannelSettingsHeaderLabel);
            var settingsHeaderChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[ChannelSettingsHeaderLabel];
            settingsHeaderChild.X = 315;
            settingsHeaderChild.Y = 12;

            GtkScrolledWindow = new Gtk.ScrolledWindow();
            GtkScrolledWindow.WidthRequest = 225;
            GtkScrolledWindow.HeightRequest = 160;
            GtkScrolledWindow.Name = "GtkScrolledWindow";
            // The 225x160 area scrolls vertically only, since sixteen 22-pixel rows (352 pixels)
            // are taller than it.
            GtkScrolledWindow.VscrollbarPolicy = Gtk.PolicyType.Always;
            GtkScrolledWindow.HscrollbarPolicy = Gtk.PolicyType.Never;
            var viewport = new Gtk.Viewport();
            viewport.ShadowType = Gtk.ShadowType.None;
            // Starts as 1x1, and Gtk.Table grows as SbusControl attaches rows beyond its size. The
            // viewport wraps it because a table cannot scroll on its own.
            ChannelSettingsTable = new Gtk.Table(1, 1, false);
            ChannelSettingsTable.Name = "ChannelSettingsTable";
            viewport.Add(ChannelSettingsTable);
            GtkScrolledWindow.Add(viewport);
            FailSafeParametersFixed.Add(GtkScrolledWindow);
            var scrolledChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[GtkScrolledWindow];
            scrolledChild.X = 300;
            scrolledChild.Y = 60;

            TimeoutTooltip = new TooltipWidget();
            // Tooltip widgets receive button presses; their text is set by SbusControl's
            // constructor.
            TimeoutTooltip.Events = Gdk.EventMask.ButtonPressMask;
            TimeoutTooltip.Name = "TimeoutTooltip";
            FailSafeParametersFixed.Add(TimeoutTooltip);
            var timeoutTooltipChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[TimeoutTooltip];
            timeoutTooltipChild.X = 230;
            timeoutTooltipChild.Y = 53;

            ChannelSettingsTooltip = new TooltipWidget();
            ChannelSettingsTooltip.Events = Gdk.EventMask.ButtonPressMask;
            ChannelSettingsTooltip.Name = "ChannelSettingsTooltip";
            FailSafeParametersFixed.Add(ChannelSettingsTooltip);
            var channelTooltipChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[ChannelSettingsTooltip];
            channelTooltipChild.X = 445;
            channelTooltipChild.Y = 13;

            SBusRateCombobox = Gtk.ComboBox.NewText();
            // Index 0 stands for a rate of 6300 and index 1 for 15000 in SbusControl's
            // conversions.
            SBusRateCombobox.AppendText("S.BUS Rate:  6.3ms");
            SBusRateCombobox.AppendText("S.BUS Rate:  15ms");
            SBusRateCombobox.WidthRequest = 200;
            SBusRateCombobox.HeightRequest = 25;
            SBusRateCombobox.Name = "SBusRateCombobox";
            FailSafeParametersFixed.Add(SBusRateCombobox);
            var rateChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[SBusRateCombobox];
            rateChild.X = 20;
            rateChild.Y = 80;

            SbusRateTooltip = new TooltipWidget();
            SbusRateTooltip.Events = Gdk.EventMask.ButtonPressMask;
            SbusRateTooltip.Name = "SbusRateTooltip";
            FailSafeParametersFixed.Add(SbusRateTooltip);
            var rateTooltipChild = (Gtk.Fixed.FixedChild)FailSafeParametersFixed[SbusRateTooltip];
            rateTooltipChild.X = 230;
            rateTooltipChild.Y = 83;

            this.Add(FailSafeParametersFixed);
            if (this.Child != null)
            {
                this.Child.ShowAll();
            }
            // The Update button and label start hidden, and the whole control stays hidden until
            // Initialize sets Visible.
            UpdateFailSafeParametersEventbox.Hide();
            UpdateLabel.Hide();
            this.Hide();

            // ComboBox Changed also fires on programmatic Active assignments, which is why
            // SbusControl guards those assignments with its ignore flag.
            TimeoutCombobox.Changed += OnTimeoutComboboxChanged;
            UpdateFailSafeParametersEventbox.ButtonPressEvent += OnUpdateFailSafeParametersEventboxButtonPressEvent;
            // Pointer enter and leave swap the button image between blue and green.
            UpdateFailSafeParametersEventbox.EnterNotifyEvent += OnUpdateFailSafeParametersEventboxEnterNotifyEvent;
            UpdateFailSafeParametersEventbox.LeaveNotifyEvent += OnUpdateFailSafeParametersEventboxLeaveNotifyEvent;
            SBusRateCombobox.Changed += OnSBusRateComboboxChanged;
        }
    }
}
