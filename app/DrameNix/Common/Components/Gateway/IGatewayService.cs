using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// An interface for IGatewayService.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface IGatewayService : IDisposable
    {
        /// <summary>
        /// Opens the Service Monitor webscoket (asynchronously).
        /// </summary>
        /// <returns></returns>
        Task<bool> Open(System.Threading.CancellationTokenSource tokenSource);

        /// <summary>
        /// Gets a value indicating whether this instance is reconnecting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is reconnecting; otherwise, <c>false</c>.
        /// </value>
        bool Reconnecting { get; }
        /// <summary>
        /// Gets the Media Server (su/saml) assigned socket id.
        /// </summary>
        /// <value>
        /// The socket identifier.
        /// </value>
        string SocketId { get; }

        /// <summary>
        /// logins to the webrtc media service gateway.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <returns>
        /// 0 : login succeeded
        /// 1 : already login
        /// 2 : proxy info error
        /// 3 : can't connect to media server
        /// 4 : user name not match
        /// 5 : device too many
        /// 6 : permission error
        /// default : error code
        /// </returns>
        Task<int> Login(IUserInfo userInfo);

        /// <summary>
        /// Starts the audio engine. Need to call after login if successful.
        /// </summary>
        /// <param name="eventGateway">The event gateway.</param>
        /// <param name="taskFactory">The task factory.</param>
        /// <param name="redirectAudioDevice">if set to <c>true</c> [redirect audio device].</param>
        /// <returns></returns>
        Task<GrpcLoginCode> StartAudioEngineAsync(IUserInfo userInfo, IEventGateway eventGateway, Func<Action, Task> taskFactory, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Signs the user in to the media gateway over gRPC (the login step's audio engine start).
        /// </summary>
        Task<GrpcLoginCode> GrpcLogin(int userId, string userName, string sessionId, string clientName, string clientVersion, TimeSpan timeout, CancellationToken cancellationToken);

        /// <summary>
        /// Logoffs the webrtc media service gateway.
        /// </summary>
        void Logoff();

        /// <summary>
        /// Subscribes to multiple CDTs. (Apex Push-to-talk channels)
        /// Usually called only once for a new layout or new client initialization.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="recording">if set to <c>true</c> [recording] ~ Will record only this channels now.</param>
        /// <returns></returns>
        int SubscribeMultipleCdts(IList<SubscribeItem> items,  bool enableRecording);
        /// <summary>
        /// Subscribes to intercom - open mic.
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="icmMute">if set to <c>true</c> [ICM mute].</param>
        /// <param name="privacyEnabled">if set to <c>true</c> [privacy enabled].</param>
        /// <param name="audioHistoryEnabled">if set to <c>true</c> [audio history enabled].</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <param name="isHootTalker">if set to <c>true</c> [is hoot talker].</param>
        /// <returns></returns>
        int SubscribeToIntercom(string c9RefNum, int volume, bool icmMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording=true, bool isHootTalker=false);
        /// <summary>
        /// Subscribes to channel.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="globalMute">if set to <c>true</c> [global mute] [<b>Deprecated</b>].</param>
        /// <param name="privacyEnabled">if set to <c>true</c> [privacy enabled].</param>
        /// <param name="audioHistoryEnabled">if set to <c>true</c> [audio history enabled].</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <param name="isHootTalker">if set to <c>true</c> [is hoot talker].</param>
        /// <returns></returns>
        int SubscribeToChannel(IButtonArr button, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording=true, bool isHootTalker=false);
        /// <summary>
        /// Subscribes to channel.
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="globalMute">if set to <c>true</c> [global mute] [<b>Deprecated</b>].</param>
        /// <param name="privacyEnabled">if set to <c>true</c> [privacy enabled].</param>
        /// <param name="audioHistoryEnabled">if set to <c>true</c> [audio history enabled].</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <param name="isHootTalker">if set to <c>true</c> [is hoot talker].</param>
        /// <returns></returns>
        int SubscribeToChannel(string c9RefNum, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording=true, bool isHootTalker=false);
        /// <summary>
        /// Connect to ringdown channel.
        /// </summary>
        /// <param name="c9refNumber">The c9 reference number.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        /// <param name="privacy">if set to <c>true</c> [privacy on].</param>
        /// <param name="holdType">Type of the holdType.</param>
        /// <param name="device">Webrtc messaging device.</param>
        void RingdownConnect(string c9refNumber, bool pushToTalk, bool privacy, HoldTypeEnum holdType, AudioDeviceTarget device);
        /// <summary>
        /// Connect to shoutdown channel.
        /// </summary>
        /// <param name="buttonArr">The button arr.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        /// <param name="device">Webrtc messaging device.</param>
        void ShoutdownConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget device);
        /// <summary>
        /// shoutdown connect to channel
        /// </summary>
        /// <param name="c9refNum"></param>
        /// <param name="pushToTalk"></param>
        /// <param name="device"></param>
        void ShoutdownConnect(string c9refNum, bool pushToTalk, AudioDeviceTarget device);
        /// <summary>
        /// Connect to shoutdown channel.
        /// </summary>
        /// <param name="vcnames">The vcnames.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        void ShoutdownConnect(string[] vcnames, bool pushToTalk);
        /// <summary>
        /// Connect to shoutdown channel.
        /// </summary>
        /// <param name="vcnames">The vcnames.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        /// <param name="device">Webrtc messaging device.</param>
        void ShoutdownConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget device);

        /// <summary>
        /// Intercoms the connect.
        /// </summary>
        /// <param name="buttonArr">The button arr.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        /// <param name="deviceTarget">The device target.</param>
        void IntercomConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget);
        /// <summary>
        /// Hoots the connect.
        /// </summary>
        /// <param name="buttonArr">The button arr.</param>
        /// <param name="pushToTalk">if set to <c>true</c> [push to talk mode on].</param>
        /// <param name="deviceTarget">The device target.</param>
        void HootConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget);
        /// <summary>
        /// Connects several hoot channels, named by vcnames, in one call.
        /// </summary>
        void HootConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget deviceTarget);

        /// <summary>
        /// Dial a Cloud Dial server
        /// </summary>
        /// <param name="c9refNumber"></param>
        /// <param name="dialDigits"></param>
        /// <param name="pushToTalk"></param>
        /// <param name="privacy"></param>
        /// <param name="holdType"></param>
        /// <param name="deviceTarget"></param>
        /// <param name="muteMic"> true means mute the mic, but no privacy</param>
        /// <param name="boxOn">If CLOUDHUBMIC is requested by not real dialed -Ctb,c-IntercomStation,c-Dial_Box,green</param>
        void CloudDialToneDial(string c9refNumber, string dialDigits, bool pushToTalk, bool privacy, HoldTypeEnum holdType, AudioDeviceTarget deviceTarget, bool muteMic, bool boxOn = false);

        /// <summary>
        /// Sip Intercom connect to SIP device
        /// </summary>
        /// <param name="c9refNumber"></param>
        /// <param name="dialDigits"></param>
        /// <param name="pushToTalk"></param>
        /// <param name="deviceTarget"></param>
        void SipIntercomConnect(string c9refNumber, string dialDigits, bool pushToTalk, AudioDeviceTarget deviceTarget);
        
        /// <summary>
        /// Pushs to signal.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        int PushToSignal(string vcname, bool enable);
        /// <summary>
        /// Disconnects from channel.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="clearHold">Clears hold mode local audio device.</param>
        void DisconnectFromChannel(IButtonArr button, bool clearHold = true);

        /// <summary>
        /// Disconnects from channel.
        /// </summary>
        /// <param name="c9refNum">The c9 reference number.</param>
        /// <param name="clearHold">Clears hold mode local audio device.</param>
        void DisconnectFromChannel(string c9refNum, bool clearHold = true);
        /// <summary>
        /// Runs the on gateway action queue.
        /// </summary>
        /// <param name="action">The action.</param>
        void RunOnGatewayQueue(Action<IEventGateway> action);
        /// <summary>
        /// Command to execute on gateway is serial, and is asynchronous
        /// </summary>
        /// <param name="action">The action to execute on gateway service on by one serially.</param>
        /// <returns></returns>
        Task RunOnGatewayQueueAsync(Action<IEventGateway> action);

        /// <summary>
        /// Unsubscribes from channel.
        /// </summary>
        /// <param name="button">The button.</param>
        void UnsubscribeFromChannel(IButtonArr button);
        /// <summary>
        /// Unsubscribes from channel.
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        void UnsubscribeFromChannel(string c9RefNum);

        /// <summary>
        /// Unsets the shared object that associated with a channel.
        /// </summary>
        /// <param name="button">The button.</param>
        void UnSetChannel(IButtonArr button);
        /// <summary>
        /// Set the call Id (not common)
        /// </summary>
        /// <param name="vcName"></param>
        /// <param name="id"></param>
        /// <param name="ts"></param>
        void SetUiCallId(string vcName, string id, string ts);
        /// <summary>
        /// Send the instant message to peer.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="remotePeerId">The remote peer identifier.</param>
        /// <param name="remoteSocketId">The remote socket identifier.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        int? SendMessageToPeer(string vcname, string remotePeerId, string remoteSocketId, string message);

        /// <summary>
        /// Mutes the channel... mutes a channel independent of push-to-talk state.
        /// </summary>
        /// <param name="c9refNumber">The c9referencenumber of the channel.</param>
        /// <param name="mute">If true, mutes the channel.</param>
        void MuteChannel(string c9refNumber, bool mute);

        /// <summary>
        /// Send the dtmf message to peer.
        /// </summary>
        /// <param name="c9refNumber">The c9 reference number of the channel</param>
        /// <param name="remoteSocketId">The remote socket identifier of the talker. Not used for Cloud Dial.</param>
        /// <param name="instantMessage">A white space seperated list of digits enums. (RTP event payload sequence, encoded as a string.) ex "1 2 3 p p p * * # p 5 6 7" </param>
        /// <param name="device">The device target where to send the message.</param>
        void SendDigits(string c9refNumber, string remoteSocketId, string instantMessage, AudioDeviceTarget device, string tones);

        /// <summary>
        /// Safes the read call statistics.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="reportType">Type of the report.</param>
        /// <param name="printLog">if set to <c>true</c> [print log].</param>
        /// <returns></returns>
        string SafeReadCallStatistics(string vcname, ReportType reportType, bool printLog);

        /// <summary>
        /// Sets the privacy.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="privacy">if set to <c>true</c> [privacy].</param>
        void SetPrivacy(IButtonArr button, bool privacy);

        /// <summary>
        /// Sets the privacy.
        /// </summary>
        /// <param name="c9RefNum">The channel reference.</param>
        /// <param name="privacy">if set to <c>true</c> [privacy].</param>
        void SetPrivacy(string c9RefNum, bool privacy);

        /// <summary>
        /// Sets the channel volume. 0 - 100 relative volume( Not dB )
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="volume">The volume.</param>
        void SetChannelVolume(string c9RefNum, int volume);

        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="volume">The volume.</param>
        void DirectSetChannelVolume(string c9RefNum, int volume);

        /// <summary>
        /// Sets the multiple channel output volume.
        /// </summary>
        /// <param name="channelVolumeMap">Receive a current channel's volume setting in a every moment. It will required when switch between channelized and multichannel recording</param>
        void SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap);
        
        /// <summary>
        /// Sets the multi-channel output volume.
        /// </summary>
        int SetOutputVolumePan(string c9RefNum, float left, float right);

        /// <summary>
        /// Gets the speaker volume.
        /// </summary>
        /// <param name="deviceTarget">The device target.</param>
        /// <param name="isHardwareVolume">if device is headset</param>
        /// <returns></returns>
        int GetSpeakerVolume(WebRtcEngineDevice deviceTarget, bool isHardwareVolume);
        /// <summary>
        /// Starts the loopback test.
        /// </summary>
        /// <param name="stunUrl">The stun URL.</param>
        /// <param name="lengthMs">The length ms.</param>
        /// <param name="connectOnly">if set to <c>true</c> [connect only] [<b>deprecated</b>].</param>
        void StartLoopbackTest(string stunUrl, int lengthMs, bool connectOnly);

        /// <summary>
        /// Moves the channel named by c9ref onto the given audio device target.
        /// </summary>
        void SwitchDevice(string c9ref, AudioDeviceTarget audioDeviceTarget);

        /// <summary>
        /// Starts the loopback test.
        /// </summary>
        /// <param name="stunUrl">The stun URL.</param>
        /// <param name="lengthMs">The length ms.</param>
        /// <param name="connectOnly">if set to <c>true</c> [connect only] [<b>deprecated</b>].</param>
        Task StartLoopbackTestAsync(string stunUrl, int lengthMs, bool connectOnly);

        /// <summary>
        /// Returns false if the servers are not applied within the timeout or if ct is cancelled.
        /// </summary>
        Task<bool> SetGlobalStunServers(IEnumerable<C9StunServer> servers, int probingIntervalSec, TimeSpan timeout, CancellationToken ct);

        /// <summary>
        /// Determines whether this instance is starting audio engine.
        /// </summary>
        long IsStartingAudioEngine();

        /// <summary>
        /// Emits each socket object update as it arrives.
        /// </summary>
        IObservable<SocketObject> WhenSoUpdated { get; }

        /// <summary>
        /// Returns false if the connect call fails.
        /// </summary>
        bool ConnectListenOnlyMulticastCh(IMediaMulticastClient client, AudioDeviceTarget audioDeviceTarget);
        /// <summary>
        /// Asynchronous form of ConnectListenOnlyMulticastCh.
        /// </summary>
        Task<bool> ConnectListenOnlyMulticastChAsync(IMediaMulticastClient client, AudioDeviceTarget audioDeviceTarget);

        /// <summary>
        /// Disconnects from listen only only multicast channel.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <returns></returns>
        bool DisconnectFromListenOnlyMulticastCh (IMediaMulticastClient client);
        /// <summary>
        /// Asynchronous form of DisconnectFromListenOnlyMulticastCh.
        /// </summary>
        Task<bool> DisconnectFromListenOnlyMulticastChAsync(IMediaMulticastClient client);

        /// <summary>
        /// Disconnects all listen only broadcast channels.
        /// </summary>
        /// <param name="clients">The clients.</param>
        /// <returns></returns>
        bool DisconnectAllBroadcastChannels(IEnumerable<IMediaMulticastClient> clients);
        
        /// <summary>
        /// Connects all listen only broadcast channels.
        /// </summary>
        /// <param name="clients">The clients.</param>
        /// <returns></returns>
        bool ConnectAllBroadcastChannels(IEnumerable<IMediaMulticastClient> clients);

        /// <summary>
        /// Gets the broadcast channel output volume.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="outputSpkrM1">The output spkr m1.</param>
        /// <returns></returns>
        int GetBroadcastChannelOutputVolume(IMediaMulticastClient client, ref double outputSpkrM1);
        /// <summary>
        /// Asynchronous bulk disconnect of the given clients.
        /// </summary>
        Task<bool> DisconnectAllBroadcastChannelsAsync(IEnumerable<IMediaMulticastClient> clients);
        /// <summary>
        /// Asynchronous bulk connect of the given clients.
        /// </summary>
        Task<bool> ConnectAllBroadcastChannelsAsync(IEnumerable<IMediaMulticastClient> clients);
        /// <summary>
        /// Returns a tuple in place of the ref parameter: Item1 is the result code and Item2 the
        /// updated outputSpkrM1.
        /// </summary>
        Task<Tuple<int, double>> GetBroadcastChannelOutputVolumeAsync(IMediaMulticastClient client, double outputSpkrM1);

        /// <summary>
        /// Sets the virtual channel output volume.
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="volume">The volume.</param>
        Task SetChannelVolumeAsync(string c9RefNum, int volume);

        /// <summary>
        /// Enables the beep tone.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="enableLocalBeep">if set to <c>true</c> [enable local beep].</param>
        /// <param name="typeMask">The type mask.</param>
        /// <returns></returns>
        bool EnableBeepTone(int level, bool enableLocalBeep, int typeMask);
        /// <summary>
        /// Starts the beep tone.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="frequency">The frequency.</param>
        /// <param name="level">The level.</param>
        /// <param name="interval">The interval.</param>
        /// <param name="serverTime">The server time.</param>
        /// <param name="device">The device.</param>
        /// <param name="recordOnly">if set to <c>true</c> [record only]...Only record, does not play own channel firmline stationw handset siderworth audio.</param>
        /// <returns></returns>
        bool StartBeepTone(int duration, int frequency, int level, int interval, long serverTime, AudioDeviceTarget device, bool recordOnly);
        /// <summary>
        /// Stops the beep tone.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        bool StopBeepTone(AudioDeviceTarget device);
        /// <summary>
        /// Starts the channel tone.
        /// </summary>
        /// <param name="c9Ref">The c9 reference.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="level">Play volume [-90~0]</param>
        /// <param name="interval">Interval time</param>
        /// <param name="serverTime">The server time.</param>
        /// <returns></returns>
        bool StartChannelTone(string c9Ref, string fileName, int level, int interval, long serverTime);

        /// <summary>
        /// Gets the input audio devices.
        /// </summary>
        /// <returns></returns>
        IEnumerable<WindowsAudioDevice> GetInputAudioDevices();
        /// <summary>
        /// Gets the output audio devices.
        /// </summary>
        /// <returns></returns>
        IEnumerable<WindowsAudioDevice> GetOutputAudioDevices();
        /// <summary>
        /// Stops the channel tone.
        /// </summary>
        /// <param name="c9Ref">The c9 reference.</param>
        /// <returns></returns>
        bool StopChannelTone(string c9Ref);
        /// <summary>
        /// Updates the beep tone system time.
        /// </summary>
        /// <param name="time">The time.</param>
        void UpdateBeepToneSysTime(long time);

        /// <summary>
        /// The recording flag applies to every ringdown in the list.
        /// </summary>
        int SubscribeMultipleRingdowns(IList<SubscribeItem> items, bool recording);
        /// <summary>
        /// icmMute and recording apply to every intercom in the list.
        /// </summary>
        int SubscribeMultipleIntercoms(IList<SubscribeItem> items, bool icmMute, bool recording);
        /// <summary>
        /// All TV audio channels in the list are placed on the one device target.
        /// </summary>
        int SubscribeMultipleTvAudios(IList<SubscribeItem> items, AudioDeviceTarget audioDeviceTarget);
        /// <summary>
        /// The flags are passed through to SubscribeToMultipleChannels.
        /// </summary>
        int SubscribeMultipleAdhocIntercoms(IList<SubscribeItem> items, bool icmMute, bool channelActive, bool micOn, int device, bool recording);
        /// <summary>
        /// globalMute, device and recording apply to every shoutdown in the list.
        /// </summary>
        int SubscribeMultipleShoutdowns(IList<SubscribeItem> items, bool globalMute, int device, bool recording);

        /// <summary>
        /// Updates the sfu vc set.
        /// </summary>
        /// <param name="sfuList">The sfu list.</param>
        /// <returns></returns>
        int? UpdateSfuVcSet(string[] sfuList);

        /// <summary>
        /// Sets the recording file rotation. Save a recording file regularly by pre-defined interval.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="secondsInterval">The seconds interval.</param>
        /// <returns></returns>
        int? SetRecordingFileRotation(bool enable, int secondsInterval);

        /// <summary>
        /// Forcefully <b>rotate</b> the wave-recording file.
        /// This will create a new file, or save an empty file if the insufficient time.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="device">The device.</param>
        string RotateRecordingFile(MineTra.Contracts.C9RecButtonType type, int device);

        /// <summary>
        /// Forcefully <b>rotate</b> the wave-recording file by channel.
        /// </summary>
        /// <param name="c9RefNum">The c9 reference number.</param>
        /// <param name="device">The device.</param>
        string RotateChannelizedRecordingFile(string c9RefNum, int device);

        /// <summary>
        /// Sets the talkers for hoot.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="talkers">The talkers.</param>
        void SetTalkersForHoot(IButtonArr button, Dictionary<int, string> talkers);

        /// <summary>
        /// Firmlines the default device: X2LED to Audio device mapping.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        int SetFirmLineDefaultAudioDevice(int device);

        /// <summary>
        /// Updates the SFU Socket snd.
        /// </summary>
        /// <param name="c9Ref">The c9 reference.</param>
        /// <param name="socketId">The socket identifier.</param>
        void UpdateSfuSocketId(string c9Ref, string socketId);

        /// <summary>
        /// Starts the play tone on VDI.
        /// </summary>
        /// <param name="tone">The tone.</param>
        /// <param name="repeat">The repeat.</param>
        /// <param name="device">The device.</param>
        void StartPlayToneOnVDI(int tone, int repeat, AudioDeviceTarget device);

        /// <summary>
        /// Stops the play tone on VDI.
        /// </summary>
        /// <param name="device">The device.</param>
        void StopPlayToneOnVDI(AudioDeviceTarget device);

        /// <summary>
        /// Determines whether any audio is connected on the specified channel.
        /// </summary>
        /// <param name="c9ref">The c9 reference.</param>
        /// <returns></returns>
        bool IsAnyAudioConnected(string c9ref);

        /// <summary>
        /// Requests the SFU socket identifier.
        /// </summary>
        IObservable<string> SfuSocketIdRequest { get; }
        /// <summary>
        /// Occurs when [so message].
        /// </summary>
        event Action<string> SoMessage;
        /// <summary>
        /// Occurs when [update socket identifier].
        /// </summary>
        event Action<string> UpdateSocketId;
        /// <summary>
        /// Occurs when [jsoss subscribed].
        /// </summary>
        event Action<Tuple<string, Session>> SoSubscribed;
        /// <summary>
        /// Occurs when [update so].
        /// </summary>
        event EventHandler<SoUpdatedEventArgs> SoUpdated;
        /// <summary>
        /// Occurs when [recording file rotated].
        /// </summary>
        event EventHandler<Dictionary<string, string>> RecordingFileRotated;
        /// <summary>
        /// Occurs when [wave history rotated].
        /// </summary>
        event EventHandler<Dictionary<string, string>> ChannelizedRecordingRotated;
        /// <summary>
        /// Tracking all RecordingOnDemandUpdate event
        /// Support: J730-H-9 that UI can toggle showing and hidding the recording ON label.
        /// </summary>
        event EventHandler<SocketObject> RecordingOnDemandUpdated;
        /// <summary>
        /// Occurs when [fake so updated].
        /// </summary>
        event EventHandler<FakeSoObject> FakeSoUpdated;
        /// <summary>
        /// Occurs when [exception].
        /// </summary>
        event Action<string> Exception;
        /// <summary>
        /// Occurs when [force logout].
        /// </summary>
        event Action<string> ForceLogout;

        /// <summary>
        /// Occurs when [qos report]
        /// </summary>
        event Action QosReport;

        /// <summary>
        /// Signals a WebRTC error and carries no details.
        /// </summary>
        event Action WebRtcError;

        /// <summary>
        /// Carries the details of a network-level WebRTC error.
        /// </summary>
        event Action<WebRtcNetworkError> WebRtcNetworkError;

        /// <summary>
        /// Diagnostics
        /// </summary>
        event Action<DiagnosticObject> DiagnosticMessage;

        /// <summary>
        /// Occurs when [pong].
        /// </summary>
        event Action<PingPongObject> Pong;

        /// <summary>
        /// Occurs when [ping].
        /// </summary>
        event Action<PingPongObject> Ping;

        /// <summary>
        /// Occurs when [instant message].
        /// </summary>
        event Action<MineTra.Contracts.Gateway.Models.InstantMessage> InstantMessage;
        /// <summary>
        /// The argument is a string that identifies the connected audio.
        /// </summary>
        event Action<string> AudioConnected;
        /// <summary>
        /// Raised with the engine device that failed.
        /// </summary>
        event Action<WebRtcEngineDevice> AudioDeviceFailed;
        /// <summary>
        /// Raised with the engine device that has recovered.
        /// </summary>
        event Action<WebRtcEngineDevice> AudioDeviceRecovered;
        /// <summary>
        /// Raised when the audio devices change; no argument is passed.
        /// </summary>
        event Action AudioDeviceChanged;
        /// <summary>
        /// Carries a single device state change.
        /// </summary>
        event Action<AudioDeviceStateChange> DeviceStateChange;

        /// <summary>
        /// Delivers the reply to a GetUsersStatus request.
        /// </summary>
        event Action<UsersStatusEvent> UsersStatus;

        /// <summary>
        /// Updates the authentication token.
        /// </summary>
        /// <param name="token">The token.</param>
        void UpdateAuthToken(string token);
        /// <summary>
        /// Gets the virtual channel timout message.
        /// </summary>
        /// <returns></returns>
        string GetVdiConnectionTimoutMessage();

        /// <summary>
        /// Fetches the ThinClient Log Files and store it in designed location.
        /// </summary>
        /// <returns></returns>
        Task FetchThinClientLog();

        /// <summary>
        /// Restarts the media service.
        /// </summary>
        void RestartMediaService();

        /// <summary>
        /// Gets the default audio device.
        /// </summary>
        /// <param name="input">if set to <c>true</c> [input].</param>
        /// <returns></returns>
        string GetDefaultAudioDevice(bool input);

        /// <summary>
        /// Carries the device number and the bytes read from it.
        /// </summary>
        event Action<int, byte[]> hidReadEvent;

        /// <summary>
        /// Raised when the gateway logs off.
        /// </summary>
        event Action gatewayLogOff;

        // Headset Hid device
        int OpenHidDevice(int pid, int vid);
        /// <summary>
        /// Takes the device number returned by OpenHidDevice.
        /// </summary>
        void CloseHidDevice(int device);
        /// <summary>
        /// Data read afterwards arrives through hidReadEvent.
        /// </summary>
        void StartHidDeviceRead(int device);

        /// <summary>
        /// The device must first be opened with OpenHidDevice.
        /// </summary>
        void WriteToHidDevice(int device, byte[] data);

        /// <summary>
        /// Returns a bool status for starting or stopping HID event delivery.
        /// </summary>
        bool StartStopHidDeviceEvent(bool start);

        /// <summary>
        /// Unlike IEventGateway.StartHidKeepAlive, this returns no result; the interval is in
        /// seconds.
        /// </summary>
        void StartHidKeepAlive(int device, int intervalSec);
        /// <summary>
        /// Unlike IEventGateway.StopHidKeepAlive, this returns no result.
        /// </summary>
        void StopHidKeepAlive(int device);

        /// <summary>
        /// Starts the client log rotation.
        /// </summary>
        /// <param name="fileSizeLimitInKb">The file size limit in kb.</param>
        /// <param name="rotationTimeHr">The rotation time hr.</param>
        /// <param name="storeTimeDay">The store time day.</param>
        void StartClientLogRotation(int fileSizeLimitInKb, int rotationTimeHr, int storeTimeDay);

        /// <summary>
        /// Reads the SFU socket identifier.
        /// </summary>
        /// <param name="c9Ref">The c9 reference.</param>
        /// <returns></returns>
        string ReadSfuSocketId(string c9Ref);

        /// <summary>
        /// Start firmware upgrade message stream.
        /// </summary>
        /// <returns>Grpc event stream call.</returns>
        Grpc.Core.AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade();

        /// <summary>
        /// Get cloudHub firmware version.
        /// </summary>
        /// <returns>String object contains firmware version value.</returns>
        Dalmemex.String GetCloudHubFirmwareVersion();
        
        /// <summary>
        /// The task resolves to true when the push succeeds.
        /// </summary>
        Task<bool> PushCpuHexFile(string fileLocation);

        /// <summary>
        /// The task resolves to true when the push succeeds.
        /// </summary>
        Task<bool> PushLcdHexFile(string fileLocation);

        /// <summary>
        /// Called once login has succeeded.
        /// </summary>
        void LoginSucceeded();

        /// <summary>
        /// Switches recording on or off for the single channel named by c9ref.
        /// </summary>
        void EnableRecordingForChannel(string c9ref, bool enable);

        /// <summary>
        /// Gets the user status.
        /// </summary>
        int GetUsersStatus(string responseRef, string[] userIds);

        /// <summary>
        /// Sets the user status.
        /// </summary>
        int SetUserStatus(string status);
        /// <summary>
        /// Keys are user names and values are ints.
        /// </summary>
        void UpdateLocalUsers(Dictionary<string,int> users);
    }
}
