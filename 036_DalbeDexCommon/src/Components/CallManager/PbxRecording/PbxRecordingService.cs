/*
 * Sends activity records (ARs) for a call's start, stop, device toggle and recording-file
 * rotation, and drives SIP recording and QoS stats gathering alongside them. SendActivityRecord
 * builds each AR from the call model plus session, timing and version data. Recording is tracked
 * per audio device target in three slot fields. Starting a recording on a target first stops
 * whichever call held that slot, and stopping acts only for the call that holds it. Setup must run
 * before ARs are sent, or the recording option they carry stays 0.
 */
using C9Media;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager.QosStats;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameNix.Common.Components.Gateway.Models;
using C9Logging.Contracts;
using Convert = System.Convert;

namespace DalbeDex.Common.Components.CallManager.PbxRecording
{
    public class PbxRecordingService : IPbxRecordingService
    {
        private readonly ILogService _logService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly ICallStore _callStore;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly ISipService _sipService;
        private readonly IQosStatsService _qosStatsService;
        private readonly ISystemIOService _systemIoService;
        /// <summary>
        /// Voice recording preference as 0 or 1, set by Setup and sent both as rOpt and inside
        /// ArNotes.
        /// </summary>
        private int _voiceRecording;
        private readonly string _assemblyVersion;
        /// <summary>
        /// Call currently recording on each device target, or null; StoreCallModel fills these
        /// slots and ClearCallModel empties them.
        /// </summary>
        private CallModel _micCallModel;
        private CallModel _lhsCallModel;
        private CallModel _rhsCallModel;

        public PbxRecordingService(
                ILogService logService, 
                IUserInfoCacheService userInfoCacheService, 
                IRefreshLoginService refreshLoginService,
                IAssemblyService assemblyService,
                IUserPreferenceCacheService userPreferenceCacheService,
                IActivityRecordStringService activityRecordStringService,
                ISipService sipService,
                IQosStatsService qosStatsService,
                IRecordingLocationService recordingLocationService,
                ICallStore callStore,
                ISystemIOService systemIoService)
        {
            _logService = logService;
            _systemIoService = systemIoService;
            _sipService = sipService;
            _qosStatsService = qosStatsService;
            _userInfoCacheService = userInfoCacheService;
            _refreshLoginService = refreshLoginService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _activityRecordStringService = activityRecordStringService;
            _recordingLocationService = recordingLocationService;
            _callStore = callStore;

            _assemblyVersion = assemblyService.GetAssemblyVersion();
        }

        public void Setup()
        {
            // Convert.ToInt32 on the bool preference gives 1 when it is enabled and 0 otherwise. A
            // later change of preference only reaches the ARs after Setup runs again, although the
            // recording checks below read the preference directly.
            _voiceRecording = Convert.ToInt32(_userPreferenceCacheService.General.VoiceRecording);
        }

        public void SendToggleActivityRecord(CallModel callModel, bool isStop)
        {
            Log(nameof(SendToggleActivityRecord), callModel);
            if (isStop)
            {
                // Stopping by toggle resets the counter to 1 and, unlike StopRecording, does not
                // advance it.
                ResetFileCounter(callModel);
                // The recording is stopped only when this call holds the slot for its device
                // target, so a call whose slot another call took over leaves that other recording
                // running.
                if (_userPreferenceCacheService.General.VoiceRecording && ClearCallModel(callModel))
                {
                    _sipService.StopRecording(callModel.DeviceTarget);
                }
                SendActivityRecord(callModel, new PbxAr("stop", "toggleDevice"));
            }
                
            else
            {
                // A fresh start time and timestamp are stamped before recording starts, because
                // the file name is derived from CallStartTime and the AR carries Ts.
                callModel.CallStartTime = _refreshLoginService.GetDateTimeNow();
                callModel.Ts = _refreshLoginService.GenerateTimeStampString();
                if (_userPreferenceCacheService.General.VoiceRecording)
                {
                    StartRecording(callModel);
                }
                SendActivityRecord(callModel, new PbxAr("start", "toggleDevice"));
            }
            Log(nameof(SendToggleActivityRecord), callModel);
        }

