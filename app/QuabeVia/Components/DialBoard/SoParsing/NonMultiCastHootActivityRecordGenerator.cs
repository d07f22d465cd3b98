/*
 * Builds activity-record note strings for a non-multicast hoot button and passes them to the
 * activity record string service. GenerateActivityRecord takes a state change together with the
 * current and previous socket objects. It works out active users, talkers and flags, then writes
 * records through AddActivityRecordToDb based on the CrEvent fields, device switches and state
 * transitions. WaveFileRollOver writes a stop record and a start record when the recording file
 * changes, and GlobalReleased closes an active hoot. Every record ends in AddToActivityRecord,
 * which appends failed-device information taken from the file name.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using MineTra.Components.Gateway;
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.DialPadState.Models;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Hoot;
using static MineTra.Contracts.SocketObjectExtensions;
using static MineTra.Contracts.Gateway.Models.Session;
using static MineTra.Contracts.Gateway.Models.DeviceFailureFlagExtensions;
using static QuabeVia.Components.DialBoard.Button.ButtonViewModelExtensions;
using static DrameNix.Common.Extensions.FilePathExtension;

namespace QuabeVia.Components.DialBoard.SoParsing
{
    public class NonMultiCastHootActivityRecordGenerator : ActivityRecordGeneratorBase<HootState,
        NonMultiCastHootViewModel, NonMultiCastHootStateChange>
    {
        private const string CR_START = "start";
        /// <summary>
        /// CALL_START and PUSH_TO_TALK are the only crType values that AddActivityRecordToDb acts
        /// on.
        /// </summary>
        private const string CALL_START = "CallStart";
        private const string CALL_STOP = "CallStop";
        private const string WAVE_FILE_EXPIRED = "WaveFileExpired";
        private const string C9_CLIENT = "c9client";
        private const string PUSH_TO_TALK = "ptt";
        /// <summary>
        /// REMOTE_DIALED_IN_UID appears in both sets, so a session with Uid 3 counts as remote and
        /// also sets HasDid.
        /// </summary>
        private readonly int[] REMOTE_USERS = {REMOTE_UID, REMOTE_DIALED_IN_UID};
        private readonly int[] DID_USERS = {DIALED_IN_UID, REMOTE_DIALED_IN_UID};
        /// <summary>
        /// These are constants, so the array initializers above can use them even though they are
        /// declared later.
        /// </summary>
        private const int REMOTE_UID = 1;
        private const int DIALED_IN_UID = 2;
        private const int REMOTE_DIALED_IN_UID = 3;

        private readonly IGatewayService _gatewayService;
        private readonly IActivityRecordStringService _dbActivityRecordStringService;

        public NonMultiCastHootActivityRecordGenerator(IUserInfoCacheService userInfoCacheService,
            IGatewayService gatewayService, IUserPreferenceCacheService userPreferenceCacheService,
            IRefreshLoginService refreshLoginService, IActivityRecordStringService dbActivityRecordStringService,
            IAssemblyService assemblyService) : base(userPreferenceCacheService,
                assemblyService, userInfoCacheService, refreshLoginService)
        {
            _gatewayService = gatewayService;
            _dbActivityRecordStringService = dbActivityRecordStringService;
        }

        public override void GenerateActivityRecord(AudioDeviceTarget currentDevice,
            AudioDeviceTarget previousDevice, SocketObject currentSocketObject, SocketObject previousSocketObject,
            HootState previousState, string recordingFileName, NonMultiCastHootStateChange stateChange,
            NonMultiCastHootViewModel activityRecordable)
        {
            // Active users exclude gateway sessions, conference sessions and the logged-in user.
            // The previous list is empty when the previous socket object or its sessions are null,
            // so the first message compares against nobody.
            var activeUsers = GetActiveUsers(currentSocketObject.Sessions).ToList();
            var activeUserList = GetFarEndUsersFromSessions(activeUsers, activityRecordable).ToList();
            var previousActiveUsers = GetActiveUsers(previousSocketObject?.Sessions).ToList();
            // Counts are compared first, then each current Uname is looked up in the previous
            // list. For example, {a,b} against {b,a} is true, and {a,a} against {a,b} is also
            // true, because only current names are checked against the previous list.
            var areTheUsersTheSame = activeUsers.Count == previousActiveUsers.Count &&
                                     activeUsers.All(e => previousActiveUsers.Any(x => x.Uname == e.Uname));
            var talkers = GetUsersAsText(currentSocketObject.Sessions, activityRecordable);
            // HasDid and RemoteUsers are stored on the view model before any record is written,
            // because the ptt note reads them from there.
            activityRecordable.HasDid = HasDidUser(currentSocketObject.Sessions);
            activityRecordable.RemoteUsers = GetRemoteUsersAsText(currentSocketObject.Sessions);
            var activeUsersList = string.Join(";",
                activeUsers.Select(e => activityRecordable.GetName(e.Uid, UserNameDisplayFormat.LastNameAndUserId)));
            // Finds the logged-in user's session by user name to get a formatted display name.
            // That name is used only to adjust the active list for the AllBusy and IBusy states.
            var userName = activityRecordable.GetName(currentSocketObject.Sessions.MatchUserSession(UserInfoCacheService.Value.UserName).Uid, UserNameDisplayFormat.LastNameAndUserId);

            // For AllBusy the local user is put first, as in "Me;A;B". For IBusy the list becomes
            // just the local user. The IBusy check runs second, so if both flags were set the
            // IBusy form wins.
            if (stateChange.State.IsAllBusy)
            {
                activeUsersList = userName + ";" + activeUsersList;
            }

            if (stateChange.State.IsIBusy)
            {
                activeUsersList = userName;
            }

            if (!string.IsNullOrEmpty(stateChange.CrEvent1))
            {
                // On a device switch these records use the previous device. Between UBusy and
                // AllBusy, one crEvent 0 record closes the old device. Within UBusy, a crEvent 0
                // record uses the old device and the previous socket object's failure flag, and
                // then a CrEvent1 record opens on the new device.
                if (previousDevice != currentDevice)
                {
                    if ((previousState.IsUBusy && stateChange.State.IsAllBusy) ||
                        (previousState.IsAllBusy && stateChange.State.IsUBusy))
                    {
                        AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType1, "0",
                            stateChange.Actions.Contains(NonMultiCastHootTransitionAction
                                .RegenerateUniqueCallId), talkers, activeUsersList, previousDevice,
                            currentSocketObject.DeviceFailureFlag, recordingFileName,
                            currentSocketObject.IsRecordingMultiChannel());
                    }
                    else if (previousState.IsUBusy && stateChange.State.IsUBusy)
                    {
                        AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType1, "0",
                            stateChange.Actions.Contains(NonMultiCastHootTransitionAction
                                .RegenerateUniqueCallId), talkers, activeUsersList, previousDevice,
                            previousSocketObject.DeviceFailureFlag, recordingFileName,
                            currentSocketObject.IsRecordingMultiChannel());
                        AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType1,
                            stateChange.CrEvent1,
                            stateChange.Actions.Contains(NonMultiCastHootTransitionAction
                                .RegenerateUniqueCallId), talkers, activeUsersList, currentDevice,
                            currentSocketObject.DeviceFailureFlag, recordingFileName,
                            currentSocketObject.IsRecordingMultiChannel());
                    }
                }

                // Timestamp 1 is generated after the device-switch records. Those records
                // therefore keep the earlier timestamp, and the records below carry the new one.
                if (stateChange.Actions.Contains(NonMultiCastHootTransitionAction.GenerateTimeStamp1))
                {
                    activityRecordable.ActivityRecordTimeStamp = RefreshLoginService.GenerateTimeStampString();
                }

                // When the state kind stays the same (IBusy to IBusy, UBusy to UBusy, AllBusy to
                // AllBusy), a record is written only if the active users differ. Any other
                // transition always writes one.
                if ((previousState.IsIBusy && stateChange.State.IsIBusy) ||
                    (previousState.IsUBusy && stateChange.State.IsUBusy) ||
                    (previousState.IsAllBusy && stateChange.State.IsAllBusy))
                {
                    if (!areTheUsersTheSame)
                    {
                        AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType1,
                            stateChange.CrEvent1,
                            stateChange.Actions.Contains(NonMultiCastHootTransitionAction.RegenerateUniqueCallId),
                            talkers, activeUsersList,
                            currentDevice, currentSocketObject.DeviceFailureFlag, recordingFileName,
                            currentSocketObject.IsRecordingMultiChannel());
                    }
                }
                else
                {
                    var isMultiChannelRecording = currentSocketObject.IsRecordingMultiChannel();
                    AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType1,
                        stateChange.CrEvent1,
                        stateChange.Actions.Contains(NonMultiCastHootTransitionAction.RegenerateUniqueCallId),
                        talkers, activeUsersList,
                        currentDevice, currentSocketObject.DeviceFailureFlag, recordingFileName, isMultiChannelRecording);
                }
            }

            // The second event is recorded after all CrEvent1 work. Timestamp 2 is applied first,
            // so this record carries its own timestamp.
            if (!string.IsNullOrEmpty(stateChange.CrEvent2))
            {
                if (stateChange.Actions.Contains(NonMultiCastHootTransitionAction.GenerateTimeStamp2))
                {
                    activityRecordable.ActivityRecordTimeStamp = RefreshLoginService.GenerateTimeStampString();
                }

                AddActivityRecordToDb(activityRecordable, activeUserList, stateChange.CrType2, stateChange.CrEvent2,
                    stateChange.Actions.Contains(NonMultiCastHootTransitionAction.RegenerateUniqueCallId),
                    talkers,
                    activeUsersList, currentDevice, currentSocketObject.DeviceFailureFlag,
                    recordingFileName, currentSocketObject.IsRecordingMultiChannel());
            }

            // When any action may have changed the identifier or timestamp, the current values are
            // pushed to the gateway under C9RefNum. This happens even if empty CrEvent fields
            // meant no record was written.
            if (stateChange.Actions.Contains(NonMultiCastHootTransitionAction.RegenerateUniqueCallId) ||
                stateChange.Actions.Contains(NonMultiCastHootTransitionAction.GenerateTimeStamp1) ||
                stateChange.Actions.Contains(NonMultiCastHootTransitionAction.GenerateTimeStamp2))
            {
                _gatewayService.SetUiCallId(activityRecordable.C9RefNum, activityRecordable.ActivityRecordUniqueIdentifier, activityRecordable.ActivityRecordTimeStamp);
            }
        }

        public override void WaveFileRollOver(NonMultiCastHootViewModel activityRecordable,
            HootState state, AudioDeviceTarget audioDeviceTarget, string recordingFile, SocketObject socketObject, bool isMultiChannelRecording)
        {
            // Only the IBusy, UBusy and AllBusy states roll over, and any other state writes
            // nothing. A stop record with crEvent 0 keeps the old timestamp. A fresh timestamp
            // then comes before the start record, which carries the state's code and the new file.
            // Both records are tagged crReason=recFileChg.
            if (state.IsIBusy || state.IsUBusy || state.IsAllBusy)
            {
                var notExcludeMe = GetUsersAsText(socketObject.Sessions, activityRecordable);
                var activeUsers = GetActiveUsers(socketObject.Sessions).ToList();
                var activeUsersList = string.Join(";",
                    activeUsers.Select(e => activityRecordable.GetName(e.Uid, UserNameDisplayFormat.LastNameAndUserId)));
                if (state.IsAllBusy)
                {
                    // Unlike GenerateActivityRecord, the prefix here is the raw cached user name,
                    // not the formatted display name.
                    activeUsersList = UserInfoCacheService.Value.UserName + ";" + activeUsersList;
                }

                if (state.IsIBusy)
                {
                    activeUsersList = UserInfoCacheService.Value.UserName;
                }

                var activeUserList = GetFarEndUsersFromSessions(activeUsers, activityRecordable).ToList();
                var byteSequenceConfigParameter = UserPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
                var multiChannelRecordingTag = isMultiChannelRecording ? "multiChannelRecording=true," : string.Empty;
                // audioDeviceFailure is true only when the socket object's failure flag matches
                // the target device.
                var failureDevice = socketObject.DeviceFailureFlag.MatchesDevice(audioDeviceTarget);
                var audioDeviceFailureTag = "audioDeviceFailure=" + (failureDevice ? "true" : "false") + ",";
                // The stop note has no crActive, users or file fields. The unique identifier
                // string is embedded as it is, between commas.
                var stopResult = "cr=ptt,crEvent=0,crReason=recFileChg," +
                                 $"{activityRecordable.ActivityRecordUniqueIdentifier}," +
                                 $"iface={audioDeviceTarget.ToiFace()}," +
                                 audioDeviceFailureTag +
                                 $"ts={activityRecordable.ActivityRecordTimeStamp}," +
                                 $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                 $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                 $"tsrtt={RefreshLoginService.ServerRoundtripMs}," +
                                 "sfu=true";
                AddToActivityRecord(activityRecordable, activeUserList, recordingFile, stopResult);
                activityRecordable.ActivityRecordTimeStamp = RefreshLoginService.GenerateTimeStampString();
                var startResult = "cr=ptt,crEvent=" + ConvertStateToPtt(state) +
                                  ",crActive=" + activeUsersList + ",users=" + notExcludeMe +
                                   ",crReason=recFileChg,file=" + recordingFile + "," +
                                  byteSequenceConfigParameter +
                                  multiChannelRecordingTag +
                                  $"iface={audioDeviceTarget.ToiFace()}," +
                                  activityRecordable.ActivityRecordUniqueIdentifier +
                                  $",{audioDeviceFailureTag}" +
                                  $"ts={activityRecordable.ActivityRecordTimeStamp}," +
                                  $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                  $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                  $"tsrtt={RefreshLoginService.ServerRoundtripMs}," +
                                  "sfu=true";
                AddToActivityRecord(activityRecordable, activeUserList, recordingFile, startResult);
            }
        }

        // 0 - Off,  1 - IBusy, 2 - UBusy, 3 - AllBusy
        private string ConvertStateToPtt(HootState state)
        {
            // The arms are checked in order, so a state with several flags maps to the first
            // match. For example, IBusy and AllBusy both true give "1".
            return state switch
            {
                { IsIBusy: true } => "1",
                { IsUBusy: true } => "2",
                { IsAllBusy: true } => "3",
                _ => "0"
            };
        }

        private IEnumerable<FarEndUserInformation> GetFarEndUsersFromSessions(List<Session> sessions,
            NonMultiCastHootViewModel viewModel)
        {
            // Produces one entry per session, in session order, with the formatted name and the
            // session's Fname as the firm name.
            return sessions.Select(s => new FarEndUserInformation()
            {
                Name = viewModel.GetName(s.Uid, UserNameDisplayFormat.LastNameAndUserId),
                FirmName = s.Fname
            });
        }

        private IEnumerable<Session> GetActiveUsers(Session[] sessions)
        {
            // Null sessions give an empty list instead of a null reference. The last filter drops
            // the logged-in user, matched by user name.
            var result = sessions?.ExcludeGateway().ExcludeConference().ExcludeUser(UserInfoCacheService.Value.UserName);
            return result ?? new List<Session>();
        }

        private string GetUsersAsText(Session[] sessions, NonMultiCastHootViewModel viewModel)
        {
            // Unlike GetActiveUsers, this keeps the local user's session and adds the virtual-user
            // and mic-on filters.
            var result = sessions.ExcludeGateway().ExcludeConference().ExcludeVirtualUsers().MicOnSessions();
            // For example, mic-on users A and B give "A*;B*", and a null result gives an empty
            // string.
            return result == null ? string.Empty : string.Join(";", result.Select(t => viewModel.GetName(t.Uid, UserNameDisplayFormat.LastName) + "*" ));
        }

        private string GetRemoteUsersAsText(Session[] sessions)
        {
            // True as soon as any session Uid is 1 or 3. The text is fixed, and null means there
            // are no remote users, which interpolates as an empty remoteUsers field in the ptt
            // note.
            var remoteUserList = sessions.Select(s => s.Uid).Intersect(REMOTE_USERS).Any();
            return remoteUserList ? "Remote User(0)" : null;
        }

        private bool HasDidUser(Session[] sessions)
        {
            return sessions.Select(s => s.Uid).Intersect(DID_USERS).Any();
        }

        /// <summary>
        /// An active hoot gets a ptt record with crEvent 0, empty users, no identifier regeneration
        /// and the current device. Its state is then forced to Offline, so a second call writes
        /// nothing.
        /// </summary>
        public override void GlobalReleased(NonMultiCastHootViewModel activityRecordable)
        {
            if (activityRecordable.State.IsIBusy || activityRecordable.State.IsUBusy ||
                activityRecordable.State.IsAllBusy)
            {
                AddActivityRecordToDb(activityRecordable, Enumerable.Empty<FarEndUserInformation>().ToList(),
                    PUSH_TO_TALK, "0", false, "", "", activityRecordable.AudioDeviceType, default);
                activityRecordable.State = HootState.Offline;
            }
        }

        /// <summary>
        /// crType selects the format. CALL_START always regenerates the identifier and writes a
        /// short start note. PUSH_TO_TALK regenerates only when asked and writes the full note. Any
        /// other crType writes nothing.
        /// </summary>
        private void AddActivityRecordToDb(NonMultiCastHootViewModel viewModel, IList<FarEndUserInformation> activeUserList, string crType,
            string crEvent, bool isRegenerateUniqueCallId, string talkers, string activeUsers, AudioDeviceTarget device,
            DeviceFailureFlag deviceFailureFlag, string fileName = "", bool isMultiChannelRecording = false)
        {
            var byteSequenceConfigParameter = UserPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            var multiChannelRecordingTag = isMultiChannelRecording ? "multiChannelRecording=true," : string.Empty;
            var failureDevice = deviceFailureFlag.MatchesDevice(device);
            var audioDeviceFailureTag = $"audioDeviceFailure={(failureDevice ? "true" : "false")},";

            switch (crType)
            {
                case CALL_START:
                    RegenerateCallRecordId(viewModel);
                    var startContent = "cr=start,crEvent=" + crEvent + "," +
                                       $"{viewModel.ActivityRecordUniqueIdentifier},{audioDeviceFailureTag}" +
                                       $"ts={viewModel.ActivityRecordTimeStamp}," +
                                       $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                       $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                       $"tsrtt={RefreshLoginService.ServerRoundtripMs}";
                    AddToActivityRecord(viewModel, activeUserList, fileName, startContent);
                    break;
                case PUSH_TO_TALK:
                    if (isRegenerateUniqueCallId)
                    {
                        RegenerateCallRecordId(viewModel);
                    }

                    var cr = "cr=" + PUSH_TO_TALK;
                    var crEventText = ",crEvent=" + crEvent;
                    // When present, the file segment ends with a comma and may carry the codec
                    // tag, so the multichannel tag follows it directly. With no file both are left
                    // out, as in "iface=X," followed straight by the tag or identifier.
                    var file = string.IsNullOrEmpty(fileName)
                        ? ""
                        : "file=" + fileName + "," + byteSequenceConfigParameter;
                    var crActive = ",crActive=" + activeUsers;
                    var talkersList = ",users=" + talkers;
                    var iface = $"iface={device.ToiFace()}";
                    var content = cr + crEventText + crActive + talkersList + "," +
                                  iface +
                                  $",{file}" +
                                  $"{multiChannelRecordingTag}" +
                                  $"{viewModel.ActivityRecordUniqueIdentifier}," +
                                  $"{audioDeviceFailureTag}" +
                                  $"ts={viewModel.ActivityRecordTimeStamp}," +
                                  $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                  $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                  $"tsrtt={RefreshLoginService.ServerRoundtripMs}," +
                                  $"did={(viewModel.HasDid ? "1" : "0")}," +
                                  $"didNumber={viewModel.DidNumber}," +
                                  $"remoteUsers={viewModel.RemoteUsers}";
                    AddToActivityRecord(viewModel, activeUserList, fileName, content);
                    break;
            }
        }

        private void RegenerateCallRecordId(NonMultiCastHootViewModel viewModel)
        {
            // The new identifier combines a fresh GetGuid value, formatted with "N", with the
            // button's Vc fields and recording option.
            var cid = _dbActivityRecordStringService.GetGuid().ToString("N");
           viewModel.ActivityRecordUniqueIdentifier = GenerateCallRecordString(viewModel.Button.VcType, viewModel.Button.VcId, viewModel.Button.VcInstId,
                viewModel.Button.RecordingOption, cid);
        }

        private void AddToActivityRecord(NonMultiCastHootViewModel viewModel, IEnumerable<FarEndUserInformation> activeUserList, string fileName,
            string notes)
        {
            // Every record is filed under the button's GroupId as the chat id, typed as Hoot, with
            // the view model's C9RefNum and button label.
            var chatId = viewModel.Button.GroupId.ToString();
            // Failed-device information derived from the file name is appended to every note
            // before it is stored.
            notes += fileName.ToFailedDeviceInfo();

            _dbActivityRecordStringService.Add(UserInfoCacheService.Value.UserName, CallRecordType.Hoot, "crHOOT",
                C9_CLIENT,
                notes, viewModel.C9RefNum,
                activeUserList.ToList(), chatId,
                viewModel.ButtonLabel);
        }
    }
}
