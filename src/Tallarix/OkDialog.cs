/*
 * Shows a message in a non-modal dialog centred on its parent, with one styled OK button. The
 * button swaps between green and blue images on hover and destroys the dialog when pressed.
 */
using Gdk;
using Gtk;

namespace Tallarix
{
	public partial class OkDialog : Gtk.Dialog
	{
		private Gtk.Fixed fixed1;
		private Gtk.Image image1;
		private Gtk.EventBox OkEvent;
		private Gtk.Image OkButtonImage;
		private Gtk.Label PopupText;
		private Gtk.Label OkLabel;
		private Gtk.Button button19;

		public OkDialog (Gtk.Window parent)
		{
			// Build must run first because the styling below uses the widgets it creates.
			this.Build ();
			TransientFor = parent;
			Modal = false;
			SetPosition(WindowPosition.CenterOnParent);

			OkLabel.ModifyFg(StateType.Normal, new Color(255, 255, 255));
			// The caption sits at y 84 on Windows and 86 elsewhere. The message font below is
			// likewise 10 on Windows and 11 elsewhere.
			fixed1.Move(OkLabel, 228, Utils.IsItWindows()?84:86);
			this.OkLabel.ModifyFont (FontCreator.GetBoldFont ());

			PopupText.ModifyFont (FontCreator.GetHeaderFont (Utils.IsItWindows() ? 10 : 11));
			PopupText.ModifyFg(StateType.Normal, new Color(135, 135, 135));
			image1.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
			OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}

		public void SetMessage (string message)
		{
			this.PopupText.Text = message;
		}

		protected void OnOkEventButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			// The dialog is destroyed rather than hidden, so each message needs a new OkDialog.
			Destroy ();
		}

		protected void OnOkEventEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			this.OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_blue");
		}

		protected void OnOkEventLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			this.OkButtonImage.Pixbuf = Utils.ResolveImage("update_button_green");
		}
	}
}
