/*
 * Shows up to four registered receiver serial numbers in a fixed-position panel and turns clicks
 * on it into events for the owner. Build creates and places every widget and wires the GTK
 * handlers; the constructor then gathers the four name labels and four delete boxes into parallel
 * lists, so row i sits at index i in both. Initialize resets the panel and loads its images,
 * InitializeUI applies fonts, and OnRegisteredDevicesChange refills the rows from a device list.
 * Delete clicks store the row in SelectedReceiverIndex before raising DeleteSingleReceiverClick,
 * and the unregister-all box raises ButtonClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gdk;
using Gtk;

namespace Tallarix
{
	[ToolboxItem (true)]
	public class RegisteredReceiversControl : Bin
	{
		/// <summary>
		/// Zero-based row of the last delete box pressed. Each delete handler writes it just before
		/// raising DeleteSingleReceiverClick, so subscribers read it inside their handler to learn
		/// which row was chosen; it keeps its value until another delete box is pressed.
		/// </summary>
		public int SelectedReceiverIndex;
		private global::Gtk.Fixed RegisteredReceiversFixed;
		private global::Gtk.Image image10;
		private global::Gtk.Label label27;
		private global::Gtk.Label label28;
		private global::Gtk.Label label29;
		private global::Gtk.Label label30;
		private global::Gtk.Label Receiver1Label;
		private global::Gtk.Label Receiver2Label;
		private global::Gtk.Label Receiver3Label;
		private global::Gtk.Label Receiver4Label;
		private global::Gtk.EventBox DeleteReceiver2;
		private global::Gtk.Image image2;
		private global::Gtk.EventBox DeleteReceiver3;
		private global::Gtk.Image image3;
		private global::Gtk.EventBox DeleteReceiver4;
		private global::Gtk.Image image4;
		private global::Gtk.Label RegisteredReceiversHeaderLabel;
		private global::Gtk.EventBox UnregisterEventbox;
		private global::Gtk.Image UnregisterAllImage;
		private global::Gtk.Label UnregisterAllLabel;
		private global::Gtk.EventBox DeleteReceiver1;
		private global::Gtk.Image image1;
		/// <summary>
		/// Delete boxes in row order, matching DeviceLabels index for index; ClearDevices hides
		/// them all and OnRegisteredDevicesChange shows the one for each filled row.
		/// </summary>
		private readonly List<EventBox> _deleteButtons = new List<EventBox>();
		/// <summary>
		/// Name labels in row order, index 0 being the top row at Y 50; DeviceExisting and
		/// OnRegisteredDevicesChange both rely on this order.
		/// </summary>
		public List<Label> DeviceLabels = new List<Label> ();

		public RegisteredReceiversControl()
		{
			// Build has to run first, because the fields added below are null until it creates the
			// widgets.
			Build ();
			DeviceLabels.Add (Receiver1Label);
			DeviceLabels.Add (Receiver2Label);
			DeviceLabels.Add (Receiver3Label);
			DeviceLabels.Add (Receiver4Label);
			_deleteButtons.Add (DeleteReceiver1);
			_deleteButtons.Add (DeleteReceiver2);
			_deleteButtons.Add (DeleteReceiver3);
			_deleteButtons.Add (DeleteReceiver4);
		}

		public event EventHandler ButtonClick;

		/// <summary>
		/// Applies fonts and the white unregister text colour to widgets created by Build; it
		/// leaves visibility alone.
		/// </summary>
		public void InitializeUI ()
		{
			RegisteredReceiversHeaderLabel.ModifyFont (FontCreator.GetHeaderFont (10));

			label27.ModifyFont (FontCreator.GetBoldFont ());
			label28.ModifyFont (FontCreator.GetBoldFont ());
			label29.ModifyFont (FontCreator.GetBoldFont ());
			label30.ModifyFont (FontCreator.GetBoldFont ());

			Receiver1Label.ModifyFont (FontCreator.GetBoldFont ());
			Receiver2Label.ModifyFont (FontCreator.GetBoldFont ());
			Receiver3Label.ModifyFont (FontCreator.GetBoldFont ());
			Receiver4Label.ModifyFont (FontCreator.GetBoldFont ());

			UnregisterAllLabel.ModifyFg (StateType.Normal, new Gdk.Color (255, 255, 255));
			// Puts the unregister label at Y 191 on Windows and Y 192 elsewhere, overriding the
			// Build position, over the button image placed at X 37, Y 187.
			RegisteredReceiversFixed.Move (UnregisterAllLabel, 50, Utils.IsItWindows () ? 191 : 192);
			UnregisterAllLabel.ModifyFont (FontCreator.GetBoldFont ());
		}

		/// <summary>
		/// True when any row shows text. ClearDevices and Initialize blank every label, so this is
		/// false after them until a row is filled; a null list passed to OnRegisteredDevicesChange
		/// leaves earlier text and so leaves this unchanged.
		/// </summary>
		public bool DeviceExisting {
			get
			{ 
				return DeviceLabels.Any (x => x.Text != string.Empty);
			}
		}

		/// <summary>
		/// Hover swaps the unregister image to blue; the leave handler below restores green, the
		/// same image Initialize loads.
		/// </summary>
		protected void OnUnregisterEventboxEnterNotifyEvent (object o, EnterNotifyEventArgs args)
		{
			UnregisterAllImage.Pixbuf = Utils.ResolveImage("unregister_button_blue");
		}

		protected void OnUnregisterEventboxLeaveNotifyEvent (object o, LeaveNotifyEventArgs args)
		{
			UnregisterAllImage.Pixbuf = Utils.ResolveImage("unregister_button_green");
		}

		protected void OnUnregisterEventboxButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			if (ButtonClick != null)
				ButtonClick (this, args);
		}

		/// <summary>
		/// Resets the panel to empty: shows the control, which Build left hidden, blanks every row,
		/// hides the delete and unregister controls, and replaces the Build-time images with ones
		/// from Utils.ResolveImage. Row one gets its own delete_receiver image while rows two to
		/// four share deleteButton.
		/// </summary>
		public void Initialize()
		{
			Visible = true;
			ClearDevices ();
			DeleteReceiver1.Visible = false;
			DeleteReceiver2.Visible = false;
			DeleteReceiver3.Visible = false;
			DeleteReceiver4.Visible = false;
			// The unregister controls stay hidden until OnRegisteredDevicesChange finds at least
			// one RX entry.
			UnregisterEventbox.Visible = false;
			UnregisterAllLabel.Visible = false;
			image1.Pixbuf = Utils.ResolveImage("delete_receiver");
			image2.Pixbuf = Utils.ResolveImage("deleteButton");
			image3.Pixbuf = Utils.ResolveImage("deleteButton");
			image4.Pixbuf = Utils.ResolveImage("deleteButton");
			image10.Pixbuf = Utils.ResolveImage("back_registered_receivers");
			UnregisterAllImage.Pixbuf = Utils.ResolveImage ("unregister_button_green");
		}

		/// <summary>
		/// Touches only the rows; the unregister controls and Sensitive are left for callers to
		/// set.
		/// </summary>
		private void ClearDevices ()
		{
			Receiver1Label.Text = Receiver2Label.Text = Receiver3Label.Text = Receiver4Label.Text = string.Empty;
			foreach (EventBox deleteButton in _deleteButtons)
			{
				deleteButton.Visible = false;
			}
		}

		public event EventHandler DeleteSingleReceiverClick;

		/// <summary>
		/// Rebuilds the rows from the RX entries of list, while deviceInfo decides only whether
		/// per-row delete boxes appear. A null list or one with no RX entries hides the unregister
		/// controls and makes the whole control insensitive.
		/// </summary>
		public void OnRegisteredDevicesChange (List<Shared.RegisteredDeviceInfo> list, Shared.DeviceInfo deviceInfo)
		{
			if(list != null)
			{
				// RX entries keep list order, so the first RX entry lands in row one.
				var registeredSnList = list.Where (device => device.BoardSide == Shared.SIDE.RX).ToList();
				// Clearing first stops rows past the new count from keeping old serials; going
				// from three devices to one leaves rows two and three blank.
				ClearDevices ();
				if (registeredSnList.Count > 0)
				{
					// Sensitive is restored here because both empty branches below turn the whole
					// control insensitive.
					UnregisterAllLabel.Visible = UnregisterEventbox.Visible = Sensitive = true;
					// Shared row index into DeviceLabels and _deleteButtons; both lists hold four
					// rows, and each RX entry takes the next one.
					int index = 0;
					foreach (var registeredDeviceInfo in registeredSnList)
					{
						DeviceLabels [index].Visible = true;
						// A null Sn gives an empty row, which DeviceExisting does not count.
						string sn = registeredDeviceInfo.Sn ?? string.Empty;
						// Serials longer than ten characters are cut to everything from index 9
						// on: a 14-character serial shows its last 5 characters, an 11-character
						// one its last 2; ten characters or fewer show unchanged.
						if (sn.Length > 10)
						{
							sn = sn.Substring (9);
						}
						DeviceLabels[index].Text = sn;
						{
							EventBox deleteButton = _deleteButtons [index];
							// ClearDevices has just hidden this box, so the OR shows it only when
							// deviceInfo is non-null and allows single-device unregistering; a
							// null deviceInfo keeps every delete box hidden.
							deleteButton.Visible |= deviceInfo != null && deviceInfo.AllowUnregisterSingleDevice;
						}
						++index;
					}
				}
				else
				{
					// No RX entries: the rows stay blank from ClearDevices above.
					UnregisterAllLabel.Visible = UnregisterEventbox.Visible = Sensitive = false;
				}
			}
			else
			{
				// Null list: the labels are not cleared, so the rows keep what they showed before
				// while the control is disabled.
				UnregisterAllLabel.Visible = UnregisterEventbox.Visible = Sensitive = false;
			}
		}
	
		/// <summary>
		/// The index is written before the event is raised so handlers see the matching row; the
		/// other three handlers differ only in the index, 1 to 3.
		/// </summary>
		protected void OnDeleteReceiver1ButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			SelectedReceiverIndex = 0;
			if (DeleteSingleReceiverClick != null)
				DeleteSingleReceiverClick (this, args);
		}

		protected void OnDeleteReceiver2ButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			SelectedReceiverIndex = 1;
			if (DeleteSingleReceiverClick != null)
				DeleteSingleReceiverClick (this, args);
		}

		protected void OnDeleteReceiver3ButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			SelectedReceiverIndex = 2;
			if (DeleteSingleReceiverClick != null)
				DeleteSingleReceiverClick (this, args);
		}

		protected void OnDeleteReceiver4ButtonPressEvent (object o, ButtonPressEventArgs args)
		{
			SelectedReceiverIndex = 3;
			if (DeleteSingleReceiverClick != null)
				DeleteSingleReceiverClick (this, args);
		}

		/// <summary>
		/// Builds the widget tree on a Gtk.Fixed with absolute pixel positions: numbers at X 20 and
		/// names at X 35 on rows Y 50, 75, 100 and 125, delete boxes at X 200 on those rows, the
		/// header at Y 12 and the unregister button at Y 187. The images loaded here from embedded
		/// resources are replaced in Initialize.
		/// </summary>
		protected virtual void Build ()
		{
			Stetic.Gui.Initialize (this);
			// Widget Tallarix.RegisteredReceiversControl
			Stetic.BinContainer.Attach (this);
			this.Name = "Tallarix.RegisteredReceiversControl";
			// Container child Tallarix.RegisteredReceiversControl.Gtk.Container+ContainerChild
			this.RegisteredReceiversFixed = new global::Gtk.Fixed ();
			this.RegisteredReceiversFixed.Name = "RegisteredReceiversFixed";
			this.RegisteredReceiversFixed.HasWindow = false;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.image10 = new global::Gtk.Image ();
			this.image10.Name = "image10";
			this.image10.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.back_registered_receivers.png");
			this.RegisteredReceiversFixed.Add (this.image10);
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.label27 = new global::Gtk.Label ();
			this.label27.Name = "label27";
			this.label27.LabelProp = "1.";
			this.RegisteredReceiversFixed.Add (this.label27);
			global::Gtk.Fixed.FixedChild w1 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.label27]));
			w1.X = 20;
			w1.Y = 50;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.label28 = new global::Gtk.Label ();
			this.label28.Name = "label28";
			this.label28.LabelProp = "2.";
			this.RegisteredReceiversFixed.Add (this.label28);
			global::Gtk.Fixed.FixedChild w2 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.label28]));
			w2.X = 20;
			w2.Y = 75;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.label29 = new global::Gtk.Label ();
			this.label29.Name = "label29";
			this.label29.LabelProp = "3.";
			this.RegisteredReceiversFixed.Add (this.label29);
			global::Gtk.Fixed.FixedChild w3 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.label29]));
			w3.X = 20;
			w3.Y = 100;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.label30 = new global::Gtk.Label ();
			this.label30.Name = "label30";
			this.label30.LabelProp = "4.";
			this.RegisteredReceiversFixed.Add (this.label30);
			global::Gtk.Fixed.FixedChild w4 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.label30]));
			w4.X = 20;
			w4.Y = 125;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.Receiver1Label = new global::Gtk.Label ();
			this.Receiver1Label.Name = "Receiver1Label";
			this.RegisteredReceiversFixed.Add (this.Receiver1Label);
			global::Gtk.Fixed.FixedChild w5 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.Receiver1Label]));
			w5.X = 35;
			w5.Y = 50;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.Receiver2Label = new global::Gtk.Label ();
			this.Receiver2Label.Name = "Receiver2Label";
			this.Receiver2Label.Xalign = 0F;
			this.RegisteredReceiversFixed.Add (this.Receiver2Label);
			global::Gtk.Fixed.FixedChild w6 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.Receiver2Label]));
			w6.X = 35;
			w6.Y = 75;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.Receiver3Label = new global::Gtk.Label ();
			this.Receiver3Label.Name = "Receiver3Label";
			this.RegisteredReceiversFixed.Add (this.Receiver3Label);
			global::Gtk.Fixed.FixedChild w7 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.Receiver3Label]));
			w7.X = 35;
			w7.Y = 100;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.Receiver4Label = new global::Gtk.Label ();
			this.Receiver4Label.Name = "Receiver4Label";
			this.RegisteredReceiversFixed.Add (this.Receiver4Label);
			global::Gtk.Fixed.FixedChild w8 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.Receiver4Label]));
			w8.X = 35;
			w8.Y = 125;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.DeleteReceiver2 = new global::Gtk.EventBox ();
			this.DeleteReceiver2.Name = "DeleteReceiver2";
			// An event box without a visible window catches clicks without painting a background
			// over the panel image.
			this.DeleteReceiver2.VisibleWindow = false;
			// Container child DeleteReceiver2.Gtk.Container+ContainerChild
			this.image2 = new global::Gtk.Image ();
			this.image2.Name = "image2";
			this.image2.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.deleteButton.png");
			this.DeleteReceiver2.Add (this.image2);
			this.RegisteredReceiversFixed.Add (this.DeleteReceiver2);
			global::Gtk.Fixed.FixedChild w10 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.DeleteReceiver2]));
			w10.X = 200;
			w10.Y = 75;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.DeleteReceiver3 = new global::Gtk.EventBox ();
			this.DeleteReceiver3.Name = "DeleteReceiver3";
			this.DeleteReceiver3.VisibleWindow = false;
			// Container child DeleteReceiver3.Gtk.Container+ContainerChild
			this.image3 = new global::Gtk.Image ();
			this.image3.Name = "image3";
			this.image3.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.deleteButton.png");
			this.DeleteReceiver3.Add (this.image3);
			this.RegisteredReceiversFixed.Add (this.DeleteReceiver3);
			global::Gtk.Fixed.FixedChild w12 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.DeleteReceiver3]));
			w12.X = 200;
			w12.Y = 100;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.DeleteReceiver4 = new global::Gtk.EventBox ();
			this.DeleteReceiver4.Name = "DeleteReceiver4";
			this.DeleteReceiver4.VisibleWindow = false;
			// Container child DeleteReceiver4.Gtk.Container+ContainerChild
			this.image4 = new global::Gtk.Image ();
			this.image4.Name = "image4";
			this.image4.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.deleteButton.png");
			this.DeleteReceiver4.Add (this.image4);
			this.RegisteredReceiversFixed.Add (this.DeleteReceiver4);
			global::Gtk.Fixed.FixedChild w14 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.DeleteReceiver4]));
			w14.X = 200;
			w14.Y = 125;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.RegisteredReceiversHeaderLabel = new global::Gtk.Label ();
			this.RegisteredReceiversHeaderLabel.Name = "RegisteredReceiversHeaderLabel";
			this.RegisteredReceiversHeaderLabel.LabelProp = "Registered Receivers";
			this.RegisteredReceiversFixed.Add (this.RegisteredReceiversHeaderLabel);
			global::Gtk.Fixed.FixedChild w15 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.RegisteredReceiversHeaderLabel]));
			w15.X = 20;
			w15.Y = 12;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.UnregisterEventbox = new global::Gtk.EventBox ();
			this.UnregisterEventbox.Name = "UnregisterEventbox";
			this.UnregisterEventbox.VisibleWindow = false;
			// Container child UnregisterEventbox.Gtk.Container+ContainerChild
			this.UnregisterAllImage = new global::Gtk.Image ();
			this.UnregisterAllImage.Name = "UnregisterAllImage";
			this.UnregisterAllImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.unregister_button_green.png");
			this.UnregisterEventbox.Add (this.UnregisterAllImage);
			this.RegisteredReceiversFixed.Add (this.UnregisterEventbox);
			global::Gtk.Fixed.FixedChild w17 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.UnregisterEventbox]));
			w17.X = 37;
			w17.Y = 187;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.UnregisterAllLabel = new global::Gtk.Label ();
			this.UnregisterAllLabel.Name = "UnregisterAllLabel";
			this.UnregisterAllLabel.LabelProp = "Unregister all receivers";
			this.RegisteredReceiversFixed.Add (this.UnregisterAllLabel);
			global::Gtk.Fixed.FixedChild w18 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.UnregisterAllLabel]));
			w18.X = 50;
			w18.Y = 191;
			// Container child RegisteredReceiversFixed.Gtk.Fixed+FixedChild
			this.DeleteReceiver1 = new global::Gtk.EventBox ();
			this.DeleteReceiver1.Name = "DeleteReceiver1";
			this.DeleteReceiver1.VisibleWindow = false;
			// Container child DeleteReceiver1.Gtk.Container+ContainerChild
			this.image1 = new global::Gtk.Image ();
			this.image1.Name = "image1";
			this.image1.Pixbuf = global::Gdk.Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.delete_receiver.png");
			this.DeleteReceiver1.Add (this.image1);
			this.RegisteredReceiversFixed.Add (this.DeleteReceiver1);
			global::Gtk.Fixed.FixedChild w20 = ((global::Gtk.Fixed.FixedChild)(this.RegisteredReceiversFixed [this.DeleteReceiver1]));
			w20.X = 200;
			w20.Y = 50;
			this.Add (this.RegisteredReceiversFixed);
			// ShowAll makes every child visible, so the delete boxes and their images are hidden
			// again right after, and the control stays hidden until Initialize sets Visible.
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.image2.Hide ();
			this.DeleteReceiver2.Hide ();
			this.image3.Hide ();
			this.DeleteReceiver3.Hide ();
			this.image4.Hide ();
			this.DeleteReceiver4.Hide ();
			this.image1.Hide ();
			this.DeleteReceiver1.Hide ();
			this.Hide ();
			this.DeleteReceiver2.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler (this.OnDeleteReceiver2ButtonPressEvent);
			this.DeleteReceiver3.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler (this.OnDeleteReceiver3ButtonPressEvent);
			this.DeleteReceiver4.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler (this.OnDeleteReceiver4ButtonPressEvent);
			this.UnregisterEventbox.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler (this.OnUnregisterEventboxEnterNotifyEvent);
			this.UnregisterEventbox.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler (this.OnUnregisterEventboxLeaveNotifyEvent);
			this.UnregisterEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler (this.OnUnregisterEventboxButtonPressEvent);
			this.DeleteReceiver1.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler (this.OnDeleteReceiver1ButtonPressEvent);
		}
	}
}
