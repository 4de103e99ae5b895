/*
 * Mutable snapshot of a connected board: identity, radio settings, fail-safe values and registered
 * peers. The constructor calls Clear, so a new instance starts from the same defaults that Clear
 * restores. IsAmnValid and IsDeviceOk derive validity from those values, Clone gives a copy with
 * its own list of registered devices, and fail-safe settings are kept as two parallel byte arrays
 * that SetFailSafeData and GetFailSafeData convert to and from channel arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    public class DeviceInfo
    {
        public SIDE BoardSide { get; set; }

        public Bandwidth Bandwidth { get; set; }

        public Region Region { get; set; }

        public SubRegion SubRegion { get; set; }

        public int SBUSRate { get; set; }

        public Version AppVersion { get; set; }

        public string ProductID { get; set; }

        public bool? InBootMode { get; set; }

        public string SerialNumber { get; set; }

        public Version AmnVersion { get; set; }

        public int FailSafeTimeout { get; set; }

        public byte[] FailSafeChannelUpdate { get; set; }

        public byte[] FailSafeChannelData { get; set; }

        public bool HasFailSafe { get; set; }

        /// <summary>
        /// Public field rather than property; Clone gives each copy its own list.
        /// </summary>
        public List<RegisteredDeviceInfo> RegisteredDevices;

        public Bandwidth[] BandwidthList { get; set; }

        public bool SupportFixedFrequencies { get; set; }

        public Frequencies Frequencies { get; set; }

        public string FixedFrequency { get; set; }

        public int AppProtocol { get; set; }

        /// <summary>
        ///  Since protocol 0x2 (AMN 2.*), the UI client could choose a single unit from the list of registered device, and unregister just that device.
        /// </summary>
        public bool AllowUnregisterSingleDevice
        {
            get
            {
                // Clear sets version 0.0.0, so a fresh instance reports false.
                return AmnVersion.Major >= 2;
            }
        }

        public bool QualityBoost { get; set; }

        public bool SupportQualityBoost { get; set; }

        #region Public API

        public DeviceInfo()
        {
            Clear();
        }

        /// <summary>
        /// SerialNumber, InBootMode and Frequencies return to null, arrays and the list to empty
        /// ones, and both versions to 0.0.0, so IsAmnValid and IsDeviceOk are false afterwards.
        /// </summary>
        public void Clear()
        {
            BoardSide = SIDE.UNKNOWN;
            Bandwidth = Bandwidth.UNKNOWN;
            Region = Region.UNKNOWN;
            SubRegion = SubRegion.UNKNOWN;
            SBUSRate = 0;
            AppVersion = new Version(0, 0, 0);
            ProductID = string.Empty;
            InBootMode = null;
            SerialNumber = null;
            AmnVersion = new Version(0, 0, 0);
            FailSafeTimeout = 0;
            FailSafeChannelUpdate = new byte[0];
            FailSafeChannelData = new byte[0];
            HasFailSafe = false;
            RegisteredDevices = new List<RegisteredDeviceInfo>(0);
            SupportFixedFrequencies = false;
            Frequencies = null;
            BandwidthList = new Bandwidth[0];
            AppProtocol = 0;
            FixedFrequency = string.Empty;
            QualityBoost = false;
            SupportQualityBoost = false;
        }

        public bool IsAmnValid
        {
            get { return AmnVersion != null && AmnVersion.ToString() != "255.255.255" && AmnVersion.ToString() != "0.0.0" && AmnVersion.ToString() != "0.0.0.0" && AmnVersion.ToString() != "0.0.0.255"; }
        }

        public bool IsDeviceOk
        {
            // SerialNumber must be non-empty and letters or digits only: "AB12" passes, "AB-12"
            // fails.
            get { return IsAmnValid && BoardSide != SIDE.UNKNOWN && !string.IsNullOrEmpty(SerialNumber) && SerialNumber.All(char.IsLetterOrDigit); }
        }

        public DeviceInfo Clone()
        {
            // MemberwiseClone is shallow: Version objects, BandwidthList and Frequencies stay
            // shared. RegisteredDevices gets a new list holding the same items, and the fail-safe
            // arrays are copied only when HasFailSafe is true; otherwise the copy shares them with
            // the original.
            var info = (DeviceInfo)MemberwiseClone();
            info.RegisteredDevices = RegisteredDevices?.ToList();
            if (HasFailSafe)
            {
                info.FailSafeChannelData = (byte[]) FailSafeChannelData.Clone();
                info.FailSafeChannelUpdate = (byte[]) FailSafeChannelUpdate.Clone();
            }
            return info;
        }

        public void SetFailSafeData(SbusFailsafeChannel[] channels)
        {
            // Both arrays take the length of channels, and each Type is narrowed to a byte.
            FailSafeChannelUpdate = new byte[channels.Length];
            FailSafeChannelData = new byte[channels.Length];
            for (int i = 0; i < channels.Length; i++)
            {
                FailSafeChannelUpdate[i] = (byte) channels[i].Type;
                FailSafeChannelData[i] = channels[i].Value;
            }
        }

        public SbusFailsafeChannel[] GetFailSafeData()
        {
            // Channels beyond those held stay zero, which reads as HOLD.
            var channels = new SbusFailsafeChannel[18];
            // Reads at most 18 entries and indexes FailSafeChannelData by the update array's
            // bound, so both arrays need the same length, as SetFailSafeData makes them. With 5
            // stored channels, slots 0 to 4 are filled and 5 to 17 keep their defaults.
            for (int i = 0; i < Math.Min(channels.Length, FailSafeChannelUpdate.Length); i++)
            {
                channels[i].Type = (SBUS_FAILSAFE_CHANNEL_TYPE) FailSafeChannelUpdate[i];
                channels[i].Value = FailSafeChannelData[i];
            }
            return channels;
        }

        #endregion
    }
}
