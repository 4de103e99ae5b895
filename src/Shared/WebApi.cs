/*
 * Client for a version-management service and a logging service, reached through an
 * IPlatformSpecific object that supplies service clients, OS type, version text and file paths.
 * Checks for firmware, client version, client type and card type run on thread-pool tasks, return
 * at once and report through events raised on those threads. DownloadFirmware blocks: it starts a
 * progress task and a fetch task and waits on FWwaiting until GetNewFirmware stores the bytes.
 * DownloadApplication returns at once, and GetNewApplication saves and launches the new installer,
 * then raises CloseAppEvent.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obdafen.Shared;
using Tallarix.SyleDex;
using System.IO;
using System.Diagnostics;

namespace Shared
{
    public class WebApi
    {
        private readonly IPlatformSpecific _specificFunctions;
        /// <summary>
        /// Set by both download methods and cleared by the fetch methods; UpgradeProgress polls it
        /// to switch from slow to fast ticks.
        /// </summary>
        private bool _downloading;
        /// <summary>
        /// Chooses which event UpgradeProgress raises: NotifyProgress while true, NotifyAppProgress
        /// otherwise.
        /// </summary>
        private bool _isDownloadingFw;
        /// <summary>
        /// Filled by GetNewFirmware, null after a failure, and returned by DownloadFirmware once
        /// FWwaiting is set.
        /// </summary>
        private byte[] _responseBytes;

        /// <summary>
        /// Set from the response on success only, so after a failed download it still holds the
        /// previous name.
        /// </summary>
        public string FirmwareFileName;
        /// <summary>
        /// GetNewFirmware sets both wait handles on success and on failure; each AutoResetEvent
        /// releases one waiter and then resets.
        /// </summary>
        public AutoResetEvent DownloadWaiting = new AutoResetEvent(false);
        public AutoResetEvent FWwaiting = new AutoResetEvent(false);

        public event Action CloseAppEvent;
        public event Action<int> NotifyAppProgress;
        public event Action<UpgradeStages, string, int> NotifyProgress;
        public event Action<string, bool, bool, string> CheckForNewFwVersionEvent;
        public event Action<ClientVersionStatus> CheckForNewAppVersionEvent;
        public event Action<string> UpdateClientType;
        public event Action<string> UpdateCardType;

        public WebApi(IPlatformSpecific specFunctions)
        {
            _specificFunctions = specFunctions;
        }

        /// <summary>
        /// Returns the first non-empty physical address in enumeration order as hex digits without
        /// separators; adapters without an address are skipped, and no adapters or any exception
        /// give an empty string.
        /// </summary>
        private static string GetMacAddress()
        {
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                string physicalAddress = String.Empty;
                foreach (var adapter in nics)
                {
                    if (physicalAddress == String.Empty)
                    {
                        physicalAddress = adapter.GetPhysicalAddress().ToString();
                    }
                }
                return physicalAddress;
            }
            catch
            {
                return String.Empty;
            }
        }

        public void CheckForNewFwVersion(DeviceInfo device)
        {
            // Event arguments, in order: version, whether a newer one exists, whether the check
            // ended normally, and a server message. A server message gives (null, flag, false,
            // message), a newer version gives (ActiveVersion, true, true, null), and none gives
            // (null, false, true, null).
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var version = (device.IsAmnValid) ? $"{device.AmnVersion.Major}.{device.AmnVersion.Minor}.{device.AmnVersion.Build}" : "";
                    VersionManagementClient client = _specificFunctions.GetVersionManagementClient();
                    var request = new CheckForNewVersionRequest { Product = new BasicProductData { ProductId = device.ProductID }, Card = new BasicCardData { CardSerialNumber = device.SerialNumber, CardFWVersion = version } };
                    var response = client.CheckForNewVersion(request);
                    if (CheckForNewFwVersionEvent != null)
                    {
                        // in that case there is a message from the server
                        if (!string.IsNullOrEmpty(response.GeneralData.Message))
                        {
                            CheckForNewFwVersionEvent(null, response.NewVersionExists, false, response.GeneralData.Message);
                        }
                        else if (response.NewVersionExists)
                        {
                            CheckForNewFwVersionEvent(response.ActiveVersion, response.NewVersionExists, true, null);
                        }
                        else
                        {
                            CheckForNewFwVersionEvent(null, false, true, null);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception in the try, including one thrown by a handler, lands here and
                    // raises the event again with ("", false, false, "").
                    if (CheckForNewFwVersionEvent != null)
                        CheckForNewFwVersionEvent(string.Empty, false, false, string.Empty);
                }
            });
        }

        /// <summary>
        /// Downloads the firmware for the "device" from the server and waits until the download has finished.
        /// The progress is reported through the NotifyProgress event.
        /// </summary>
        public byte[] DownloadFirmware(DeviceInfo device)
        {
            // Both flags are set before the tasks start, so the progress loop sees a running
            // firmware download from its first tick.
            _downloading = true;
            _isDownloadingFw = true;

            Task.Factory.StartNew(() => UpgradeProgress(100));
            Task.Factory.StartNew(() => GetNewFirmware(device));
            // Blocks the caller until GetNewFirmware sets FWwaiting, which it does on both paths;
            // the result is then the file bytes, or null on failure.
            FWwaiting.WaitOne();
            _isDownloadingFw = false;
            return _responseBytes;
        }

        public void DownloadApplication()
        {
            _downloading = true;
            // App downloads start with 1000 ms ticks, ten times slower than firmware.
            Task.Factory.StartNew(() => { UpgradeProgress(1000); });

            Task.Factory.StartNew(GetNewApplication);
        }

        /// <summary>
        /// Progress is timed, not measured: while _downloading holds it counts 1 to 100, sleeping
        /// waitTime between ticks and growing it by 2% each time (100, 102, 104.04 ms for
        /// firmware). Once the fetch clears the flag, the remaining ticks run every 20 ms, so if
        /// the fetch ends after tick 10 the last 90 take about 1.8 s. If the fetch outlasts all 100
        /// ticks, progress simply stays at 100.
        /// </summary>
        private void UpgradeProgress(decimal waitTime)
        {
            int i = 1;
            while (_downloading && i <= 100)
            {
                if (_isDownloadingFw)
                {
                    NotifyProgress(UpgradeStages.Download, "Downloading Firmware", i++);

                }
                else
                {
                    NotifyAppProgress?.Invoke(i++);
                }
                // The decimal delay is truncated to whole milliseconds.
                Thread.Sleep((int)waitTime);
                waitTime = waitTime * 102 / 100;
            }

            while (i <= 100)
            {
                if (_isDownloadingFw)
                {
                    NotifyProgress(UpgradeStages.Download, "Downloading Firmware", i++);

                }
                else
                {
                    NotifyAppProgress?.Invoke(i++);
                }
                Thread.Sleep(20);
            }
            Console.WriteLine(i);
        }

        public void GetNewFirmware(DeviceInfo device)
        {
            try
            {
                VersionManagementClient client = _specificFunctions.GetVersionManagementClient();
                GetNewVersionRequest request = new GetNewVersionRequest { Product = new BasicProductData { ProductId = device.ProductID }, Card = new BasicCardData { CardSerialNumber = device.SerialNumber } };
                GetNewVersionResponse response = client.GetNewVersion(request);

                // The flag is cleared before the 2 s pause, so the progress task's fast phase, at
                // most 100 ticks of 20 ms, can reach 100 before the waiter is released.
                _downloading = false;
                _responseBytes = response.NewVersionFileBytes;
                FirmwareFileName = response.NewVersionFileName;
                Thread.Sleep(2000);
                FWwaiting.Set();
                DownloadWaiting.Set();
            }
            catch (Exception)
            {
                _downloading = false;
                _responseBytes = null;
                // Both handles are set here too, so DownloadFirmware never waits forever after a
                // failed request.
                FWwaiting.Set();
                DownloadWaiting.Set();
            }
        }

        public void GetNewApplication()
        {
            try
            {
                GetNewClientVersionRequest request = new GetNewClientVersionRequest();
                // The version sent is that of the entry assembly, as Major.Minor.Build.
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                string versionStr = $"{version.Major}.{version.Minor}.{version.Build}";
                request.Client = new BasicClientData { ClientAppType = _specificFunctions.ClientOS, UID = TallarixUid, CurrentClientVersion = versionStr, MacAdress = GetMacAddress() };
                request.Product = new BasicProductData();
                var response = _specificFunctions.GetVersionManagementClient().GetNewClientVersion(request);
                _downloading = false;
                Thread.Sleep(2000);
                byte[] applicationBin = response.NewVersionFileBytes;
                string appFileName = _specificFunctions.GetAppFileName();
                if (applicationBin != null)
                {
                    // Path.GetTempPath ends with a directory separator, so plain concatenation
                    // gives a valid path; an existing file of that name is overwritten and then
                    // started.
                    string filePath = Path.GetTempPath() + appFileName;
                    File.WriteAllBytes(filePath, applicationBin);
                    ProcessStartInfo si = new ProcessStartInfo(filePath);
                    Process.Start(si);
                }
                // CloseAppEvent is raised on every path, including when the response held no file
                // and when the request failed.
                if (CloseAppEvent != null)
                    CloseAppEvent();
            }
            catch (Exception)
            {
                _downloading = false;
                if (CloseAppEvent != null)
                    CloseAppEvent();
            }
        }

        public void CheckClientVersion()
        {
            // The request is built outside the try, so an exception while reading the UID file or
            // version text ends the task without raising CheckForNewAppVersionEvent; a failed
            // service call reports ClientVersionStatus.Unknown.
            Task.Factory.StartNew(() =>
            {
                var stringVersion = _specificFunctions.GetShortVersionNumber();
                var request = new CheckClientVersionRequest
                {
                    Client = new BasicClientData { CurrentClientVersion = stringVersion, MacAdress = GetMacAddress(), ClientAppType = _specificFunctions.ClientOS, UID = TallarixUid },
                    Product = new BasicProductData()
                };
                var client = _specificFunctions.GetVersionManagementClient();
                try
                {
                    var response = client.CheckClientVersion(request);
                    if (CheckForNewAppVersionEvent != null)
                        CheckForNewAppVersionEvent(response.VersionStatus);
                }
                catch (Exception)
                {
                    if (CheckForNewAppVersionEvent != null)
                        CheckForNewAppVersionEvent(ClientVersionStatus.Unknown);
                }

            });
        }

        public void CheckClientType()
        {
            Task.Factory.StartNew(() =>
            {
                var client = _specificFunctions.GetVersionManagementClient();
                try
                {
                    var response = client.CheckClientType(new CheckClientTypeRequest { uid = TallarixUid });
                    // Only a non-Regular client type is reported, by its enum name; errors are
                    // ignored and raise nothing.
                    if (response.Type.Type != ClientAvailabilityTypeV2.Regular)
                    {
                        if (UpdateClientType != null)
                            UpdateClientType(response.Type.Type.ToString());

                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public void CheckCardType(string serial)
        {
            // A null or empty serial starts no request at all.
            if (!String.IsNullOrEmpty(serial))
            {
                Task.Factory.StartNew(() =>
                {
                    var client = _specificFunctions.GetVersionManagementClient();
                    try
                    {
                        var response = client.CheckCardType(new CheckCardTypeRequest { Serial = serial });
                        if (response.Type.Type != AvailabilityType.Regular)
                        {
                            if (UpdateCardType != null)
                                UpdateCardType(response.Type.Type.ToString());

                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Created once as a new GUID in the file at the platform's path and read back on every
        /// access, so it persists across runs; each access does file I/O.
        /// </summary>
        private string TallarixUid
        {
            get
            {
                string path = _specificFunctions.GetTallarixUidPath();
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.WriteAllText(path, Guid.NewGuid().ToString());
                }
                return System.IO.File.ReadAllText(path);
            }
        }

        public void LogToServer(string message, Tallarix.LogServer.LogType type, DeviceInfo deviceInfo, bool sync = false)
        {
            try
            {
                // Nothing is built or sent unless the platform reports Online mode.
                if (_specificFunctions.GetOperationMode() == OperationModeEnum.Online)
                {
                    var client = _specificFunctions.GetLoggingClient();
                    var msg = new Tallarix.LogServer.LogMessage
                    {
                        LogData = new Tallarix.LogServer.BasicLogData(),
                        ExtendedCardData = new Tallarix.LogServer.ExtendedCardData(),
                    };
                    FillLogData(deviceInfo, msg.LogData, msg.ExtendedCardData, type);

                    // Connectivity carries the board side's enum name; with no device it is left
                    // unset.
                    if (deviceInfo != null)
                    {
                        msg.LogData.Connectivity = deviceInfo.BoardSide.ToString();
                    }

                    msg.Message = message;

                    Action doTask = () =>
                    {
                        try
                        {
                            client.SendLogMessage(msg);
                        }
                        catch (Exception)
                        {
                        }
                    };

                    // Synchronous sending blocks the caller until SendLogMessage returns, but its
                    // errors are swallowed the same as on a task, so callers never learn whether
                    // the message arrived.
                    if (sync)
                    {
                        doTask();
                    }
                    else
                    {
                        Task.Factory.StartNew(doTask);
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Card and product data are filled only when a device is given; local time, log type and
        /// the full client version are always set.
        /// </summary>
        private void FillLogData(DeviceInfo deviceInfo, Tallarix.LogServer.BasicLogData basicData, Tallarix.LogServer.ExtendedCardData extendedData, Tallarix.LogServer.LogType type)
        {
            if (deviceInfo != null)
            {
                basicData.CardData = new Tallarix.LogServer.BasicCardData
                {
                    CardFWVersion = deviceInfo.AmnVersion != null ? deviceInfo.AmnVersion.ToString() : string.Empty,
                    CardSerialNumber = deviceInfo.SerialNumber
                };
                basicData.ProductData = new Tallarix.LogServer.BasicProductData { ProductId = deviceInfo.ProductID };
            }
            basicData.LocalDateTime = DateTime.Now;
            basicData.Type = type;
            basicData.ClientAppVersion = _specificFunctions.GetFullVersionNumber();
            if (deviceInfo != null && extendedData != null)
            {
                extendedData.Subregion = deviceInfo.SubRegion.ToString();
                extendedData.BandWidth = deviceInfo.Bandwidth.ToString();
                // The MAC field is always sent empty; registered devices' MACs go into
                // RegisteredDevices below.
                extendedData.MACAdress = string.Empty;
                extendedData.SBusMode = deviceInfo.SBUSRate.ToString();
                if (deviceInfo.RegisteredDevices != null && deviceInfo.RegisteredDevices.Count > 0)
                {
                    extendedData.RegisteredDevices = new string[deviceInfo.RegisteredDevices.Count];
                    int i = 0;
                    foreach (var regdev in deviceInfo.RegisteredDevices)
                    {
                        string[] macid = new string[regdev.MacId.Length];
                        for (int k = 0; k < macid.Length; ++k)
                        {
                            // Each MAC byte becomes two uppercase hex digits joined by colons,
                            // e.g. {0x0A, 0x1B, 0xFF} gives "0A:1B:FF".
                            macid[k] = regdev.MacId[k].ToString("X2");
                        }
                        var macstr = string.Join(":", macid);
                        extendedData.RegisteredDevices[i++] = macstr;
                    }
                }
            }
        }
    }
}
