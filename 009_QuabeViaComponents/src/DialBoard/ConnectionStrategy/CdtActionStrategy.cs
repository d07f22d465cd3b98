/*
 * Turns one cloud dial tone action request into a CdtActionResult that lists which connections to
 * connect, hold and release, and updates the shared IConnectionStore along the way. Execute
 * matches the request's appearance to a stored CloudDialToneConnection and may swap a child for
 * its parent. It then picks a target audio device and branches on whether a connection exists and
 * on the requested invoke mode. After the branch, a leg-one connection on another device than the
 * new connection is moved to hold, the store's used devices are copied into the result, and the
 * outcome is set to Success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using QuabeVia.Components.Cdt;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    /// <summary>
    /// Strategy for the CdtMakeCallAction type; the audio device manager is also handed to the base
    /// class.
    /// </summary>
    public class CdtActionStrategy : ConnectionStrategyBase<CdtActionRequest, CdtActionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtActionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtMakeCallAction;

        public override CdtActionResult Execute(CdtActionRequest actionRequest)
        {
            CdtActionResult result = new CdtActionResult();
            // Read once per call and passed to every SetupHoldOrReleaseResult call below, so all
            // connections displaced by one action get the same auto-hold setting.
            bool isAutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            
            // Lookup by the appearance's C9RefNum; a null match selects the creation branch
            // further down.
            CloudDialToneConnection existingConnection = _connectionStore.Match<CloudDialToneConnection>(actionRequest.Source.C9RefNum);

            // A matched child is replaced by its parent so the action applies to the whole
            // appearance. The swap is skipped for SessionEnded, because that branch needs the
            // child to detach it from its parent. It is also skipped when the parent carries a
            // conference/transfer request.
            if (existingConnection?.Parent is CloudDialToneConnection parentConnection && actionRequest.InvokeMode != CloudDialToneInvokeMode.SessionEnded && parentConnection.ConfTransferRequest == null)
            {
                existingConnection = parentConnection;
            }
            
            // An explicit TargetDevice wins unless TempDisableHandset is set; otherwise the device
            // manager chooses for CallType.CloudDialTone. For example, a request that names a
            // device while TempDisableHandset is true still falls back to GetTargetDevice.
            AudioDeviceTarget targetDevice = actionRequest.TargetDevice != null && !_audioDeviceManager.TempDisableHandset ? actionRequest.TargetDevice.Value : _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone);

            // Returns before any of the removals or creations below, so no store changes are made
            // when no device is available.
            if (targetDevice == AudioDeviceTarget.NoAvailableDevice)
            {
                result.Outcome = ConnectionResultOutcome.NoDeviceAvailable;
                return result;
            }

            if (existingConnection == null)
            {
                // With no existing connection only None and Acquired create one; any other mode
                // connects nothing but still ends with Success.
                if (actionRequest.InvokeMode == CloudDialToneInvokeMode.None || actionRequest.InvokeMode == CloudDialToneInvokeMode.Acquired)
                {
                    // Every connection returned for the target device goes with isAutoHold to
                    // SetupHoldOrReleaseResult, so displaced calls are recorded in the result
                    // before the new connection takes the device.
                    foreach (IConnection existingActiveConnection in _connectionStore.RemoveActiveConnections(targetDevice))
                    {
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingActiveConnection, result, isAutoHold);
                    }
                    result.ToConnect = _connectionStore.CreateCloudDialToneConnection(targetDevice, actionRequest.Source, CloudDialToneInvokeMode.Acquired);
                }
            }
            else
            {
                // The existing instance leaves the store here. Branches that keep the appearance
                // build a replacement through CreateFrom instead of reusing this object.
                _connectionStore.RemoveConnection(existingConnection);
                // For extension appearance requests nothing else happens: the connection is
                // removed and no connect, hold or release entry is produced for it.
                if (!(existingConnection.Underlying is CdtExtensionAppearanceRequest))
                {
                    // None acts as a toggle: an active connection is re-acquired or released
                    // depending on its mode and on leg one, while an inactive one is acquired.
                    if (actionRequest.InvokeMode == CloudDialToneInvokeMode.None)
                    {
                        // Removing connection
                        if (existingConnection.IsActive)
                        {
                            CloudDialToneConnection leg1 = _connectionStore.GetCloudDialToneLeg1();

                            // A Hovering or HoldReleased connection is acquired on press. This
                            // removal overload is limited to CallType.CloudDialTone, unlike the
                            // other removals in this method.
                            if (existingConnection.InvokeMode == CloudDialToneInvokeMode.Hovering ||
                                existingConnection.InvokeMode == CloudDialToneInvokeMode.HoldReleased)
                            {
                                // Setting connection active for appearance
                                foreach (IConnection existingActiveConnection in _connectionStore.RemoveActiveConnections(targetDevice, CallType.CloudDialTone))
                                {
                                    SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingActiveConnection, result, isAutoHold);
                                }
                                result.ToConnect = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.Acquired);
                            }
                            else if (leg1 != null && leg1.Device == existingConnection.Device)
                            {
                                result.ToRelease.Add(existingConnection);
                                _connectionStore.RemoveConnection(leg1);
                                result.ToHold.Add(_connectionStore.CreateFrom(leg1, leg1.Device, CloudDialToneInvokeMode.Held));
                            }
                            else
                            {
                                result.ToRelease.Add(existingConnection);
                            }
                        }
                        else
                        {
                            foreach (IConnection existingActiveConnection in _connectionStore.RemoveActiveConnections(targetDevice))
                            {
                                SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingActiveConnection, result, isAutoHold);
                            }

                            // KeepMute is set on the paths that re-acquire an existing connection,
                            // but not when a fresh connection is created.
                            result.KeepMute = true;
                            result.ToConnect = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.Acquired);
                        }

                        // The call well refresh is requested for every None outcome, whether the
                        // connection was released or acquired.
                        result.RefreshCallWell = true;
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.SessionEnded)
                    {
                        // This means the appearance SIP call has ended, remove the SIP connection from the parent, but keep the parent around to initiate another call on this appearance
                        CloudDialToneConnection parent = existingConnection.Parent as CloudDialToneConnection;
                        // Without a parent nothing is released, although the connection has
                        // already left the store.
                        if (parent != null)
                        {
                            parent.Remove(existingConnection);
                            result.ToRelease.Add(existingConnection);

                            // For an SFU parent the conference id is reported. If no children
                            // remain, the SFU info is cleared; otherwise the parent and each
                            // remaining CloudDialToneConnection child are listed as staying in the
                            // SFU.
                            if (parent.IsSfu)
                            {
                                result.ConferenceId = parent.ConferenceId;

                                if (!parent.Children.Any())
                                {
                                    parent.ClearSfuInfo();
                                }
                                else
                                {
                                    result.ConnectionsToRemainInSfu.Add(parent);
                                    foreach (CloudDialToneConnection remainingConnection in parent.Children.OfType<CloudDialToneConnection>())
                                    {
                                        result.ConnectionsToRemainInSfu.Add(remainingConnection);
                                    }
                                }
                            }
                                

                            // The parent is removed and re-created with its own device and mode,
                            // leaving a fresh instance in the store for the next call on this
                            // appearance.
                            _connectionStore.RemoveConnection(parent);
                            _connectionStore.CreateFrom(parent, parent.Device, parent.InvokeMode);
                        }
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Acquired && targetDevice != existingConnection.Device)
                    {
                        // This is the same cdt item, acquiring the second leg that is offline, the one already acquired should be held
                        // indicates the user want to switch using the call well.
                        CloudDialToneConnection leg1 = _connectionStore.GetCloudDialToneLeg1();
                        // The switch happens when leg one is absent or on a different device from
                        // the existing connection. When leg one shares that device, the existing
                        // connection is released instead.
                        if ((leg1 != null && existingConnection.Device != leg1.Device) || leg1 == null)
                        {
                            foreach (IConnection existingActiveConnection in _connectionStore.RemoveActiveConnections(targetDevice))
                            {
                                SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingActiveConnection, result, isAutoHold);
                            }

                            CloudDialToneConnection newConnection = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.Acquired);
                            // IsSwitching is set only when the connection being moved to the new
                            // device was already Acquired, not when it was held or hovering.
                            if (existingConnection.InvokeMode == CloudDialToneInvokeMode.Acquired)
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
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Acquired)
                    {
                        // Acquiring on the same device: every connection on the target device is
                        // displaced, and the appearance is re-acquired with KeepMute set.
                        foreach (IConnection existingActiveConnection in _connectionStore.RemoveActiveConnections(targetDevice))
                        {
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingActiveConnection, result, isAutoHold);
                        }

                        result.KeepMute = true;
                        result.ToConnect = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.Acquired);
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.HeldFromCb)
                    {
                        CloudDialToneConnection leg1 = _connectionStore.GetCloudDialToneLeg1();
                        // HeldFromCb on a hovering or hold-released connection only releases it;
                        // leg one is left alone.
                        if (existingConnection.InvokeMode == CloudDialToneInvokeMode.Hovering ||
                            existingConnection.InvokeMode == CloudDialToneInvokeMode.HoldReleased)
                        {
                            result.ToRelease.Add(existingConnection);
                        }
                        else
                        {
                            // Leg one is held when it shares this connection's device or when both
                            // carry a conference/transfer request. This connection is first taken
                            // out of leg one's children, then leg one is re-created as Held.
                            if (leg1 != null &&
                                (leg1.Device == existingConnection.Device || (leg1.ConfTransferRequest != null && existingConnection.ConfTransferRequest != null)))
                            {
                                result.ToRelease.Add(existingConnection);
                                if (leg1.Children.Contains(existingConnection))
                                {
                                    leg1.Children.Remove(existingConnection);
                                }
                                _connectionStore.RemoveConnection(leg1);
                                result.ToHold.Add(_connectionStore.CreateFrom(leg1, leg1.Device, CloudDialToneInvokeMode.Held));
                            }
                            else
                            {
                                result.ToRelease.Add(existingConnection);
                            }

                        }

                        result.RefreshCallWell = true;
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Held)
                    {
                        // Held re-creates the connection on its own device, not on the target
                        // device.
                        result.ToHold.Add(_connectionStore.CreateFrom(existingConnection, existingConnection.Device, CloudDialToneInvokeMode.Held));
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Released)
                    {
                        // Released builds a box-on connection on the incoming call device in
                        // HeldFromCbBoxOn mode and puts that connection, not the existing one, in
                        // ToRelease.
                        CloudDialToneBoxOnConnection boxOn = _connectionStore.CreateCloudDialToneBoxOnConnection(_audioDeviceManager.IncomingCallDevice, actionRequest.Source, CloudDialToneBoxedOnInvokeMode.HeldFromCbBoxOn);
                        result.ToRelease.Add(boxOn);
                    }
                    else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Hovering ||
                             actionRequest.InvokeMode == CloudDialToneInvokeMode.HoldReleased)
                    {
                        // Only one hovering or hold-released cloud dial tone connection is
                        // allowed. The existing connection was already removed, so it does not
                        // block itself. If another one exists, nothing is connected and no dial
                        // pad result is made.
                        if (!_connectionStore.GetAllConnections().Any(x => x is CloudDialToneConnection cdt && (cdt.InvokeMode == CloudDialToneInvokeMode.Hovering || cdt.InvokeMode == CloudDialToneInvokeMode.HoldReleased)))
                        {
                            result.ToConnect = _connectionStore.CreateFrom(existingConnection, existingConnection.Device, actionRequest.InvokeMode);
                            // For Hovering, ShowActiveCalls is true and DisableChangingExtension
                            // is false; HoldReleased gives the reverse.
                            result.DialPadResult = new DialToneDialPadActionResult()
                            {
                                ActionMode = DialPadActionMode.MakeCallUsingCountryCode,
                                Extension = actionRequest.Source.ExtensionViewModel.ExtensionNumber,
                                TargetDevice = targetDevice,
                                ShowActiveCalls = actionRequest.InvokeMode == CloudDialToneInvokeMode.Hovering,
                                DisableChangingExtension = actionRequest.InvokeMode == CloudDialToneInvokeMode.HoldReleased,
                                FromC9Device = actionRequest.FromCloudhub
                            };
                        }
                    }
                }
            }

            // Runs after every branch that set ToConnect. For example, connecting on the headset
            // while leg one sits on the handset removes leg one and adds a Held copy of it to
            // ToHold.
            if (result.ToConnect != null)
            {
                CloudDialToneConnection leg1 = _connectionStore.GetCloudDialToneLeg1();
                if (leg1 != null && result.ToConnect.Device != leg1.Device)
                {
                    _connectionStore.RemoveConnection(leg1);
                    result.ToHold.Add(_connectionStore.CreateFrom(leg1, leg1.Device, CloudDialToneInvokeMode.Held));
                }
            }

            // Keys already in DeviceInUse keep their value; the store's entries only fill in
            // missing devices.
            foreach (KeyValuePair<AudioDeviceTarget, CallType> deviceInUse in _connectionStore.GetAllUsedDevices())
            {
                if (!result.DeviceInUse.ContainsKey(deviceInUse.Key))
                {
                    result.DeviceInUse.Add(deviceInUse.Key, deviceInUse.Value);
                }
            }
            
            // Every path past the device check reports Success, including modes that changed
            // nothing.
            result.Outcome = ConnectionResultOutcome.Success;
            result.RecordingOnDemand = actionRequest.RecordingOnDemand;
            
            return result;
        }
    }
}
