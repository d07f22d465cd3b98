/*
 * Turns each hoot state-machine result into button display data for a non-multicast hoot: caption
 * text, participant list, audio device reset, view-model state, incoming-call toasts and activity
 * records. Most hooks work from the same snapshot of sessions, filtered to drop gateway,
 * conference and the signed-in user's own sessions. Call history is left empty. Names shown on the
 * button come from GetName, which prefers the button's talker list, then a fixed table of reserved
 * user ids, then the session's own user name.
 */
using Prism.Events;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.DispatcherProvider;
using C9StateMachine;
using DrameNix.Common.Components.UserPreferences;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Events;
using MineTra.Contracts.Gateway.Models;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.DialBoard.SoParsing
{
  public class NonMultiCastHootStateMachineResultHandler : StateMachineResultHandlerBase<NonMultiCastHootViewModel, NonMultiCastHootStateChange>
  {
    private const string RemoteUser = "RemoteUser";
    private const string DialedInUser = "DialedInUser";

    private readonly IEventAggregator _eventAggregator;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> _activityRecordGenerator;

    public NonMultiCastHootStateMachineResultHandler(
      IEventAggregator eventAggregator, 
      IUserInfoCacheService userInfoCacheService, 
      IDispatcherProvider dispatcherProvider, 
      IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> activityRecordGenerator)
      : base(dispatcherProvider)
    {
      _eventAggregator = eventAggregator;
      _userInfoCacheService = userInfoCacheService;
      _activityRecordGenerator = activityRecordGenerator;
    }

    private const int REMOTE_UID = 1;
    private const int DIALED_IN_UID = 2;
    private const int REMOTE_DIALED_IN_UID = 3;
    /// <summary>
    /// Reserved uids 1, 2 and 3 have no talker entry, so GetName falls back to these labels; uid 3
    /// combines both into one string.
    /// </summary>
    private readonly Dictionary<int, string> VIRTUAL_USERS = new Dictionary<int, string>
    {
      { REMOTE_UID, RemoteUser },
      { DIALED_IN_UID, DialedInUser },
      { REMOTE_DIALED_IN_UID, $"{RemoteUser}, {DialedInUser}" }
    };

    protected override void SetButtonContentString(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      var mySessions = socketObject
        .Sessions
        .ExcludeGateway()
        .ExcludeConference()
        .ExcludeUser(_userInfoCacheService.Value.UserName)
        .ToList();

      // Offline and active hoots show no caption.
      if (stateMachineResult.State.IsOffline || stateMachineResult.State.IsActive)
      {
        viewModel.ButtonContentString = string.Empty;
      }
      else
      {
        if (stateMachineResult.State.IsUBusy)
        {
          // Up to two remaining sessions are listed by name, such as "A, B". Three or more give a
          // count such as "3 Talkers". No sessions yield an empty string.
          viewModel.ButtonContentString = mySessions.Count <= 2 ? string.Join(", ", mySessions.Take(2).Select(s => GetName(viewModel, s))) : $"{mySessions.Count} Talkers";
        }

        // This check is not chained to the IsUBusy check, so when both flags are set "Hoot Active"
        // overwrites the talker caption.
        if (stateMachineResult.State.IsIBusy)
        {
          viewModel.ButtonContentString = "Hoot Active";
        }
        else if (stateMachineResult.State.IsAllBusy)
        {
          viewModel.ButtonContentString = mySessions.Count <= 2 ? string.Join(", ", mySessions.Take(2).Select(s => GetName(viewModel, s))) : $"{mySessions.Count} Talkers";
        }
      }
    }

    protected override void SetPresence(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      // The list is cleared first so it holds only the current snapshot, not sessions from earlier
      // updates.
      viewModel.Participants.Clear();
      var mySessions = socketObject
        .Sessions
        .ExcludeGateway()
        .ExcludeConference()
        .ExcludeUser(_userInfoCacheService.Value.UserName)
        .ToList();

      // The user's own session is removed again by its cached session id, on top of the user-name
      // filter above.
      viewModel.Participants.AddRange(mySessions.Where(x => !x.Id.Equals(_userInfoCacheService.Value.SessionId)));
    }

    protected override void SetDevice(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      // Without a session for the signed-in user the device is reset; when one exists the current
      // device is kept.
      if (socketObject.Sessions.MatchUserSession(_userInfoCacheService.Value.UserName) == null)
      {
        viewModel.AudioDeviceType = AudioDeviceTarget.None;
      }
    }

    protected override void SetState(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      viewModel.SetState(stateMachineResult.State, socketObject);
    }

    protected override void SetCallHistory(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
    }

    protected override void HandlePopupNotificationBalloon(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      // A toast opens on entering UBusy unless the previous state was AllBusy, and closes on
      // leaving UBusy; the toast text is whatever ButtonContentString the view model holds at this
      // point.
      if (stateMachineResult.State.IsUBusy && !viewModel.PreviousState.IsAllBusy)
      {
        _eventAggregator.GetEvent<IncomingCall>().Publish(new IncomingCallInfo(CallType.Hoot, viewModel.C9RefNum, viewModel.ButtonLabel,  viewModel.ButtonContentString, viewModel.AllowPopupNotification, false));
      }
      else if (!stateMachineResult.State.IsUBusy && viewModel.PreviousState.IsUBusy)
      {
        _eventAggregator.GetEvent<IncomingCallCloseToast>().Publish(new IncomingCallCloseToastInfo(viewModel.C9RefNum));
      }
    }

    protected override void GenerateActivityRecord(NonMultiCastHootViewModel viewModel, NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
    {
      _activityRecordGenerator.GenerateActivityRecord(viewModel.AudioDeviceType, viewModel.PreviousAudioDevice, socketObject, viewModel.LastReceivedSo, viewModel.PreviousState, socketObject.RecordingFileName(), stateMachineResult, viewModel);
    }

    protected override string GetName(NonMultiCastHootViewModel viewModel, Session session)
    {
      // Talkers are matched by comparing their string UserId with the session's Uid rendered as
      // text.
      string subscriber = viewModel.Button.Talkers.FirstOrDefault(t => t.UserId == session.Uid.ToString())?.LastName;
      if (subscriber == null && VIRTUAL_USERS.ContainsKey(session.Uid))
      {
        subscriber = VIRTUAL_USERS[session.Uid];
      }
      return subscriber ?? session.Uname;
    }
  }
}
