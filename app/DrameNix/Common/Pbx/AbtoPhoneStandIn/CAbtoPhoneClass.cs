// Stands in for the SIP engine SDK's COM class CAbtoPhoneClass. The engine is not here: no call is
// placed, no registration is sent and no engine event is ever raised. Initialize reports 0, which no
// caller reads; each registration attempt ends by the start manager's 64 second wait and is tried
// again. A connect gets no connection id (-1), which the call manager treats as a failed connect,
// and a beep reports 0, which the SIP service logs as a tone it could not play.
using System;
using CSubscriptions = C9CallTypes.Pbx.Services.SipServices.CSubscriptions;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Implements ICAbtoPhoneClass with members that keep no link to anything outside the object.
    /// Call-starting methods return -1, most other int-returning methods return 0, string-returning
    /// methods return an empty string, and GetSIPHeaderValueLineArr returns null. Void methods
    /// return without effect, and ref arguments come back exactly as passed. The only state is the
    /// auto-properties, which keep whatever value a caller last set, and a Config object created
    /// once per instance.
    /// </summary>
    public class CAbtoPhoneClass : ICAbtoPhoneClass
    {
        /// <summary>
        /// Returns this same object, so code that goes through Instance reaches the very object it
        /// already holds.
        /// </summary>
        public CAbtoPhoneClass Instance => this;
        /// <summary>
        /// Plain storage that this class never writes, so it stays false until a caller sets it.
        /// </summary>
        public bool Initialized { get; set; }
        /// <summary>
        /// Releases nothing and may be called any number of times; the object stays usable
        /// afterwards.
        /// </summary>
        public void Dispose() { }
        /// <summary>
        /// Nothing in this class invokes these events, so adding a handler only keeps a reference
        /// to it for the object's lifetime.
        /// </summary>
        public event _IAbtoPhoneEvents_OnInitializedEventHandler OnInitialized;
        public event _IAbtoPhoneEvents_OnLineSwichedEventHandler OnLineSwiched;
        public event _IAbtoPhoneEvents_OnEstablishedCallEventHandler OnEstablishedCall;
        public event _IAbtoPhoneEvents_OnIncomingCallEventHandler OnIncomingCall;
        public event _IAbtoPhoneEvents_OnIncomingCall2EventHandler OnIncomingCall2;
        public event _IAbtoPhoneEvents_OnClearedCallEventHandler OnClearedCall;
        public event _IAbtoPhoneEvents_OnVolumeUpdatedEventHandler OnVolumeUpdated;
        public event _IAbtoPhoneEvents_OnRegisteredEventHandler OnRegistered;
        public event _IAbtoPhoneEvents_OnUnRegisteredEventHandler OnUnRegistered;
        public event _IAbtoPhoneEvents_OnPlayFinishedEventHandler OnPlayFinished;
        public event _IAbtoPhoneEvents_OnEstablishedConnectionEventHandler OnEstablishedConnection;
        public event _IAbtoPhoneEvents_OnClearedConnectionEventHandler OnClearedConnection;
        public event _IAbtoPhoneEvents_OnClearedConnection2EventHandler OnClearedConnection2;
        public event _IAbtoPhoneEvents_OnToneReceivedEventHandler OnToneReceived;
        public event _IAbtoPhoneEvents_OnTextMessageReceivedEventHandler OnTextMessageReceived;
        public event _IAbtoPhoneEvents_OnPhoneNotifyEventHandler OnPhoneNotify;
        public event _IAbtoPhoneEvents_OnRemoteAlertingEventHandler OnRemoteAlerting;
        public event _IAbtoPhoneEvents_OnHoldCallEventHandler OnHoldCall;
        public event _IAbtoPhoneEvents_OnHoldCall2EventHandler OnHoldCall2;
        public event _IAbtoPhoneEvents_OnTextMessageSentStatusEventHandler OnTextMessageSentStatus;
        public event _IAbtoPhoneEvents_OnRecordFinishedEventHandler OnRecordFinished;
        public event _IAbtoPhoneEvents_OnSubscribeStatusEventHandler OnSubscribeStatus;
        public event _IAbtoPhoneEvents_OnUnSubscribeStatusEventHandler OnUnSubscribeStatus;
        public event _IAbtoPhoneEvents_OnSubscriptionRequestEventHandler OnSubscriptionRequest;
        public event _IAbtoPhoneEvents_OnSubscriptionNotifyEventHandler OnSubscriptionNotify;
        public event _IAbtoPhoneEvents_OnDetectedAnswerTimeEventHandler OnDetectedAnswerTime;
        public event _IAbtoPhoneEvents_OnBaudotToneReceivedEventHandler OnBaudotToneReceived;
        public event _IAbtoPhoneEvents_OnSubscriptionTerminatedEventHandler OnSubscriptionTerminated;
        public event _IAbtoPhoneEvents_OnToneDetectedEventHandler OnToneDetected;
        public event _IAbtoPhoneEvents_OnReceivedSipNotifyMsgEventHandler OnReceivedSipNotifyMsg;
        public event _IAbtoPhoneEvents_OnReceivedSipNotifyMsgInDialogEventHandler OnReceivedSipNotifyMsgInDialog;
        public event _IAbtoPhoneEvents_OnPlayFinished2EventHandler OnPlayFinished2;
        public event _IAbtoPhoneEvents_OnRemoteAlerting2EventHandler OnRemoteAlerting2;
        public event _IAbtoPhoneEvents_OnReceivedRequestInfoEventHandler OnReceivedRequestInfo;
        public event _IAbtoPhoneEvents_OnReceivedRequestUpdateEventHandler OnReceivedRequestUpdate;
        public event _IAbtoPhoneEvents_OnReceivedRequestReferEventHandler OnReceivedRequestRefer;
        public event _IAbtoPhoneEvents_OnBaudotFinishedEventHandler OnBaudotFinished;
        public event _IAbtoPhoneEvents_OnOptionsMessageSentStatusEventHandler OnOptionsMessageSentStatus;
        /// <summary>
        /// Both forms ignore their input and report 0; InitializeEx's thread flag has no effect.
        /// </summary>
        public int Initialize() { return 0; }
        public int InitializeEx(bool sendEventsFromSameThrd) { return 0; }
        public void SetCurrentLine(int LineId) { }
        /// <summary>
        /// The void form gives no result at all, while the int-returning forms below report -1.
        /// </summary>
        public void StartCall(string Destination) { }
        /// <summary>
        /// Every call-starting overload, including the mixer and line forms, returns -1 whatever
        /// the destination or display name.
        /// </summary>
        public int StartCall2(string Destination) { return -1; }
        public int StartCallEx(string Destination, string FromDisplName) { return -1; }
        public int StartCallExLine(int lineId, string Destination, string FromDisplName) { return -1; }
        /// <summary>
        /// With no connection ever made, the hang-up, answer, reject and transfer methods have
        /// nothing to act on.
        /// </summary>
        public void HangUp(int ConnectionId) { }
        public void HangUpLastCall() { }
        public void AnswerCall(int mixerId) { }
        public void RejectCall() { }
        public void TransferCall(string Destination) { }
        public void TransferCallLine(int lineId, string Destination) { }
        public void TransferConnection(int ConnectionId, string Dest) { }
        public void AttendedTransferCall(int lineId) { }
        public void HoldRetrieveCurrentCall() { }
        public void JoinToCurrentCall(int lineId) { }
        /// <summary>
        /// The play methods return 0 and play nothing, and no play-finished event follows them.
        /// </summary>
        public int PlayFile(string FilePath) { return 0; }
        public int PlayFileLine(string FilePath, int lineId) { return 0; }
        public int PlayFileLineEx(string FilePath, int lineId, int mixerId) { return 0; }
        public void SeekPlayingFile(IntPtr instPtr, int lineId, int offestMs) { }
        public void StopPlayback() { }
        /// <summary>
        /// FilePath is passed by reference but left unchanged, and no recording file is created.
        /// </summary>
        public void StartRecording(ref string FilePath) { }
        public void StopRecording() { }
        public void SendTextMessage(string Addr, string Msg, int bSendU) { }
        public void SendTone(string Tone) { }
        public void SendToneEx(int Tone, int Duration, int bSendAudio_InBand, int bSend_RFC4733_OutOfBand, int bSend_SIP_INFO) { }
        public void SendToneExLine(int LineId, int ConnectionId, int Tone, int Duration, int bSendAudio_InBand, int bSend_RFC4733_OutOfBand, int bSend_SIP_INFO) { }
        public void PlaySpecialToneLineConn(int LineId, int ConnectionId, string Tone, int MixerId) { }
        /// <summary>
        /// These return an empty string rather than null, so callers can use string members on the
        /// result without a null check.
        /// </summary>
        public string RetrieveExternalAddress() { return string.Empty; }
        public string RetrieveVersion() { return string.Empty; }
        public string SDKPath() { return string.Empty; }
        public string GetSIPHeaderValue(string Header) { return string.Empty; }
        /// <summary>
        /// Reports 0 for any line.
        /// </summary>
        public int HasSIPBodyVideoMedia(int lineId) { return 0; }
        /// <summary>
        /// The apply and cancel methods do nothing, so values placed on Config are never read back
        /// by this class.
        /// </summary>
        public void ApplyConfigSync() { }
        public void ApplyConfig() { }
        public void CancelConfig() { }
        /// <summary>
        /// Created once per instance; every read returns the same CConfig object.
        /// </summary>
        public CConfig Config { get; } = new CConfig();
        /// <summary>
        /// Never assigned, so it always reads as null.
        /// </summary>
        public CSubscriptions Subscriptions { get; }
        /// <summary>
        /// The volume and mute properties start at 0 and keep any value set, with no range check.
        /// </summary>
        public int PlaybackVolume { get; set; }
        public int PlaybackMuted { get; set; }
        public int RecordVolume { get; set; }
        public int RecordMuted { get; set; }
        public void SetConnectionContribution(int ConnId, int inputGain, int outputGain) { }
        public void SetConnectionContributionRelated(int ConnIdInput, int ConnIdOutput, int inputGain, int outputGain) { }
        public void SetConnectionContributionRelatedLocal(int ConnIdInput, int inputGain, int outputGain) { }
        /// <summary>
        /// Reports 0 for every line id, including ids that were never used.
        /// </summary>
        public int IsLineOccupied(int lineId) { return 0; }
        public void SetSIPHeaderValue(string Header, string HeaderVal) { }
        public string GetSIPHeaderValueLine(string Header, int lineId) { return string.Empty; }
        public string GetSIPHeaderValueConn(string Header, int lineId) { return string.Empty; }
        /// <summary>
        /// As with StartRecording, the ref path is unchanged and no file is written.
        /// </summary>
        public void StartRecordingConnection(int ConnectionId, ref string FilePath) { }
        public void StopRecordingConnection(int ConnectionId) { }
        public string GetSIPBodyMultiPartMimeText(int PartIdx) { return string.Empty; }
        public void HoldRetrieveCall(int lineId) { }
        public void SendBaudotTone(int BaudotTone) { }
        /// <summary>
        /// This string overload returns 0, while the int overload above returns nothing.
        /// </summary>
        public int SendBaudotTone(string sipSrvName) { return 0; }
        /// <summary>
        /// All five ref parameters keep the values the caller passed in.
        /// </summary>
        public void DnsSrvGetDetails(int receivedRecordIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string hostName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string srcIP, ref int port, ref int priority, ref int weight) { }
        public void SetPlayingFileContribution(int gain) { }
        public void StartVoiceEnergyDetectionPeriod(int timeOutMs, int minEnergyValue, int maxEnergyValue, int connectionId) { }
        public void StopPlaybackLine(int lineId) { }
        public void StopToneLine(int lineId) { }
        public void StartSendingNoise(int Tone1AmpPermille, int Tone2AmpPermille, int IntervalMs, int FrequencyHz) { }
        public void MoveConnectionToLine(int lineId, int ConnectionId) { }
        public void BindToAudioDevices() { }
        public void AttendedTransferCallLine(int fromLineId, int toLineId) { }
        public void SendBaudotString(string BaudotString) { }
        public void RestartAudioSubsystemEx(string PrimaryPlaybackDvc, string SecPlaybackDvc, string PrimaryRecordDvc, string SecRecordDvc) { }
        public void SyncDevicesList() { }
        /// <summary>
        /// Returns null, unlike the other header getters, which return an empty string.
        /// </summary>
        public object GetSIPHeaderValueLineArr(string Header, int lineId) { return null; }
        public void MuteLocalVideo(int bMute) { }
        public void UpdateCall(int ConnectionId, string FromDisplName, bool bSendInvite) { }
        public void SendRequestInfo(int ConnectionId, string contentType, string msg) { }
        public void SendRequestMWINotify(string destination, string body) { }
        public void MakeDumpFile() { }
        public void AnswerCallLine(int lineId, int mixerId) { }
        public void RejectCallLine(int lineId) { }
        public string GetSIPMessageLine(int lineId) { return string.Empty; }
        public void AssignVideoWindow(int ConnectionId, int hVideoWindow) { }
        public int StartCall3(string Destination, string FromUserName) { return -1; }
        public void SendBaudotTone2(int BaudotTone, int gain) { }
        public void SendBaudotString2(string BaudotString, int gain) { }
        public int StartCall4(string Destination, int transp) { return -1; }
        public void HangUpCallLine(int lineId) { }
        /// <summary>
        /// Reports 0 for any path and does not open the file.
        /// </summary>
        public int CalcAudioFileDuration(string FilePath) { return 0; }
        public void StartScreenSharing() { }
        public void StopScreenSharing() { }
        public void StartPlayVideoFile(string FilePath) { }
        public void StopPlayVideoFile() { }
        /// <summary>
        /// The buffer address and size are not read.
        /// </summary>
        public void PlayBuffer(long buffer, int sizeBytes, int rate) { }
        public void StartRecordingBuffer(long buffer, int sizeBytes) { }
        public void RestartNetworkSubsystem(bool bForce) { }

        /// <summary>
        /// Returns an empty string for any connection id.
        /// </summary>
        public string GetConnectionStat(int connectionId) { return string.Empty; }
        /// <summary>
        /// Returns 0 whatever the file, volume or direction.
        /// </summary>
        public int BeepFile(string fileName, int volume, BeepFileDirection direction) { return 0; }

        /// <summary>
        /// These extra volume properties are plain storage like the ones above and are not linked
        /// to them.
        /// </summary>
        public int PlaybackVolume2 { get; set; }
        public int PlaybackVolume3 { get; set; }
        public int RecordVolume2 { get; set; }
        public int RecordVolume3 { get; set; }
        /// <summary>
        /// The mixer variants of call start also return -1, so they follow the same failed-connect
        /// path as the plain forms.
        /// </summary>
        public int StartCallEx_Mixer(string destination, string fromDisplName, int mixerId) { return -1; }
        public int StartCall3_Mixer(string destination, string fromUserName, int mixerId) { return -1; }
        public void SetConnectionMixer(int connectionId, int mixerId, bool moveAudio) { }
        /// <summary>
        /// The ref path is unchanged for both mono and stereo mixer recording, and
        /// StopRecording_Mixer has nothing to stop.
        /// </summary>
        public void StartRecording_Mixer(ref string filePath, int mixerId) { }
        public void StartRecordingStereo_Mixer(ref string filePath, int mixerId) { }
        public void StopRecording_Mixer(int mixerId) { }
        /// <summary>
        /// The request methods send nothing and report no status.
        /// </summary>
        public void SendRequestNotify(string destination, string body) { }
        public void SendRequestRefer(string destination, string body) { }
    }
}
