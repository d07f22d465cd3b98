// Stands in for the Cisco SIP processor contract that AbToPhoneCiscoProcessor implements.
using System;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Standard;
using MineTra.Contracts;

namespace C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco
{
    /// <summary>
    /// Processor for Cisco lines: shared lines, barge, privacy and Cisco transfers and conferences.
    /// </summary>
    public interface ICiscoSipProcessor : IStandardSipProcessor
    {
        /// <summary>
        /// Accept, barge and connect each name a dialog by callId with local and remote tags. Each
        /// returns an int, and audioDevice defaults to None.
        /// </summary>
        int AcceptSharedLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        int BargeLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        /// <summary>
        /// Cancel and resume on conference or transfer take two dialogs, each as a callId, localTag
        /// and remoteTag triple, numbered 1 and 2.
        /// </summary>
        void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void ConferenceCall(int lineId, int connectionId);
        int ConnectToLine(string fromExtension, string toExtension, string displayName, string callId, string localTag, string remoteTag, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void NotifyTransferDone(string extension, string callId, string localTag);
        /// <summary>
        /// The new dialog is given by callId and localTag only. The primary dialog is given as a
        /// full triple.
        /// </summary>
        void NotifyTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag, string primaryRemoteTag);
        void ReferTransfer(string callId, string newLocalTag, string localTag);
        /// <summary>
        /// It has the same shape as IStandardSipProcessor.ResumeCall, with both the previous and
        /// the new device defaulting to None.
        /// </summary>
        void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None);
        void ResumeConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void SetPrivacy(bool on);

        /// <summary>
        /// ISipService declares these events with the same signatures. EntranceToneRefer is the
        /// only one it does not declare.
        /// </summary>
        event Action<ISipCallInfo> CallCompletedElsewhere;
        event Action<string, string, string> CfwdExtensionLineUpdate;
        event Action<int> EntranceToneRefer;
        event Action<int, string> FailedDivert;
        event Action FailedRefer;
        event Action<string, string> HoldRetrieveRefer;
        event Action<string, bool, int> MessageWaiting;
        event Action<string, bool, int> MessageWaitingLineNo;
        event Action<bool> PrivacyRefer;
        event Action<ISipCallUpdateInfo> ProcessUpdateMessage;
        event Action<ISipCallNotifyInfo> SharedLineActive;
        /// <summary>
        /// The end event carries two notify infos, where the active and held events carry one.
        /// </summary>
        event Action<ISipCallNotifyInfo, ISipCallNotifyInfo> SharedLineEnded;
        event Action<ISipCallNotifyInfo> SharedLineHeld;
    }
}
