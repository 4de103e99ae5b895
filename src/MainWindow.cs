/*
 * Shows a fixed-size GTK window with three notebook pages (firmware upgrade, link configuration,
 * fail-safe) and serves as the IPlatformUI between the user and the rest of the program. User
 * actions leave through public events such as BurnFirmware, ParametersChanged and
 * UnregisterSingleReceiver. Results come back through public methods, and most of them queue their
 * widget work on the GTK main loop with Application.Invoke. The flags isConnected,
 * secondTabEnabled and thirdTabEnabled are set by UpdateComponents and read by OnTabClick and the
 * SwitchPage handler, so they decide which pages can be reached. Build must run before anything
 * else, because every widget field is created there.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Tallarix;
using Gdk;
using Gtk;
using Shared;
using Action = System.Action;
using Application = Gtk.Application;
using Trace = System.Diagnostics.Trace;
using Version = System.Version;
using Utils = Tallarix.Utils;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// The native notebook tabs are hidden, and a single image over an event box acts as the tab strip.
/// OnTabClick turns the click's x coordinate into a page index and image.
/// </summary>
public class MainWindow : Gtk.Window, IPlatformUI
{
	/// <summary>
	/// Point size given to FontCreator.GetHeaderFont for the three tab-strip labels.
	/// </summary>
	private const int TabLabelSize = 9;

	/// <summary>
	/// Order matches the notebook page indexes 0, 1 and 2, because SetActiveTabTextColor indexes
	/// this array by page number.
	/// </summary>
	public Label[] TabLabels;
	private FirmwareChooser FwChooser;
	/// <summary>
	/// Set to true only when UpdateComponents accepts a device. While it is false, OnTabClick
	/// ignores clicks and the SwitchPage handler forces page 0.
	/// </summary>
	private bool isConnected;
	private bool secondTabEnabled;
	private bool thirdTabEnabled;

	private Fixed MainContentFixed;
	private Notebook notebook1;
	private Fixed FWTabFixed;
	private InfoPanelControl InfoPanel1;
	private Gtk.Image NoConnectionImage;
	private FWUpgradePanel FWUpgradePanel;
	private FWProgressPanel FWProgressPanel;
	private Label FirmwareUpdateLabel;
	private Fixed LinkConfigTabFixed;
	private InfoPanelControl InfoPanel2;
	private LinkParametersControl LinkParametersControl;
	private RegisteredReceiversControl RegisteredReceiversControl;
	private Label LinkConfigurationLabel;
	private Fixed FailSafeTabFixed;
	private InfoPanelControl InfoPanel3;
	private SbusControl SBusControl;
	private Label FailSafeLabel;
	private EventBox TabChangeEventbox;
	private Gtk.Image TabChangeImage;
	private Popup PopupNotification;
	private Label TabFirmwareUpgradeLabel;
	private Label TabLinkConfigLabel;
	private Label TabFailSafeLabel;
	private ApprovalPopup ReceiversApprovalPopup;
	private VersionAlertPopup VersionAlertPopup;

	/// <summary>
	/// Read by OnDeleteEvent. SetUpdateMode and the firmware upgrade click set it to false, and
	/// SetUpdateMode(false) or a cancelled file choice sets it back to true.
	/// </summary>
	public bool IsFormClosingEnabled = true;

	public MainWindow() : base(Gtk.WindowType.Toplevel)
	{
		// Build must come first: it creates every field used below and ends with Show(), so
		// GdkWindow exists for the DPI read on the next line.
		Build();
		// Set before the header fonts for the tab labels are requested from FontCreator further
		// down.
		FontCreator.CurrentDPI = GdkWindow.Screen.Resolution;
		
		InfoPanel1.InitializeUI();
		InfoPanel2.InitializeUI();
		InfoPanel3.InitializeUI();
		FWUpgradePanel.InitializeUI();
		FWProgressPanel.InitializeUI();
		LinkParametersControl.InitializeUI();
		RegisteredReceiversControl.InitializeUI();
		SBusControl.InitializeUI();
		PopupNotification.InitializeUI();
		ReceiversApprovalPopup.InitializeUI();
        VersionAlertPopup.InitializeUI();

		// Hides the popups, applies the theme colours, hooks the SwitchPage guard and sets the
		// first title.
		ApplyBrandingSettings();

		SetPosition(WindowPosition.CenterAlways);
		notebook1.Page = 0;


		// Build placed the event box at (8, 4); on Windows it moves up to y = 2.
		MainContentFixed.Move(TabChangeEventbox, 8, Utils.IsItWindows() ? 2 : 4);

		// At start the first page is the active one, so its label is white. SetActiveTabTextColor
		// later keeps exactly one label white and the rest black.
		TabFirmwareUpgradeLabel.ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255)); // white

		TabLabels = new [] {TabFirmwareUpgradeLabel, TabLinkConfigLabel, TabFailSafeLabel};

		// Labels over tab image
		MainContentFixed.Move(TabFirmwareUpgradeLabel, 20, Utils.IsItWindows() ? 14 : 16);
		MainContentFixed.Move(TabLinkConfigLabel, 162, Utils.IsItWindows() ? 14 : 16);
		MainContentFixed.Move(TabFailSafeLabel, 307, Utils.IsItWindows() ? 14 : 16);

		foreach (var label in TabLabels)
		{
			label.ModifyFont(FontCreator.GetHeaderFont(TabLabelSize));
		}

		// The chooser's FileChosen event continues the local-mode upgrade started in
		// OnFWUpgradePanelUpgradeButtonClick.
		FwChooser = new FirmwareChooser(this);
		FwChooser.FileChosen += FWUpgradeFileChosen;
	}

	/// <summary>
	/// For example, SetUpdateMode(true) shows the progress panel, makes the configuration controls
	/// insensitive and blocks closing. SetUpdateMode(false) reverses all three.
	/// </summary>
	public void SetUpdateMode(bool isOn)
	{
		ProgressControlVisibility(isOn);

		IsFormClosingEnabled = !isOn;
	}

	/// <summary>
	/// Outgoing requests. Each is raised only after a null check, so an event with no subscribers
	/// is silently skipped.
	/// </summary>
	public event Action<DeviceInfo> ParametersChanged;
	public event Action<DeviceInfo> CheckForNewFirmare;
    public event Action<DeviceInfo> SBusParametersChanged;
    public event Action<string> BurnFirmware;
    public event Action<int> UnregisterSingleReceiver;
    public event Action UpdateApplication;
    public event Action RestoreConfig;
    public event Action UnregisterAllReceivers;

    public string ClientType { get; set; }

    /// <summary>
    /// RetVal is always set to true, so GTK never destroys the window by itself. Closing happens
    /// only through Application.Quit when closing is enabled. Otherwise a modal dialog explains why
    /// the window stays open.
    /// </summary>
    protected void OnDeleteEvent(object sender, DeleteEventArgs a)
	{
		if (IsFormClosingEnabled)
		{
                Gtk.Application.Quit();
		}
		else
		{
			OkDialog dialog = new OkDialog(this);
			dialog.SetMessage("Application can't be closed during firmware upgrade");
			dialog.Run();
		}
		a.RetVal = true;
	}
    /// <summary>
    /// closes the app, always
    /// </summary>
    public void CloseApp()
    {
        Gtk.Application.Quit();
    }
    protected void OnTabChangeEventboxButtonPressEvent(object o, ButtonPressEventArgs args)
	{
		int x, y;
		ModifierType mask;
		// The pointer position is taken relative to the toplevel window, so the x thresholds in
		// OnTabClick are window coordinates, not event-box coordinates.
		GdkWindow.GetPointer(out x, out y, out mask);
		OnTabClick(x);
	}

	/// <summary>
	/// Does nothing unless a device is connected and the second tab is on. In three-tab mode, x
	/// &lt;= 141 gives page 0, 142..282 gives page 1 and 283..381 gives page 2. In two-tab mode, x
	/// &lt;= 141 gives page 0 and 142..283 gives page 1; for x of 284..381 the image stays null, so
	/// SelectTab changes nothing. For example, x = 283 selects page 1 with two tabs but page 2 with
	/// three.
	/// </summary>
	public void OnTabClick(int x)
	{
		if (isConnected && secondTabEnabled)
		{
			// Returns when neither of the two tab features is enabled by the branding.
			if (!BrandingResourceResolver.CheckFeature("ControlConfig") && 
				!BrandingResourceResolver.CheckFeature("LinkParameters")) return;
			Pixbuf tabImageResource = null;
			int tabIndex = 0;

			// Anything beyond x = 381 lies past the drawn tab strip and is ignored in both modes.
			if (x > 381) return; // Right of tabImage

			if (thirdTabEnabled)
			{
				if (x <= 141)
				{
					tabImageResource = Utils.ResolveImage("3_tab_1_active");
					tabIndex = 0;
				}
				else if (x > 141 && x < 283)
				{
					tabImageResource = Utils.ResolveImage("3_tab_2_active");
					tabIndex = 1;
				}
				else if (x >= 283 && x <= 381)
				{
					tabImageResource = Utils.ResolveImage("3_tab_3_active");
					tabIndex = 2;
				}
			}
			else
			{
				if (x <= 141)
				{
					tabImageResource = Utils.ResolveImage("2_tab_1_active");
					tabIndex = 0;
				}
				else if (x > 141 && x <= 283)
				{
					tabImageResource = Utils.ResolveImage("2_tab_2_active");
					tabIndex = 1;
				}
			}

			// A null image means no tab matched, and SelectTab returns without changing the page.
			SelectTab(tabImageResource, tabIndex);
		}
	}
	
	/// <summary>
	/// Runs on the GTK main loop, so other threads may call it. Showing the popup raises its Shown
	/// event, which disables the notebook until the popup is hidden.
	/// </summary>
	public void ShowPopup(string text, bool isSuccess, string remarkText = "")
	{
		Application.Invoke(delegate
			{
				PopupNotification.Text = text;
				PopupNotification.RemarkText = remarkText;
				
				// Move popup aligned to center
				MainContentFixed.Move(PopupNotification, remarkText == string.Empty ? 135 : 60, 110);

				Pixbuf pixbuf = Utils.ResolveImage("UAVok");
				if (!isSuccess)
				{
					pixbuf = Utils.ResolveImage("UAV-not-good");
				}
				PopupNotification.ResultImage = pixbuf;
				
				PopupNotification.Visible = true;
			});
	}
	
	/// <summary>
	/// A null device means disconnected: the window returns to page 0, rebuilds the title without a
	/// card type, and clears all tab flags. The tabs are then recomputed from scratch, so an
	/// unsuitable device never keeps tabs left over from the previous one.
	/// </summary>
	public void UpdateComponents(DeviceInfo device, bool uiUpdatingInProgress = false)
	{
		Application.Invoke(delegate
			{
				var isDeviceReal = device != null;

				//  Deafult selected image and first tab
				if (!isDeviceReal)
				{	
					notebook1.Page = 0;

					BuildTitle();

					// Select first tab label color
					SetActiveTabTextColor(notebook1.Page);

					// Hide labels over non-selectable second\third tabs
					TabLinkConfigLabel.Visible =
						TabFailSafeLabel.Visible =
							isConnected =
								secondTabEnabled =
									thirdTabEnabled = false;

					FWProgressPanel.Visible = false;
				}

				// Starts from the one-tab image and is replaced as the device qualifies for more
				// tabs. It is assigned to TabChangeImage only at the end.
				Pixbuf pixbuf = Utils.ResolveImage("1_tab_1_active");

				// First tab
				NoConnectionImage.Visible = !isDeviceReal;
				InfoPanel1.Initialize(device, uiUpdatingInProgress);
				FWUpgradePanel.Initialize(device, uiUpdatingInProgress);
				FWProgressPanel.Initialize();
				
				// Second tab; a unit that does not qualify keeps no tab of the previous one.
				TabLinkConfigLabel.Visible = TabFailSafeLabel.Visible = secondTabEnabled = thirdTabEnabled = false;
				// The second tab needs a real TX-side device, the LinkParameters feature, and
				// InBootMode explicitly false. A null InBootMode (unknown) does not qualify.
				if (isDeviceReal && 
				    device.BoardSide == SIDE.TX &&
				    BrandingResourceResolver.CheckFeature("LinkParameters") &&
					device.InBootMode != null &&
					device.InBootMode == false)
				{
					notebook1.Page = 0;
					SetActiveTabTextColor(notebook1.Page);

					//Select 1 tab\Enable tabs
					isConnected = secondTabEnabled = true;

					TabLinkConfigLabel.Visible = true;
					pixbuf = Utils.ResolveImage("2_tab_1_active");

					InfoPanel2.Initialize(device, false);
					InfoPanel3.Initialize(device, false);


					RegisteredReceiversControl.Initialize();
					LinkParametersControl.Initialize(device);
					
					// Third tab
					if (device.AmnVersion.Major >= 2 && BrandingResourceResolver.CheckFeature("ControlConfig"))
					{
						thirdTabEnabled = true;
						TabFailSafeLabel.Visible = true;
						SBusControl.Initialize(device);
						
						pixbuf = Utils.ResolveImage("3_tab_1_active");
					}
				}

				TabChangeImage.Pixbuf = pixbuf;
			});
  	}
	
	/// <summary>
	/// The on* result handlers below only choose a message, a success flag and an optional remark
	/// for ShowPopup.
	/// </summary>
	public void onConfigUpdateSuccess()
	{
		ShowPopup("Update Succeeded!", true, "");
	}

	public void onConfigUpdateFail()
	{
		ShowPopup("Update Failed!", false, "");
	}

	/// <summary>
	/// A non-empty remark also moves the popup to its left-hand position in ShowPopup.
	/// </summary>
	public void onBurnSuccess(string remark)
	{
		ShowPopup("Update Succeeded!", true, remark);
	}

	public void onBurnFail()
	{
		ShowPopup("Update Failed!", false, "");
	}

	public void onUnregisterSuccess()
	{
		ShowPopup ("Unregister succeed!", true, "");
	}

	public void onUnregisterFail()
	{
		ShowPopup("Unregister Failed!", false, "");
	}

	public void onRestoreDefaultsSuccess()
	{
		ShowPopup("Restore Succeeded!", true, "");
	}

	public void onRestoreDefaultsFail()
	{
		ShowPopup("Restore Failed!", false, "");
	}
	
	public void onRegionMismatch ()
    {
        ShowPopup("Incorrect region", false, "");
    }

	/// <summary>
	/// The link, receiver and SBus controls and the upgrade button are disabled exactly while the
	/// progress panel is visible.
	/// </summary>
	public void ProgressControlVisibility(bool visible)
	{
		Gtk.Application.Invoke (delegate {
			FWProgressPanel.Visible = visible;

			LinkParametersControl.Sensitive = RegisteredReceiversControl.Sensitive = 
				SBusControl.Sensitive = FWUpgradePanel.UpgradeButtonEnabled = !visible;
		});
	}

	/// <summary>
	/// Each step is also written to Trace as "stage : value" before the progress panel is updated.
	/// </summary>
	public void NotifyFWProgress(UpgradeStages stage, string text, int value)
	{
		Application.Invoke(delegate
			{
				Trace.WriteLine(stage + " : " + value);

				FWProgressPanel.OnProgress(stage, value);		
			});
	}

	/// <summary>
	/// Forwards application-download progress to the version alert popup, on the GTK main loop.
	/// </summary>
	public void NotifyAppProgress(int value)
	{
		Application.Invoke(delegate
			{
				VersionAlertPopup.OnProgress(value);
			});
	}
	/// <summary>
	/// FinishStage and ErrorStage mark a stage on the progress panel as finished or failed.
	/// </summary>
	public void FinishStage(UpgradeStages stage)
	{
		Application.Invoke(delegate
			{
				FWProgressPanel.EndStage(stage);
			}); 
	}

	public void ErrorStage(UpgradeStages stage)
	{
		Application.Invoke(delegate
			{
				FWProgressPanel.OnFailure(stage);
			}); 
	}

	/// <summary>
	/// UpdateLinkParameters and UpdateSBusControl reload one control from a fresh DeviceInfo
	/// without touching the tab state.
	/// </summary>
	public void UpdateLinkParameters(DeviceInfo device)
	{
		Application.Invoke(delegate
			{
				LinkParametersControl.Initialize(device);
			});
	}

	public void UpdateSBusControl(DeviceInfo device)
	{
		Application.Invoke(delegate
			{
				SBusControl.Initialize(device);
			});
	}

	/// <summary>
	/// The feature is checked before queuing, so nothing is queued when registered receivers are
	/// turned off in the branding.
	/// </summary>
	public void UpdateRegisteredDevice(List<RegisteredDeviceInfo> list, DeviceInfo device)
	{
		if (BrandingResourceResolver.CheckFeature("RegisteredReceivers"))
		{
			Application.Invoke(delegate
			{
				RegisteredReceiversControl.OnRegisteredDevicesChange(list, device);
			});
		}
	}

	/// <summary>
	/// Switches the tab image, notebook page and label colour together. A null image leaves all
	/// three unchanged.
	/// </summary>
	public void SelectTab(Pixbuf tabImageResource, int notebookIndex)
	{
		if (tabImageResource == null) return;

		TabChangeImage.Pixbuf = tabImageResource;
		notebook1.Page = notebookIndex;
		SetActiveTabTextColor(notebookIndex);
	}

	/// <summary>
	/// The index must be 0, 1 or 2, because TabLabels has three entries.
	/// </summary>
	private void SetActiveTabTextColor(int index)
	{
		// Reset all first
		foreach (var label in TabLabels)
		{
			label.ModifyFg(StateType.Normal, new Gdk.Color(0, 0, 0));
		}

		TabLabels[index].ModifyFg(StateType.Normal, new Gdk.Color(255, 255, 255));
	}

	/// <summary>
	/// Passes the selected index but with single set to false, so OkMessage ignores the index and
	/// raises UnregisterAllReceivers.
	/// </summary>
	protected void OnRegisteredReceiversControlButtonClick(object sender, EventArgs e)
	{
        ShowReceiverConfirmMessage("Do you want to unregister all receivers?", false, RegisteredReceiversControl.SelectedReceiverIndex);
	}

	protected void OnLinkParametersControlRestoreAllClick(object sender, EventArgs e)
	{
		if (RestoreConfig != null)
			RestoreConfig();
	}

	protected void OnLinkParametersControlUpgradeClick(object sender, EventArgs e)
	{
		if (ParametersChanged != null)
		{
			ParametersChanged(LinkParametersControl.NewDeviceInfo);
		}
	}

	/// <summary>
	/// Clears the progress panel and blocks closing. In local mode, or when the OnlineMode feature
	/// is off, the button is disabled and a file chooser opens; the result arrives in
	/// FWUpgradeFileChosen. Otherwise BurnFirmware is raised straight away with an empty file name.
	/// </summary>
	protected void OnFWUpgradePanelUpgradeButtonClick(object sender, EventArgs e)
	{
		FWProgressPanel.Reset();
		var fileName = string.Empty;
		IsFormClosingEnabled = false;
		if (OperationMode.Get() == OperationModeEnum.Local || !BrandingResourceResolver.CheckFeature("OnlineMode"))
		{
			FWUpgradePanel.UpgradeButtonEnabled = false;
			FwChooser.CallFirmwareChooser();
			return;
		}

		if (BurnFirmware != null) BurnFirmware(fileName);
	}

	/// <summary>
	/// An empty name from the chooser means no file was picked, so closing and the upgrade button
	/// are restored. A real name starts the burn, and closing stays blocked.
	/// </summary>
	private void FWUpgradeFileChosen(string fileName)
	{
		if (fileName != string.Empty)
		{
			if (BurnFirmware != null) BurnFirmware(fileName);
			return;
		}

		IsFormClosingEnabled = true;
		FWUpgradePanel.UpgradeButtonEnabled = true;
	}

	/// <summary>
	/// The prompt is built from the selected receiver's label, so SelectedReceiverIndex must be a
	/// valid index into DeviceLabels.
	/// </summary>
	protected void OnRegisteredReceiversControlDeleteSingleReceiverClick(object sender, EventArgs e)
	{
		ShowReceiverConfirmMessage("Do you want to unregister receiver \n" +
            RegisteredReceiversControl.DeviceLabels[RegisteredReceiversControl.SelectedReceiverIndex].Text + "?",
            true, RegisteredReceiversControl.SelectedReceiverIndex);
	}

	protected void OnSBusControlUpdateClick(object sender, EventArgs e)
	{
		if (SBusParametersChanged != null)
		{
			SBusParametersChanged(SBusControl.NewDeviceInfo);
		}
	}

	/// <summary>
	/// While the result popup is visible the notebook is disabled; hiding the popup re-enables it.
	/// </summary>
	protected void OnPopupNotificationShown(object sender, EventArgs e)
	{
        notebook1.Sensitive = false;
	}

	protected void OnPopupNotificationHidden(object sender, EventArgs e)
    {
        notebook1.Sensitive = true;
	}

	public void UpdateFWPanelMessage(string message)
	{
		Application.Invoke(delegate
			{
				FWUpgradePanel.StatusLabel = message;
			});
	}

	/// <summary>
	/// Forwards the result on the GTK main loop; the arguments are passed to OnNewVersionResponse
	/// in a different order.
	/// </summary>
	public void OnCheckForNewFWVersion(string version, bool newVersionExists, bool isSuccess, string FailMessage)
	{
		Application.Invoke(delegate { FWUpgradePanel.OnNewVersionResponse(isSuccess, newVersionExists, version, FailMessage); });
	}

	/// <summary>
	/// Current and Unknown show nothing. NewerAvailable shows an optional alert, and Obsolete shows
	/// a forced alert whose Not Now button quits the application.
	/// </summary>
	public void OnCheckForNewAppVersion(Obdafen.Shared.ClientVersionStatus status)
	{
		Application.Invoke(delegate { 
            switch (status)
            {
                case Obdafen.Shared.ClientVersionStatus.Current:
                case Obdafen.Shared.ClientVersionStatus.Unknown:
                    return;
                case Obdafen.Shared.ClientVersionStatus.NewerAvailable:
                    ShowVersionAlertPopup(false);
                    break;
                case Obdafen.Shared.ClientVersionStatus.Obsolete:
                    ShowVersionAlertPopup(true);
                    break;
            }
        });
	}

	protected void OnFWUpgradePanelCheckForNewVersion(DeviceInfo deviceinfo)
	{
        if (CheckForNewFirmare != null) CheckForNewFirmare(deviceinfo);
    }

    protected void OnReceiversApprovalPopupOkClick(object sender, EventArgs e)
    {
        OkMessage(ReceiversApprovalPopup.Single, ReceiversApprovalPopup.ReceiverIndex);
    }

    /// <summary>
    /// Chooses the single or all-receivers event from the flags stored by
    /// ShowReceiverConfirmMessage, then hides the popup, which re-enables the notebook through its
    /// Hidden handler.
    /// </summary>
    private void OkMessage(bool single, int index)
    {
        if (!single)
        {
            if (UnregisterAllReceivers != null) UnregisterAllReceivers();
        }
        else
        {
            if (UnregisterSingleReceiver != null) UnregisterSingleReceiver(index);
        }
        ReceiversApprovalPopup.Visible = false;
    }

    /// <summary>
    /// The notebook stays disabled until Not Now is pressed on a non-forced alert.
    /// </summary>
    private void ShowVersionAlertPopup(bool ForceDownload)
    {
        notebook1.Sensitive = false;
        VersionAlertPopup.ForceDownload = ForceDownload;
        VersionAlertPopup.Visible = true;
    }

    /// <summary>
    /// The index and mode are kept on the popup so the OK handler can read them later. The index
    /// defaults to -1 when no receiver applies.
    /// </summary>
    private void ShowReceiverConfirmMessage(string Message, bool single, int receiverIndex = -1)
    {
        ReceiversApprovalPopup.ReceiverIndex = receiverIndex;
        ReceiversApprovalPopup.Single = single;
        ReceiversApprovalPopup.Text = Message;
        ReceiversApprovalPopup.Visible = true;
    }

    /// <summary>
    /// Keeps the notebook disabled while the application update runs.
    /// </summary>
    protected void OnVersionAlertPopupUpgradeClick(object sender, EventArgs e)
    {
        notebook1.Sensitive = false;
        if (UpdateApplication != null) UpdateApplication();
    }

    /// <summary>
    /// On a forced alert, declining quits the application; otherwise the alert closes and the
    /// notebook becomes usable again.
    /// </summary>
    protected void OnVersionAlertPopupNotNowClick(object sender, EventArgs e)
    {
        if (VersionAlertPopup.ForceDownload)
        {
            Application.Quit();
        }
        else
        {
            notebook1.Sensitive = true;
            VersionAlertPopup.Visible = false;
        }
    }

    /// <summary>
    /// All four controls follow the enabled flag, but the receivers control stays disabled when
    /// DeviceExisting is false.
    /// </summary>
    public void EnableControls(bool enabled)
    {
        Application.Invoke(delegate {
            FWUpgradePanel.UpgradeButtonEnabled = SBusControl.Sensitive = LinkParametersControl.Sensitive = RegisteredReceiversControl.Sensitive = enabled;
            if (enabled && !RegisteredReceiversControl.DeviceExisting)
            {
                RegisteredReceiversControl.Sensitive = false;
            }
        });
    }

    protected void OnReceiversApprovalPopupShown(object sender, EventArgs e)
    {
        notebook1.Sensitive = false;
    }

    protected void OnReceiversApprovalPopupHidden(object sender, EventArgs e)
    {
        notebook1.Sensitive = true;
    }

    public void ClosePopups()
    {
        LinkParametersControl.ClosePopups();
        SBusControl.ClosePopups();
    }

    /// <summary>
    /// Both theme colours are parsed into the same Gdk.Color. The first is applied to the window
    /// before the second overwrites it for the notebook.
    /// </summary>
    private void ApplyBrandingSettings()
	{
		TabChangeImage.Pixbuf = Utils.ResolveImage("1_tab_1_active");

		// Apply style settings
		Gdk.Color widgetColor = new Gdk.Color();
		Gdk.Color.Parse(BrandingResourceResolver.GetThemeProperty("MainBackground"), ref widgetColor);
		this.ModifyBg(StateType.Normal, widgetColor);

		VersionAlertPopup.Visible = ReceiversApprovalPopup.Visible = PopupNotification.Visible = false;
		Gdk.Color.Parse(BrandingResourceResolver.GetThemeProperty("FixedBackground"), ref widgetColor);
		notebook1.ModifyBg(StateType.Normal, widgetColor);

		//Fix bad settings windows problem
		notebook1.SwitchPage += (o, args) =>
		{
			if (!isConnected)
			{
				notebook1.Page = 0;
			}
		};

		BuildTitle();
	}

    /// <summary>
    /// Rebuilds the title with the remembered cardType field, so a card type that arrived earlier
    /// stays in the title.
    /// </summary>
    public void OnUpdateClientType(string clientType)
    {
        ClientType = clientType;

        // The card type may have come first; it is kept so this answer does not drop it.
        Application.Invoke(delegate
        {
            BuildTitle(cardType);
        });
    }

    /// <summary>
    /// Holds the last card type from OnUpdateCardType so that OnUpdateClientType can rebuild the
    /// title with it.
    /// </summary>
    private string cardType = string.Empty;

    public void OnUpdateCardType(string cardType)
    {
        this.cardType = cardType;
        Application.Invoke(delegate
        {
            BuildTitle(cardType);
        });
    }

    /// <summary>
    /// Collects the active modes, for example Debug and Local give "(Debug,Local)". Local mode uses
    /// the five-value format (Major, Minor, Build, Revision, modes); other modes use the
    /// three-value format (Minor, Build, modes). Non-empty client and card values are appended,
    /// giving for example ", Client: X, Card: Y".
    /// </summary>
    private void BuildTitle(string cardType = "")
    {
        var modes = new List<string>();
        if (OperationMode.IsDebugMode)
        {
            modes.Add("Debug");
        }
        if (OperationMode.IsTraceMode)
        {
            modes.Add("Trace");
        }
        if (OperationMode.IsShadowMode)
        {
            modes.Add("Shadow");
        }

        if (OperationMode.Get() == OperationModeEnum.Local)
        {
            modes.Add("Local");
        }

        string modesText = modes.Count == 0 ? "" : "(" + string.Join(",", modes.ToArray()) + ")";

        Version version = Assembly.GetEntryAssembly().GetName().Version;
        this.Title = OperationMode.Get() == OperationModeEnum.Local ?
            string.Format(BrandingResourceResolver.GetString("MainWindowTitleFormat_5_Components"), version.Major, version.Minor, version.Build, version.Revision, modesText) :
            string.Format(BrandingResourceResolver.GetString("MainWindowTitleFormat_3_Components"), version.Minor, version.Build, modesText);
        
        if (!string.IsNullOrEmpty(ClientType))
        {
            this.Title += string.Format(", Client: {0}", ClientType);
        }

        if (!string.IsNullOrEmpty(cardType))
        {
            this.Title += string.Format(", Card: {0}", cardType);
        }
    }

	/// <summary>
	/// Places every widget at fixed pixel positions. Pages are appended in the order firmware, link
	/// configuration, fail-safe, which fixes the page indexes used by OnTabClick and TabLabels.
	/// Widgets are shown, the ones that start hidden are hidden again, and only then are the
	/// handlers attached.
	/// </summary>
	protected virtual void Build()
	{
		Stetic.Gui.Initialize(this);
		WidthRequest = 566;
		HeightRequest = 470;
		Name = "MainWindow";
		Title = "Tallarix";
		Icon = Pixbuf.LoadFromResource("Tallarix.Branding.icons.icon.ico");
		WindowPosition = WindowPosition.CenterAlways;
		Resizable = false;
		AllowGrow = false;

		MainContentFixed = new Fixed();
		MainContentFixed.WidthRequest = 550;
		MainContentFixed.HeightRequest = 454;
		MainContentFixed.Name = "MainContentFixed";
		MainContentFixed.HasWindow = false;

		notebook1 = new Notebook();
		notebook1.WidthRequest = 552;
		notebook1.HeightRequest = 410;
		notebook1.CanFocus = true;
		notebook1.Name = "notebook1";
		notebook1.CurrentPage = 0;
		// The built-in tabs are hidden; the TabChangeImage inside TabChangeEventbox stands in for
		// them.
		notebook1.ShowTabs = false;

		// Firmware tab
		FWTabFixed = new Fixed();
		FWTabFixed.Name = "FWTabFixed";
		FWTabFixed.HasWindow = false;

		InfoPanel1 = new InfoPanelControl();
		InfoPanel1.Events = EventMask.ButtonPressMask;
		InfoPanel1.Name = "InfoPanel1";
		FWTabFixed.Put(InfoPanel1, 10, 5);

		NoConnectionImage = new Gtk.Image();
		NoConnectionImage.Name = "NoConnectionImage";
		NoConnectionImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.FirmwareUpgrade.no_connection.png");
		FWTabFixed.Put(NoConnectionImage, 170, 190);

		FWUpgradePanel = new FWUpgradePanel();
		FWUpgradePanel.Events = EventMask.ButtonPressMask;
		FWUpgradePanel.Name = "FWUpgradePanel";
		FWUpgradePanel.UpgradeButtonEnabled = true;
		FWTabFixed.Put(FWUpgradePanel, 10, 160);

		FWProgressPanel = new FWProgressPanel();
		FWProgressPanel.Events = EventMask.ButtonPressMask;
		FWProgressPanel.Name = "FWProgressPanel";
		FWTabFixed.Put(FWProgressPanel, 10, 245);

		FirmwareUpdateLabel = new Label();
		FirmwareUpdateLabel.Name = "FirmwareUpdateLabel";
		FirmwareUpdateLabel.LabelProp = "Firmware Update";
		notebook1.AppendPage(FWTabFixed, FirmwareUpdateLabel);
		((Notebook.NotebookChild)notebook1[FWTabFixed]).TabFill = false;
		FirmwareUpdateLabel.ShowAll();

		// Link configuration tab
		LinkConfigTabFixed = new Fixed();
		LinkConfigTabFixed.Name = "LinkConfigTabFixed";
		LinkConfigTabFixed.HasWindow = false;

		InfoPanel2 = new InfoPanelControl();
		InfoPanel2.Events = EventMask.ButtonPressMask;
		InfoPanel2.Name = "InfoPanel2";
		LinkConfigTabFixed.Put(InfoPanel2, 10, 5);

		LinkParametersControl = new LinkParametersControl();
		LinkParametersControl.Events = EventMask.ButtonPressMask;
		LinkParametersControl.Name = "LinkParametersControl";
		LinkConfigTabFixed.Put(LinkParametersControl, 10, 160);

		RegisteredReceiversControl = new RegisteredReceiversControl();
		RegisteredReceiversControl.Sensitive = false;
		RegisteredReceiversControl.Events = EventMask.ButtonPressMask;
		RegisteredReceiversControl.Name = "RegisteredReceiversControl";
		LinkConfigTabFixed.Put(RegisteredReceiversControl, 305, 160);

		LinkConfigurationLabel = new Label();
		LinkConfigurationLabel.Name = "LinkConfigurationLabel";
		LinkConfigurationLabel.LabelProp = "Link Configuration";
		notebook1.AppendPage(LinkConfigTabFixed, LinkConfigurationLabel);
		((Notebook.NotebookChild)notebook1[LinkConfigTabFixed]).TabFill = false;
		LinkConfigurationLabel.ShowAll();

		// Fail-safe tab
		FailSafeTabFixed = new Fixed();
		FailSafeTabFixed.Name = "FailSafeTabFixed";
		FailSafeTabFixed.HasWindow = false;

		InfoPanel3 = new InfoPanelControl();
		InfoPanel3.Events = EventMask.ButtonPressMask;
		InfoPanel3.Name = "InfoPanel3";
		FailSafeTabFixed.Put(InfoPanel3, 10, 5);

		SBusControl = new SbusControl();
		SBusControl.Events = EventMask.ButtonPressMask;
		SBusControl.Name = "SBusControl";
		FailSafeTabFixed.Put(SBusControl, 10, 160);

		FailSafeLabel = new Label();
		FailSafeLabel.Name = "label6";
		FailSafeLabel.LabelProp = "Fail-Safe";
		notebook1.AppendPage(FailSafeTabFixed, FailSafeLabel);
		((Notebook.NotebookChild)notebook1[FailSafeTabFixed]).TabFill = false;
		FailSafeLabel.ShowAll();

		MainContentFixed.Put(notebook1, 8, 40);

		TabChangeEventbox = new EventBox();
		TabChangeEventbox.WidthRequest = 550;
		TabChangeEventbox.HeightRequest = 41;
		TabChangeEventbox.Name = "TabChangeEventbox";
		// With no window of its own, the event box still receives the clicks over the tab image
		// without painting a background.
		TabChangeEventbox.VisibleWindow = false;

		TabChangeImage = new Gtk.Image();
		TabChangeImage.Name = "TabChangeImage";
		TabChangeImage.Pixbuf = Pixbuf.LoadFromResource("Tallarix.Branding.images.Tabs.1_tab_1_active.png");
		TabChangeEventbox.Add(TabChangeImage);
		MainContentFixed.Put(TabChangeEventbox, 8, 4);

		PopupNotification = new Popup();
		PopupNotification.Events = EventMask.ButtonPressMask;
		PopupNotification.Name = "PopupNotification";
		MainContentFixed.Put(PopupNotification, 70, 110);

		TabFirmwareUpgradeLabel = new Label();
		TabFirmwareUpgradeLabel.Name = "TabFirmwareUpgradeLabel";
		TabFirmwareUpgradeLabel.LabelProp = "Firmware Upgrade";
		MainContentFixed.Put(TabFirmwareUpgradeLabel, 20, 17);

		TabLinkConfigLabel = new Label();
		TabLinkConfigLabel.Name = "TabLinkConfigLabel";
		TabLinkConfigLabel.Xalign = 0f;
		TabLinkConfigLabel.LabelProp = "Link Configuration";
		MainContentFixed.Put(TabLinkConfigLabel, 162, 14);

		TabFailSafeLabel = new Label();
		TabFailSafeLabel.Name = "TabFailSafeLabel";
		TabFailSafeLabel.LabelProp = "Fail-Safe";
		MainContentFixed.Put(TabFailSafeLabel, 307, 14);

		ReceiversApprovalPopup = new ApprovalPopup();
		ReceiversApprovalPopup.Events = EventMask.ButtonPressMask;
		ReceiversApprovalPopup.Name = "ReceiversApprovalPopup";
		MainContentFixed.Put(ReceiversApprovalPopup, 50, 110);

		VersionAlertPopup = new VersionAlertPopup();
		VersionAlertPopup.Events = EventMask.ButtonPressMask;
		VersionAlertPopup.Name = "VersionAlertPopup";
		MainContentFixed.Put(VersionAlertPopup, 50, 110);

		Add(MainContentFixed);
		// ShowAll makes every widget visible, so the widgets that must start hidden are hidden
		// again right after it.
		if (Child != null)
		{
			Child.ShowAll();
		}
		DefaultWidth = 586;
		DefaultHeight = 498;

		NoConnectionImage.Hide();
		FWUpgradePanel.Hide();
		FWProgressPanel.Hide();
		PopupNotification.Hide();
		TabLinkConfigLabel.Hide();
		TabFailSafeLabel.Hide();
		ReceiversApprovalPopup.Hide();
		VersionAlertPopup.Hide();
		Show();

		// Handlers are attached last, after every widget they refer to exists.
		DeleteEvent += OnDeleteEvent;
		FWUpgradePanel.CheckForNewVersion += OnFWUpgradePanelCheckForNewVersion;
		FWUpgradePanel.UpgradeButtonClick += OnFWUpgradePanelUpgradeButtonClick;
		LinkParametersControl.RestoreAllClick += OnLinkParametersControlRestoreAllClick;
		LinkParametersControl.UpgradeClick += OnLinkParametersControlUpgradeClick;
		RegisteredReceiversControl.ButtonClick += OnRegisteredReceiversControlButtonClick;
		RegisteredReceiversControl.DeleteSingleReceiverClick += OnRegisteredReceiversControlDeleteSingleReceiverClick;
		SBusControl.UpdateClick += OnSBusControlUpdateClick;
		TabChangeEventbox.ButtonPressEvent += OnTabChangeEventboxButtonPressEvent;
		PopupNotification.Shown += OnPopupNotificationShown;
		PopupNotification.Hidden += OnPopupNotificationHidden;
		ReceiversApprovalPopup.OkClick += OnReceiversApprovalPopupOkClick;
		ReceiversApprovalPopup.Shown += OnReceiversApprovalPopupShown;
		ReceiversApprovalPopup.Hidden += OnReceiversApprovalPopupHidden;
		VersionAlertPopup.UpgradeClick += OnVersionAlertPopupUpgradeClick;
		VersionAlertPopup.NotNowClick += OnVersionAlertPopupNotNowClick;
	}
}
