namespace Stetic {
	
	internal class Gui {
		
		private static bool initialized;
		
		/// <summary>
		/// Runs once per process; the designer has no icon factory or global style to set up.
		/// </summary>
		internal static void Initialize (Gtk.Widget iconRenderer)
		{
			if ((Stetic.Gui.initialized == false)) {
				Stetic.Gui.initialized = true;
			}
		}
	}
}
