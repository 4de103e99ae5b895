/*
 * Constructs the Popup widget tree: a windowless Gtk.Fixed holds a background image, a result
 * icon, a message label, an OK button image wrapped in an event box, an OK label and a remark
 * label, each at fixed pixel coordinates. Build runs from the Popup constructor, which then
 * replaces the resource images. The widget starts hidden until a caller shows it.
 */
namespace Tallarix
{
	public partial class Popup
	{
		private global::Gtk.Fixed Popupfixed;
		private global::Gtk.Image PopupBackground;
		private global::Gtk.Image PopupImageResult;
		private global::Gtk.Label PopupText;
		private global::Gtk.EventBox OkEventbox;
		private global::Gtk.Image PopupButton;
		private global::Gtk.Label OkText;
		private global::Gtk.Label RemarkLabel;

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize(this);
			global::Stetic.BinContainer.Attach(this);
			this.Name = "Tallarix.Popup";

			this.Popupfixed = new global::Gtk.Fixed();
			this.Popupfixed.Name = "Popupfixed";
			// Without its own window, the Fixed draws into its parent's window, so no extra
			// background is painted behind the images.
			this.Popupfixed.HasWindow = false;

			this.PopupBackground = new global::Gtk.Image();
			this.PopupBackground.Name = "PopupBackground";
			// Has no explicit position, so it sits at the Fixed's origin. It is added first so the
			// later children draw over it.
			this.PopupBackground.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.pop-up_back.png");
			this.Popupfixed.Add(this.PopupBackground);

			this.PopupImageResult = new global::Gtk.Image();
			this.PopupImageResult.Name = "PopupImageResult";
			this.PopupImageResult.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.UAVok.png");
			this.Popupfixed.Add(this.PopupImageResult);
			global::Gtk.Fixed.FixedChild imageResultChild = ((global::Gtk.Fixed.FixedChild)(this.Popupfixed[this.PopupImageResult]));
			imageResultChild.X = 370;
			imageResultChild.Y = 29;

			this.PopupText = new global::Gtk.Label();
			this.PopupText.Name = "PopupText";
			this.PopupText.LabelProp = "Upgrade Succeeded!";
			this.Popupfixed.Add(this.PopupText);
			global::Gtk.Fixed.FixedChild popupTextChild = ((global::Gtk.Fixed.FixedChild)(this.Popupfixed[this.PopupText]));
			popupTextChild.X = 145;
			// InitializeUI and SetMode replace this Y with 32 or 36 in the wide layout and 40 or
			// 44 in the narrow one.
			popupTextChild.Y = 40;

			this.OkEventbox = new global::Gtk.EventBox();
			this.OkEventbox.WidthRequest = 55;
			this.OkEventbox.HeightRequest = 20;
			this.OkEventbox.Name = "OkEventbox";
			// AboveChild puts the event box's input window over the button image, so clicks on the
			// image reach OkEventbox. VisibleWindow false keeps the box itself from drawing.
			this.OkEventbox.AboveChild = true;
			this.OkEventbox.VisibleWindow = false;

			this.PopupButton = new global::Gtk.Image();
			this.PopupButton.Name = "PopupButton";
			this.PopupButton.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.pop-up_button_small.png");
			this.OkEventbox.Add(this.PopupButton);
			this.Popupfixed.Add(this.OkEventbox);
			global::Gtk.Fixed.FixedChild okEventboxChild = ((global::Gtk.Fixed.FixedChild)(this.Popupfixed[this.OkEventbox]));
			okEventboxChild.X = 365;
			okEventboxChild.Y = 65;

			this.OkText = new global::Gtk.Label();
			this.OkText.Name = "OkText";
			this.OkText.LabelProp = "OK";
			this.Popupfixed.Add(this.OkText);
			global::Gtk.Fixed.FixedChild okTextChild = ((global::Gtk.Fixed.FixedChild)(this.Popupfixed[this.OkText]));
			okTextChild.X = 383;
			okTextChild.Y = 66;

			this.RemarkLabel = new global::Gtk.Label();
			this.RemarkLabel.Name = "RemarkLabel";
			this.RemarkLabel.LabelProp = "RemarkTEXT";
			this.Popupfixed.Add(this.RemarkLabel);
			global::Gtk.Fixed.FixedChild remarkChild = ((global::Gtk.Fixed.FixedChild)(this.Popupfixed[this.RemarkLabel]));
			remarkChild.X = 35;
			remarkChild.Y = 63;

			this.Add(this.Popupfixed);
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// ShowAll marks every child visible before both the Fixed and the Bin are hidden, so
			// showing the popup means showing Popupfixed as well as the Bin.
			this.Popupfixed.Hide();
			this.Hide();
			// OkEventbox is the only clickable part; its handler hides the popup.
			this.OkEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnOkEventboxButtonPressEvent);
		}
	}
}
