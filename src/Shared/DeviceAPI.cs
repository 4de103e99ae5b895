/*
 * Wraps a native device library behind a managed API. The constructor opens a USB connection,
 * hands the connection's raw write method to the native side as a callback, and builds the two
 * native handles that later calls use. Inbound bytes flow the other way: a polling task reads the
 * connection and pushes each chunk into the native library. UpdateDevice queries the device step
 * by step into the shared DeviceInfo object, and the setters write values back, each returning the
 * native status code, where 0 means success. Firmware is burned by letting the native side pull
 * chunks of a stored byte array through a callback. User statistics are saved as XML files in the
 * temp directory and later forwarded through the ServerLogged event by a background loop.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Tallarix;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Shared
{
    public class DeviceAPI
    {
        /// <summary>
        /// ReadUserStatistics uses this to name the XML files and SendStatisticsToServer uses it as
        /// the search pattern, so changing it strands any files already saved under the old prefix.
        /// </summary>
        private const string STATISTICS_PREFIX = "tallarix_statistics_";
        /// <summary>
        /// Native handle from CreatePSA. Only PSA_WaitEvent takes it directly; every ABL_ call goes
        /// through _abl, which is built on top of it.
        /// </summary>
        private readonly IntPtr _psa;
        private readonly IntPtr _abl;
        private readonly UsbConnection _connection;
        /// <summary>
        /// Nothing in this class signals this event, so the WaitOne(500) in GetDeviceType always
        /// runs to its timeout and acts as a fixed pause between retries.
        /// </summary>
        private readonly AutoResetEvent _waitingForDevice = new AutoResetEvent(false);
        /// <summary>
        /// Loop condition for the polling task in StartReadingDevice; clearing it ends the loop
        /// after the current ReadRaw returns.
        /// </summary>
        private bool _readingDeviceAvailable;
        public DeviceInfo DeviceInfo = new DeviceInfo();
        /// <summary>
        /// Upper bound on tries in GetDeviceType; with three failures the method spends 3 × 500 ms
        /// waiting before it gives up.
        /// </summary>
        private const int RetryAttempts = 3;
        /// <summary>
        /// The caller must set this to true before BurnFW, because _BurnFW returns -1 without it.
        /// While it is true, USB connect and disconnect notifications are withheld from
        /// UpdateUIEvent.
        /// </summary>
        public bool UpdateInProgress { get; set; }
        /// <summary>
        /// Image that the native upgrade reads through ReadDeviceCallback; it must stay assigned
        /// for the whole upgrade call.
        /// </summary>
        private byte[] _firmware;
        public AutoResetEvent WaitingForDeviceEvent = new AutoResetEvent(false);
        /// <summary>
        /// Serializes the writing of a statistics file in ReadUserStatistics with the reading of
        /// one in SendStatisticsFile, so the sender never parses a file that is still being
        /// written.
        /// </summary>
        private readonly object m_StatisticsLock = new object();
        public event Action<bool> UpdateUIEvent;
        public event Action<UpgradeStages, string, int> NotifyProgress;
        public event Action<List<RegisteredDeviceInfo>, DeviceInfo> RegisteredReceiversChanged;

        /// <summary>
        /// Kept in a static field so the delegate passed to native code as a function pointer stays
        /// reachable and is not collected while the native side can still call it.
        /// </summary>
        private static WriteDeviceDelegate _writingFunc;
        /// <summary>
        /// Held for the same reason as _writingFunc: it keeps the firmware read callback alive
        /// while the native upgrade may invoke it.
        /// </summary>
        private static ReadFirmwareDelegate _readCallBack;
        /// <summary>
        /// Set to an empty list on each UpdateRegisteredReceivers call, then replaced by the list
        /// from GetRegisteredDevices only for a TX board whose DeviceInfo has a RegisteredDevices
        /// list.
        /// </summary>
        public List<RegisteredDeviceInfo> RegisteredReceiversList;
        /// <summary>
        /// Name of the native library that every DllImport below binds to; all entries use the
        /// Cdecl calling convention.
        /// </summary>
        private const string Library = "XamarinPSA";
        #region External Functions

        /// <summary>
        /// Creates the PSA for the specific platform.
        /// </summary>
        /// <param name="del">Write device delegate.</param>
        [DllImport(Library, EntryPoint = "CreatePSA", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreatePSA([MarshalAs(UnmanagedType.FunctionPtr)] WriteDeviceDelegate del);

        [DllImport(Library, EntryPoint = "CreateInternalABL", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateInternalABL(IntPtr psa);

        [DllImport(Library, EntryPoint = "ABL_GetProductId", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetProductId(IntPtr abl, byte[] productId, int productIdSize);

        [DllImport(Library, EntryPoint = "ABL_GetDeviceType", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetDeviceType(IntPtr abl, out SIDE deviceType);

        /// <summary>
        /// Feeds bytes read from USB into the native library; StartReadingDevice passes only the
        /// filled length of its 64-byte buffer.
        /// </summary>
        [DllImport(Library, EntryPoint = "ABL_ReadDeviceCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void ABL_ReadDeviceCallback(IntPtr abl, byte[] buffer, int bufferSize);

        [DllImport(Library, EntryPoint = "ABL_FirmwareUpgrade", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_FirmwareUpgrade(IntPtr abl, [MarshalAs(UnmanagedType.FunctionPtr)] ReadFirmwareDelegate del);

        [DllImport(Library, EntryPoint = "ABL_ProductionFirmwareUpgrade", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_ProductionFirmwareUpgrade(IntPtr abl, [MarshalAs(UnmanagedType.FunctionPtr)] ReadFirmwareDelegate del, string productId);

        [DllImport(Library, EntryPoint = "ABL_ProtectedFirmwareUpgrade", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_ProtectedFirmwareUpgrade(IntPtr abl, [MarshalAs(UnmanagedType.FunctionPtr)] ReadFirmwareDelegate del, string productId);

        [DllImport(Library, EntryPoint = "ABL_GetSerial", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSerial(IntPtr abl, byte[] serial, int length);

        [DllImport(Library, EntryPoint = "ABL_GetAmnVersion", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetAmnVersion(IntPtr abl, byte[] version, int length);

        [DllImport(Library, EntryPoint = "ABL_GetBandwidth", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetBandwidth(IntPtr abl, out Bandwidth bandwidth);

        [DllImport(Library, EntryPoint = "ABL_SetBandwidth", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetBandwidth(IntPtr abl, Bandwidth bandwidth);

        [DllImport(Library, EntryPoint = "ABL_GetSbusRate", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSbusRate(IntPtr abl, out int sbusRate);

        [DllImport(Library, EntryPoint = "ABL_SetSbusRate", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetSbusRate(IntPtr abl, int sbusRate);

        [DllImport(Library, EntryPoint = "ABL_GetSbusFailsafeTimeout", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSbusFailsafeTimeout(IntPtr abl, out int timeout);

        [DllImport(Library, EntryPoint = "ABL_SetSbusFailsafeTimeout", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetSbusFailsafeTimeout(IntPtr abl, int timeout);

        /// <summary>
        /// The array is marked In and Out so the native side can fill the caller's
        /// SbusFailsafeChannel elements in place; actualSize reports how many were used.
        /// </summary>
        [DllImport(Library, EntryPoint = "ABL_GetSbusFailsafeChannels", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSbusFailsafeChannels(IntPtr abl, [In, Out] SbusFailsafeChannel[] sbusFailsafeChannels, int channelsSize, out int actualSize);

        [DllImport(Library, EntryPoint = "ABL_SetSbusFailsafeChannels", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetSbusFailsafeChannels(IntPtr abl, [In, Out] SbusFailsafeChannel[] sbusFailsafeChannels, int channelsSize, out int actualSize);

        [DllImport(Library, EntryPoint = "ABL_GetAppProtocol", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetAppProtocol(IntPtr abl, out int protocol);

        [DllImport(Library, EntryPoint = "ABL_GetRegion", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetRegion(IntPtr abl, out Region region);

        [DllImport(Library, EntryPoint = "ABL_GetFixedFrequency", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetFixedFrequency(IntPtr abl, out uint frequency);

        [DllImport(Library, EntryPoint = "ABL_SetFixedFrequency", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetFixedFrequency(IntPtr abl, uint frequency);

        [DllImport(Library, EntryPoint = "ABL_GetFrequencyInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetFrequencyInfo(IntPtr abl, int index, out FrequencyInfoEntry frequencyInfo);

        [DllImport(Library, EntryPoint = "ABL_GetFrequencyCount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetFrequencyCount(IntPtr abl, out int count);

        [DllImport(Library, EntryPoint = "ABL_GetSubRegion", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSubRegion(IntPtr abl, out SubRegion subRegion);

        [DllImport(Library, EntryPoint = "ABL_SetSubRegion", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetSubRegion(IntPtr abl, SubRegion subRegion);

        [DllImport(Library, EntryPoint = "ABL_IsBootloader", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_IsBootloader(IntPtr abl, out bool isBootloader);

        [DllImport(Library, EntryPoint = "ABL_RestoreDefaultConfigration", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_RestoreDefaultConfigration(IntPtr abl);

        /// <summary>
        /// ReadProgress calls this with event ID 0, timeout 0 and a one-byte buffer, and treats a
        /// return of 0 as a fresh progress byte in the buffer.
        /// </summary>
        [DllImport(Library, EntryPoint = "PSA_WaitEvent", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PSA_WaitEvent(IntPtr psa, byte eventId, int timeout, byte[] buffer, short bufferSize, out short actualSize);

        [DllImport(Library, EntryPoint = "ABL_UnregisterAllDevices", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_UnregisterAllDevices(IntPtr abl);

        [DllImport(Library, EntryPoint = "ABL_UnregisterDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_UnregisterDevice(IntPtr abl, byte[] macId, int macIdSize);

        [DllImport(Library, EntryPoint = "ABL_ReadUserStatistics", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_ReadUserStatistics(IntPtr abl, ushort[] statisctics, int statisticsSize, out int actualSize);

        [DllImport(Library, EntryPoint = "ABL_DeleteUserStatistics", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_DeleteUserStatistics(IntPtr abl);

        [DllImport(Library, EntryPoint = "ABL_RestartSystem", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_RestartSystem(IntPtr abl);

        [DllImport(Library, EntryPoint = "ABL_GetSystemCapabilities", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetSystemCapabilities(IntPtr abl, out SystemCapabilities capabilities);

        [DllImport(Library, EntryPoint = "ABL_GetRegisteredDevicesCount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetRegisteredDevicesCount(IntPtr abl, out int count);

        [DllImport(Library, EntryPoint = "ABL_GetRegisteredDeviceInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetRegisteredDeviceInfo(IntPtr abl, int index, out RegisteredDeviceInfoSDK info);

        [DllImport(Library, EntryPoint = "ABL_GetFineAntenna", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_GetFineAntenna(IntPtr abl, out FINE_ANTENNA fineAntenna);

        [DllImport(Library, EntryPoint = "ABL_SetFineAntenna", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ABL_SetFineAntenna(IntPtr abl, FINE_ANTENNA fineAntenna);

        #endregion

        public DeviceAPI()
        {
            _connection = new UsbConnection();
            // Starts on its own task before any handler is attached; the loop returns at once
            // unless the app is in online mode.
            Task.Factory.StartNew(() => SendStatisticsToServer());
            _connection.UsbOpened += Connection_UsbConnected;
            _connection.UsbDisconnected += Connection_UsbDisconnected;
            // Stored in the static field first so the delegate handed to CreatePSA stays
            // reachable.
            _writingFunc = _connection.WriteRaw;
            _psa = CreatePSA(_writingFunc);
            // The ABL handle is built from the PSA handle, so CreatePSA must run first and the
            // order of these two lines must stay as it is.
            _abl = CreateInternalABL(_psa);
        }

        void Connection_UsbConnected()
        {
            // While a firmware upgrade is in progress, connection changes are not reported to the
            // UI. Otherwise UpdateUIEvent(true) is raised if anything subscribed.
            if (!this.UpdateInProgress)
                if (UpdateUIEvent != null)
                    UpdateUIEvent(true);
        }

        void Connection_UsbDisconnected()
        {
            if (!this.UpdateInProgress)
                if (UpdateUIEvent != null)
                    UpdateUIEvent(false);
        }
        public event EventHandler<LogToServerEventArgs> ServerLogged;
        /// <summary>
        /// Raises ServerLogged synchronously with this object as sender. SendStatisticsFile depends
        /// on that, reading e.Success right after the call to decide whether to delete the file.
        /// </summary>
        protected virtual void OnServerLogged(object sender, LogToServerEventArgs e)
        {
            if (ServerLogged != null)
            ServerLogged(this, e);
        }

        public bool DeviceIsPresent()
        {
            return this._connection.DeviceIsAvailable();
        }

        public void StopReadingDevice()
        {
            _readingDeviceAvailable = false;
        }

        public void StartReadingDevice()
        {
            _readingDeviceAvailable = true;
            // Each call starts another polling task. The loop reads up to 64 bytes at a time and
            // keeps running until StopReadingDevice clears the flag.
            Task.Factory.StartNew(() => {
                while (_readingDeviceAvailable)
                {
                    byte[] buffer = new byte[64];
                    int length = _connection.ReadRaw(buffer, buffer.Length);

                    // Only the filled part is passed on: a read of 20 bytes hands length 20 to the
                    // native side, not 64.
                    if (length > 0)
                    {
                        ABL_ReadDeviceCallback(_abl, buffer, length);
                    }
                    else if (length < 0 && length != -7)
                    {
                        _connection.Reconnect(10);
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds RegisteredReceiversList from the device. Only a TX board with a non-null
        /// RegisteredDevices list is queried; for any other case the list stays empty.
        /// </summary>
        public void UpdateRegisteredReceivers()
        {
            RegisteredReceiversList = new List<RegisteredDeviceInfo>();

                if (DeviceInfo?.RegisteredDevices != null && DeviceInfo.BoardSide == SIDE.TX)
                {
                    GetRegisteredDevices(out RegisteredReceiversList);
                    // DeviceInfo.RegisteredDevices is swapped for the new list only when the count
                    // changed. Equal counts keep the old list object even if its entries differ.
                    if (DeviceInfo.RegisteredDevices.Count != RegisteredReceiversList.Count)
                    {
                        DeviceInfo.RegisteredDevices = RegisteredReceiversList;
                    }
                }
            }

        public void UpdateDevice()
        {
            Trace.WriteLine("Initializing device");
            // Clear runs first, so a side of UNKNOWN ends the refresh with every other field left
            // cleared.
            DeviceInfo.Clear();
            UpdateBoardType();
            if (DeviceInfo.BoardSide == SIDE.UNKNOWN)
                return;
            UpdateIsBootLoader();
            // Any InBootMode other than exactly false takes the bootloader branch, which reads
            // only the product ID.
            if(DeviceInfo.InBootMode != false)
                UpdateProductId();
            else
            {
                // The product ID is read before UpdateFineAntenna because that method checks the
                // ProductID prefix.
                UpdateProductId();
                UpdateFineAntenna();
                UpdateRegion();
                UpdateSubRegion();
                UpdateSBusRate();
                UpdateBandwidth();
                UpdateAvailableBandwidth();
                UpdateAmnVersion();
                // The AMN version must be read before this check, because only major version 2 or
                // higher reads SBus failsafe data; for example, 1.9 skips it and 2.0 runs it.
                if (DeviceInfo.AmnVersion.Major >= 2)
                {
                    UpdateSBusData();
                }
                UpdateSerial();
                UpdateAppProtocol();
                UpdateFrequencies();
                UpdateRegisteredReceivers();
                // Runs last because its background task copies serial, side, subregion, bandwidth
                // and product ID from DeviceInfo into the saved statistics record.
                ReadUserStatistics();
            }
        }

        /// <summary>
        /// Tries ABL_GetDeviceType up to RetryAttempts times and returns the last status, with
        /// deviceType holding what the last attempt wrote. A success on the second try costs one
        /// 500 ms pause; three failures cost three pauses and return the third error.
        /// </summary>
        public int GetDeviceType(out SIDE deviceType)
        {
            deviceType = SIDE.UNKNOWN;
            int result = 0;
            for (int i = 0; i < RetryAttempts; i++)
            {
                result = ABL_GetDeviceType(_abl, out deviceType);
                if (result == 0) break;
                _waitingForDevice.WaitOne(500);
            }
            return result;
        }

        public int IsBootLoader(out bool isBootloader)
        {
            return ABL_IsBootloader(_abl, out isBootloader);
        }

        /// <summary>
        /// Copies bytes up to the first zero, one char each, so a buffer "ABC1\0..." yields "ABC1".
        /// An empty result, or any character outside ASCII letters and digits, becomes "N/A", so
        /// "AB-1" gives "N/A". On a native failure productID stays empty and the status is
        /// returned.
        /// </summary>
        public int GetProductID(out string productID)
        {
            byte[] buffer = new byte[64];
            productID = string.Empty;
            int result = ABL_GetProductId(_abl, buffer, buffer.Length);

            if (result != 0)
                return result;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in buffer.TakeWhile(c => c != 0))
            {
                sb.Append((char)b);
            }
            productID = sb.ToString();
            if (!Regex.IsMatch(productID, "^[a-zA-Z0-9]+$"))
                productID = "N/A";
            return result;
        }

        public int GetRegion(out Region region)
        {
            return ABL_GetRegion(_abl, out region);
        }

        public int GetSubRegion(out SubRegion subregion)
        {
            return ABL_GetSubRegion(_abl, out subregion);
        }

        public int GetSBusRate(out int sbusRate)
        {
            return ABL_GetSbusRate(_abl, out sbusRate);
        }

        public int GetBandwidth(out Bandwidth bandwidth)
        {
            return ABL_GetBandwidth(_abl, out bandwidth);
        }

        /// <summary>
        /// The string is built from the buffer even when the native call fails, so the value is
        /// meaningful only on status 0, which is how UpdateSerial uses it.
        /// </summary>
        public int GetSerial(out string serial)
        {
            var bytes = new byte[64];
            int result = ABL_GetSerial(_abl, bytes, bytes.Length);
            serial = Utils.ToSerialNumber(bytes);
            return result;
        }

        /// <summary>
        /// Turns the byte buffer into text with the same helper as the serial, then parses that
        /// text into a Version. The value is assigned even on a native failure, so UpdateAmnVersion
        /// keeps it only on status 0.
        /// </summary>
        public int GetAmnVersion(out Version AmnVersion)
        {
            var version = new byte[64];
            int result = ABL_GetAmnVersion(_abl, version, version.Length);
            AmnVersion = Utils.ToVersion(Utils.ToSerialNumber(version));
            return result;
        }

        /// <summary>
        /// Reads the count, then one entry per index, marking every entry as an RX board. Entries
        /// whose read fails are skipped, so the list can be shorter than count, and a failed count
        /// read leaves it empty. The method always returns 0, so its status cannot tell a failure
        /// from an empty list.
        /// </summary>
        public int GetRegisteredDevices(out List<RegisteredDeviceInfo> registeredDeviceList)
        {
            registeredDeviceList = new List<RegisteredDeviceInfo>();

            if (ABL_GetRegisteredDevicesCount(_abl, out int count) == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (ABL_GetRegisteredDeviceInfo(_abl, i, out RegisteredDeviceInfoSDK info) == 0)
                    {
                        registeredDeviceList.Add(new RegisteredDeviceInfo { BoardSide = SIDE.RX, MacId = info.macId, Sn = Utils.ToSerialNumber(info.serial) });
                    }
                }
            }

            return 0;
        }

        private int GetAppProtocol(out int appProtocol)
        {
            return ABL_GetAppProtocol(_abl, out appProtocol);
        }

        private int GetFixedFrequency(out uint freq)
        {
            return ABL_GetFixedFrequency(_abl, out freq);
        }

        private int GetFrequencyInfo(int frequencyIndex, out FrequencyInfoEntry frequencyInfo)
        {
            return ABL_GetFrequencyInfo(_abl, frequencyIndex, out frequencyInfo);
        }

        private int GetFrequencyCount(out int count)
        {
            return ABL_GetFrequencyCount(_abl, out count);
        }

        private int GetSystemCapabilities(out SystemCapabilities systemCapabilities)
        {
            return ABL_GetSystemCapabilities(_abl, out systemCapabilities);
        }

        private int GetFailSafeTimeout(out int timeout)
        {
            return ABL_GetSbusFailsafeTimeout(_abl, out timeout);
        }

        public int GetFineAntenna(out FINE_ANTENNA fineAntenna)
        {
            return ABL_GetFineAntenna(_abl, out fineAntenna);
        }

        /// <summary>
        /// Each Update method follows the same pattern. On status 0 the DeviceInfo field is set; on
        /// failure it keeps its previous value, which is the cleared one during UpdateDevice. The
        /// current value is traced either way.
        /// </summary>
        public void UpdateBoardType()
        {
            if (GetDeviceType(out SIDE deviceType) == 0)
                DeviceInfo.BoardSide = deviceType;
            Trace.WriteLine($"Device Type : {DeviceInfo.BoardSide}");
        }

        public void UpdateIsBootLoader()
        {
            if (IsBootLoader(out bool isBootLoader) == 0)
                DeviceInfo.InBootMode = isBootLoader;
            Trace.WriteLine($"In bootmode : {DeviceInfo.InBootMode}");
        }

        public void UpdateProductId()
        {
            if (GetProductID(out string productID) == 0)
                DeviceInfo.ProductID = productID;
            Trace.WriteLine("ProductID : " + DeviceInfo.ProductID);
        }

        public void UpdateRegion()
        {
            if (GetRegion(out Region region) == 0)
                DeviceInfo.Region = region;
            Trace.WriteLine($"Region : { DeviceInfo.Region}");
        }

        public void UpdateSubRegion()
        {
            if (GetSubRegion(out SubRegion subregion) == 0)
                DeviceInfo.SubRegion = subregion;
            Trace.WriteLine($"SubRegion : {DeviceInfo.SubRegion}");
        }

        public void UpdateSBusRate()
        {
            if (GetSBusRate(out int result) == 0)
                DeviceInfo.SBUSRate = result;
            Trace.WriteLine($"SBusRate : {DeviceInfo.SBUSRate}");
        }

        /// <summary>
        /// A successful read marks quality boost as supported. The enum goes through
        /// Convert.ToBoolean, so any nonzero FINE_ANTENNA value reads as true.
        /// </summary>
        public void UpdateFineAntenna()
        {
            if (GetFineAntenna(out FINE_ANTENNA fineAntenna) == 0)
            {
                DeviceInfo.SupportQualityBoost = true;
                DeviceInfo.QualityBoost = Convert.ToBoolean(fineAntenna); 
                Trace.WriteLine($"QualityBoost : {DeviceInfo.QualityBoost}");
            }
            else
                DeviceInfo.SupportQualityBoost = false;

            // A product ID starting with this prefix turns support off even when the read
            // succeeded, which is why UpdateProductId must run before this method.
            if (!string.IsNullOrEmpty(DeviceInfo.ProductID) && DeviceInfo.ProductID.StartsWith("UAV102"))
            {
                DeviceInfo.SupportQualityBoost = false;
            }

            Trace.WriteLine($"QualityBoost Support : {DeviceInfo.SupportQualityBoost}");
        }

        public void UpdateBandwidth()
        {
            if(GetBandwidth(out Bandwidth bandwidth) == 0)
                DeviceInfo.Bandwidth = bandwidth;
            Trace.WriteLine($"Bandwidth : {DeviceInfo.Bandwidth}");
        }

        /// <summary>
        /// Builds the bandwidth choices from two capability flags, each counting only when it is
        /// exactly 1. Flags 1 and 0 give [_20M], both 1 give [_20M, _40M], and both 0 give an empty
        /// array. A failed capabilities read leaves BandwidthList untouched.
        /// </summary>
        public void UpdateAvailableBandwidth()
        {
            if (GetSystemCapabilities(out SystemCapabilities systemCapabilities) == 0)
            {
                List<Bandwidth> availableList = new List<Bandwidth>();
                if (systemCapabilities.SupportsBandwidth20Mhz == 1)
                    availableList.Add(Bandwidth._20M);
                if (systemCapabilities.SupportsBandwidth40Mhz == 1)
                    availableList.Add(Bandwidth._40M);
                DeviceInfo.BandwidthList = availableList.ToArray();
            }
        }

        public void UpdateSerial()
        {
            if (GetSerial(out string serial) == 0)
                DeviceInfo.SerialNumber = serial.TrimEnd(new char[1]);
            Trace.WriteLine("Serial : " + DeviceInfo.SerialNumber);
        }

        public void UpdateAmnVersion()
        {
            if (GetAmnVersion(out Version AmnVersion) == 0)
                DeviceInfo.AmnVersion = AmnVersion;
            Trace.WriteLine("AMN version : " + DeviceInfo.AmnVersion);
        }

        public void UpdateAppProtocol()
        {
            if (GetAppProtocol(out int appProtocol) == 0)
                DeviceInfo.AppProtocol = appProtocol;
            Trace.WriteLine("App Protocol version : " + DeviceInfo.AppProtocol);
        }

        public void UpdateFrequencies()
        {
            // If the capabilities read fails, Frequencies and FixedFrequency keep whatever values
            // they had.
            if(GetSystemCapabilities(out SystemCapabilities systemCapabilities) == 0)
            {
                // Fixed frequencies count as supported only when the capability flag is 1 and the
                // current fixed frequency can also be read.
                DeviceInfo.SupportFixedFrequencies = systemCapabilities.SupportsFixedFrequency == 1;
                if (GetFixedFrequency(out uint freq) != 0)
                    DeviceInfo.SupportFixedFrequencies = false;
                if (DeviceInfo.SupportFixedFrequencies)
                {
                    Frequencies freqs = new Frequencies();
                    if(GetFrequencyCount(out int count) == 0)
                    {
                        for(int i = 0; i < count; i++)
                        {
                            if(GetFrequencyInfo(i, out FrequencyInfoEntry info) == 0)
                            {
                                Frequency frequency = new Frequency(info);
                                // The list keeps only entries of Normal type whose transmit type
                                // is not Deny; any other entry, and any entry whose read failed,
                                // is left out.
                                if(frequency.Type == (int)Frequency.TypeEnum.Normal && frequency.TransmitType != (int)Frequency.TransmitTypeEnum.Deny)
                                {
                                    freqs.AddFrequency(frequency);
                                }
                            }
                        }
                    }
                    DeviceInfo.Frequencies = freqs;
                    // uint.MaxValue is shown as "Auto". Any other value is divided by 1000 with
                    // integer division, so 2450500 becomes "2450".
                    DeviceInfo.FixedFrequency = freq != uint.MaxValue ? (freq / 1000).ToString() : "Auto";
                    Trace.WriteLine("Frequency : " + DeviceInfo.FixedFrequency);
                }
                else
                {
                    DeviceInfo.Frequencies = null;
                    DeviceInfo.FixedFrequency = null;
                }
            }
        }

        /// <summary>
        /// Only a TX board reads failsafe settings. The timeout and the channels are read
        /// independently, so a failed timeout read does not stop the channel read. The whole
        /// 18-slot array goes to SetFailSafeData, and channelCnt from the native call is not
        /// consulted. Always returns 0.
        /// </summary>
        public int UpdateSBusData()
        {
            if (DeviceInfo.BoardSide == SIDE.TX)
            {
                if (GetFailSafeTimeout(out int timeout) == 0)
                    DeviceInfo.FailSafeTimeout = timeout;

                var channels = new SbusFailsafeChannel[18];

                int channelCnt;
                if (ABL_GetSbusFailsafeChannels(_abl, channels, channels.Length, out channelCnt) == 0)
                {
                    DeviceInfo.SetFailSafeData(channels);
                    DeviceInfo.HasFailSafe = true;
                }
            }
            return 0;
        }

        private void ReadUserStatistics()
        {
            // Runs on a background task, so UpdateDevice returns before the statistics are read or
            // saved.
            Task.Factory.StartNew(() => {
                ushort[] buffer = new ushort[64];
                Trace.WriteLine("Reading statisctics");
                if (ABL_ReadUserStatistics(_abl, buffer, buffer.Length, out int actualSize) == 0 && buffer != null)
                {
                    var values = new List<string>();
                    // Walks the 64 ushorts two at a time, giving 32 strings. BlockCopy and
                    // ToUInt16 both use the machine's byte order, so each string is the decimal
                    // form of buffer[i] and buffer[i + 1] does not affect it. For example, a
                    // buffer starting {7, 3, 12, 0} yields "7", then "12".
                    for (int i = 0; i < buffer.Length; i += 2)
                    {
                        ushort[] intValue = new ushort[2];
                        intValue[0] = buffer[i];
                        intValue[1] = buffer[i + 1];
                        var byteArray = new byte[intValue.Length * 2];
                        System.Buffer.BlockCopy(intValue, 0, byteArray, 0, intValue.Length * 2);
                        string value = BitConverter.ToUInt16(byteArray, 0).ToString();
                        values.Add(value);
                    }

                    if (!IsStatisticsValidForSend(values))
                        return;

                    var statistics = String.Join(",", values.ToArray());
                    // The prefix already ends in '_', so names look like
                    // "tallarix_statistics__638...xml"; they still match the prefix search used by
                    // SendStatisticsToServer.
                    var file = $"{STATISTICS_PREFIX}_{ DateTime.Now.Ticks }.xml";

                    var statisticsData = new StatisticsData
                    {
                        SerialNumber = DeviceInfo.SerialNumber,
                        Side = DeviceInfo.BoardSide.ToString(),
                        Subregion = DeviceInfo.SubRegion.ToString(),
                        Bandwidth = DeviceInfo.Bandwidth.ToString(),
                        ProductID = DeviceInfo.ProductID,
                        Data = statistics
                    };
                    Trace.WriteLine("Statisctic data : " + statisticsData.Data);

                    // File creation and the device-side delete happen under one lock. The sender
                    // therefore cannot pick up this file until the device has cleared its counters
                    // or the file has been removed again.
                    lock (m_StatisticsLock)
                    {
                        using (FileStream fileStream = new FileStream(Path.Combine(Path.GetTempPath(), file), FileMode.Create))
                        {
                            var serializer = new XmlSerializer(typeof(StatisticsData));
                            serializer.Serialize(fileStream, statisticsData);
                        }

                        Trace.WriteLine("Deleting statisctics");
                        // If the device refuses to delete its counters, the file just written is
                        // removed, so a record stays queued only when the device side was cleared.
                        if (ABL_DeleteUserStatistics(_abl) != 0)
                        {
                            File.Delete(Path.Combine(Path.GetTempPath(), file));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Decides from the third and fourth values, which come from buffer[4] and buffer[6]: the
        /// record is sent when values[2] equals 1 or values[3] is positive. So ("0","5") sends,
        /// ("1","0") sends, and ("0","0") does not. It needs at least four entries, and the
        /// 32-value list always has them.
        /// </summary>
        private bool IsStatisticsValidForSend(List<string> values)
        {
            if (int.Parse(values[2]) == 1)
                return true;
            if (int.Parse(values[3]) > 0)
                return true;
            return false;
        }

        public int SetBandwidth(Bandwidth bandwidth)
        {
            return ABL_SetBandwidth(_abl, bandwidth);
        }

        public int SetSBusRate(int sBusRate)
        {
            return ABL_SetSbusRate(_abl, sBusRate);
        }

        public int SetSubRegion(SubRegion newSubRegion)
        {
            return ABL_SetSubRegion(_abl, newSubRegion);
        }

        public int SetFixedFrequency(uint frequency)
        {
            return ABL_SetFixedFrequency(_abl, frequency);
        }

        public int RestoreDefaultConfiguration()
        {
            return ABL_RestoreDefaultConfigration(_abl);
        }

        public int UnregisterAllDevices()
        {
            return ABL_UnregisterAllDevices(_abl);
        }

        public int UnregisterSingleDevice(byte[] macId)
        {
            // The whole array length is passed as the MAC size; a null macId throws when its
            // Length is read, before the native call.
            return ABL_UnregisterDevice(_abl, macId, macId.Length);
        }

        /// <summary>
        /// Returns -1 for a null device. The timeout is written first, and a failure there returns
        /// before the channels are written. Otherwise the status of the channel write is returned,
        /// and its actualSize is not used.
        /// </summary>
        public int SetSbusParameters(DeviceInfo device)
        {
            int result = -1;
            if (device != null)
            {
                result = ABL_SetSbusFailsafeTimeout(_abl, device.FailSafeTimeout);
                if (result != 0)
                    return result;
                int actualSize;
                var channels = device.GetFailSafeData();
                result = ABL_SetSbusFailsafeChannels(_abl, channels, channels.Length, out actualSize);
                return result;
            }
            return result;
        }

        public int SetFineAntenna(bool qualityBoost)
        {
            // true maps to FINE_ANTENNA_TWO_ANTENNAS and false to FINE_ANTENNA_ONE_ANTENNA.
            FINE_ANTENNA fineAntenna = qualityBoost ? FINE_ANTENNA.FINE_ANTENNA_TWO_ANTENNAS : FINE_ANTENNA.FINE_ANTENNA_ONE_ANTENNA;
            return ABL_SetFineAntenna(_abl, fineAntenna);
        }

        public int Restart()
        {
            return ABL_RestartSystem(_abl);
        }

        /// <summary>
        /// Takes the third underscore-separated part of the name, so "fw_v3_ABC123_rel.bin" gives
        /// "ABC123". "fw_ABC.bin" has only two parts and gives an empty string. A name that
        /// includes a directory is split as a whole, so underscores in the path shift the index.
        /// </summary>
        public string ParseProductId(string fileName)
        {
            string[] splittedFileName = fileName.Split(new char[] { '_' });
            if(splittedFileName.Length > 2)
                return splittedFileName[2];
            return string.Empty;
        }

        /// <summary>
        /// Returns -1 without touching the device when the connection reports no device; otherwise
        /// returns the status of _BurnFW.
        /// </summary>
        public int BurnFW(byte[] firmware, FirmwareUpgradeType upgradeType, string fileName)
        {
            int result = -1;
            if (_connection.DeviceIsAvailable())
            {
                result = _BurnFW(firmware, upgradeType, ParseProductId(fileName));
            }
            return result;
        }

        /// <summary>
        /// Requires UpdateInProgress to be true and returns -1 otherwise. The image and the
        /// callback are stored in fields before the native call, which pulls the image through
        /// ReadDeviceCallback while it runs. An upgrade type not handled by the switch leaves the
        /// result at -1.
        /// </summary>
        private int _BurnFW(byte[] firmware, FirmwareUpgradeType upgradeType, string productId)
        {
            int result = -1;
            if (!UpdateInProgress)
                return result;

            _firmware = firmware;
            _readCallBack = ReadDeviceCallback;
            switch (upgradeType)
            {
                case FirmwareUpgradeType.Protected:
                    result = ABL_ProtectedFirmwareUpgrade(_abl, _readCallBack, productId);
                    break;
                case FirmwareUpgradeType.Production:
                    result = ABL_ProductionFirmwareUpgrade(_abl, _readCallBack, productId);
                    break;
                case FirmwareUpgradeType.WithoutCheck:
                    result = ABL_FirmwareUpgrade(_abl, _readCallBack);
                    break;
            }
            // After the native upgrade returns, one more progress event is read without notifying
            // anyone.
            ReadProgress(false);

            return result;
        }

        private void ReadProgress(bool isNotifying)
        {
            byte[] progress = new byte[1];
            short actualSize;
            // With isNotifying false, a pending event is read and dropped. With true, progress[0]
            // goes to NotifyProgress, which must have a subscriber here because Invoke is called
            // on it directly.
            if (0 == PSA_WaitEvent(_psa, 0, 0, progress, (short)progress.Length, out actualSize) && isNotifying)
                NotifyProgress.Invoke(UpgradeStages.Burn, "Updating firmware", progress[0]);
        }

        /// <summary>
        /// Shape of the callback that the native upgrade calls to pull firmware: ReadDeviceCallback
        /// fills data with up to length bytes starting at offset and returns the count written.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ReadFirmwareDelegate(int offset, IntPtr data, int length);

        /// <summary>
        /// Serves one chunk to the native upgrade by copying min(remaining, requested) bytes from
        /// _firmware at offset into the native buffer and returning that count. For example, a
        /// 1000-byte image with offset 960 and length 64 returns 40. Progress is polled and
        /// reported on every chunk, before the copy.
        /// </summary>
        private int ReadDeviceCallback(int offset, IntPtr data, int length)
        {
            int sizeToRead = Math.Min(_firmware.Length - offset, length);
            var bytes = new byte[sizeToRead];
            Array.Copy(_firmware, offset, bytes, 0, sizeToRead);
            ReadProgress(true);
            Marshal.Copy(bytes, 0, data, sizeToRead);

            return sizeToRead;
        }

        /// <summary>
        /// Drives the progress bar through a fixed schedule: 1 to 69 in 60 ms steps (about 4.1 s),
        /// then 70, a device-type query that may retry with pauses, then 71 to 99 in 60 ms steps,
        /// then 100 with "Done". NotifyProgress must have a subscriber, and the method always
        /// returns 0.
        /// </summary>
        public int RestartAfterBurn()
        {
            SIDE side;
            for (var i = 1; i < 70; i++)
            {
                NotifyProgress.Invoke(UpgradeStages.Reset, "Waiting for device", i);
                Thread.Sleep(60);
            }
            NotifyProgress.Invoke(UpgradeStages.Reset, "Waiting for device", 70);

            // The status and side are discarded; the call only adds whatever time GetDeviceType
            // spends retrying.
            GetDeviceType(out side);
            for (var i = 71; i < 100; i++)
            {
                NotifyProgress.Invoke(UpgradeStages.Reset, "Waiting for device", i);
                Thread.Sleep(60);
            }
            NotifyProgress.Invoke(UpgradeStages.Reset, "Done", 100);
            return 0;
        }

        /// <summary>
        /// Runs for the life of the process on the task started in the constructor. If the mode is
        /// not online at start, it returns and nothing is ever sent. After a 5 s delay it scans the
        /// temp directory every 120 s for files that start with the prefix.
        /// </summary>
        private void SendStatisticsToServer()
        {
            if (OperationMode.Get() != OperationModeEnum.Online)
                return;

            Thread.Sleep(5000);
            while (true)
            {
                try
                {
                    // A failure on one file is swallowed so the remaining files are still sent;
                    // that file stays on disk and is tried again on the next cycle. The outer
                    // catch covers a failing directory scan.
                    foreach (var filePath in Directory.GetFiles(Path.GetTempPath(), STATISTICS_PREFIX + "*"))
                    {
                        try
                        {
                            SendStatisticsFile(filePath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                Thread.Sleep(120000);
            }
        }

        /// <summary>
        /// Reads the file under the statistics lock, then parses it with DTD processing prohibited
        /// and no resolver. Side, subregion and bandwidth come back as enum names, so a name that
        /// Enum.Parse does not know throws and leaves the file for the next cycle.
        /// </summary>
        private void SendStatisticsFile(string file)
        {
            var serializer = new XmlSerializer(typeof(StatisticsData));
            StatisticsData statisticsData;
            lock (m_StatisticsLock)
            {
                var fileText = File.ReadAllText(file);
                using (var sr = new StringReader(fileText))
                using (var xmlReader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    statisticsData = (StatisticsData)serializer.Deserialize(xmlReader);
                }
            }

            // Rebuilds a DeviceInfo carrying only the fields stored in the file; SBUSRate is set
            // to 0 because the file does not hold it.
            var device = new DeviceInfo
            {
                Bandwidth = (Bandwidth)Enum.Parse(typeof(Bandwidth), statisticsData.Bandwidth),
                SerialNumber = statisticsData.SerialNumber,
                BoardSide = (SIDE)Enum.Parse(typeof(SIDE), statisticsData.Side),
                SubRegion = (SubRegion)Enum.Parse(typeof(SubRegion), statisticsData.Subregion),
                ProductID = statisticsData.ProductID,
                SBUSRate = 0
            };
            var e = new LogToServerEventArgs("User Statistics:" + statisticsData.Data, Tallarix.LogServer.LogType.LogTypeInfo, device, true);
            OnServerLogged(this, e);
            // ServerLogged handlers run synchronously inside OnServerLogged and report back
            // through e.Success. The file is deleted only when that is true; otherwise it is
            // retried on the next scan.
            if (e.Success)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Shape of the write callback given to CreatePSA. The constructor binds
        /// _connection.WriteRaw to it, so native output goes straight to the USB connection.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WriteDeviceDelegate(IntPtr data, int length);
    }
}
