/*
 * Asks a yes-or-no question in a non-modal dialog centred on its parent, with two styled buttons
 * that swap green and blue images on hover. Because the dialog is not modal, callers get the
 * answer through the Response signal. It is emitted with Yes or No when the matching button is
 * pressed, after which the dialog destroys itself.
 */
using Gdk;
using Gtk;

namespace Tallarix
{
	public partial class YesNoDialog : Gtk.Dialog
	{
		private Gtk.Fixed fixed1;
		private Gtk.Image image1;
		private Gtk.EventBox YesEventbox;
		private Gtk.Image YesButtonImage;
		private Gtk.EventBox NoEventbox;
		private Gtk.Image NoButtonImage;
		private Gtk.Label YesLabel;
		private Gtk.Label NoLabel;
		private Gtk.Label PopupText;
		private Gtk.Button buttonCancel;

		public YesNoDialog (Gtk.Window parent)
		{
			this.Build ();
			TransientFor = parent;
			Modal = false;
			SetPosition(WindowPosition.CenterOnParent);

			YesLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			// Captions sit at y 83 on Windows and 85 elsewhere, with Yes at x 150 and No at x 322
			// over their button images.
			fixed1.Move(YesLabel, 150, Utils.IsItWindows()?83:85);
			this.YesLabel.ModifyFont (FontCreator.GetBoldFont ());

			NoLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			fixed1.Move(NoLabel, 322, Utils.IsItWindows()?83:85);
			this.NoLabel.ModifyFont (FontCreator.GetBoldFont ());

			PopupText.ModifyFont (FontCreator.GetHeaderFont (12));
			PopupText.ModifyFg(StateType.Normal, new Color(135, 135, 135));
			image1.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
			YesButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
			NoButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}

		public void SetMessage (string message)
		{
			this.PopupText.Text = message;
		}

		protected void OnYesEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			this.YesButtonImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}
		protected void OnYesEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			this.YesButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}
		protected void OnNoEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{

			this.NoButtonImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}
		protected void OnNoEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			this.NoButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}
		protected void OnYesEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			// Respond comes before Destroy so Response handlers see the answer while the dialog
			// still exists.
			Respond(ResponseType.Yes);
			Destroy();
		}
		protected void OnNoEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			Respond(ResponseType.No);
			Destroy();
		}

	}
}
