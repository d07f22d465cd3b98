/*
 * Applies one action to an unsupervised-conference appearance and builds the lists of connections
 * to connect, hold and release. It first resolves the audio target and returns Cancelled when
 * there is none. With no existing connection for the source, only Start or Pseudo act, creating a
 * Pseudo connection when the conference has none yet. With one, that connection is removed from
 * the store and the invoke mode re-creates, holds or releases it. Many paths first clear the
 * target device through SetupHoldOrReleaseResult using the AutoHold preference. A final pass holds
 * leg one when the new connection lands on another device.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConferenceActionStrategy : ConnectionStrategyBase<CdtUnsupervisedConferenceActionRequest, CdtUnsupervisedConferenceActionResult>
    {
        private readonly IConnectionStore _connectionStore;

        private readonly IAudioDeviceManager _audioDeviceManager;

        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtUnsupervisedConferenceActionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtUnsupervisedConferenceAction;

        public override CdtUnsupervisedConferenceActionResult Execute(CdtUnsupervisedConferenceActionRequest actionRequest)
        {
            CdtUnsupervisedConferenceActionResult unsupervisedConferenceActionResult = new CdtUnsupervisedConferenceActionResult();
            // Read once and passed to every SetupHoldOrReleaseResult call below.
            bool autoHoldEnabled = _userPreferenceCacheService.Pbx.AutoHold;

            // Null when the source appearance has no connection in the store, which selects the
            // first branch below.
            CloudDialToneConnection cloudDialToneConnection = _connectionStore.Match<CloudDialToneConnection>(actionRequest.Source.C9RefNum);
            // Connections already tagged with this conference id. Used only to refuse creating a
            // second one.
            IEnumerable<CloudDialToneConnection> cloudDialToneUnsupervisedConnections = _connectionStore.MatchConferenceConnections(actionRequest.ConferenceId);
            // The request's device is used only when it is set and TempDisableHandset is false.
            // Otherwise the audio manager picks a CloudDialTone target. Example: with TargetDevice
            // null, the result is GetTargetDevice(CallType.CloudDialTone).
            AudioDeviceTarget audioDeviceTarget = ((!actionRequest.TargetDevice.HasValue || _audioDeviceManager.TempDisableHandset) ? _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone) : actionRequest.TargetDevice.Value);
            // No usable device: the result is Cancelled and is returned before any connection is
            // removed.
            if (audioDeviceTarget == AudioDeviceTarget.None)
            {
                unsupervisedConferenceActionResult.Outcome = ConnectionResultOutcome.Cancelled;
                return unsupervisedConferenceActionResult;
            }

            if (cloudDialToneConnection == null)
            {
                // Other invoke modes with no existing connection fall through and report Success
                // with empty lists.
                if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Start || actionRequest.InvokeMode == CloudDialToneInvokeMode.Pseudo)
                {
                    if (!cloudDialToneUnsupervisedConnections.Any())
                    {
                        // Every active connection on the target device is removed and passed to
                        // hold or release before the new Pseudo connection is created.
                        foreach (IConnection closedConnection in _connectionStore.RemoveActiveConnections(audioDeviceTarget))
                        {
                            SetupHoldOrReleaseResult(_connectionStore, audioDeviceTarget, closedConnection, unsupervisedConferenceActionResult, autoHoldEnabled);
                        }
                        unsupervisedConferenceActionResult.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(audioDeviceTarget, actionRequest.Source, CloudDialToneInvokeMode.Pseudo, actionRequest.ConferenceId);
                    }
                    else
                    {
                        // Nothing is created; the message is returned alongside a Success outcome.
                        unsupervisedConferenceActionResult.NotificationMsg = "Line appearance already active in a conference";
                    }
                }
            }
            else
            {
                // The existing connection leaves the store first. Most branches below then
                // re-create it, list it for release or hold it.
                _connectionStore.RemoveConnection(cloudDialToneConnection);

                if (actionRequest.InvokeMode == CloudDialToneInvokeMode.ConferenceToOneParty)
                {
                    // Other CloudDialTone connections in the same conference, excluding the
                    // source's own id.
                    IEnumerable<CloudDialToneConnection> cloudDialToneUnsupervisedConferenceConnections = _connectionStore.GetAllConnections().SelectMany((IConnection c) => c.Match(CallType.CloudDialTone)).OfType<CloudDialToneConnection>().Where((CloudDialToneConnection c) => actionRequest.ConferenceId == c.ConferenceId && actionRequest.Source.C9RefNum != c.Id);

                    // If others remain, the source is released. If it was the last one, it is
                    // re-created unchanged and reassigned the conference id.
                    if (cloudDialToneUnsupervisedConferenceConnections.Any())
                    {
                        unsupervisedConferenceActionResult.ToRelease.Add(cloudDialToneConnection);
                    }
                    else
                    {
                        CloudDialToneConnection cloudDialToneConnection2 = _connectionStore.CreateFrom(cloudDialToneConnection, cloudDialToneConnection.Device, cloudDialToneConnection.InvokeMode);
                        _connectionStore.AssignUnsupervisedConferenceId(cloudDialToneConnection2, actionRequest.ConferenceId);
                    }
                }
                else if(actionRequest.InvokeMode == CloudDialToneInvokeMode.Start)
                {
                    if (cloudDialToneConnection.IsActive)
                    {
                        // Leg one is fetched before branching and is used only when this
                        // connection is not a host.
                        CloudDialToneConnection cloudDialToneConnection3 = _connectionStore.GetCloudDialToneLeg1();

                        // An active host connection takes over the target device. Only
                        // CloudDialTone connections there are cleared, and the host is re-created
                        // as Pseudo.
                        if (cloudDialToneConnection.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost || cloudDialToneConnection.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost)
                        {
                            foreach (IConnection closedConnection in _connectionStore.RemoveActiveConnections(audioDeviceTarget, CallType.CloudDialTone))
                            {
                                SetupHoldOrReleaseResult(_connectionStore, audioDeviceTarget, closedConnection, unsupervisedConferenceActionResult, autoHoldEnabled);
                            }

                            unsupervisedConferenceActionResult.ToConnect = _connectionStore.CreateFrom(cloudDialToneConnection, audioDeviceTarget, CloudDialToneInvokeMode.Pseudo);
                        }
                        else if (cloudDialToneConnection3 != null && cloudDialToneConnection3.Device == cloudDialToneConnection.Device)
                        {
                            unsupervisedConferenceActionResult.ToRelease.Add(cloudDialToneConnection);
                            _connectionStore.RemoveConnection(cloudDialToneConnection3);
                            CloudDialToneConnection cloudDialToneConnection6 = _connectionStore.CreateFrom(cloudDialToneConnection3, cloudDialToneConnection3.Device, CloudDialToneInvokeMode.HoldPseudo);

                            unsupervisedConferenceActionResult.ToHold.Add(cloudDialToneConnection6);
                        }
                        else
                        {
                            unsupervisedConferenceActionResult.ToRelease.Add(cloudDialToneConnection);
                        }
                    }
                    else
                    {
                        // An inactive connection is brought up on the target as Pseudo after every
                        // active connection there is cleared. KeepMute is set on this path.
                        foreach (IConnection closedConnection in _connectionStore.RemoveActiveConnections(audioDeviceTarget))
                        {
                            SetupHoldOrReleaseResult(_connectionStore, audioDeviceTarget, closedConnection, unsupervisedConferenceActionResult, autoHoldEnabled);
                        }

                        unsupervisedConferenceActionResult.KeepMute = true;
                        unsupervisedConferenceActionResult.ToConnect = _connectionStore.CreateFrom(cloudDialToneConnection, audioDeviceTarget, CloudDialToneInvokeMode.Pseudo);
                    }

                    // Set on every Start path that had an existing connection.
                    unsupervisedConferenceActionResult.RefreshCallWell = true;
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Pseudo && audioDeviceTarget != cloudDialToneConnection.Device)
                {
                    CloudDialToneConnection cloudDialToneConnection4 = _connectionStore.GetCloudDialToneLeg1();
                    if ((cloudDialToneConnection4 != null && cloudDialToneConnection.Device != cloudDialToneConnection4.Device) || cloudDialToneConnection4 == null)
                    {
                        foreach (IConnection closedConnection in _connectionStore.RemoveActiveConnections(audioDeviceTarget))
                        {
                            SetupHoldOrReleaseResult(_connectionStore, audioDeviceTarget, closedConnection, unsupervisedConferenceActionResult, autoHoldEnabled);
                        }

                        CloudDialToneConnection toConnect = _connectionStore.CreateFrom(cloudDialToneConnection, audioDeviceTarget, CloudDialToneInvokeMode.Pseudo);

                        // IsSwitching is set only when the moved connection was already Pseudo.
                        if (cloudDialToneConnection.InvokeMode == CloudDialToneInvokeMode.Pseudo)
                        {
                            toConnect.IsSwitching = true;
                        }

                        unsupervisedConferenceActionResult.ToConnect = toConnect;
                    }
                    else
                    {
                        unsupervisedConferenceActionResult.ToRelease.Add(cloudDialToneConnection);
                    }
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Pseudo)
                {
                    foreach (IConnection closedConnection in _connectionStore.RemoveActiveConnections(audioDeviceTarget))
                    {
                        SetupHoldOrReleaseResult(_connectionStore, audioDeviceTarget, closedConnection, unsupervisedConferenceActionResult, autoHoldEnabled);
                    }

                    unsupervisedConferenceActionResult.KeepMute = true;
                    unsupervisedConferenceActionResult.ToConnect = _connectionStore.CreateFrom(cloudDialToneConnection, audioDeviceTarget, CloudDialToneInvokeMode.Pseudo);
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.HoldPseudo)
                {
                    // Re-created on its own device in HoldPseudo and listed for hold.
                    var cloudDialToneConnection2 = _connectionStore.CreateFrom(cloudDialToneConnection, cloudDialToneConnection.Device, CloudDialToneInvokeMode.HoldPseudo);

                    unsupervisedConferenceActionResult.ToHold.Add(cloudDialToneConnection2);
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Releasing)
                {
                    unsupervisedConferenceActionResult.ToRelease.Add(cloudDialToneConnection);
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost || actionRequest.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost)
                {
                    if (!_connectionStore.GetAllConnections().Any((IConnection x) => x is CloudDialToneConnection cloudDialTone && (cloudDialTone.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost || cloudDialTone.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost)))
                    {
                        unsupervisedConferenceActionResult.ToConnect = _connectionStore.CreateFrom(cloudDialToneConnection, cloudDialToneConnection.Device, actionRequest.InvokeMode);
                        unsupervisedConferenceActionResult.DialPadResult = new DialToneDialPadActionResult
                        {
                            TargetDevice = audioDeviceTarget,
                            FromC9Device = actionRequest.InvokeSource == InvokeSource.DialToneApp,
                            ActionMode = DialPadActionMode.Immediate,
                            Extension = actionRequest.Source.ExtensionViewModel.ExtensionNumber,
                            ShowActiveCalls = actionRequest.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost,
                            DisableChangingExtension = actionRequest.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost
                        };
                    }
                }
            }

            // Whichever branch produced ToConnect, leg one is removed and re-created on hold if it
            // sits on a different device. Example: ToConnect on device A with leg one on device B
            // puts leg one in ToHold.
            if (unsupervisedConferenceActionResult.ToConnect != null)
            {
                CloudDialToneConnection cloudDialToneConnection5 = _connectionStore.GetCloudDialToneLeg1();
                if (cloudDialToneConnection5 != null && unsupervisedConferenceActionResult.ToConnect.Device != cloudDialToneConnection5.Device)
                {
                    _connectionStore.RemoveConnection(cloudDialToneConnection5);
                    CloudDialToneConnection cloudDialToneConnection7 = _connectionStore.CreateFrom(cloudDialToneConnection5, cloudDialToneConnection5.Device, CloudDialToneInvokeMode.HoldPseudo);
                    unsupervisedConferenceActionResult.ToHold.Add(cloudDialToneConnection7);
                }
            }

            // Every path past the cancel check reports Success, including ones that created
            // nothing. RecordingOnDemand is copied from the request.
            unsupervisedConferenceActionResult.Outcome = ConnectionResultOutcome.Success;
            unsupervisedConferenceActionResult.RecordingOnDemand = actionRequest.RecordingOnDemand;
            return unsupervisedConferenceActionResult;
        }
    }
}
