/*
 * Lays out a channel row at fixed pixel positions: a background image, the channel label, Hold and
 * Set radio buttons sharing one group, and a value entry. Set starts active and the entry starts
 * disabled and hidden, and the four event handlers from ChannelSettingsItem are attached at the
 * end.
 */
namespace Tallarix
{
    public partial class ChannelSettingsItem
    {
        private Gtk.Fixed fixed1;
        private Gtk.Entry DataTextEntry;
        private Gtk.Image image2;
        private Gtk.Label ChannelTextLabel;
        private Gtk.RadioButton StRadioButton;
        private Gtk.RadioButton ChannelRadioButton;

        protected virtual void Build()
        {
            Stetic.Gui.Initialize(this);
            Stetic.BinContainer.Attach(this);
            // Rows are 22 pixels tall; SbusControl stacks sixteen of them in its scrolled table.
            this.HeightRequest = 22;
            this.Name = "Tallarix.ChannelSettingsItem";

            fixed1 = new Gtk.Fixed();
            fixed1.Name = "fixed1";
            fixed1.HasWindow = false;

            DataTextEntry = new Gtk.Entry();
            DataTextEntry.WidthRequest = 35;
            DataTextEntry.HeightRequest = 19;
            // The entry starts disabled and is enabled by OnStRadioButtonToggled. A maximum length
            // of 4 fits "-100".
            DataTextEntry.Sensitive = false;
            DataTextEntry.CanFocus = true;
            DataTextEntry.Name = "DataTextEntry";
            DataTextEntry.IsEditable = true;
            DataTextEntry.MaxLength = 4;
            DataTextEntry.InvisibleChar = '●';
            fixed1.Add(DataTextEntry);
            var entryChild = (Gtk.Fixed.FixedChild)fixed1[DataTextEntry];
            // The entry at x 115, label at 19, Hold at 49 and Set at 80 line up under the owner's
            // "Ch Hold Set Data" header.
            entryChild.X = 115;

            image2 = new Gtk.Image();
            image2.Name = "image2";
            image2.Pixbuf = Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.FailSafe.singleLine.png");
            fixed1.Add(image2);

            ChannelTextLabel = new Gtk.Label();
            ChannelTextLabel.Name = "ChannelTextLabel";
            ChannelTextLabel.LabelProp = "Text";
            fixed1.Add(ChannelTextLabel);
            var labelChild = (Gtk.Fixed.FixedChild)fixed1[ChannelTextLabel];
            labelChild.X = 19;
            labelChild.Y = 3;

            StRadioButton = new Gtk.RadioButton("");
            StRadioButton.CanFocus = true;
            StRadioButton.Name = "StRadioButton";
            StRadioButton.Active = true;
            StRadioButton.DrawIndicator = true;
            StRadioButton.UseUnderline = true;
            StRadioButton.FocusOnClick = false;
            // An empty list starts a new radio group. ChannelRadioButton joins it below, so
            // selecting one button clears the other.
            StRadioButton.Group = new GLib.SList(System.IntPtr.Zero);
            fixed1.Add(StRadioButton);
            var setChild = (Gtk.Fixed.FixedChild)fixed1[StRadioButton];
            setChild.X = 80;

            ChannelRadioButton = new Gtk.RadioButton("");
            ChannelRadioButton.CanFocus = true;
            ChannelRadioButton.Name = "ChannelRadioButton";
            ChannelRadioButton.DrawIndicator = true;
            ChannelRadioButton.UseUnderline = true;
            ChannelRadioButton.FocusOnClick = false;
            ChannelRadioButton.Group = StRadioButton.Group;
            fixed1.Add(ChannelRadioButton);
            var holdChild = (Gtk.Fixed.FixedChild)fixed1[ChannelRadioButton];
            holdChild.X = 49;

            this.Add(fixed1);
            if (this.Child != null)
            {
                this.Child.ShowAll();
            }
            // ShowAll reveals every child, and then the entry and the row itself are hidden again.
            DataTextEntry.Hide();
            this.Hide();

            // Handlers are wired last so the property assignments above, including Active, raise
            // no row events.
            DataTextEntry.Changed += OnDataTextEntryChanged;
            DataTextEntry.FocusOutEvent += OnDataTextEntryFocusOutEvent;
            StRadioButton.Toggled += OnStRadioButtonToggled;
            ChannelRadioButton.Toggled += OnChannelRadioButtonToggled;
        }
    }
}
