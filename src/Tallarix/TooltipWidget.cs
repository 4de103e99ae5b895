/*
 * Wraps an info icon whose hover tooltip text is set by SetText. The constructor replaces the
 * resource image with the resolved info image.
 */
using Gdk;


namespace Tallarix
{
    [System.ComponentModel.ToolboxItem(true)]
    public partial class TooltipWidget : Gtk.Bin
    {
        public TooltipWidget()
        {
            this.Build();

            image3.Pixbuf = Utils.ResolveImage("info");
        }

        public void SetText(string text)
		{
            Gtk.Tooltips tooltip = new Gtk.Tooltips();
            tooltip.SetTip(eventbox1, text, null);

            eventbox1.VisibleWindow = false;
        }
    }
}
