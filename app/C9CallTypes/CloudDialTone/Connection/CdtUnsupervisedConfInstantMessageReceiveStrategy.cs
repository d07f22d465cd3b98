/*
 * Applies the reply to an unsupervised conference merge. Both legs are looked up in the connection
 * store and taken out of it, and each leg's reply, keyed by its reference number, is checked. A
 * leg whose reply is not "success" is detached, re-created in Hold, returned in ToHold, and makes
 * the request invalid. If both legs survive, leg one is rebuilt and leg two is handed back through
 * the original request to be released; if only one survives, that one is rebuilt. The target
 * device, and whether another active connection already uses it, decide whether the rebuilt
 * connection is connected, held, or switched over.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConfInstantMessageReceiveStrategy : ConnectionStrategyBase<CdtUnsupervisedConfInstantMessageReceiveRequest, CdtUnsupervisedConfInstantMessageReceiveResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public CdtUnsupervisedConfInstantMessageReceiveStrategy(IConnectionStore connectionStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _userPreferenceCacheService = userPreferenceCacheService;
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// RequestValid starts true and is cleared by any failed leg. Outcome is never changed
        /// here, so it stays Success even when a merge fails.
        /// </summary>
        public override CdtUnsupervisedConfInstantMessageReceiveResult Execute(CdtUnsupervisedConfInstantMessageReceiveRequest request)
        {
            var result = new CdtUnsupervisedConfInstantMessageReceiveResult
            {
                Outcome = ConnectionResultOutcome.Success,
                RequestValid = true
            };

            // The ids come from the connections captured on the original request. A leg the store
            // no longer has comes back null and is skipped by every later step.
            var legOne = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegOneConnection.Id);
            var legTwo = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegTwoConnection.Id);

            if (legOne != null)
            {
                // The leg is taken out of the store before any check. Every branch below that
                // keeps it builds a new connection from it, rather than leaving this instance in
                // the store.
                _connectionStore.RemoveConnection(legOne);
                // When the reference number has no entry, the leg is kept without any reply being
                // checked.
                var isUnsupervised = request.OriginalRequest.SfuSocketIds.TryGetValue(request.OriginalRequest.LegOneModel.C9RefNum, out var sfuInfoOne);

                if (isUnsupervised)
                {
                    // The null-conditional means a missing message also counts as a failure, not
                    // just a result other than "success".
                    if (sfuInfoOne.Message?.Result != "success")
                    {
                        result.RequestValid = false;
                        // Leg two is detached only if it is a child of leg one, so the held copy
                        // of leg one does not carry it.
                        if (legTwo != null && ReferenceEquals(legTwo.Parent, legOne))
                        {
                            legOne.Remove(legTwo);
                        }

                        // The failed leg is re-created on its own device in Hold. Setting legOne
                        // to null keeps it out of the pairing and the device decisions below.
                        result.ToHold.Add(_connectionStore.CreateFrom(legOne, legOne.Device, CloudDialToneInvokeMode.Hold));
                        legOne = null;
                    }
                }
            }

            if (legTwo != null)
            {
                _connectionStore.RemoveConnection(legTwo);
                // Like leg one, leg two is only checked when its reference number has an entry.
                if (request.OriginalRequest.SfuSocketIds.TryGetValue(request.OriginalRequest.LegTwoModel.C9RefNum, out var sfuInfoTwo) &&
                    sfuInfoTwo.Message?.Result != "success")
                {
                    result.RequestValid = false;
                    // At this point legOne is non-null only if it passed its check or was never
                    // checked.
                    if (legOne != null && ReferenceEquals(legTwo.Parent, legOne))
                    {
                        legOne.Remove(legTwo);
                    }

                    result.ToHold.Add(_connectionStore.CreateFrom(legTwo, legTwo.Device, CloudDialToneInvokeMode.Hold));
                    legTwo = null;
                }
            }

            CloudDialToneConnection legOneConnection = null;
            CloudDialToneConnection legTwoConnection = null;

            // With both legs alive, leg two is detached and later released, and leg one is carried
            // forward. Otherwise whichever leg survived is used, or null if neither did.
            if (legOne != null && legTwo != null)
            {
                legOne.Remove(legTwo);
                legOneConnection = legOne;
                legTwoConnection = legTwo;
            }
            else
            {
                legOneConnection = legOne ?? legTwo;
            }

            // The target device comes from the invoke mode recorded on the original request's leg
            // one, not from the store. Example: leg one was ConferenceHold on device A and leg two
            // Connected on device B, so the target is A. With leg one Connected on A and leg two
            // on B, the target is B.
            var targetDevice = request.OriginalRequest.LegOneConnection.InvokeMode == CloudDialToneInvokeMode.ExclusiveHeld
                               || request.OriginalRequest.LegOneConnection.InvokeMode == CloudDialToneInvokeMode.ConferenceHold
                ? request.OriginalRequest.LegOneConnection.Device
                : request.OriginalRequest.LegTwoConnection.Device;

            // Both legs were already removed from the store, so they are not counted. Only other
            // connections whose IsActive is true on the target device count here.
            var isTargetDeviceInUse = _connectionStore.GetAllConnections().Any(c => c.IsActive && c.Device == targetDevice);

            if (legOneConnection != null)
            {
                if (legOneConnection.InvokeMode == CloudDialToneInvokeMode.Connected)
                {
                    if (legOneConnection.Device == targetDevice)
                    {
                        // Connected and already on the target: a busy target gives a new Hold in
                        // ToHold. A free target gives a Connected connection that is added to the
                        // store but not returned in ToConnect.
                        if (isTargetDeviceInUse)
                        {
                            result.ToHold.Add(_connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                                legOneConnection.Underlying,
                                CloudDialToneInvokeMode.Hold,
                                request.OriginalRequest.ConferenceId));
                        }
                        else
                        {
                            _connectionStore.CreateCloudDialToneUnsupervisedConnection(legOneConnection.Device,
                                legOneConnection.Underlying,
                                CloudDialToneInvokeMode.Connected,
                                request.OriginalRequest.ConferenceId);
                        }
                    }
                    else
                    {
                        // Connected on another device: a busy target leaves it connected on its
                        // own device. A free target moves it there through ToConnect, flagged as
                        // switching.
                        if (isTargetDeviceInUse)
                        {
                            _connectionStore.CreateCloudDialToneUnsupervisedConnection(legOneConnection.Device,
                                legOneConnection.Underlying,
                                CloudDialToneInvokeMode.Connected,
                                request.OriginalRequest.ConferenceId);
                        }
                        else
                        {
                            result.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                                legOneConnection.Underlying,
                                CloudDialToneInvokeMode.Connected,
                                request.OriginalRequest.ConferenceId);
                            result.ToConnect.IsSwitching = true;
                        }
                    }
                }
                else if (legOneConnection.InvokeMode == CloudDialToneInvokeMode.ExclusiveHeld
                         || legOneConnection.InvokeMode == CloudDialToneInvokeMode.ConferenceHold)
                {
                    // A held leg on the target is connected there through ToConnect. A held leg on
                    // another device is re-created on the target in Hold and returned in ToHold.
                    if (legOneConnection.Device == targetDevice)
                    {
                        result.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                            legOneConnection.Underlying,
                            CloudDialToneInvokeMode.Connected,
                            request.OriginalRequest.ConferenceId);
                    }
                    else
                    {
                        result.ToHold.Add(_connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                            legOneConnection.Underlying,
                            CloudDialToneInvokeMode.Hold,
                            request.OriginalRequest.ConferenceId));
                    }
                }
                else if (legOneConnection.InvokeMode == CloudDialToneInvokeMode.Hold)
                {
                    // A held leg stays held on a busy target without being returned. A free target
                    // connects it through ToConnect. Any other invoke mode, such as Release,
                    // creates nothing.
                    if (isTargetDeviceInUse)
                    {
                        _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                            legOneConnection.Underlying,
                            CloudDialToneInvokeMode.Hold,
                            request.OriginalRequest.ConferenceId);
                    }
                    else
                    {
                        result.ToConnect  = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice,
                            legOneConnection.Underlying,
                            CloudDialToneInvokeMode.Connected,
                            request.OriginalRequest.ConferenceId);
                    }
                }
            }

            if (legTwoConnection != null)
            {
                // legTwoConnection is non-null only when both legs survived. Leg two is then
                // passed back on the original request for release, not re-created.
                request.OriginalRequest.ConnectionToRelease = legTwoConnection;
            }

            if (!result.RequestValid)
            {
                // The reason is set when any leg failed its reply check, even if the other leg was
                // merged.
                result.FailureReason = "One or more appearances failed to be merged into conference";
            }

            return result;
        }
        public override ConnectionStrategyType StrategyType { get; } = ConnectionStrategyType.CloudDialToneUnsupervisedConferenceInstantMessageReceiveStrategy;
    }
}
