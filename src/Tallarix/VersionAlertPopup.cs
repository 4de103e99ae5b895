/*
 * Drives the version-alert popup between a prompt state (message plus Upgrade and Not now buttons)
 * and a download state (progress bar and percent). Showing resets it to the prompt and picks the
 * message from ForceDownload. Pressing Upgrade switches to the download view before raising
 * UpgradeClick, after which the owner reports progress through OnProgress. Hover events swap the
 * button images.
 */
using Gtk;
using System;

namespace Tallarix
{

    [System.ComponentModel.ToolboxItem(true)]
    public partial class VersionAlertPopup : Gtk.Bin
    {
        public event EventHandler NotNowClick;
        public event EventHandler UpgradeClick;
		/// <summary>
		/// Read by the Shown handler: true selects the must-upgrade message and false the optional
		/// one, so set it before showing.
		/// </summary>
		public bool ForceDownload;

		public VersionAlertPopup()
        {
            this.Build();

            // Added alongside the background's Shown subscription in Build, so showing the Bin
            // itself also resets the view.
            this.Shown += new EventHandler(OnVersionAlertPopupBackgroundShown);

            VersionAlertPopupBackground.Pixbuf = Utils.ResolveImage("UAVpopup - wider");

            UpgradeImage.Pixbuf = Utils.ResolveImage("update_button_green");
            CancelImage.Pixbuf = Utils.ResolveImage("update_button_green");
        }

        public void InitializeUI()
        {
            PopupTextLabel.ModifyFont(FontCreator.GetHeaderFont(10));

			UpgradeLabel.ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255));
            VersionAlertFixed.Move(UpgradeLabel, 143, Utils.IsItWindows() ? 84 : 85);
			UpgradeLabel.ModifyFont(FontCreator.GetBoldFont());

			NotnowLabel.ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255));
            VersionAlertFixed.Move(NotnowLabel, 280, Utils.IsItWindows() ? 84 : 85);
			NotnowLabel.ModifyFont(FontCreator.GetBoldFont());

			DownloadingLabel.ModifyFont(FontCreator.GetBoldFont());
			PercentLabel.ModifyFont(FontCreator.GetBoldFont());
		}

        public string Text
        {
            set
            {
                PopupTextLabel.Text = value;
            }
            get
            {
                return PopupTextLabel.Text;   
            }
        }

        public void Visibility(bool isUpgrading)
        {
            // The chained assignments give all three download widgets the value isUpgrading and
            // give the message and both buttons its negation, so after each call only one of the
            // two groups is visible.
            AppDownloadProgress.Visible = PercentLabel.Visible = DownloadingLabel.Visible = isUpgrading;
            PopupTextLabel.Visible = UpgradeEventbox.Visible = CancelEventbox.Visible = !isUpgrading;
        }

		public void OnProgress(int percent)
		{
			// Fraction takes 0 to 1, so percent is meant to be 0 to 100. Dividing by 100.0 avoids
			// integer division, so 45 gives 0.45 and the label reads 45%.
			AppDownloadProgress.Fraction = (percent / 100.0);
			PercentLabel.Text = percent + "%";
		}

        protected void OnUpgradeEventboxEnterNotifyEvent(object o, Gtk.EnterNotifyEventArgs args)
        {
            UpgradeImage.Pixbuf = Utils.ResolveImage("update_button_blue");
        }

        protected void OnUpgradeEventboxLeaveNotifyEvent(object o, Gtk.LeaveNotifyEventArgs args)
        {
            UpgradeImage.Pixbuf = Utils.ResolveImage("update_button_green");
        }

        //Cancel and upgrade buttons
        protected void OnUpgradeEventboxButtonPressEvent(object o, Gtk.ButtonPressEventArgs args)
        {
            // The view switches to the download state before subscribers run, so they can start
            // reporting progress at once.
            Visibility(true);
            if (UpgradeClick != null)
            {
                UpgradeClick(this, args);
            }
		}
        protected void OnCancelEventboxButtonPressEvent(object o, Gtk.ButtonPressEventArgs args)
        {
            // Not now only raises NotNowClick; the popup's state and visibility are left to
            // subscribers.
            if (NotNowClick != null)
            {
                NotNowClick(this, args);
            }
        }

        protected void OnCancelEventboxLeaveNotifyEvent(object o, Gtk.LeaveNotifyEventArgs args)
        {
            CancelImage.Pixbuf = Utils.ResolveImage("update_button_green");
        }

        protected void OnCancelEventboxEnterNotifyEvent(object o, Gtk.EnterNotifyEventArgs args)
        {
            CancelImage.Pixbuf = Utils.ResolveImage("update_button_blue");
        }

        protected void OnVersionAlertPopupBackgroundShown(object sender, EventArgs e)
        {
            Visibility(false);
            if (ForceDownload)
            {
                Text = "Your version of TALLARIX Management application is old!\nPlease upgrade to continue using the application.";
            }
            else
            {
                Text = "A newer version of TALLARIX Management application is available.\nWe recommend upgrading to keep your TALLARIX fully compatible.";
			}
        }
    }
}
