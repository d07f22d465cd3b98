/*
 * Builds CallStatus messages for the remote controller as a shout-down button changes state. A
 * session starts when the button leaves Active or Offline and ends when it returns to one of them.
 * During a session the uploader keeps, per C9RefNum, the last stored status, a generated session
 * id and the start time. A message is sent only when it differs from the status stored before the
 * call, and GenerateStatusUpdate returns whatever is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using C9StateMachine;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.DialPadState;
using DrameNix.Common.RemoteControl;
using Google.Protobuf;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;

namespace C9CallTypes.ShoutDown.RemoteControl;

public class ShoutDownRemoteStatusUploader : IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel>
{
    /// <summary>
    /// All three dictionaries are keyed by the button's C9RefNum. _ucid and _duration are always
    /// set and removed together.
    /// </summary>
    private readonly Dictionary<string, CallStatus> _callStatuses;
    private readonly Dictionary<string, string> _ucid;
    private readonly Dictionary<string, DateTime> _duration;
    private readonly IRefreshLoginService _refreshLoginService;
    
    public ShoutDownRemoteStatusUploader(IRefreshLoginService refreshLoginService)
    {
        _refreshLoginService = refreshLoginService;
        _callStatuses = new Dictionary<string, CallStatus>();
        _ucid = new Dictionary<string, string>();
        _duration = new Dictionary<string, DateTime>();
    }

    public void SendStatusUpdate(IRemoteControllerManager remoteControllerManager, ShoutDownViewModel button, 
        ShoutDownState previousState, ShoutDownState currentState, SocketObject socketObject, bool isDelete = false)
    {
        // When the manager cannot send, the call returns before any session data is touched.
        if (!remoteControllerManager.CanSend<CallStatus>()) return;
        
        // Just Generate Remote Event when Active / Offline inital or End 
        if ((previousState.IsActive || previousState.IsOffline) && (currentState.IsActive || currentState.IsOffline)) return;

        _callStatuses.TryGetValue(button.C9RefNum, out var existingCallStatus);
        var sendCallStatus = new CallStatus
        {
            ConnectionId = new ConnectionId { C9RefNumber = button.C9RefNum }

        };
        sendCallStatus.ButtonId = button.Button.Id;
        // Leaving Active or Offline starts a new session: a fresh GUID id, the start time set to
        // now, and a duration of 0.
        if ((previousState.IsActive || previousState.IsOffline))
        {
            _ucid[button.C9RefNum] = Guid.NewGuid().ToString();
            _callStatuses[button.C9RefNum] = sendCallStatus;
            _duration[button.C9RefNum] = DateTime.Now;
            sendCallStatus.CallDurationMillis = 0;
        }
        else
        {
            // A busy-to-busy update with no recorded start (the link could not send when the
            // session began) starts the session here. Example: a start at 10:00:00.000 read at
            // 10:00:02.500 gives 2500.
            if (!_duration.TryGetValue(button.C9RefNum, out var startTime))
            {
                _ucid[button.C9RefNum] = Guid.NewGuid().ToString();
                _duration[button.C9RefNum] = startTime = DateTime.Now;
            }
            sendCallStatus.CallDurationMillis = (long) (DateTime.Now - startTime).TotalMilliseconds;
        }
            
        sendCallStatus.TsNow = _refreshLoginService.LocalTimeEpochMs;

        // A delete skips the state machine and the active-user list and reports a deleted call
        // with release success.
        if (isDelete)
        {
            sendCallStatus.CallStatusCode = StatusCode.CallDeleted;
            sendCallStatus.StatusChangeCode = StatusReason.ReleaseSuccess;
        }
        else
        {
            // The state machine maps the transition to numeric codes. If either code is not a
            // defined enum value, an exception is thrown and nothing is sent.
            var callStatusTransition = CtiShoutDownStateMachine.GetStatus(new CtiShoutDownStatePreconditions(previousState, currentState));
            if (Enum.IsDefined(typeof(StatusCode), callStatusTransition.StatusCode) &&
                Enum.IsDefined(typeof(StatusReason), callStatusTransition.StatusReason))
            {
                sendCallStatus.CallStatusCode = (StatusCode) callStatusTransition.StatusCode;
                sendCallStatus.StatusChangeCode = (StatusReason) callStatusTransition.StatusReason;
            }
            else
            {
                throw new Exception(
                    $"Invalid ShoutDown callStatusTransition PreviousState {previousState} CurrentState {currentState} StatusCode: {callStatusTransition.StatusCode} StatusReason {callStatusTransition.StatusReason}");
            }

            // Your own session is found by a case-insensitive user-name match. If none matches, me
            // is null and every non-gateway session is listed as a far-end user.
            var activeSessions = socketObject.NonGatewaySessions().ToArray();
            var me = activeSessions.FirstOrDefault(x => x.Unamef.Equals(button.UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
            foreach (var userSession in activeSessions.Where(s => s != me).ToList())
            {
                // A group id that is not a number becomes -1, and a user counts as talking only
                // when Mic is exactly "on".
                var groupId = long.TryParse(userSession.Gid, out long groupInt) ? groupInt : -1;
                sendCallStatus.ActiveUsers.Add(new ActiveUser
                {
                    GroupId = groupId,
                    IsFarEnd = true,
                    IsTalking = userSession.Mic == "on",
                    UserId = userSession.Uid
                });
            }
            
        }
        sendCallStatus.Device = button.AudioDeviceType.ToShortString();
        sendCallStatus.ButtonLabel = button.ButtonLabel;
        // An entry is always present here, because both branches above set one for this ref.
        sendCallStatus.UcIdTs = _ucid[button.C9RefNum];
        
        // The speaker is always reported on, the mic is on only in IBusy or AllBusy, and private
        // and onMute are sent as unknown.
        sendCallStatus.CallProperties["userSpeakerOn"] = true.TriStateBool();
        sendCallStatus.CallProperties["userMicOn"] = (currentState.IsIBusy || currentState.IsAllBusy).TriStateBool();
        sendCallStatus.CallProperties["private"] = ((bool?) null).TriStateBool();
        sendCallStatus.CallProperties["onMute"] = ((bool?) null).TriStateBool();

        // Returning to Active or Offline ends the session. If the final status is then sent, the
        // store below puts it back into _callStatuses, so GenerateStatusUpdate still returns it.
        if ((currentState.IsActive || currentState.IsOffline))
        {
            _ucid.Remove(button.C9RefNum);
            _callStatuses.Remove(button.C9RefNum);
            _duration.Remove(button.C9RefNum);
        }
        
        // The comparison is against the status captured at the start of this call, which is null
        // for a ref with nothing stored.
        if (existingCallStatus.HasChanges(sendCallStatus))
        {
            _callStatuses[button.C9RefNum] = sendCallStatus;
            remoteControllerManager.Send(sendCallStatus);
        }
    }

    /// <summary>
    /// Gives the last stored status for the ref, or null when there is none.
    /// </summary>
    public CallStatus GenerateStatusUpdate(string c9Ref)
    {
        _callStatuses.TryGetValue(c9Ref, out var existingCallStatus);
        return existingCallStatus;
    }
}
