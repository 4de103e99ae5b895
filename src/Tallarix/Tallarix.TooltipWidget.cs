/*
 * Builds the TooltipWidget tree: an event box wrapping an info image loaded from embedded
 * resources. The children are shown but the widget itself stays hidden until a caller shows it.
 */
namespace Tallarix
{
	public partial class TooltipWidget
	{
		private global::Gtk.EventBox eventbox1;
		private global::Gtk.Image image3;

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize(this);
			global::Stetic.BinContainer.Attach(this);
			this.Name = "Tallarix.TooltipWidget";

			this.eventbox1 = new global::Gtk.EventBox();
			this.eventbox1.Name = "eventbox1";

			this.image3 = new global::Gtk.Image();
			this.image3.Name = "image3";
			this.image3.Pixbuf = global::Gdk.Pixbuf.LoadFromResource("Tallarix.Branding.images.info.png");
			this.eventbox1.Add(this.image3);

			this.Add(this.eventbox1);
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			this.Hide();
		}
	}
}
