using C9CallTypes.Hoot;
using C9StateMachine;
using QuabeVia.Components.DialBoard.SoParsing;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts.ActivityRecord;

namespace C9CallTypes.Hoot.SoParsing
{
    /// <summary>
    /// Turns a non-multicast hoot state-machine result into view-model updates: button text,
    /// participants, device, state, popup toasts and an activity record. Sessions shown to the user
    /// leave out the gateway, conference and the user's own sessions. Talker names come first from
    /// the button's Talkers list matched by user id, then from fixed names for Uids 1 to 3, and
    /// otherwise from the session's Uname.
    /// </summary>
    public class NonMultiCastHootStateMachineResultHandler : StateMachineResultHandlerBase<NonMultiCastHootViewModel,
        NonMultiCastHootStateChange>
    {
        private const string RemoteUser = "RemoteUser";
        private const string DialedInUser = "DialedInUser";

        private readonly IEventAggregator _eventAggregator;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly DrameNix.Contracts.ActivityRecord.IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> _activityRecordGenerator;


        /// <summary>
        /// Uids 1, 2 and 3 map to fixed display names in GetName when no talker matches; 3 gives
        /// "RemoteUser, DialedInUser".
        /// </summary>
        private const int REMOTE_UID = 1;
        private const int DIALED_IN_UID = 2;
        private const int REMOTE_DIALED_IN_UID = 3;

        private readonly Dictionary<int, string> VIRTUAL_USERS = new Dictionary<int, string>
        {
            {REMOTE_UID, RemoteUser},
            {DIALED_IN_UID, DialedInUser},
            {REMOTE_DIALED_IN_UID, RemoteUser + ", " + DialedInUser}
        };

        public NonMultiCastHootStateMachineResultHandler(
            IEventAggregator eventAggregator,
            IUserInfoCacheService userInfoCacheService,
            IDispatcherProvider dispatcherProvider,
            DrameNix.Contracts.ActivityRecord.IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> activityRecordGenerator) : base(dispatcherProvider)
        {
            _eventAggregator = eventAggregator;
            _userInfoCacheService = userInfoCacheService;
            _activityRecordGenerator = activityRecordGenerator;
        }

        protected override void SetButtonContentString(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            var neighbors = _userInfoCacheService.Value.NeighborArr.Select(arr => arr.NbrUsername).ToList();

            // Only other parties remain: gateway, conference and the user's own sessions are
            // dropped before talkers are counted or named.
            var sessions = socketObject.Sessions.
                ExcludeGateway().
                ExcludeConference().
                ExcludeUser(_userInfoCacheService.Value.UserName).
                ToList();

            // Offline and Active clear the text and stop here; the remaining states are checked in
            // turn.
            if (stateMachineResult.State.IsOffline || stateMachineResult.State.IsActive)
            {
                viewModel.ButtonContentString = string.Empty;
                return;
            }

            // UBusy has no return, so if IsIBusy is also true its text overwrites this one. Up to
            // two sessions are named and joined, for example "Smith, RemoteUser"; zero sessions
            // give an empty string, and three give "3 Talkers".
            if (stateMachineResult.State.IsUBusy)
            {
                viewModel.ButtonContentString = sessions.Count <= 2
                    ? string.Join(", ", sessions.Take(2).Select(s => GetName(viewModel, s)))
                    : $"{sessions.Count} Talkers";
            }

            if (stateMachineResult.State.IsIBusy)
            {
                viewModel.ButtonContentString = "Hoot Active";
                return;
            }

            // AllBusy uses the same naming rule as UBusy.
            if (stateMachineResult.State.IsAllBusy)
            {
                viewModel.ButtonContentString = sessions.Count <= 2
                    ? string.Join(", ", sessions.Take(2).Select(s => GetName(viewModel, s)))
                    : $"{sessions.Count} Talkers";
            }
        }

        protected override void SetPresence(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            // Participants are rebuilt from scratch on each result instead of being merged with
            // the earlier list.
            viewModel.Participants.Clear();

            var sessions = socketObject.Sessions.
                ExcludeGateway().
                ExcludeConference().
                ExcludeUser(_userInfoCacheService.Value.UserName).
                ToList();

            // This also drops any session whose Id equals the user's own SessionId, in addition to
            // the username filter above.
            viewModel.Participants.AddRange(sessions.Where(x => !x.Id.Equals(_userInfoCacheService.Value.SessionId)));
        }

        protected override void SetDevice(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            // The device is cleared only when the user has no session; otherwise it is left
            // unchanged here.
            var session = socketObject.Sessions.MatchUserSession(_userInfoCacheService.Value.UserName);

            if (session == null)
            {
                viewModel.AudioDeviceType = MineTra.Contracts.AudioDeviceTarget.None;
            }
        }

        protected override void SetState(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            viewModel.SetState(stateMachineResult.State, socketObject);
        }

        /// <summary>
        /// Left empty, so this handler writes no call history.
        /// </summary>
        protected override void SetCallHistory(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {

        }

        protected override void HandlePopupNotificationBalloon(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            // A toast opens on entering UBusy unless the previous state was AllBusy, and a
            // close-toast event is sent when UBusy is left.
            if (stateMachineResult.State.IsUBusy && !viewModel.PreviousState.IsAllBusy)
            {
                _eventAggregator.GetEvent<IncomingCall>().Publish(
                    new IncomingCallInfo(CallType.Hoot, viewModel.C9RefNum, viewModel.ButtonLabel,
                        viewModel.ButtonContentString, viewModel.AllowPopupNotification, false));
            }
            else if (!stateMachineResult.State.IsUBusy && viewModel.PreviousState.IsUBusy)
            {
                _eventAggregator.GetEvent<IncomingCallCloseToast>().Publish(
                    new IncomingCallCloseToastInfo(viewModel.C9RefNum));
            }
        }

        protected override void GenerateActivityRecord(NonMultiCastHootViewModel viewModel,
            NonMultiCastHootStateChange stateMachineResult, SocketObject socketObject)
        {
            // This passes both the current and previous device and socket object. The previous
            // socket object is still the old one because HootSoParsingService updates
            // LastReceivedSo only after handling.
            _activityRecordGenerator.GenerateActivityRecord
            (
                viewModel.AudioDeviceType,
                viewModel.PreviousAudioDevice,
                socketObject,
                viewModel.LastReceivedSo,
                viewModel.PreviousState,
                socketObject.RecordingFileName(),
                stateMachineResult,
                viewModel
            );
        }

        protected override string GetName(NonMultiCastHootViewModel viewModel, Session session)
        {
            // If Talkers is null, no talker matches, or the match has a null LastName, the name is
            // null. Uid is compared as text against UserId, so Uid 42 matches "42".
            var name = viewModel.Button.Talkers?.FirstOrDefault(t => t.UserId == session.Uid.ToString())?.LastName;

            if (name == null)
            {
                // Real users with no usable talker name fall back to the session's own Uname.
                if (!VIRTUAL_USERS.ContainsKey(session.Uid)) return session.Uname;

                name = VIRTUAL_USERS[session.Uid];
            }

            return name;
        }
    }
}
