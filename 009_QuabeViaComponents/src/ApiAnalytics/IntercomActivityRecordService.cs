/*
 * Turns intercom state-machine transitions into activity-record notes and hands each note to the
 * activity-record string service. When a call starts (initiated, answered or auto-answered), a
 * record string is built and stored in _activeArRecords under the button's C9RefNum, joined by
 * Separator with the button name, interface number and call button type. Later connect, ptt and
 * stop notes for that call reuse the stored string as their trailing part. Releases, global
 * release, device toggles and file rollovers remove the entry; toggles and rollovers then store a
 * fresh one so a new start note follows. The public update methods and OnGlobalRelease take
 * _arLock before touching the dictionary.
 */
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuabeVia.Components.ApiAnalytics;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class IntercomActivityRecordService : IIntercomActivityRecordService
    {

        /// <summary>
        /// Joins the four stored fields in this order: record string, button name, iface, call
        /// button type. SplitArRecord splits on it with StringSplitOptions.None, so readers rely on
        /// fixed indexes 0 to 3, and a field containing this text would shift them.
        /// </summary>
        private const string Separator = "@|@";

        public const string GroupName = "N/A";
        public const int GroupId = 0;
        /// <summary>
        /// Sessions whose Fname equals this text, compared case-insensitively, are left out of the
        /// users list in notes.
        /// </summary>
        const string Gateway = "GATEWAY";
        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IGatewayService _gatewayService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        private readonly IAssemblyService _assemblyService;
        /// <summary>
        /// Used in place of the button label for SipDynamicIntercomViewModel, so all such calls
        /// share one name.
        /// </summary>
        private const string SipDynamicIntercomButtonName = "SIP Dynamic Intercom";
        /// <summary>
        /// Sessions whose Uname starts with this prefix are left out of the SIP dynamic intercom
        /// users list.
        /// </summary>
        protected const string C9_CONF = "c9conf";
        /// <summary>
        /// Active records keyed by C9RefNum, one per live call. This is a plain Dictionary, and
        /// OnGlobalRelease runs on a background thread, so access to it is guarded by _arLock.
        /// </summary>
        private Dictionary<string, string> _activeArRecords = new Dictionary<string, string>();
        private readonly object _arLock = new object();
        /// <summary>
        /// Used in place of the button label for DynamicGroupIntercomViewModel.
        /// </summary>
        private const string DynamicIntercomButtonName = "Dynamic Intercom";

        /// <summary>
        /// Holds the answer actions as strings produced by nameof, because ArAction itself is
        /// private to this class.
        /// </summary>
        public static readonly List<string> LocalAnswered = new List<string>()
        {
            nameof(ArAction.AutoAnsweredMicOn), nameof(ArAction.AutoAnswered), nameof(ArAction.Answered)
        };


        public IntercomActivityRecordService(ILogService logService,
                                               IUserInfoCacheService userInfoCacheService,
                                               IGatewayService gatewayService,
                                               IUserPreferenceCacheService userPreferenceCacheService,
                                               IRefreshLoginService refreshLoginService,
                                               IActivityRecordStringService dbActivityRecordStringService,
                                               IAssemblyService assemblyService,
                                               IEventAggregator eventAggregator)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _gatewayService = gatewayService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _refreshLoginService = refreshLoginService;
            _dbActivityRecordStringService = dbActivityRecordStringService;
            _assemblyService = assemblyService;

            // The event payload is ignored: every GlobalRelease publication closes all open
            // records.
            eventAggregator.GetEvent<GlobalRelease>().Subscribe(_ =>
            {
                OnGlobalRelease();
            }, ThreadOption.BackgroundThread);
        }


        /// <summary>
        /// Writes a stop note with crEvent=UserRelease for each open record and empties the
        /// dictionary. Notes are rebuilt from the stored record alone, so they carry no session
        /// data and an empty file name.
        /// </summary>
        private void OnGlobalRelease()
        {
            lock (_arLock)
            {
            // Unlike GenerateActivityRecord, this depends only on the codec preference and not on
            // whether a recording file exists.
            string opusVad = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            var users = new List<FarEndUserInformation>();
            // Takes a snapshot of the keys so entries can be removed while the loop runs.
            var activeUiIds = _activeArRecords.Keys.ToList();

            foreach (var c9RefNum in activeUiIds)
            {
                var split = SplitArRecord(_activeArRecords[c9RefNum]);
                _activeArRecords.Remove(c9RefNum);
                string recordString = split[0];
                string buttonName = split[1];
                string iface = split[2];
                var callButtonType = split[3];

                // A stop note written here always has vcName, while GenerateActivityRecord adds it
                // only for dynamic button types.
                string vcName = $"vcName={c9RefNum}";

                // Example: for C9RefNum R1, iface 2, OpusVad on and stored string
                // "ucID=ab,...,ts=T", the note is
                // "cr=stop,crEvent=UserRelease,vcName=R1,ext=opus,iface=2,ucID=ab,...,ts=T".
                string notes = $"cr=stop,crEvent=UserRelease,{vcName},{opusVad}iface={iface},{recordString}";
                UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, users, string.Empty);
            }
            }
        }

        /// <summary>
        /// Creates a new id from a GUID in "N" format (32 hex digits, no hyphens) and writes it
        /// back through ucId. It registers the id with the gateway with an empty timestamp;
        /// GenerateCallRecordString registers it again later with a timestamp.
        /// </summary>
        public void SetGatewayUcId(string c9RefNum, ref string ucId)
        {
            ucId = _dbActivityRecordStringService.GetGuid().ToString("N");
            _gatewayService.SetUiCallId(c9RefNum, ucId, string.Empty);
        }

        /// <summary>
        /// Checks the transition actions in a fixed order and acts on the first one present, so
        /// only one branch runs per call. For example, if actions holds both ArStartInit and
        /// ArStopUser, only Initiated is recorded. The activeUserChanged branch is reached only
        /// when none of the Ar actions is present.
        /// </summary>
        public void UpdateIntercomActivityRecord(IntercomState newState, IntercomState oldState, ButtonArr button, TransitionAction[] actions,
            SocketObject socketObject, Type viewModelType, AudioDeviceTarget audioDeviceTarget, List<FarEndUserInformation> endUsers,
            bool activeUserChanged, ref bool autoAnswered, ref string ucId, string farendNumber = null, string farendName = null)
        {
            lock (_arLock)
            {
            var callButtonType = GetCallButtonType(viewModelType);
            var buttonName = GetButtonName(viewModelType, button.ButtonLabel);
            // Only the two server-side recording options count as recorded; the result becomes
            // rOpt=1 or rOpt=0 in the record string.
            var isRecorded = button.RecordingOption == RecordingOption.ClientAndServerRecording ||
                button.RecordingOption == RecordingOption.ServerOnlyRecording;

            if (actions.Contains(TransitionAction.ArStartInit))
            {
                GenerateActivityRecord(ArAction.Initiated, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }

            if (actions.Contains(TransitionAction.ArConnectInit))
            {
                // AllBusy gives PttAllBusy; every other new state gives PttIBusy.
                var arAction = newState.Equals(IntercomState.AllBusy) ? ArAction.PttAllBusy : ArAction.PttIBusy;
                // Connect comes first. When no record exists yet, GenerateActivityRecord records
                // Initiated itself before writing the connect note.
                GenerateActivityRecord(ArAction.Connect, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(arAction, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }

            if (actions.Contains(TransitionAction.ArStartConnectInit))
            {
                // Initiated stores the record first, so the Connect that follows finds it and does
                // not initiate a second time.
                GenerateActivityRecord(ArAction.Initiated, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                var arAction = newState.Equals(IntercomState.AllBusy) ? ArAction.PttAllBusy : ArAction.PttIBusy;
                GenerateActivityRecord(ArAction.Connect, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(arAction, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }

            if (actions.Contains(TransitionAction.ArStartAccept))
            {
                if (autoAnswered)
                {
                    // Resets the caller's flag through ref, so the next accept of this call is
                    // recorded as a manual answer.
                    autoAnswered = false;

                    if (newState.Equals(IntercomState.AllBusy))
                    {
                        GenerateActivityRecord(ArAction.AutoAnsweredMicOn, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                        GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    }
                    else
                    {
                        GenerateActivityRecord(ArAction.AutoAnswered, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                        GenerateActivityRecord(ArAction.PttUBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    }
                }
                else
                {
                    // A manual answer is always followed by PttAllBusy, whatever newState is.
                    GenerateActivityRecord(ArAction.Answered, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                }
                return;
            }

            if (actions.Contains(TransitionAction.ArPttIBusy))
            {
                GenerateActivityRecord(ArAction.PttIBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }
            if (actions.Contains(TransitionAction.ArPttUBusy))
            {
                GenerateActivityRecord(ArAction.PttUBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }
            if (actions.Contains(TransitionAction.ArPttAllBusy))
            {
                GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }
            if (actions.Contains(TransitionAction.ArStopUser))
            {
                GenerateActivityRecord(ArAction.PttIdle, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(ArAction.UserRelease, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }
            if (actions.Contains(TransitionAction.ArStopAuto))
            {
                GenerateActivityRecord(ArAction.PttIdle, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(ArAction.AutoRelease, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                return;
            }
            // With no Ar action, a change of active user records only the ptt level of the new
            // state. States other than IBusy, UBusy and AllBusy record nothing.
            if (activeUserChanged)
            {
                if (newState.Equals(IntercomState.IBusy))
                {
                    GenerateActivityRecord(ArAction.PttIBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                }
                if (newState.Equals(IntercomState.UBusy))
                {
                    GenerateActivityRecord(ArAction.PttUBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    return;
                }
                if (newState.Equals(IntercomState.AllBusy))
                {
                    GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                }
            }
            }
        }


        /// <summary>
        /// Dynamic intercom view models get fixed names in place of their button label; every other
        /// type keeps the label.
        /// </summary>
        private string GetButtonName(Type viewModelType, string buttonLabel)
        {
            if (viewModelType == typeof(DynamicGroupIntercomViewModel))
            {
                return DynamicIntercomButtonName;
            }

            if(viewModelType == typeof(SipDynamicIntercomViewModel))
            {
                return SipDynamicIntercomButtonName;
            }

            return  buttonLabel;
        }

        /// <summary>
        /// The code is uppercased into the record type ("crDICM", "crSIPDICM", "crICM") by
        /// UpdateDbActivityRecord. It also decides the users format and whether vcName is added in
        /// GenerateActivityRecord.
        /// </summary>
        private string GetCallButtonType(Type viewModelType)
        {
            if (viewModelType == typeof(DynamicGroupIntercomViewModel))
            {
                return "dICM";
            }

            if (viewModelType == typeof(SipDynamicIntercomViewModel))
            {
                return "SIPDICM";
            }

            return "iCM";
        }

        /// <summary>
        /// Closes the current record with a recFileChg stop note. It then stores a new record for
        /// the same C9RefNum and ucId and writes a recFileChg start note naming the new file. An
        /// open record must already exist, because the indexer is read without a check and a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        public void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, Type viewModelType, List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId)
        {
            lock (_arLock)
            {
            string c9RefNum = button.C9RefNum;
            var split = SplitArRecord(_activeArRecords[c9RefNum]);
            _activeArRecords.Remove(button.C9RefNum);
            string recordString = split[0];
            string opusVad = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            // Iface comes from the target passed in, not from the value stored in split[2].
            int iface = audioDeviceTarget.ToiFace();
            var callButtonType = GetCallButtonType(viewModelType);
            var buttonName = GetButtonName(viewModelType, button.ButtonLabel);
            var isRecorded = button.RecordingOption == RecordingOption.ClientAndServerRecording ||
                button.RecordingOption == RecordingOption.ServerOnlyRecording;
            string vcName = $"vcName={button.C9RefNum}";


            var stopNotes = $"cr=stop,crEvent=recFileChg,{vcName},{opusVad}iface={iface},{recordString}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, stopNotes, endUsers, recordingFile);


            // Empty or whitespace file names are left out of the start note entirely, with no
            // empty "file=," field.
            string file = string.IsNullOrWhiteSpace(recordingFile) ? "" : $"file={recordingFile},";


            // The result is ignored here; success is judged by the lookup that follows. An empty
            // ucId stores nothing, so the lookup fails and the error below is logged.
            TryAndGenerateCallRecordString(c9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, deviceFailureFlag);
            string[] recordStringAndLabel;
            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out recordStringAndLabel))
            {
                _logService.Error($"Intercom AR: Rolling a file with no active Ars. button={button.ButtonLabel} c9RefNum={button.C9RefNum}");
                return;
            }

            // Despite its name, this is the stored record string at index 0.
            var buttonNumber = recordStringAndLabel[0];

            var restartNotes = $"cr=start,crEvent=recFileChg,{vcName},{file}{opusVad}iface={iface},{buttonNumber}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, restartNotes, endUsers, recordingFile);
            }
        }

        /// <summary>
        /// Chooses the note type and crEvent for the action. Start-type actions first store a new
        /// record, and the current record is then looked up. The note is assembled from session
        /// data, the file name and the record string, and passed to UpdateDbActivityRecord. Release
        /// actions remove the record after their stop note is written.
        /// </summary>
        private void GenerateActivityRecord(ArAction action, string c9RefNum, string buttonName, int vcId, int vcInstId, AudioDeviceTarget audioDeviceTarget,
            SocketObject socketObject, string callButtonType, List<FarEndUserInformation> endUsers, string ucId, IntercomState newState, IntercomState oldState,
            string farendNumber, string farendName, bool isRecorded)
        {
            string type;
            string crEvent;

            string file = socketObject.RecFilename;
            // ext=opus is added only when a recording file name exists and the Opus VAD preference
            // is on.
            string opusVad = string.IsNullOrWhiteSpace(file) || !_userPreferenceCacheService.Codec.OpusVad ? "" : "ext=opus,";

            int iface = audioDeviceTarget.ToiFace();
            var userInfo = _userInfoCacheService.Value;
            var gid = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))?.Gid;

            switch (action)
            {
                case ArAction.None:
                    return;
                case ArAction.Initiated:
                    type = "start";
                    crEvent = nameof(ArAction.Initiated);

                    // If no record can be stored (an empty ucId), no note is written for this
                    // action.
                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    break;
                case ArAction.Connect:
                    type = "connect";
                    // A null crEvent prints as "crEvent=," and, together with type "connect",
                    // marks the only case that can recover from a missing record below.
                    crEvent = null;


                    break;
                case ArAction.AutoAnsweredMicOn:
                    type = "start";
                    crEvent = nameof(ArAction.AutoAnsweredMicOn);

                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    break;
                case ArAction.AutoAnswered:
                    type = "start";
                    crEvent = nameof(ArAction.AutoAnswered);

                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    break;
                case ArAction.Answered:
                    type = "start";
                    crEvent = nameof(ArAction.Answered);

                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                    {
                        return;
                    }
                    break;
                case ArAction.PttAllBusy:
                    type = "ptt";
                    // Ptt levels are written as digits: 0 idle, 1 IBusy, 2 UBusy, 3 AllBusy.
                    crEvent = "3";
                    break;
                case ArAction.PttUBusy:
                    type = "ptt";
                    crEvent = "2";
                    break;
                case ArAction.PttIBusy:
                    type = "ptt";
                    crEvent = "1";
                    break;
                case ArAction.PttIdle:
                    type = "ptt";
                    crEvent = "0";
                    break;
                case ArAction.UserRelease:
                    type = "stop";
                    crEvent = nameof(ArAction.UserRelease);
                    break;
                case ArAction.AutoRelease:
                    type = "stop";
                    crEvent = nameof(ArAction.AutoRelease);
                    break;
                default:
                    return;
            }


            string[] recordStringAndLabel;
            // The states are passed only so that the missing-record warning can be skipped when
            // oldState is in the IRing state.
            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out recordStringAndLabel, newState, oldState))
            {
                // Only Connect recovers: the recursive Initiated call stores a record and writes
                // its own start note, and the lookup is then tried once more. Every other action
                // without a record is dropped.
                if (type == "connect" && crEvent == null)
                {
                    GenerateActivityRecord(ArAction.Initiated, c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    if (!TryAndGetCallRecordString(c9RefNum, buttonName, out recordStringAndLabel, newState, oldState))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }



            var buttonNumber = recordStringAndLabel[0];
            // Other participants with mic "on". The local user is excluded by a case-insensitive
            // match on user name.
            var activeSessions = socketObject.Sessions.Where(s => s.Mic.Equals("on")).Where(x => !x.Unamef.Equals(_userInfoCacheService.Value.UserName, StringComparison.InvariantCultureIgnoreCase)).ToList();
            string activeString = string.Empty;

            string users;
            string connectedNumber = string.Empty;

            if (callButtonType != "SIPDICM")
            {
                // Example: sessions alice(5) mic on, bob(7) mic off and GATEWAY, with bob as the
                // local user, give "crActive=alice," and "users=alice(5)*;bob(7),".
                var userSessions = socketObject.Sessions.Where(x => !x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase)).ToArray();

                activeString = activeSessions.Any() ? $"crActive={string.Join(";", activeSessions.Select(u => $"{u.Uname}"))}," : "crActive=,";

                var userList = userSessions
                    .Select(x => $"{x.Uname}({x.Uid})" + (x.Mic.Equals("on") ? "*" : ""))
                    .ToList();

                users = userList.Any() ? $"users={string.Join(";", userList)}," : "users=,";
            }
            else
            {
                // The SIP format has no crActive and no mic markers. A session with a null Uname
                // is excluded too, because ?. yields null, which is not equal to false.
                var userList = socketObject.Sessions
                    .Where(x => !x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase) && x.Uname?.StartsWith(C9_CONF) == false)
                    .Select(x => $"{x.Uname}({x.Uid})")
                    .ToList();

                // The far-end name is appended even when null, which string.Join writes as empty.
                // Example: session alice(5) and far end "Desk" give "users=alice(5);Desk,".
                userList.Add(farendName);

                users = userList.Any() ? $"users={string.Join(";", userList)}," : "users=,";
                connectedNumber = string.IsNullOrEmpty(farendNumber) ? "connectedNumbers=," : $"connectedNumbers={farendNumber},";
            }


            


            string eventType = string.IsNullOrEmpty(crEvent) ? $"crEvent=," : $"crEvent={crEvent},";
            string vcName = string.Empty;
            
            // Plain intercom notes carry no vcName field.
            if (callButtonType == "dICM" || callButtonType == "SIPDICM")
            {
                vcName = $"vcName={c9RefNum},";
            }

            string filename = string.IsNullOrWhiteSpace(file) ? $"file=," : $"file={file},";
            // Field order is fixed: cr, crEvent, optional vcName, crActive, users,
            // connectedNumbers, file, optional ext, iface, and then the stored record string.
            var notes = $"cr={type},{eventType}{vcName}{activeString}{users}{connectedNumber}{filename}{opusVad}iface={iface},{buttonNumber}";

            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, endUsers, file);

            // The stop note is written before removal, so later notes for this C9RefNum find no
            // record until a new start.
            if (action == ArAction.UserRelease || action == ArAction.AutoRelease)
            {
                _activeArRecords.Remove(c9RefNum);
            }
        }

        /// <summary>
        /// Appends tsnow (local epoch ms), the text from fileName.ToFailedDeviceInfo(), server
        /// epoch ms and round-trip ms to the notes. The record type is "cr" plus the uppercased
        /// button type. Callers pass string.Empty rather than null when there is no file.
        /// </summary>
        private void UpdateDbActivityRecord(string buttonC9RefNum, string buttonLabel, string callButtonType, string notes, List<FarEndUserInformation> endUsers, string fileName)
        {
            var tsMs = _refreshLoginService.LocalTimeEpochMs;
            var userInfo = _userInfoCacheService.Value;

            _dbActivityRecordStringService.Add(userInfo.UserName, CallRecordType.CallType,
                $"cr{callButtonType.ToUpper()}",
                "c9client",
                $"{notes},tsnow={tsMs}{fileName.ToFailedDeviceInfo()},tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}", buttonC9RefNum,
                endUsers,
                0.ToString(), buttonLabel, null);
        }

        private bool TryAndGenerateCallRecordString(string c9RefNum, string buttonName, int vcId, int vcInstId, AudioDeviceTarget audioDeviceTarget, string ucId, string callButtonType, bool isRecorded, DeviceFailureFlag deviceFailureFlag)
        {
            // A record that is still open is logged and dropped without a stop note, then replaced
            // below.
            if (_activeArRecords.ContainsKey(c9RefNum))
            {
                _logService.Error($"Intercom AR: Is active while trying to INIT. button={buttonName} c9RefNum={c9RefNum}");
                _activeArRecords.Remove(c9RefNum);
            }

            if (string.IsNullOrEmpty(ucId))
            {
                // This check comes after the old record is removed, so an empty ucId leaves no
                // record at all for this C9RefNum.
                _logService.Error($"Intercom AR: Empty UcId, UcId is required. button={buttonName} c9RefNum={c9RefNum}");
                return false;
            }

            var uncRecordString = GenerateCallRecordString(c9RefNum, vcId, vcInstId, audioDeviceTarget, ucId, buttonName, callButtonType, isRecorded, deviceFailureFlag);

            _activeArRecords.Add(c9RefNum, uncRecordString);

            return true;
        }

        /// <summary>
        /// The optional states are used only to decide whether a missing record is logged as a
        /// warning.
        /// </summary>
        private bool TryAndGetCallRecordString(string c9RefNum, string buttonName, out string[] recordStringAndLabel,
            IntercomState newState = null, IntercomState oldState = null)
        {
            if (!_activeArRecords.ContainsKey(c9RefNum))
            {
                if (oldState != null && !oldState.IsIRing)
                    _logService.Warn($"Intercom AR: Can't find CallRecordString. button={buttonName} c9RefNum={c9RefNum}");
                recordStringAndLabel = null;
                return false;
            }

            recordStringAndLabel = SplitArRecord(_activeArRecords[c9RefNum]);
            return true;
        }

        private string[] SplitArRecord(string record)
        {
            return record.Split(new[] { Separator }, StringSplitOptions.None);
        }

        /// <summary>
        /// Builds the key=value record string and registers the call id with the gateway, this time
        /// with a timestamp. It returns the record string joined with the button label, iface and
        /// button type by Separator, the shape that SplitArRecord expects.
        /// </summary>
        private string GenerateCallRecordString(string c9RefNum, int vcId, int vcInstId, AudioDeviceTarget audioDeviceTarget,
            string callRecordId, string buttonLabel, string callButtonType, bool isRecorded, DeviceFailureFlag deviceFailureFlag)
        {
            var userInfo = _userInfoCacheService.Value;
            var recordedString = isRecorded ? "1" : "0";
            var audioDeviceFailureFlag = $"audioDeviceFailure={(deviceFailureFlag.MatchesDevice(audioDeviceTarget) ? "true": "false")}";

            // utcOffset is the local offset at the moment of the call, printed as a TimeSpan, for
            // example "-05:00:00".
            string info = $"ucID={callRecordId},usID={userInfo.SessionId},vcID={vcId},vcInst={vcInstId},rOpt={recordedString},ver={_assemblyService.GetAssemblyVersion()},utcOffset={TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now)},{audioDeviceFailureFlag}";

            var tsString = _refreshLoginService.GenerateTimeStampString(0);
            _gatewayService.SetUiCallId(c9RefNum, callRecordId, tsString);

            return $"{info},ts={tsString}{Separator}{buttonLabel}{Separator}{audioDeviceTarget.ToiFace()}{Separator}{callButtonType}";
        }


        /// <summary>
        /// Returns null when no record is open, so callers must check for null. Otherwise
        /// OnGlobalRelease runs on the gateway queue and the returned source completes after it. If
        /// _gatewayService is null, the queue call is skipped and the source never completes.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            if (_activeArRecords == null || _activeArRecords.Count == 0)
            {
                return null;
            }

            var tcs = new TaskCompletionSource<object>();

            _gatewayService?.RunOnGatewayQueue(gateway =>
            {
                OnGlobalRelease();
                tcs.SetResult(null);
            });
            
            return tcs;
        }

        /// <summary>
        /// Writes a toggleDevice stop note using the old device's iface and removes the record. An
        /// open record must exist, or the indexer throws KeyNotFoundException. ToggleDeviceStart
        /// then stores a new record for the new device.
        /// </summary>
        public void ToggleDeviceStop(ButtonArr button, AudioDeviceTarget audioDeviceTargetBefore, Type viewModelType, List<FarEndUserInformation> endUsers)
        {
            lock (_arLock)
            {
            var c9RefNum = button.C9RefNum;
            var split = SplitArRecord(_activeArRecords[c9RefNum]);
            _activeArRecords.Remove(button.C9RefNum);
            string recordString = split[0];
            string opusVad = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            int iface = audioDeviceTargetBefore.ToiFace();
            var callButtonType = GetCallButtonType(viewModelType);
            var buttonName = GetButtonName(viewModelType, button.ButtonLabel);

            string vcName = $"vcName={button.C9RefNum}";

            var stopNotes = $"cr=stop,crEvent=toggleDevice,{vcName},{opusVad}iface={iface},{recordString}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, stopNotes, endUsers, string.Empty);
            }
        }

        /// <summary>
        /// Stores a new record for the new device under the same ucId and writes a toggleDevice
        /// start note. If ucId is empty nothing is stored, and the error below is logged.
        /// </summary>
        public void ToggleDeviceStart(ButtonArr button, AudioDeviceTarget audioDeviceTargetAfter, string recordingFile, Type viewModelType, List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId)
        {
            lock (_arLock)
            {
            string c9RefNum = button.C9RefNum;
            var buttonName = GetButtonName(viewModelType, button.ButtonLabel);
            string vcName = $"vcName={button.C9RefNum}";

            string file = string.IsNullOrWhiteSpace(recordingFile) ? "" : $"file={recordingFile},";
            string opusVad = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            int iface = audioDeviceTargetAfter.ToiFace();
            var callButtonType = GetCallButtonType(viewModelType);
            var isRecorded = button.RecordingOption == RecordingOption.ClientAndServerRecording ||
                button.RecordingOption == RecordingOption.ServerOnlyRecording;

            TryAndGenerateCallRecordString(c9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTargetAfter, ucId, callButtonType, isRecorded, deviceFailureFlag);
            string[] recordStringAndLabel;
            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out recordStringAndLabel))
            {
                _logService.Error($"Intercom AR: Switching a device with no active Ars. button={button.ButtonLabel} c9RefNum={button.C9RefNum}");
                return;
            }

            var buttonNumber = recordStringAndLabel[0];

            var restartNotes = $"cr=start,crEvent=toggleDevice,{vcName},{file}{opusVad}iface={iface},{buttonNumber}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, restartNotes, endUsers, recordingFile);
            }

        }

        /// <summary>
        /// None, and any value not handled in GenerateActivityRecord's switch, produce no note.
        /// </summary>
        private enum ArAction
        {
            None,
            Initiated,
            Connect,
            PttIdle,
            PttUBusy,
            PttIBusy,
            PttAllBusy,
            AutoAnsweredMicOn,
            AutoAnswered,
            Answered,
            UserRelease,
            AutoRelease
        }

    }
}
