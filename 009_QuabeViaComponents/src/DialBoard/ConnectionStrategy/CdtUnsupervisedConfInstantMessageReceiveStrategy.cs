/*
 * Settles both legs of a completed conference transfer after the merge. Each leg's connection is
 * taken out of the store. A leg whose socket entry reports anything but "success" is re-created on
 * hold, marks the result invalid and drops out. The survivor, or leg one when both survive, is
 * then re-created on the device of the leg hosting the conference, either to be connected or on
 * hold. A second survivor is handed back through the original request for release. The outcome
 * stays Success even when the request is marked invalid.
 */
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using System.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedConfInstantMessageReceiveStrategy : ConnectionStrategyBase<CdtUnsupervisedConfInstantMessageReceiveRequest, CdtUnsupervisedConfInstantMessageReceiveResult>
    {
        private readonly IConnectionStore _connectionStore;

        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        private readonly IAudioDeviceManager _audioDeviceManager;

        public CdtUnsupervisedConfInstantMessageReceiveStrategy(IConnectionStore connectionStore,
            IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _userPreferenceCacheService = userPreferenceCacheService;
            _audioDeviceManager = audioDeviceManager;
        }

        public override CdtUnsupervisedConfInstantMessageReceiveResult Execute(CdtUnsupervisedConfInstantMessageReceiveRequest request)
        {
            // Starts as success and valid. Only a failed leg below clears RequestValid, and
            // Outcome is never changed afterwards.
            var resultData = new CdtUnsupervisedConfInstantMessageReceiveResult
            {
                Outcome = ConnectionResultOutcome.Success, RequestValid = true
            };

            // Either lookup may return null, and that leg is then skipped below.
            var conn1 = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegOneConnection.Id);
            var conn2 = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegTwoConnection.Id);

            if (conn1 != null)
            {
                // The leg is removed before any re-creation, so it does not sit in the store next
                // to its replacement.
                _connectionStore.RemoveConnection(conn1);
                // With no socket entry for leg one, the leg is treated as merged and survives.
                if (request.OriginalRequest.SfuSocketIds.TryGetValue(request.OriginalRequest.LegOneModel.C9RefNum, out var sfu))
                {
                    if (sfu.Message?.Result != "success")
                    {
                        resultData.RequestValid = false;
                        // If leg two is a child of leg one, it is detached before leg one is
                        // re-created on hold.
                        if (conn2 != null && conn2.Parent == conn1)
                        {
                            ((ParentConnectionBase)conn1).Remove(conn2);
                        }
                        resultData.ToHold.Add(_connectionStore.CreateFrom(conn1, conn1.Device, CloudDialToneInvokeMode.HoldPseudo));
                        // Clearing conn1 keeps the failed leg out of the connect and release
                        // choice below.
                        conn1 = null;
                    }
                }
            }

            if (conn2 != null)
            {
                _connectionStore.RemoveConnection(conn2);
                
                // Leg two is checked only when a socket entry exists for it, as for leg one.
                // A null message counts as failure.
                if (request.OriginalRequest.SfuSocketIds.TryGetValue(request.OriginalRequest.LegTwoModel.C9RefNum, out var sfu2) && sfu2.Message?.Result != "success")
                {
                    resultData.RequestValid = false;
                    // conn1 is already null here if leg one failed, so detaching only happens when
                    // leg one survived.
                    if (conn1 != null && conn2.Parent == conn1)
                    {
                        ((ParentConnectionBase)conn1).Remove(conn2);
                    }
                    resultData.ToHold.Add(_connectionStore.CreateFrom(conn2, conn2.Device, CloudDialToneInvokeMode.HoldPseudo));
                    conn2 = null;
                }
            }

            CloudDialToneConnection toConnect = null;
            CloudDialToneConnection toRelease = null;

            // Both legs merged: leg two is detached from leg one, leg one is connected and leg two
            // is released.
            if (conn1 != null && conn2 != null)
            {
                ((ParentConnectionBase)conn1).Remove(conn2);
                toConnect = conn1;
                toRelease = conn2;
            }
            else
            {
                // One survivor or none. With none, toConnect stays null and nothing is created
                // below.
                toConnect = conn1 ?? conn2;
            }

            // The target is the device of the leg that hosts the conference in either host mode.
            // If leg one is not a host, leg two's device is used.
            var targetDevice = request.OriginalRequest.LegOneConnection.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost ||
                               request.OriginalRequest.LegOneConnection.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost
                ? request.OriginalRequest.LegOneConnection.Device
                : request.OriginalRequest.LegTwoConnection.Device;

            // Read after both legs were removed from the store, so neither leg counts itself as
            // active.
            var activeConnectionOnDevice = _connectionStore.GetAllConnections().Any(c => c.IsActive && c.Device == targetDevice);

            if (toConnect != null)
            {
                // Pseudo survivor on the target device: it is re-created on hold if something else
                // is active there, otherwise re-created without becoming ToConnect. On another
                // device, it stays there when the target is busy, or else moves to the target as a
                // switching connection.
                if (toConnect.InvokeMode == CloudDialToneInvokeMode.Pseudo)
                {
                    if (toConnect.Device == targetDevice)
                    {
                        if (activeConnectionOnDevice)
                        {
                            resultData.ToHold.Add(_connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.HoldPseudo, request.OriginalRequest.ConferenceId));
                        }
                        else
                        {
                            _connectionStore.CreateCloudDialToneUnsupervisedConnection(toConnect.Device, toConnect.Underlying,  CloudDialToneInvokeMode.Pseudo, request.OriginalRequest.ConferenceId);
                        }
                    }
                    else if (activeConnectionOnDevice)
                    {
                        _connectionStore.CreateCloudDialToneUnsupervisedConnection(toConnect.Device, toConnect.Underlying, CloudDialToneInvokeMode.Pseudo, request.OriginalRequest.ConferenceId);
                    }
                    else
                    {
                        resultData.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.Pseudo, request.OriginalRequest.ConferenceId);
                        resultData.ToConnect.IsSwitching = true;
                    }
                }
                else if (toConnect.InvokeMode == CloudDialToneInvokeMode.ConferenceCloudToneHost || toConnect.InvokeMode == CloudDialToneInvokeMode.PseudoConferenceCloudToneHost)
                {
                    if (toConnect.Device == targetDevice)
                    {
                        resultData.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.Pseudo, request.OriginalRequest.ConferenceId);
                    }
                    else
                    {
                        resultData.ToHold.Add(_connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.HoldPseudo, request.OriginalRequest.ConferenceId));
                    }
                }
                else if (toConnect.InvokeMode == CloudDialToneInvokeMode.HoldPseudo)
                {
                    if (activeConnectionOnDevice)
                    {
                        _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.HoldPseudo, request.OriginalRequest.ConferenceId);
                    }
                    else
                    {
                        resultData.ToConnect = _connectionStore.CreateCloudDialToneUnsupervisedConnection(targetDevice, toConnect.Underlying, CloudDialToneInvokeMode.Pseudo, request.OriginalRequest.ConferenceId);
                    }
                }
            }

            if (toRelease != null)
            {
                // The second survivor is passed back by writing onto the original request, not
                // through the result.
                request.OriginalRequest.ConnectionToRelease = toRelease;
            }

            if (!resultData.RequestValid)
            {
                // Set only for invalid requests; Outcome remains Success.
                resultData.FailureReason = "One or more appearances failed to be merged into conference";
            }

            return resultData;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.StandardUnsupervisedConfInstantMessageReceive;
    }
}
