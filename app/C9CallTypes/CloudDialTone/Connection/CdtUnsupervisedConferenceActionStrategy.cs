/*
 * Decides how one line appearance joins, moves, holds or leaves an unsupervised conference.
 * Execute finds the store's existing connection for the request's source and the connections
 * already in the conference, resolves the audio device, then branches on the invoke mode and on
 * whether a connection already exists. Each branch edits the connection store directly and records
 * in the result what the caller must act on: a connection to join, connections to hold or release,
 * a notification or a dial pad action. A final pass holds leg one whenever the connection to join
 * sits on another device.
 */
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Holds no state beyond its three injected services, so each Execute call works only from the
    /// request and the store's current contents.
    /// </summary>
    public class CdtUnsupervisedConferenceActionStrategy :
        ConnectionStrategyBase<CdtUnsupervisedConferenceActionRequest, CdtUnsupervisedConferenceActionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        /// <summary>
        /// The audio device manager is given to the base class as well as kept here.
        /// </summary>
        public CdtUnsupervisedConferenceActionStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneUnsupervisedConferenceActionStrategy;

        /// <summary>
        /// Returns a fresh result on every call. Outcome is MissingAudioDevice when no device
        /// resolves, and Success otherwise, even when no branch changed anything.
        /// </summary>
        public override CdtUnsupervisedConferenceActionResult Execute(CdtUnsupervisedConferenceActionRequest actionRequest)
        {
            var result = new CdtUnsupervisedConferenceActionResult();
            // The cached auto-hold preference is handed to every SetupHoldOrReleaseResult call
            // below, for each connection pushed off the target device.
            var enableAutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            // Looks up the connection matching the source's C9RefNum; null means this appearance
            // has no connection yet.
            var existingConnection = _connectionStore.Match<C9CallTypes.CloudDialTone.Connection.CloudDialToneConnection>(actionRequest.Source.C9RefNum);
            var conferenceConnections = _connectionStore.MatchConferenceConnections(actionRequest.ConferenceId);

            // A device named by the request wins only while TempDisableHandset is false.
            // Otherwise, or when the request names none, the device manager's CloudDialTone target
            // is used. For example, a request naming a device while TempDisableHandset is true
            // still falls back to the manager's choice.
            var targetDevice = actionRequest.TargetDevice is AudioDeviceTarget target && !_audioDeviceManager.TempDisableHandset
                ? target
                : _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone);

            // Stops before anything is removed from the store, so the store keeps its connections
            // when no audio device is available.
            if (targetDevice == AudioDeviceTarget.None)
            {
                result.Outcome = ConnectionResultOutcome.MissingAudioDevice;
                return result;
            }

            // With no existing connection only New and NewIm do anything; any other mode falls
            // through to Success with an empty result.
            if (existingConnection == null)
            {
                //no existing connections for new leg 1
                if (actionRequest.InvokeMode == CloudDialToneInvokeMode.New || actionRequest.InvokeMode == CloudDialToneInvokeMode.NewIm)
                {
                    // A new leg is created only when the conference has no connections yet;
                    // otherwise the caller just gets a notification.
                    if (!conferenceConnections.Any())
                    {
                        // Active connections on the target device leave the store first, and each
                        // goes through the hold-or-release helper so the new connection has the
                        // device to itself.
                        var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);
                        foreach (var connection in activeConnections)
                        {
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result, enableAutoHold);
                        }

                        // The new connection always uses NewIm, even when the request said New.
                        result.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                            actionRequest.Source, CloudDialToneInvokeMode.NewIm, actionRequest.ConferenceId);
                    }
                    else
                    {
                        result.NotificationMsg = "Line appearance already active in a conference";
                    }
                }
            }
            else
            {
                // The existing connection leaves the store up front. Branches that keep it create
                // a replacement with CreateFrom, while release branches leave it out. A mode
                // matched by no branch below also leaves it removed, with nothing in the result
                // for it.
                _connectionStore.RemoveConnection(existingConnection);

                // NewImMove looks for any other CloudDialTone connection in the same conference,
                // skipping the one whose Id equals the source's C9RefNum. If one exists, the
                // appearance is released. Otherwise it is recreated on its own device with its own
                // mode and tied to the conference id.
                if (actionRequest.InvokeMode == CloudDialToneInvokeMode.NewImMove)
                {
                    // only the external connection has an action of im, never the internal connection
                    var anyOneOnCallWithExternalConnectionsIm = _connectionStore.GetAllConnections()
                        .SelectMany(c => c.Match(CallType.CloudDialTone)).OfType<CloudDialToneConnection>()
                        .Any(c => actionRequest.ConferenceId == c.ConferenceId && actionRequest.Source.C9RefNum != c.Id);

                    if (anyOneOnCallWithExternalConnectionsIm)
                    {
                        result.ToRelease.Add(existingConnection);
                    }
                    else
                    {
                        var itemInConference = _connectionStore.CreateFrom(existingConnection, existingConnection.Device,
                            existingConnection.InvokeMode);
                        _connectionStore.AssignUnsupervisedConferenceId(itemInConference, actionRequest.ConferenceId);
                    }
                }
                //add to existing call
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.New)
                {
                    // A connection exists, so address it as such.
                    if (existingConnection.IsActive)
                    {
                        var leg1 = _connectionStore.GetCloudDialToneLeg1();

                        // An active connection in CloudComplete or CloudConsult moves to the
                        // target device as NewIm. Only the CloudDialTone connections active on
                        // that device are displaced.
                        if (existingConnection.InvokeMode == CloudDialToneInvokeMode.CloudComplete ||
                            existingConnection.InvokeMode == CloudDialToneInvokeMode.CloudConsult)
                        {
                            var activeConnections =
                                _connectionStore.RemoveActiveConnections(targetDevice, CallType.CloudDialTone);

                            foreach (var connection in activeConnections)
                            {
                                SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result, enableAutoHold);
                            }

                            //we are moving
                            result.ToConnect =
                                _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.NewIm);
                        }
                        else if (leg1 != null && leg1.Device == existingConnection.Device)
                        {
                            // When leg one shares the existing connection's device, the existing
                            // one is released and leg one is replaced in the store by a held copy.
                            // ToConnect stays null here, so the final leg-one pass does not hold
                            // it twice.
                            result.ToRelease.Add(existingConnection);
                            _connectionStore.RemoveConnection(leg1);
                            result.ToHold.Add(_connectionStore.CreateFrom(leg1, leg1.Device, CloudDialToneInvokeMode.Hold));
                        }
                        else
                        {
                            // An active connection in any other mode, with no leg one on its
                            // device, is simply released.
                            result.ToRelease.Add(existingConnection);
                        }
                    }
                    else
                    {
                        // An inactive connection is brought back onto the target device: every
                        // connection active there is displaced and it reconnects as NewIm.
                        var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

                        foreach (var connection in activeConnections)
                        {
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result, enableAutoHold);
                        }

                        // Whisper mute control has not been triggered yet so need to check whether on attn hold
                        result.KeepMute = true;

                        result.ToConnect =
                            _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.NewIm);
                    }

                    // Both the active and the inactive New paths ask the caller to refresh the
                    // call well.
                    result.RefreshCallWell = true;
                }

                // Uncommon new invoke mode with source different from target device.
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.NewIm
                         && targetDevice != existingConnection.Device)
                {
                    var leg1 = _connectionStore.GetCloudDialToneLeg1();

                    // && binds tighter than ||, so this reads: leg1 exists on another device than
                    // the existing connection, or there is no leg1. Example: existing on device A,
                    // leg1 on B and target C moves the connection to C; with leg1 also on A the
                    // existing connection is released instead.
                    if (leg1 != null && existingConnection.Device != leg1.Device || leg1 == null)
                    {
                        var activeConnections =
                            _connectionStore.RemoveActiveConnections(targetDevice);

                        foreach (var connection in activeConnections)
                        {
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result,
                                enableAutoHold);
                        }

                        var connect = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.NewIm);
                        
                        // IsSwitching marks a connection that was already NewIm and is only
                        // changing device.
                        if (existingConnection.InvokeMode == CloudDialToneInvokeMode.NewIm)
                        {
                            connect.IsSwitching = true;
                        }
                        result.ToConnect = connect;
                    }
                    else
                    {
                        result.ToRelease.Add(existingConnection);
                    }
                 }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.NewIm)
                {
                    var activeConnections = _connectionStore.RemoveActiveConnections(targetDevice);

                    foreach (var connection in activeConnections)
                    {
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result, enableAutoHold);
                    }

                    // Whisper mute control has not been triggered yet so need to check whether on attn hold
                    result.KeepMute = true;

                    result.ToConnect = _connectionStore.CreateFrom(existingConnection, targetDevice, CloudDialToneInvokeMode.NewIm);
                }
                //hold existing call
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Hold)
                {
                    result.ToHold.Add(_connectionStore.CreateFrom(existingConnection,
                        existingConnection.Device, CloudDialToneInvokeMode.Hold)); // Left device to not mess with client display
                }

                //release existing call
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.Release)
                {
                    result.ToRelease.Add(existingConnection);
                }
                else if (actionRequest.InvokeMode == CloudDialToneInvokeMode.CloudComplete ||
                         actionRequest.InvokeMode == CloudDialToneInvokeMode.CloudConsult)
                {
                    // The existing connection was already removed from the store above, so this
                    // finds only other connections in CloudComplete or CloudConsult.
                    var anyExistingTransfers = _connectionStore.GetAllConnections().Any(x =>
                    {
                        return x is C9CallTypes.CloudDialTone.Connection.CloudDialToneConnection ct &&
                               (ct.InvokeMode == CloudDialToneInvokeMode.CloudComplete ||
                                ct.InvokeMode == CloudDialToneInvokeMode.CloudConsult);
                    });

                    if (!anyExistingTransfers)
                    {
                        // With no other transfer under way, the connection returns on its own
                        // device in the requested mode and the dial pad opens for the source's
                        // extension.
                        result.ToConnect = _connectionStore.CreateFrom(existingConnection,
                            existingConnection.Device, actionRequest.InvokeMode);

                        // ShowActiveCalls is true only for CloudComplete and
                        // DisableChangingExtension only for CloudConsult, so exactly one of them
                        // is set. FromC9Device is true only when the request came from the Ui
                        // source.
                        result.DialPadResult = new DialToneDialPadActionResult
                        {
                            ActionMode = DialPadActionMode.Open,
                            Extension = actionRequest.Source.ExtensionViewModel.ExtensionNumber,
                            ShowActiveCalls = actionRequest.InvokeMode == CloudDialToneInvokeMode.CloudComplete,
                            DisableChangingExtension = actionRequest.InvokeMode == CloudDialToneInvokeMode.CloudConsult,
                            TargetDevice = targetDevice,
                            FromC9Device = actionRequest.InvokeSource == InvokeSource.Ui
                        };
                    }
                    else
                    {
                        // When another transfer exists, a copy with the original device and mode
                        // is created but not placed in the result, so the caller gets nothing to
                        // connect.
                        _connectionStore.CreateFrom(existingConnection, existingConnection.Device,
                            existingConnection.InvokeMode);
                    }
                }

            }

            // Runs after every branch. Whenever a connection will be joined on a device other than
            // leg one's, leg one leaves the store and a held copy goes to ToHold. Example:
            // ToConnect on device A and leg1 on B puts leg1 on hold; with both on A nothing
            // changes.
            if (result.ToConnect != null)
            {
                var leg1 = _connectionStore.GetCloudDialToneLeg1();

                if (leg1 != null && result.ToConnect.Device != leg1.Device)
                {
                    _connectionStore.RemoveConnection(leg1);
                    result.ToHold.Add(_connectionStore.CreateFrom(leg1, leg1.Device, CloudDialToneInvokeMode.Hold));
                }
            }

            result.Outcome = ConnectionResultOutcome.Success;
            // The request's recording choice, including null, is copied to the result on every
            // successful path.
            result.RecordingOnDemand = actionRequest.RecordingOnDemand;
            return result;
        }
    }
}
