/*
 * Lays out the version-alert popup on a windowless Gtk.Fixed: a background image, a message label,
 * two clickable image buttons with caption labels, and a progress bar with percent and status
 * labels for the download. The download widgets start hidden so the popup first appears in its
 * prompt state. The final step wires hover and press events on both buttons, plus the background's
 * Shown event, to handlers in VersionAlertPopup. Build runs from the VersionAlertPopup
 * constructor, which then swaps in resolved images.
 */
namespace Tallarix
{
	public partial class VersionAlertPopup
	{
		private global::Gtk.Fixed VersionAlertFixed;
		private global::Gtk.Image VersionAlertPopupBackground;
		private global::Gtk.Label PopupTextLabel;
		private global::Gtk.EventBox UpgradeEventbox;
		private global::Gtk.Image UpgradeImage;
		private global::Gtk.EventBox CancelEventbox;
		private global::Gtk.Image CancelImage;
		private global::Gtk.Label UpgradeLabel;
		private global::Gtk.Label NotnowLabel;
		private global::Gtk.ProgressBar AppDownloadProgress;
		private global::Gtk.Label PercentLabel;
		private global::Gtk.Label DownloadingLabel;

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize(this);
			global::Stetic.BinContainer.Attach(this);
			this.Name = "Tallarix.VersionAlertPopup";

			this.VersionAlertFixed = new global::Gtk.Fixed();
			this.VersionAlertFixed.Name = "VersionAlertFixed";
			this.VersionAlertFixed.HasWindow = false;

			this.VersionAlertPopupBackground = new global::Gtk.Image();
			this.VersionAlertPopupBackground.Name = "VersionAlertPopupBackground";
			this.VersionAlertPopupBackground.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.UAVpopup - wider.png");
			// Has no explicit position, so it sits at the origin. It is added first so every later
			// child draws over it.
			this.VersionAlertFixed.Add(this.VersionAlertPopupBackground);

