/*
 * A fixed-layout result popup. The constructor loads the resolved images, and InitializeUI applies
 * theme colours, fonts and platform-dependent offsets. Setting RemarkText switches between a wide
 * and a narrow layout by swapping the background and moving the child widgets, and pressing the OK
 * area hides the popup.
 */
using Gdk;
using Gtk;

namespace Tallarix
{
	[System.ComponentModel.ToolboxItem(true)]
	public partial class Popup : Gtk.Bin
	{
		public Popup()
		{
			this.Build();

			PopupBackground.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
			PopupImageResult.Pixbuf = Utils.ResolveImage("UAVok");
			PopupButton.Pixbuf = Utils.ResolveImage("pop-up_button_small");
		}

		public void InitializeUI()
		{
			OkText.ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255));

			// These positions match SetMode's wide layout, so a popup that never receives a remark
			// keeps the same alignment.
			Popupfixed.Move(OkText, 383, Utils.IsItWindows() ? 66 : 67);
			Gdk.Color labelsColor = new Gdk.Color(0, 0, 0);
			// Starts as black and is then filled by Gdk.Color.Parse from the theme's
			// MainForeground value. Because it is applied afterwards, OkText ends up in this
			// colour rather than the white set above.
			Gdk.Color.Parse(Shared.BrandingResourceResolver.GetThemeProperty("MainForeground"), ref labelsColor);
			PopupText.ModifyFg(StateType.Normal, labelsColor);
			OkText.ModifyFg(StateType.Normal, labelsColor);

			Popupfixed.Move(PopupText, 145, Utils.IsItWindows() ? 32 : 36);
			PopupText.ModifyFont(FontCreator.GetHeaderFont(Utils.IsItWindows() ? 12 : 13));
			RemarkLabel.ModifyFont(FontCreator.GetHeaderFont(Utils.IsItWindows() ? 9 : 10));
			OkText.ModifyFg(StateType.Normal, labelsColor);
			OkText.ModifyFont(FontCreator.GetNormalFont());
		}

		public string Text
		{
			set
			{
                PopupText.Text = value;
			}
			get
			{
				return PopupText.Text;
			}
		}

		public string RemarkText
		{
			set
			{
                // The layout is chosen before the text is set: any non-empty remark selects the
                // wide layout, and an empty string selects the narrow one.
                SetMode(value != string.Empty);
                RemarkLabel.Text = value;
			}
			get
			{
				return RemarkLabel.Text;
			}
		}

        public Pixbuf ResultImage
        {
            set
            {
                PopupImageResult.Pixbuf = value;
            }
            get
            {
                return PopupImageResult.Pixbuf;
            }
        }

        protected void OnOkEventboxButtonPressEvent(object o, Gtk.ButtonPressEventArgs args)
        {
            // The hide is queued through Application.Invoke, so it runs on the GTK main loop after
            // the press handler returns.
            Gtk.Application.Invoke(
                delegate
                {
                    Visible = false;
                });            
        }

        /// <summary>
        /// Narrow mode moves the OK text, icon and button left by 146 or 147 pixels (OkText goes
        /// from 383 to 236). It also moves PopupText left by 100 and down by 8 on both platforms.
        /// </summary>
        private void SetMode(bool isBigMode)
        {
            if (isBigMode == true) //Big mode
            {
                PopupBackground.Pixbuf = Utils.ResolveImage("UAVpopup - wider");
                Popupfixed.Move(OkText, 383, Utils.IsItWindows() ? 66 : 67);
                Popupfixed.Move(PopupText, 145, Utils.IsItWindows() ? 32 : 36);
                Popupfixed.Move(PopupImageResult, 370, 29);
                Popupfixed.Move(OkEventbox, 365, 65);
            }
            else //Small mode
            {
                PopupBackground.Pixbuf = Utils.ResolveImage("pop-up_back");
                Popupfixed.Move(OkText, 236, Utils.IsItWindows() ? 66 : 67);
                Popupfixed.Move(PopupText, 45, Utils.IsItWindows() ? 40 : 44);
                Popupfixed.Move(PopupImageResult, 224, 29);
                Popupfixed.Move(OkEventbox, 218, 65);
            }
        }
	}
}
