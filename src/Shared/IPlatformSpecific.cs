/*
 * Declares what each platform supplies to shared code: version strings, file paths, operating
 * mode, client OS name, and the version-management and logging service clients.
 */
using System;
using Tallarix.LogServer;
using Tallarix.SyleDex;

namespace Shared
{
    /// <summary>
    /// Local is first, so it is the default value.
    /// </summary>
    public enum OperationModeEnum
    {
        Local,
        Online
    };

    public interface IPlatformSpecific
    {
        String GetFullVersionNumber();
        
        String GetShortVersionNumber();

        String GetAppFileName();
        
        String GetTallarixUidPath();

        OperationModeEnum GetOperationMode();

        String ClientOS { get; }

        VersionManagementClient GetVersionManagementClient();

        LoggingClient GetLoggingClient();
    }
}
