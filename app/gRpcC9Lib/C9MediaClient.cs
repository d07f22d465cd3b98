/*
 * Wraps an IC9RpcClient so that callers drive a media engine through one object. Init registers
 * this object as the listener and starts the client, and Start awaits the RPC connection. Only
 * when that connection succeeds does Start refresh the client's cancellation token and launch four
 * long-running streaming services without waiting for them; Stop ends them. Query, device, HID and
 * recording methods forward their arguments and return the RPC client's result. The command
 * methods build an args object, serialize it to indented JSON and pass it with an API code to
 * CallMediaApi. Inbound media events and HID data come back through OnMediaCallback and
 * OnHidDeviceData and are re-raised as this class's two events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using C9MediaAPI;
using static C9MediaAPI.C9MediaAPI;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Concurrency;
using Newtonsoft.Json;

namespace gRpcC9Lib
{
    /// <summary>
    /// Client-side facade over IC9RpcClient. Query and device calls return the RPC client's result
    /// directly, while the media-command methods below serialize a typed argument object to JSON
    /// and hand it to CallMediaApi with a matching API code, returning nothing to the caller.
    /// </summary>
    public class C9MediaClient : C9RpcClientListener
    {
        /// <summary>
        /// Raised from OnMediaCallback. Subscribers run synchronously on whichever thread called
        /// OnMediaCallback, so that call does not return to the RPC client until every handler has
        /// finished.
        /// </summary>
        public event MediaEventHandler EventHandler;
        /// <summary>
        /// Raised from OnHidDeviceData. A multicast delegate hands the same byte array instance to
        /// each subscriber in turn, so if one subscriber modifies the array, later subscribers see
        /// the changed bytes.
        /// </summary>
        public event HidDeviceDataHandler HidDeviceDataHandler;

        /// <summary>
        /// Assigned only in the constructor and never replaced. Init, Start, Stop and every
        /// forwarding and command method therefore address the same RPC client instance for the
        /// lifetime of this object.
        /// </summary>
        readonly IC9RpcClient _welvoBexClient;
        /// <summary>
        /// Used only by Start, to launch the four streaming services without blocking the awaiting
        /// caller.
        /// </summary>
        private readonly ITaskFactory _taskFactory;

        /// <summary>
        /// Neither argument is null-checked. Init and Start dereference _welvoBexClient directly and
        /// Start dereferences _taskFactory, so both must be supplied.
        /// </summary>
        public C9MediaClient(IC9RpcClient client, ITaskFactory taskFactory)
        {
            _welvoBexClient = client;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Register this object as the listener before StartClient, so that callbacks raised while
        /// the client starts are delivered to OnMediaCallback and OnHidDeviceData instead of being
        /// lost.
        /// </summary>
        public void Init(string ip, string port)
        {            
            _welvoBexClient.SetListener(this);
            // ip and port both arrive as strings and are handed over exactly as given. Nothing
            // here parses them, validates them or checks whether a client was already started.
            _welvoBexClient.StartClient(ip, port);
        }

        /// <summary>
        /// Called by the RPC client for each media event. The name and content are passed through
        /// unchanged, and if no subscriber is attached the event is silently dropped.
        /// </summary>
        public void OnMediaCallback(string name, string content)
        {
            // The null-conditional invoke reads the delegate once, so a subscriber detaching on
            // another thread cannot cause a null reference between the check and the call.
            EventHandler?.Invoke(name, content);
        }

        /// <summary>
        /// authToken, tokenSource and withProxy are passed to StartRpcClient unchanged. The bool
        /// that StartRpcClient produces decides whether any service is launched and is also the
        /// value returned.
        /// </summary>
        public async Task<bool> Start(string authToken, CancellationTokenSource tokenSource, bool withProxy)
        {
            // When the connection fails, no service is started and false is returned. A caller may
            // call Start again without first calling Stop.
            var rpcConnect = await _welvoBexClient.StartRpcClient(authToken, tokenSource, withProxy);
            // If StartRpcClient throws instead of returning false, the await rethrows the
            // exception here. Start then ends before any token refresh or service launch, and
            // nothing is returned.
            if (rpcConnect)
            {
                // This runs only after StartRpcClient reported success, so the streaming services
                // below start with a fresh token rather than one left over from a previous run.
                // Keep it ahead of the StartNew calls.
                _welvoBexClient.RefreshCancellationToken();

                //Do not wait till the streaming functions return because it never does.
                //Fire each streaming function in its own thread.
                _taskFactory.StartNew(async () => await _welvoBexClient.StartMediaService(false));
                // Each service is launched without awaiting the one before it. No service can
                // therefore rely on an earlier one having finished its own startup, even though
                // the launch calls appear in a fixed order.
                _taskFactory.StartNew(async () => await _welvoBexClient.StartLoggingService());
                _taskFactory.StartNew(async () => await _welvoBexClient.StartHidService());
                // None of the four values returned by StartNew is stored. Start therefore neither
                // waits on these services nor inspects how they end.
                _taskFactory.StartNew(async () => await _welvoBexClient.StartRecordingService());
            }
            // The caller receives only the connection result. Whether the four services started
            // successfully is not part of this value.
            return rpcConnect;
        }

        /// <summary>
        /// Stop only calls StopAllServices. It does not touch the CancellationTokenSource given to
        /// Start, and it does not reset the listener that Init registered.
        /// </summary>
        public void Stop()
        {
            // Passes true for both of StopAllServices' flags. This is the counterpart to Start and
            // Init.
            _welvoBexClient.StopAllServices(true, true);           
        }

        public void UpdateAuthToken(string authToken)
        {
            // Passes only the new token. The streaming services launched earlier by Start are not
            // restarted here, and the RPC connection is not re-established.
            _welvoBexClient.UpdateAuthToken(authToken);
        }

        public int StartAudioEngine(int audioDriver, bool enableTls13)
        {
            // The int produced by the RPC client is returned unchanged. This class attaches no
            // meaning to it and does not check it.
            return _welvoBexClient.StartAudioEngine(audioDriver,  enableTls13);
        }

        public string[] GetAudioDeviceNames(bool input)
        {
            // The array is returned exactly as the RPC client produced it, with no copy and no
            // filtering. The same input flag selects the device direction in GetAudioDevices and
            // GetDefaultAudioDevice.
            return _welvoBexClient.GetAudioDeviceNames(input);
        }

        public WindowsAudioDevice[] GetAudioDevices(bool input)
        {
            // Takes the same input flag as GetAudioDeviceNames but returns WindowsAudioDevice
            // objects instead of bare names. Use it when a caller needs more than the display
            // name.
            return _welvoBexClient.GetAudioDevices(input);
        }
        public bool IsAnyAudioConnected(string name)
        {
            // The name is forwarded as given. The bool answer comes straight from the RPC client.
            return _welvoBexClient.IsAnyAudioConnected(name);
        }

        /// <summary>
        /// Play the audio history.
        /// </summary>
        public sbyte[] PlayAudioHistory(int func, int timeSec, float volume)
        {
            // func, timeSec and volume are forwarded unchanged, and the sbyte array comes back
            // exactly as the RPC client returned it.
            return _welvoBexClient.PlayAudioHistory(func, timeSec, volume);
        }

        /// <summary>
        /// Read call statistics by vcname.
        /// </summary>
        public string ReadCallStatistics(string vcname)
        {
            // This overload is a direct RPC call that returns the statistics text synchronously.
            return _welvoBexClient.ReadCallStatistics(vcname);
        }

        public int GetMicVolume(int device)
        {
            // Reading the level is a direct RPC call, but the matching setter, SetMicVolume,
            // travels as a JSON command through CallMediaApi and returns nothing.
            return _welvoBexClient.GetMicVolume(device);
        }

        public int GetSpeakerVolume(int device, bool useHardwareVolume)
        {
            // useHardwareVolume corresponds to the UseHardwareVolume field that SetSpeakerVolume
            // sends. As with the microphone, the getter is direct and the setter goes through
            // CallMediaApi.
            return _welvoBexClient.GetSpeakerVolume(device, useHardwareVolume);
        }

        /// <summary>
        /// Despite its name, this method reports whatever Authenticated() returns on the RPC
        /// client.
        /// </summary>
        public bool IsCitrixAuthenticated()
        {
            return _welvoBexClient.Authenticated();
        }

        public bool IsRpcConnected()
        {
            // This reads the RPC client's current state each time it is called. It can differ from
            // the bool that Start returned, which reflects only the connect attempt made at that
            // moment.
            return _welvoBexClient.IsRpcConnected();
        }

        public Task FetchThinClientLogFiles()
        {
            // The Task is returned without being awaited here. Callers must await it to learn when
            // fetching finishes or whether it failed.
            return _welvoBexClient.FetchThinClientLogFiles();
        }

        public void SetEnableRpcRecovery(bool enable)
        {
            // The flag is forwarded as is. This class keeps no copy of the setting.
            _welvoBexClient.SetEnableRpcRecovery(enable);
        }

        /// <summary>
        /// The int returned here is the handler that must later be passed to StopPlayFileLocally
        /// together with the same device.
        /// </summary>
        public int StartPlayFileLocally(int device, string filename, int loop, float volume, bool callback)
        {
            return _welvoBexClient.StartPlayFileLocally(device, filename, loop, volume, callback);
        }

        public int StopPlayFileLocally(int device, int handler)
        {
            // The int result is returned as is. This class does not track which handlers are still
            // playing, so repeated or stale handlers are passed through to the RPC client.
            return _welvoBexClient.StopPlayFileLocally(device, handler);
        }

        /// <summary>
        /// Unlike the non-Ex pair, the handler returned here is stopped through
        /// StopPlayFileLocallyEx using the handler alone, with no device.
        /// </summary>
        public int StartPlayFileLocallyEx(int device, string filename, int loop, float volume, bool callback)
        {
            return _welvoBexClient.StartPlayFileLocallyEx(device, filename, loop, volume, callback);
        }

        public int StopPlayFileLocallyEx(int handler)
        {
            // Only the handler is sent. Stopping the same handler again is forwarded to the RPC
            // client each time, because nothing here records which handlers are still active.
            return _welvoBexClient.StopPlayFileLocallyEx(handler);
        }

        public void EnableAdditionalLogging(bool enable)
        {
            // The flag is forwarded unchanged, and this class keeps no copy of it.
            _welvoBexClient.EnableAdditionalLogging(enable);
        }

        public string GetDefaultAudioDevice(bool input)
        {
            // The result is a string, whereas the playback, volume and HID methods identify
            // devices by int.
            return _welvoBexClient.GetDefaultAudioDevice(input);
        }
        #region HID   

        /// <summary>
        /// Note the argument order: pid comes before vid. The returned int is the device handle
        /// that CloseHidDevice, WriteToHidDevice, StartHidKeepAlive and StopHidKeepAlive expect.
        /// </summary>
        public int OpenHidDevice(int pid, int vid)
        {
            return _welvoBexClient.OpenHidDevice(pid, vid);
        }

        public void CloseHidDevice(int device)
        {
            // The method returns nothing, so there is no result to check after closing. The handle
            // should be the one OpenHidDevice returned.
            _welvoBexClient.CloseHidDevice(device);
        }

        public void WriteToHidDevice(int device, byte[] data)
        {
            // The array is passed as given, with no length or null check on this side.
            _welvoBexClient.WriteToHidDevice(device, data);
        }

        /// <summary>
        /// Hid Device Data Callback
        /// </summary>
        public void OnHidDeviceData(int device, byte[] data)
        {
            // When nobody has subscribed, the data is dropped. The delegate is read once, as in
            // OnMediaCallback, so a concurrent unsubscribe cannot turn this into a null call.
            HidDeviceDataHandler?.Invoke(device, data);
        }


        /// <summary>
        /// A single bool selects the action sent to the RPC client, so the same method serves both
        /// starting and stopping.
        /// </summary>
        public bool StartStopHidDeviceEvent(bool start)
        {
            // This is the only call that guards against a null _welvoBexClient. When the client is
            // null it returns false instead of throwing.
            return _welvoBexClient?.StartStopHidDeviceEvent(start) ?? false;
        }

        /// <summary>
        /// intervalSec is given in seconds. The bool result comes from the RPC client.
        /// </summary>
        public bool StartHidKeepAlive(int device, int intervalSec)
        {
            return _welvoBexClient.StartHidKeepAlive(device, intervalSec);
        }

        public bool StopHidKeepAlive(int device)
        {
            // Only the device handle is needed. The interval given to StartHidKeepAlive is not
            // repeated when stopping.
            return _welvoBexClient.StopHidKeepAlive(device);
        }
        #endregion

        #region Recording Settings

        /// <summary>
        /// Get recording configuration.
        /// </summary>
        public int GetRecordingConfig()
        {
            // The configuration comes back as a single int from the RPC client, and this class
            // does not interpret it.
            return _welvoBexClient.GetRecordingConfig();
        }

        /// <summary>
        /// Rotate recording files.
        /// </summary>
        public string RotateRecording(int type, int device)
        {
            // type and device are forwarded unchanged, and the string result is returned exactly
            // as the RPC client produced it.
            return _welvoBexClient.RotateRecording(type, device);
        }

        /// <summary>
        /// Rotate recording files by vcname.
        /// </summary>
        public string RotateRecordingChannelized(string vcname, int device)
        {
            // Works like RotateRecording, but the target is chosen by vcname instead of by type.
            return _welvoBexClient.RotateRecordingChannelized(vcname, device);
        }
        #endregion

        #region DrariRia.Services.C9MediaCall.ICallClient

        /// <summary>
        /// Every method in this region follows the same pattern: build an args object, serialize it
        /// with Json.NET using indented formatting, and send it under the matching C9ApiXxx code.
        /// When adding a call, pair the args type with its own API code, because a mismatched pair
        /// compiles without error.
        /// </summary>
        public void SetEnableNack(string vcName, bool enable)
        {
            // Unless the args type maps names otherwise, Json.NET uses its property names as JSON
            // keys. For example, SetEnableNack("ch1", true) produces an object with keys VcName
            // and Enable, holding "ch1" and true.
            var args = new C9SetEnableNackArgs()
            {
                VcName = vcName,
                Enable = enable,
            };
            // Indented formatting adds whitespace only. The values carried in the payload are the
            // same as with compact output.
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            // The result of CallMediaApi is not used. The caller of this method learns nothing
            // about whether the engine accepted the command.
            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetEnableNack, param);
        }

        public void ConnectToCh(string vcname, bool ptt, bool privacy, int onHold, int device, bool muteMic, bool boxOn)
        {
            // onHold and device become JSON numbers, while ptt, privacy, muteMic and boxOn become
            // JSON true or false.
            var args = new C9ConnectToChArgs()
            {
                Vcname = vcname,
                Ptt = ptt,
                Privacy = privacy,
                OnHold = onHold,
                Device = device,
                MuteMic = muteMic,
                BoxOn = boxOn,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConnectToCh, param);
        }

        public void EnableRecordingForChannel(string vcName, bool enable)
        {
            // This has the same two-field shape as SetEnableNack. Only the args type and the API
            // code tell the two payloads apart.
            var args = new C9EnableRecordingForChannelArgs()
            {
                VcName = vcName,
                Enable = enable,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiEnableRecordingForChannel, param);
        }

        public void Close(string reason)
        {
            // A null reason is written as JSON null under Json.NET's default null handling rather
            // than being left out.
            var args = new C9CloseArgs()
            {
                Reason = reason,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiClose, param);
        }

        public void SendDtmfDigits(string vcName, string digit)
        {
            // digit is sent as a JSON string here, whereas PlayDtmfTone sends its digit as a
            // number.
            var args = new C9SendDtmfDigitsArgs()
            {
                VcName = vcName,
                Digit = digit,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSendDtmfDigits, param);
        }

        public void StartLoopbackTest(int type, string stunUrl, string user, string password, int duration)
        {
            // user and password are placed in the JSON as plain string values, next to the numeric
            // type and duration.
            var args = new C9StartLoopbackTestArgs()
            {
                Type = type,
                StunUrl = stunUrl,
                User = user,
                Password = password,
                Duration = duration,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartLoopbackTest, param);
        }

        /// <summary>
        /// These arguments include the auth token and the proxy password. They travel inside the
        /// JSON string passed to CallMediaApi.
        /// </summary>
        public void Login(string url, string userName, string givenName, string authToken, int uid, string sessionId, string firmName,
            int firmId, bool isRemote, bool useProxy, string proxyAddress, int proxyPort, string proxyUserName, string proxyPassword,
            string userStatus, string userVersion)
        {
            // Sixteen values are copied one to one into the args object. userStatus can also be
            // changed later on its own through SetUserStatus.
            var args = new C9LoginArgs()
            {
                Url = url,
                UserName = userName,
                GivenName = givenName,
                AuthToken = authToken,
                Uid = uid,
                SessionId = sessionId,
                FirmName = firmName,
                FirmId = firmId,
                IsRemote = isRemote,
                UseProxy = useProxy,
                ProxyAddress = proxyAddress,
                ProxyPort = proxyPort,
                ProxyUserName = proxyUserName,
                ProxyPassword = proxyPassword,
                UserStatus = userStatus,
                UserVersion = userVersion,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiLogin, param);
        }

        public void SetExtraMicGain(bool enable, double boost, int device)
        {
            // boost is a double, so fractional values such as 1.5 keep their decimal part in the
            // JSON.
            var args = new C9SetExtraMicGainArgs()
            {
                Enable = enable,
                Boost = boost,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetExtraMicGain, param);
        }

        public void SetJitterCapacity(int capacity)
        {
            // The payload carries a single numeric field.
            var args = new C9SetJitterCapacityArgs()
            {
                Capacity = capacity,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetJitterCapacity, param);
        }

        public void StartChannelToneService(string vcname, string file, int level, int interval, int serverTime)
        {
            // serverTime is an int here, which limits it to at most 2147483647.
            var args = new C9StartChannelToneServiceArgs()
            {
                Vcname = vcname,
                File = file,
                Level = level,
                Interval = interval,
                ServerTime = serverTime,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartChannelToneService, param);
        }

        public void SubscribeToCh(string vcname, string gid, double volume, int globalMute, bool privacy, bool history, bool recording, bool isSfuTalker)
        {
            // volume is a double, while globalMute is sent as an int rather than a bool.
            var args = new C9SubscribeToChArgs()
            {
                Vcname = vcname,
                Gid = gid,
                Volume = volume,
                GlobalMute = globalMute,
                Privacy = privacy,
                History = history,
                Recording = recording,
                IsSfuTalker = isSfuTalker,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSubscribeToCh, param);
        }

        public void UnSubscribeFromCh(string vcname)
        {
            // Only the channel name is sent. The settings given to SubscribeToCh are not repeated
            // when unsubscribing.
            var args = new C9UnSubscribeFromChArgs()
            {
                Vcname = vcname,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUnSubscribeFromCh, param);
        }

        /// <summary>
        /// Json.NET writes each Tuple as an object with fields Item1 to Item5, so the receiving
        /// side identifies values by position, not by name. Reordering the tuple's type parameters
        /// changes what the engine reads.
        /// </summary>
        public void SubscribeToMultipleCh(IList<Tuple<string, string, double, bool, string>> virtualChannels, int globalMute, int type, bool active, bool mic, bool recording, int device)
        {
            // For example, the tuple ("a", "b", 0.5, true, "c") is written as {"Item1": "a",
            // "Item2": "b", "Item3": 0.5, "Item4": true, "Item5": "c"} inside the VirtualChannels
            // array.
            var args = new C9SubscribeToMultipleChArgs()
            {
                VirtualChannels = virtualChannels,
                GlobalMute = globalMute,
                Type = type,
                Active = active,
                Mic = mic,
                Recording = recording,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSubscribeToMultipleCh, param);
        }

        public void SetMinimumPlayoutDelay(string vcName, string pid, int delayMs)
        {
            // pid is a string here. delayMs is passed without a range check.
            var args = new C9SetMinimumPlayoutDelayArgs()
            {
                VcName = vcName,
                Pid = pid,
                DelayMs = delayMs,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetMinimumPlayoutDelay, param);
        }

        public void PlayWizardAudioClip(bool enable, int device)
        {
            // Enable and Device are the only fields in this payload.
            var args = new C9PlayWizardAudioClipArgs()
            {
                Enable = enable,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPlayWizardAudioClip, param);
        }

        /// <summary>
        /// The flags are sent as a ulong. Values above long.MaxValue are still written as plain
        /// JSON numbers.
        /// </summary>
        public void SetPreConfigurationFlag(ulong flags)
        {
            // For example, flags = 9223372036854775808 is written as exactly that number, not
            // wrapped to a negative value, because the property is a ulong.
            var args = new C9SetPreConfigurationFlagArgs()
            {
                Flags = flags,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetPreConfigurationFlag, param);
        }

        public void ConnectToMultipleCh(string[] vcnames, bool ptt, int device)
        {
            // Under Json.NET's defaults, a null vcnames array becomes JSON null and an empty array
            // becomes []. Both are sent to the engine without being checked here.
            var args = new C9ConnectToMultipleChArgs()
            {
                Vcnames = vcnames,
                Ptt = ptt,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConnectToMultipleCh, param);
        }

        public void DisconnectFromCh(string vcname, bool clearHold)
        {
            // clearHold is sent alongside the channel name. This is the counterpart of
            // ConnectToCh, whose OnHold field is an int.
            var args = new C9DisconnectFromChArgs()
            {
                Vcname = vcname,
                ClearHold = clearHold,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiDisconnectFromCh, param);
        }

        public void UnSetSharedObject(string vcname)
        {
            // The payload carries only the channel name.
            var args = new C9UnSetSharedObjectArgs()
            {
                Vcname = vcname,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUnSetSharedObject, param);
        }

        public void SetPrivacy(string vcname, bool printLog)
        {
            // printLog travels inside the payload, so the engine side receives it as part of the
            // command.
            var args = new C9SetPrivacyArgs()
            {
                Vcname = vcname,
                PrintLog = printLog,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetPrivacy, param);
        }

        public void SetGlobalFirmMute(string vcname, bool mute)
        {
            // Although the setting is named global, the payload still names a channel in Vcname.
            var args = new C9SetGlobalFirmMuteArgs()
            {
                Vcname = vcname,
                Mute = mute,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetGlobalFirmMute, param);
        }

        public void SetCheckDistortion(bool enable, int filterType, double fc, double gain, double q, int device)
        {
            // The Q factor is sent under the property Q. SetTrasmitFilter uses QValue instead, so
            // the JSON keys differ between the two filter payloads.
            var args = new C9SetCheckDistortionArgs()
            {
                Enable = enable,
                FilterType = filterType,
                Fc = fc,
                Gain = gain,
                Q = q,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetCheckDistortion, param);
        }

        public void SendToPeer(string vcname, string rmtPid, string rmtSocketId, string data)
        {
            // data is embedded as a JSON string value, so its quotes are escaped. For example,
            // {"a":1} is sent as "{\"a\":1}", and the receiver gets the original text back after
            // parsing.
            var args = new C9SendToPeerArgs()
            {
                Vcname = vcname,
                RmtPid = rmtPid,
                RmtSocketId = rmtSocketId,
                Data = data,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSendToPeer, param);
        }

        public void SetMicVolume(int volume, int device)
        {
            // volume is an int here, while the per-channel volume commands send doubles.
            var args = new C9SetMicVolumeArgs()
            {
                Volume = volume,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetMicVolume, param);
        }

        public void SetUICallID(string vcname, string ucid, string ucTs)
        {
            // ucid and ucTs are both passed as strings without any format check.
            var args = new C9SetUICallIDArgs()
            {
                Vcname = vcname,
                Ucid = ucid,
                UcTs = ucTs,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetUICallID, param);
        }

        public void SetAudioDeviceOptions(int dev, string[] audioParams)
        {
            // The device is sent under the key Dev here, not Device. audioParams is serialized as
            // a JSON array of strings.
            var args = new C9SetAudioDeviceOptionsArgs()
            {
                Dev = dev,
                AudioParams = audioParams,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetAudioDeviceOptions, param);
        }

        public void SetChannelOutputVolume(string vcname, double volume)
        {
            // volume is a double and applies to the single channel named in vcname.
            var args = new C9SetChannelOutputVolumeArgs()
            {
                Vcname = vcname,
                Volume = volume,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetChannelOutputVolume, param);
        }

        /// <summary>
        /// The dictionary keys become JSON property names. Because the keys are unique, each
        /// channel appears at most once.
        /// </summary>
        public void SetMultipleChannelOutputVolume(Dictionary<string, float> channelVolumeMap)
        {
            // For example, the map {"ch1": 0.5} is written as "ChannelVolumeMap": {"ch1": 0.5}.
            // The float values are sent as JSON numbers.
            var args = new C9SetMultipleChannelOutputVolumeArgs()
            {
                ChannelVolumeMap = channelVolumeMap,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetMultipleChannelOutputVolume, param);
        }

        public void SetBitrateControl(string vcName, int mode, int bitrate)
        {
            // mode and bitrate are both plain ints and are not checked against each other.
            var args = new C9SetBitrateControlArgs()
            {
                VcName = vcName,
                Mode = mode,
                Bitrate = bitrate,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetBitrateControl, param);
        }

        public void SetOutputVolumePan(string vcname, double left, double right)
        {
            // left and right are sent as two separate doubles. Nothing here requires them to sum
            // to any value.
            var args = new C9SetOutputVolumePanArgs()
            {
                Vcname = vcname,
                Left = left,
                Right = right,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetOutputVolumePan, param);
        }

        public void SetSpeakerVolume(int volume, int device, bool useHardwareVolume)
        {
            // The same useHardwareVolume flag appears in GetSpeakerVolume, which reads the level
            // directly rather than through CallMediaApi.
            var args = new C9SetSpeakerVolumeArgs()
            {
                Volume = volume,
                Device = device,
                UseHardwareVolume = useHardwareVolume,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetSpeakerVolume, param);
        }

        public void AddStunServer(string url, string uname, string password)
        {
            // This has the same three-field shape as AddSecureStunServer. Only the args type and
            // the API code distinguish the two, so swapping the code would still compile.
            var args = new C9AddStunServerArgs()
            {
                Url = url,
                Uname = uname,
                Password = password,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiAddStunServer, param);
        }

        public void AddSecureStunServer(string url, string uname, string password)
        {
            // The password is placed in the JSON as a plain string value, exactly as in
            // AddStunServer.
            var args = new C9AddSecureStunServerArgs()
            {
                Url = url,
                Uname = uname,
                Password = password,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiAddSecureStunServer, param);
        }

        public void StartStopReportDeviceLevel(bool start, int dev)
        {
            // This has the same shape as StartStopReportAudioLevel, with a start flag and Dev.
            // Only the API code selects which report is switched.
            var args = new C9StartStopReportDeviceLevelArgs()
            {
                Start = start,
                Dev = dev,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartStopReportDeviceLevel, param);
        }

        public void AddLocalUserName(string uname, int attenDB)
        {
            // This is the name-based counterpart of AddLocalUserId. Both send AttenDB as an int.
            var args = new C9AddLocalUserNameArgs()
            {
                Uname = uname,
                AttenDB = attenDB,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiAddLocalUserName, param);
        }

        /// <summary>
        /// This overload takes the same name as the string-returning ReadCallStatistics but goes
        /// through CallMediaApi instead. Any result arrives as a media event rather than as a
        /// return value.
        /// </summary>
        public void ReadCallStatistics(string vcname, int reportType, bool printLog)
        {
            // reportType and printLog are sent with the channel name. The call itself returns
            // nothing.
            var args = new C9ReadCallStatisticsArgs()
            {
                Vcname = vcname,
                ReportType = reportType,
                PrintLog = printLog,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiReadCallStatistics, param);
        }

        /// <summary>
        /// Json.NET writes the int keys of talkers as JSON property strings, for example 3 becomes
        /// "3".
        /// </summary>
        public void ConnectMulticastCh(string vcname, string remoteIP, int remotePort, double volume, string codec, bool isTalker, bool recording, Dictionary<int, string> talkers, int device)
        {
            // remotePort is an int and is not checked against the valid port range before it is
            // sent.
            var args = new C9ConnectMulticastChArgs()
            {
                Vcname = vcname,
                RemoteIP = remoteIP,
                RemotePort = remotePort,
                Volume = volume,
                Codec = codec,
                IsTalker = isTalker,
                Recording = recording,
                Talkers = talkers,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConnectMulticastCh, param);
        }

        public void SetDialNumberOnly(string vcName, string digit)
        {
            // This has the same two-field shape as SetDialNumber, and only the API code
            // distinguishes the two commands.
            var args = new C9SetDialNumberOnlyArgs()
            {
                VcName = vcName,
                Digit = digit,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetDialNumberOnly, param);
        }

        public void SetRecordingFileRotation(bool enable, int interval)
        {
            // interval is sent together with enable, even when enable is false.
            var args = new C9SetRecordingFileRotationArgs()
            {
                Enable = enable,
                Interval = interval,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetRecordingFileRotation, param);
        }

        public void EnableBeepTone(int level, bool localBeep, int buttonTypeMask)
        {
            // buttonTypeMask is sent as a plain JSON number, so any bit combination the caller
            // builds arrives unchanged.
            var args = new C9EnableBeepToneArgs()
            {
                Level = level,
                LocalBeep = localBeep,
                ButtonTypeMask = buttonTypeMask,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiEnableBeepTone, param);
        }

        public void MoveToHandset(string vcName, int device)
        {
            // The payload carries only the channel name and the device.
            var args = new C9MoveToHandsetArgs()
            {
                VcName = vcName,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiMoveToHandset, param);
        }

        /// <summary>
        /// Each server tuple is serialized as Item1 to Item5 in this order. An empty list is sent
        /// as an empty JSON array.
        /// </summary>
        public void SetGlobalStunServers(IList<Tuple<string, string, string, string, bool>> servers, int probingIntervalSec)
        {
            // probingIntervalSec sits beside the Servers array as a separate numeric field.
            var args = new C9SetGlobalStunServersArgs()
            {
                Servers = servers,
                ProbingIntervalSec = probingIntervalSec,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetGlobalStunServers, param);
        }

        public void PushToSignal(string vcName, bool enable)
        {
            // This is another two-field payload of VcName and Enable, distinguished from the
            // others only by the API code.
            var args = new C9PushToSignalArgs()
            {
                VcName = vcName,
                Enable = enable,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPushToSignal, param);
        }

        public void DisconnectMulticastCh(string vcname)
        {
            // Only the channel name is sent. None of the settings given to ConnectMulticastCh are
            // repeated.
            var args = new C9DisconnectMulticastChArgs()
            {
                Vcname = vcname,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiDisconnectMulticastCh, param);
        }

        public void ConfigSharedPortAlloc(string url, int port, string user, string password)
        {
            // port is an int, and password is placed in the JSON as a plain string value.
            var args = new C9ConfigSharedPortAllocArgs()
            {
                Url = url,
                Port = port,
                User = user,
                Password = password,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConfigSharedPortAlloc, param);
        }

        /// <summary>
        /// serverTime is a ulong here, but StartChannelToneService takes an int for the same kind
        /// of value.
        /// </summary>
        public void StartBeepToneService(int duration, int frequency, int level, int interval, ulong serverTime, int device, bool recOnly)
        {
            // Duration, Frequency, Level and Interval are ints. serverTime is a ulong and recOnly
            // is a bool.
            var args = new C9StartBeepToneServiceArgs()
            {
                Duration = duration,
                Frequency = frequency,
                Level = level,
                Interval = interval,
                ServerTime = serverTime,
                Device = device,
                RecOnly = recOnly,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartBeepToneService, param);
        }

        public void StopBeepToneService(int device)
        {
            // The beep tone is stopped by device alone, matching the Device field sent by
            // StartBeepToneService.
            var args = new C9StopBeepToneServiceArgs()
            {
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStopBeepToneService, param);
        }

        public void StopPlaybackTones(int device)
        {
            // The payload carries only the device.
            var args = new C9StopPlaybackTonesArgs()
            {
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStopPlaybackTones, param);
        }

        public void PlaybackTones(int tone, int repeat, int device)
        {
            // tone, repeat and device are all sent as ints.
            var args = new C9PlaybackTonesArgs()
            {
                Tone = tone,
                Repeat = repeat,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPlaybackTones, param);
        }

        public void StopChToneService(string vcname)
        {
            // This stops the channel tone by vcname, matching the Vcname field given to
            // StartChannelToneService.
            var args = new C9StopChToneServiceArgs()
            {
                Vcname = vcname,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStopChToneService, param);
        }

        public void UpdateBeepToneSysTime(ulong time)
        {
            // time is a ulong, the same type as StartBeepToneService's serverTime, so it is not
            // limited to the int range.
            var args = new C9UpdateBeepToneSysTimeArgs()
            {
                Time = time,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUpdateBeepToneSysTime, param);
        }

        public void UpdateSfuVcSet(string[] vcnames)
        {
            // The whole set of names is sent in one array.
            var args = new C9UpdateSfuVcSetArgs()
            {
                Vcnames = vcnames,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUpdateSfuVcSet, param);
        }

        public void ConfigRecording(bool enable, bool stereo, bool c9W)
        {
            // The three flags are sent as independent bools. Nothing here enforces any combination
            // of them.
            var args = new C9ConfigRecordingArgs()
            {
                Enable = enable,
                Stereo = stereo,
                C9W = c9W,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConfigRecording, param);
        }

        public void StartStopReportAudioLevel(bool start, int dev)
        {
            // This has the same shape as StartStopReportDeviceLevel, with only a different API
            // code.
            var args = new C9StartStopReportAudioLevelArgs()
            {
                Start = start,
                Dev = dev,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartStopReportAudioLevel, param);
        }

        /// <summary>
        /// The timestamp is echoed back to the engine as a ulong.
        /// </summary>
        public void MediaReportAck(ulong timestamp)
        {
            // The payload carries only the timestamp.
            var args = new C9MediaReportAckArgs()
            {
                Timestamp = timestamp,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiMediaReportAck, param);
        }

        public void SetOutputEqFilterGain(int eqPresent, int device)
        {
            // eqPresent is sent under the key EqPresent as an int.
            var args = new C9SetOutputEqFilterGainArgs()
            {
                EqPresent = eqPresent,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetOutputEqFilterGain, param);
        }

        /// <summary>
        /// The method and its args type begin with a lowercase s, and the API code C9ApisetIceDebug
        /// matches that spelling.
        /// </summary>
        public void setIceDebug(string vcName, string ctrl)
        {
            // vcName and ctrl are both strings and are passed without any check.
            var args = new C9setIceDebugArgs()
            {
                VcName = vcName,
                Ctrl = ctrl,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApisetIceDebug, param);
        }

        public void AddLocalUserId(int id, int attenDB)
        {
            // This is the id-based counterpart of AddLocalUserName, and both send AttenDB.
            var args = new C9AddLocalUserIdArgs()
            {
                Id = id,
                AttenDB = attenDB,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiAddLocalUserId, param);
        }

        public void UpdateSfuSocketId(string vcName, string sid)
        {
            // The payload carries the channel name and the socket id, both as strings.
            var args = new C9UpdateSfuSocketIdArgs()
            {
                VcName = vcName,
                Sid = sid,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUpdateSfuSocketId, param);
        }

        /// <summary>
        /// The min and max values are passed to the engine without being checked. The ordering of
        /// min and max is not enforced on this side.
        /// </summary>
        public void SetUDPPortRange(int min, int max)
        {
            var args = new C9SetUDPPortRangeArgs()
            {
                Min = min,
                Max = max,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetUDPPortRange, param);
        }

        public void SetChannelMicMute(string vcName, bool mute)
        {
            // mute applies to the channel named in vcName and is sent as a bool.
            var args = new C9SetChannelMicMuteArgs()
            {
                VcName = vcName,
                Mute = mute,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetChannelMicMute, param);
        }

        public void SetDialNumber(string vcName, string digit)
        {
            // This has the same shape as SetDialNumberOnly, and only the API code tells the engine
            // which of the two to perform.
            var args = new C9SetDialNumberArgs()
            {
                VcName = vcName,
                Digit = digit,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetDialNumber, param);
        }

        /// <summary>
        /// The args type names its property in lowercase (device), so the JSON key follows that
        /// casing.
        /// </summary>
        public void SetAudioDevicePolicy(int device, int policy)
        {
            // Policy keeps its capital P, so the JSON mixes a lowercase device key with a
            // capitalized Policy key.
            var args = new C9SetAudioDevicePolicyArgs()
            {
                device = device,
                Policy = policy,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetAudioDevicePolicy, param);
        }

        public void SetTrasmitFilter(bool enable, int filterType, int txType, double fc, double gain, double qValue)
        {
            // The transmit filter adds TxType and names its Q value QValue, unlike
            // SetCheckDistortion.
            var args = new C9SetTrasmitFilterArgs()
            {
                Enable = enable,
                FilterType = filterType,
                TxType = txType,
                Fc = fc,
                Gain = gain,
                QValue = qValue,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetTrasmitFilter, param);
        }

        public void StartReadingHidDevice(int device)
        {
            // Unlike OpenHidDevice, which is a direct call returning a handle, this goes through
            // CallMediaApi and returns nothing.
            var args = new C9StartReadingHidDeviceArgs()
            {
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiStartReadingHidDevice, param);
        }

        /// <summary>
        /// As with ConnectMulticastCh, the int keys of talkers are serialized as strings in the
        /// JSON.
        /// </summary>
        public void SetTalkersForSfuHoot(string vcname, Dictionary<int, string> talkers)
        {
            // vcname and talkers are the only fields in this payload.
            var args = new C9SetTalkersForSfuHootArgs()
            {
                Vcname = vcname,
                Talkers = talkers,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetTalkersForSfuHoot, param);
        }

        public void PlayFileAsMicrophone(bool start, int device, string fileName, bool loop, bool mix, double vol)
        {
            // loop is a bool here, whereas StartPlayFileLocally takes an int loop. vol is a
            // double.
            var args = new C9PlayFileAsMicrophoneArgs()
            {
                Start = start,
                Device = device,
                FileName = fileName,
                Loop = loop,
                Mix = mix,
                Vol = vol,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPlayFileAsMicrophone, param);
        }

        public void SetLocalMonitor(bool enable, int device)
        {
            // The payload carries only the enable flag and the device.
            var args = new C9SetLocalMonitorArgs()
            {
                Enable = enable,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetLocalMonitor, param);
        }

        public void ConfigureQosService(int interval, int maxReconnect, bool enableDiscardDetection)
        {
            // interval and maxReconnect are ints and are sent without range checks.
            var args = new C9ConfigureQosServiceArgs()
            {
                Interval = interval,
                MaxReconnect = maxReconnect,
                EnableDiscardDetection = enableDiscardDetection,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiConfigureQosService, param);
        }

        public void PlayTone(int freq, int level, int duration, int direction, int device)
        {
            // freq, level, duration, direction and device are all sent as ints.
            var args = new C9PlayToneArgs()
            {
                Freq = freq,
                Level = level,
                Duration = duration,
                Direction = direction,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPlayTone, param);
        }

        public void PlayDtmfTone(int digit, int freq, int level, int duration, int direction, int device)
        {
            // This is the same as PlayTone with an extra int digit field.
            var args = new C9PlayDtmfToneArgs()
            {
                Digit = digit,
                Freq = freq,
                Level = level,
                Duration = duration,
                Direction = direction,
                Device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiPlayDtmfTone, param);
        }

        public void SetWebsocketHeartbeatSec(int interval)
        {
            // The payload carries a single numeric field.
            var args = new C9SetWebsocketHeartbeatSecArgs()
            {
                Interval = interval,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetWebsocketHeartbeatSec, param);
        }

        public void SetNetworkIgnorePrefixs(string[] prefixs)
        {
            // Under Json.NET's defaults, a null prefixs array becomes JSON null and an empty one
            // becomes [].
            var args = new C9SetNetworkIgnorePrefixsArgs()
            {
                Prefixs = prefixs,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetNetworkIgnorePrefixs, param);
        }

        public void SetAudioRecordingSampleRate(int sampleRate)
        {
            // sampleRate is sent as an int and is not checked here.
            var args = new C9SetAudioRecordingSampleRateArgs()
            {
                SampleRate = sampleRate,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetAudioRecordingSampleRate, param);
        }

        /// <summary>
        /// The args type uses lowercase properties, so the JSON keys are responseRef and userIds
        /// exactly as written.
        /// </summary>
        public void GetUsersStatus(string responseRef, string[] userIds)
        {
            var args = new C9GetUsersStatusArgs()
            {
                responseRef = responseRef,
                userIds = userIds,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiGetUsersStatus, param);
        }

        public void SetUserStatus(string status)
        {
            // The property is named status in lowercase, so the JSON key is lowercase as well.
            var args = new C9SetUserStatusArgs()
            {
                status = status,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetUserStatus, param);
        }

        public void SetFirmLineDefaultAudioDevice(int device)
        {
            // The property is named device in lowercase, so the JSON key is device rather than
            // Device.
            var args = new C9SetFirmLineDefaultAudioDeviceArgs()
            {
                device = device,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetFirmLineDefaultAudioDevice, param);
        }

        public void UpdateLocalUsers(Dictionary<string, int> users)
        {
            // The dictionary's string keys become JSON property names, and the int values become
            // numbers.
            var args = new C9UpdateLocalUsersArgs()
            {
                users = users,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiUpdateLocalUsers, param);
        }

        public void EnableActiveClientToggling(bool enable, int initialState)
        {
            // initialState is an int sent together with the enable flag.
            var args = new C9EnableActiveClientTogglingArgs()
            {
                Enable = enable,
                InitialState = initialState,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiEnableActiveClientToggling, param);
        }

        public void SetActiveClientState(int state)
        {
            // state is sent as a single int field.
            var args = new C9SetActiveClientStateArgs()
            {
                State = state,
            };
            var param = JsonConvert.SerializeObject(args, Formatting.Indented);

            _welvoBexClient.CallMediaApi(C9MediaAPI.C9MediaAPI.C9ApiSetActiveClientState, param);
        }

        #endregion
    }
}
