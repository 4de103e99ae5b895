/*
 * Builds an undecorated, fixed-size question popup: background art, a question label and two
 * image-based buttons, Yes and No, each an event box over the same green button image with a text
 * label put over it. A stock Cancel button is registered as the response widget but hidden. Each
 * event box gets press, enter and leave handlers of its own.
 */
namespace Tallarix
{
	public partial class YesNoDialog
	{
		protected virtual void Build()
		{
			// Generated layout: the wide popup art with the question and two image buttons on a
			// Fixed. The constructor moves both labels again.
			global::Stetic.Gui.Initialize(this);
			this.Name = "Tallarix.YesNoDialog";
			this.Title = "";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Decorated = false;
			this.Resizable = false;

			this.fixed1 = new global::Gtk.Fixed();
			this.fixed1.Name = "fixed1";
			// With HasWindow false the Fixed draws into the dialog's window rather than one of its
			// own.
			this.fixed1.HasWindow = false;

			this.image1 = new global::Gtk.Image();
			this.image1.Name = "image1";
			this.image1.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.UAVpopup - wider.png");
			// Add places the background at (0,0), under all the widgets put after it.
			this.fixed1.Add(this.image1);

			this.PopupText = new global::Gtk.Label();
			this.PopupText.Name = "PopupText";
			this.PopupText.LabelProp = "label1";
			// The question sits at y 20, five pixels higher than the OK dialog's message, above
			// buttons that start at y 79.
			this.fixed1.Put(this.PopupText, 30, 20);

			this.YesEventbox = new global::Gtk.EventBox();
			this.YesEventbox.WidthRequest = 105;
			this.YesEventbox.HeightRequest = 25;
			this.YesEventbox.Name = "YesEventbox";
			// AboveChild gives the box an input window over its image, so presses reach the box.
			this.YesEventbox.AboveChild = true;
			// An invisible window lets the box take pointer events without painting over the art.
			this.YesEventbox.VisibleWindow = false;
			this.YesButtonImage = new global::Gtk.Image();
			this.YesButtonImage.Name = "YesButtonImage";
			this.YesButtonImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.YesEventbox.Add(this.YesButtonImage);
			// At x 110 with width 105 the Yes area runs from 110 to 215; the Yes label at x 150
			// lies inside it.
			this.fixed1.Put(this.YesEventbox, 110, 79);

			this.NoEventbox = new global::Gtk.EventBox();
			this.NoEventbox.WidthRequest = 105;
			this.NoEventbox.HeightRequest = 25;
			this.NoEventbox.Name = "NoEventbox";
			this.NoEventbox.AboveChild = true;
			this.NoEventbox.VisibleWindow = false;
			this.NoButtonImage = new global::Gtk.Image();
			this.NoButtonImage.Name = "NoButtonImage";
			// Both buttons load the same green image; only the labels tell them apart.
			this.NoButtonImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.NoEventbox.Add(this.NoButtonImage);
			// The No area runs from 285 to 390, holding the No label at x 322, and leaves a
			// 70-pixel gap after Yes.
			this.fixed1.Put(this.NoEventbox, 285, 79);

			this.YesLabel = new global::Gtk.Label();
			this.YesLabel.Name = "YesLabel";
			this.YesLabel.LabelProp = "Yes";
			this.fixed1.Put(this.YesLabel, 150, 85);

			this.NoLabel = new global::Gtk.Label();
			this.NoLabel.Name = "NoLabel";
			this.NoLabel.LabelProp = "No";
			this.fixed1.Put(this.NoLabel, 322, 85);
			this.VBox.Add(this.fixed1);

			this.buttonCancel = new global::Gtk.Button();
			this.buttonCancel.CanDefault = true;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseStock = true;
			this.buttonCancel.UseUnderline = true;
			this.buttonCancel.Label = "gtk-cancel";
			// -6 is Gtk.ResponseType.Cancel; it is the only action widget registered.
			this.AddActionWidget(this.buttonCancel, -6);
			// ShowAll would also show the action area, so the Hide has to follow it.
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// The image buttons stand in for the action area, so the stock button stays hidden.
			this.ActionArea.Hide();
			// Each event box has its own press, enter and leave handler, so the two buttons react
			// to hover independently.
			this.YesEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnYesEventboxButtonPressEvent);
			this.YesEventbox.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler(this.OnYesEventboxEnterNotifyEvent);
			this.YesEventbox.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler(this.OnYesEventboxLeaveNotifyEvent);
			this.NoEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnNoEventboxButtonPressEvent);
			this.NoEventbox.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler(this.OnNoEventboxEnterNotifyEvent);
			this.NoEventbox.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler(this.OnNoEventboxLeaveNotifyEvent);
		}
	}
}
