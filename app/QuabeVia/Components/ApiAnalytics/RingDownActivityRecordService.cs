/*
 * Turns ring-down call state transitions into activity-record notes and hands them to the
 * activity-record string service. UpdateRingDownActivityRecord picks one action from each
 * transition; that method, GenerateActivityRecord, and the rollover, recording-change,
 * device-toggle and log-off paths each build a comma-separated key=value note and pass it through
 * UpdateDbActivityRecord, which appends timing fields. For each button reference number,
 * _activeArRecords holds the call record string built when a record starts, and every later note
 * for that button reuses it. _previousAr holds the last action that did not stop the record, so a
 * repeated connect can be dropped. A start must therefore come before connect, ptt or stop notes,
 * and a stop clears both entries.
 */
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9StateMachine;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Core;
using C9Logging.Contracts;
using C9CallTypes.RingDown.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    /// <summary>
    /// All state is keyed by button.C9RefNum, so two buttons that report the same reference number
    /// share one open record.
    /// </summary>
    public class RingDownActivityRecordService : IRingDownActivityRecordService
    {
        #region Private Members
        // ArAction Enum
        private enum ArAction
        {
            None,
            /// <summary>
            /// Start* values produce cr=start and build a fresh call record string. Connect
            /// produces cr=connect and PttAllBusy produces cr=ptt with event 3; both reuse the open
            /// string. Stop* values produce cr=stop and close the record.
            /// </summary>
            StartInit,
            Connect,
            StartAccept,
            StartBarge,
            StartHold,
            PttAllBusy,
            StopAuto,
            StopUser,
            StopHold,
            StopPeer,
        }
        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IGatewayService _gatewayService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Used here only as the clock: local and server epoch milliseconds, the round-trip time,
        /// and the ts= stamp string.
        /// </summary>
        private readonly IRefreshLoginService _serverTimeSynchronizer;
        /// <summary>
        /// Receives every finished note, and also supplies the Guid used by SetGatewayUcId.
        /// </summary>
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        private readonly IAssemblyService _assemblyService;
        /// <summary>
        /// Sessions whose Fname equals this, ignoring case, are left out of the users= participant
        /// list.
        /// </summary>
        private const string Gateway = "GATEWAY";
        #endregion

        // Stores the active AR records and corresponding button labels
        private readonly Dictionary<string, string> _activeArRecords = new Dictionary<string, string>();
        // Stores the latest AR state added to active AR records as a string
        private readonly Dictionary<string, string> _previousAr = new Dictionary<string, string>();

        /// <summary>
        /// Only stores dependencies; no record exists for any button until a start action arrives.
        /// </summary>
        public RingDownActivityRecordService(ILogService logService,
            IUserInfoCacheService userInfoCacheService,
            IGatewayService gatewayService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRefreshLoginService serverTimeSynchronizer,
            IActivityRecordStringService dbActivityRecordStringService,
            IAssemblyService assemblyService,
            IEventAggregator eventAggregator)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _gatewayService = gatewayService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _serverTimeSynchronizer = serverTimeSynchronizer;
            _dbActivityRecordStringService = dbActivityRecordStringService;
            _assemblyService = assemblyService;
        }
        #region Public Members
        // Update AR Event
        public void UpdateRingDownActivityRecord(
            RingDownState state,
            ButtonArr button,
            RingDownTransitionAction[] actions,
            SocketObject socketObject,
            AudioDeviceTarget previousDeviceTarget,
            AudioDeviceTarget audioDeviceTarget,
            List<FarEndUserInformation> endUsers,
            string ucId,
            bool activeUserChanged,
            bool recording)
        {
            // Actions are checked in a fixed priority order and the first match wins, then the
            // method returns. A transition carrying both ArStartInit and a stop action therefore
            // logs only the start.
            if (actions.Contains(RingDownTransitionAction.ArStartInit))
            {
                GenerateActivityRecord(ArAction.StartInit, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);
                return;
            }

            // A connect with no open record first opens one, so the connect note always has a call
            // record string to embed. GenerateActivityRecord still drops the connect if the last
            // recorded action for this button was also a connect.
            if (actions.Contains(RingDownTransitionAction.ArConnect))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    GenerateActivityRecord(ArAction.StartInit, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);
                }

                GenerateActivityRecord(ArAction.Connect, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            // Accept, barge and hold each open a fresh record with their own event name; an entry
            // still open is logged as an error and replaced.
            if (actions.Contains(RingDownTransitionAction.ArStartAccept))
            {
                GenerateActivityRecord(ArAction.StartAccept, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);
                return;
            }

            if (actions.Contains(RingDownTransitionAction.ArStartBarge))
            {
                GenerateActivityRecord(ArAction.StartBarge, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);
                return;
            }

            if (actions.Contains(RingDownTransitionAction.ArStartHold))
            {
                GenerateActivityRecord(ArAction.StartHold, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);
                return;
            }

            // A stop is ignored when there is no usable call record string, so no stop note is
            // written for a call that never started. A missing key logs a warning, while a stored
            // null is skipped silently.
            if (actions.Contains(RingDownTransitionAction.ArStopAuto))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    return;
                }

                GenerateActivityRecord(ArAction.StopAuto, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            if (actions.Contains(RingDownTransitionAction.ArStopHold))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    return;
                }

                GenerateActivityRecord(ArAction.StopHold, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            if (actions.Contains(RingDownTransitionAction.ArStopUser))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    return;
                }

                GenerateActivityRecord(ArAction.StopUser, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            if (actions.Contains(RingDownTransitionAction.ArStopPeer))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    return;
                }

                GenerateActivityRecord(ArAction.StopPeer, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            // A ptt note is written for an explicit ArPttAllBusy, or when the active user changes
            // while the state is GRing or AllBusy, and again only when a record is open.
            if (actions.Contains(RingDownTransitionAction.ArPttAllBusy) ||
                (activeUserChanged && (state.Equals(RingDownState.GRing) || state.Equals(RingDownState.AllBusy))))
            {
                if (TryAndGetCallRecordString(button) == null)
                {
                    return;
                }

                GenerateActivityRecord(ArAction.PttAllBusy, button, audioDeviceTarget, socketObject, endUsers, ucId, recording);

                return;
            }

            // This logic is for G2R to G2R state change Record logic. For example the ptt portion of an Incoming call
            // that ends up moving g2r beneath the incoming call indicator
            if (state.Equals(RingDownState.AllBusy) && previousDeviceTarget != audioDeviceTarget)
            {
                // Reached only when none of the Ar* actions matched. It closes the record on the
                // old device and opens one on the new device.
                GenerateToggleDeviceActivityRecords(socketObject, button, previousDeviceTarget, audioDeviceTarget, endUsers, ucId, recording);
            }
        }

        /// <summary>
        /// AppTrader version of CallChannel.GenerateActivityRecord
        /// Logic was copied at the time of creation but may have diverged since then
        /// </summary>
        private void GenerateActivityRecord(
            ArAction action,
            ButtonArr button,
            AudioDeviceTarget audioDeviceTarget,
            SocketObject socketObject,
            IEnumerable<FarEndUserInformation> endUsers,
            string ucId,
            bool recording)
        {
            // This event might be a consequence of Play&Record so we need to filter out duplicates if state gets changed right away
            if (action == ArAction.Connect && IsPreviousArConnect(button.C9RefNum))
            {
                return;
            }
            // crEvent stays empty for Connect, which yields "crEvent=," in the note.
            string crAction = string.Empty;
            string crEvent = string.Empty;
            string fileName = socketObject.RecFilename;
            // The opus marker is added only when a recording file name is present and the codec
            // preference has OpusVad on.
            string opusOption = !string.IsNullOrWhiteSpace(fileName) && _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            int iFace = audioDeviceTarget.ToiFace();

            var userInfo = _userInfoCacheService.Value;
            // Only these non-gateway sessions feed the users= list.
            var farSessions = socketObject.Sessions.Where(x => !x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            // groupId is the Gid of the session whose Unamef matches the logged-in user's name,
            // ignoring case; it is null when no session matches.
            var groupId = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))?.Gid;

            switch (action)
            {
                case ArAction.StartInit:
                    // Each Start* case replaces the stored string for this button, so its start
                    // note carries the new ucID and ts values.
                    if (!TryAndGenerateCallRecordString(button, ucId, recording, audioDeviceTarget, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }

                    crAction = "start";
                    crEvent = "Initiated";
                    break;
                case ArAction.StartAccept:
                    if (!TryAndGenerateCallRecordString(button, ucId, recording, audioDeviceTarget, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    crAction = "start";
                    crEvent = "Answered";
                    break;
                case ArAction.StartBarge:
                    if (!TryAndGenerateCallRecordString(button, ucId, recording, audioDeviceTarget, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    crAction = "start";
                    crEvent = "BargeIn";
                    break;
                case ArAction.StartHold:
                    if (!TryAndGenerateCallRecordString(button, ucId, recording, audioDeviceTarget, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    crAction = "start";
                    crEvent = "offHold";
                    break;
                // Connect and every case below it reuse the string already stored and do not
                // regenerate it.
                case ArAction.Connect:
                    crAction = "connect";
                    break;
                case ArAction.PttAllBusy:
                    crAction = "ptt";
                    crEvent = "3";
                    break;
                case ArAction.StopAuto:
                    crAction = "stop";
                    crEvent = "AutoRelease";
                    break;
                case ArAction.StopUser:
                    crAction = "stop";
                    crEvent = "UserRelease";
                    break;
                case ArAction.StopHold:
                    crAction = "stop";
                    crEvent = "onHold";
                    break;
                case ArAction.StopPeer:
                    crAction = "stop";
                    crEvent = "PeerRelease";
                    break;
            }

            // Read after the switch so that start actions pick up the string they just generated.
            // It may be null, and string.Format renders null as empty text.
            var cr = TryAndGetCallRecordString(button);

            // Far sessions with the mic "on" become "name(uid)" entries joined by ';'. For
            // example, sessions alice/7 and bob/9 give "alice(7);bob(9)", and the list is empty
            // when no mic is on.
            List<string> micList = farSessions.Where(x => x.Mic == "on").Select(x => string.Format("{0}({1})", x.Uname, x.Uid)).ToList();
            string participantString = string.Join(";", micList);

            // Both branches produce the same "crEvent=," when crEvent is empty, so the field is
            // always present.
            string events = string.IsNullOrEmpty(crEvent) ? $"crEvent={string.Empty}," : $"crEvent={crEvent},";

            string files = string.IsNullOrWhiteSpace(fileName) ? $"file={string.Empty}," : $"file={fileName},";

            // Example: StopUser with file "a.wav", OpusVad on, iface 2 and a stored string
            // "ucID=u1,...,ts=100" gives
            // "cr=stop,crEvent=UserRelease,file=a.wav,ext=opus,iface=2,ucID=u1,...,ts=100,users=alice(7)".
            // The comma after {5} is needed because the stored string has no trailing comma.
            string notes = string.Format("cr={0},{1}{2}{3}iface={4},{5},users={6}",
                                crAction,
                                events,
                                files,
                                opusOption,
                                iFace,
                                cr,
                                participantString);

            UpdateDbActivityRecord(button.C9RefNum, button.ButtonLabel, notes, endUsers, groupId, fileName);

            // Stop actions close the record for this button in both dictionaries. Any other action
            // leaves it open and stores its cr value, which IsPreviousArConnect reads on the next
            // connect.
            if (action == ArAction.StopAuto || action == ArAction.StopUser || action == ArAction.StopHold || action == ArAction.StopPeer)
            {
                _activeArRecords.Remove(button.C9RefNum);
                _previousAr.Remove(button.C9RefNum);
            }
            else
            {
                _previousAr[button.C9RefNum] = crAction;
            }
        }
        /// <summary>
        /// Virtual file name has changed (i.e. rolling file on G2G or new file on stop&restart).
        /// Stop current logging record and start another one.
        /// </summary>
        public void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, List<FarEndUserInformation> endUsers, string groupId, string ucId, DeviceFailureFlag deviceFailureFlag)
        {
            // registered for recording
            string buttonC9RefNum = button.C9RefNum;

            // EndRecord
            string lastEcho = TryAndGetCallRecordString(button);
            // Removed before regeneration so that TryAndGenerateCallRecordString finds no leftover
            // entry and logs no error; lastEcho keeps the old string for the stop note.
            _activeArRecords.Remove(button.C9RefNum);
            string lastCallRecordString = lastEcho;
            var label = button.ButtonLabel;

            // Unlike GenerateActivityRecord, the opus marker here depends only on the preference
            // and not on whether a file name is present.
            string opusOption = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            var iFace = audioDeviceTarget.ToiFace();

            // The stop note leaves file empty. If no string was open, the null interpolates as
            // empty text, so the note ends right after "iface=n,".
            var endNotes = $"cr=stop,crEvent=recFileChg," +
                            $"file=," +
                            $"{opusOption}" +
                            $"iface={iFace}," +
                            $"{lastCallRecordString}";

            // The stop note is written before the new record is built, so it always reaches the
            // store even if the start below is skipped.
            UpdateDbActivityRecord(buttonC9RefNum, label, endNotes, endUsers, groupId, recordingFile);
            // Only the start note names the new file: "file=x.wav," or "file=," when the name is
            // blank.
            string fileName = string.IsNullOrWhiteSpace(recordingFile) ? $"file={string.Empty}," : $"file={recordingFile},";

            // StartRecord
            TryAndGenerateCallRecordString(button, ucId, true, audioDeviceTarget, deviceFailureFlag);
            // The string was regenerated with recording forced on, so it always carries rOpt=1.
            var callRecordString = TryAndGetCallRecordString(button);
            // The string is null only when ucId was empty. The stop note is already written, and
            // in that case no start note follows.
            if (string.IsNullOrEmpty(callRecordString))
            {
                _logService.Error("RingDown AR: Rolling a file with no active Ars. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                return;
            }

            var startNotes = $"cr=start,crEvent=recFileChg," +
                             $"{fileName}" +
                             $"{opusOption}" +
                             $"iface={iFace}," +
                             $"{callRecordString}";

            UpdateDbActivityRecord(buttonC9RefNum, label, startNotes, endUsers, groupId, recordingFile);
        }
        /// <summary>
        /// Called whenever isRecordingRequested changes. Stop current logging record and start another one
        /// to generate a fail to record or start of record logging event.
        /// </summary>
        public void RecordingOnDemandChanged(
            ButtonArr button,
            AudioDeviceTarget audioDeviceTarget,
            SocketObject socketObject,
            List<FarEndUserInformation> endUsers,
            string ucId)
        {
            // registered for recording
            string buttonC9RefNum = button.C9RefNum;

            // EndRecord
            string lastEcho = TryAndGetCallRecordString(button);
            // As in rollover, the entry is removed first so that regeneration logs no
            // active-record error.
            _activeArRecords.Remove(button.C9RefNum);
            string lastCallRecordString = lastEcho;
            var label = button.ButtonLabel;

            string opusOption = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";

            int iFace = audioDeviceTarget.ToiFace();

            var userInfo = _userInfoCacheService.Value;
            var groupId = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))?.Gid;
            string fileName = socketObject.RecFilename;
            // A non-blank RecFilename counts as recording started. For example, "call.wav" gives
            // crEvent=RecordingStart and rOpt=1, while a blank name gives RecordingStop and
            // rOpt=0.
            var isSuccess = !string.IsNullOrWhiteSpace(fileName);
            string crEvent = isSuccess ? "RecordingStart" : "RecordingStop";
            // The stop note always has an empty file field.
            string runningFile = $"file={string.Empty},";
            // The start note names the file only on success, matching the rOpt value of the new
            // string.
            string endFile = isSuccess ? $"file={fileName}," : $"file={string.Empty},";

            // Both the stop note and the start note carry the same crEvent, so the pair shows
            // which way the recording changed.
            var endNotes = $"cr={"stop"},crEvent={crEvent}," +
                            $"{runningFile}" +
                            $"{opusOption}" +
                            $"iface={iFace}," +
                            $"{lastCallRecordString}";

            UpdateDbActivityRecord(buttonC9RefNum, label, endNotes, endUsers, groupId, fileName);

            // StartRecord
            TryAndGenerateCallRecordString(button, ucId, isSuccess, audioDeviceTarget, socketObject.DeviceFailureFlag);
            // A null string here again means ucId was empty; the stop note has been written
            // already, and no start note follows.
            var callRecordString = TryAndGetCallRecordString(button);
            if (string.IsNullOrEmpty(callRecordString))
            {
                _logService.Error("RingDown AR: Rolling a file with no active Ars. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                return;
            }

            var startNotes = $"cr={"start"},crEvent={crEvent}," +
                             $"{endFile}" +
                             $"{opusOption}" +
                             $"iface={iFace}," +
                             $"{callRecordString}";

            UpdateDbActivityRecord(buttonC9RefNum, label, startNotes, endUsers, groupId, fileName);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// AppTrader version of CallChannel.ToggleDeviceActivityRecords
        /// Logic was copied at the time of creation but may have diverged since then
        /// </summary>
        private void GenerateToggleDeviceActivityRecords(
            SocketObject socketObject,
            ButtonArr button,
            AudioDeviceTarget previousAudioDeviceTarget,
            AudioDeviceTarget audioDeviceTarget,
            List<FarEndUserInformation> endUsers,
            string ucId,
            bool recording)
        {
            var userInfo = _userInfoCacheService.Value;
            var groupId = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))?.Gid;

            string fileName = socketObject.RecFilename;
            string buttonC9RefNum = button.C9RefNum;
            string lastEcho = TryAndGetCallRecordString(button);
            // Removed first, as in rollover, so that regeneration logs no active-record error.
            _activeArRecords.Remove(button.C9RefNum);
            string lastCallRecordString = lastEcho;
            var label = button.ButtonLabel;

            var opusOption = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            // The stop note reports the interface being left, and the start note reports the new
            // one.
            var previousIFaceValue = previousAudioDeviceTarget.ToiFace();

            var endNotes = $"cr=stop,crEvent=toggleDevice," +
                            $"file=," +
                            $"{opusOption}" +
                            $"iface={previousIFaceValue}," +
                            $"{lastCallRecordString}";

            // The stop note for the old device is written before the new record is built.
            UpdateDbActivityRecord(buttonC9RefNum, label, endNotes, endUsers, groupId, fileName);

            // Only the start note names the socket's recording file.
            string audioFile = string.IsNullOrWhiteSpace(fileName) ? $"file={string.Empty}," : $"file={fileName},";
            var iFaceValue = audioDeviceTarget.ToiFace();

            // Regenerated with the caller's recording flag and the new device, so
            // audioDeviceFailure is evaluated against the new target.
            TryAndGenerateCallRecordString(button, ucId, recording, audioDeviceTarget, socketObject.DeviceFailureFlag);
            var callRecordString = TryAndGetCallRecordString(button);
            if (string.IsNullOrEmpty(callRecordString))
            {
                _logService.Error("RingDown AR: Rolling a file with no active Ars. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                return;
            }

            var startNotes = $"cr=start,crEvent=toggleDevice," +
                            $"{audioFile}" +
                            $"{opusOption}" +
                            $"iface={iFaceValue}," +
                            $"{callRecordString}";
            UpdateDbActivityRecord(buttonC9RefNum, label, startNotes, endUsers, groupId, fileName);
        }
        /// <summary>
        /// AppTrader version of ApiAnalytics.AddActivity. 
        /// Wasn't changed as much since this service deals with RAR
        /// </summary>
        private void UpdateDbActivityRecord(string buttonC9RefNum, string buttonLabel, string notes, IEnumerable<FarEndUserInformation> endUsers, string groupId, string fileName)
        {
            var userInfo = _userInfoCacheService.Value;

            var timeEpochMs = _serverTimeSynchronizer.LocalTimeEpochMs;
            // Appends timing fields after the caller's note: local epoch ms as tsnow, then the
            // result of ToFailedDeviceInfo for the file name, then server epoch ms and round-trip
            // ms.
            string appendNotes = notes + $",tsnow={timeEpochMs}{fileName.ToFailedDeviceInfo()},tsserver={_serverTimeSynchronizer.ServerTimeEpochMs},tsrtt={_serverTimeSynchronizer.ServerRoundtripMs}";

            // Every note is stored under the current user's name with type Ringdown, the fixed
            // values "cr" and "c9client", and a null final argument.
            _dbActivityRecordStringService.Add(userInfo.UserName, CallRecordType.Ringdown, "cr", "c9client", appendNotes, buttonC9RefNum, endUsers, groupId, buttonLabel, null);
        }

        private bool TryAndGenerateCallRecordString(ButtonArr button, string ucId, bool recording, AudioDeviceTarget device, DeviceFailureFlag deviceFailureFlag)
        {
            // remove if estimated to be duplicate (an example might be journaling or time of day)
            bool tryDuplicates = _activeArRecords.ContainsKey(button.C9RefNum);
            // An existing entry means a record was never stopped. It is logged and removed first,
            // since Dictionary.Add would throw on a duplicate key.
            if (tryDuplicates)
            {
                _logService.Error("RingDown AR: Is active while trying to INIT. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                _activeArRecords.Remove(button.C9RefNum);
            }

            // Initialize
            var echo = GenerateCallRecordString(button, ucId, recording, device, deviceFailureFlag);
            // The value can be null when ucId is empty. The key still exists then, so later
            // lookups return null without the missing-key warning.
            _activeArRecords.Add(button.C9RefNum, echo);

            return true;
        }

        private string TryAndGetCallRecordString(ButtonArr button)
        {
            // Only a missing key logs a warning; a key holding null returns null silently.
            bool couldntFindThatCallRecord = !_activeArRecords.ContainsKey(button.C9RefNum);
            if (couldntFindThatCallRecord)
            {
                _logService.Warn("RingDown AR: Can't find CallRecordString. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                return null;
            }

            // Returns the stored string, which may be null.
            return _activeArRecords[button.C9RefNum];
        }

        private bool IsPreviousArConnect(string c9RefNum)
        {
            // True only when the last action stored for this reference was a connect; a start or
            // ptt in between clears the match.
            return _previousAr.ContainsKey(c9RefNum) && _previousAr[c9RefNum] == "connect";
        }

        /// <summary>
        /// AppTrader version of CallChannel.GenerateCallRecordString
        /// Logic was copied at the time of creation but may have diverged since then
        /// </summary>
        private string GenerateCallRecordString(ButtonArr button, string ucId, bool recording, AudioDeviceTarget device, DeviceFailureFlag deviceFailureFlag)
        {
            UserInfo userInfo = _userInfoCacheService.Value;

            // ucid - Unique Call Identifier
            // usID - User Session Identifier
            // vcID - Virtual Channel Identifier
            // rOpt - "1" - means recording file was requested along with recording mode i.e. recording speech. Otherwise not requested "0"
            // ver - client version
            // ts - epoch timestamp in milliseconds

            string rOptString = recording ? "1" : "0";
            // Evaluated before the ucId check. It reads true only when the failure flag matches
            // the target device.
            var audioDeviceFailureClause = "audioDeviceFailure=" + (deviceFailureFlag.MatchesDevice(device) ? "true" : "false");

            // Without a ucId no string is built, and the gateway is not given a call id.
            if (string.IsNullOrEmpty(ucId))
            {
                _logService.Error("RingDown AR: Empty ucId in CallRecordString. button=" + button.ButtonLabel + " c9RefNum=" + button.C9RefNum);
                return null;
            }
            // The same epoch string goes to the gateway and into the ts= field.
            string epoch = _serverTimeSynchronizer.GenerateTimeStampString(0);

            // Only used for resubscribing
            _gatewayService.SetUiCallId(button.C9RefNum, ucId, epoch);

            // Example: "ucID=u1,usID=s1,vcID=4,vcInst=1,rOpt=1,ver=" followed by the assembly
            // version, then ",utcOffset=-05:00:00,audioDeviceFailure=false,ts=" followed by the
            // epoch. utcOffset is the TimeSpan text of the local offset, and the result has no
            // trailing comma.
            return string.Format("ucID={0},usID={1},vcID={2},vcInst={3},", ucId, userInfo.SessionId, button.VcId, button.VcInstId) +
                   string.Format("rOpt={0},ver={1},utcOffset={2},", rOptString, _assemblyService.GetAssemblyVersion(), TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now)) +
                   audioDeviceFailureClause +
                   $",ts={epoch}";
        }

        /// <summary>
        /// Get the next Guid as a string used to identify an outbound call
        /// </summary>
        /// <remarks>
        /// Parameters may be unused as part of the future call tracking feature.
        /// AppTrader version of CallChannel.SetUiCallId
        /// </remarks>
        public string SetGatewayUcId(
            string c9RefNum)
        {
            // Unique Call Identifier

            var guid = _dbActivityRecordStringService.GetGuid().ToString("N");
            // Format "N" gives 32 hex digits with no hyphens. The gateway receives an empty
            // timestamp here, whereas GenerateCallRecordString passes the epoch.
            _gatewayService.SetUiCallId(c9RefNum, guid, string.Empty);
            return guid;
        }

        /// <summary>
        /// AppTrader version of CallChannel.TryAddLogOffActivityRecord
        /// Logic was copied at the time of creation but may have diverged since then
        /// </summary>
        public bool TryAddLogOffActivityRecord(
            ButtonArr button,
            AudioDeviceTarget audioDeviceTarget,
            SocketObject lastSocketObject,
            IEnumerable<FarEndUserInformation> endUsers)
        {
            // Use the ActiveArRecords to create the Record
            if (_activeArRecords == null || _activeArRecords.Count == 0)
            {
                return false;
            }

            // Returning false means nothing was written: either no record is open for this button
            // or its stored string is null.
            if (!_activeArRecords.ContainsKey(button.C9RefNum))
            {
                return false;
            }

            var lastCallRecordString = _activeArRecords[button.C9RefNum];
            if (lastCallRecordString == null)
            {
                return false;
            }

            // end record
            string file = lastSocketObject.RecFilename;

            // As in GenerateActivityRecord, the opus marker needs both a file name and OpusVad.
            string opusOption = !string.IsNullOrWhiteSpace(file) && _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            string fileName = string.IsNullOrWhiteSpace(file) ? $"file={string.Empty}," : $"file={file},";
            int iFace = audioDeviceTarget.ToiFace();
            var userInfo = _userInfoCacheService.Value;
            var groupId = lastSocketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))?.Gid;

            // Always logged as a user release, using the last socket's file name and the stored
            // call record string.
            string endNotes = $"cr={"stop"},crEvent={"UserRelease"}," +
                              $"{fileName}" +
                              $"{opusOption}" +
                              $"iface={iFace}," +
                              $"{lastCallRecordString}";

            UpdateDbActivityRecord(button.C9RefNum, button.ButtonLabel, endNotes, endUsers, groupId, file);

            // Only _activeArRecords is cleared here; this button's _previousAr entry stays in
            // place, so a later connect can still be treated as a repeat.
            _activeArRecords.Remove(button.C9RefNum);

            return true;
        }

        #endregion
    }
}
