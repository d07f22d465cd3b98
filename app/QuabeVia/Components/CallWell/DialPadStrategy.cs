/*
 * Works out what toggling a dial pad on an audio device should do and returns a
 * ConnectionRegistrationResult carrying the dial pad action, the connections to hold or release,
 * and the devices in use. Each toggle method first checks whether the same pad is already open on
 * that device, which closes it. Otherwise it either keeps an ongoing call or takes the device's
 * active connections out of the connection store and sorts each into the hold or release list
 * through SetupHoldOrReleaseResult. The device's usability is checked after that choice, and an
 * unusable device can turn an open into a close with an error notification.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Group.Connection;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Wpf.CallWellDialPad;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Wpf.Components.CallWell;
using DynamicGroupIntercomDialPadMode = C9CallTypes.Intercom.Wpf.CallWellDialPad.DynamicGroupIntercomDialPadMode;
using DynamicGroupIntercomDialPadActionResult = C9CallTypes.Intercom.Wpf.CallWellDialPad.DynamicGroupIntercomDialPadActionResult;

namespace QuabeVia.Components.CallWell
{
	internal class DialPadStrategy : IDialPadStrategy
	{
		/// <summary>
		/// Source of every connection and of the used-device map; RemoveActiveConnections takes the
		/// connections off the store, so callers get them back only through the result lists.
		/// </summary>
		private readonly IConnectionStore _connectionStore;
		private readonly ISpeedDialExtensionManagerFactory _sdeFactory;
		private readonly IAudioDeviceManager _audioDeviceManager;

		public DialPadStrategy(IConnectionStore connectionStore, ISpeedDialExtensionManagerFactory sdeFactory,
			IAudioDeviceManager audioDeviceManager)
		{
			_connectionStore = connectionStore;
			_sdeFactory = sdeFactory;
			_audioDeviceManager = audioDeviceManager;
		}

		/// <summary>
		/// The dial tone pad: a second toggle on the device where it is open closes it; an active
		/// cloud dial tone call on the device opens it in tone mode and keeps the call; otherwise the
		/// device is cleared and the pad opens for a new call on the given extension.
		/// </summary>
		public IConnectionResult OnToggleDialPad(DrameNix.Common.CallWell.ITraderDialPadService dialPadService,
			ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension, string preferredLineAppearance, bool cdtAutoHold)
		{
			// One result object collects hold and release entries from every removed connection
			// before the dial pad action is attached at the end.
			var returnObj = new ConnectionRegistrationResult();
			var actionRes = new DialToneDialPadActionResult { TargetDevice = device };

			// Closing needs both a dial tone pad item and the same open position; the same pad
			// open on another device falls through and opens here.
			if (dialPadService.DialPadItem is DrameNix.Common.CallWell.ICallWellDialToneDialPadItem && dialPadService.OpenPosition == device)
			{
				actionRes.ActionMode = DialPadActionMode.Close;
				returnObj.DialPadResult = actionRes;
				return returnObj;
			}

			// Only an active cloud dial tone call on this exact device counts; when one exists,
			// nothing is removed from the device and the pad opens in tone mode without an
			// extension.
			var cdtCall = _connectionStore.GetAllConnections().OfType<CloudDialToneConnection>()
				.FirstOrDefault(c => c.Device == device && c.IsActive);
			if (cdtCall != null)
			{
				actionRes.IsToneMode = true;
			}
			else
			{
				// Without such a call the device is cleared, so a new call can start on it.
				foreach (var ac in _connectionStore.RemoveActiveConnections(device))
				{
					SetupHoldOrReleaseResult(device, ac, returnObj, cdtAutoHold);
				}

				actionRes.Extension = extension;
				actionRes.PreferredLineAppearance = preferredLineAppearance;
			}

			actionRes.ActionMode = DialPadActionMode.Open;

			// This check runs whether or not connections were removed above, so the result can
			// close the pad while still listing connections to hold or release.
			if (!_audioDeviceManager.IsDeviceUsable(device))
			{
				_audioDeviceManager.UpdateNotificationsDeviceFailed(device);
				actionRes.ActionMode = DialPadActionMode.Close;
				actionRes.NotificationActionResult = new NotificationActionResult(DrameNix.Common.Components.Notifications.NotificationLevel.Error,
					"Device is not usable");
			}

			// ContainsKey keeps Add from throwing when a device key is already in the result, so
			// an existing entry is kept.
			foreach (var dev in _connectionStore.GetAllUsedDevices())
			{
				if (!returnObj.DeviceInUse.ContainsKey(dev.Key))
				{
					returnObj.DeviceInUse.Add(dev.Key, dev.Value);
				}
			}

			returnObj.DialPadResult = actionRes;
			return returnObj;
		}

		public ConnectionRegistrationResult OnToggleDynamicGroupIntercomDialPad(DrameNix.Common.CallWell.ITraderDialPadService dialPadService,
			ToggleIntercomDialPadFrom toggleFrom, AudioDeviceTarget device, IEnumerable<string> users, bool cdtAutoHold)
		{
			//handle dynamicgroup connection
			var returnObj = new ConnectionRegistrationResult();
			// Only a dynamic group intercom pad item counts as open here; a dial tone pad open on
			// the same device does not trigger a close.
			var isDynamicIntercomDialPadOpen = dialPadService.DialPadItem is CallWellDynamicGroupIntercomDialPadItem;
			var isDynamicIntercomDialPadIsOpenAndOnTheSameDevice = dialPadService.OpenPosition == device && isDynamicIntercomDialPadOpen;

			var actionRes = new DynamicGroupIntercomDialPadActionResult { TargetDevice = device };

			// A second toggle on the same device closes the pad, but a toggle from call history never
			// closes it and always reopens the dialer.
			if (isDynamicIntercomDialPadIsOpenAndOnTheSameDevice && toggleFrom != ToggleIntercomDialPadFrom.CallHistory)
			{
				actionRes.ActionMode = DynamicGroupIntercomDialPadMode.Close;
				returnObj.DialPadResult = actionRes;
				return returnObj;
			}

				if (toggleFrom == ToggleIntercomDialPadFrom.CallHistory)
			{
				// The call history path always clears the device, so every active connection there is
				// moved to the hold or release lists before the dialer opens.
				var activeConnections = _connectionStore.RemoveActiveConnections(device);
				foreach (var ac in activeConnections)
				{
					SetupHoldOrReleaseResult(device, ac, returnObj, cdtAutoHold);
				}

				actionRes.CallHistoryUsers = users;
				actionRes.ActionMode = DynamicGroupIntercomDialPadMode.NewCall;
			}
			else
			{
				// Matches an active dynamic-mode intercom on this device whose view model reports
				// the DynamicGroup type; the cast is safe because the is-check comes first in the
				// same && chain.
				var idc =
					_connectionStore.GetAllConnections().OfType<IntercomConnection>()
						.FirstOrDefault(
							c =>
								c.ConnectionType == CallType.Intercom && c.Device == device && c.IsActive &&
								c.InvokeMode == IntercomMode.Dynamic && c.Underlying is IIntercomViewModel &&
								((IIntercomViewModel)c.Underlying).IntercomType == IntercomType.DynamicGroup);

				// An ongoing dynamic group call is reused as the active connection and the device
				// is left as it is.
				if (idc != null)
				{
					actionRes.ActionMode = DynamicGroupIntercomDialPadMode.OngoingCall;
					actionRes.ActiveConnection = idc;
				}
				else
				{
					var activeConnections = _connectionStore.RemoveActiveConnections(device);
					foreach (var ac in activeConnections)
					{
						SetupHoldOrReleaseResult(device, ac, returnObj, cdtAutoHold);
					}

					actionRes.ActionMode = DynamicGroupIntercomDialPadMode.NewCall;
				}
			}

			// The failed-device notification is raised in every mode, but only a new call is
			// turned into a close below; an ongoing call keeps its mode on an unusable device.
			var isValidTargetDevice = _audioDeviceManager.IsDeviceUsable(actionRes.TargetDevice);
			if (!isValidTargetDevice)
			{
				_audioDeviceManager.UpdateNotificationsDeviceFailed(actionRes.TargetDevice);
			}

			if (actionRes.ActionMode == DynamicGroupIntercomDialPadMode.NewCall && !isValidTargetDevice)
			{
				actionRes.ActionMode = DynamicGroupIntercomDialPadMode.Close;
				actionRes.NotificationActionResult = new NotificationActionResult(DrameNix.Common.Components.Notifications.NotificationLevel.Error,
					"Device is not usable");
			}


			// Same merge as in the dial tone toggle: existing keys are kept and no duplicate Add
			// is attempted.
			foreach (var dev in _connectionStore.GetAllUsedDevices())
			{
				if (!returnObj.DeviceInUse.ContainsKey(dev.Key))
				{
					returnObj.DeviceInUse.Add(dev.Key, dev.Value);
				}
			}

			returnObj.DialPadResult = actionRes;
			return returnObj;
		}

		/// <summary>
		/// Chooses the fate of one connection removed from the device, adding it to result.ToHold
		/// or result.ToRelease; box-on connections are also re-registered on the incoming call
		/// device first.
		/// </summary>
		private void SetupHoldOrReleaseResult(AudioDeviceTarget targetDevice, IConnection activeConnection, ConnectionRegistrationResult result, bool cdtAutoHold)
		{
			var cdt = activeConnection as CloudDialToneConnection;

			if (cdt != null)
			{
				// A cloud dial tone call already in Hold or ExclusiveHold mode always goes to the
				// hold list; any other mode is held only when its appearance model allows hold and
				// auto hold is on.
				if (cdt.InvokeMode != CloudDialToneInvokeMode.ExclusiveHold &&
				    cdt.InvokeMode != CloudDialToneInvokeMode.Hold)
				{
					var extnApp = cdt.Underlying as ICdtExtensionAppearanceModel;
					// Example: mode other than Hold, CanHold true, cdtAutoHold false: the
					// condition inside is false, the negation is true, so the call is released.
					if (!(extnApp != null && extnApp.CanHold && cdtAutoHold))
					{
						result.ToRelease.Add(activeConnection);
						return;
					}
				}

				// The held entry is a new connection built by the store for the target device in
				// CallTypeAutoHold mode, not the removed object itself.
				result.ToHold.Add(_connectionStore.CreateFrom(cdt, targetDevice, CloudDialToneInvokeMode.CallTypeAutoHold));
				return;
			}

			// A boxed-on dial tone connection is recreated on the incoming call device in CallOver
			// mode before the original is released.
			var boxedOnCdt = activeConnection as CloudDialToneBoxOnConnection;
			if (boxedOnCdt != null)
			{
				//active=make bookmark to dt
				_connectionStore.CreateCloudDialToneBoxOnConnection(_audioDeviceManager.IncomingCallDevice, boxedOnCdt.Underlying,
					CloudDialToneBoxedOnInvokeMode.CallOver);
				result.ToRelease.Add(activeConnection);
				return;
			}

			// For a group, each boxed-on dial tone child is recreated the same way, and then the
			// whole group is released.
			var gc = activeConnection as GroupConnection;
			if (gc != null)
			{
				foreach (var cdtGroup in gc.Children.OfType<CloudDialToneBoxOnConnection>())
				{
					//active=make bookmark to dt
					_connectionStore.CreateCloudDialToneBoxOnConnection(_audioDeviceManager.IncomingCallDevice, cdtGroup.Underlying,
						CloudDialToneBoxedOnInvokeMode.CallOver);
				}

				result.ToRelease.Add(activeConnection);
				return;
			}

			// Every other connection type is released.
			result.ToRelease.Add(activeConnection);
		}
	}
}
