using MineTra.Contracts.Gateway.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MineTra.Contracts
{
    /// <summary>
    /// An interface for Webrtc media service.
    /// Please read the documentation in cpp header file.
    /// </summary>
    public interface IEventGateway : IDisposable
    {
        /// <summary>
        /// Occurs when On event.
        /// </summary>
        event GatewayEvent OnEvent;

        /// <summary>
        /// Adds the local user identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="atten_dB">The atten de b.</param>
        /// <returns></returns>
        int AddLocalUserId(int id, int atten_dB);

        /// <summary>
        /// Adds the local user name.
        /// </summary>
        /// <param name="uname">The uname.</param>
        /// <param name="atten_dB">The atten de b.</param>
        /// <returns></returns>
        int AddLocalUserName(string uname, int atten_dB);

        /// <summary>
        /// Adds the secure stun server.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="uname">The uname.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        int AddSecureStunServer(string url, string uname, string password);

        /// <summary>
        /// Adds the stun server.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="uname">The uname.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        int AddStunServer(string url, string uname, string password);

        /// <summary>
        /// Closes the specified exit.
        /// </summary>
        /// <param name="exit">if set to <c>true</c> [exit].</param>
        /// <param name="reason">The reason.</param>
        /// <returns></returns>
        int Close(bool exit, string reason);

        /// <summary>
        /// Configs the turn port multiplex.
        /// </summary>
        /// <param name="proxyInfo">The proxy information.</param>
        /// <returns></returns>
        int ConfigTurnPortMultiplex(ProxyInfo proxyInfo);

        /// <summary>
        /// Configures the qos service.
        /// </summary>
        /// <param name="interval">The interval.</param>
        /// <param name="max_reconnect">The maximum reconnect.</param>
        /// <param name="enable_discard_detection">if set to <c>true</c> [enable discard detection].</param>
        /// <returns></returns>
        int ConfigureQosService(int interval, int max_reconnect, bool enable_discard_detection);

        /// <summary>
        /// Configures the recording.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="path">The path.</param>
        /// <param name="isStereo">if set to <c>true</c> [is stereo].</param>
        /// <param name="isC9W">if set to <c>true</c> [is c9 wave data].</param>
        /// <returns></returns>
        int ConfigureRecording(bool enable, string path, bool isStereo, bool isC9W);

        /// <summary>
        /// Connects to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="pttenable">if set to <c>true</c> [pttenable].</param>
        /// <returns></returns>
        int ConnectToChannel(string[] vcname, bool pttenable);

        /// <summary>
        /// Connects to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="pttenable">if set to <c>true</c> [pttenable].</param>
        /// <param name="device"></param>
        /// <returns></returns>
        int ConnectToChannel(string[] vcname, bool pttenable, AudioDeviceTarget device);

        /// <summary>
        /// Connects to channel on handset.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="pttenable">if set to <c>true</c> [pttenable].</param>
        /// <param name="device"></param>
        /// <returns></returns>
        int ConnectToChannelOnHandset(string vcname, bool pttenable, AudioDeviceTarget device);

        /// <summary>
        /// Connects to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="pttenable">if set to <c>true</c> [pttenable].</param>
        /// <param name="privacyEnable">if set to <c>true</c> [privacy enable].</param>
        /// <param name="holdType">Type of the holdType.</param>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType,  AudioDeviceTarget device);
        
        /// <summary>
        /// Connects to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="pttenable">if set to <c>true</c> [pttenable].</param>
        /// <param name="privacyEnable">if set to <c>true</c> [privacyEnable].</param>
        /// <param name="holdType">Type of the holdType.</param>
        /// <param name="device">Type of the device.</param>
        /// <param name="dialDigits">next numbers to dial</param>
        /// <param name="muteMic">if set to <c>true</c>, Mute mic</param>
        /// <param name="boxOn">if set to <c>true</c>, open the speaker (auto grant mic permission)</param>
        /// <returns></returns>
        int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType, AudioDeviceTarget device,
            string dialDigits, bool muteMic = false, bool boxOn = false);

        /// <summary>
        /// Connects to listen only multicast ch.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="remoteIP">The remote ip.</param>
        /// <param name="remotePort">The remote port.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="codec">The codec.</param>
        ///  /// <param name="device"></param>
        /// <returns></returns>
        int ConnectListenOnlyMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec, int device);

        /// <summary>
        /// Connects to multicast ch.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="remoteIP">The remote ip.</param>
        /// <param name="remotePort">The remote port.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="codec">The codec.</param>
        /// <param name="isTalker">if set to <c>true</c> [is talker].</param>
        /// <param name="talkers">The talkers.</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int ConnectToMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec, bool isTalker,
            Dictionary<int, string> talkers, bool enableRecording, int device);

        /// <summary>
        /// Disconnects from channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="clearHold">Clear hold mode local audio device.</param>
        /// <returns></returns>
        int DisconnectFromChannel(string vcname, bool clearHold = false);

        /// <summary>
        /// Disconnects from multicast ch.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns></returns>
        int DisconnectFromMulticastCh(string vcname);

        /// <summary>
        /// Disconnects from listen only multicast ch.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns></returns>
        int DisconnectFromListenOnlyMulticastCh(string vcname);

        /// <summary>
        /// Enables the beep tone.
        /// </summary>
        /// <param name="level_dbm">The level DBM.</param>
        /// <param name="enable_local_beep">if set to <c>true</c> [enable local beep].</param>
        /// <param name="typeMask">The typeMask.</param>
        /// <returns></returns>
        int EnableBeepTone(int level_dbm, bool enable_local_beep, int typeMask);

        /// <summary>
        /// Gets the audio input device names.
        /// </summary>
        /// <returns></returns>
        string[] GetAudioInputDeviceNames();
        /// <summary>
        /// Gets the audio input devices.
        /// </summary>
        /// <returns></returns>
        WindowsAudioDevice[] GetAudioInputDevices();
        /// <summary>
        /// Gets the audio input level.
        /// </summary>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int GetAudioInputLevel(int device);

        /// <summary>
        /// Gets the audio output device names.
        /// </summary>
        /// <returns></returns>
        string[] GetAudioOutputDeviceNames();
        /// <summary>
        /// Gets the audio output devices.
        /// </summary>
        /// <returns></returns>
        WindowsAudioDevice[] GetAudioOutputDevices();
        /// <summary>
        /// Gets the audio output level.
        /// </summary>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int GetAudioOutputLevel(int device);
        /// <summary>
        /// Gets the output level of a connected virtual channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns>Return the -99 ~ 0 dbfs</returns>
        int GetChOutputLevel(string vcname);
        /// <summary>
        /// Determines whether exclusive modes for the specified playout or record stream.
        /// </summary>
        /// <param name="is_playback">Playout if set true else recording</param>
        /// <param name="device">Type of the device.</param>
        /// <returns>current exclusive mode</returns>
        bool GetExclusiveMode(bool is_playback, AudioDeviceTarget device);
        /// <summary>
        /// Gets the microphone volume. 0 ~ 10 increased gain bumps.
        /// </summary>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int GetMicVolume(int device);
        /// <summary>
        /// Gets the speaker volume.
        /// </summary>
        /// <param name="device">Type of the device.</param>
        /// <param name="useHardwareVolume">if device is headset</param>
        /// <returns></returns>
        int GetSpeakerVolume(int device, bool useHardwareVolume);

        /// <summary>
        /// Sets the system microphone mute.
        /// </summary>
        /// <param name="mute">if set to <c>true</c> [mute].</param>
        /// <param name="device">Type of the device.</param>
        /// <returns>returns the actual mute state.  req: mute --- res: -1 error; 0 -- unmute; 1 -- muted </returns>
        int SetSystemMicInputMute(bool mute, int device);
        /// <summary>
        /// Determines whether [is any audio connected] [the specified vcname].
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns>
        ///   <c>true</c> if [is any audio connected] [the specified vcname]; otherwise, <c>false</c>.
        /// </returns>
        bool IsAnyAudioConnected(string vcname);
        /// <summary>
        /// Leaves the CDT conference.
        /// </summary>
        /// <param name="base">The base.</param>
        /// <param name="target">The target.</param>
        /// <param name="my_pid">My pid.</param>
        /// <param name="media_server_sid">The media server sid.</param>
        void LeaveCdtConference(string @base, string target, string my_pid, string media_server_sid);

        /// <summary>
        /// Login to media service
        /// </summary>
        /// <param name="authToken">jwt authToken (expires upon login)</param>
        /// <param name="proxyInfo">The proxy information.</param>
        /// <param name="soPrimary">so gateway server host</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="firmName">Name of the firm.</param>
        /// <param name="firmId">The firm identifier.</param>
        /// <param name="isRemote">if set to <c>true</c> [is remote].</param>
        /// <param name="userStatus">The current user status.</param>
        /// <param name="userVersion">cloudhub, cloudline, or mercury</param>
        /// <returns>
        /// GRPC_LOGINCODE_SUCCESS          = 0,       // login success
        /// GRPC_LOGINCODE_ALREADYLOGIN     = 1,       // already login. can't login twice
        /// GRPC_LOGINCODE_PROXYERROR       = 2,       // proxy info is wrong
        /// GRPC_LOGINCODE_CONNECTFAILED    = 3,       // can't connect to media server
        /// GRPC_LOGINCODE_USERNOTMATCH     = 4,       // user name is not match with so
        /// GRPC_LOGINCODE_DEVICETOOMANY    = 5,       // concurrent device login too many time
        /// GRPC_LOGINCODE_PERMISSIONERR    = 6        // user permission error
        /// </returns>
        int Login(string authToken, ProxyInfo proxyInfo, string soPrimary, string lastName, string firstName, int userId,
            string sessionId, string firmName, int firmId, bool isRemote,
            string userStatus, string userVersion);

        /// <summary>
        /// Moves the virtual channel to handset.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        string MoveToHandset(string vcname, int device);
        /// <summary>
        /// Muting the conference peer. Not fully implemented.
        /// </summary>
        /// <param name="mute">if set to <c>true</c> [mute].</param>
        /// <param name="target">The target.</param>
        /// <param name="my_pid">My pid.</param>
        /// <param name="rmt_pid">The remote pid.</param>
        /// <param name="media_server_sid">The media server sid.</param>
        void MuteConferencePeer(bool mute, string target, string my_pid, string rmt_pid, string media_server_sid);

        /// <summary>
        /// Plays the audio history controller.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="timeSec">The time sec.</param>
        /// <param name="volume">The volume.</param>
        /// <returns></returns>
        sbyte[] PlayAudioHistory(PlayAudioHistoryFunc function, int timeSec, float volume);
        /// <summary>
        /// Uses the file as microphone. New integration of KeyPressed or CloudHub Key.PTT_GLOBAL("PTT_GLOBAL").
        /// </summary>
        /// <param name="start">if set to <c>true</c> [start].</param>
        /// <param name="device">Type of the device.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="mixWithMicrophone">Audio clip will not play(silence) when start=false if false</param>
        /// <param name="volume">The volume.</param>
        /// <returns></returns>
        int PlayFileAsMicrophone(bool start, int device, string filename, bool loop, bool mixWithMicrophone, float volume);

        /// <summary>
        /// Plays a frequency to a specific device.
        /// </summary>
        /// <param name="freq">Frequency.</param>
        /// <param name="levelq15">Level dBfs.</param>
        /// <param name="duration">Duration second.</param>
        /// <param name="direction">1:Rx, 2:Tx, 3:Both.</param>
        /// <param name="device">Device enum.</param>
        /// <returns></returns>
        int PlayTone(int freq, int levelq15, int duration, int direction, int device);

        /// <summary>
        /// Plays the dtmf tone.
        /// </summary>
        /// <param name="digit">The digit.</param>
        /// <param name="freq">The freq.</param>
        /// <param name="levelq15">The levelq15.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        int PlayDtmfTone(int digit, int freq, int levelq15, int duration, int direction, int device);

        /// <summary>
        /// Plays the wizard audio clip.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int PlayWizardAudioClip(bool enable, int device);

       

        /// <summary>
        /// Pushs to signal to PTT a connected virtual channel
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        int PushToSignal(string vcname, bool enable);

        /// <summary>
        /// Reads the call statistics.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="reportType">Type of the report.</param>
        /// <param name="printFlag">if set to <c>true</c> [print flag].</param>
        /// <returns></returns>
        string ReadCallStatistics(string vcname, ReportType reportType, bool printFlag);

        /// <summary>
        /// Sends to peer.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="rmt_peer_id">The remote peer identifier.</param>
        /// <param name="rmt_socketid">The remote socketid.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        int SendToPeer(string vcname, string rmt_peer_id, string rmt_socketid, string data);
        /// <summary>
        /// Sets the audio device options.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="params">The parameters.</param>
        /// <returns></returns>
        int SetAudioDeviceOptions(AudioDeviceTarget device, string[] @params);

        /// <summary>
        /// Sets the bitrate control mode for channel or global for selected bitrate.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="bitrate">The bitrate.</param>
        /// <returns>
        /// RESULT_SUCCESS: Successfully set bitrate control mode.
        ///  RESULT_ERROR_INVALID_COMMAND: Command is out of allowed limits. PCMU codec does not allow fixed bitrate control.
        ///  RESULT_ERROR_CHANNEL_NOT_CONNECTED: Virtual channel is missing, or is not connected.
        /// </returns>
        int SetBitrateControl(string vcname, C9BitrateCtrlMode mode, int bitrate);
        /// <summary>
        /// Sets the virtual channel output volume, LHS and RHS.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="volume">The volume.</param>
        /// <returns></returns>
        int SetChannelOutputVolume(string vcname, int volume);
        /// <summary>
        /// Sets the virtual channel volume ignoring PTT tracking overlays and monitor.
        /// This call will override PTT pulse tracking until reset by regular SetChannelOutputVolume call.
        /// </summary>
        /// <param name="vcname">The virtual channel name.</param>
        /// <param name="volume">The volume. [-99 to 0].</param>
        /// <returns></returns>
        int DirectSetChannelOutputVolume(string vcname, int volume);

        /// <param name="vcname">The vcname.</param>
        /// <param name="mute">true: mute virtual channel;</param>
        void SetChannelMicMute(string vcname, bool mute);

        /// <param name="vcname">The vcname.</param>
        /// <param name="dialDigits">dailDigits</param>
        void SendDigits(string vcname, string dialDigits);

        /// <summary>
        /// Enables microphone filter if these enabled flag [is dependence].
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="filterType">Type of the filter.</param>
        /// <param name="fc">The fc.</param>
        /// <param name="gain">The gain.</param>
        /// <param name="q">The q.</param>
        /// <param name="device">The device.</param>
        void SetCheckDistortion(bool enable, C9FilterType filterType, double fc, double gain, double q, int device);

        /// <summary>
        /// Sets the extra microphone gain.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        int SetExtraMicGain(bool enable, float value, int device);


        /// <param name="vcname">The vcname.</param>
        /// <param name="control">The CLI command</param>
        /// <returns>
        /// 0 success.
        /// 1 Channel isn’t available
        /// -1 Command black boxed only cout with no result.
        /// </returns>
        int setIceDebug(string vcname, string control);

        /// <summary>
        /// SetJitterCapacity.
        /// </summary>
        /// <param name="capacity">The capacity. Set this value to the new jitter capacity level immediately 
        /// and to all new channels. Jitter capacity levels are 1-Min, 2-Low, 3-Medium, 4-Default, 5-High.</param>
        /// <returns>none</returns>
        int SetJitterCapacity(int capacity);

        /// <summary>
        /// Sets the microphone volume. 0 ~ 10 increased gain bumps.
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="device">Type of the device.</param>
        /// <returns></returns>
        int SetMicVolume(int volume, int device);

        /// <param name="vcname">The vcname.</param>
        /// <param name="rmt_peer_id">The remote peer identifier.</param>
        /// <param name="delay_ms">The delay ms.</param>
        /// <returns></returns>
        int SetMinimumPlayoutDelay(string vcname, string rmt_peer_id, int delay_ms);
        /// <summary>
        /// Sets the network ignore prefixs.
        /// </summary>
        /// <param name="prefixs">The prefixs.</param>
        /// <returns></returns>
        int SetNetworkIgnorePrefixs(string[] prefixs);
        
        /// <summary>
        /// Sets the output eq filter gain.
        /// </summary>
        /// <param name="eqPresent">EQ option</param>
        /// <param name="device">Type of the device.</param>
        void SetOutputEqFilterGain(int eqPresent, AudioDeviceTarget device);

        /// <summary>
        /// Sets the output volume pan.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        int SetOutputVolumePan(string vcname, float left, float right);

        /// <param name="flag">The flag.</param>
        /// <returns></returns>
        int SetPreConfigurationFlag(ulong flag);
        
        /// <summary>
        /// Privacies the on.
        /// Notice: privacy setting is now directly controlled in DORBEDEX button(icm state or processFx), and Agency(CloudHub).
        /// But privacy can still be set by external client, but DORBEDEX CHUB will ignore the setting.
        /// These APIs still available for latest media client, but will not be updated.
        /// SetPrivacy(string=vname, bool=enable) will set the target channel/icm's privacy at the code level.
        /// 
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        int SetPrivacy(string vcname, bool enable);
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="interval">in seconds</param>
        /// <returns></returns>
        int SetRecordingRotation(bool enable, int interval);

        /// <summary>
        /// Sets the speaker volume.
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="device">Type of the device.</param>
        /// <param name="useHardwareVolume">if device is headset </param>
        /// <returns></returns>
        int SetSpeakerVolume(int volume, int device, bool useHardwareVolume);
        /// <summary>
        /// Sets the loudness filter.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="filterType">Type of the filter.</param>
        /// <param name="txType">Type of the tx.</param>
        /// <param name="fc">The fc.</param>
        /// <param name="gain">The gain.</param>
        /// <param name="q">The q.</param>
        void SetLoudnessFilter(bool enable, C9FilterType filterType, TransmitFilterType txType, double fc, double gain, double q);

        /// <param name="minPort">The minimum port.</param>
        /// <param name="maxPort">The maximum port.</param>
        /// <returns></returns>
        int SetUdpPortRange(int minPort, int maxPort);

        /// <summary>
        /// Sets the UI call identifier.
        /// This api is only call from web test client for testing manual dial feature.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="ucid">The ucid.</param>
        /// <param name="ts">The ts.</param>
        /// <returns></returns>
        int SetUiCallId(string vcname, string ucid, string ts);

        /// <summary>
        /// Sets the websocket Heart Beat Sec
        /// </summary>
        /// <param name="timeSec">The time in Seconds.</param>
        /// <returns></returns>
        int SetWebsocketHeartbeatSec(int timeSec);

        /// <summary>
        /// Starts the audio engine.
        /// </summary>
        /// <param name="redirect_audio_device">Redirects the audio device from kDefaultAudioDevice to the system default audio device, if not exclusively on secondary usb device.</param>
        /// <param name="enableTls13">Enable Tls 1.3</param>
        /// <returns></returns>
        int StartAudioEngine(bool redirect_audio_device, bool enableTls13);

        /// <summary>
        /// Starts the beep tone service.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="frequency">The frequency. 0: exit </param>
        /// <param name="level_dbm">The level DBM.</param>
        /// <param name="interval">The interval.</param>
        /// <param name="server_time_ms">The server time ms.</param>
        /// <param name="audioDevice">The audio device.</param>
        /// <param name="record_only">if set to <c>true</c> [record only].</param>
        /// <returns></returns>
        int StartBeepToneService(int duration, int frequency, int level_dbm, int interval, long server_time_ms,
            AudioDeviceTarget audioDevice, bool record_only);
        /// <summary>
        /// Starts the CDT conference.
        /// </summary>
        /// <param name="base">The base.</param>
        /// <param name="target">The target.</param>
        /// <param name="my_pid">My pid.</param>
        /// <param name="media_server_sid">The media server sid.</param>
        void StartCdtConference(string @base, string target, string my_pid, string media_server_sid);


        /// <summary>
        /// Starts the channel tone service.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="level_dbm">The level DBM.</param>
        /// <param name="interval">The interval.</param>
        /// <param name="server_time_ms">The server time ms.</param>
        /// <returns></returns>
        int StartChToneService(string vcname, string filename, int level_dbm, int interval, long server_time_ms);

        /// <summary>
        /// Starts the loopback test.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="stunUrl">The stun URL.</param>
        /// <param name="stununame">The stununame.</param>
        /// <param name="password">The password.</param>
        /// <param name="duration_ms">The duration ms.</param>
        /// <returns></returns>
        int StartLoopbackTest(C9LoopbackTestType type, string stunUrl, string stununame, string password, int duration_ms);
        /// <summary>
        /// Replaces the global STUN/TURN server set; probingIntervalSec is in seconds, as the name
        /// gives it.
        /// </summary>
        int SetGlobalStunServers(IEnumerable<C9StunServer> servers, int probingIntervalSec);

        /// <summary>
        /// Add intercept audio to speaker
        /// File must have one-player-support WAV encode type.
        /// </summary>
        /// <param name="device">Set -1 for overlay only.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume.</param>
        /// <param name="callback">if set to <c>true</c> [callback].</param>
        /// <returns>Handler mark.</returns>
        int PlayFileLocally(int device, string filename, bool loop, float volume, bool callback);

        /// <summary>
        /// Stops the beep tone service.
        /// </summary>
        /// <param name="audioDevice">The audio device.</param>
        /// <returns></returns>
        int StopBeepToneService(AudioDeviceTarget audioDevice);

        /// <summary>
        /// Stops the ch tone service.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns></returns>
        int StopChToneService(string vcname);
        /// <summary>
        /// Stops the conference.
        /// </summary>
        /// <param name="base">The base.</param>
        /// <param name="my_pid">My pid.</param>
        /// <param name="media_server_sid">The media server sid.</param>
        void StopConference(string @base, string my_pid, string media_server_sid);

        /// <summary>
        /// Kills the intercepted audio playback. Need to same device for start playback file.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="handler">The handler.</param>
        /// <returns></returns>
        int StopPlayFileLocally(int device, int handler);

        /// <param name="device">The device.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume.</param>
        /// <param name="callback">if set to <c>true</c> [callback].</param>
        /// <returns></returns>
        int PlayFileLocallyEx(int device, string filename, bool loop, float volume, bool callback);
        /// <summary>
        /// Kills the intercepted audio playback. Need to same device for start playback file.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <returns></returns>
        int StopPlayFileLocallyEx(int handler);

        /// <summary>
        /// Subscribes to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="groupID">The group identifier.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="globalMute">if set to <c>true</c> [global mute].</param>
        /// <param name="privacyEnabled">if set to <c>true</c> [privacy enabled].</param>
        /// <param name="historyEnabled">if set to <c>true</c> [history enabled].</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <returns></returns>
        int SubscribeToChannel(string vcname, int groupID, int volume, C9GlobalMuteType globalMute, bool privacyEnabled,
            bool historyEnabled, bool enableRecording);

        /// <summary>
        /// Subscribes to channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="groupID">The group identifier.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="globalMute">if set to <c>true</c> [global mute].</param>
        /// <param name="privacyEnabled">if set to <c>true</c> [privacy enabled].</param>
        /// <param name="historyEnabled">if set to <c>true</c> [history enabled].</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <param name="isHootTalker">if set to <c>true</c> [is hoot talker].</param>
        /// <returns></returns>
        int SubscribeToChannel(string vcname, int groupID, int volume, C9GlobalMuteType globalMute, bool privacyEnabled,
            bool historyEnabled, bool enableRecording, bool isHootTalker);

        /// <summary>
        /// Subscribes to multiple channels.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="type">The type.</param>
        /// <param name="globalMute">if set to <c>true</c> [global mute].</param>
        /// <param name="channelActive">if set to <c>true</c> [channel active].</param>
        /// <param name="micOn">if set to <c>true</c> [mic on].</param>
        /// <param name="device">Type of the device.</param>
        /// <param name="enableRecording">if set to <c>true</c> [enable recording].</param>
        /// <returns></returns>
        int SubscribeToMultipleChannels(IList<SubscribeItem> items, C9ButtonType type,
            C9GlobalMuteType globalMute, bool channelActive, bool micOn, int device, bool enableRecording);

        /// <summary>
        /// Unsets the shared object.
        /// </summary>
        /// <param name="vcname">The vcname.</param> 
        /// <returns></returns>
        int UnSetSharedObject(string vcname);

        /// <summary>
        /// Unsubscribes from channel.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <returns></returns>
        int UnSubscribeFromChannel(string vcname);
        
        
        /// <summary>
        /// Send NTP time.
        /// </summary>
        /// <param name="server_time_ms">The server time ms.</param>
        void UpdateNTPTime(long server_time_ms);
        /// <summary>
        /// Updates the socketid of SFU server with connected channel. 
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="socketId">SFU server media web socket id.</param>
        /// <returns>
        ///   <c>0</c> if [successed or throws exception]
        /// </returns>
        int UpdateSfuSocketId(string vcname, string socketId);

        /// <summary>
        /// Updates the SFU list and cancel the state if the list is changed.
        /// </summary>
        /// <param name="sfuArray">The SFU array. empty array being automatic SFU, single item array being manual SFU assignment</param>
        /// <returns>
        ///   <c>0</c> if [Successed or throws Exception]
        /// </returns>
        int UpdateSfuVcSet(string[] sfuArray);

        /// <summary>
        /// This is loopback monitoring
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        int SetLocalMonitor(bool enable, int device);

        /// <summary>
        /// Sets the enable nack.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        int SetEnableNack(string vcname, bool enable);
        /// <summary>
        /// Sets the talkers for hoot.
        /// </summary>
        /// <param name="vcname">The vcname.</param>
        /// <param name="talkers">The talkers.</param>
        void SetTalkersForHoot(string vcname, Dictionary<int, string> talkers);

        /// <summary>
        /// Starts the reporting device level audio frames.
        /// This is an GrpcReporterDeviceLevel event that sent from core to grpc host
        /// </summary>
        /// <param name="start">if set to <c>true</c> [start].</param>
        /// <param name="device">The device.</param>
        void StartStopReportDeviceLevel(bool start, AudioDeviceTarget device);
        /// <summary>
        /// Starts and the stop reporting audio level.
        /// </summary>
        /// <param name="start">if set to <c>true</c> [start].</param>
        /// <param name="device">The device.</param>
        void StartStopReportAudioLevel(bool start, AudioDeviceTarget device);
        /// <summary>
        /// Report audio frame level via callback.Please read the webrtc event and grpc proto settings.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        void MediaReportAck(ulong timestamp);

        /// <summary>
        /// Set audio device output to WASAPI mode for VDI
        /// </summary>
        /// <param name="OutputDeviceWasapiValue">(0 OR 1)</param>
        void SetOutputDeviceWasapiForVDI(int OutputDeviceWasapiValue);

        /// <summary>
        /// Initializes the specified log level.
        /// </summary>
        /// <param name="logLevel">The log level.</param>
        /// <param name="dir">The dir.</param>
        /// <param name="enableMaster">if set to <c>true</c> [enable master].</param>
        void Initialize(int logLevel, string dir, bool enableMaster);

        /// <summary>
        /// Initializes FOR VDI MODE, USE THIS METHOD ONLY For VDI mode, SECURE COMMUNICATIONS ONLY!!!
        /// </summary>
        /// <param name="authToken">The auth token.</param>
        /// <param name="tokenSource">The token source.</param>
        /// <param name="withProxy">if set to <c>true</c> [with proxy].</param>
        /// <returns></returns>
        Task<bool> Initialize(string authToken, System.Threading.CancellationTokenSource tokenSource, bool withProxy);

        /// <summary>
        /// Updates the authentication token.
        /// </summary>
        /// <param name="token">The token.</param>
        void UpdateAuthToken(string token);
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
        /// Determines whether [is citrix authenticated].
        /// </summary>
        /// <returns></returns>
        bool IsCitrixAuthenticated();

        /// <summary>
        /// return true if RPC is connected
        /// </summary>
        /// <returns></returns>
        bool IsRpcConnected();

        /// <summary>
        /// Asynchronous; callers should await the returned task before reading the fetched log
        /// files.
        /// </summary>
        Task FetchThinClientLogFiles();

        /// <summary>
        /// Enables/disables the RPC recovery logic.
        /// used with VDI mode 2-WFH only. When enabled, media core will:
        /// * ignore all commands required to be proxied to device manager if RPC is disconnected.
        /// when disabled, media core will:
        /// * terminate all media calls.
        /// * reset all subscriptions.
        /// * Must be called by CloudHub only. MC automatically terminate all media ops when the RPC is lost, 
        ///    and also automatically resubscribes to all channels when the RPC is connected again.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        void SetEnableRpcRecovery(bool enable);
        /// <summary>
        /// Returns a string result from the rotation; the type selects which recording button's
        /// file is rotated.
        /// </summary>
        string RotateRecording(C9RecButtonType type, int device);
        /// <summary>
        /// Rotates only the recording file of the channel named by c9RefNum on the given device.
        /// </summary>
        string RotateRecordingChannelized(string c9RefNum, int device);
        /// <summary>
        /// Turns extra RPC logging on or off; it changes only logging and no media behavior.
        /// </summary>
        void EnableAdditionalRpcLogging(bool enable);
        /// <summary>
        /// Pass true for the default input device and false for the default output device.
        /// </summary>
        string GetDefaultAudioDevice(bool input);
        /// <summary>
        /// Raised with data read from a headset HID device after StartHidDeviceRead has been called
        /// for it.
        /// </summary>
        event HidDeviceDataEvent OnHidDeviceData;

        // Headset Hid device
        int OpenHidDevice(int pid, int vid);
        /// <summary>
        /// Takes the device number returned by OpenHidDevice.
        /// </summary>
        void CloseHidDevice(int device);
        /// <summary>
        /// Data read afterwards arrives through OnHidDeviceData.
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
        /// Set enable to keep alive for headset device.
        /// </summary>
        /// <param name="device">The mobile device number.</param>
        /// <param name="intervalSec">The time interval in seconds to trigger a write to mobile device.</param>
        /// <returns></returns>
        bool StartHidKeepAlive(int device, int intervalSec);

        /// <summary>
        /// Sets disable to keep alive for headset device.
        /// </summary>
        /// <param name="device">The mobile device number.</param>
        /// <returns></returns>
        bool StopHidKeepAlive(int device);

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
        /// Push hexfile to cpu
        /// </summary>
        /// <param name="fileLocation">Hex file location and path</param>
        /// <returns></returns>
        Task<bool> PushCpuHexFile(string fileLocation);

        /// <summary>
        /// Push hexfile to Lcd
        /// </summary>
        /// <param name="fileLocation">Hex file location and path</param>
        /// <returns></returns>
        Task<bool> PushLcdHexFile(string fileLocation);

        /// <summary>
        /// The sample rate applies to audio recording only, not to playout.
        /// </summary>
        void SetAudioRecordingSampleRate(int sampleRate);
        /// <summary>
        /// Switches recording on or off for the single channel named by c9ref.
        /// </summary>
        void EnableRecordingForChannel(string c9ref, bool enable);
        /// <summary>
        /// The responseRef is passed with the request so that the later users-status reply can be
        /// matched to it.
        /// </summary>
        int GetUsersStatus(string responseRef, string[] userIds);

        /// <summary>
        /// Returns an int status code from the media service.
        /// </summary>
        int SetUserStatus(string status);
        /// <summary>
        /// Selects the audio device used by default for firm lines.
        /// </summary>
        int SetFirmLineDefaultAudioDevice(int device);

        /// <summary>
        /// Keys are channel names and values are volumes; all pairs are applied in one call.
        /// </summary>
        int SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap);

        /// <summary>
        /// Units follow the parameter names: size limit in KB, rotation time in hours, retention
        /// time in days.
        /// </summary>
        void StartClientLogRotation(int fileSizeLimitKb, int rotationTimeHr, int storeTimeDay);

        /// <summary>
        /// Keys are user names and values are ints, the same pairing that AddLocalUserName uses
        /// with its attenuation.
        /// </summary>
        void UpdateLocalUsers(Dictionary<string, int> users);
        /// <summary>
        /// Passes a redirect event and its message on to the media core for handling.
        /// </summary>
        void ProcessAudioDeviceRedirectEvent(AudioDeviceRedirectEvent evt, string msg);
        /// <summary>
        /// Returns false when the policy could not be applied to the device.
        /// </summary>
        bool SetAudioDevicePolicy(int device, AudioDevicePolicy policy);
    }
}
