/*
 * Shows a notification panel with a title, a message and an OK button, all at fixed pixel
 * positions; it starts hidden. Build creates the widgets and wires the button handlers. The
 * constructor then restyles the labels and swaps the built-in images for the branded ones from
 * Utils.ResolveImage. Callers set Title and Text and make the control visible. Hovering the OK
 * area flips its image between green and blue, and a click hides the control again without
 * destroying it, so one instance can be shown repeatedly.
 */
using Gdk;
using Gtk;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public class AlertPopup : Bin
	{
		private Gtk.Fixed PopupFixed;
		private Gtk.Image PopupBackgroundImage;
		private Gtk.Label PopupText;
		private Gtk.EventBox OkEventbox;
		private Gtk.Image OkButtonImage;
		private Gtk.Label OkLabel;
		private Gtk.Label TitleLabel;

		public AlertPopup ()
		{
			// Must come first: every field used below is null until Build creates it.
			this.Build ();
			this.OkLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			this.OkLabel.ModifyFont (FontCreator.GetBoldFont ());

			this.PopupText.ModifyFg (StateType.Normal, new Color (135, 135, 135));
			this.PopupText.ModifyFont (FontCreator.GetHeaderFont (10));

			this.TitleLabel.ModifyFg (StateType.Normal, new Color (135, 135, 135));
			this.TitleLabel.ModifyFont (FontCreator.GetHeaderFont (10));

			// Replaces the images Build loaded from fixed resource names, so the branding
			// configuration or external image files take effect.
			PopupBackgroundImage.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
			OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}

		public string Text
		{
			get { return PopupText.Text; }
			set { PopupText.Text = value; }
		}

		public string Title
		{
			get { return TitleLabel.Text; }
			set { TitleLabel.Text = value; }
		}

		protected void OnOkEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}
		protected void OnOkEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}
		protected void OnOkEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			// Only hides the popup; no event is raised, so nothing outside this class learns that
			// OK was pressed.
			this.Visible = false;
		}

		protected virtual void Build ()
		{
			Stetic.Gui.Initialize (this);
			Stetic.BinContainer.Attach (this);
			this.Name = "Tallarix.AlertPopup";

			this.PopupFixed = new Gtk.Fixed ();
			this.PopupFixed.Name = "PopupFixed";
			this.PopupFixed.HasWindow = false;

			this.PopupBackgroundImage = new Gtk.Image ();
			this.PopupBackgroundImage.Name = "PopupBackgroundImage";
			// Added first and left at the Fixed origin (0,0), so it serves as the backdrop the
			// later children are drawn over.
			this.PopupBackgroundImage.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.UAVpopup - wider.png");
			this.PopupFixed.Add (this.PopupBackgroundImage);

			this.PopupText = new Gtk.Label ();
			this.PopupText.Name = "PopupText";
			this.PopupText.LabelProp = "label1";
			this.PopupFixed.Add (this.PopupText);
			Gtk.Fixed.FixedChild popupTextChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.PopupText];
			popupTextChild.X = 65;
			popupTextChild.Y = 50;

			this.OkEventbox = new Gtk.EventBox ();
			this.OkEventbox.Name = "OkEventbox";
			// With no visible window the event box paints no background, so the button image sits
			// directly on the backdrop while the box still receives hover and click events.
			this.OkEventbox.VisibleWindow = false;
			this.OkButtonImage = new Gtk.Image ();
			this.OkButtonImage.Name = "OkButtonImage";
			this.OkButtonImage.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.OkEventbox.Add (this.OkButtonImage);
			this.PopupFixed.Add (this.OkEventbox);
			Gtk.Fixed.FixedChild okEventboxChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.OkEventbox];
			okEventboxChild.X = 189;
			okEventboxChild.Y = 77;

			this.OkLabel = new Gtk.Label ();
			this.OkLabel.Name = "OkLabel";
			this.OkLabel.LabelProp = "OK";
			this.PopupFixed.Add (this.OkLabel);
			Gtk.Fixed.FixedChild okLabelChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.OkLabel];
			okLabelChild.X = 233;
			okLabelChild.Y = 80;

			this.TitleLabel = new Gtk.Label ();
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.LabelProp = "label1";
			this.PopupFixed.Add (this.TitleLabel);
			Gtk.Fixed.FixedChild titleLabelChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.TitleLabel];
			titleLabelChild.X = 197;
			titleLabelChild.Y = 23;

			this.Add (this.PopupFixed);
			// Children are shown now and the popup itself is hidden, so a single Show or Visible =
			// true later reveals the whole panel.
			if (this.Child != null) {
				this.Child.ShowAll ();
			}
			this.Hide ();

			this.OkEventbox.EnterNotifyEvent += new EnterNotifyEventHandler (this.OnOkEventboxEnterNotifyEvent);
			this.OkEventbox.LeaveNotifyEvent += new LeaveNotifyEventHandler (this.OnOkEventboxLeaveNotifyEvent);
			this.OkEventbox.ButtonPressEvent += new ButtonPressEventHandler (this.OnOkEventboxButtonPressEvent);
		}
	}
}
