/*
 * Provides helpers shared by the UI classes: a Windows check, and image loading that follows the
 * branding configuration.
 */
namespace Tallarix
{
	using System;
	using Gdk;
	using Shared;
	public static class Utils
	{
		public static bool IsItWindows()
		{
			PlatformID pid = Environment.OSVersion.Platform;
			return ((pid == PlatformID.Win32NT) ||
				(pid == PlatformID.Win32S) ||
				(pid == PlatformID.Win32Windows));
		}

		private static Gdk.Pixbuf GetPixbufFromResource (string resourceId)
		{
			return Pixbuf.LoadFromResource (BrandingResourceResolver.GetImageResourceId (resourceId));
		}

		private static Gdk.Pixbuf GetPixbufFromFile (string resourceId)
		{
			return new Pixbuf (AppDomain.CurrentDomain.BaseDirectory + BrandingResourceResolver.GetImageResourceId (resourceId));
		}

		public static Gdk.Pixbuf ResolveImage (string resourceId)
		{
			// Both paths resolve the same id through BrandingResourceResolver. External mode
			// treats the result as a path under the application base directory; otherwise it is an
			// embedded resource name.
			return BrandingResourceResolver.ExternalFileMode ? GetPixbufFromFile (resourceId) : GetPixbufFromResource (resourceId);
		}
	}
}
