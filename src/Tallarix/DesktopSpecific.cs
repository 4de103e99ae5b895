/*
 * Provides the desktop implementation of IPlatformSpecific. It supplies version strings taken from
 * the entry assembly, and service clients for the version-management and logging servers. It also
 * supplies an installer name, a UID file path and a client OS tag, each of which differs between
 * Windows and other systems.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Reflection;
using Shared;
using Tallarix.LogServer;
using Tallarix.SyleDex;

namespace Tallarix
{
	public class DesktopSpecific : IPlatformSpecific
	{
		#region IPlatformSpecific implementation

		public string GetFullVersionNumber ()
		{
			Version v = Assembly.GetEntryAssembly().GetName().Version;
			return string.Format("{0}.{1}.{2}.{3}",v.Major,v.Minor,v.Build,v.Revision);
		}

		public string GetShortVersionNumber()
		{
			Version v = Assembly.GetEntryAssembly().GetName().Version;
			return string.Format("{0}.{1}.{2}",v.Major,v.Minor,v.Build);
		}

		public VersionManagementClient GetVersionManagementClient()
		{
			return new VersionManagementClient(CreateBasicHttp(), new EndpointAddress(OperationMode.ServerUrl));
		}

		public LoggingClient GetLoggingClient()
		{
			return new LoggingClient(CreateBasicHttp(), new EndpointAddress(OperationMode.LoggingServerUrl));
		}

		public string GetAppFileName()
		{
			if (Utils.IsItWindows())
			{
				return "newTallarixSetup.exe";
			}
			else
			{
				return "newTallarixSetup.pkg";
			}

		}

		public string GetTallarixUidPath()
		{
			var path = Utils.IsItWindows() ? System.IO.Path.GetTempPath() : "/tmp/";

			return path + "TallarixUID.txt";
		}

		public OperationModeEnum GetOperationMode()
		{
			// Online is returned only when the stored mode is Online and the branding enables the
			// OnlineMode feature; any other combination falls back to Local.
			if (OperationMode.Get() == OperationModeEnum.Online && BrandingResourceResolver.CheckFeature("OnlineMode"))
			{
				return OperationModeEnum.Online;
			}
			else
			{
				return OperationModeEnum.Local;
			}
		}

		public string ClientOS
		{
			get
			{
				if (Utils.IsItWindows())
				{
					return "WINXMR";
				}
				else
				{
					return "MAC";
				}
			}
		}

		#endregion

		private static BasicHttpBinding CreateBasicHttp()
		{
			// Transport security means the service endpoints must be https addresses. Each client
			// gets a fresh binding with message size limits raised to int.MaxValue and 15-minute
			// send, open and receive timeouts.
			BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);

			binding.Name = "basicHttpBinding";
			binding.MaxBufferSize = int.MaxValue;
			binding.MaxReceivedMessageSize = int.MaxValue;
			TimeSpan longTimeout = new TimeSpan(0, 15, 0);
			binding.SendTimeout = longTimeout;
			binding.OpenTimeout = longTimeout;
			binding.ReceiveTimeout = longTimeout;
			return binding;
		}
	}
}
