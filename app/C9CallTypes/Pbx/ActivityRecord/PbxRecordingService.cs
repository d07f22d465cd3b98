/*
 * Sends PBX activity records (start, stop, toggle and file-rotation events) through the activity
 * record string service, and drives SIP recording for each call. One call model is tracked per
 * audio device target: microphone, line sink and right-hand line sink. Starting a recording on a
 * target first stops whichever call was recording there. Stopping only acts on the call currently
 * tracked for that target. The voice recording option written into records is a snapshot taken in
 * Setup. The public operations log the call state at entry and exit.
 */
using System;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;

namespace C9CallTypes.Pbx.ActivityRecord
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
        /// 0 or 1, copied from the voice recording preference by Setup. It stays 0 until Setup
        /// runs. It feeds rOpt and ArNotes, while recording decisions read the live preference
        /// instead.
        /// </summary>
        private int _voiceRecording;
        private readonly string _assemblyVersion;

        /// <summary>
        /// The call currently recording on each device target, or null. These three fields decide
        /// whether stopping a call also stops SIP recording.
        /// </summary>
        private ICallModel _micCallModel;
        private ICallModel _lhsCallModel;
        private ICallModel _rhsCallModel;

        public PbxRecordingService(ILogService logService
            , IUserInfoCacheService userInfoCacheService
            , IRefreshLoginService refreshLoginService
            , IAssemblyService assemblyService
            , IUserPreferenceCacheService userPreferenceCacheService
            , IActivityRecordStringService activityRecordStringService
            , ISipService sipService
            , IQosStatsService qosStatsService
            , IRecordingLocationService recordingLocationService
            , ICallStore callStore
            , ISystemIOService systemIoService)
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
            _assemblyVersion = assemblyService.GetArVersion();
        }

        public void Setup()
        {
            _voiceRecording = Convert.ToInt32(_userPreferenceCacheService.General.VoiceRecording);
        }


        /// <summary>
        /// On stop, the file counter is reset and SIP recording is stopped only if this call is the
        /// one tracked for its target; then the stop record is sent. On start, the call gets a new
        /// start time and Ts, recording starts if enabled, and the start record is sent. Both use
        /// the "toggleDevice" event.
        /// </summary>
        public void SendToggleActivityRecord(ICallModel callModel, bool isStop)
        {
            Log(nameof(SendToggleActivityRecord), callModel);

            if (isStop)
            {
                // The counter is reset before the stop record goes out. Unlike StopRecording, this
                // path neither increments the counter nor clears CallRecordingActive.
                ResetFileCounter(callModel);
                if (_userPreferenceCacheService.General.VoiceRecording && ClearCallModel(callModel))
                {
                    _sipService.StopRecording(callModel.DeviceTarget);
                }

                SendActivityRecord(callModel, new PbxAr("stop", "toggleDevice"));
            }
            else
            {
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

        /// <summary>
        /// Does nothing when the call is null or no user info is loaded. Otherwise the same event
        /// is sent in two forms: the ArNotes string and the structured ActivityRecordNotes, both
        /// stamped with local and server epoch times.
        /// </summary>
        private void SendActivityRecord(ICallModel callModel, PbxAr pbxAr)
        {
            if (callModel == null || _userInfoCacheService.Value == null)
            {
                return;
            }

            var farEndUsers = new[]
            {
                new PbxFarEndUserInformation {ContactName = callModel.FarendArName, ConnectedNumber = callModel.ConnectedNumber}
            };

            var arNotes = new ArNotes(callModel
                , pbxAr
                , _userInfoCacheService.Value.SessionId
                , _voiceRecording
                , _refreshLoginService.LocalTimeEpochMs.ToString()
                , _refreshLoginService.ServerTimeEpochMs.ToString()
                , _refreshLoginService.ServerRoundtripMs.ToString()
                , _assemblyVersion
                , _userPreferenceCacheService.Codec.OpusVad
                , _userInfoCacheService.Value.UserName).ToString();

            var activityRecordNotes = new ActivityRecordNotes
            {
                cr = pbxAr.Cr,
                crEvent = pbxAr.CrEvent,
                ucId = callModel.UcId,
                usId = _userInfoCacheService.Value.SessionId,
                rOpt = _voiceRecording.ToString(),
                ts = callModel.Ts,
                tsNow = _refreshLoginService.LocalTimeEpochMs.ToString(),
                iFace = callModel.DeviceTarget.ToiFace().ToString(),
                ver = _assemblyVersion,
                connectedNumbers = callModel.ConnectedNumber,
                farEndContactName = callModel.FarEndContactName,
                myNumber = callModel.CallExtension.Number,
                extLine = callModel.CallExtension.Line.ToString(),
                storedContact = callModel.IsFavorite
                    ? string.Join(".", callModel.FarendArName.Split(' ')) + "(" + callModel.ConnectedNumber + ")"
                    : string.Empty,
                file = callModel.RecordingFile
            };


            _activityRecordStringService.Add(_userInfoCacheService.Value.UserName, CallRecordType.PbxCallRecord , "crDt", "c9client", arNotes,
                string.Empty, farEndUsers, string.Empty, string.Empty, activityRecordNotes);
        }

        /// <summary>
        /// Skips calls with no start action. The stop-record flag is reset first, then the
        /// duplicate check runs, so a call that already has a start is logged and left unchanged.
        /// One start action can map to several events, and each is sent.
        /// </summary>
        public void SendStartActivityRecord(ICallModel callModel)
        {
            if (callModel != null)
                Log(nameof(SendStartActivityRecord), callModel);

            if (callModel == null || callModel.CallStartAction == CallStartAction.None)
            {
                return;
            }

            callModel.ResetStopArFlag();

            if (callModel.CheckStartArExits())
            {
                _logService.Warn($"Duplicate Start AR detected UcId:{callModel.UcId}, GlobalCallId:{callModel.GlobalCallId}, ConnectedNumber:{callModel.ConnectedNumber} state:{callModel.CallState}");
                return;
            }

            callModel.CallStartTime = _refreshLoginService.GetDateTimeNow();
            callModel.Ts = _refreshLoginService.GenerateTimeStampString();

            var pbxAr = callModel.CallStartAction.ToStartArEvents();
            if (pbxAr.Any())
            {


                // Recording starts before the records are sent because StartRecording sets
                // RecordingFile, which every record carries in its file field.
                if (_userPreferenceCacheService.General.VoiceRecording)
                {
                    StartRecording(callModel);
                }

                foreach (var ar in pbxAr)
                {
                    SendActivityRecord(callModel, ar);
                }
            }
            else
            {
                _logService.Error($"Summary=Ar Error,Detail=Unable to create an AR from call start action of {callModel.CallStartAction}");
            }

            // QoS gathering starts whether or not any start event could be mapped.
            _qosStatsService.StartGatheringStats(callModel);

            Log(nameof(SendStartActivityRecord), callModel);
        }

        /// <summary>
        /// Skips null calls, calls with no start action, calls in the Ready state, and calls with
        /// no Ts; Ts is only set when a start or toggle was sent. The start flag is reset before
        /// the duplicate-stop check.
        /// </summary>
        public void SendStopActivityRecord(ICallModel callModel)
        {
            if (callModel != null)
                Log(nameof(SendStopActivityRecord), callModel);

            if (callModel == null || callModel.CallStartAction == CallStartAction.None || callModel.CallState == CallUiStates.Ready)
            {
                return;
            }

            if (string.IsNullOrEmpty(callModel.Ts))
            {
                return;
            }

            callModel.ResetStartArFlag();

            if (callModel.CheckStopArExists())
            {
                _logService.Warn($"Duplicate Stop AR detected UcId:{callModel.UcId}, GlobalCallId:{callModel.GlobalCallId}, ConnectedNumber:{callModel.ConnectedNumber} state:{callModel.CallState}");
                return;
            }

            var pbxAr = callModel.CallStopReasons.ToStopArEvent();
            if (pbxAr != null)
            {
                SendActivityRecord(callModel, pbxAr);

                if (_userPreferenceCacheService.General.VoiceRecording)
                {
                    StopRecording(callModel);
                }
            }
            else
            {
                // Failed, failed-while-on-hold and disconnect reasons are allowed to have no stop
                // event, so only other unmapped reasons are logged as errors.
                if (callModel.CallStopReasons != CallStopReasons.Failed &&
                    callModel.CallStopReasons != CallStopReasons.FailedAndCallOnHold &&
                    callModel.CallStopReasons != CallStopReasons.Dissconnect)
                {
                    _logService.Error($"Summary=Ar Error,Detail=Unable to create an AR from call stop action of {callModel.CallStopReasons}");
                }
            }

            // Past the guards, QoS gathering stops even when no stop event was sent.
            _qosStatsService.StopGatheringStats(callModel);

            Log(nameof(SendStopActivityRecord), callModel);
        }

        /// <summary>
        /// Needs loaded user info, because the user name is part of the file name.
        /// </summary>
        private string GetRecordingPath(ICallModel callModel)
        {
            return System.IO.Path.Combine(_recordingLocationService.RecordingPath, callModel.GetFileName(_userInfoCacheService.Value.UserName));
        }

        /// <summary>
        /// The call is stored first, which stops any other call recording on the same target. The
        /// SIP service may change the path through ref, and only the final file name part is kept
        /// on the call.
        /// </summary>
        private void StartRecording(ICallModel callModel)
        {
            StoreCallModel(callModel);
            callModel.CallRecordingActive = true;

            var recFileName = GetRecordingPath(callModel);
            _sipService.StartRecording(callModel.DeviceTarget, ref recFileName);
            callModel.RecordingFile = _systemIoService.PathGetFileName(recFileName);
        }

        /// <summary>
        /// Acts only for the call tracked on its target, so stopping a call that was displaced or
        /// never stored does nothing. The counter moves on for the next file, for example from 1 to
        /// 2.
        /// </summary>
        private void StopRecording(ICallModel callModel)
        {
            if (ClearCallModel(callModel))
            {
                callModel.CallRecFileCounter++;
                _sipService.StopRecording(callModel.DeviceTarget);
                callModel.CallRecordingActive = false;
            }
        }

        /// <summary>
        /// Targets other than the three tracked ones fall through, so those calls are never stored.
        /// ClearCallModel then returns false for them.
        /// </summary>
        private void StoreCallModel(ICallModel callModel)
        {
            switch (callModel.DeviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    if (_micCallModel != null)
                    {
                        StopRecording(_micCallModel);
                    }

                    _micCallModel = callModel;
                    break;
                case AudioDeviceTarget.LineSink:
                    if (_lhsCallModel != null)
                    {
                        StopRecording(_lhsCallModel);
                    }

                    _lhsCallModel = callModel;
                    break;
                case AudioDeviceTarget.LineSinkRh:
                    if (_rhsCallModel != null)
                    {
                        StopRecording(_rhsCallModel);
                    }

                    _rhsCallModel = callModel;
                    break;
            }
        }

        /// <summary>
        /// Returns true and clears the slot only when this call equals the one tracked for its
        /// target. Callers use the result to decide whether to stop SIP recording.
        /// </summary>
        private bool ClearCallModel(ICallModel callModel)
        {
            switch (callModel.DeviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    if (callModel.Equals(_micCallModel))
                    {
                        _micCallModel = null;
                        return true;
                    }

                    break;
                case AudioDeviceTarget.LineSink:
                    if (callModel.Equals(_lhsCallModel))
                    {
                        _lhsCallModel = null;
                        return true;
                    }

                    break;
                case AudioDeviceTarget.LineSinkRh:
                    if (callModel.Equals(_rhsCallModel))
                    {
                        _rhsCallModel = null;
                        return true;
                    }

                    break;
            }

            return false;
        }

        public void ResetFileCounter(ICallModel callModel)
        {
            Log(nameof(ResetFileCounter), callModel);

            if (_userPreferenceCacheService.General.VoiceRecording)
            {
                // The counter goes back to 1 only while voice recording is enabled; otherwise it
                // is left as it was.
                callModel.CallRecFileCounter = 1;
            }

            Log(nameof(ResetFileCounter), callModel);
        }

        /// <summary>
        /// The stop goes out with the old Ts and file. Then a new Ts and the new file name are set
        /// before the start goes out, so the next segment gets its own Ts and is matched to the new
        /// file.
        /// </summary>
        public void RotateRecordingFile(ICallModel callModel, string recordingFile)
        {
            Log(nameof(RotateRecordingFile), callModel);

            //There may be two active calls on the same target (one call in hold on another on the same target)
            //The AR stop indicates which call reached recording file size limit 
            SendActivityRecord(callModel, new PbxAr("stop", "recFileChg"));


            callModel.Ts = _refreshLoginService.GenerateTimeStampString();
            callModel.RecordingFile = recordingFile;

            SendActivityRecord(callModel, new PbxAr("start", "recFileChg"));

            Log(nameof(RotateRecordingFile), callModel);
        }

        /// <summary>
        /// Logs at warning level. The conference-leg flags compare references, since == on an
        /// interface type is reference equality. It reads callModel without a null check.
        /// </summary>
        private void Log(string method, ICallModel callModel)
        {
            var textToLog = $"class={GetType().Name} " +
                                 $"method={method} " +
                                 $"ucID={callModel.UcId} " +
                                 $"callState={callModel.CallState} " +
                                 $"startReason={callModel.CallStartAction} " +
                                 $"stopReason={callModel.CallStopReasons} " +
                                 $"isLeg1={(_callStore.ConferenceLeg1 != null && callModel == _callStore.ConferenceLeg1 ? "true" : "false")} " +
                                 $"isLeg2={(_callStore.ConferenceLeg2 != null && callModel == _callStore.ConferenceLeg2 ? "true" : "false")}";
                                
            _logService.Warn(textToLog);
        }
    }

    /// <summary>
    /// The operations other classes use to report call start, stop, toggle and file rotation.
    /// </summary>
    public interface IPbxRecordingService
    {
        void SendStartActivityRecord(ICallModel callModel);
        void SendStopActivityRecord(ICallModel callModel);
        void ResetFileCounter(ICallModel callModel);
        void Setup();
        void SendToggleActivityRecord(ICallModel callModel, bool isStop);
        void RotateRecordingFile(ICallModel callModel, string recordingFile);
    }
}
