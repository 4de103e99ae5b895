/*
 * Event data for a log request: the message, its LogType, a device snapshot and whether to send
 * synchronously; Success is the only member with a setter, so it can be filled in after
 * construction.
 */
using System;
using Tallarix.LogServer;
using Shared;

namespace Shared
{
    public class LogToServerEventArgs : EventArgs
    {
        public LogToServerEventArgs(string data, LogType logType, DeviceInfo deviceInfo, bool sync)
        {
            Data = data;
            LogType = logType;
            Sync = sync;
            DeviceInfo = deviceInfo;
        }
        public string Data { get; }
        public LogType LogType { get; }
        public bool Sync { get; }
        public bool Success { get; set; }
        public DeviceInfo DeviceInfo { get; }
    }
}
