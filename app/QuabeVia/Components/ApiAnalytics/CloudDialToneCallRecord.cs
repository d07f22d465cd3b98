/*
 * Holds the state of one cloud dial tone call on a button and renders it as comma-separated
 * key=value fragments. The constructor captures identity, peers, far-end users and the recording
 * file from the button model. UpdateCallRecord later refreshes the changing fields while keeping
 * the prior peers, so AreSamePeers can compare them. UpdateRecordingFile and GetRecordingFileName
 * share two flags that decide whether the file fragment is emitted. ToString, ToUsers and
 * GetRecordingFileName each produce one piece of the text.
 */
using Newtonsoft.Json;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CloudDialToneCallRecord
    {
        private IList<CdtFarEndUserInformation> _previousFarEndInformation;
        private readonly ILogService _logService = LogService.Instance;
        /// <summary>
        /// Set once the file fragment has been emitted for the current RecFileName, and cleared
        /// when the file name changes.
        /// </summary>
        private bool _recordingFileInserted;
        /// <summary>
        /// Set when the button reports no recording file after one was known. Together with
        /// _recordingFileInserted, it suppresses the file fragment.
        /// </summary>
        private bool _recFileExpired;

        public string UcId { get; }
        public string UserId { get; }
        public string ButtonLabel { get; private set; }
        public string C9Ref { get; }
        public bool VoiceRecording { get; }
        public string Version { get; }
        public TimeSpan UtcOffSet { get; }
        public string TimeStamp { get; }
        public List<string> Peers { get; private set; }
        public List<string> PreviousPeers { get; private set; }
        public string ExtensionNumber { get; private set; }
        public List<CdtFarEndUserInformation> FarEndInformation { get; private set; }
        public int InstanceId { get; private set; }
        public AudioDeviceTarget AudioDeviceTarget { get; private set; }
        public DeviceFailureFlag DeviceFailureFlag { get; private set; }
        public string RecFileName { get; private set; }


        public CloudDialToneCallRecord(string ucId, string userSessionId, List<string> peers, ICdtExtensionAppearanceModel button, bool voiceRecordingEnabled, string assemblyVersion, string timeStamp, DeviceFailureFlag deviceFailureFlag)
        {
            UcId = ucId;
            UserId = userSessionId;
            ButtonLabel = button.ButtonLabel;
            C9Ref = button.C9RefNum;
            Version = assemblyVersion;
            VoiceRecording = voiceRecordingEnabled;
            TimeStamp = timeStamp;
            // The offset is taken once at construction and is not refreshed by later updates.
            UtcOffSet = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            PreviousPeers = new List<string>();
            // A null peer list becomes empty so that AreSamePeers and ToUsers can enumerate it.
            Peers = peers ?? new List<string>();
            ExtensionNumber = button.ExtensionViewModel.ExtensionNumber;
            FarEndInformation = GetFarEndUsers(button);
            InstanceId = button.InstanceId;
            AudioDeviceTarget = button.AudioDeviceType;
            RecFileName = button.RecordingFile;
            DeviceFailureFlag = deviceFailureFlag;
        }

        private List<CdtFarEndUserInformation> GetFarEndUsers(ICdtExtensionAppearanceModel button)
        {
            List<CdtFarEndUserInformation> farEndUserInformation = null;
            // Unsupervised calls list only the conference users of type
            // UnsupervisedOnCallFarendUser, mapping CallerId and DisplayName. Other entries are
            // ignored.
            if (button.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                farEndUserInformation = button.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallFarendUser>().Select(f => new CdtFarEndUserInformation { ConnectedNumber = f.CallerId, ContactName = f.DisplayName }).ToList();
            }
            else
            {
                // Other states start with the button's single far-end user. A Leg1Supervisor then
                // adds each leg-two far-end user after it.
                farEndUserInformation = new List<CdtFarEndUserInformation> { button.FarEndUserInformation };

                if (button.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                {
                    farEndUserInformation.AddRange(button.ConferenceLegTwos.Select(legTwo => legTwo.FarEndUserInformation));
                }
            }

            return farEndUserInformation;
        }

        public void UpdateCallRecord(List<string> peers, ICdtExtensionAppearanceModel button, DeviceFailureFlag deviceFailureFlag)
        {
            // The current values move to the previous slots before being replaced, so AreSamePeers
            // compares this update against the last one.
            _previousFarEndInformation = FarEndInformation;
            ButtonLabel = button.ButtonLabel;
            PreviousPeers = Peers;
            Peers = peers ?? new List<string>();
            ExtensionNumber = button.ExtensionViewModel.ExtensionNumber;
            FarEndInformation = GetFarEndUsers(button);
            InstanceId = button.InstanceId;
            AudioDeviceTarget = button.AudioDeviceType;
            DeviceFailureFlag = deviceFailureFlag;
        }

        public void UpdateRecordingFile(ICdtExtensionAppearanceModel button)
        {
            // The first file seen is adopted, and an empty button file then marks it expired. A
            // different name replaces it and resets both flags, with a warning if the old file was
            // never emitted. A matching name changes nothing.
            if (string.IsNullOrEmpty(RecFileName))
            {
                RecFileName = button.RecordingFile;
            }
            else if (string.IsNullOrEmpty(button.RecordingFile))
            {
                _recFileExpired = true;
            }
            else if (!string.Equals(RecFileName, button.RecordingFile, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!_recordingFileInserted)
                {
                    _logService.Warn($"Recording file {RecFileName} for {C9Ref} has been replaced without being inserted into AR!");
                }

                _recFileExpired = false;
                _recordingFileInserted = false;
                RecFileName = button.RecordingFile;
            }
        }

        public bool AreSamePeers()
        {
            // Compares the lists as sets, ignoring duplicates and order, and two empty lists count
            // as the same. For example, [a,b] and [b,a,a] match.
            return PreviousPeers.All(Peers.Contains) && Peers.All(PreviousPeers.Contains);
        }

        public string ToUsers()
        {
            // The fragment appears when at least one peer is non-empty. All peers, empty ones
            // included, are then joined with semicolons.
            return Peers.Any(p => !string.IsNullOrEmpty(p))
                ? $"users={string.Join(";", Peers)},"
                : string.Empty;
        }

        public string GetRecordingFileName()
        {
            // Emission is skipped only when the file is both expired and already emitted, so an
            // expired file still appears once if it was never written out.
            var shouldInsertRecFile = !_recFileExpired || !_recordingFileInserted;

            if (!string.IsNullOrEmpty(RecFileName) && shouldInsertRecFile)
            {
                // Marking the file as emitted lets a later expiry suppress further copies.
                _recordingFileInserted = true;
                return $"file={RecFileName},";
            }

            return string.Empty;
        }

        public override string ToString()
        {
            // The voice recording flag is written as 1 or 0.
            return $"ucID={UcId},usID={UserId},buttonLabel={ButtonLabel},c9RefNum={C9Ref},rOpt={(VoiceRecording ? 1 : 0)},ver={Version},utcOffset={UtcOffSet},ts={TimeStamp}";
        }
    }
}
