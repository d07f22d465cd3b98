/*
 * Wraps a phone engine behind an interface and exposes the concrete CAbtoPhoneClass through
 * Instance. Calls, transfers, holds, tones, playback, recording and configuration are methods,
 * while notifications arrive as events, each typed by a delegate declared in this namespace. Many
 * operations come in families that differ only by extra targeting parameters such as line id,
 * connection id or mixer id, so a caller picks the variant by how precisely it must address a
 * call. Config exposes the settings, with ApplyConfig, ApplyConfigSync and CancelConfig alongside
 * it.
 */
using System;
using CSubscriptions = C9CallTypes.Pbx.Services.SipServices.CSubscriptions;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Several flags are ints rather than bools, among them PlaybackMuted, RecordMuted, bSendU,
    /// bMute and the result of HasSIPBodyVideoMedia, so callers work with the integer form
    /// themselves.
    /// </summary>
    public interface ICAbtoPhoneClass
    {
        /// <summary>
        /// Instance returns the concrete class, so code using it steps outside this interface.
        /// </summary>
        CAbtoPhoneClass Instance { get; }
        /// <summary>
        /// Callers can set Initialized; nothing in this interface ties it to the result of
        /// Initialize.
        /// </summary>
        bool Initialized { get; set; }

        /// <summary>
        /// Dispose is a plain member, not IDisposable, so a using statement cannot take an
        /// ICAbtoPhoneClass.
        /// </summary>
        void Dispose();

        event _IAbtoPhoneEvents_OnInitializedEventHandler OnInitialized;
        event _IAbtoPhoneEvents_OnLineSwichedEventHandler OnLineSwiched;
        event _IAbtoPhoneEvents_OnEstablishedCallEventHandler OnEstablishedCall;
        event _IAbtoPhoneEvents_OnIncomingCallEventHandler OnIncomingCall;
        /// <summary>
        /// OnIncomingCall gives an address and a line id; OnIncomingCall2 gives from and to
        /// addresses plus connection and line ids.
        /// </summary>
        event _IAbtoPhoneEvents_OnIncomingCall2EventHandler OnIncomingCall2;
        event _IAbtoPhoneEvents_OnClearedCallEventHandler OnClearedCall;
        event _IAbtoPhoneEvents_OnVolumeUpdatedEventHandler OnVolumeUpdated;
        event _IAbtoPhoneEvents_OnRegisteredEventHandler OnRegistered;
        event _IAbtoPhoneEvents_OnUnRegisteredEventHandler OnUnRegistered;
        event _IAbtoPhoneEvents_OnPlayFinishedEventHandler OnPlayFinished;
        event _IAbtoPhoneEvents_OnEstablishedConnectionEventHandler OnEstablishedConnection;
        event _IAbtoPhoneEvents_OnClearedConnectionEventHandler OnClearedConnection;
        /// <summary>
        /// OnClearedConnection2 adds a status to the connection and line ids that
        /// OnClearedConnection carries.
        /// </summary>
        event _IAbtoPhoneEvents_OnClearedConnection2EventHandler OnClearedConnection2;
        event _IAbtoPhoneEvents_OnToneReceivedEventHandler OnToneReceived;
        event _IAbtoPhoneEvents_OnTextMessageReceivedEventHandler OnTextMessageReceived;
        event _IAbtoPhoneEvents_OnPhoneNotifyEventHandler OnPhoneNotify;
        /// <summary>
        /// OnRemoteAlerting carries a connection id, response code and reason; OnRemoteAlerting2
        /// also carries a line id.
        /// </summary>
        event _IAbtoPhoneEvents_OnRemoteAlertingEventHandler OnRemoteAlerting;
        event _IAbtoPhoneEvents_OnHoldCallEventHandler OnHoldCall;
        /// <summary>
        /// OnHoldCall reports held state as an int per line; OnHoldCall2 adds the connection id and
        /// gives put-on-hold and remote as separate VARIANT_BOOL-marshalled bools.
        /// </summary>
        event _IAbtoPhoneEvents_OnHoldCall2EventHandler OnHoldCall2;
        event _IAbtoPhoneEvents_OnTextMessageSentStatusEventHandler OnTextMessageSentStatus;
        event _IAbtoPhoneEvents_OnRecordFinishedEventHandler OnRecordFinished;
        event _IAbtoPhoneEvents_OnSubscribeStatusEventHandler OnSubscribeStatus;
        event _IAbtoPhoneEvents_OnUnSubscribeStatusEventHandler OnUnSubscribeStatus;
        event _IAbtoPhoneEvents_OnSubscriptionRequestEventHandler OnSubscriptionRequest;
        event _IAbtoPhoneEvents_OnSubscriptionNotifyEventHandler OnSubscriptionNotify;
        event _IAbtoPhoneEvents_OnDetectedAnswerTimeEventHandler OnDetectedAnswerTime;
        event _IAbtoPhoneEvents_OnBaudotToneReceivedEventHandler OnBaudotToneReceived;
        event _IAbtoPhoneEvents_OnSubscriptionTerminatedEventHandler OnSubscriptionTerminated;
        event _IAbtoPhoneEvents_OnToneDetectedEventHandler OnToneDetected;
        event _IAbtoPhoneEvents_OnReceivedSipNotifyMsgEventHandler OnReceivedSipNotifyMsg;
        event _IAbtoPhoneEvents_OnReceivedSipNotifyMsgInDialogEventHandler OnReceivedSipNotifyMsgInDialog;
        /// <summary>
        /// OnPlayFinished2 adds a line id to the message that OnPlayFinished delivers.
        /// </summary>
        event _IAbtoPhoneEvents_OnPlayFinished2EventHandler OnPlayFinished2;
        event _IAbtoPhoneEvents_OnRemoteAlerting2EventHandler OnRemoteAlerting2;
        event _IAbtoPhoneEvents_OnReceivedRequestInfoEventHandler OnReceivedRequestInfo;
        event _IAbtoPhoneEvents_OnReceivedRequestUpdateEventHandler OnReceivedRequestUpdate;
        event _IAbtoPhoneEvents_OnReceivedRequestReferEventHandler OnReceivedRequestRefer;
        event _IAbtoPhoneEvents_OnBaudotFinishedEventHandler OnBaudotFinished;
        event _IAbtoPhoneEvents_OnOptionsMessageSentStatusEventHandler OnOptionsMessageSentStatus;

        int Initialize();

        /// <summary>
        /// Both initializers return an int; InitializeEx also takes the sendEventsFromSameThrd
        /// flag.
        /// </summary>
        int InitializeEx(bool sendEventsFromSameThrd);

        void SetCurrentLine(int LineId);

        void StartCall(string Destination);

        /// <summary>
        /// StartCall returns nothing. StartCall2 returns an int for the destination alone,
        /// StartCallEx adds a display name, StartCallExLine adds a line id before it, StartCall3
        /// takes a from-user name and StartCall4 an int transp.
        /// </summary>
        int StartCall2(string Destination);

        int StartCallEx(string Destination, string FromDisplName);

        int StartCallExLine(int lineId, string Destination, string FromDisplName);

        /// <summary>
        /// HangUp takes a connection id and HangUpCallLine a line id; both are int, so mixing them
        /// up still compiles.
        /// </summary>
        void HangUp(int ConnectionId);

        void HangUpLastCall();

        /// <summary>
        /// AnswerCall takes only a mixer id; AnswerCallLine adds the line id in front.
        /// </summary>
        void AnswerCall(int mixerId);

        void RejectCall();

        void TransferCall(string Destination);

        void TransferCallLine(int lineId, string Destination);

        /// <summary>
        /// The transfer family targets the current call, a line id or a connection id;
        /// AttendedTransferCallLine names both the source and the target line.
        /// </summary>
        void TransferConnection(int ConnectionId, string Dest);

        void AttendedTransferCall(int lineId);

        void HoldRetrieveCurrentCall();

        void JoinToCurrentCall(int lineId);

        int PlayFile(string FilePath);

        int PlayFileLine(string FilePath, int lineId);

        /// <summary>
        /// The PlayFile family adds targeting in steps: a path, then a line id, then a mixer id.
        /// </summary>
        int PlayFileLineEx(string FilePath, int lineId, int mixerId);

        /// <summary>
        /// Seeking needs an IntPtr instance pointer as well as the line and an offset in
        /// milliseconds.
        /// </summary>
        void SeekPlayingFile(IntPtr instPtr, int lineId, int offestMs);

        void StopPlayback();

        /// <summary>
        /// The path is passed by ref, so the caller's variable must be assigned first and may be
        /// changed by the call; StartRecordingConnection does the same.
        /// </summary>
        void StartRecording(ref string FilePath);

        void StopRecording();

        void SendTextMessage(string Addr, string Msg, int bSendU);

        void SendTone(string Tone);

        /// <summary>
        /// Three int switches choose in-band audio, RFC 4733 out-of-band and SIP INFO delivery;
        /// SendToneExLine adds line and connection ids.
        /// </summary>
        void SendToneEx(int Tone, int Duration, int bSendAudio_InBand, int bSend_RFC4733_OutOfBand, int bSend_SIP_INFO);

        void SendToneExLine(int LineId, int ConnectionId, int Tone, int Duration, int bSendAudio_InBand, int bSend_RFC4733_OutOfBand, int bSend_SIP_INFO);

        void PlaySpecialToneLineConn(int LineId, int ConnectionId, string Tone, int MixerId);

        string RetrieveExternalAddress();

        string RetrieveVersion();

        string SDKPath();

        string GetSIPHeaderValue(string Header);

        int HasSIPBodyVideoMedia(int lineId);

        void ApplyConfigSync();
        void ApplyConfig();

        void CancelConfig();

        CConfig Config { get; }
        CSubscriptions Subscriptions { get; }

        /// <summary>
        /// Volume and mute state are all int properties with getters and setters.
        /// </summary>
        int PlaybackVolume { get; set; }

        int PlaybackMuted { get; set; }

        int RecordVolume { get; set; }

        int RecordMuted { get; set; }

        /// <summary>
        /// Gains are set per connection; the Related form pairs an input connection with an output
        /// connection, while RelatedLocal takes only the input connection.
        /// </summary>
        void SetConnectionContribution(int ConnId, int inputGain, int outputGain);

        void SetConnectionContributionRelated(int ConnIdInput, int ConnIdOutput, int inputGain, int outputGain);

        void SetConnectionContributionRelatedLocal(int ConnIdInput, int inputGain, int outputGain);

        int IsLineOccupied(int lineId);

        void SetSIPHeaderValue(string Header, string HeaderVal);

        string GetSIPHeaderValueLine(string Header, int lineId);

        string GetSIPHeaderValueConn(string Header, int lineId);

        void StartRecordingConnection(int ConnectionId, ref string FilePath);

        void StopRecordingConnection(int ConnectionId);

        string GetSIPBodyMultiPartMimeText(int PartIdx);

        void HoldRetrieveCall(int lineId);

        void SendBaudotTone(int BaudotTone);

        /// <summary>
        /// The int overload returns nothing and the string overload returns an int, so a string
        /// argument selects this one.
        /// </summary>
        int SendBaudotTone(string sipSrvName);

        /// <summary>
        /// All five outputs are ref parameters, two of them BSTR strings, so each must be assigned
        /// before the call.
        /// </summary>
        void DnsSrvGetDetails(int receivedRecordIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string hostName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string srcIP, ref int port, ref int priority, ref int weight);

        void SetPlayingFileContribution(int gain);

        void StartVoiceEnergyDetectionPeriod(int timeOutMs, int minEnergyValue, int maxEnergyValue, int connectionId);

        void StopPlaybackLine(int lineId);

        void StopToneLine(int lineId);

        void StartSendingNoise(int Tone1AmpPermille, int Tone2AmpPermille, int IntervalMs, int FrequencyHz);

        void MoveConnectionToLine(int lineId, int ConnectionId);

        void BindToAudioDevices();

        void AttendedTransferCallLine(int fromLineId, int toLineId);

        void SendBaudotString(string BaudotString);

        void RestartAudioSubsystemEx(string PrimaryPlaybackDvc, string SecPlaybackDvc, string PrimaryRecordDvc, string SecRecordDvc);

        void SyncDevicesList();

        /// <summary>
        /// The return type is object, so callers must cast the result themselves.
        /// </summary>
        object GetSIPHeaderValueLineArr(string Header, int lineId);

        void MuteLocalVideo(int bMute);

        void UpdateCall(int ConnectionId, string FromDisplName, bool bSendInvite);

        void SendRequestInfo(int ConnectionId, string contentType, string msg);

        void SendRequestMWINotify(string destination, string body);

        void MakeDumpFile();

        void AnswerCallLine(int lineId, int mixerId);

        void RejectCallLine(int lineId);

        string GetSIPMessageLine(int lineId);

        void AssignVideoWindow(int ConnectionId, int hVideoWindow);

        int StartCall3(string Destination, string FromUserName);

        void SendBaudotTone2(int BaudotTone, int gain);

        void SendBaudotString2(string BaudotString, int gain);

        int StartCall4(string Destination, int transp);

        void HangUpCallLine(int lineId);

        int CalcAudioFileDuration(string FilePath);
        void StartScreenSharing();
        void StopScreenSharing();

        void StartPlayVideoFile(string FilePath);
        void StopPlayVideoFile();

        /// <summary>
        /// The buffers are passed as long values, not arrays, together with a size in bytes.
        /// </summary>
        void PlayBuffer(long buffer, int sizeBytes, int rate);
        void StartRecordingBuffer(long buffer, int sizeBytes);
        
        /// <summary>
        /// The single bForce flag is the only argument.
        /// </summary>
        void RestartNetworkSubsystem(bool bForce);

        /// <summary>
        /// Connection statistics as the engine reports them; empty when it has none.
        /// </summary>
        string GetConnectionStat(int connectionId);

        /// <summary>
        /// Plays a wave file as a beep; 0 means the beep could not be played.
        /// </summary>
        int BeepFile(string fileName, int volume, BeepFileDirection direction);
    }
}
