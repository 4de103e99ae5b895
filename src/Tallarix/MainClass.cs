using System.Threading;
using Shared;

namespace Tallarix
{
	class MainClass
	{
		public static void Main (string[] args)
		{
		    bool createdNew;
		    // The mutex name combines a branding string with the OEM product id, so each branded
		    // build gets its own single-instance lock.
		    string mutexName = BrandingResourceResolver.GetString("MutexName") + BrandingResourceResolver.GetOemIdProperty("PID");
		    // The mutex is held for the whole GTK main loop, so a second launch of the same build
		    // sees createdNew false and exits without opening a window.
		    using (new Mutex(true, mutexName, out createdNew))
		    {
                // Only the first instance, which created and now owns the mutex, initialises GTK
                // and builds the UI.
                if (createdNew)
                {
                    Gtk.Application.Init();
                    var window = new MainWindow();
                    var mainController = new Controller(new DesktopSpecific(), window);
                    Gtk.Application.Run();
                }
            }
		}
	}
}
