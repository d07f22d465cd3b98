/*
 * Adapts the IEventGateway contract to a media service reached over RPC. Initialize picks an
 * address, builds a C9MediaClient, hooks its native-event and HID-data callbacks, and starts it;
 * after that, many public methods forward to that client and return fixed codes. Channel volume
 * steps are mapped through one of two 31-entry lookup tables before they are sent. Setters for mic
 * volume, speaker volume, extra mic gain and channel output volume do not call the client
 * directly: they push parameters into Rx subjects that throttle bursts and apply only the last
 * value. Dispose stops the client and clears the field, so later null-conditional calls do
 * nothing.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Contracts;
using gRpcC9Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using Dalmemex;
using Grpc.Core;
using C9RecButtonType = MineTra.Contracts.C9RecButtonType;
using SecureStringExtensions = DrameNix.Common.Extensions.SecureStringExtensions;

namespace MineTra.Components.Gateway
{
    public class RpcEventGateway : IEventGateway, IDisposable
    {
        /// <summary>
        /// Lookup table indexed by volume step (0–30, 31 entries) and sent as the channel output
        /// volume. Values rise from 0.0 at step 0 to 1.0 at step 20, then to 4.0 at step 30. For
        /// example, step 10 sends 0.25 and step 20 sends 1.0.
        /// </summary>
        public static readonly double[] LogarithmicScale = {
        0.0,
        0.0024999999441206455,
        0.009999999776482582,
        0.02250000089406967,
        0.03999999910593033,
        0.0625,
        0.09000000357627869,
        0.12250000238418579,
        0.1599999964237213,
        0.20250000059604645,
        0.25,
        0.30250000953674316,
        0.36000001430511475,
        0.42250001430511475,
        0.49000000953674316,
        0.5625,
        0.6399999856948853,
        0.7225000262260437,
        0.8100000023841858,
        0.9024999737739563,
        1.0,
        1.100000023841858,
        1.2000000476837158,
        1.399999976158142,
        1.5199999809265137,
        1.7999999523162842,
        2.0,
        2.5,
        3.0,
        3.5,
        4.0
        };


        /// <summary>
        /// Alternative 31-entry table with the same first 21 values as LogarithmicScale, so steps
        /// 0–20 behave identically. Above step 20 it climbs in 0.1 increments to 2.0 rather than
        /// 4.0, so step 30 sends 2.0 instead of 4.0. It is chosen for channel names starting with
        /// "iCM" and for Broadcast button subscriptions. The range checks use
        /// LogarithmicScale.Length, which is also valid here because both tables have the same
        /// length.
        /// </summary>
        public static readonly double[] ConservativeLogarithmicScale =
        {
            0.0,
            0.0024999999441206455,
            0.009999999776482582,
            0.02250000089406967,
            0.03999999910593033,
            0.0625,
            0.09000000357627869,
            0.12250000238418579,
            0.1599999964237213,
            0.20250000059604645,
            0.25,
            0.30250000953674316,
            0.36000001430511475,
            0.42250001430511475,
            0.49000000953674316,
            0.5625,
            0.6399999856948853,
            0.7225000262260437,
            0.8100000023841858,
            0.9024999737739563,
            1.0,
            1.100000023841858,
            1.2000000476837158,
            1.2999999523162842,
            1.399999976158142,
            1.5,
            1.600000023841858,
            1.7000000476837158,
            1.7999999523162842,
            1.899999976158142,
            2.0,
        };

        private readonly ILogService _logService;
        private readonly IC9RpcClient _c9RpcClient;
        private readonly ITaskFactory _taskFactory;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        /// <summary>
        /// Created by Initialize and set back to null by Dispose. Members that use ?. silently do
        /// nothing while it is null; members that dereference it directly throw
        /// NullReferenceException.
        /// </summary>
        private gRpcC9Lib.C9MediaClient _mediaClient;
        private readonly IVdiModeService _vdiModeService;
        /// <summary>
        /// Raised from OnNativeEvent with the two strings the media client reports, passed through
        /// unchanged.
        /// </summary>
        public event GatewayEvent OnEvent;
        public event HidDeviceDataEvent OnHidDeviceData;


        public int OpenHidDevice(int pid, int vid)
        {
            return _mediaClient.OpenHidDevice(pid, vid);
        }

        public void CloseHidDevice(int device)
        {
            _mediaClient.CloseHidDevice(device);
        }

        public void StartHidDeviceRead(int device)
        {
            _mediaClient.StartReadingHidDevice(device);
        }

        public void WriteToHidDevice(int device, byte[] data)
        {
            _mediaClient.WriteToHidDevice(device, data);
        }

        /// <summary>
        /// Unlike the other HID members, this one tolerates a missing client and returns false
        /// instead of throwing.
        /// </summary>
        public bool StartStopHidDeviceEvent(bool start)
        {
            if (_mediaClient == null)
                return false;

            return _mediaClient.StartStopHidDeviceEvent(start);
        }

        /// <summary>
        /// Each subject below feeds a throttled pipeline wired in the constructor. Public setters
        /// only call OnNext, so they return before the value reaches the media client.
        /// </summary>
        private readonly Subject<SetExtraMicGainParams> _setExtraMicGainObservable = new Subject<SetExtraMicGainParams>();
        private readonly Subject<SetVolumeParams> _setMicVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetChannelOutputVolumeParams> _setChannelOutputVolumeObservable = new Subject<SetChannelOutputVolumeParams>();
        /// <summary>
        /// There are six separate speaker subjects, one for each device and hardware/software pair.
        /// As a result, a burst on one pair never discards the final value of another pair, even
        /// though all six end in DoSetSpeakerVolume.
        /// </summary>
        private readonly Subject<SetVolumeParams> _setPrimarySpeakerVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetVolumeParams> _setPrimarySpeakerHardwareVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetVolumeParams> _setLeftSpeakerVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetVolumeParams> _setLeftSpeakerHardwareVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetVolumeParams> _setRightSpeakerVolumeObservable = new Subject<SetVolumeParams>();
        private readonly Subject<SetVolumeParams> _setRightSpeakerHardwareVolumeObservable = new Subject<SetVolumeParams>();

        public RpcEventGateway(ILogService logService, IC9RpcClient c9RpcClient, ITaskFactory taskFactory,IVdiModeService vdiModeService, IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _c9RpcClient = c9RpcClient;
            _taskFactory = taskFactory;
            _vdiModeService = vdiModeService;
            _applicationSettingsCacheService = applicationSettingsCacheService;

            // Throttle waits for 200 ms without a new value, then emits only the latest one, on
            // Rx's default scheduler rather than the caller's thread. Extra mic gain has a single
            // stream for all devices, so two devices set within 200 ms keep only the last call.
            _setExtraMicGainObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetExtraMicGain);
            // GroupBy splits by device before throttling, so each device has its own 200 ms
            // window. A rapid series of levels for device 0 collapses to its last value without
            // suppressing a change for device 1.
            _setMicVolumeObservable.GroupBy(p => p.Device).SelectMany(g => g.Throttle(TimeSpan.FromMilliseconds(200))).Subscribe(DoSetMicVolume);
            // Grouping by channel name gives each channel an independent throttle window.
            // Adjusting several channels at once therefore still applies the final level of every
            // channel.
            _setChannelOutputVolumeObservable.GroupBy(p => p.Vcname).SelectMany(g => g.Throttle(TimeSpan.FromMilliseconds(200))).Subscribe(DoSetChannelOutputVolume);
            _setPrimarySpeakerVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
            _setPrimarySpeakerHardwareVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
            _setLeftSpeakerVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
            _setLeftSpeakerHardwareVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
            _setRightSpeakerVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
            _setRightSpeakerHardwareVolumeObservable.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(DoSetSpeakerVolume);
        }
        /// <summary>
        /// Only the async overload below is usable; this overload always throws.
        /// </summary>
        public void Initialize(int logLevel, string dir, bool enableMaster)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts the client and returns whatever Start reports; the caller receives false when the
        /// connection could not be started.
        /// </summary>
        public async Task<bool> Initialize(string authToken, CancellationTokenSource tokenSource, bool withProxy)
        {
            // Address precedence: the cached TempRpcip setting first, then the VDI virtual
            // channel's client address if the channel is ready, otherwise loopback.
            var ip = _applicationSettingsCacheService.TempRpcip;

            if (string.IsNullOrEmpty(ip) && VdiVirtualChannel.Instance.IsReady())
            {
                ip = VdiVirtualChannel.Instance.GetClientAddress();
            }

            var appliedIp = string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip;

            // A new client is built on every call and replaces the field.
            _mediaClient = new C9MediaClient(_c9RpcClient, _taskFactory);

            _mediaClient.Init(appliedIp, _vdiModeService.GetRpcPort().ToString());
            // Handlers are attached before Start, so any event raised while the client starts is
            // already forwarded to OnEvent and OnHidDeviceData.
            _mediaClient.EventHandler += OnNativeEvent;
            _mediaClient.HidDeviceDataHandler += OnHidDeviceDataEvent;

            if (await _mediaClient.Start(authToken, tokenSource, withProxy))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void UpdateAuthToken(string token)
        {
            _mediaClient.UpdateAuthToken(token);
        }
        /// <summary>
        /// Stops the client before detaching handlers and clearing the field. After this,
        /// Initialize must run again before any member that dereferences _mediaClient directly is
        /// used.
        /// </summary>
        public void Dispose()
        {
            if (_mediaClient != null)
            {
                _mediaClient.Stop();
                _mediaClient.EventHandler -= OnNativeEvent;
                _mediaClient.HidDeviceDataHandler -= OnHidDeviceDataEvent;
                _mediaClient = null;
            }
        }

        private void OnNativeEvent(string arg1, string arg2)
        {
            OnEvent?.Invoke(arg1, arg2);
        }


        private void OnHidDeviceDataEvent(int device,byte[] data)
        {
            OnHidDeviceData?.Invoke(device, data);
        }

        

        /// <summary>
        /// Returns 0 as soon as the request is queued. The gain is applied at least 200 ms later by
        /// DoSetExtraMicGain, and only if no newer request arrives in between.
        /// </summary>
        public int SetExtraMicGain(bool enable, float boost, int device)
        {
            _setExtraMicGainObservable.OnNext(new SetExtraMicGainParams
            {
                Enable = enable,
                Boost = boost,
                Device = device
            });
            return 0;
        }


        private void DoSetExtraMicGain(SetExtraMicGainParams setExtraMicGainParams)
        {

            try
            {
                // Boost is treated as decibels and converted to a linear factor, 10^(boost/20).
                // For example, boost 0 gives 1.0, boost 6 gives about 1.995, and boost 20 gives
                // 10.0. Enable and device are passed through unchanged.
                _mediaClient?.SetExtraMicGain(setExtraMicGainParams.Enable, (float)Math.Pow(10, setExtraMicGainParams.Boost / 20f), setExtraMicGainParams.Device);
            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, because this runs inside the Rx
                // subscription where a thrown exception would have no caller to reach.
                _logService.Error(e, "Exception in set extra mic gain.");
            }
        }

        public int ReconnectChannel(string vcname, string rmtPeerId)
        {
            return 0;
        }

        public int SetEnableNack(string vcname, bool enable)
        {
            if (_mediaClient != null)
                _mediaClient.SetEnableNack(vcname, enable);

            return -1;
        }

        /// <summary>
        /// Returns 0 both when the client reports 0 and when no client exists; callers cannot tell
        /// these cases apart.
        /// </summary>
        public int GetMicVolume(int device)
        {
            return _mediaClient?.GetMicVolume(device) ?? 0;
        }
        public int SendToPeer(string vcname, string remotePeerId, string remoteSocketId, string message)
        {
            if (_mediaClient != null)
                _mediaClient.SendToPeer(vcname, remotePeerId, remoteSocketId, message);

            return 0;
        }

        /// <summary>
        /// Routes the request to one of six subjects by device and hardware flag, then returns 0
        /// before the volume is applied.
        /// </summary>
        public int SetSpeakerVolume(int level, int device, bool userHardwareVolume = false)
        {
            var setVolumeParams = new SetVolumeParams
            {
                Level = level,
                Device = device,
                UseHardwareVolume = userHardwareVolume
            };

            // The int is cast to WebRtcEngineDevice. Any value other than Primary, Left or Right
            // throws ArgumentOutOfRangeException synchronously, before anything is queued.
            switch ((WebRtcEngineDevice)device)
            {
                case WebRtcEngineDevice.Primary:
                    if (userHardwareVolume)
                        _setPrimarySpeakerHardwareVolumeObservable.OnNext(setVolumeParams);
                    else
                        _setPrimarySpeakerVolumeObservable.OnNext(setVolumeParams);
                    break;
                case WebRtcEngineDevice.Left:
                    if (userHardwareVolume)
                        _setLeftSpeakerHardwareVolumeObservable.OnNext(setVolumeParams);
                    else
                        _setLeftSpeakerVolumeObservable.OnNext(setVolumeParams);
                    break;
                case WebRtcEngineDevice.Right:
                    if (userHardwareVolume)
                        _setRightSpeakerHardwareVolumeObservable.OnNext(setVolumeParams);
                    else
                        _setRightSpeakerVolumeObservable.OnNext(setVolumeParams);
                    break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
            return 0;
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch below also receive corrupted-state
        /// exceptions on .NET Framework. The client is dereferenced without a null check here, so a
        /// call queued before Initialize or after Dispose ends up as a logged
        /// NullReferenceException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void DoSetSpeakerVolume(SetVolumeParams setVolumeParams)
        {
            try
            {
                _mediaClient.SetSpeakerVolume(setVolumeParams.Level, setVolumeParams.Device, setVolumeParams.UseHardwareVolume);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"error=\"Exception in set speaker volume {setVolumeParams.Device}.\"");
            }
        }

        /// <summary>
        /// Returns 0 when no client exists, the same value as a genuine zero volume.
        /// </summary>
        public int GetSpeakerVolume(int device, bool useHardwareVolume = false)
        {
            return _mediaClient?.GetSpeakerVolume(device, useHardwareVolume) ?? 0;
        }

        public int SetSystemMicInputMute(bool mute, int device)
        {
            return 0;
        }

        public int PushToSignal(string vcname, bool enable)
        {
            if (_mediaClient != null)
                _mediaClient.PushToSignal(vcname, enable);

            return 0;
        }

        /// <summary>
        /// Valid steps are 0-30. Negative values are not checked here.
        /// </summary>
        public int SetChannelOutputVolume(string vcname, int volume)
        {
            // Checks only the upper bound. A negative step passes this check and later fails on
            // the array lookup inside DoSetChannelOutputVolume, where the exception is caught and
            // logged.
            if (volume >= LogarithmicScale.Length)
                throw new ArgumentOutOfRangeException("volume");

            // Queued into the per-channel throttle, so rapid slider moves on one channel send only
            // the final step.
            _setChannelOutputVolumeObservable.OnNext(new SetChannelOutputVolumeParams
            {
                Vcname = vcname,
                Volume = volume
            });
            return 0;
        }

        /// <summary>
        /// Same mapping as SetChannelOutputVolume, but it skips the throttle and applies the value
        /// synchronously on the caller's thread, so the client sees it immediately.
        /// </summary>
        public int DirectSetChannelOutputVolume(string vcname, int volume)
        {
            if (volume >= LogarithmicScale.Length)
                throw new ArgumentOutOfRangeException("volume");

            DoSetChannelOutputVolume(new SetChannelOutputVolumeParams
            {
                Vcname = vcname,
                Volume = volume
            });
            return 0;
        }

        /// <summary>
        /// Mute or unmute channel mic audio.
        /// </summary>
        public void SetChannelMicMute(string vcname, bool mute)
        {
            // Dereferences the client directly, so calling it before Initialize or after Dispose
            // throws.
            _mediaClient.SetChannelMicMute(vcname, mute);
        }

        /// <summary>
        /// Send DTMF digits to the call.
        /// </summary>
        public void SendDigits(string vcname, string dialDigits)
        {
            // Forwards the digit string unchanged; the client call throws if Initialize has not
            // run.
            _mediaClient.SendDtmfDigits(vcname, dialDigits);
        }

        /// <summary>
        /// Chooses the table by name prefix. For example, step 25 sends 1.5 for "iCM…" channels and
        /// 1.8 for every other channel. Errors, including an out-of-range index, are logged
        /// together with the channel name.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void DoSetChannelOutputVolume(SetChannelOutputVolumeParams setChannelOutputVolumeParams)
        {
            try
            {
                _mediaClient?.SetChannelOutputVolume(setChannelOutputVolumeParams.Vcname, setChannelOutputVolumeParams.Vcname.StartsWith("iCM") ? ConservativeLogarithmicScale[setChannelOutputVolumeParams.Volume] : LogarithmicScale[setChannelOutputVolumeParams.Volume]);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + setChannelOutputVolumeParams.Vcname);
            }
        }

        /// <summary>
        /// Builds the entire mapped dictionary before calling the client. If any entry's step is
        /// outside 0–30, the lookup throws, nothing is sent for any channel, and -1 is returned.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap)
        {
            try
            {
                var channelRealVolumeMap = new Dictionary<string, float>();

                foreach (var kvp in channelVolumeMap)
                {
                    // Applies the same "iCM" prefix rule as DoSetChannelOutputVolume, then narrows
                    // the double to float for the client call.
                    var scaledVolume = kvp.Key.StartsWith("iCM") ? ConservativeLogarithmicScale[kvp.Value] : LogarithmicScale[kvp.Value];
                    channelRealVolumeMap.Add(kvp.Key, (float) scaledVolume);
                }

                _mediaClient?.SetMultipleChannelOutputVolume(channelRealVolumeMap);

                return 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on SetMultipleChannelOutputVolume");
            }

            return -1;
        }

        /// <summary>
        /// Errors are logged rather than thrown; the return value is 0 on both paths.
        /// </summary>
        public int SetOutputVolumePan(string c9RefNum, float left, float right)
        {
            try
            {
                _mediaClient.SetOutputVolumePan(c9RefNum, left, right);

                return 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + c9RefNum);
            }
            return 0;
        }

        public int GetChannelOutputLevel(string c9RefNum)
        {

            return 0;
        }

        /// <summary>
        /// Passes the reason to the client, stops it, and returns 0. Any exception is logged
        /// together with the reason and reported as -1.
        /// </summary>
        public int Close(bool exit, string reason)
        {
            try
            {
                _mediaClient?.Close(reason);
                _mediaClient.Stop();
                return 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on Close " + reason);
            }
            return -1;
        }

        /// <summary>
        /// Always uses LogarithmicScale, whatever the name prefix, and joins as a non-talker with
        /// recording off and an empty talker map. A volume outside 0–30 throws from the array
        /// lookup.
        /// </summary>
        public int ConnectListenOnlyMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec, int device)
        {
            _mediaClient.ConnectMulticastCh(name, remoteIP, remotePort, LogarithmicScale[volume], codec, false, false, new Dictionary<int, string>(), device);
            return 0;
        }

        /// <summary>
        /// Like the listen-only variant, but the caller supplies talker status, recording and the
        /// talker map. LogarithmicScale is likewise always used.
        /// </summary>
        public int ConnectToMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec, bool isTalker, Dictionary<int, string> talkers, bool enableRecording, int device)
        {
            _mediaClient.ConnectMulticastCh(name, remoteIP, remotePort, LogarithmicScale[volume], codec, isTalker, enableRecording, talkers, device);
            return 0;
        }

        public int GetChOutputLevel(string broadcastCh)
        {
            return 0;
        }

        /// <summary>
        /// Both disconnect variants send the same DisconnectMulticastCh request.
        /// </summary>
        public int DisconnectFromListenOnlyMulticastCh(string vcname)
        {
            if (_mediaClient != null)
                _mediaClient.DisconnectMulticastCh(vcname);
            return 0;
        }

        public int DisconnectFromMulticastCh(string vcname)
        {
            if (_mediaClient != null)
                _mediaClient.DisconnectMulticastCh(vcname);
            return 0;
        }

        /// <summary>
        /// Chooses the proxy in the same way as ConfigTurnPortMultiplex. Any exception is logged
        /// and swallowed, so the method returns 0 whether or not login reached the client.
        /// </summary>
        public int Login(string authToken, ProxyInfo proxyInfo, string soPrimary, string lastName, string firstName, int userId, string sessionId, string firmName, int firmId, bool isRemote, string userStatus, string userVersion)
        {
            try
            {
                // When the dedicated RPC proxy is enabled, its proxy object is used with no
                // credentials. Otherwise the current general proxy is used together with the
                // provider's network credential, if there is one.
                var webProxy = proxyInfo.EnableC9MediaRpcProxy ? ConnectionProvider.C9MediaRpcProxy : ConnectionProvider.CurrentProxy;

                _logService.Info($"************************* EnableC9MediaRpcProxy={proxyInfo.EnableC9MediaRpcProxy}");
                _logService.Info($"************************* C9MediaProxyAddress={proxyInfo.C9MediaRpcProxyAddress}");
                _logService.Info($"************************* C9MediaProxyPort={proxyInfo.C9MediaRpcProxyPort}");

                if (webProxy == null)
                {
                    _logService.Info("*********************** No Proxy found");
                    // With no proxy, the proxy flag is false, the host is empty and the port is 0.
                    // The username and password still come from proxyInfo; the password's
                    // SecureString is converted to a plain string.
                    _mediaClient?.Login(soPrimary, lastName, firstName, authToken, userId, sessionId, firmName, firmId, isRemote, 
                        false, string.Empty, 0, proxyInfo.ProxyUserName, proxyInfo.ProxyUserPassword.ConvertToUnsecureString(), userStatus, userVersion);
                }
                else
                {
                    _logService.Info("*********************** Proxy found");
                    // GetProxy resolves the proxy address that would be used for the probe URL.
                    // Only its Host and Port are passed on.
                    var proxyUri = webProxy.GetProxy(new Uri(@"https://proxy-probe.example"));
                    var networkCredential = proxyInfo.EnableC9MediaRpcProxy ? null : ConnectionProvider.NetworkCredential;

                    if (networkCredential != null)
                    {
                        _logService.Info("*********************** USING CREDENTIALS");
                        _mediaClient?.Login(soPrimary, lastName, firstName, authToken, userId, sessionId, firmName, firmId, isRemote, 
                            true, proxyUri.Host, proxyUri.Port, networkCredential.UserName, networkCredential.Password, userStatus, userVersion);
                    }
                    else
                    {
                        _logService.Info("*********************** USING NO CREDENTIALS");
                        _mediaClient?.Login(soPrimary, lastName, firstName, authToken, userId, sessionId, firmName, firmId, isRemote, true, proxyUri.Host, proxyUri.Port, "", "", userStatus, userVersion);
                    }
                }

                
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception in _mediaClient login.");
                _logService.Error(e.Message ?? "");
            }

            return 0;
        }

        /// <summary>
        /// Picks the audio driver before starting the engine. The default is DRIVER_NONE; ALSA is
        /// chosen only when OutputDeviceWasapi equals 1 and the media service version contains
        /// "linux" in any letter case.
        /// </summary>
        public int StartAudioEngine(bool redirect_audio_device, bool enableTls13)
        {
            C9AudioDriverType c9AudioDriverType = C9AudioDriverType.DRIVER_NONE;
            
            // OutputDeviceWasapi is set only by SetOutputDeviceWasapiForVDI, so that call must
            // come before this one for the ALSA path to be taken.
            if (OutputDeviceWasapi == 1 && _vdiModeService.MediaServiceVersion.ToLower().Contains("linux"))
            {
                c9AudioDriverType = C9AudioDriverType.DRIVER_LINUX_ALSA;
                _logService.Info("Linux ALSA API's will be utilized");
            }
            
            return _mediaClient.StartAudioEngine((int)c9AudioDriverType, enableTls13);
        }

        /// <summary>
        /// The four device queries below pass true for input and false for output devices. They
        /// return empty arrays rather than null when no client exists.
        /// </summary>
        public string[] GetAudioInputDeviceNames()
        {
            return _mediaClient?.GetAudioDeviceNames(true) ?? new string[0];
        }

        public WindowsAudioDevice[] GetAudioInputDevices()
        {
            return _mediaClient?.GetAudioDevices(true) ?? new WindowsAudioDevice[0];
        }

        public string[] GetAudioOutputDeviceNames()
        {
            return _mediaClient?.GetAudioDeviceNames(false) ?? new string[0];
        }

        public WindowsAudioDevice[] GetAudioOutputDevices()
        {
            return _mediaClient?.GetAudioDevices(false) ?? new WindowsAudioDevice[0];
        }

        public int AddLocalUserName(string uname, int attensionDb)
        {
            _mediaClient?.AddLocalUserName(uname, attensionDb);
            return 0;
        }

        public int AddLocalUserId(int id, int attensionDb)
        {
            _mediaClient?.AddLocalUserId(id, attensionDb);
            return 0;
        }

        public int AddStunServer(string stunPrimary, string stunPrimaryUsername, string stunPrimaryPassword)
        {
            _mediaClient?.AddStunServer(stunPrimary, stunPrimaryUsername, stunPrimaryPassword);
            return 0;
        }

        public int AddSecureStunServer(string stunPrimary, string stunPrimaryUsername, string stunPrimaryPassword)
        {
            _mediaClient?.AddSecureStunServer(stunPrimary, stunPrimaryUsername, stunPrimaryPassword);
            return 0;
        }

        public int SetUdpPortRange(int minPort, int maxPort)
        {
            _mediaClient?.SetUDPPortRange(minPort, maxPort);
            return 0;
        }

        public int SetUiCallId(string vcname, string ucid, string ts)
        {
            _mediaClient?.SetUICallID(vcname, ucid, ts);
            return 0;
        }

        /// <summary>
        /// Casts the function enum to int for the client. It returns an empty array both when no
        /// client exists and when the call throws; the exception is logged.
        /// </summary>
        public sbyte[] PlayAudioHistory(PlayAudioHistoryFunc function, int timeSec, float volume)
        {
            try
            {
                return _mediaClient?.PlayAudioHistory((int)function, timeSec, volume) ?? new sbyte[0];
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception in playing audio history.");
            }

            return new sbyte[0];
        }

        /// <summary>
        /// Forwards with isHootTalker set to false and always returns 0.
        /// </summary>
        public int SubscribeToChannel(string vcname, int groupId, int volume, C9GlobalMuteType globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording)
        {
            SubscribeToChannel(vcname, groupId, volume, globalMute, privacyEnabled, audioHistoryEnabled, enableRecording, false);
            return 0;
        }

        /// <summary>
        /// The "iCM" prefix selects the conservative scale. The same range guard as
        /// SetChannelOutputVolume applies.
        /// </summary>
        public int SubscribeToChannel(string vcname, int groupId, int volume, C9GlobalMuteType globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording, bool isHootTalker)
        {
            // Both tables have 31 entries, so this single check on LogarithmicScale covers either
            // choice of table. The group id is sent as a string.
            if (volume >= LogarithmicScale.Length)
                throw new ArgumentOutOfRangeException("volume");

            _mediaClient?.SubscribeToCh(vcname, groupId.ToString(), vcname.StartsWith("iCM") ? ConservativeLogarithmicScale[volume] : LogarithmicScale[volume] , (int)globalMute, privacyEnabled,audioHistoryEnabled, enableRecording, isHootTalker);

            return 0;
        }

        public int SubscribeToMultipleChannels(IList<SubscribeItem> items, C9ButtonType type, C9GlobalMuteType globalMute, bool channelActive, bool micOn, int device, bool enableRecording)
        {
            // Here the table is chosen by button type, not by name: Broadcast buttons use the
            // conservative scale. There is no range check, so each item's Volume must be 0–30 or
            // the lookup throws to the caller. Each item becomes a tuple of reference, group id
            // text, mapped volume, audio-history flag and dial number.
            var realItems = items.Select(i => new Tuple<string, string, double, bool, string>(i.C9Ref, i.ButtonGroupId.ToString(), type == C9ButtonType.Broadcast ? ConservativeLogarithmicScale[i.Volume] : LogarithmicScale[i.Volume], i.EnableAudioHistory, i.DialNum)).ToList();
            _mediaClient?.SubscribeToMultipleCh(realItems, (int)globalMute, (int)type, channelActive, micOn, enableRecording, device);
            return 0;
        }

        public int UnSetSharedObject(string vcname)
        {
            _mediaClient?.UnSetSharedObject(vcname);
            return 0;
        }

        public int UnSubscribeFromChannel(string vcname)
        {
            _mediaClient?.UnSubscribeFromCh(vcname);
            return 0;
        }

        /// <summary>
        /// Returns -1 without calling the client when it is missing or when the name array is null
        /// or empty. This overload always targets device 0.
        /// </summary>
        public int ConnectToChannel(string[] vcname, bool pttenable)
        {
            if (_mediaClient == null || vcname == null || !vcname.Any())
                return -1;

            _mediaClient.ConnectToMultipleCh(vcname, pttenable, 0);
            return 0;
        }

        public int ConnectToChannel(string[] vcname, bool pttenable, AudioDeviceTarget device)
        {
            if (_mediaClient == null || vcname == null ||  !vcname.Any() )
                return -1;

            _mediaClient.ConnectToMultipleCh(vcname, pttenable, (int)device);
            return 0;
        }

        /// <summary>
        /// Calls ConnectToCh with privacy off, a fixed onHold value of 3, and mute and box flags
        /// false.
        /// </summary>
        public int ConnectToChannelOnHandset(string vcname, bool pttenable, AudioDeviceTarget device)
        {
            _mediaClient?.ConnectToCh(vcname, pttenable, false, 3, (int)device, false, false);
            return 0;
        }

        public int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, int onHold, AudioDeviceTarget device)
        {
            _mediaClient?.ConnectToCh(vcname, pttenable, privacyEnable, onHold, (int)device, false, false);
            return 0;
        }

        public int DisconnectFromChannel(string vcname, bool clearHold)
        {
            _mediaClient?.DisconnectFromCh(vcname, clearHold);
            return 0;
        }

        /// <summary>
        /// Applies the settings both to the static C2CMediaProvider and to the media client. The
        /// path argument is not used.
        /// </summary>
        public int ConfigureRecording(bool enable, string path, bool isStereo, bool isC9W)
        {
            C2CMediaProvider.ConfigureRecording(enable, isStereo, isC9W);
            _mediaClient?.ConfigRecording(enable, isStereo, isC9W);
            return 0;
        }

        /// <summary>
        /// Sends only the channel name; reportType and printLog are ignored. The result is null
        /// when no client exists.
        /// </summary>
        public string ReadCallStatistics(string vcname, ReportType reportType, bool printLog)
        {

            return _mediaClient?.ReadCallStatistics(vcname);
        }

        public int PlayFileAsMicrophone(bool start, int device, string filename, bool loop, bool mix, float vol)
        {
            if(_mediaClient!=null)
                _mediaClient.PlayFileAsMicrophone(start, device, filename, loop, mix, vol);
            return 0;
        }
        
        /// <summary>
        /// Because ?. short-circuits the argument list, servers is enumerated only when a client
        /// exists. The result is -1 without a client and 0 otherwise.
        /// </summary>
        public int SetGlobalStunServers(IEnumerable<C9StunServer> servers, int probingIntervalSec)
        {
            _mediaClient?.SetGlobalStunServers(servers.Select(s=>new Tuple<string, string, string, string, bool>(s.HostName, s.User, s.Password, s.Region, s.IsSecure)).ToList(), probingIntervalSec);
            return _mediaClient==null? -1 : 0;
        }

        /// <summary>
        /// The loop flag is inverted into an int: loop true sends 0 and loop false sends 1. The
        /// result is the client's value, or -1 when there is no client.
        /// </summary>
        public int PlayFileLocally(int device, string filename, bool loop, float vol, bool callback)
        {
            return _mediaClient?.StartPlayFileLocally(device, filename, loop ? 0 : 1, vol, callback) ?? -1;
        }

        public int StopPlayFileLocally(int device, int handler)
        {
            return _mediaClient?.StopPlayFileLocally(device, handler) ?? -1;
        }

        /// <summary>
        /// Uses the same loop encoding and no-client result as PlayFileLocally, but calls the Ex
        /// variant of the client method.
        /// </summary>
        public int PlayFileLocallyEx(int device, string filename, bool loop, float vol, bool callback)
        {
            return _mediaClient?.StartPlayFileLocallyEx(device, filename, loop ? 0 : 1, vol, callback) ?? -1;
        }

        public int StopPlayFileLocallyEx(int handler)
        {
            return _mediaClient?.StopPlayFileLocallyEx(handler) ?? -1;
        }

        /// <summary>
        /// Always returns an empty string; the client call throws if Initialize has not run.
        /// </summary>
        public string MoveToHandset(string c9RefNum, int device)
        {   
            _mediaClient.MoveToHandset(c9RefNum, device);

            return string.Empty;
        }

        /// <summary>
        /// Queued into the per-device throttle, so only the last level within 200 ms is applied for
        /// each device.
        /// </summary>
        public int SetMicVolume(int level, int device)
        {
            _setMicVolumeObservable.OnNext(new SetVolumeParams
            {
                Level = level,
                Device = device
            });
            return 0;
        }

        /// <summary>
        /// Dereferences the client directly, so a level queued while no client exists arrives as a
        /// logged NullReferenceException.
        /// </summary>
        private void DoSetMicVolume(SetVolumeParams setVolumeParams)
        {

            try
            {
                _mediaClient.SetMicVolume(setVolumeParams.Level, setVolumeParams.Device);
            }
            catch (Exception e)
            {

                _logService.Error(e, "Exception in set mic volume.");
            }
        }

        public int SetPrivacy(string c9RefNum, bool privacy)
        {
            if (_mediaClient!=null)
                _mediaClient.SetPrivacy(c9RefNum, privacy);
            return 0;
        }

        /// <summary>
        /// The level and exclusive-mode queries below return fixed values without contacting the
        /// media client.
        /// </summary>
        public int GetAudioInputLevel(int device)
        {

            return 0;
        }

        public int GetAudioOutputLevel(int device)
        {

            return 0;
        }

        public bool GetExclusiveMode(bool isPlayback, AudioDeviceTarget device)
        {

            return false;
        }

        public int PlayWizardAudioClip(bool enable, int device)
        {
            if (_mediaClient != null)
                _mediaClient.PlayWizardAudioClip(enable, device);

            return 0;
        }

        public int SetAudioDeviceOptions(AudioDeviceTarget device, string[] parameters)
        {
            if (_mediaClient != null)
                _mediaClient.SetAudioDeviceOptions((int)device, parameters);
            return 0;
        }

        public void SetCheckDistortion(bool enable, C9FilterType filterType, double fc, double gain, double q, int device)
        {
            _mediaClient?.SetCheckDistortion(enable, (int)filterType, fc, gain, q, device);
        }

        public void SetLoudnessFilter(bool enable, C9FilterType filterType, TransmitFilterType txType, double fc, double gain, double q)
        {
            _mediaClient?.SetTrasmitFilter(enable, (int)filterType, (int)txType, fc, gain, q);
        }

        public int SetWebsocketHeartbeatSec(int timeSec)
        {
            if (_mediaClient != null)
                _mediaClient.SetWebsocketHeartbeatSec(timeSec);
            return 0;
        }

        /// <summary>
        /// server_time is converted to ulong for the client and the device enum to int.
        /// </summary>
        public int StartBeepToneService(int duration, int frequency, int level, int interval, long server_time, AudioDeviceTarget device, bool record_only)
        {
            _mediaClient?.StartBeepToneService(duration, frequency, level, interval, (ulong)server_time, (int)device, record_only);
            return 0;
        }

        public int StopBeepToneService(AudioDeviceTarget device)
        {
            _mediaClient?.StopBeepToneService((int)device);
            return 0;
        }

        /// <summary>
        /// Only the file name is sent; GetFileName strips any directory part. server_time is
        /// narrowed to int here, whereas the beep-tone calls send it as ulong.
        /// </summary>
        public int StartChToneService(string vcName, string fileName, int level, int interval, long server_time)
        {
            _mediaClient?.StartChannelToneService( vcName, System.IO.Path.GetFileName(fileName), level, interval, (int) server_time);
            return 0;
        }

        public int StopChToneService(string vcName)
        {
            _mediaClient?.StopChToneService(vcName);
            return 0;
        }

        public void UpdateNTPTime(long serverTime)
        {
            _mediaClient?.UpdateBeepToneSysTime((ulong)serverTime);
        }

        public int EnableBeepTone(int level, bool enableLocalBeepTone, int typeMask)
        {
            _mediaClient?.EnableBeepTone(level, enableLocalBeepTone, typeMask);
            return 0;
        }

        /// <summary>
        /// Sends the same proxy host, port and credential choice that Login uses to the client's
        /// shared port allocation. With no proxy, it sends an empty host, port 0 and empty
        /// credentials. Returns 0 on success and -1 if an exception is logged.
        /// </summary>
        public int ConfigTurnPortMultiplex(ProxyInfo proxyInfo)
        {
            try
            {
                var webProxy = proxyInfo.EnableC9MediaRpcProxy ? ConnectionProvider.C9MediaRpcProxy : ConnectionProvider.CurrentProxy;
                if (webProxy == null)
                {
                    _mediaClient?.ConfigSharedPortAlloc("", 0, "", "");
                    return 0;
                }

                var proxyUri = webProxy.GetProxy(new Uri(@"https://proxy-probe.example"));
                var networkCredential = proxyInfo.EnableC9MediaRpcProxy ? null : ConnectionProvider.NetworkCredential;

                if (networkCredential != null)
                    _mediaClient?.ConfigSharedPortAlloc(proxyUri.Host, proxyUri.Port, networkCredential.UserName, networkCredential.Password);
                else
                    _mediaClient?.ConfigSharedPortAlloc(proxyUri.Host, proxyUri.Port, "", "");
                return 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception in enable firm line.");
            }
            return -1;
        }

        public int SetJitterCapacity(int capacity)
        {
            if (_mediaClient != null)
                _mediaClient.SetJitterCapacity(capacity);

            return 0;
        }

        /// <summary>
        /// The members from here to the end mostly dereference the client directly without a null
        /// check, so they throw if Initialize has not run.
        /// </summary>
        public void SetOutputEqFilterGain(int eqPresent, AudioDeviceTarget device)
        {
            _mediaClient.SetOutputEqFilterGain(eqPresent, (int)device);
        }

        public bool IsAnyAudioConnected(string vcName)
        {
            return _mediaClient.IsAnyAudioConnected(vcName);
        }

        /// <summary>
        /// The four conference members below return without doing anything.
        /// </summary>
        public void StartCdtConference(string baseVc, string target, string myPid, string mediaServerSid)
        {
            // Cdt Conference is not implemented on media
        }

        public void LeaveCdtConference(string baseVc, string target, string myPid, string mediaServerSid)
        {
            // Cdt Conference is not implemented on media
        }

        public void StopConference(string baseVc, string myPid, string mediaServerSid)
        {
            // Cdt Conference is not implemented on media
        }

        public void MuteConferencePeer(bool mute, string target, string myPid, string rmtPid, string mediaServerSid)
        {
            // Cdt Conference is not implemented on media
        }

        /// <summary>
        /// Enable or disable local monitor.
        /// </summary>
        public int SetLocalMonitor(bool enable, int device)
        {
            // Does nothing when no client exists; the result is always 0.
            _mediaClient?.SetLocalMonitor(enable, device);
            return 0;
        }

        public int ConfigureQosService(int interval, int max_reconnect, bool enable_discard_detection)
        {
            _mediaClient?.ConfigureQosService( interval, max_reconnect, enable_discard_detection);
            return 0;

        }

        public int PlayTone(int freq, int levelq15, int duration, int direction, int device)
        {
            _mediaClient?.PlayTone(freq, levelq15, duration, direction, device);
            return 0;
        }

        public int PlayDtmfTone(int digit, int freq, int levelq15, int duration, int direction, int device)
        {
            _mediaClient?.PlayDtmfTone(digit, freq, levelq15, duration, direction, device);
            return 0;
        }

        public int SetBitrateControl(string vcname, C9BitrateCtrlMode mode, int bitrate)
        {
            _mediaClient.SetBitrateControl(vcname, (int)mode, bitrate);
            return 0;
        }

        public int setIceDebug(string vcname, string control)
        {
            _mediaClient.setIceDebug(vcname, control);
            return 0;
        }

        public int SetMinimumPlayoutDelay(string vcname, string rmt_peer_id, int delay_ms)
        {
            _mediaClient.SetMinimumPlayoutDelay(vcname, rmt_peer_id, delay_ms);
            return 0;
        }

        public int SetNetworkIgnorePrefixs(string[] prefixs)
        {
            _mediaClient.SetNetworkIgnorePrefixs(prefixs);
            return 0;
        }


        public int SetPreConfigurationFlag(ulong flag)
        {
            _mediaClient?.SetPreConfigurationFlag(flag);
            return 0;
        }

        public int SetRecordingRotation(bool enable, int interval)
        {
            _mediaClient.SetRecordingFileRotation(enable, interval);
            return 0;
        }
        public int StartLoopbackTest(C9LoopbackTestType type, string stunUrl, string stununame, string password, int duration_ms)
        {
            _mediaClient.StartLoopbackTest((int)type, stunUrl, stununame, password, duration_ms);
            return 0;
        }

        public int UpdateSfuSocketId(string vcname, string socketId)
        {
            _mediaClient.UpdateSfuSocketId(vcname, socketId);
            return 0;
        }

        public int UpdateSfuVcSet(string[] sfuArray)
        {
            _mediaClient.UpdateSfuVcSet(sfuArray);
            return 0;
        }

        public int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType, AudioDeviceTarget device)
        {
            _mediaClient.ConnectToCh(vcname, pttenable, privacyEnable, (int)holdType, (int)device, false, false);
            return 0;
        }

        /// <summary>
        /// The dial number is set before the connect call, so it is already in place when
        /// ConnectToCh runs. An empty or null digit string skips that step.
        /// </summary>
        public int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType, AudioDeviceTarget device, string dialDigits, bool muteMic, bool boxOn)
        {
            if (!string.IsNullOrEmpty(dialDigits))
            {
                _mediaClient.SetDialNumberOnly(vcname, dialDigits);
            }
            _mediaClient.ConnectToCh(vcname, pttenable, privacyEnable, (int)holdType, (int)device, muteMic, boxOn);
            return 0;
        }

        public void StartStopReportDeviceLevel(bool start, AudioDeviceTarget device)
        {
            _mediaClient.StartStopReportDeviceLevel(start, (int)device);
        }

        public void StartStopReportAudioLevel(bool start, AudioDeviceTarget device)
        {
            _mediaClient.StartStopReportAudioLevel(start, (int)device);
        }

        public void MediaReportAck(ulong timestamp)
        {
            _mediaClient.MediaReportAck(timestamp);
        }

        public void StartPlayToneOnVDI(int tone, int repeat, AudioDeviceTarget device)
        {
            _mediaClient.PlaybackTones(tone, repeat, (int)device);
        }

        public void StopPlayToneOnVDI(AudioDeviceTarget device)
        {
            _mediaClient.StopPlaybackTones((int)device);
        }

        public bool IsCitrixAuthenticated()
        {
            return _mediaClient.IsCitrixAuthenticated();
        }

        public bool IsRpcConnected()
        {
            return _mediaClient.IsRpcConnected();
        }

        public Task FetchThinClientLogFiles()
        {
            return _mediaClient.FetchThinClientLogFiles();
        }

        public void SetEnableRpcRecovery(bool enable)
        {
            // Goes to the RPC client rather than the media client, so it does not depend on
            // Initialize having created _mediaClient.
            _c9RpcClient.SetEnableRpcRecovery(enable);
        }

        public string GetDefaultAudioDevice(bool input)
        {
            return _mediaClient.GetDefaultAudioDevice(input);
        }

        public string RotateRecording(C9RecButtonType type, int device)
        {
            // The two rotate calls return null when no client exists, because of the ?. operator.
            return _mediaClient?.RotateRecording((int)type, device);
        }

        public string RotateRecordingChannelized(string c9RefNum, int device)
        {
            return _mediaClient?.RotateRecordingChannelized(c9RefNum, device);
        }

        public void EnableAdditionalRpcLogging(bool enable)
        {
            _mediaClient.EnableAdditionalLogging(enable);
        }

        public bool StartHidKeepAlive(int device, int intervalSec)
        {
            return _mediaClient.StartHidKeepAlive(device, intervalSec);
        }

        public bool StopHidKeepAlive(int device)
        {
            return _mediaClient.StopHidKeepAlive(device);
        }

        /// <summary>
        /// The firmware members below also call _c9RpcClient directly and bypass _mediaClient.
        /// </summary>
        public AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade()
        {
            return _c9RpcClient.StartRpcFirmwareUpgrade();
        }

        public Dalmemex.String GetCloudHubFirmwareVersion()
        {
            return _c9RpcClient.GetCloudHubFirmwareVersion();
        }

        public async Task<bool> PushCpuHexFile(string fileLocation)
        {
            return await _c9RpcClient.PushCpuHexFile(fileLocation);
        }

        public async Task<bool> PushLcdHexFile(string fileLocation)
        {
            return await _c9RpcClient.PushLcdHexFile(fileLocation);
        }

        /// <summary>
        /// Stores the value for StartAudioEngine, which treats 1 as the trigger for the Linux ALSA
        /// driver check.
        /// </summary>
        public void SetOutputDeviceWasapiForVDI(int outputDeviceWasapiValue)
        {
            OutputDeviceWasapi = outputDeviceWasapiValue;
        }

        /// <summary>
        /// Defaults to 0, so the ALSA path stays off unless SetOutputDeviceWasapiForVDI has been
        /// called.
        /// </summary>
        private int OutputDeviceWasapi { get; set; }

        public void SetTalkersForHoot(string vcname, Dictionary<int, string> talkers)
        {
            _mediaClient.SetTalkersForSfuHoot(vcname, talkers);
        }

        public void SetAudioRecordingSampleRate(int sampleRate)
        {
            _mediaClient.SetAudioRecordingSampleRate(sampleRate);
        }

        public void EnableRecordingForChannel(string c9ref, bool enable)
        {
            _mediaClient.EnableRecordingForChannel(c9ref, enable);
        }

        public int GetUsersStatus(string responseRef, string[] userIds)
        {
            _mediaClient.GetUsersStatus(responseRef, userIds);
            return 0;
        }

        public int SetUserStatus(string status)
        {
            _mediaClient.SetUserStatus(status);
            return 0;
        }

        public int SetFirmLineDefaultAudioDevice(int device)
        {
            _mediaClient.SetFirmLineDefaultAudioDevice(device);
            return 0;
        }

        public void UpdateLocalUsers(Dictionary<string, int> users)
        {
            _mediaClient.UpdateLocalUsers(users);
        }

        public void StartClientLogRotation(int fileSizeLimitKb, int rotationTimeHr, int storeTimeDay)
        {
            throw new NotImplementedException();
        }

        public void ProcessAudioDeviceRedirectEvent(AudioDeviceRedirectEvent evt, string msg)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns true whenever the client call does not throw; the enum is sent as int.
        /// </summary>
        public bool SetAudioDevicePolicy(int device, AudioDevicePolicy policy)
        {
            _mediaClient.SetAudioDevicePolicy(device, (int)policy);
            return true;
        }

    }
}
