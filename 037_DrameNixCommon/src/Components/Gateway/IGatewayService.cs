/*
 * Declares the gateway contract: opening a connection, logging in and starting the audio engine,
 * then subscribing, connecting and disconnecting channels, and handling tones, volumes, recording
 * files, broadcast channels, Hid devices and user status. Most channel operations come in
 * overloads keyed by a ButtonArr, a c9RefNum string or an array of vcnames, and several blocking
 * calls have a Task-returning twin, so callers can pick the form that fits their thread. Results
 * come back as return codes and also through the observables and events declared further down.
 * Because it extends IDisposable, whoever creates an implementation must dispose it.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using Dalmemex;
using Grpc.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Gateway
{
    public interface IGatewayService : IDisposable
	{
	    /// <summary>
	    /// It takes the whole CancellationTokenSource rather than a token, so the implementation
	    /// can both observe cancellation and trigger it.
	    /// </summary>
	    Task<bool> Open(CancellationTokenSource tokenSource);

        /// <summary>
        /// Reconnecting and SocketId have getters only, so callers can read them but never set them
        /// through this interface.
        /// </summary>
        bool Reconnecting { get; }

        string SocketId { get; }

        /// <summary>
        /// Login reports its outcome as a plain int, while StartAudioEngineAsync reports a
        /// GrpcLoginCode, so callers must handle two different result types.
        /// </summary>
        Task<int> Login(UserInfo userInfo);

        /// <summary>
        /// The IEventGateway passed here has the same type as the argument that RunOnGatewayQueue
        /// hands to its actions.
        /// </summary>
        Task<GrpcLoginCode> StartAudioEngineAsync(UserInfo userInfo, IEventGateway eventGateway, ITaskFactory taskFactory, CancellationTokenSource cancellationTokenSource);

        void Logoff();

        /// <summary>
        /// Each Subscribe method returns an int code. Callers that omit the last two flags get
        /// recording on and the hoot talker flag off.
        /// </summary>
        int SubscribeToIntercom(string c9RefNum, int volume, bool icmMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false);

        int SubscribeToChannel(ButtonArr button, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false);

        /// <summary>
        /// This takes the same flags as the ButtonArr overload, so a caller that holds only the
        /// reference string does not need a ButtonArr.
        /// </summary>
        int SubscribeToChannel(string c9RefNum, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false);

        /// <summary>
        /// Ringdown has only a c9refNumber form, and it also takes the privacy flag and a hold
        /// type.
        /// </summary>
        void RingdownConnect(string c9refNumber, bool pushToTalk, bool privacy, HoldTypeEnum holdType, AudioDeviceTarget device);

        void ShoutdownConnect(ButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget device);

        void ShoutdownConnect(string c9refNum, bool pushToTalk, AudioDeviceTarget device);

        /// <summary>
        /// Of the four ShoutdownConnect overloads, only this one takes no AudioDeviceTarget.
        /// </summary>
        void ShoutdownConnect(string[] vcnames, bool pushToTalk);

        void ShoutdownConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget device);

        void IntercomConnect(ButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget);

        void HootConnect(ButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget);

        void HootConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget deviceTarget);

        /// <summary>
        /// If boxOn is omitted it is false. muteMic is separate from pushToTalk.
        /// </summary>
        void CloudDialToneDial(string c9refNumber, string dialDigits, bool pushToTalk, bool privacy, HoldTypeEnum holdType, AudioDeviceTarget deviceTarget, bool muteMic, bool boxOn = false);

        void SipIntercomConnect(string c9refNumber, string dialDigits, bool pushToTalk, AudioDeviceTarget deviceTarget);

        /// <summary>
        /// This one is keyed by vcname instead of a c9 reference and returns an int code.
        /// </summary>
        int PushToSignal(string vcname, bool enable);

        /// <summary>
        /// clearHold defaults to true, so a caller who wants the hold state kept must pass false.
        /// </summary>
        void DisconnectFromChannel(ButtonArr button, bool clearHold = true);

        void DisconnectFromChannel(string c9refNum, bool clearHold = true);

	    void RunOnGatewayQueue(Action<IEventGateway> action);

        /// <summary>
        /// It takes the same Action&lt;IEventGateway&gt; as RunOnGatewayQueue but gives the caller
        /// a Task to await.
        /// </summary>
        Task RunOnGatewayQueueAsync(Action<IEventGateway> action);

        void UnsubscribeFromChannel(ButtonArr button);

        void UnsubscribeFromChannel(string c9RefNum);

        /// <summary>
        /// Unlike subscribe and disconnect, UnSetChannel has only a ButtonArr form.
        /// </summary>
        void UnSetChannel(ButtonArr button);

        void SetUiCallId(string vcName, string id, string ts);

        /// <summary>
        /// The nullable int lets an implementation return null as an outcome distinct from every
        /// numeric code.
        /// </summary>
        int? SendMessageToPeer(string vcname, string remotePeerId, string remoteSocketId, string message);

        void MuteChannel(string c9refNumber, bool mute);

        void SendDigits(string c9refNumber, string remoteSocketId, string instantMessage, AudioDeviceTarget device, string tones);

        string SafeReadCallStatistics(string vcname, ReportType reportType, bool printLog);

        void SetPrivacy(ButtonArr button, bool privacy);

        void SetPrivacy(string c9RefNum, bool privacy);

        void SetChannelVolume(string c9RefNum, int volume);

        void DirectSetChannelVolume(string c9RefNum, int volume);

        /// <summary>
        /// This sets many channels in one call; each key is a channel string and each value its
        /// volume.
        /// </summary>
        void SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap);

        /// <summary>
        /// The left and right levels are separate floats, so one channel can be panned without
        /// changing another.
        /// </summary>
        int SetOutputVolumePan(string c9RefNum, float left, float right);

        /// <summary>
        /// This takes a WebRtcEngineDevice where most other methods take an AudioDeviceTarget.
        /// </summary>
        int GetSpeakerVolume(WebRtcEngineDevice deviceTarget, bool isHardwareVolume);

        void StartLoopbackTest(string stunUrl, int lengthMs, bool connectOnly);

        void SwitchDevice(string c9ref, AudioDeviceTarget audioDeviceTarget);

        Task StartLoopbackTestAsync(string stunUrl, int lengthMs, bool connectOnly);

        /// <summary>
        /// It returns a long, not a bool, so callers compare against a value instead of testing
        /// true or false.
        /// </summary>
        long IsStartingAudioEngine();

	    /// <summary>
	    /// This gives an observable stream of SocketObject updates, alongside the SoUpdated event
	    /// declared below.
	    /// </summary>
	    IObservable<SocketObject> WhenSoUpdated { get; }

	    bool ConnectListenOnlyMulticastCh(IMulticastClient client, AudioDeviceTarget audioDeviceTarget);

	    Task<bool> ConnectListenOnlyMulticastChAsync(IMulticastClient client, AudioDeviceTarget audioDeviceTarget);

	    bool DisconnectFromListenOnlyMulticastCh(IMulticastClient client);

        Task<bool> DisconnectFromListenOnlyMulticastChAsync(IMulticastClient client);

        bool DisconnectAllBroadcastChannels(IEnumerable<IMulticastClient> clients);

        bool ConnectAllBroadcastChannels(IEnumerable<IMulticastClient> clients);

        /// <summary>
        /// The result comes back in two parts: an int return code, and the volume written into the
        /// ref argument.
        /// </summary>
        int GetBroadcastChannelOutputVolume(IMulticastClient client,ref double outputSpkrM1);

        Task<bool> DisconnectAllBroadcastChannelsAsync(IEnumerable<IMulticastClient> clients);

        Task<bool> ConnectAllBroadcastChannelsAsync(IEnumerable<IMulticastClient> clients);

        /// <summary>
        /// Async methods cannot take ref parameters, so this returns the int code and the volume
        /// together as a Tuple.
        /// </summary>
        Task<Tuple<int, double>> GetBroadcastChannelOutputVolumeAsync(IMulticastClient client, double outputSpkrM1);

        Task SetChannelVolumeAsync(string c9RefNum, int volume);

        bool EnableBeepTone(int level, bool enableLocalBeep, int typeMask);

        /// <summary>
        /// The serverTime here is a long, the same type that UpdateBeepToneSysTime takes.
        /// recordOnly is passed with the target device.
        /// </summary>
        bool StartBeepTone(int duration, int frequency, int level, int interval, long serverTime,
            AudioDeviceTarget device, bool recordOnly);

        bool StopBeepTone(AudioDeviceTarget device);

        bool StartChannelTone(string c9Ref, string fileName, int level, int interval, long serverTime);

        IEnumerable<WindowsAudioDevice> GetInputAudioDevices();

        IEnumerable<WindowsAudioDevice> GetOutputAudioDevices();

        bool StopChannelTone(string c9Ref);

        void UpdateBeepToneSysTime(long time);

        /// <summary>
        /// Each SubscribeMultiple method takes a list of SubscribeItem and returns one int for the
        /// whole batch.
        /// </summary>
        int SubscribeMultipleRingdowns(IList<SubscribeItem> items, bool recording);

        int SubscribeMultipleIntercoms(IList<SubscribeItem> items, bool icmMute, bool recording);

        int SubscribeMultipleTvAudios(IList<SubscribeItem> items, AudioDeviceTarget audioDeviceTarget);

        /// <summary>
        /// The Adhoc and Shoutdown batches take the device as an int, while the TvAudio batch takes
        /// an AudioDeviceTarget.
        /// </summary>
        int SubscribeMultipleAdhocIntercoms(IList<SubscribeItem> items, bool icmMute, bool channelActive,
            bool micOn, int device, bool recording);

        int SubscribeMultipleShoutdowns(IList<SubscribeItem> items, bool globalMute, int device, bool recording);

        int? UpdateSfuVcSet(string[] sfuList);

        int? SetRecordingFileRotation(bool enable, int secondsInterval);

        /// <summary>
        /// Both rotate calls return a string, and take the device as an int. The rotation events
        /// further down carry a string-to-string dictionary.
        /// </summary>
        string RotateRecordingFile(C9RecButtonType type, int device);

        string RotateChannelizedRecordingFile(string c9RefNum, int device);

        void SetTalkersForHoot(ButtonArr button);

        int SetFirmLineDefaultAudioDevice(int device);

        void UpdateSfuSocketId(string c9Ref, string socketId);

        void StartPlayToneOnVDI(int tone, int repeat, AudioDeviceTarget device);

        void StopPlayToneOnVDI(AudioDeviceTarget device);

        bool IsAnyAudioConnected(string c9ref);

        /// <summary>
        /// SfuSocketIdRequest emits strings. UpdateSfuSocketId and ReadSfuSocketId set and read the
        /// socket id per c9Ref.
        /// </summary>
        IObservable<string> SfuSocketIdRequest { get; }

        event Action<string> SoMessage;

        event Action<string> UpdateSocketId;

        event Action<Tuple<string, Session>> SoSubscribed;

        /// <summary>
        /// Some notifications use EventHandler&lt;T&gt; and others plain Action delegates, so each
        /// handler must match its own event's signature.
        /// </summary>
        event EventHandler<SoUpdatedEventArgs> SoUpdated;

        event EventHandler<Dictionary<string, string>> RecordingFileRotated;

        event EventHandler<Dictionary<string, string>> ChannelizedRecordingRotated;

        event EventHandler<SocketObject> RecordingOnDemandUpdated;

        event EventHandler<FakeSoObject> FakeSoUpdated;

        event Action<string> Exception;

        event Action QosReport;

        event Action WebRtcError;

        event Action<WebRtcNetworkError> WebRtcNetworkError;

        event Action<DiagnosticObject> DiagnosticMessage;

        event Action<PingPongObject> Pong;

        event Action<PingPongObject> Ping;

	    event Action<InstantMessage> InstantMessage;

        event Action<string> AudioConnected;

        event Action<WebRtcEngineDevice> AudioDeviceFailed;

        event Action<WebRtcEngineDevice> AudioDeviceRecovered;

        event Action AudioDeviceChanged;

        event Action<AudioDeviceStateChange> DeviceStateChange;

        event Action<UsersStatusEvent> UsersStatus;

        void UpdateAuthToken(string token);

        string GetVdiConnectionTimoutMessage();

        Task FetchThinClientLog();

        void RestartMediaService();

        string GetDefaultAudioDevice(bool input);

        /// <summary>
        /// hidReadEvent delivers an int together with the bytes read. The int returned by
        /// OpenHidDevice is what the other Hid methods take as their device argument.
        /// </summary>
        event Action<int, byte[]> hidReadEvent;
        event Action gatewayLogOff;

        int OpenHidDevice(int pid, int vid);
        void CloseHidDevice(int device);
        void StartHidDeviceRead(int device);
        void WriteToHidDevice(int device, byte[] data);
        /// <summary>
        /// One bool both starts and stops the Hid device events: true starts them and false stops
        /// them.
        /// </summary>
        bool StartStopHidDeviceEvent(bool start);
        void StartHidKeepAlive(int device, int intervalSec);
        void StopHidKeepAlive(int device);
        /// <summary>
        /// Per the parameter names, the size limit is in kilobytes, rotation time in hours and
        /// storage time in days.
        /// </summary>
        void StartClientLogRotation(int fileSizeLimitInKb, int rotationTimeHr, int storeTimeDay);
        string ReadSfuSocketId(string c9Ref);
        /// <summary>
        /// This returns a gRPC server-streaming call. The caller reads the results from its
        /// ResponseStream and disposes the call when finished.
        /// </summary>
        AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade();
        Dalmemex.String GetCloudHubFirmwareVersion();
        /// <summary>
        /// The CPU and LCD pushes each take a file location and complete with a bool.
        /// </summary>
        Task<bool> PushCpuHexFile(string fileLocation);
        Task<bool> PushLcdHexFile(string fileLocation);
        void LoginSucceeded();
        void EnableRecordingForChannel(string c9ref, bool enable);

        /// <summary>
        /// Requesting the status of the users by the user IDs in the request and return a response reference code
        /// </summary>
        /// <param name="responseRef">A random number the identifies the async response from the soft phone</param>
        /// <param name="userIds">An array of user IDs that the status is being requested for</param>
        /// <returns>returns 1 if the request was sent with successfully</returns>
        int GetUsersStatus(string responseRef, string[] userIds);

        /// <summary>
        /// Set the user's availability status
        /// </summary>
        /// <param name="status">User availability status</param>
        /// <returns>returns 1 if the request was sent with successfully</returns>
        int SetUserStatus(string status);

        /// <summary>
        /// Update local users status
        /// </summary>
        /// <param name="users">local collection of users status</param>
        void UpdateLocalUsers(Dictionary<string, int> users);
    }
}