        private void SendActivityRecord(CallModel callModel, PbxAr pbxAr)
        {
            // No AR is sent when there is no call or no cached user info, since the session id and
            // user name come from that info.
            if (callModel == null ||
                _userInfoCacheService.Value == null)
                return;

            var farEndUser = new List<PbxFarEndUserInformation>
            {
                new PbxFarEndUserInformation
                {
                    ContactName = callModel.FarendArName,
                    ConnectedNumber = callModel.ConnectedNumber
                }
            };

            // The same call and event are reported twice: once flattened into the ArNotes string
            // and once as the structured ActivityRecordNotes below.
            var notes = new ArNotes(callModel, pbxAr,
                _userInfoCacheService.Value.SessionId, _voiceRecording,
                _refreshLoginService.LocalTimeEpochMs.ToString(),
                _refreshLoginService.ServerTimeEpochMs.ToString(),
                _refreshLoginService.ServerRoundtripMs.ToString(),
                _assemblyVersion,
                _userPreferenceCacheService.Codec.OpusVad,
                _userInfoCacheService.Value.UserName).ToString();


            // Only favorites get a storedContact: FarendArName Front Desk with number 100 becomes
            // Front.Desk(100), and other calls send an empty string. The file value is
            // RecordingFile as set by StartRecording, which is why callers start recording before
            // sending a start AR.
            var activityRecordNotes = new ActivityRecordNotes
            {
                cr = pbxAr.Cr,
                crEvent = pbxAr.CrEvent,
                ucId = callModel.UcId,
                usId = _userInfoCacheService.Value.SessionId,
                rOpt = _voiceRecording.ToString(),
                ts = callModel.Ts,
                tsNow = $"{_refreshLoginService.LocalTimeEpochMs}",
                iFace = callModel.DeviceTarget.ToiFace().ToString(),
                ver = _assemblyVersion,
                connectedNumbers = callModel.ConnectedNumber,
                farEndContactName = callModel.FarEndContactName,
                myNumber = callModel.CallExtension.Number,
                extLine = callModel.CallExtension.Line.ToString(),
                storedContact = callModel.IsFavorite ? string.Join(".", callModel.FarendArName.Split(' ')) + "(" + callModel.ConnectedNumber + ")" : string.Empty,
                file = callModel.RecordingFile
            };

            _activityRecordStringService.Add(_userInfoCacheService.Value.UserName, 
                                            CallRecordType.CallAr, 
                                            "crDt", 
                                            "c9client", 
                                            notes, 
                                            string.Empty, 
                                            farEndUser, 
                                            string.Empty,
                                            string.Empty,
                                            activityRecordNotes);
        }

        public void SendStartActivityRecord(CallModel callModel)
        {
            // Logging is guarded because Log reads the model's fields.
            if (callModel != null)
                Log(nameof(SendStartActivityRecord), callModel);

            // A call with no start action sends no AR and starts no stats gathering.
            if (callModel == null || callModel.CallStartAction == CallStartAction.None)
                return;

            // The stop-side flag is reset before the start-side check, the reverse of
            // SendStopActivityRecord. When the check reports an existing start AR, a warning is
            // logged and nothing else runs, including stats gathering.
            callModel.ResetStopArFlag();
            if (callModel.CheckStartArExits())
            {
                _logService.Warn($"Duplicate Start AR detected UcId:{callModel.UcId}, GlobalCallId:{callModel.GlobalCallId}, ConnectedNumber:{callModel.ConnectedNumber} state:{callModel.CallState}");
                return;
            }

            callModel.CallStartTime = _refreshLoginService.GetDateTimeNow();
            callModel.Ts = _refreshLoginService.GenerateTimeStampString();

            var arEvents = callModel.CallStartAction.ToStartArEvents();

            // Recording starts before the events are sent, so each start AR carries the new file
            // name.
            if (arEvents.Any())
            {
                if (_userPreferenceCacheService.General.VoiceRecording)
                {
                    StartRecording(callModel);
                }

                foreach (var ar in arEvents)
                    SendActivityRecord(callModel, ar);
            }
            else
            {
                _logService.Error($"Summary=Ar Error,Detail=Unable to create an AR from call start action of {callModel.CallStartAction}");
            }

            // Stats gathering starts even when no AR could be built.
            _qosStatsService.StartGatheringStats(callModel);
            Log(nameof(SendStartActivityRecord), callModel);
        }

