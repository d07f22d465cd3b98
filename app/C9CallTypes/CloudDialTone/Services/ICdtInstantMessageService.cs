/*
 * Declares the requests sent for Cdt appearances and conferences: locking an appearance,
 * conference and unsupervised conference, transfer, splits, conference change, tone playback, Sfu
 * disconnect and recording update. Each request method returns an int.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Components.CallHistory;

namespace C9CallTypes.CloudDialTone.Services
{
    public interface ICdtInstantMessageService
    {

        /// <summary>
        /// Maps a CdtConferenceAction value to a string.
        /// </summary>
        string GetActionStringByEnum(CdtInstantMessageService.CdtConferenceAction e);
        /// <summary>
        /// lockRequestTimeSec defaults to 5, and preferredAppearanceVcName is optional.
        /// </summary>
        int RequestLockLA(CdtExtensionAppearanceRequest request, ICallHistoryEntry redialFrom, string preferredAppearanceVcName="", int lockRequestTimeSec = 5);
        int RequestConference(CdtCompleteConferenceTransferRequest request);
        int RequestUnsupervisedConference(CdtCompleteConferenceTransferRequest request);
        
        int RequestSplitConferenceLeg(ICdtExtensionAppearanceModel leg2);

        /// <summary>
        /// The same request type serves both attended and unattended transfer, chosen by the flag.
        /// </summary>
        int RequestTransfer(CdtCompleteConferenceTransferRequest request, bool attended);

        int RequestConferenceChange(CdtConferenceChangeRequest request);

        int RequestPlayTone(CdtConferencePlayToneRequest request);

        int DisconnectSfu(CdtConferenceSplitRequest request);

        int RequestSplitUnsupervisedConferenceLeg(ICdtExtensionAppearanceModel appearance);

        int RequestUpdateRecording(CdtConferenceUpdateRecordingRequest request);
    }
}
