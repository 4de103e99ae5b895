/*
 * Provides a GTK panel for editing a device's radio link settings: channel bandwidth, fixed
 * frequency and link mode (sub-region). Initialize loads a DeviceInfo, keeps it as the baseline
 * and edits a clone, NewDeviceInfo, as the user changes controls. Every change handler funnels
 * into ConfigurationDataChanged, which copies widget state into NewDeviceInfo and enables Update
 * only when some field differs from the baseline. The _ignoreSettingSelectedIndex flag is raised
 * around programmatic widget updates so that filling combos or reverting a radio choice is not
 * mistaken for user input. Applying or restoring settings is left to subscribers of UpgradeClick
 * and RestoreAllClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Gdk;
using GLib;
using Gtk;
using Shared;
using Action = System.Action;
using Application = Gtk.Application;
using Exception = System.Exception;
using Object = GLib.Object;
using Region = Shared.Region;
using Task = System.Threading.Tasks.Task;

namespace Tallarix
{
	[ToolboxItem (true)]
	public class LinkParametersControl : Bin
	{
		/// <summary>
		/// Working copy that collects the user's edits; it is compared against _deviceInfo and read
		/// by whoever handles UpgradeClick.
		/// </summary>
		public DeviceInfo NewDeviceInfo;
		/// <summary>
		/// Baseline device state as loaded; null until Initialize succeeds, which makes the change
		/// handlers return early.
		/// </summary>
		private DeviceInfo _deviceInfo;
		/// <summary>
		/// When true, change handlers skip their work so programmatic selection changes do not
		/// count as edits.
		/// </summary>
		private bool _ignoreSettingSelectedIndex;
		private Fixed LinkParametersFixed;
		private global::Gtk.Image LinkParametersBackgroundImage;
		private global::Gtk.Label LinkParametersHeaderLabel;
		private global::Gtk.ComboBox FrequencyCombobox;
		private global::Gtk.ComboBox LinkModeCombobox;
		private global::Gtk.EventBox RestoreDefaultsButton;
		private global::Gtk.Image RestoreDefaultsImage;
		private global::Gtk.Label RestoreDefaultsLabel;
		private global::Gtk.EventBox UpgradeParametersButton;
		private global::Gtk.Image UpgradeParametersImage;
		private global::Gtk.Label UpgradeParametersLabel;
		private TooltipWidget BandwidthTooltip;
		private TooltipWidget FrequencyTooltip;
		private TooltipWidget LinkmodeTooltip;
		private global::Gtk.Label ChannelBandwidthLabel;
		private global::Gtk.RadioButton M20RadioButton;
		private global::Gtk.RadioButton M40RadioButton;
		private global::Gtk.Label ConfigurationSettingsLabel;
		private global::Gtk.Label FrequencySettingsLabel;
		/// <summary>
		/// Per region, the link-mode labels shown in LinkModeCombobox and the SubRegion each label
		/// stands for; regions without an entry get no link-mode items.
		/// </summary>
		private readonly Dictionary<Region, Dictionary<string, SubRegion>> _subRegionsMap = new Dictionary<Region, Dictionary<string, SubRegion>> ();
		private readonly Dictionary<Bandwidth, string> _bandwidthMap = new Dictionary<Bandwidth, string>();

		/// <summary>
		/// Build must run first because it creates the tooltip widgets used at the end of the
		/// constructor.
		/// </summary>
		public LinkParametersControl ()
		{
			Build ();
			_subRegionsMap [Region.EURO] = new Dictionary<string, SubRegion>();
			_subRegionsMap [Region.EURO] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.EURO] ["Air To Ground"] = SubRegion.SRD;
			_subRegionsMap [Region.JAPAN] = new Dictionary<string, SubRegion> ();
			_subRegionsMap [Region.JAPAN] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.JAPAN] ["Outdoor"] = SubRegion.OUTDOOR;
			_subRegionsMap [Region.CANADA] = new Dictionary<string, SubRegion> ();
			_subRegionsMap [Region.CANADA] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.CANADA] ["Outdoor"] = SubRegion.OUTDOOR;
			_subRegionsMap [Region.CHINA] = new Dictionary<string, SubRegion> ();
			_subRegionsMap [Region.CHINA] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.CHINA] ["Outdoor"] = SubRegion.OUTDOOR;
			_subRegionsMap [Region.KOREA] = new Dictionary<string, SubRegion> ();
			_subRegionsMap [Region.KOREA] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.KOREA] ["Outdoor"] = SubRegion.OUTDOOR;
			_subRegionsMap [Region.AUSTRALIA] = new Dictionary<string, SubRegion> ();
			_subRegionsMap [Region.AUSTRALIA] ["Indoor"] = SubRegion.INDOOR;
			_subRegionsMap [Region.AUSTRALIA] ["Outdoor"] = SubRegion.OUTDOOR;


			_bandwidthMap [Bandwidth._20M] = "Stability Boost";
			_bandwidthMap [Bandwidth._40M] = "High Quality";

			BandwidthTooltip.SetText ("Channel Bandwidth selection enables control on the number of the available frequencies, 20 MHz double the number of frequencies supporting up to 1080p30");
			FrequencyTooltip.SetText ("Choose between Specific Frequency or 'Auto' mode");
			LinkmodeTooltip.SetText ("Set your unit operational mode according to its use");
		}

		/// <summary>
		/// Styling and platform-specific label placement, called separately from construction; the
		/// button labels sit at y 202 on Windows and 204 elsewhere.
		/// </summary>
		public void InitializeUI()
		{
			LinkParametersHeaderLabel.ModifyFont (FontCreator.GetHeaderFont(10));
			RestoreDefaultsLabel.ModifyFg (StateType.Normal, new Color (255, 255, 255));
			LinkParametersFixed.Move (RestoreDefaultsLabel, 40, Utils.IsItWindows () ? 202 : 204);

			UpgradeParametersLabel.ModifyFg (StateType.Normal, new Color (255, 255, 255));
			LinkParametersFixed.Move (UpgradeParametersLabel, 199, Utils.IsItWindows () ? 202 : 204);

			UpgradeParametersLabel.ModifyFont (FontCreator.GetBoldFont());
			RestoreDefaultsLabel.ModifyFont (FontCreator.GetBoldFont());
			FrequencySettingsLabel.ModifyFont (FontCreator.GetBoldFont());
			ChannelBandwidthLabel.ModifyFont (FontCreator.GetBoldFont());
			ConfigurationSettingsLabel.ModifyFont (FontCreator.GetBoldFont());

		}

		public event EventHandler RestoreAllClick;
		/// <summary>
		/// The hover handlers swap the button art between blue (pointer inside) and green (pointer
		/// outside).
		/// </summary>
		protected void OnRestoreDefaultsButtonEnterNotifyEvent(object o, EnterNotifyEventArgs args)
		{
			RestoreDefaultsImage.Pixbuf = Utils.ResolveImage ("restore_button_blue");
		}

		protected void OnRestoreDefaultsButtonLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
		{
			RestoreDefaultsImage.Pixbuf = Utils.ResolveImage ("restore_button_green");
		}
		protected void OnUpgradeParametersButtonEnterNotifyEvent(object o, EnterNotifyEventArgs args)
		{
			UpgradeParametersImage.Pixbuf = Utils.ResolveImage ("update_button_blue");
		}


		public event EventHandler UpgradeClick;
		/// <summary>
		/// Relays the click with this control as sender and the original press args.
		/// </summary>
		protected void OnUpgradeParametersButtonButtonPressEvent(object o, ButtonPressEventArgs args)
		{
			if (UpgradeClick != null)
			{
				UpgradeClick(this, args);
			}
		}

		protected void OnRestoreDefaultsButtonButtonPressEvent(object o, ButtonPressEventArgs args)
		{
			if (RestoreAllClick != null)
			{
				RestoreAllClick(this, args);
			}
		}

		protected void OnUpgradeParametersButtonLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
		{
			UpgradeParametersImage.Pixbuf = Utils.ResolveImage ("update_button_green");
		}

		/// <summary>
		/// The order matters: Reset clears _deviceInfo so that while SetComboBoxes fills the combos
		/// their Changed handlers return early; only then is the baseline stored and cloned. A null
		/// device hides the whole panel. Update starts disabled because nothing differs yet.
		/// </summary>
		public void Initialize(DeviceInfo deviceInfo)
		{
			if (deviceInfo != null)
			{
				Reset();
				SetComboBoxes(deviceInfo);
				_deviceInfo = deviceInfo;
				NewDeviceInfo = deviceInfo.Clone();
				UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = false;
				SetValues(deviceInfo);
				base.Visible = true;


				// Restore defaults is offered only to devices reporting AppProtocol 2 or higher.
				RestoreDefaultsButton.Visible = RestoreDefaultsLabel.Visible = deviceInfo.AppProtocol >= 2;

			}
			else
				base.Visible = false;
			// Button images are reset to green even for a null device, so a stale hover colour
			// does not persist.
			LinkParametersBackgroundImage.Pixbuf = Utils.ResolveImage ("back_link_parameters");
			RestoreDefaultsImage.Pixbuf = Utils.ResolveImage ("restore_button_green");
			UpgradeParametersImage.Pixbuf = Utils.ResolveImage ("update_button_green");

		}

		/// <summary>
		/// Puts the widgets back to first item and unselected under suppression, and drops both
		/// device references.
		/// </summary>
		private void Reset ()
		{
			_deviceInfo = NewDeviceInfo = null;
			_ignoreSettingSelectedIndex = true;
			FrequencyCombobox.Active = 0;
			LinkModeCombobox.Active = 0;
			M40RadioButton.Active = M20RadioButton.Active = false;
			_ignoreSettingSelectedIndex = false;
		}

		/// <summary>
		/// Clears both combos and refills them from the device, with change handling suppressed
		/// throughout.
		/// </summary>
		private void SetComboBoxes(DeviceInfo deviceInfo)
		{
			_ignoreSettingSelectedIndex = true;
			(LinkModeCombobox.Model as Gtk.ListStore)?.Clear();
			(FrequencyCombobox.Model as Gtk.ListStore)?.Clear();
			SetSubRegionItems(deviceInfo);
			SetFixedFrequenciesItems(deviceInfo, true);
			SetBandwidth(deviceInfo);
			_ignoreSettingSelectedIndex = false;
		}

		/// <summary>
		/// Reads _deviceInfo, so it must only be called after Initialize with a non-null device.
		/// The frequency combo stays insensitive when fixed frequencies are unsupported or absent,
		/// whatever isEnabled is.
		/// </summary>
		public void EnableComboBoxes(bool isEnabled)
		{
			bool enabled = _deviceInfo.SupportFixedFrequencies && _deviceInfo.Frequencies != null;
			  LinkModeCombobox.Sensitive = isEnabled;
			FrequencyCombobox.Sensitive = enabled && isEnabled;
			RestoreDefaultsButton.Sensitive = RestoreDefaultsLabel.Sensitive = isEnabled;
		}

		/// <summary>
		/// Fills the frequency combo for TX boards only. Non-industrial regions get an "Auto" entry
		/// first, so the counter starts at 0 and the first frequency lands at index 1; industrial
		/// has no "Auto" and starts at -1 so the first frequency lands at 0. Example:
		/// non-industrial, list 5180, 5200, fixed 5200 gives items Auto, 5180MHz, 5200MHz and
		/// selects index 2.
		/// </summary>
		private void SetFixedFrequenciesItems(DeviceInfo deviceInfo, bool resetIfNeeded)
		{
			if (deviceInfo.BoardSide != SIDE.TX)
				return;
			(FrequencyCombobox.Model as Gtk.ListStore)?.Clear();
			if (deviceInfo.Region != Region.INDUSTRIAL)
				FrequencyCombobox.AppendText("Auto");
			
			// Without usable frequencies only "Auto" (or nothing, for industrial) remains, the
			// combo is locked and index 0 is selected silently.
			if (!deviceInfo.SupportFixedFrequencies || deviceInfo.Frequencies == null)
			{
				FrequencyCombobox.Sensitive = false;
				_ignoreSettingSelectedIndex = true;
				FrequencyCombobox.Active = 0;
				_ignoreSettingSelectedIndex = false;
				return;
			}

			FrequencyCombobox.Sensitive = true;
			bool found = false;
			int index = 0;
			int count = deviceInfo.Region == Region.INDUSTRIAL ? -1 : 0;
			
			// Item text is the frequency plus "MHz"; ConfigurationDataChanged strips that suffix
			// to get back the stored value.
			foreach (string frequency in deviceInfo.Frequencies.GetSortedList(deviceInfo))
			{
				FrequencyCombobox.AppendText(frequency + "MHz");
				count++;
				if (frequency == deviceInfo.FixedFrequency)
				{
					found = true;
					index = count;
				}
			}

			// "Auto" has no frequency entry of its own, so it counts as found and index stays 0,
			// which is the "Auto" item.
			if (deviceInfo.FixedFrequency == "Auto")
				found = true;
			// A stored frequency missing from the list forces "Auto" on non-industrial devices.
			// The work is queued with Application.Invoke, so it runs later on the GTK main loop,
			// after the caller has finished; the dialog is parented to the window four containers
			// up (null if that is not a MainWindow).
			if (!found && resetIfNeeded && deviceInfo.Region != Region.INDUSTRIAL)
			{
				Application.Invoke(delegate
				{
					var dialog = new OkDialog(Parent.Parent.Parent.Parent as MainWindow);
					dialog.SetMessage("Setting frequency mode to Auto");
					dialog.Run();
					// Mutates the passed DeviceInfo itself, then re-clones it so NewDeviceInfo
					// matches, and raises UpgradeClick with null sender and args to push the
					// change to the device.
					deviceInfo.FixedFrequency = "Auto";
					FrequencyCombobox.Active = 0;
					NewDeviceInfo = deviceInfo.Clone();
					if (UpgradeClick != null)
						UpgradeClick(null, null);
				});
			}
			else
				FrequencyCombobox.Active = index;
		}

		/// <summary>
		/// A null BandwidthList disables both radios without selecting either; a bandwidth other
		/// than 20M or 40M leaves both as Reset left them.
		/// </summary>
		private void SetBandwidth(DeviceInfo deviceInfo)
		{
			if (deviceInfo.BandwidthList == null)
			{
				M20RadioButton.Sensitive = M40RadioButton.Sensitive = false;
				return;
			}
			if (deviceInfo.Bandwidth == Bandwidth._20M)
				M20RadioButton.Active = true;
			else if (deviceInfo.Bandwidth == Bandwidth._40M)
				M40RadioButton.Active = true;

			//For Industrial we disable the channel bandwidth option
			M20RadioButton.Sensitive = M40RadioButton.Sensitive = deviceInfo.Region != Region.INDUSTRIAL && deviceInfo.BandwidthList.Length > 1;
		}

		private void SetQualityBoost(DeviceInfo deviceInfo)
		{
			if (!deviceInfo.SupportQualityBoost)
			{
				return;
			}
		}

		/// <summary>
		/// Only the visibility of the link-mode row is decided here. For a TX board, or any region
		/// without a sub-region map, the row is hidden unless the region is one of the six listed;
		/// for other boards with a mapped region the visibility is left unchanged.
		/// </summary>
		private void SetValues(DeviceInfo deviceInfo)
		{
			if (deviceInfo.BoardSide == SIDE.TX || !_subRegionsMap.ContainsKey(deviceInfo.Region))
			{
				if (deviceInfo.Region != Region.JAPAN &&
					deviceInfo.Region != Region.EURO &&
					deviceInfo.Region != Region.CANADA &&
				    deviceInfo.Region != Region.CHINA &&
				    deviceInfo.Region != Region.KOREA && 
				    deviceInfo.Region != Region.AUSTRALIA)
				{
					LinkModeCombobox.Visible = LinkmodeTooltip.Visible = ConfigurationSettingsLabel.Visible = false;
					return;
				}
           
				LinkModeCombobox.Visible = LinkmodeTooltip.Visible = ConfigurationSettingsLabel.Visible = true;
			}
		}

		/// <summary>
		/// Dictionary Keys and Values enumerate in matching order, so position i in both refers to
		/// the same entry. Example: EURO lists Indoor, Air To Ground; a device on SRD selects index
		/// 1. A sub-region not in the map falls back to index 0.
		/// </summary>
		private void SetSubRegionItems(DeviceInfo deviceInfo)
		{
			Dictionary<string, SubRegion> map = null;
            if (_subRegionsMap.ContainsKey(deviceInfo.Region))
				map = _subRegionsMap[deviceInfo.Region];

			if(map != null)
			{
				foreach (string k in map.Keys)
				{
					LinkModeCombobox.AppendText(k);
				}
				int index = 0;
				int i = 0;
				foreach (SubRegion v in map.Values)
				{
					if(v == deviceInfo.SubRegion)
					{
						index = i;
					}
					i++;
				}
				LinkModeCombobox.Active = index;
			}
		}



		/// <summary>
		/// Disables Update first and re-enables it if any tracked field differs, so returning every
		/// control to its original value disables the button again.
		/// </summary>
		public void ConfigurationDataChanged()
		{
			if (_deviceInfo == null || _ignoreSettingSelectedIndex) return;

			UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = false;
			// The radios are read only when there is a real choice; otherwise NewDeviceInfo keeps
			// the cloned bandwidth.
			if (_deviceInfo.BandwidthList != null && _deviceInfo.BandwidthList.Length > 1)
			    NewDeviceInfo.Bandwidth = M20RadioButton.Active ? Bandwidth._20M : Bandwidth._40M;
            if (_deviceInfo.SupportQualityBoost)
			{
				if (NewDeviceInfo.QualityBoost != _deviceInfo.QualityBoost)
				{
					UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = true;
				}
			}
			if (NewDeviceInfo.Bandwidth != _deviceInfo.Bandwidth)
			{
				UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = true;
			}


			if (_deviceInfo.SupportFixedFrequencies)
			{
				// Example: "5200MHz" becomes "5200" and "Auto" stays "Auto"; with no active item
				// the value becomes null.
				NewDeviceInfo.FixedFrequency = FrequencyCombobox.ActiveText?.Replace("MHz", "");
				if (NewDeviceInfo.FixedFrequency != _deviceInfo.FixedFrequency)
				{
					UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = true;
				}
			}

		    // Maps the selected label back to its SubRegion through the region's dictionary; if no
		    // label matches, the cloned value is kept.
		    if (LinkModeCombobox.Visible)
		    {
		        foreach (var mode in _subRegionsMap[NewDeviceInfo.Region])
                {
                    if (LinkModeCombobox.ActiveText == mode.Key)
                    {
                        NewDeviceInfo.SubRegion = mode.Value;
                    }
                }
		        if (NewDeviceInfo.SubRegion != _deviceInfo.SubRegion)
		        {
		            UpgradeParametersLabel.Sensitive = UpgradeParametersButton.Sensitive = true;
		        }
		    }
		}

		protected void OnFrequencyComboboxChanged(object sender, EventArgs e)
		{
		   
			ConfigurationDataChanged();
		}

		/// <summary>
		/// Every user change shows a regulations notice. With fixed frequencies supported, it also
		/// records the change, then resets the frequency to index 0, which fires
		/// OnFrequencyComboboxChanged and records that too, and finally raises UpgradeClick with
		/// null arguments so the change is applied immediately.
		/// </summary>
		public void OnLinkModeComboboxChanged(object sender, EventArgs e)
		{
			if (_deviceInfo == null || _ignoreSettingSelectedIndex) return;

			if (!_deviceInfo.SupportFixedFrequencies)
			{
				var dialog = new OkDialog(Parent.Parent.Parent.Parent as MainWindow);
				dialog.SetMessage("Note ! Radio settings are subject to your regional regulations.");
				dialog.Run();
				ConfigurationDataChanged();
				return;
			}

			var dialog2 = new OkDialog(Parent.Parent.Parent.Parent as MainWindow);
			dialog2.SetMessage("Note ! Radio settings are subject to your regional regulations.\nFixed frequency will be set to 'Auto' and the board will reset");
			dialog2.Run();
			ConfigurationDataChanged();


			FrequencyCombobox.Active = 0;
			if (UpgradeClick != null)
				UpgradeClick(null, null);
		}

		/// <summary>
		/// With only two buttons in the group, activating the other one undoes the user's choice.
		/// </summary>
		private void RevertSelection()
		{
			if (M20RadioButton.Active)
			{
				M40RadioButton.Active = true;
			}
			else
			{
				M20RadioButton.Active = true;
			}
		}

		public void ClosePopups ()
		{
			FrequencyCombobox.Popdown();
			LinkModeCombobox.Popdown();
		}

		/// <summary>
		/// A toggle that arrives while suppression is on is swallowed and also lowers the flag.
		/// </summary>
		private void RadioButtonToggled()
		{
			if (_ignoreSettingSelectedIndex)
			{
				_ignoreSettingSelectedIndex = false;
				return;
			}

			// When fixed frequencies exist, a bandwidth change asks for confirmation; answering No
			// reverts the radios under suppression.
			if (_deviceInfo != null && _deviceInfo.SupportFixedFrequencies)
			{
				var dialog = new YesNoDialog(Parent.Parent.Parent.Parent as MainWindow);
				dialog.SetMessage("Change will effect the fixed frequencies.\nDo you want to change ?");
				int ans = dialog.Run();
				if (ans == (int)ResponseType.No)
				{
					_ignoreSettingSelectedIndex = true;
					RevertSelection();
					_ignoreSettingSelectedIndex = false;
					return;
				}
				ConfigurationDataChanged();
				// The frequency list is rebuilt from a baseline clone carrying the new bandwidth,
				// so GetSortedList can reflect it; resetIfNeeded is false, so no forced "Auto"
				// dialog and no automatic update here.
				var tempDeviceInfo = _deviceInfo.Clone();
				tempDeviceInfo.Bandwidth = NewDeviceInfo.Bandwidth;
				SetFixedFrequenciesItems(tempDeviceInfo, false);
			}
			else
			{
				ConfigurationDataChanged();
			}
		}

		protected void OnM40RadioButtonToggled (object sender, System.EventArgs e)
		{
			RadioButtonToggled();
		}

	    protected void OnM20RadioButtonToggled(object sender, System.EventArgs e)
	    {
	        RadioButtonToggled();
	    }

	    protected void OnQualityBoostCheckBoxToggled(object sender, System.EventArgs e)
	    {
	        if (_ignoreSettingSelectedIndex)
	        {
	            return;
	        }
	        
	    }

		/// <summary>
		/// Adds the widget to the Fixed container and then sets its absolute position through the
		/// child properties.
		/// </summary>
		private void PlaceOnFixed (Widget widget, int x, int y)
		{
			LinkParametersFixed.Add (widget);
			var child = (Fixed.FixedChild)LinkParametersFixed [widget];
			child.X = x;
			child.Y = y;
		}

		private TooltipWidget CreateTooltip (string name)
		{
			var tooltip = new TooltipWidget ();
			// The ButtonPressMask lets the tooltip widget receive clicks.
			tooltip.Events = EventMask.ButtonPressMask;
			tooltip.Name = name;
			return tooltip;
		}

		private static global::Gtk.Label CreateLabel (string name, string text)
		{
			var label = new global::Gtk.Label ();
			label.Name = name;
			label.LabelProp = text;
			return label;
		}

		/// <summary>
		/// Builds the whole widget tree with absolute coordinates on a single Fixed container; the
		/// background image is added without coordinates, so it sits at the container origin.
		/// </summary>
		protected virtual void Build ()
		{
			global::Stetic.Gui.Initialize (this);
			global::Stetic.BinContainer.Attach (this);
			Name = "Tallarix.LinkParametersControl";

			LinkParametersFixed = new Fixed ();
			LinkParametersFixed.Name = "LinkParametersFixed";
			LinkParametersFixed.HasWindow = false;

			LinkParametersBackgroundImage = new global::Gtk.Image ();
			LinkParametersBackgroundImage.Name = "LinkParametersBackgroundImage";
			LinkParametersBackgroundImage.Pixbuf = Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.back_link_parameters.png");
			LinkParametersFixed.Add (LinkParametersBackgroundImage);

			LinkParametersHeaderLabel = CreateLabel ("LinkParametersHeaderLabel", "Link Parameters");
			PlaceOnFixed (LinkParametersHeaderLabel, 20, 12);

			FrequencyCombobox = global::Gtk.ComboBox.NewText ();
			FrequencyCombobox.WidthRequest = 200;
			FrequencyCombobox.HeightRequest = 25;
			FrequencyCombobox.Name = "FrequencyCombobox";
			PlaceOnFixed (FrequencyCombobox, 20, 112);

			LinkModeCombobox = global::Gtk.ComboBox.NewText ();
			LinkModeCombobox.WidthRequest = 200;
			LinkModeCombobox.HeightRequest = 25;
			LinkModeCombobox.Name = "LinkModeCombobox";
			PlaceOnFixed (LinkModeCombobox, 20, 159);

			RestoreDefaultsButton = new global::Gtk.EventBox ();
			RestoreDefaultsButton.WidthRequest = 150;
			RestoreDefaultsButton.HeightRequest = 30;
			RestoreDefaultsButton.Name = "RestoreDefaultsButton";
			RestoreDefaultsButton.VisibleWindow = false;
			RestoreDefaultsImage = new global::Gtk.Image ();
			RestoreDefaultsImage.Name = "RestoreDefaultsImage";
			RestoreDefaultsImage.Pixbuf = Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.restore_button_green.png");
			RestoreDefaultsButton.Add (RestoreDefaultsImage);
			PlaceOnFixed (RestoreDefaultsButton, 15, 195);

			RestoreDefaultsLabel = CreateLabel ("RestoreDefaultsLabel", "Restore defaults");
			PlaceOnFixed (RestoreDefaultsLabel, 40, 202);

			UpgradeParametersButton = new global::Gtk.EventBox ();
			UpgradeParametersButton.WidthRequest = 110;
			UpgradeParametersButton.HeightRequest = 30;
			UpgradeParametersButton.Name = "UpgradeParametersButton";
			UpgradeParametersButton.VisibleWindow = false;
			UpgradeParametersImage = new global::Gtk.Image ();
			UpgradeParametersImage.Name = "UpgradeParametersImage";
			UpgradeParametersImage.Pixbuf = Pixbuf.LoadFromResource ("Tallarix.Branding.images.LinkParameters.update_button_green.png");
			UpgradeParametersButton.Add (UpgradeParametersImage);
			PlaceOnFixed (UpgradeParametersButton, 165, 195);

			UpgradeParametersLabel = CreateLabel ("UpgradeParametersLabel", "Update");
			PlaceOnFixed (UpgradeParametersLabel, 199, 202);

			BandwidthTooltip = CreateTooltip ("BandwidthTooltip");
			PlaceOnFixed (BandwidthTooltip, 230, 50);

			FrequencyTooltip = CreateTooltip ("FrequencyTooltip");
			PlaceOnFixed (FrequencyTooltip, 230, 95);

			LinkmodeTooltip = CreateTooltip ("LinkmodeTooltip");
			PlaceOnFixed (LinkmodeTooltip, 230, 143);

			ChannelBandwidthLabel = CreateLabel ("ChannelBandwidthLabel", "Channel Bandwidth");
			PlaceOnFixed (ChannelBandwidthLabel, 20, 50);

			M20RadioButton = new global::Gtk.RadioButton ("20MHz");
			M20RadioButton.CanFocus = true;
			M20RadioButton.Name = "M20RadioButton";
			M20RadioButton.DrawIndicator = true;
			M20RadioButton.UseUnderline = true;
			// M20 starts a new radio group from an empty list and M40 joins it, so the two buttons
			// are mutually exclusive.
			M20RadioButton.Group = new SList (IntPtr.Zero);
			PlaceOnFixed (M20RadioButton, 20, 70);

			M40RadioButton = new global::Gtk.RadioButton ("40MHz");
			M40RadioButton.CanFocus = true;
			M40RadioButton.Name = "M40RadioButton";
			M40RadioButton.DrawIndicator = true;
			M40RadioButton.UseUnderline = true;
			M40RadioButton.Group = M20RadioButton.Group;
			PlaceOnFixed (M40RadioButton, 119, 70);

			ConfigurationSettingsLabel = CreateLabel ("ConfigurationSettingsLabel", "Configuration Settings");
			PlaceOnFixed (ConfigurationSettingsLabel, 20, 143);

			FrequencySettingsLabel = CreateLabel ("FrequencySettingsLabel", "Frequency Settings");
			PlaceOnFixed (FrequencySettingsLabel, 20, 95);

			Add (LinkParametersFixed);
			// Everything is shown, then the restore label, the update button and the control
			// itself are hidden again; Initialize makes the panel visible once a device is loaded.
			if (Child != null)
			{
				Child.ShowAll ();
			}
			RestoreDefaultsLabel.Hide ();
			UpgradeParametersButton.Hide ();
			Hide ();

			// Handlers are attached last, after all initial widget values are set, so building the
			// tree raises no change handling.
			FrequencyCombobox.Changed += OnFrequencyComboboxChanged;
			LinkModeCombobox.Changed += OnLinkModeComboboxChanged;
			RestoreDefaultsButton.ButtonPressEvent += OnRestoreDefaultsButtonButtonPressEvent;
			RestoreDefaultsButton.EnterNotifyEvent += OnRestoreDefaultsButtonEnterNotifyEvent;
			RestoreDefaultsButton.LeaveNotifyEvent += OnRestoreDefaultsButtonLeaveNotifyEvent;
			UpgradeParametersButton.EnterNotifyEvent += OnUpgradeParametersButtonEnterNotifyEvent;
			UpgradeParametersButton.LeaveNotifyEvent += OnUpgradeParametersButtonLeaveNotifyEvent;
			UpgradeParametersButton.ButtonPressEvent += OnUpgradeParametersButtonButtonPressEvent;
			// In a two-button group, toggling either button also toggles M20, so this one
			// subscription sees every bandwidth change.
			M20RadioButton.Toggled += OnM20RadioButtonToggled;
		}

    }
}