			this.PopupTextLabel = new global::Gtk.Label();
			this.PopupTextLabel.Name = "PopupTextLabel";
			this.VersionAlertFixed.Add(this.PopupTextLabel);
			global::Gtk.Fixed.FixedChild popupTextChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.PopupTextLabel]));
			popupTextChild.X = 22;
			// No text is set here; the message is assigned through the Text property by the Shown
			// handler.
			popupTextChild.Y = 26;

			this.UpgradeEventbox = new global::Gtk.EventBox();
			this.UpgradeEventbox.WidthRequest = 105;
			this.UpgradeEventbox.HeightRequest = 25;
			this.UpgradeEventbox.Name = "UpgradeEventbox";
			// AboveChild lets the event box receive enter, leave and press events over the button
			// image. With VisibleWindow false, only the image is drawn.
			this.UpgradeEventbox.AboveChild = true;
			this.UpgradeEventbox.VisibleWindow = false;

			this.UpgradeImage = new global::Gtk.Image();
			this.UpgradeImage.Name = "UpgradeImage";
			this.UpgradeImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.UpgradeEventbox.Add(this.UpgradeImage);
			this.VersionAlertFixed.Add(this.UpgradeEventbox);
			global::Gtk.Fixed.FixedChild upgradeEventboxChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.UpgradeEventbox]));
			// Both buttons are 105 by 25 and sit at Y 80, with Upgrade 142 pixels left of Cancel
			// (114 versus 256).
			upgradeEventboxChild.X = 114;
			upgradeEventboxChild.Y = 80;

			this.CancelEventbox = new global::Gtk.EventBox();
			this.CancelEventbox.WidthRequest = 105;
			this.CancelEventbox.HeightRequest = 25;
			this.CancelEventbox.Name = "CancelEventbox";
			this.CancelEventbox.AboveChild = true;
			this.CancelEventbox.VisibleWindow = false;

			this.CancelImage = new global::Gtk.Image();
			this.CancelImage.Name = "CancelImage";
			this.CancelImage.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			this.CancelEventbox.Add(this.CancelImage);
			this.VersionAlertFixed.Add(this.CancelEventbox);
			global::Gtk.Fixed.FixedChild cancelEventboxChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.CancelEventbox]));
			cancelEventboxChild.X = 256;
			cancelEventboxChild.Y = 80;

			this.UpgradeLabel = new global::Gtk.Label();
			this.UpgradeLabel.Name = "UpgradeLabel";
			this.UpgradeLabel.LabelProp = "Upgrade";
			this.VersionAlertFixed.Add(this.UpgradeLabel);
			global::Gtk.Fixed.FixedChild upgradeLabelChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.UpgradeLabel]));
			upgradeLabelChild.X = 143;
			// The captions are separate labels laid over the buttons rather than children of the
			// event boxes. InitializeUI moves them to Y 84 on Windows.
			upgradeLabelChild.Y = 85;

			this.NotnowLabel = new global::Gtk.Label();
			this.NotnowLabel.Name = "NotnowLabel";
			this.NotnowLabel.LabelProp = "Not now";
			this.VersionAlertFixed.Add(this.NotnowLabel);
			global::Gtk.Fixed.FixedChild notnowLabelChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.NotnowLabel]));
			notnowLabelChild.X = 280;
			notnowLabelChild.Y = 85;

			this.AppDownloadProgress = new global::Gtk.ProgressBar();
			// Its 380-pixel request spans X 31 to 411, which leaves the percent label at X 420
			// just to its right.
			this.AppDownloadProgress.WidthRequest = 380;
			this.AppDownloadProgress.Name = "AppDownloadProgress";
			this.VersionAlertFixed.Add(this.AppDownloadProgress);
			global::Gtk.Fixed.FixedChild progressChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.AppDownloadProgress]));
			progressChild.X = 31;
			progressChild.Y = 50;

			this.PercentLabel = new global::Gtk.Label();
			this.PercentLabel.Name = "PercentLabel";
			// Starts at 0% and is rewritten by OnProgress.
			this.PercentLabel.LabelProp = "0%";
			this.VersionAlertFixed.Add(this.PercentLabel);
			global::Gtk.Fixed.FixedChild percentLabelChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.PercentLabel]));
			percentLabelChild.X = 420;
			percentLabelChild.Y = 52;

			this.DownloadingLabel = new global::Gtk.Label();
			this.DownloadingLabel.Name = "DownloadingLabel";
			this.DownloadingLabel.LabelProp = "Downloading";
			this.VersionAlertFixed.Add(this.DownloadingLabel);
			global::Gtk.Fixed.FixedChild downloadingLabelChild = ((global::Gtk.Fixed.FixedChild)(this.VersionAlertFixed[this.DownloadingLabel]));
			downloadingLabelChild.X = 190;
			downloadingLabelChild.Y = 21;

			this.Add(this.VersionAlertFixed);
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// ShowAll made every child visible, so the three download widgets and the Bin are
			// hidden again here. The first show then reveals only the prompt, and Visibility later
			// toggles the two groups.
			this.AppDownloadProgress.Hide();
			this.PercentLabel.Hide();
			this.DownloadingLabel.Hide();
			this.Hide();
			// The same handler is also subscribed to the Bin's own Shown event in the constructor.
			// Either one resets the visibility and picks the message.
			this.VersionAlertPopupBackground.Shown += new global::System.EventHandler(this.OnVersionAlertPopupBackgroundShown);
			// Enter and leave swap each button's image for hover feedback, and press raises the
			// public click events.
			this.UpgradeEventbox.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler(this.OnUpgradeEventboxEnterNotifyEvent);
			this.UpgradeEventbox.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler(this.OnUpgradeEventboxLeaveNotifyEvent);
			this.UpgradeEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnUpgradeEventboxButtonPressEvent);
			this.CancelEventbox.ButtonPressEvent += new global::Gtk.ButtonPressEventHandler(this.OnCancelEventboxButtonPressEvent);
			this.CancelEventbox.LeaveNotifyEvent += new global::Gtk.LeaveNotifyEventHandler(this.OnCancelEventboxLeaveNotifyEvent);
			this.CancelEventbox.EnterNotifyEvent += new global::Gtk.EnterNotifyEventHandler(this.OnCancelEventboxEnterNotifyEvent);
		}
	}
}
