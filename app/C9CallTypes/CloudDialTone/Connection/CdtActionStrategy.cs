/*
 * Works out what one Cloud Dial Tone button action does to the calls held in the shared connection
 * store, and returns a CdtActionResult listing what to connect, hold, release or keep in an SFU
 * conference. Execute first finds the matching connection and may switch to its leg 1 parent. It
 * then picks a target audio device and branches on the request's invoke mode and the existing
 * connection's state. In most branches it removes connections from the store and re-creates them
 * through CreateFrom with a new invoke mode. Finally it moves any leg 1 call on another device to
 * hold and copies in the devices in use. The store is mutated as the result is built, so the order
 * of Remove and Create calls matters.
 */
#region

using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using CallType = MineTra.Contracts.CallType;

#endregion

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Returns CdtActionResult objects and never raises errors itself; a missing audio device is
    /// reported through Outcome instead.
    /// </summary>
    public class CdtActionStrategy : ConnectionStrategyBase<CdtActionRequest, CdtActionResult>
    {
        private readonly IConnectionStore _connectionStore;
		private readonly IAudioDeviceManager _audioDeviceManager;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;

		/// <summary>
		/// The audio device manager goes to the base class and is also kept here for target-device
		/// lookups and IncomingCallDevice.
		/// </summary>
		public CdtActionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager,
			IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
			_audioDeviceManager = audioDeviceManager;
			_userPreferenceCacheService = userPreferenceCacheService;
		}

		public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneActionStrategy;

		public override CdtActionResult Execute(CdtActionRequest actionRequest)
		{
			var result = new CdtActionResult();
			// Read once per call and passed to every SetupHoldOrReleaseResult call below.
			var autoHoldEnabled = _userPreferenceCacheService.Pbx.AutoHold;
			// Always make an attempt to get the leg 1 CDT call
			var existingConnection = _connectionStore.Match<CloudDialToneConnection>(actionRequest.Source.C9RefNum);

			// When the matched connection is a child of a CDT parent, the parent (leg 1) is used
			// instead. ReferTransfer keeps the child because that branch detaches it from the
			// parent, and a parent with a pending ConfTransferRequest is left alone.
			if (existingConnection?.Parent is CloudDialToneConnection parent
				&& actionRequest.InvokeMode != CloudDialToneInvokeMode.ReferTransfer
				&& parent.ConfTransferRequest == null)
			{
				existingConnection = parent;
			}

			// An explicit target device from the request wins unless the handset is temporarily
			// disabled; otherwise the audio manager chooses a device for CloudDialTone.
			var targetDevice = actionRequest.TargetDevice.HasValue && !_audioDeviceManager.TempDisableHandset
				? actionRequest.TargetDevice.Value
				: _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone);

			// The store has not been changed yet, so returning early here leaves all connections
			// as they were.
			if (targetDevice == AudioDeviceTarget.Unknown)
			{
				result.Outcome = ConnectionResultOutcome.MissingAudioDevice;
				return result;
			}

			// With no existing connection, only Pickup and ReferTransferOff create one; any other
			// mode falls through and still reports Success with nothing to connect.
			if (existingConnection is null)
			{
				// Create new connection.
				if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Pickup ||
					actionRequest.InvokeMode == CloudDialToneInvokeMode.ReferTransferOff)
				{
					var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

					foreach (var activeConnection in activeConnections)
					{
						SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHoldEnabled);
					}

					result.KeepMute = true;
					result.ToConnect =
						_connectionStore.CreateCloudDialToneConnection(targetDevice, actionRequest.Source, CloudDialToneInvokeMode.Connected);
				}
			}
			else
			{
				// Update the existing connection.
				_connectionStore.RemoveConnection(existingConnection);

				// Connections whose Underlying is a CdtExtensionAppearanceRequest are only removed
				// from the store; no hold, release or connect entries are added for them.
				if (!(existingConnection.Underlying is CdtExtensionAppearanceRequest))
				{
					if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Pickup)
					{
						if (existingConnection.IsActive)
						{
							var firstLeg = _connectionStore.GetCloudDialToneLeg1();
							// A joined or supervised pickup that is already active is reconnected
							// as Connected. First only the CDT-type active connections on the
							// target device are cleared.
							if (existingConnection.InvokeMode is CloudDialToneInvokeMode.JoinedPickup or CloudDialToneInvokeMode.SupervisedPickup)
							{
								var activeConnections =
									_connectionStore.RemoveActiveConnections(targetDevice, CallType.CloudDialTone);
								foreach (var activeConnection in activeConnections)
								{
									SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHoldEnabled);
								}

								result.ToConnect =
									_connectionStore.CreateFrom(
										existingConnection,
										targetDevice, CloudDialToneInvokeMode.Connected);
							}
							else if (firstLeg != null && firstLeg.Device == existingConnection.Device)
							{
								// pickup the same call back 
								result.ToRelease.Add(existingConnection);
								_connectionStore.RemoveConnection(firstLeg);
								result.ToHold
									.Add(_connectionStore.CreateFrom(firstLeg, firstLeg.Device, CloudDialToneInvokeMode.Informal));
							}
							else
							{
								result.ToRelease.Add(existingConnection);
							}
						}
						else
						{
							// handle held connection
							var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

							foreach (var activeConnection in activeConnections)
							{
								SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHoldEnabled);
							}

							result.KeepMute = true;
							result.ToConnect = _connectionStore.CreateFrom(
								existingConnection,
								targetDevice, CloudDialToneInvokeMode.Connected);
						}

						result.RefreshCallWell = true;
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.ReferTransfer)
					{
						var parentConnection = existingConnection.Parent as CloudDialToneConnection;

						if (parentConnection != null)
						{
							// The leg is detached before Children is inspected, so the counts
							// below exclude it. For example, a parent with two children that loses
							// one has one left and takes the else branch.
							parentConnection.Remove(existingConnection);
							result.ToRelease.Add(existingConnection);

							if (parentConnection.IsSfu)
							{
								// The conference id is reported either way. If legs remain, the
								// parent and each remaining CDT child are listed to stay in the
								// SFU; otherwise only the parent's SFU info is cleared.
								result.ConferenceId = parentConnection.ConferenceId;
								// If there are no other member in this conference means the participant is the last leg in the
								// conference call, so we only need to remove conference Id and encryption key while releasing parent leg
								if (!parentConnection.Children.Any())
								{
									parentConnection.ClearSfuInfo();
								}
								else
								{
									result.ConnectionsToRemainInSfu.Add(parentConnection);
									foreach (var connection in parentConnection.Children.OfType<CloudDialToneConnection>())
									{
										result.ConnectionsToRemainInSfu.Add(connection);
									}
								}
							}

							// The parent is rebuilt from its own device and invoke mode; the
							// returned connection is not added to the result.
							_connectionStore.RemoveConnection(parentConnection);

							_connectionStore.CreateFrom(parentConnection, parentConnection.Device,
								parentConnection.InvokeMode);
						}
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.ReferTransferOff &&
							 targetDevice != existingConnection.Device)
					{
						var connecting = _connectionStore.GetCloudDialToneLeg1();

						// && binds tighter than ||, so this is true when there is no leg 1 or when
						// leg 1 sits on a different device from the existing connection.
						if (connecting != null &&
							existingConnection.Device != connecting.Device ||
							connecting == null)
						{
							var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

							foreach (var activeConnection in activeConnections)
							{
								SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHoldEnabled);
							}

							var newConnection = _connectionStore.CreateFrom(
								existingConnection,
								targetDevice, CloudDialToneInvokeMode.Connected);
							// IsSwitching is set only when the existing call was itself in
							// ReferTransferOff mode.
							if (existingConnection.InvokeMode == CloudDialToneInvokeMode.ReferTransferOff)
							{
								newConnection.IsSwitching = true;
							}

							result.ToConnect = newConnection;
						}
						else
						{
							result.ToRelease.Add(existingConnection);
						}
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.ReferTransferOff)
					{
						var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

						foreach (var activeConnection in activeConnections)
						{
							SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHoldEnabled);
						}

						result.KeepMute = true;

						result.ToConnect =
							_connectionStore.CreateFrom(
								existingConnection,
								targetDevice, CloudDialToneInvokeMode.Connected);
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.DirectTransfer)
					{
						var connecting = _connectionStore.GetCloudDialToneLeg1();

						if (existingConnection.InvokeMode == CloudDialToneInvokeMode.JoinedPickup ||
							existingConnection.InvokeMode == CloudDialToneInvokeMode.SupervisedPickup)
						{
							result.ToRelease.Add(existingConnection);
						}
						else if (connecting != null &&
								 existingConnection.Device ==
								 connecting.Device || connecting?.ConfTransferRequest != null &&
								 existingConnection.ConfTransferRequest != null)
						{
							// CDT key-system does not support DT or MOH while consulting
							result.ToRelease.Add(existingConnection);
							if (connecting.Children.Contains(existingConnection))
							{
								connecting.Children.Remove(existingConnection);
							}

							_connectionStore.RemoveConnection(connecting);

							result.ToHold
								.Add(_connectionStore.CreateFrom(connecting, connecting.Device,
									CloudDialToneInvokeMode.Informal));
						}
						else
						{
							result.ToRelease.Add(existingConnection);
						}

						result.RefreshCallWell = true;
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Informal)
					{
						result.ToHold
							.Add(_connectionStore.CreateFrom(existingConnection, existingConnection.Device,
								CloudDialToneInvokeMode.Informal));
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.DualLinePickup)
					{
						// The box-on connection is created on the incoming-call device, not the
						// target device, and is queued for release.
						var sharedTransmitIndicatorOnConnection = _connectionStore.CreateCloudDialToneBoxOnConnection(_audioDeviceManager.IncomingCallDevice, actionRequest.Source, CloudDialToneBoxedOnInvokeMode.ReleaseCall);

						result.ToRelease.Add(sharedTransmitIndicatorOnConnection);
					}
					else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.JoinedPickup ||
							 actionRequest.InvokeMode == CloudDialToneInvokeMode.SupervisedPickup)
					{
						// The existing connection was removed from the store above, so this checks
						// only other connections; a second joined or supervised pickup is ignored.
						if (!_connectionStore.GetAllConnections().Any(x =>
								x is CloudDialToneConnection connection &&
								(connection.InvokeMode == CloudDialToneInvokeMode.JoinedPickup ||
								 connection.InvokeMode == CloudDialToneInvokeMode.SupervisedPickup)))
						{
							result.ToConnect =
								_connectionStore.CreateFrom(existingConnection, existingConnection.Device,
									actionRequest.InvokeMode);

							// The dial pad opens on the source extension. Joined pickup shows
							// active calls, and supervised pickup locks the extension.
							result.DialPadResult = new DialToneDialPadActionResult
							{
								ActionMode = DialPadActionMode.Open,
								Extension = actionRequest.Source.ExtensionViewModel.ExtensionNumber,
								ShowActiveCalls = actionRequest.InvokeMode == CloudDialToneInvokeMode.JoinedPickup,
								DisableChangingExtension = actionRequest.InvokeMode == CloudDialToneInvokeMode.SupervisedPickup,
								TargetDevice = targetDevice,
								FromC9Device = actionRequest.FromCloudhub
							};
						}
					}
				}
			}

			if (result.ToConnect != null) // Check there is no active leg 1 CDT call
				// in session that need to be moved to hold.
			{
				// A leg 1 already on the connect device is left alone. One on any other device is
				// rebuilt as an Informal hold so it does not stay active alongside the new call.
				var firstLeg = _connectionStore.GetCloudDialToneLeg1();

				if (firstLeg != null && result.ToConnect.Device != firstLeg.Device)
				{
					_connectionStore.RemoveConnection(firstLeg);
					result.ToHold
						.Add(_connectionStore.CreateFrom(firstLeg, firstLeg.Device, CloudDialToneInvokeMode.Informal));
				}
			}

			// Adds the store's devices in use, keeping any entries the result already holds for
			// the same key.
			foreach (var deviceInUse in _connectionStore.GetAllUsedDevices())
			{
				if (!result.DeviceInUse.ContainsKey(deviceInUse.Key))
				{
					result.DeviceInUse.Add(deviceInUse.Key, deviceInUse.Value);
				}
			}

			result.Outcome = ConnectionResultOutcome.Success;

			result.RecordingOnDemand = actionRequest.RecordingOnDemand;

			return result;
		}
	}
}
