/*
 * Displays one fail-safe channel row in which the user picks Hold or Set and, for Set, types a
 * value. Radio toggles enable or clear the entry. Edits to the entry are clamped to −100..100
 * before DataChanged is raised. The owner reads state back through the exposed radio buttons and
 * entry.
 */
using System;
using Shared;

namespace Tallarix
{
    [System.ComponentModel.ToolboxItem(true)]
    public partial class ChannelSettingsItem : Gtk.Bin
    {
        public String Header
        {
            get
            {
                return ChannelTextLabel.Text;
            }
            set
            {
                ChannelTextLabel.Text = value;
            }
        }

        /// <summary>
        /// Raised from the Hold button's Toggled handler, both when Hold turns on and when it turns
        /// off.
        /// </summary>
        public event Action ChRadioChanged;

        /// <summary>
        /// Raised only after the entry text parsed as an integer and was rewritten in clamped form.
        /// </summary>
        public event Action DataChanged;

        public Gtk.RadioButton ChRadioButton
        {
            get { return ChannelRadioButton; }
        }

        public Gtk.RadioButton SetRadioButton
        {
            get { return StRadioButton; }
        }

        public Gtk.Entry DataEntry
        {
            get { return DataTextEntry; }
        }
        #region Construction

        public ChannelSettingsItem()
        {
            Build();
            image2.Pixbuf = Utils.ResolveImage("singleLine");
        }

        public ChannelSettingsItem(uint index)
        {
            Build();
            image2.Pixbuf = Utils.ResolveImage("singleLine");
            // The owner passes 1-based numbers, so rows read 1 to 16.
            Header = index.ToString();
        }
        
        #endregion 

        protected void OnStRadioButtonToggled(object sender, EventArgs e)
        {
            // The entry is editable only while Set is chosen. An empty entry becomes "0", so a Set
            // row carries a number, while any value typed earlier is kept.
            DataTextEntry.Sensitive = StRadioButton.Active;
            if(StRadioButton.Active)
            {
                if(DataTextEntry.Text=="0" || DataTextEntry.Text==string.Empty)
                {
                    DataTextEntry.Text="0";
                }
            }
        }

        protected void OnDataTextEntryChanged(object sender, EventArgs e)
        {
            // Empty text and a lone minus sign are left alone so the user can clear the box or
            // start typing a negative number. Rewriting Text re-enters this handler, and the
            // clamped text then parses to itself. Example: "250" becomes "100", and "abc" becomes
            // "0" without raising DataChanged.
            if (!string.IsNullOrEmpty(DataTextEntry.Text) && DataTextEntry.Text != "-")
            {
                int value;
                
                if (Int32.TryParse(DataTextEntry.Text, out value))
                {
                    DataTextEntry.Text = CorrectValue(value).ToString();
                    if (DataChanged != null) DataChanged();
                }
                else
                {
                    DataTextEntry.Text = "0";
                }
            }
        }

        /// <summary>
        /// Clamps to −100..100. With the four-character entry limit, the widest positive input,
        /// 9999, becomes 100.
        /// </summary>
        private static int CorrectValue(int value)
        {
            if (value > 100)
                value = 100;
            if (value < -100)
                value = -100;
            return value;
        }
        
        protected void OnChannelRadioButtonToggled(object sender, EventArgs e)
        {
            if (ChannelRadioButton.Active)
            {
                // Clearing the text runs the Changed handler, which ignores empty text, so no
                // DataChanged is raised here.
                DataTextEntry.Text = string.Empty;
                DataTextEntry.Sensitive = !ChannelRadioButton.Active;
            }
            if (ChRadioChanged != null) ChRadioChanged();
        }

        protected void OnDataTextEntryFocusOutEvent(object o, Gtk.FocusOutEventArgs args)
        {
            int value;
            // Leaving the box with empty, "-" or other unparsable text stores "0".
            if (!int.TryParse(DataTextEntry.Text, out value))
            {
                DataTextEntry.Text = "0";
            }
        }
    }
}
