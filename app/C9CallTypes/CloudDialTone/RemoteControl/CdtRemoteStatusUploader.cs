/*
 * Builds CallStatus messages for cloud dial tone appearances on each state change, and sends them
 * through the remote controller manager when they differ from the last stored status for that
 * appearance. Three dictionaries keyed by C9RefNum share per-call state: the last stored status, a
 * generated call id, and the start time used for duration. Tracking for a call begins when it
 * leaves idle or offline and is removed when it returns to either state. GenerateStatusUpdate
 * reads the stored status, and status code and reason come from the CTI state machine unless a
 * joined or box-on override applies.
 */
using System;
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common.RemoteControl;
using C9StateMachine;
using QuabeVia.Components.RemoteControl;
using DrameNix.Common.Components.ActivityRecord;
namespace C9CallTypes.CloudDialTone.RemoteControl
{
    public class CdtRemoteStatusUploader : ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel>
    {
        private readonly Dictionary<string, CallStatus> _callStatuses;
        private readonly Dictionary<string, string> _ucid;
        private readonly Dictionary<string, DateTime> _duration;
        private readonly IRefreshLoginService _refreshLoginService;

        public CdtRemoteStatusUploader(IRefreshLoginService refreshLoginService)
        {
            _refreshLoginService = refreshLoginService;
            _callStatuses = new Dictionary<string, CallStatus>();
            _ucid = new Dictionary<string, string>();
            _duration = new Dictionary<string, DateTime>();
        }

