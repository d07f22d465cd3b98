/*
 * Turns intercom call state changes into activity record entries and writes them through the
 * activity record string service. Each button, keyed by its c9RefNum, holds at most one active
 * record string in a shared dictionary. Start events (initiated, answered, a new recording file, a
 * new audio device) create that string, connect and ptt events read it, and stop events remove it.
 * Every written entry combines event keys, a participant list and the stored record text, followed
 * by local, server and round-trip timestamps. A global release writes a stop entry for every
 * button still in the dictionary; it runs on a background thread or is queued at log off, so all
 * dictionary access goes through one lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.ActivityRecord;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using JetBrains.Annotations;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using C9StateMachine;
using Prism.Events;
using DynamicGroupIntercomViewModel = QuabeVia.Components.DialBoard.Button.DynamicGroupIntercomViewModel;

namespace C9CallTypes.Intercom.ActivityRecord
{
    /// <summary>
    /// The dictionary of active records lives as long as the instance, so a button's start, its
    /// later ptt and connect entries and its stop must all go through the same instance.
    /// </summary>
    public class IntercomActivityRecordService : IIntercomActivityRecordService
    {
        /// <summary>
        /// Joins the four parts of a stored record: the key=value text, the button name, the iface
        /// number and the call button type. SplitArRecord cuts on the same string, so indexes 0 to
        /// 3 of its result keep this order.
        /// </summary>
        private const string Separator = "@|@";

        /// <summary>
        /// GroupId is sent as the group argument of every entry, as the text "0".
        /// </summary>
        public const string GroupName = "N/A";
        public const int GroupId = 0;

        /// <summary>
        /// Internal event kinds. The Ptt values map to crEvent codes 0 to 3 in
        /// GenerateActivityRecord, and None, the default, makes that method return without writing
        /// anything.
        /// </summary>
        private enum ArAction
        {
            None = 0,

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

        /// <summary>
        /// Spelled exactly as the three answered ArAction members, so a string compare against one
        /// of those member names, or against the crEvent written for them, matches.
        /// </summary>
        public static readonly List<string> LocalAnswered = new List<string> { "AutoAnsweredMicOn", "AutoAnswered", "Answered" };

        private const string Gateway = "GATEWAY";
        private const string SipDynamicIntercomButtonName = "SIP Dynamic Intercom";
        /// <summary>
        /// Session user names that start with this prefix are left out of the SIPDICM participant
        /// list.
        /// </summary>
        protected const string C9_CONF = "c9conf";

        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IGatewayService _gatewayService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        private readonly IAssemblyService _assemblyService;
        /// <summary>
        /// One entry per button c9RefNum. The value is the string built by
        /// GenerateCallRecordString. An entry exists from a start event until a stop, toggle,
        /// rollover or global release removes it.
        /// </summary>
        private Dictionary<string, string> _activeArRecords = new Dictionary<string, string>();
        /// <summary>
        /// Guards _activeArRecords, which the UI-driven calls and the background global release
        /// handler both touch.
        /// </summary>
        private readonly object _arLock = new object();
        private const string DynamicIntercomButtonName = "Dynamic Intercom";

        /// <summary>
        /// Stores the services and subscribes to GlobalRelease, so OnGlobalRelease can run as soon
        /// as the instance exists, on a thread other than the caller's.
        /// </summary>
        public IntercomActivityRecordService(
            ILogService logService, 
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

            // Global release is handled on a background thread. _activeArRecords is a plain
            // Dictionary, so every access to it is guarded by _arLock.
            eventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Registers a new call id with the gateway with an empty timestamp.
        /// GenerateCallRecordString later registers the same id again, with a real timestamp, when
        /// the record starts.
        /// </summary>
        public void SetGatewayUcId(string c9RefNum, ref string ucId)
        {
            // The "N" format gives 32 hex digits with no hyphens or braces. The id is returned
            // through ucId because every start path refuses an empty ucId.
            ucId = _dbActivityRecordStringService.GetGuid().ToString("N");
            _gatewayService.SetUiCallId(c9RefNum, ucId, string.Empty);
        }

        /// <summary>
        /// Maps one state-machine transition to zero, one, two or three entries. Only the first
        /// branch in the chain that matches is handled. An actions array holding several Ar actions
        /// therefore records only the one that comes first in this chain. Connect and ptt entries
        /// rely on a record already started for the button, while start entries replace any record
        /// still active.
        /// </summary>
        public void UpdateIntercomActivityRecord(
            IntercomState newState,
            IntercomState oldState,
            ButtonArr button,
            TransitionAction[] actions,
            SocketObject socketObject, 
            System.Type viewModelType,
            AudioDeviceTarget audioDeviceTarget,
            [NotNull] List<FarEndUserInformation> endUsers,
            bool activeUserChanged,
            ref bool autoAnswered,
            ref string ucId,
            string farendNumber = null,
            string farendName = null)
        {
            // Dynamic intercom view models get fixed names and the types "dICM" or "SIPDICM".
            // Every other view model type is recorded as "iCM" under the button's own label.
            string callButtonType = GetCallButtonType(viewModelType);
            string buttonName = GetButtonName(viewModelType, button.ButtonLabel);

            // rOpt in the record is 1 only for InitiallyOn or RecordingOn; any other option is
            // recorded as 0.
            bool isRecorded = button.RecordingOption == RecordingOption.InitiallyOn || button.RecordingOption == RecordingOption.RecordingOn;

            // The order here is very important. They need to be checked from the most complicated condition to the least complicated condition.
            // AR_STOP_USER, AR_STOP_AUTO should always be spitted out when the overall gateway state is idle. It will show the cause of idling.
            // Most of the conditions are mutually exclusive.
            if (actions.Contains(TransitionAction.ArStartInit))
            {
                // Start only: creates the button's record and writes a cr=start entry with
                // crEvent=Initiated.
                GenerateActivityRecord(ArAction.Initiated, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArConnectInit))
            {
                // A connect into AllBusy is tagged with ptt code 3, and any other new state with
                // code 1. Example: the state moves to AllBusy, so Connect and then PttAllBusy are
                // written. If no record was started yet, the Connect step first writes an
                // Initiated entry.
                ArAction pttAction = newState.Equals(IntercomState.AllBusy) ? ArAction.PttAllBusy : ArAction.PttIBusy;

                GenerateActivityRecord(ArAction.Connect, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(pttAction, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArStartConnectInit))
            {
                // Same as the connect branch, but the record is started first, so the Connect step
                // finds it. If the start is refused for an empty ucId, none of the three entries
                // is written.
                GenerateActivityRecord(ArAction.Initiated, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);

                ArAction pttAction = newState.Equals(IntercomState.AllBusy) ? ArAction.PttAllBusy : ArAction.PttIBusy;

                GenerateActivityRecord(ArAction.Connect, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(pttAction, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArStartAccept))
            {
                // An auto answer is split by the new state. Into AllBusy it is written as
                // AutoAnsweredMicOn plus ptt code 3; otherwise it is written as AutoAnswered plus
                // ptt code 2.
                if (autoAnswered)
                {
                    // The flag is consumed through the ref, so the next accept on this button is
                    // recorded as Answered unless the caller sets it again.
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
                    // A manual answer always pairs Answered with ptt code 3, whatever the new
                    // state.
                    GenerateActivityRecord(ArAction.Answered, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                }
            }
            else if (actions.Contains(TransitionAction.ArPttIBusy))
            {
                GenerateActivityRecord(ArAction.PttIBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArPttUBusy))
            {
                GenerateActivityRecord(ArAction.PttUBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArPttAllBusy))
            {
                GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArStopUser))
            {
                // Stop paths write ptt code 0 first and the stop entry second. The stop entry
                // removes the button's record, and the ptt entry needs that record to still exist,
                // so the order matters.
                GenerateActivityRecord(ArAction.PttIdle, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(ArAction.UserRelease, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (actions.Contains(TransitionAction.ArStopAuto))
            {
                // Same order as the user stop, with crEvent=AutoRelease on the stop entry.
                GenerateActivityRecord(ArAction.PttIdle, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                GenerateActivityRecord(ArAction.AutoRelease, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
            else if (activeUserChanged)
            {
                // N:N User handling. These don't need actions to be routed by the statemachine. The statemachine
                // doesn't know state changed for these.
                if (newState.Equals(IntercomState.IBusy))
                    GenerateActivityRecord(ArAction.PttIBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                // Only IBusy, UBusy and AllBusy produce an entry in this block; any other new
                // state writes nothing. These entries also need an active record for the button.
                if (newState.Equals(IntercomState.UBusy))
                    GenerateActivityRecord(ArAction.PttUBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                else if (newState.Equals(IntercomState.AllBusy))
                    GenerateActivityRecord(ArAction.PttAllBusy, button.C9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
            }
        }

        /// <summary>
        /// Closes the current record with a recFileChg stop entry, then opens a new record with a
        /// recFileChg start entry that names the new file. Both entries share one
        /// SocketObjectRecorder. The participant list comes from the socket object that owned the
        /// old file, and the new record takes its device failure flag from that same object.
        /// </summary>
        public void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, System.Type viewModelType, List<FarEndUserInformation> endUsers, SocketObject previousSO, ref string ucId, string farendNumber = null, string farendName = null)
        {
            string c9RefNum = button.C9RefNum;
            // Here ext=opus depends only on the preference, whereas GenerateActivityRecord also
            // requires a file name.
            string opusString = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            var iface = audioDeviceTarget.ToiFace();
            string callButtonType = GetCallButtonType(viewModelType);
            string buttonName = GetButtonName(viewModelType, button.ButtonLabel);
            bool isRecorded = button.RecordingOption == RecordingOption.InitiallyOn || button.RecordingOption == RecordingOption.RecordingOn;

            string rolloverArgs = string.Empty;
            // Dynamic intercom entries carry vcName with the c9RefNum, for example "vcName=A1,"
            // for c9RefNum A1.
            if (callButtonType == "dICM" || callButtonType == "SIPDICM")
            {
                rolloverArgs = $"vcName={c9RefNum}"+",";
            }

            string participnatNote = ConstructParticipantNote(previousSO, callButtonType, farendNumber, farendName);
            SocketObjectRecorder sor = new SocketObjectRecorder(c9RefNum, RecorderReason.SocketObjectEvent);
            string activeRecord;
            bool hasActive;
            // Remove hands back the old record in the same locked step, so the global release
            // loop, which also removes under the lock and skips missing keys, does not write a
            // second stop for it.
            lock (_arLock)
                hasActive = _activeArRecords.Remove(c9RefNum, out activeRecord);
            if (hasActive)
            {
                string[] stopCallRecord = SplitArRecord(activeRecord);
                string stopActivityRecord = stopCallRecord[0];
                // The stop entry reuses index 0 of the stored record, so it repeats the old ucID
                // and ts values. It carries no file key.
                string stopNotes = $"cr=stop,crEvent=recFileChg,{rolloverArgs}{participnatNote}{opusString}iface={iface},{stopActivityRecord}";
                UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, stopNotes, endUsers, recordingFile, sor);
            }
            else
            {
                _logService.Error("Intercom AR: Rolling a file with no previous active ARs. Stop AR is not logged. " +
                    $"button={button.ButtonLabel} c9RefNum={button.C9RefNum}");
            }

            // A blank recordingFile leaves the file key out entirely rather than writing "file=,".
            string newRecFileName = string.IsNullOrWhiteSpace(recordingFile) ? "" : $"file={recordingFile},";

            // The result is not checked here. The lookup below tells whether the new record was
            // stored, and it fails when the start was refused for an empty ucId.
            TryAndGenerateCallRecordString(c9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, previousSO.DeviceFailureFlag);

            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out string[] callRecord))
            {
                _logService.Error("Intercom AR: Unable to add new AR when rolling a file. " +
                 $"button={button.ButtonLabel} c9RefNum={button.C9RefNum} recfile={newRecFileName}");
                return;
            }

            string activityRecord = callRecord[0];
            // Example: recordingFile "r2.wav" on an iCM button with no sessions and the preference
            // off gives "cr=start,crEvent=recFileChg,crActive=,users=,file=r2.wav,iface=",
            // followed by the iface number and the new record text.
            string startNotes = $"cr=start,crEvent=recFileChg,{rolloverArgs}{participnatNote}{newRecFileName}{opusString}iface={iface},{activityRecord}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, startNotes, endUsers, recordingFile, sor);
        }

        /// <summary>
        /// Returns null when no record is active, so callers must handle a null result. Otherwise
        /// the release is queued on the gateway queue. The returned source is completed there,
        /// after every stop entry has been written.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _logService.Info("IntercomActivityRecordService: OnLogOff Started.");

            if (_activeArRecords == null || _activeArRecords.Count == 0)
            {
                _logService.Info("IntercomActivityRecordService: OnLogOff Finished. No Active Call Records.");
                return null;
            }

            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            _gatewayService?.RunOnGatewayQueue((_) =>
            {
                _logService.Info("IntercomActivityRecordService: OnLogOff OnGlobalRelease started.");
                OnGlobalRelease();
                _logService.Info("IntercomActivityRecordService: OnLogOff OnGlobalRelease finished.");
                tcs.SetResult(null);
                _logService.Info("IntercomActivityRecordService: OnLogOff Finished.");
            });
            return tcs;
        }

        /// <summary>
        /// Closes the button's record with a toggleDevice stop entry that reports the device being
        /// left. ToggleDeviceStart is the matching half that opens a new record for the new device.
        /// </summary>
        public void ToggleDeviceStop(ButtonArr button, 
            AudioDeviceTarget audioDeviceTargetBefore, 
            System.Type viewModelType, 
            [NotNull] List<FarEndUserInformation> endUsers,
            SocketObject socketObject,
            string farendNumber = null, 
            string farendName = null)
        {
            string c9RefNum = button.C9RefNum;
            // If no active record exists for this button, an error is logged and no stop entry
            // is written.
            string activeRecord;
            bool hasActive;
            lock (_arLock)
                hasActive = _activeArRecords.Remove(c9RefNum, out activeRecord);
            if (!hasActive)
            {
                _logService.Error("Intercom AR: Switching a device with no active Ars. Stop AR is not logged. " +
                    $"button={button.ButtonLabel} c9RefNum={button.C9RefNum}");
                return;
            }
            // The stored record text is reused as it is, so the stop entry carries the ucID and ts
            // of the record being closed.
            string[] callRecord = SplitArRecord(activeRecord);
            string arString = callRecord[0];
            string opusString = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            int iface = audioDeviceTargetBefore.ToiFace();
            string callButtonType = GetCallButtonType(viewModelType);
            string buttonName = GetButtonName(viewModelType, button.ButtonLabel);

            string ToggleDeviceArgs = string.Empty;
            if (callButtonType == "dICM" || callButtonType == "SIPDICM")
            {
                ToggleDeviceArgs = $"vcName={c9RefNum}"+",";
            }

            string participnatNote = ConstructParticipantNote(socketObject, callButtonType, farendNumber, farendName);
            // No file key is written for this stop entry, and an empty file name is passed on.
            string notes = $"cr=stop,crEvent=toggleDevice,{ToggleDeviceArgs}{participnatNote}{opusString}iface={iface},{arString}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, endUsers, string.Empty, socketObject.SocketObjectRecorder);
        }

        /// <summary>
        /// Opens a new record after ToggleDeviceStop has removed the old one, using the new
        /// device's iface and the ucId given. If a record is still active,
        /// TryAndGenerateCallRecordString logs an error and replaces it.
        /// </summary>
        public void ToggleDeviceStart(     ButtonArr button, 
            AudioDeviceTarget audioDeviceTargetAfter,
            string recordingFile,
            System.Type viewModelType, 
            [NotNull] List<FarEndUserInformation> endUsers,
            SocketObject socketObject,
            ref string ucId,
            string farendNumber = null, 
            string farendName = null)
        {
            string c9RefNum = button.C9RefNum;
            string buttonName = GetButtonName(viewModelType, button.ButtonLabel);

            string ToggleDeviceArgs = string.Empty;
            string callButtonType = GetCallButtonType(viewModelType);
            if (callButtonType == "dICM" || callButtonType == "SIPDICM")
            {
                ToggleDeviceArgs = $"vcName={c9RefNum}"+",";
            }

            string newRecFileName = string.IsNullOrWhiteSpace(recordingFile) ? "" : $"file={recordingFile},";
            string opusString = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";

            int iface = audioDeviceTargetAfter.ToiFace();
            bool isRecorded = button.RecordingOption == RecordingOption.InitiallyOn || button.RecordingOption == RecordingOption.RecordingOn;
            
            // The return value is ignored; the lookup below detects a refused start.
            TryAndGenerateCallRecordString(c9RefNum, buttonName, button.VcId, button.VcInstId, audioDeviceTargetAfter, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag);

            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out string[] callRecord))
            {
                _logService.Error("Intercom AR: Switching a device with no active Ars. " +
                    $"button={button.ButtonLabel} c9RefNum={button.C9RefNum}");
                return;
            }

            string arGeneratedString = callRecord[0];

            string participnatNote = ConstructParticipantNote(socketObject, callButtonType, farendNumber, farendName);
            // Unlike the stop half, this entry names the recording file when one is given.
            string notes = $"cr=start,crEvent=toggleDevice,{ToggleDeviceArgs}{participnatNote}{newRecFileName}{opusString}iface={iface},{arGeneratedString}";

            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, endUsers, recordingFile, socketObject.SocketObjectRecorder);
        }

        /// <summary>
        /// The two dynamic view models report fixed names. Stored records then carry that name, and
        /// OnGlobalRelease reads it back from them.
        /// </summary>
        private string GetButtonName(System.Type viewModelType, string buttonLabel)
        {
            if (viewModelType == typeof(DynamicGroupIntercomViewModel))
                return DynamicIntercomButtonName;
            if (viewModelType == typeof(SipDynamicIntercomViewModel))
                return SipDynamicIntercomButtonName;

            return buttonLabel;
        }

        /// <summary>
        /// The result also picks the type argument of every entry: "cr" plus the upper-case type,
        /// for example "crDICM".
        /// </summary>
        private string GetCallButtonType(System.Type viewModelType)
        {
            if (viewModelType == typeof(DynamicGroupIntercomViewModel))
                return "dICM";
            if(viewModelType == typeof(SipDynamicIntercomViewModel))
                return "SIPDICM";
            return "iCM";
        }

        /// <summary>
        /// Writes a UserRelease stop entry for every active record. No button or view model is
        /// available here, so the name, iface and type are read back from parts 1 to 3 of each
        /// stored string. The participant and file keys are left out.
        /// </summary>
        private void OnGlobalRelease()
        {
            var opusString = _userPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            // The keys are copied under the lock so the loop can run without holding it while the
            // dictionary changes.
            List<string> keys;
            lock (_arLock)
                keys = _activeArRecords.Keys.ToList();
            List<FarEndUserInformation> endUsers = new List<FarEndUserInformation>();
            foreach (string c9RefNum in keys)
            {
                string activeRecord;
                // Keys removed elsewhere since the copy, for example by a toggle or rollover stop,
                // are skipped.
                lock (_arLock)
                    if (!_activeArRecords.Remove(c9RefNum, out activeRecord))
                        continue;
                string[] callRecord = SplitArRecord(activeRecord);
                string arString = callRecord[0];
                string buttonName = callRecord[1];
                string ifaceString = callRecord[2];
                string callButtonType = callRecord[3];
                string dICMString = string.Empty;
                if (callButtonType == "dICM" || callButtonType == "SIPDICM")
                {
                    dICMString = $"vcName={c9RefNum}"+",";
                }

                // Example: a dICM record for c9RefNum A1 with the preference off gives
                // "cr=stop,crEvent=UserRelease,vcName=A1,iface=", followed by the stored iface and
                // record text.
                string notes = "cr=stop,crEvent=UserRelease,"+ dICMString+ opusString+"iface=" + ifaceString + "," + arString;
                // An empty end-user list and an empty file name are sent, and the recorder is
                // tagged with the GlobalRelease reason.
                UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, endUsers, string.Empty, new SocketObjectRecorder(c9RefNum, RecorderReason.GlobalRelease));
            }
        }

        /// <summary>
        /// Builds and writes one entry for an action. Start actions first create the button's
        /// record, every action then needs that record, and the stop actions remove it after
        /// writing. The notes run in this order: cr, crEvent, optional vcName, participants, file,
        /// optional ext=opus, iface, then the stored record text.
        /// </summary>
        private void GenerateActivityRecord(
            ArAction action, 
            string c9RefNum, 
            string buttonName, 
            int vcId,
            int vcInstId,
            AudioDeviceTarget audioDeviceTarget, 
            SocketObject socketObject, 
            string callButtonType,
            List<FarEndUserInformation> endUsers,
            string ucId,
            IntercomState newState,
            IntercomState oldState,
            string farendNumber,
            string farendName,
            bool isRecorded)
        {
            string cr;
            string crEvent;

            // The file key comes from the socket object here, not from a parameter. ext=opus is
            // added only when that file name is not blank.
            string fileName = socketObject.RecFilename;
            string opusString = !string.IsNullOrWhiteSpace(fileName) && _userPreferenceCacheService.Codec.OpusVad ? "ext=opus,": "";
            int iface = audioDeviceTarget.ToiFace();

            var userInfo = _userInfoCacheService.Value;
            var us = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(userInfo.UserName, System.StringComparison.InvariantCultureIgnoreCase));

            // Each action sets cr and crEvent. The four start-type actions also create the record,
            // and they return without writing when that is refused for an empty ucId.
            switch (action)
            {
                case ArAction.Initiated:
                    cr = "start";
                    crEvent = "Initiated";
                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                        return;
                    break;
                // crEvent stays null for a connect. That becomes "crEvent=," below and also marks
                // this case for the recovery step after the lookup.
                case ArAction.Connect:
                    cr = "connect";
                    crEvent = null;
                    break;
                case ArAction.AutoAnsweredMicOn:
                    cr = "start";
                    crEvent = "AutoAnsweredMicOn";
                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                        return;
                    break;
                case ArAction.AutoAnswered:
                    cr = "start";
                    crEvent = "AutoAnswered";
                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                        return;
                    break;
                case ArAction.Answered:
                    cr = "start";
                    crEvent = "Answered";
                    if (!TryAndGenerateCallRecordString(c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, ucId, callButtonType, isRecorded, socketObject.DeviceFailureFlag))
                        return;
                    break;
                // Ptt codes: AllBusy 3, UBusy 2, IBusy 1, Idle 0.
                case ArAction.PttAllBusy:
                    cr = "ptt";
                    crEvent = "3";
                    break;
                case ArAction.PttUBusy:
                    cr = "ptt";
                    crEvent = "2";
                    break;
                case ArAction.PttIBusy:
                    cr = "ptt";
                    crEvent = "1";
                    break;
                case ArAction.PttIdle:
                    cr = "ptt";
                    crEvent = "0";
                    break;
                case ArAction.UserRelease:
                    cr = "stop";
                    crEvent = "UserRelease";
                    break;
                case ArAction.AutoRelease:
                    cr = "stop";
                    crEvent = "AutoRelease";
                    break;
                // None and any unlisted value write nothing.
                default:
                    return;
            }

            // A missing record ends the call without writing anything, except for a connect.
            if (!TryAndGetCallRecordString(c9RefNum, buttonName, out string[] callRecord, newState, oldState))
            {
                // The recursive Initiated call starts the record and writes its own start entry,
                // then the lookup is retried. If that start was refused, the connect is dropped
                // too.
                if (cr == "connect" && crEvent == null) // Moving from idle to busy. Didn't go to iBusy first.
                {
                    GenerateActivityRecord(ArAction.Initiated, c9RefNum, buttonName, vcId, vcInstId, audioDeviceTarget, socketObject, callButtonType, endUsers, ucId, newState, oldState, farendNumber, farendName, isRecorded);
                    if (!TryAndGetCallRecordString(c9RefNum, buttonName, out callRecord, newState, oldState))
                        return;
                }
                else
                    return;
            }

            string arGeneratedString = callRecord[0];

            // Example: PttUBusy gives "crEvent=2,", and Connect gives "crEvent=,".
            string activityRecord = string.IsNullOrEmpty(crEvent) ? $"crEvent=," : $"crEvent={crEvent}" + ",";
            string dICMString = string.Empty;
            if (callButtonType == "dICM" || callButtonType == "SIPDICM")
            {
                dICMString = $"vcName={c9RefNum}"+",";
            }

            // Unlike rollover and toggle, a missing file is written as an empty "file=," key
            // rather than left out.
            string recFile = string.IsNullOrWhiteSpace(fileName) ? "file=," : "file=" + fileName + ",";
            // Example for an iCM button with PttAllBusy, one session u1 (uid 7, mic on), no file
            // and the preference off: "cr=ptt,crEvent=3,crActive=u1,users=u1(7)*,file=,iface=",
            // followed by the iface number and the stored record text.
            string participnatNote = ConstructParticipantNote(socketObject, callButtonType, farendNumber, farendName);            string notes = $"cr={cr},{activityRecord}{dICMString}{participnatNote}{recFile}{opusString}iface={iface},{arGeneratedString}";
            UpdateDbActivityRecord(c9RefNum, buttonName, callButtonType, notes, endUsers, fileName, socketObject.SocketObjectRecorder);

            // Removal comes after writing because the write needs the stored record. A later ptt
            // or connect for this button then finds nothing until a new start.
            if (action == ArAction.UserRelease || action == ArAction.AutoRelease)
                lock (_arLock)
                    _activeArRecords.Remove(c9RefNum);
        }

        /// <summary>
        /// Builds the participant part of the notes, always ending in a comma. For iCM and dICM,
        /// crActive lists mic-on sessions other than the local user, and users lists every session
        /// not named GATEWAY, with "*" after those whose mic is on. SIPDICM instead lists the
        /// far-end sessions plus farendName, followed by the connected number.
        /// </summary>
        private string ConstructParticipantNote(SocketObject socketObject, string callButtonType, string farendNumber, string farendName)
        {
            string callNote;
            if (callButtonType != "SIPDICM")
            {
                // The mic check is an exact, case-sensitive match on "on", while user and gateway
                // names are compared ignoring case. The local user is matched on Unamef, but
                // crActive prints Uname.
                var crActiveTemp = socketObject.Sessions.Where(s => s.Mic.Equals("on")).Where(x => !x.Unamef.Equals(_userInfoCacheService.Value.UserName, System.StringComparison.InvariantCultureIgnoreCase));
                var users = socketObject.Sessions.Where(x => !x.Fname.Equals(Gateway, System.StringComparison.InvariantCultureIgnoreCase));

                // Example: sessions u1 (uid 7, mic on) and u2 (uid 8, mic off), neither local nor
                // gateway, give "crActive=u1,users=u1(7)*;u2(8),".
                var crActiveString = crActiveTemp.Any() ? $"crActive={string.Join(";", crActiveTemp.Select(u => u.Uname))}" : "crActive=";
                var temp = users.Select(x => $"{x.Uname}({x.Uid})" + (x.Mic.Equals("on") ? "*" : "")).ToList();
                var usersString = temp.Any() ? $"users={string.Join(";", temp)}" : "users=";
                callNote = crActiveString + "," + usersString + ",";
            }
            else
            {
                // A session with a null Uname is dropped too, because the null-conditional compare
                // yields null, which does not equal false.
                var farendUsers = socketObject.Sessions.Where(x => !x.Fname.Equals(Gateway, System.StringComparison.InvariantCultureIgnoreCase) && x.Uname?.StartsWith(C9_CONF) == false);
                List<string> participants = farendUsers.Select(x => $"{x.Uname}({x.Uid})").ToList();

                // farendName is added as a bare name, without a uid.
                if (farendName != null)
                {
                    participants.Add(farendName);
                }
                var usersString = participants.Any() ? $"users={string.Join(";", participants)}" : "users=";
                // Example: far-end sessions p1 (uid 3) and p2 (uid 4), a null farendName and
                // farendNumber "100" give "users=p1(3);p2(4),connectedNumbers=100,".
                var connectedNumbers = string.IsNullOrEmpty(farendNumber) ? "connectedNumbers=" : $"connectedNumbers={farendNumber}";
                callNote = usersString + "," + connectedNumbers + ",";
            }

            return callNote;
        }

        /// <summary>
        /// Every entry goes through here. The notes get tsnow (local epoch ms), the text
        /// ToFailedDeviceInfo returns for the file name, tsserver and tsrtt appended. The record
        /// type is "cr" plus the upper-case call button type.
        /// </summary>
        private void UpdateDbActivityRecord(
            string buttonC9RefNum, 
            string buttonLabel, 
            string callButtonType,
            string notes, 
            [NotNull] List<FarEndUserInformation> endUsers,
            string fileName,
            SocketObjectRecorder recorder = null)
        {
            long timestampMsNow = _refreshLoginService.LocalTimeEpochMs;
            var userInfo = _userInfoCacheService.Value;

            // The group argument is always "0", and the user name comes from the cached user info
            // at the moment of writing.
            _dbActivityRecordStringService.Add(
                userInfo.UserName, 
                CallRecordType.Intercom, 
                "cr" + callButtonType.ToUpper(),  
                "c9client", 
                notes + $",tsnow={timestampMsNow}{fileName.ToFailedDeviceInfo()},tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}",  
                buttonC9RefNum, 
                endUsers, 
                GroupId.ToString(), 
                buttonLabel, 
                null, 
                recorder);
        }

        /// <summary>
        /// Creates the active record for a button. An older record still stored is logged and
        /// discarded first, even when the call then fails, so a refused start also leaves the
        /// button with no record. Returns false only for a null or empty ucId.
        /// </summary>
        private bool TryAndGenerateCallRecordString(string c9RefNum, string buttonName, int vcId, int vcInstId, AudioDeviceTarget audioDeviceTarget, string ucId, string callButtonType, bool isRecorded, DeviceFailureFlag deviceFailureFlag)
        {
            lock (_arLock)
            {
                if (_activeArRecords.ContainsKey(c9RefNum))
                {
                    _logService.Error($"Intercom AR: Is active while trying to INIT. button={buttonName} c9RefNum={c9RefNum}");
                    _activeArRecords.Remove(c9RefNum);
                }
            }

            if (string.IsNullOrEmpty(ucId))
            {
                _logService.Error($"Intercom AR: Empty UcId, UcId is required. button={buttonName} c9RefNum={c9RefNum}");
                return false;
            }

            // The earlier removal keeps this Add from meeting the same key in the normal sequence;
            // Dictionary.Add throws on a key that is already present.
            string arRecordString = GenerateCallRecordString(c9RefNum, vcId, vcInstId, audioDeviceTarget, ucId, buttonName, callButtonType, isRecorded, deviceFailureFlag);
            lock (_arLock)
                _activeArRecords.Add(c9RefNum, arRecordString);

            return true;
        }

        /// <summary>
        /// Looks up and splits the stored record without removing it, so connect and ptt entries
        /// can share it. The state arguments only decide whether a miss is logged.
        /// </summary>
        private bool TryAndGetCallRecordString(string c9RefNum, string buttonName, out string[] recordStringAndLabel, IntercomState newState = null, IntercomState oldState = null)
        {
            string activeRecord;
            bool hasActive;
            lock (_arLock)
                hasActive = _activeArRecords.TryGetValue(c9RefNum, out activeRecord);
            if (!hasActive)
            {
                // A miss is warned about only when an old state is given and it is not IRing.
                // Callers that pass no states, such as rollover and toggle start, log their own
                // error.
                if (!(oldState is null) && !oldState.IsIRing) // Sometimes indicator event don't arrive. This usually happen on stop requests. 
                    _logService.Warn($"Intercom AR: Can't find CallRecordString. button={buttonName} c9RefNum={c9RefNum}");

                recordStringAndLabel = null;
                return false;
            }

            recordStringAndLabel = SplitArRecord(activeRecord);

            return true;
        }

        /// <summary>
        /// Empty parts are kept, so a record built by GenerateCallRecordString splits into at least
        /// four parts, in Separator order.
        /// </summary>
        private string[] SplitArRecord(string record)
        {
            return record.Split(new[] { Separator }, System.StringSplitOptions.None);
        }

        /// <summary>
        /// Builds the stored record. As a side effect it registers the call id and timestamp with
        /// the gateway, so every started record is announced there.
        /// </summary>
        private string GenerateCallRecordString(string c9RefNum, int vcId, int vcInstId, AudioDeviceTarget audioDeviceTarget, string callRecordId, string buttonLabel, string callButtonType, bool isRecorded, DeviceFailureFlag deviceFailureFlag)
        {
            var userInfo = _userInfoCacheService.Value;
            // Example: vcID 12, vcInst 1 and a recorded button give
            // "...vcID=12,vcInst=1,rOpt=1,...".
            string recordingOption = isRecorded ? "1" : "0";
            var audioDeviceFailure = deviceFailureFlag.MatchesDevice(audioDeviceTarget);
            // utcOffset is the TimeSpan text of the local offset, for example "-05:00:00".
            // audioDeviceFailure is true when the failure flag matches the target device.
            string recordingStringFirst = $"ucID={callRecordId},usID={userInfo.SessionId},vcID={vcId},vcInst={vcInstId},rOpt={recordingOption},ver={_assemblyService.GetArVersion()}"
                + $",utcOffset={System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now)},audioDeviceFailure={(audioDeviceFailure ? "true" : "false")}";

            // The same timestamp goes into ts and to the gateway, so both carry one value.
            string timestampString = _refreshLoginService.GenerateTimeStampString(0);
            _gatewayService.SetUiCallId(c9RefNum, callRecordId, timestampString);
            // Example: label "Desk 2" and type "iCM" give "ucID=...,ts=T@|@Desk 2@|@", then the
            // iface number, then "@|@iCM". Splitting it yields the record text, "Desk 2", the
            // iface text and "iCM".
            return $"{recordingStringFirst},ts={timestampString}{Separator}{buttonLabel}{Separator}{audioDeviceTarget.ToiFace()}{Separator}{callButtonType}";
        }
    }
}
