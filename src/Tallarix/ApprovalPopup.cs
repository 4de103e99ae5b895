/*
 * Asks the user to confirm an action in an in-window panel with a warning icon, a message, and OK
 * and Cancel buttons at fixed pixel positions. Build creates and wires the widgets and leaves the
 * panel hidden, and the constructor swaps in branded images. InitializeUI must be called
 * separately by the owner; it applies fonts, colours and the per-platform caption offsets. Cancel
 * only hides the panel. OK hides nothing and just raises OkClick, so the subscriber decides what
 * happens next. Single is read each time the panel is shown to choose where the message starts.
 */
using System;
using Gdk;
using Gtk;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public class ApprovalPopup : Bin
	{
		/// <summary>
		/// Read in ApprovalPopup_Shown: true places the message at x 167, false at x 140. Set it
		/// before showing the panel.
		/// </summary>
		public bool Single;
		public int ReceiverIndex;

		private Gtk.Fixed PopupFixed;
		private Gtk.Image BackgroundImage;
		private Gtk.Label PopupText;
		private Gtk.EventBox CancelEventbox;
		private Gtk.Image CancelImage;
		private Gtk.EventBox OkEventbox;
		private Gtk.Image OkImage;
		private Gtk.Label OkLabel;
		private Gtk.Label CancelLabel;
		private Gtk.Image image4;

		public ApprovalPopup()
		{
			Build();
			// Subscribed after Build so the message is repositioned on every show, not just the
			// first.
			Shown += ApprovalPopup_Shown;

			BackgroundImage.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
			CancelImage.Pixbuf = Utils.ResolveImage("update_button_green");
			OkImage.Pixbuf = Utils.ResolveImage("update_button_green");
			image4.Pixbuf = Utils.ResolveImage("Exclamation");
		}

		/// <summary>
		/// The constructor does not call this. Until it runs, the captions keep their default font
		/// and colour and their Build positions.
		/// </summary>
		public void InitializeUI()
		{
			this.PopupText.ModifyFg(StateType.Normal, new Color(135, 135, 135));
			this.PopupText.ModifyFont(FontCreator.GetHeaderFont(12));

			this.OkLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			// Windows puts the caption at y 79 and other systems at 81. Build had placed OK at 81
			// and Cancel at 79, so after this call both captions sit on the same line.
			this.PopupFixed.Move(OkLabel,213, Utils.IsItWindows()?79:81);
			this.OkLabel.ModifyFont(FontCreator.GetBoldFont());

			this.CancelLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			this.PopupFixed.Move(CancelLabel, 343, Utils.IsItWindows()?79:81);
			this.CancelLabel.ModifyFont(FontCreator.GetBoldFont());
		}

		void ApprovalPopup_Shown (object sender, EventArgs e)
		{
			// Only the x position depends on Single. The y value is fixed at 22, three pixels
			// above the 25 that Build used.
			PopupFixed.Move(PopupText, Single?167:140, 22);
		}

		public string Text
		{
			get { return PopupText.Text; }
			set { PopupText.Text = value; }
		}

		protected void OnCancelEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			this.Visible = false;
		}

		/// <summary>
		/// Raised with the click's ButtonPressEventArgs as its EventArgs. The panel stays visible,
		/// so a handler that wants it gone must hide it.
		/// </summary>
		public event EventHandler OkClick;

		protected void OnOkEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			// Skipped when there are no subscribers, in which case pressing OK has no effect at
			// all.
			if (OkClick != null) {
				OkClick (this, args);
			}
		}

		protected void OnOkEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			OkImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}
		protected void OnOkEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			OkImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}
		protected void OnCancelEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			CancelImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}
		protected void OnCancelEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			CancelImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}

		protected virtual void Build ()
		{
			Stetic.Gui.Initialize (this);
			Stetic.BinContainer.Attach (this);
			this.Name = "Tallarix.ApprovalPopup";

			this.PopupFixed = new Gtk.Fixed ();
			this.PopupFixed.Name = "PopupFixed";
			this.PopupFixed.HasWindow = false;

			this.BackgroundImage = new Gtk.Image ();
			this.BackgroundImage.Name = "BackgroundImage";
			this.BackgroundImage.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.UAVpopup - wider.png");
			this.PopupFixed.Add (this.BackgroundImage);

			this.PopupText = new Gtk.Label ();
			this.PopupText.Name = "PopupText";
			this.PopupText.LabelProp = "label1";
			this.PopupFixed.Add (this.PopupText);
			Gtk.Fixed.FixedChild popupTextChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.PopupText];
			popupTextChild.X = 167;
			popupTextChild.Y = 25;

			this.CancelEventbox = new Gtk.EventBox ();
			this.CancelEventbox.WidthRequest = 105;
			this.CancelEventbox.HeightRequest = 25;
			this.CancelEventbox.Name = "CancelEventbox";
			// AboveChild puts the event box's input window over the image, so clicks and pointer
			// crossings reach the box across its full 105 by 25 area.
			this.CancelEventbox.AboveChild = true;
			this.CancelEventbox.VisibleWindow = false;
			this.CancelImage = new Gtk.Image ();
			this.CancelImage.Name = "CancelImage";
			this.CancelImage.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.CancelEventbox.Add (this.CancelImage);
			this.PopupFixed.Add (this.CancelEventbox);
			Gtk.Fixed.FixedChild cancelEventboxChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.CancelEventbox];
			cancelEventboxChild.X = 313;
			cancelEventboxChild.Y = 75;

			this.OkEventbox = new Gtk.EventBox ();
			this.OkEventbox.WidthRequest = 105;
			this.OkEventbox.HeightRequest = 25;
			this.OkEventbox.Name = "OkEventbox";
			this.OkEventbox.AboveChild = true;
			this.OkEventbox.VisibleWindow = false;
			this.OkImage = new Gtk.Image ();
			this.OkImage.Name = "OkImage";
			this.OkImage.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.OkEventbox.Add (this.OkImage);
			this.PopupFixed.Add (this.OkEventbox);
			Gtk.Fixed.FixedChild okEventboxChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.OkEventbox];
			okEventboxChild.X = 170;
			okEventboxChild.Y = 75;

			this.OkLabel = new Gtk.Label ();
			this.OkLabel.Name = "OkLabel";
			this.OkLabel.LabelProp = "OK";
			this.PopupFixed.Add (this.OkLabel);
			Gtk.Fixed.FixedChild okLabelChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.OkLabel];
			okLabelChild.X = 213;
			okLabelChild.Y = 81;

			this.CancelLabel = new Gtk.Label ();
			this.CancelLabel.Name = "CancelLabel";
			this.CancelLabel.LabelProp = "Cancel";
			this.PopupFixed.Add (this.CancelLabel);
			Gtk.Fixed.FixedChild cancelLabelChild = (Gtk.Fixed.FixedChild)this.PopupFixed [this.CancelLabel];
			cancelLabelChild.X = 343;
			cancelLabelChild.Y = 79;

			this.image4 = new Gtk.Image ();
			this.image4.Name = "image4";
			this.image4.Pixbuf = Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.Exclamation.png");
			this.PopupFixed.Add (this.image4);
			Gtk.Fixed.FixedChild image4Child = (Gtk.Fixed.FixedChild)this.PopupFixed [this.image4];
			image4Child.X = 36;
			image4Child.Y = 19;

			this.Add (this.PopupFixed);
			// Children are shown and the panel itself is hidden, so the owner reveals everything
			// with one Show call.
			if (this.Child != null) {
				this.Child.ShowAll ();
			}
			this.Hide ();

			// Handlers are attached last, after every widget they touch exists.
			this.CancelEventbox.ButtonPressEvent += new ButtonPressEventHandler (this.OnCancelEventboxButtonPressEvent);
			this.CancelEventbox.EnterNotifyEvent += new EnterNotifyEventHandler (this.OnCancelEventboxEnterNotifyEvent);
			this.CancelEventbox.LeaveNotifyEvent += new LeaveNotifyEventHandler (this.OnCancelEventboxLeaveNotifyEvent);
			this.OkEventbox.ButtonPressEvent += new ButtonPressEventHandler (this.OnOkEventboxButtonPressEvent);
			this.OkEventbox.EnterNotifyEvent += new EnterNotifyEventHandler (this.OnOkEventboxEnterNotifyEvent);
			this.OkEventbox.LeaveNotifyEvent += new LeaveNotifyEventHandler (this.OnOkEventboxLeaveNotifyEvent);
		}
	}
}