        public void SendStatusUpdate(IRemoteControllerManager remoteControllerManager,
            ICdtExtensionAppearanceModel appearance, CdtState previousState, CdtState currentState, 
            bool isDelete = false)
        {
            var send = true;

            // Nothing is built or tracked when the manager cannot send CallStatus, so no id or
            // start time is recorded at that point.
            if (!remoteControllerManager.CanSend<CallStatus>()) return;

            // Transitions among idle and offline, in any direction, produce no update.
            if (previousState.IsIdle || previousState.IsOffline)
            {
                if (currentState.IsIdle || currentState.IsOffline) return;
            }

            // This is read before anything is stored below, so the comparison and the dropping
            // precondition both use the earlier status; it stays null for an untracked appearance.
            _callStatuses.TryGetValue(appearance.C9RefNum, out var previousStatus);

            var status = new CallStatus()
            {
                ConnectionId = new ConnectionId()
                {
                    DialTone = new DialTone()
                    {
                        FarEndNumber = appearance.FarendNumber ?? string.Empty,
                        ExtensionNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty,
                        NearEndNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty
                    }
                },
                ButtonLabel = appearance.ButtonLabel,
                ButtonId = appearance.Id,
                Device = appearance.AudioDeviceType.ToShortString(),
                DialToneInfo = new DialToneInfo()
                {
                    Appearance = appearance.C9RefNum,
                    FarEndName = appearance.FarendName ?? string.Empty,
                    FarEndNumber = appearance.FarendNumber ?? string.Empty,
                    DialedNumber = appearance.FarendNumber ?? string.Empty,
                    NearEndNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty
                },
                TsNow = _refreshLoginService.LocalTimeEpochMs,
                CallProperties =
                {
                    {"userSpeakerOn", appearance.PushToTalk.TriStateBool()},
                    {"userMicOn", appearance.PushToTalk.TriStateBool()},
                    {"private", appearance.ShowPrivacyLock.TriStateBool()},
                    {"onMute", appearance.IsMuted.TriStateBool()},
                    {
                        "disabled", (appearance.JoinedUnsupervisedViaOther || appearance.BoxOnInfo != null).TriStateBool()
                    }
                }
            };

            // Leaving idle or offline starts a new call with a fresh GUID id, this status as
            // baseline and now as start time, and duration is left unset for this first update.
            if (previousState.IsIdle || previousState.IsOffline)
            {
                _ucid[appearance.C9RefNum] = Guid.NewGuid().ToString();
                _callStatuses[appearance.C9RefNum] = status;
                _duration[appearance.C9RefNum] = DateTime.Now;
            }
            else
            {
                // Uses the start time stored when the call left idle or offline; if none was
                // stored (the link could not send then), the call is tracked from now. Example: a
                // start 2.5 s ago gives 2500.
                if (!_duration.TryGetValue(appearance.C9RefNum, out var startTime))
                {
                    _ucid[appearance.C9RefNum] = Guid.NewGuid().ToString();
                    _duration[appearance.C9RefNum] = startTime = DateTime.Now;
                }
                status.CallDurationMillis = (long)(DateTime.Now - startTime).TotalMilliseconds;
            }

            status.UcIdTs = _ucid[appearance.C9RefNum];

            // A delete forces Idle with DroppedByUser whatever the states are, and skips the
            // active user list.
            if (isDelete)
            {
                status.CallStatusCode = StatusCode.Idle;
                status.StatusChangeCode = StatusReason.DroppedByUser;
            }
            else
            {
                // The dropping reason derived from the earlier status is passed to the state
                // machine together with both states.
                var statusChange = CtiCdtStateMachine.GetStatus(new CtiCdtStatePreconditions(previousState, currentState,
                    PreviousDroppingStatus(previousStatus)));

                // A code or reason returned by the state machine that is not defined in StatusCode
                // or StatusReason raises an exception instead of being cast.
                if (Enum.IsDefined(typeof(StatusCode), statusChange.StatusCode)
                    && Enum.IsDefined(typeof(StatusReason), statusChange.StatusReason))
                {
                    // The joined and box-on overrides apply only while the call is active, and
                    // they leave send true, so they bypass the state machine's Send flag.
                    if (appearance.JoinedUnsupervisedViaOther && !currentState.IsIdle && !currentState.IsOffline)
                    {
                        // this is a special case call to override what would otherwise be sent - we send registering
                        // for appearances that have been joined
                        status.CallStatusCode = StatusCode.Registering;
                        status.StatusChangeCode = StatusReason.Registering;
                    }
                    else if (appearance.BoxOnInfo != null && !currentState.IsIdle && !currentState.IsOffline)
                    {
                        // this is a special case call to override what would otherwise be sent - we send box-on
                        // for appearances that are in box-on mode
                        status.CallStatusCode = StatusCode.BoxOn;
                        status.StatusChangeCode = StatusReason.BoxOn;
                    }
                    else
                    {
                        status.CallStatusCode = (StatusCode)statusChange.StatusCode;
                        status.StatusChangeCode = (StatusReason)statusChange.StatusReason;
                        send = statusChange.Send;
                    }
                }
                else
                {
                    throw new Exception(
                        $"Invalid CDT statusChange PreviousState {previousState} CurrentState {currentState} " +
                        $"StatusCode: {statusChange.StatusCode} StatusReason {statusChange.StatusReason}");
                }

                // Unsupervised appearances list peers from the meeting, and all others list peers
                // from the SO session.
                var activePeers = appearance.StateMachine == CloudDialToneStateMachine.Unsupervised
                    ? appearance.ActivePeersFromMeeting
                    : appearance.ActivePeersFromSoSession;
                foreach (var activeUser in activePeers)
                {
                    // A group id that does not parse as a long becomes -1, and a peer counts as
                    // talking only when its Mic is exactly "on".
                    status.ActiveUsers.Add(new ActiveUser()
                    {
                        GroupId = long.TryParse(activeUser.Gid, out var gid) ? gid : -1,
                        IsTalking = activeUser.Mic == "on",
                        UserId = activeUser.Uid
                    });
                }
            }

            // Tracking is cleared once the call ends. The final status is still compared and sent
            // below, but not stored again.
            if (currentState.IsIdle || currentState.IsOffline)
            {
                _ucid.Remove(appearance.C9RefNum);
                _callStatuses.Remove(appearance.C9RefNum);
                _duration.Remove(appearance.C9RefNum);
            }

            // The third argument tells the comparison whether the state itself changed.
            if (QuabeVia.Components.RemoteControl.RemoteControlStrategies.CallStatusExtension.CdtHasChanges(
                previousStatus, status, !previousState.Equals(currentState)))
            {
                // The stored status is refreshed only for active calls, and an unchanged status is
                // neither stored nor sent; when send is false, the status is stored but not sent.
                if (!currentState.IsIdle && !currentState.IsOffline) _callStatuses[appearance.C9RefNum] = status;

                if (send) remoteControllerManager.Send(status);
            }
        }

        private static CtiDropping PreviousDroppingStatus(CallStatus? previousStatus)
        {
            // Maps the earlier status's reason to a dropping precondition: far end, user or peer
            // tandem. Any other reason, or no status at all, gives None.
            if (previousStatus == null)
                return CtiDropping.None;
            switch (previousStatus.StatusChangeCode)
            {
                case StatusReason.DroppedByFarEnd:
                    return CtiDropping.FarEnd;
                case StatusReason.DroppedByUser:
                    return CtiDropping.User;
                case StatusReason.DroppedByPeerTandem:
                    return CtiDropping.Peer;
                default:
                    return CtiDropping.None;
            }
        }

        /// <summary>
        /// Returns null when the reference has no tracked call, for example before it leaves idle
        /// or after it ends.
        /// </summary>
        public CallStatus GenerateStatusUpdate(string c9Ref)
        {
            _callStatuses.TryGetValue(c9Ref, out var status);
            return status;
        }
    }
}
