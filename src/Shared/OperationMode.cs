/*
 * Process-wide switches read from marker files in the application base directory: local.txt,
 * shadow.txt, trace.txt and debug.txt, plus server.txt for a host override. Each flag is read on
 * first use and cached in a static field, so files created or deleted later have no effect until
 * restart, with Get the exception while the mode is still Online. ServerUrl and LoggingServerUrl
 * choose the test or production address by shadow mode and pass it through OnServer.
 */
using System;
using System.IO;

namespace Shared
{
    public static class OperationMode
    {
        private static OperationModeEnum s_Mode = OperationModeEnum.Online;
        private static bool? s_Shadow = null;
        private static bool? s_Trace = null;
        private static bool? s_Debug = null;
        private static string s_Server = null;

        public static OperationModeEnum Get()
        {
            // The file is checked again on each call while the mode is Online; once Local is found
            // it stays, so deleting local.txt later does not switch back.
            if (s_Mode == OperationModeEnum.Online)
            {
                s_Mode = System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"local.txt") ? OperationModeEnum.Local : OperationModeEnum.Online;
            }
            return s_Mode;
        }

        public static bool IsShadowMode
        {
            get
            {
                if (!s_Shadow.HasValue)
                {
                    s_Shadow = System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"shadow.txt");
                }
                return s_Shadow.Value;
            }
        }

        /// <summary>
        /// server.txt beside the executable, when present, holds a scheme, host and port (e.g.
        /// https://localhost:5443) that replace those of both service URLs; the paths stay.
        /// </summary>
        private static string OnServer(string url)
        {
            if (s_Server == null)
            {
                string path = System.AppDomain.CurrentDomain.BaseDirectory + @"server.txt";
                // Null means the file has not been read yet; an empty string, from no file or a
                // file of only whitespace, means no override. Trailing slashes are trimmed so the
                // joined path does not start with a double slash.
                s_Server = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path).Trim().TrimEnd('/') : string.Empty;
            }
            // Only the path of the given URL is kept and appended to the file's text, so the
            // version service keeps its /VersionManagement/v1/basic path under the new host.
            return s_Server == string.Empty ? url : s_Server + new Uri(url).AbsolutePath;
        }

        public static string ServerUrl
        {
            get
            {
                if (IsShadowMode)
                {
                    return OnServer(@"https://updates-test.example/VersionManagement/v1/basic");
                }

                return OnServer(@"https://ws.vendor.example/VersionManagement/v1/basic");
            }
        }

        public static string LoggingServerUrl
        {
            get
            {
                if (IsShadowMode)
                {
                    return OnServer(@"https://updates-test.example/Logging/v1/basic");
                }

                return OnServer(@"https://ws.vendor.example/Logging/v1/basic");
            }
        }

        public static bool IsTraceMode
        {
            get
            {
                if (s_Trace == null)
                {
                    s_Trace = System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"trace.txt");
                }
                return s_Trace.Value;
            }
        }

        public static bool IsDebugMode
        {
            get
            {
                if (s_Debug == null)
                {
                    s_Debug = System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"debug.txt");
                }
                return s_Debug.Value;
            }
        }
    }
}