        public void SendStopActivityRecord(CallModel callModel)
        {
            if (callModel != null)
                Log(nameof(SendStopActivityRecord), callModel);

            if (callModel == null ||
                callModel.CallStartAction == CallStartAction.None ||
                callModel.CallState == CallUiStates.Disconnected)
                return;

            // An empty Ts means no start, toggle start or rotation ever stamped this call, so no
            // stop AR is sent.
            if (string.IsNullOrEmpty(callModel.Ts))
                return;

            callModel.ResetStartArFlag();
            if (callModel.CheckStopArExists())
            {
                _logService.Warn($"Duplicate Stop AR detected UcId:{callModel.UcId}, GlobalCallId:{callModel.GlobalCallId}, ConnectedNumber:{callModel.ConnectedNumber} state:{callModel.CallState}");
                return;
            }

            var arEvent = callModel.CallStopReasons.ToStopArEvent();

            // The stop AR goes out before recording stops. Stopping advances the file counter, so
            // a later restart of the same call writes under a new file name.
            if (arEvent != null)
            {
                SendActivityRecord(callModel, arEvent);
                if (_userPreferenceCacheService.General.VoiceRecording)
                {
                    StopRecording(callModel);
                }
            }
            else
            {
                // Missed, Failed and CompletedElsewhere are expected to have no stop event and are
                // not logged as errors. Stats gathering stops in every case that reaches this
                // point.
                if (callModel.CallStopReasons != CallStopReasons.Missed &&
                    callModel.CallStopReasons != CallStopReasons.Failed &&
                    callModel.CallStopReasons != CallStopReasons.CompletedElsewhere)
                    _logService.Error($"Summary=Ar Error,Detail=Unable to create an AR from call stop action of {callModel.CallStopReasons}");
            }

            _qosStatsService.StopGatheringStats(callModel);
            Log(nameof(SendStopActivityRecord), callModel);
        }

        private string GetRecordingPath(CallModel callModel)
        {
            // Joins the configured recording folder with the name from GetFileName, which is built
            // from the cached user name.
            return Path.Combine(_recordingLocationService.RecordingPath, callModel.GetFileName(_userInfoCacheService.Value.UserName));
        }

        private void StartRecording(CallModel callModel)
        {
            // Claiming the slot first stops any other call already recording on the same device
            // target.
            StoreCallModel(callModel);
            callModel.CallRecordingActive = true;
            var recordingPath = GetRecordingPath(callModel);
            // The path is passed by ref, so the SIP service may hand back a different path; only
            // its file-name part is kept for the ARs.
            _sipService.StartRecording(callModel.DeviceTarget, ref recordingPath);
            callModel.RecordingFile = _systemIoService.PathGetFileName(recordingPath);
        }

        private void StopRecording(CallModel callModel)
        {
            // Only the call that holds its device slot is stopped. The counter bump changes this
            // call's next file name, for example from ...-1.c9w to ...-2.c9w.
            if (ClearCallModel(callModel))
            {
                callModel.CallRecFileCounter += 1;

                _sipService.StopRecording(callModel.DeviceTarget);
                callModel.CallRecordingActive = false;
            }
        }

