/*
 * Defines the link between shared logic and a platform UI: the events carry user requests out, and
 * the methods push device state, firmware and app progress, popups and operation results back in.
 */
using System;
using System.Collections.Generic;
using Obdafen.Shared;
using System.Xml.Serialization;

namespace Shared
{
    public interface IPlatformUI
    {
        /// <summary>
        /// ClientType is the only property, and it is read-write; OnUpdateClientType also receives
        /// a client type string.
        /// </summary>
        String ClientType
        {
            get;
            set;
        }
        /// <summary>
        /// Most events carry the DeviceInfo they concern; BurnFirmware passes a string,
        /// UnregisterSingleReceiver an int, and the last three carry nothing.
        /// </summary>
        event Action<DeviceInfo> ParametersChanged;
        event Action<DeviceInfo> CheckForNewFirmare;
        event Action<DeviceInfo> SBusParametersChanged;
        event Action<String> BurnFirmware;
        event Action<int> UnregisterSingleReceiver;
        event Action UpdateApplication;
        event Action RestoreConfig;
        event Action UnregisterAllReceivers;

        void EnableControls(Boolean isControlEnabled);
        /// <summary>
        /// isUpdateInProgress defaults to false, so callers may omit it.
        /// </summary>
        void UpdateComponents(DeviceInfo deviceInfo, Boolean isUpdateInProgress = false);
        void UpdateFWPanelMessage(String message);
        void UpdateRegisteredDevice(List<RegisteredDeviceInfo> list, DeviceInfo deviceinfo);
        void UpdateLinkParameters(DeviceInfo deviceinfo);
        void UpdateSBusControl(DeviceInfo deviceinfo);
        void ShowPopup(String text, Boolean isSuccess, String remark="");
        /// <summary>
        /// Progress reports name the UpgradeStages value they belong to, and FinishStage and
        /// ErrorStage close a stage as a success or a failure.
        /// </summary>
        void NotifyFWProgress(UpgradeStages stage, String text, int progress);
        void OnCheckForNewFWVersion(String Version, Boolean isNewVersionExists, Boolean isSuccess, String FailureMsg);
        /// <summary>
        /// Receives the app version status from Obdafen.Shared, while OnCheckForNewFWVersion gets
        /// the version, whether it is newer, a success flag and a failure message.
        /// </summary>
        void OnCheckForNewAppVersion(ClientVersionStatus obj);
        void FinishStage(UpgradeStages stage);
        void ErrorStage(UpgradeStages stage);
        void NotifyAppProgress(int progress);
        void SetUpdateMode(Boolean isOn);
        void CloseApp();
        void ClosePopups();
        /// <summary>
        /// Paired success and fail callbacks report config update, burn, unregister and
        /// restore-defaults results; only onBurnSuccess carries a remark.
        /// </summary>
        void onConfigUpdateSuccess();
        void onConfigUpdateFail();
        void onBurnSuccess(String remark);
        void onBurnFail();
        void onUnregisterSuccess();
        void onUnregisterFail();
        void onRestoreDefaultsSuccess();
        void onRestoreDefaultsFail();
        void onRegionMismatch();
        void OnUpdateClientType(String clientType);
        void OnUpdateCardType(String cardType);
    }
}
