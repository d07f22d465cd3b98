/*
 * Extends the standard processor with shared-line, barge, privacy, transfer-notification and
 * two-dialog conference operations, plus the events of IAbtoPhoneCiscoCallback. An implementation
 * must also supply every member of IStandardSipProcessor.
 */
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using MineTra.Contracts;
using System;

namespace DrameNix.Common.Pbx
{
    public interface ICiscoSipProcessor : IStandardSipProcessor, IAbtoPhoneCallback, IDisposable, IAbtoPhoneCiscoCallback
    {
        int AcceptSharedLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice);
        int BargeLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice);
        void SetPrivacy(bool on);
        /// <summary>
        /// Overloads the base ConnectToLine by inserting callId, localTag and remoteTag before
        /// audioDevice; implementers provide both overloads.
        /// </summary>
        int ConnectToLine(string fromExtension, string toExtension, string displayName, string callId, string localTag, string remoteTag, AudioDeviceTarget audioDevice);
        void NotifyTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag, string primaryRemoteTag);
        void NotifyTransferDone(string extension, string callId, string localTag);
        void ReferTransfer(string callId, string newLocalTag, string localTag);
        /// <summary>
        /// ResumeConferenceN, CancelConferenceN and CancelTransfer each take a line plus two call
        /// id, local tag and remote tag triples, one for each dialog.
        /// </summary>
        void ResumeConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
        void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2);
    }
}
