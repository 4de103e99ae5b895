/*
 * Builds an undecorated, fixed-size popup whose background art, message label and image-based OK
 * button all sit at absolute positions on one Fixed. A stock OK button is registered as the
 * dialog's response widget but hidden, so the event box over the button image is the visible
 * control. Press, enter and leave events on that box go to the class's handlers.
 */
namespace Tallarix
{
	public partial class OkDialog
	{
		protected virtual void Build()
		{
			// Generated layout: the wide popup art with the message and one image button on a
			// Fixed. The constructor moves the OK label again.
			global::Stetic.Gui.Initialize(this);
			this.Name = "Tallarix.OkDialog";
			this.Title = "";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Decorated = false;
			this.Resizable = false;

			// With HasWindow false the Fixed draws its children straight into the dialog's window
			// and needs no GDK window of its own.
			this.fixed1 = new global::Gtk.Fixed();
			this.fixed1.Name = "fixed1";
			this.fixed1.HasWindow = false;

			// Add, unlike Put, places the background image at (0,0) of the Fixed, under everything
			// put afterwards.
			this.image1 = new global::Gtk.Image();
			this.image1.Name = "image1";
			this.image1.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.UAVpopup - wider.png");
			this.fixed1.Add(this.image1);

			this.PopupText = new global::Gtk.Label();
			this.PopupText.Name = "PopupText";
			this.PopupText.LabelProp = "label1";
			this.fixed1.Put(this.PopupText, 30, 25);

			this.OkEvent = new global::Gtk.EventBox();
			this.OkEvent.WidthRequest = 105;
			this.OkEvent.HeightRequest = 25;
			this.OkEvent.Name = "OkEvent";
			// AboveChild puts the box's input window over the button image, so clicks land on the
			// box and not on the image.
			this.OkEvent.AboveChild = true;
			// An invisible window keeps the box from painting a background over the popup art
			// while it still receives pointer events.
			this.OkEvent.VisibleWindow = false;
			this.OkButtonImage = new global::Gtk.Image();
			this.OkButtonImage.Name = "OkButtonImage";
			this.OkButtonImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.OkEvent.Add(this.OkButtonImage);
			// The 105x25 box at x 185 spans 185 to 290, the area the OK label at x 228 falls
			// inside.
			this.fixed1.Put(this.OkEvent, 185, 80);

			this.OkLabel = new global::Gtk.Label();
			this.OkLabel.Name = "OkLabel";
			this.OkLabel.LabelProp = "OK";
			this.fixed1.Put(this.OkLabel, 228, 86);
			this.VBox.Add(this.fixed1);

			this.button19 = new global::Gtk.Button();
			this.button19.CanDefault = true;
			this.button19.Name = "button19";
			this.button19.UseStock = true;
			this.button19.UseUnderline = true;
			this.button19.Label = "gtk-ok";
			// -5 is Gtk.ResponseType.Ok.
			this.AddActionWidget(this.button19, -5);
			// ShowAll also shows the action area, so it has to run before the Hide below or the
			// stock button would appear.
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// The image button stands in for the action area, so the stock button stays hidden.
			this.ActionArea.Hide();
			this.OkEvent.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnOkEventButtonPressEvent);
			this.OkEvent.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler(this.OnOkEventEnterNotifyEvent);
			this.OkEvent.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler(this.OnOkEventLeaveNotifyEvent);
		}
	}
}