        private void StoreCallModel(CallModel callModel)
        {
            // Each handled target has its own slot, paired the same way in ClearCallModel. Targets
            // without a case are not tracked, so recording on them stops no other call.
            switch (callModel.DeviceTarget)
            {
                case AudioDeviceTarget.Mic:
                    if (_micCallModel != null)
                        StopRecording(_micCallModel);
                    _micCallModel = callModel;
                    break;
                case AudioDeviceTarget.SpakerRhs:
                    if (_lhsCallModel != null)
                        StopRecording(_lhsCallModel);
                    _lhsCallModel = callModel;
                    break;
                case AudioDeviceTarget.SpeakerLhs:
                    if (_rhsCallModel != null)
                        StopRecording(_rhsCallModel);
                    _rhsCallModel = callModel;
                    break;
            }
        }

        private bool ClearCallModel(CallModel callModel)
        {
            // Returns true and empties the slot only when this model is the one stored for its
            // target. For any other model, or an untracked target, the slot is left as it is and
            // false is returned.
            switch (callModel.DeviceTarget)
            {
                case AudioDeviceTarget.Mic:
                    // ReSharper disable once PossibleUnintendedReferenceComparison
                    if (callModel.Equals(_micCallModel))
                    {
                        _micCallModel = null;
                        return true;
                    }
                    break;
                case AudioDeviceTarget.SpakerRhs:
                    // ReSharper disable once PossibleUnintendedReferenceComparison
                    if (callModel.Equals(_lhsCallModel))
                    {
                        _lhsCallModel = null;
                        return true;
                    }
                    break;
                case AudioDeviceTarget.SpeakerLhs:
                    // ReSharper disable once PossibleUnintendedReferenceComparison
                    if (callModel.Equals(_rhsCallModel))
                    {
                        _rhsCallModel = null;
                        return true;
                    }
                    break;
            }
            return false;
        }

        public void ResetFileCounter(CallModel callModel)
        {
            Log(nameof(ResetFileCounter), callModel);
            
            // Counter 1 is the number of the first file in GetFileName; with recording off, the
            // counter is left unchanged.
            if (_userPreferenceCacheService.General.VoiceRecording)
            {
                callModel.CallRecFileCounter = 1;
            }

            Log(nameof(ResetFileCounter), callModel);
        }

        public void RotateRecordingFile(CallModel callModel, string recordingFile)
        {
            Log(nameof(RotateRecordingFile), callModel);

            // The stop AR goes out with the old Ts and file, then both are replaced so the start
            // AR reports the new file under a new timestamp; swapping the order would report the
            // new file as stopped. The recording itself is not touched here.
            SendActivityRecord(callModel, new PbxAr(pr: "stop", crEvent: "recFileChg"));
            callModel.Ts = _refreshLoginService.GenerateTimeStampString();
            callModel.RecordingFile = recordingFile;
            SendActivityRecord(callModel, new PbxAr(pr: "start", crEvent: "recFileChg"));

            Log(nameof(RotateRecordingFile), callModel);
        }
        private void Log(string method, CallModel callModel)
        {
            var logMessage = $"class={GetType().Name} " +
                             $"method={method} ucID={callModel.UcId} callState={callModel.CallState} " +
                             $"startReason={callModel.CallStartAction} " +
                             $"stopReason={callModel.CallStopReasons} " +
                             $"isLeg1={(_callStore.ConferenceLeg1 != null && callModel == _callStore.ConferenceLeg1 ? "true" : "false")} " +
                             $"isLeg2={(_callStore.ConferenceLeg2 != null && callModel == _callStore.ConferenceLeg2 ? "true" : "false")}";
            // Entries go out at Warn level. The public methods call this on entry and on exit, so
            // each state change shows as a before/after pair.
            _logService.Warn(logMessage);
        }        
    }
}
