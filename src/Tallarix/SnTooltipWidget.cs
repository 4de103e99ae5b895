/*
 * Displays a short text label that can carry a hover tooltip. The label sits inside an event box,
 * which gives the tip a widget with its own window to attach to. Font and Color are write-only
 * setters that style the label.
 */
using Gdk;
using Gtk;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public class SnTooltipWidget : Gtk.Bin
	{
		private Gtk.Fixed fixed1;
		private Gtk.EventBox TooltipEventbox;
		private Gtk.Label SnLabel;

		public SnTooltipWidget ()
		{
			this.Build ();
		}

		protected override void OnShown ()
		{
			// Keeps the event box from painting its own background over the parent's.
			TooltipEventbox.VisibleWindow = false;
			base.OnShown ();
		}

		public Pango.FontDescription Font {
			set{ this.SnLabel.ModifyFont (value); }
		}

		public Gdk.Color Color {
			set{ this.SnLabel.ModifyFg (StateType.Normal, value); }
		}

		public void SetText(string sn, string tooltipText)
		{
			// A new Tooltips object is created on each call, and the tip is set even when
			// tooltipText is empty or whitespace.
			Tooltips tips = new Tooltips ();
			tips.SetTip (this.TooltipEventbox, tooltipText, null);
			if (!string.IsNullOrWhiteSpace (tooltipText))
			{
				TooltipEventbox.VisibleWindow = false;
			}
			SnLabel.Text = sn;
		}

		protected virtual void Build ()
		{
			Stetic.Gui.Initialize (this);
			Stetic.BinContainer.Attach (this);
			this.Name = "Tallarix.SnTooltipWidget";

			this.fixed1 = new Gtk.Fixed ();
			this.fixed1.Name = "fixed1";
			this.fixed1.HasWindow = false;

			this.TooltipEventbox = new Gtk.EventBox ();
			this.TooltipEventbox.Name = "TooltipEventbox";
			this.SnLabel = new Gtk.Label ();
			this.SnLabel.Name = "SnLabel";
			this.TooltipEventbox.Add (this.SnLabel);
			this.fixed1.Add (this.TooltipEventbox);

			this.Add (this.fixed1);
			if (this.Child != null) {
				this.Child.ShowAll ();
			}
			this.Hide ();
		}
	}
}
