/*
 * Coordinates one attached device, a web service client and a platform UI. The constructor
 * connects UI requests (link and SBus settings, firmware burn, restore defaults, unregistering
 * receivers) to handler methods, sends device and web progress back to the UI, and then starts
 * reading the device. Each handler acts only while _state is Connected. It disables the controls
 * and runs the device calls on a background task, where any nonzero return code becomes an
 * exception. It then rereads the device, raises a private success or failure event and logs to the
 * server. The shared _api.UpdateInProgress flag is held for the length of each task and cleared in
 * finally; UpdateUi checks it before starting a read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared;
using Obdafen;
using System.Diagnostics;
using Tallarix.LogServer;
using System.IO;
using Obdafen.Shared;
namespace Shared
{
    public class Controller
    {


        #region Constructor
        /// <summary>
        /// Creates its own DeviceAPI and WebApi. Each private result event gets exactly one UI
        /// handler here, so raising one of those events calls only that UI method.
        /// </summary>
        public Controller(IPlatformSpecific platformSpec, IPlatformUI ui)
        {
            _platformSpecificFunctions = platformSpec;
            _ui = ui;
            _api = new DeviceAPI();
            _webApi = new WebApi(platformSpec);
            this.ConfigUpdateSuccess += _ui.onConfigUpdateSuccess;
            this.ConfigUpdateFail += _ui.onConfigUpdateFail;
            this.BurnSuccess += _ui.onBurnSuccess;
            this.BurnFail += _ui.onBurnFail;
            this.UnregisterSuccess += _ui.onUnregisterSuccess;
            this.UnregisterFail += _ui.onUnregisterFail;
            this.RestoreDefaultsSuccess += _ui.onRestoreDefaultsSuccess;
            this.RestoreDefaultsFail += _ui.onRestoreDefaultsFail;
            this.RegionMismatch += _ui.onRegionMismatch;
            // Version checks, app download, client type and card type updates are connected only
            // in Online mode; in other modes those WebApi events get no UI handler from here.
            // CloseAppEvent is subscribed before CheckClientVersion is called.
            if (_platformSpecificFunctions.GetOperationMode() == OperationModeEnum.Online)
            {
                _webApi.CloseAppEvent += _ui.CloseApp;
                _webApi.CheckClientVersion();
                _webApi.CheckClientType();
                _webApi.CheckForNewAppVersionEvent += _ui.OnCheckForNewAppVersion;
                _ui.UpdateApplication += _webApi.DownloadApplication;
                _webApi.NotifyAppProgress += _ui.NotifyAppProgress;
                _webApi.UpdateClientType += _ui.OnUpdateClientType;
                _webApi.UpdateCardType += _ui.OnUpdateCardType;
            }
            // UI requests are routed to the handler methods below, and each handler starts its own
            // background task.
            _ui.UnregisterAllReceivers += UnregisterAllReceivers;
            _ui.UnregisterSingleReceiver += UnregisterSingleReceiver;
            _ui.ParametersChanged += OnUpdateParameters;
            _ui.RestoreConfig += RestoreConfig;
            _api.NotifyProgress += _ui.NotifyFWProgress;
            _api.UpdateUIEvent += UpdateUi;
            _ui.BurnFirmware += OnBurnFirmware;
            _ui.SBusParametersChanged += UpdateSBusParameters;
            _api.RegisteredReceiversChanged += _ui.UpdateRegisteredDevice;
            _webApi.NotifyProgress += _ui.NotifyFWProgress;
            _webApi.CheckForNewFwVersionEvent += _ui.OnCheckForNewFWVersion;
            _ui.CheckForNewFirmare += _webApi.CheckForNewFwVersion;
            // ServerLogged lets DeviceAPI send logs through the web client without holding a
            // reference to it.
            _api.ServerLogged += ApiOnServerLogged;
            // Reading starts only after every handler is attached, so an UpdateUIEvent raised by
            // the reader always reaches UpdateUi.
            _api.StartReadingDevice();
            
            // Shows the disconnected view (components cleared with null) until the device reader
            // reports a connection.
            UpdateUi(false);
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Called with the connection status by the constructor, by DeviceAPI.UpdateUIEvent and by
        /// the handlers' finally blocks. On connect it rereads the device on a background task. On
        /// disconnect it clears the UI synchronously.
        /// </summary>
        private void UpdateUi(bool deviceConnected)
        {
            // State is set before the in-progress check. A connect event that arrives during
            // another operation still marks the app Connected, even though no read is started.
            _state = deviceConnected ? AppStates.Connected : AppStates.Offline;

            if (deviceConnected)
            {
                // A busy device causes the read to be skipped, not queued. For example, if a
                // connect event arrives during a burn, no read starts. The burn's finally block
                // clears the flag and then calls UpdateUi itself, and that later call does the
                // read.
                if (_api.UpdateInProgress)
                {
                    return;
                }
                // The flag is set on the calling thread before the task starts. A second connect
                // event that comes in before the task runs is therefore turned away by the check
                // above.
                _api.UpdateInProgress = true;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The first pass passes true while the device is still being read, so it
                        // must not show what the previous unit left there. The second pass, after
                        // UpdateDevice, passes false with the fresh data.
                        _api.DeviceInfo.Clear();
                        _ui.UpdateComponents(_api.DeviceInfo, true);
                        _ui.UpdateRegisteredDevice(_api.RegisteredReceiversList, _api.DeviceInfo);

                        _api.UpdateDevice();
                        _webApi.LogToServer("Connected to device", LogType.LogTypeInfo, _api.DeviceInfo);
                        _ui.UpdateComponents(_api.DeviceInfo, false);
                        _ui.UpdateRegisteredDevice(_api.RegisteredReceiversList, _api.DeviceInfo);
                        // Uses the serial number that UpdateDevice just read. The result reaches
                        // the UI only through UpdateCardType, which is subscribed only in Online
                        // mode.
                        _webApi.CheckCardType(_api.DeviceInfo.SerialNumber);
                    }
                    catch (Exception ex)
                    {
                        // A failed read is only traced. No failure event is raised, and finally
                        // still releases the flag.
                        Trace.WriteLine(ex.Message);
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                    }
                });

            }
            else
            {
                // Disconnect clears the flag at once, even if a background operation is still
                // running; that operation clears it again in its own finally.
                _api.UpdateInProgress = false;
                _ui.UpdateComponents(null, false);
            }
        }

        /// <summary>
        /// Applies the link settings in a fixed order: bandwidth, fixed frequency if supported,
        /// quality boost if supported, sub-region, then Restart to apply them. The first nonzero
        /// return stops the rest, and settings already sent to the device stay as they are.
        /// </summary>
        public void OnUpdateParameters(DeviceInfo device)
        {
            //Device should be connected
            if (_state == AppStates.Connected)
            {


                _ui.EnableControls(false);
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        _api.UpdateInProgress = true;

                        if (_api.SetBandwidth(device.Bandwidth) != 0)
                        {
                            throw new Exception("Failed to set frequency");
                        }

                        if (device.SupportFixedFrequencies)
                        {
                            // "Auto" maps to UInt32.MaxValue. Any other string is parsed and
                            // multiplied by 1000, so "2400" becomes 2400000. A non-numeric string
                            // makes uint.Parse throw, which the catch below reports as
                            // ConfigUpdateFail.
                            if (_api.SetFixedFrequency(device.FixedFrequency != "Auto" ? uint.Parse(device.FixedFrequency) * 1000 : UInt32.MaxValue) !=       0)
                            {
                                throw new Exception("Failed to set frequency");
                            }
                        }


                        if (device.SupportQualityBoost)
                        {
                            if (_api.SetFineAntenna(device.QualityBoost) != 0)
                            {
                                throw new Exception("Failed to set QualityBoost");
                            }
                        }

                        if (_api.SetSubRegion(device.SubRegion) != 0)
                        {
                            throw new Exception("Failed to set subregion");
                        }
                        // Restart applies the stored settings. Rereading afterwards means
                        // UpdateLinkParameters shows the values the device reports, not the values
                        // that were requested.
                        if (_api.Restart() != 0)
                        {
                            throw new Exception("Failed to apply settings");
                        }
                        _api.UpdateDevice();
                        _ui.UpdateLinkParameters(_api.DeviceInfo);
                        // Result events are raised inside the background task, not on the thread
                        // that called the handler.
                        if (ConfigUpdateSuccess != null)
                        {
                            ConfigUpdateSuccess();
                        }
                        Trace.WriteLine("Configuration Succeeded");
                        _webApi.LogToServer("Configuration Succeeded", LogType.LogTypeInfo, _api.DeviceInfo);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        if (ConfigUpdateFail != null)
                        {
                            ConfigUpdateFail();
                        }
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        _ui.EnableControls(true);
                        // Goes offline only if the device disappeared during the operation. If it
                        // is still present, the UI keeps what the try block refreshed, or stays
                        // unrefreshed after a failure.
                        if (!_api.DeviceIsPresent())
                        {
                            UpdateUi(false);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Burns firmware in four stages shown in the UI: Download, Burn, Reset and End. In Online
        /// mode the image is downloaded. Otherwise it is read from fileName.
        /// </summary>
        public void OnBurnFirmware(string fileName)
        {
            //Device must be connected
            if (_state == AppStates.Connected)
            {
                // Update mode is switched on before the task starts and switched off at the very
                // end of finally, after the UI refresh.
                _ui.SetUpdateMode(true);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _api.UpdateInProgress = true;
                        byte[] firmware;
                        if (_platformSpecificFunctions.GetOperationMode() == OperationModeEnum.Online)
                        {
                            _ui.UpdateFWPanelMessage("Downloading...");
                            // In Online mode the downloaded file name replaces the fileName
                            // argument, so the argument is used only offline.
                            firmware = _webApi.DownloadFirmware(_api.DeviceInfo.Clone());

                            fileName = _webApi.FirmwareFileName;
                            // Blocks this background task until WebApi signals DownloadWaiting,
                            // before the firmware result is checked.
                            _webApi.DownloadWaiting.WaitOne();
                        }
                        else
                        {
                            firmware = Utils.LoadFimware(fileName);
                        }
                        // A null image from either source marks Download as failed and ends in
                        // BurnFail through the catch block.
                        if (firmware == null)
                        {
                            _ui.ErrorStage(UpgradeStages.Download);
                            _ui.UpdateFWPanelMessage("Loading firmware Failed!");
                            throw new Exception("Failed to load firmware");
                        }
                        _ui.FinishStage(UpgradeStages.Download);
                        _ui.UpdateFWPanelMessage("Installing new firmware...");
                        // The upgrade type comes from GetUpgradeType. Path.GetFileName strips the
                        // directory, so "C:\fw\rx.bin" is passed as "rx.bin".
                        if (_api.BurnFW(firmware, GetUpgradeType(), Path.GetFileName(fileName)) != 0)
                        {
                            _ui.ErrorStage(UpgradeStages.Burn);
                            _ui.UpdateFWPanelMessage("Install Failed! Please reboot and try again.");
                            _webApi.LogToServer("Failed burning", LogType.LogTypeError, _api.DeviceInfo);
                            throw new Exception("Failed burn firmware");
                        }
                        _ui.FinishStage(UpgradeStages.Burn);
                        _ui.UpdateFWPanelMessage("Restarting...");
                        if (_api.RestartAfterBurn() != 0)
                        {
                            _ui.ErrorStage(UpgradeStages.Reset);
                            _webApi.LogToServer("Restart Failed!", LogType.LogTypeError, _api.DeviceInfo);
                            throw new Exception("Restart Failed!");
                        }
                        _ui.FinishStage(UpgradeStages.Reset);
                        // Waits one second between the Reset and End stage markers.
                        Thread.Sleep(1000);
                        _ui.FinishStage(UpgradeStages.End);
                        if (BurnSuccess != null)
                        {
                            // The note names the other unit: a TX board is told to upgrade the
                            // Ground Unit, and any other side is told to upgrade the Air Unit.
                            BurnSuccess(_api.DeviceInfo.BoardSide == SIDE.TX ? "Note: For best system performance, please make sure\n to upgrade the FW version on the Ground Unit as well" : "Note: For best system performance, please make sure\n to upgrade the FW version on the Air Unit as well");
                        }
                        Trace.WriteLine("Firmware upgrade succeded");
                        _webApi.LogToServer("Upgrade succeeded", LogType.LogTypeInfo, _api.DeviceInfo);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        // The exception is routed by its exact message text. Any step that throws
                        // "Region mismatch" raises RegionMismatch instead of BurnFail, so
                        // rewording that message changes which event fires.
                        if (ex.Message == "Region mismatch")
                        {
                            if (RegionMismatch != null)
                            {
                                RegionMismatch();
                            }
                        }
                        else if (BurnFail != null)
                        {
                            BurnFail();
                        }
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        // Unlike the other handlers, this one always refreshes. The flag is
                        // cleared first, so when the device is present UpdateUi(true) passes its
                        // busy check and rereads the device after the new firmware.
                        UpdateUi(_api.DeviceIsPresent());
                        _ui.SetUpdateMode(false);
                    }
                });
            }
        }

        /// <summary>
        /// Picks the first branding feature that is set: CheckRegion gives Production,
        /// CheckProductId gives Protected, WithoutCheck gives WithoutCheck, and none of them gives
        /// Protected. For example, with both CheckRegion and WithoutCheck set the result is
        /// Production.
        /// </summary>
        private static FirmwareUpgradeType GetUpgradeType()
        {
            FirmwareUpgradeType upgradeType;

            if (BrandingResourceResolver.CheckFeature("CheckRegion"))
            {
                upgradeType = FirmwareUpgradeType.Production;
            }
            else if (BrandingResourceResolver.CheckFeature("CheckProductId"))
            {
                upgradeType = FirmwareUpgradeType.Protected;
            }
            else if (BrandingResourceResolver.CheckFeature("WithoutCheck"))
            {
                upgradeType = FirmwareUpgradeType.WithoutCheck;
            }
            else
            {
                upgradeType = FirmwareUpgradeType.Protected;

            }
            // Debug mode overrides any branding result with WithoutCheck.
            if (OperationMode.IsDebugMode == true)
            {
                upgradeType = FirmwareUpgradeType.WithoutCheck;
            }
            return upgradeType;
        }


        /// <summary>
        /// Restores defaults, restarts to apply them, then refreshes both the components and the
        /// registered list, because defaults can change more than the link parameters.
        /// </summary>
        public void RestoreConfig()
        {
            //Device must be connected
            if (_state == AppStates.Connected)
            {
                _ui.EnableControls(false);
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        _api.UpdateInProgress = true;
                        if (_api.RestoreDefaultConfiguration() != 0)
                        {
                            throw new Exception("Failed to restore default config");

                        }

                        if (_api.Restart() != 0)
                        {
                            throw new Exception("Failed to apply settings");
                        }
                        _api.UpdateDevice();
                        _ui.UpdateComponents(_api.DeviceInfo, false);
                        _ui.UpdateRegisteredDevice(_api.RegisteredReceiversList, _api.DeviceInfo);
                        if (RestoreDefaultsSuccess != null)
                        {
                            RestoreDefaultsSuccess();
                        }
                        // A successful restore writes two entries to the server log.
                        _webApi.LogToServer("Restore storage succeeded", LogType.LogTypeInfo, _api.DeviceInfo);
                        _webApi.LogToServer("Configuration Succeeded", LogType.LogTypeInfo, _api.DeviceInfo);
                        Trace.WriteLine("Restore storage succeeded");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        if (RestoreDefaultsFail != null)
                        {
                            RestoreDefaultsFail();
                        }
                        // Unlike the configuration handler, a failed restore is also logged to the
                        // server as an error.
                        _webApi.LogToServer("Update failed", LogType.LogTypeError, _api.DeviceInfo);
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        _ui.EnableControls(true);
                        if (!_api.DeviceIsPresent())
                        {
                            UpdateUi(false);
                        }
                    }
                });
            }
        }


        /// <summary>
        /// Unregisters every receiver. On success it rereads the device so that only the registered
        /// list is redrawn.
        /// </summary>
        public void UnregisterAllReceivers()
        {
            //Device must be connected
            if (_state == AppStates.Connected)
            {

                _ui.EnableControls(false);
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        _api.UpdateInProgress = true;
                        if (_api.UnregisterAllDevices() != 0)
                        {
                            throw new Exception("Failed to unregister all receivers");
                        }
                        _api.UpdateDevice();
                        _ui.UpdateRegisteredDevice(_api.RegisteredReceiversList, _api.DeviceInfo);
                        if (UnregisterSuccess != null)
                        {
                            UnregisterSuccess();
                        }
                        _webApi.LogToServer("Unregistered devices", LogType.LogTypeInfo, _api.DeviceInfo);
                        Trace.WriteLine("Unregistered devices");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        if (UnregisterFail != null)
                        {
                            UnregisterFail();
                        }
                        _webApi.LogToServer("Unregisted device failed", LogType.LogTypeError, _api.DeviceInfo);
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        _ui.EnableControls(true);
                        if (!_api.DeviceIsPresent())
                        {
                            UpdateUi(false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// registeredReceiverIndex indexes _api.DeviceInfo.RegisteredDevices as it was last read.
        /// An index out of range throws inside the try and is reported as UnregisterFail. Success
        /// raises the same event and log text as unregister-all.
        /// </summary>
        public void UnregisterSingleReceiver(int registeredReceiverIndex)
        {
            //Device must be connected
            if (_state == AppStates.Connected)
            {


                _ui.EnableControls(false);
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        _api.UpdateInProgress = true;
                        // The MAC ID is looked up when the task runs, not when the request
                        // arrives, so it comes from the list as it stands at that moment.
                        if (_api.UnregisterSingleDevice(_api.DeviceInfo.RegisteredDevices[registeredReceiverIndex].MacId) != 0)
                        {
                            throw new Exception("Failed to unregister single receiver");
                        }
                        _api.UpdateDevice();
                        _ui.UpdateRegisteredDevice(_api.RegisteredReceiversList, _api.DeviceInfo);
                        if (UnregisterSuccess != null)
                        {
                            UnregisterSuccess();
                        }
                        _webApi.LogToServer("Unregistered devices", LogType.LogTypeInfo, _api.DeviceInfo);
                        Trace.WriteLine("Unregistered single device");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        if (UnregisterFail != null)
                        {
                            UnregisterFail();
                        }
                        _webApi.LogToServer("Unregisted device failed", LogType.LogTypeError, _api.DeviceInfo);
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        _ui.EnableControls(true);
                        if (!_api.DeviceIsPresent())
                        {
                            UpdateUi(false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Sends the SBus parameters taken from the whole device object, then the SBus rate, then
        /// Restart. The first nonzero return stops the sequence. Only the SBus control is
        /// refreshed, and the generic configuration events are reused.
        /// </summary>
        public void UpdateSBusParameters(DeviceInfo device)
        {
            //Device should be connected
            if (_state == AppStates.Connected)
            {


                _ui.EnableControls(false);
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        _api.UpdateInProgress = true;

                        if (_api.SetSbusParameters(device) != 0)
                        {
                            throw new Exception("Failed to set SBus parameters");
                        }
                        if (_api.SetSBusRate(device.SBUSRate) != 0)
                        {
                            throw new Exception("Failed to set SBus Rate");
                        }
                        if (_api.Restart() != 0)
                        {
                            throw new Exception("Failed to apply settings");
                        }
                        _api.UpdateDevice();
                        _ui.UpdateSBusControl(_api.DeviceInfo);
                        if (ConfigUpdateSuccess != null)
                        {
                            ConfigUpdateSuccess();
                        }
                        _webApi.LogToServer("Configuration Succeeded", LogType.LogTypeInfo, _api.DeviceInfo);
                        Trace.WriteLine("Configuration Succeeded");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        if (ConfigUpdateFail != null)
                        {
                            ConfigUpdateFail();
                        }
                        _webApi.LogToServer("Update Failed", LogType.LogTypeError, _api.DeviceInfo);
                    }
                    finally
                    {
                        _api.UpdateInProgress = false;
                        _ui.EnableControls(true);
                        if (!_api.DeviceIsPresent())
                        {
                            UpdateUi(false);
                        }
                    }
                });
            }
        }


        /// <summary>
        /// Forwards a DeviceAPI log request, including its Sync flag, to WebApi. Success is set
        /// only after LogToServer returns. If it throws, the exception goes back to where DeviceAPI
        /// raised the event, and Success stays unset.
        /// </summary>
        private void ApiOnServerLogged(object sender, LogToServerEventArgs e)
        {
            _webApi.LogToServer(e.Data, e.LogType, e.DeviceInfo, e.Sync);
            e.Success = true;
        }

        #endregion

        #region Events
        /// <summary>
        /// Result events are raised from background tasks. Within this class they are subscribed
        /// only in the constructor, and BurnSuccess carries the follow-up note text.
        /// </summary>
        private event Action ConfigUpdateSuccess;
        private event Action ConfigUpdateFail;
        private event Action<string> BurnSuccess;
        private event Action BurnFail;
        private event Action UnregisterSuccess;
        private event Action UnregisterFail;
        private event Action RestoreDefaultsSuccess;
        private event Action RestoreDefaultsFail;
        private event Action RegionMismatch;
        #endregion

        #region Members
        /// <summary>
        /// Shared by every background task; its UpdateInProgress flag is the only coordination
        /// between them.
        /// </summary>
        private readonly DeviceAPI _api;
        private readonly IPlatformUI _ui;
        private readonly IPlatformSpecific _platformSpecificFunctions;
        private readonly WebApi _webApi;

        /// <summary>
        /// Becomes Connected only through UpdateUi(true). Every public handler returns without
        /// doing anything unless it is Connected.
        /// </summary>
        private AppStates _state = AppStates.Offline;
        #endregion
    }
}
