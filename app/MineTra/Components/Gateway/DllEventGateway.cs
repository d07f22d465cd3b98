/*
 * Wraps a native event gateway object and a shared HID device singleton behind IEventGateway. Most
 * operations return integer status codes, strings or arrays instead of throwing. The constructor
 * hooks the HID callbacks, Initialize creates the gateway, and Close or Dispose detach and release
 * it; between those calls most methods forward to the one _gateway field. Native events and HID
 * attach events both leave through OnEvent, and raw HID data leaves through OnHidDeviceData.
 * Integer volume steps are turned into linear gain factors through one of two lookup tables before
 * they reach native code. Guarded methods log errors and map them to -1 or 0, but
 * expression-bodied forwards let exceptions reach the caller.
 */
using C9Logging.Contracts;
using MineTra.Components.NativeAppBridge;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Extensions;
using Grpc.Core;
using Dalmemex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace MineTra.Components.Gateway
{
    public class DllEventGateway : IEventGateway
    {
        private readonly ILogService _logService;

        /// <summary>
        /// Null until Initialize runs, and null again after Close or Dispose. Null-conditional
        /// calls on it return a fallback value. Plain calls throw NullReferenceException, which is
        /// logged in methods with a try block and reaches the caller in the others.
        /// </summary>
        private EventGateway _gateway;
        /// <summary>
        /// Raised with an event name and a payload string. Native events pass ArgString1 and
        /// ArgString2 straight through, and HID attach events pass "OnHidDeviceEvent" with a JSON
        /// body. It is invoked without a null check, so a handler must be attached before events
        /// can arrive.
        /// </summary>
        public event GatewayEvent OnEvent;

        /// <summary>
        /// Maps a volume step from 0 to 30 (31 entries) to a linear gain factor. Steps 0 to 20
        /// follow (step/20) squared: step 10 gives 0.25 and step 20 gives 1.0, unity gain. Above
        /// step 20 the gain rises in uneven jumps to 4.0 at step 30.
        /// </summary>
        public static readonly float[] LogarithmicScale = {
            0, 0.0025f, 0.01f, 0.0225f, 0.04f,
            0.0625f, 0.09f, 0.1225f, 0.16f, 0.2025f, 0.25f, 0.3025f, 0.36f, 0.4225f, 0.49f, 0.5625f,
            0.64f, 0.7225f, 0.81f, 0.9025f, 1.0f, 1.1f, 1.2f, 1.4f, 1.52f, 1.8f, 2f, 2.5f, 3, 3.5f, 4
        };

        /// <summary>
        /// Identical to LogarithmicScale up to step 20, then rises by 0.1 per step to 2.0 at step
        /// 30. Step 25 gives 1.5 here against 1.8 in the other table. It is chosen for channel
        /// names starting with "iCM" and for INBOUND multi-channel subscriptions.
        /// </summary>
        public static readonly float[] ConservativeLogarithmicScale = {
            0, 0.0025f, 0.01f, 0.0225f, 0.04f,
            0.0625f, 0.09f, 0.1225f, 0.16f, 0.2025f, 0.25f, 0.3025f, 0.36f, 0.4225f, 0.49f, 0.5625f,
            0.64f, 0.7225f, 0.81f, 0.9025f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f
        };

        /// <summary>
        /// C9HidDevice.Instance keeps delegates to this object once they are registered. The
        /// wrapper therefore stays reachable and keeps receiving HID callbacks until Dispose
        /// removes them, even if Initialize is never called.
        /// </summary>
        public DllEventGateway(ILogService logService)
        {
            _logService = logService;

            // register callback for hid device
            C9HidDevice.Instance.OnEvent += OnHidDeviceEvent;
            C9HidDevice.Instance.OnData += OnHidDeviceDataEvent;
        }

        /// <summary>
        /// Creates the native gateway from the log level, directory and flag, then routes its
        /// events into OnNativeEvent. Nearly every other gateway call returns its fallback value or
        /// throws until this has run. Close and Dispose are what detach and release the instance
        /// created here.
        /// </summary>
        public void Initialize(int logLevel, string dir, bool enableMaster)
        {
            _gateway = new EventGateway(logLevel, dir, enableMaster);
            _gateway.OnEvent += OnNativeEvent;
        }

        public void RestartMediaService()
        {
            // This wrapper does not support the operation, so any call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The method is async, so the NotSupportedException is stored in the returned Task and
        /// surfaces when the task is awaited, not at the call itself.
        /// </summary>
        public async Task<bool> Initialize(string authToken, CancellationTokenSource tokenSource, bool withProxy)
        {
            throw new NotSupportedException();
        }

        public void UpdateAuthToken(string token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Releases the native gateway only if one exists, then always removes both HID handlers.
        /// This runs even after Close has already cleared _gateway.
        /// </summary>
        public void Dispose()
        {
            if (_gateway != null)
            {
                // The handler is detached first, so events raised from this point are no longer
                // forwarded to OnEvent.
                _gateway.OnEvent -= OnNativeEvent;
                _gateway.Dispose();
                _gateway = null;
            }

            // unregister callback for hid device
            C9HidDevice.Instance.OnEvent -= OnHidDeviceEvent;
            C9HidDevice.Instance.OnData -= OnHidDeviceDataEvent;
        }

        private void OnNativeEvent(DotNetEventArg arg)
        {
            // Passes the two native argument strings on unchanged as the event name and payload.
            OnEvent(arg.ArgString1, arg.ArgString2);
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch block receive corrupted-state
        /// exceptions, such as access violations raised in native code, which would otherwise pass
        /// by it. Methods in this class without the attribute do not get that behaviour.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int SetExtraMicGain(bool enable, float boost, int device)
        {
            // The boost arrives in decibels and is sent as an amplitude ratio, 10^(boost/20): 6 dB
            // becomes about 1.995, 0 dB becomes 1.0 and -20 dB becomes 0.1. Returns -1 both when
            // no gateway exists and after a logged exception.
            try
            {
                // convert db to linear
                return _gateway?.SetExtraMicGain(enable, (float)Math.Pow(10, boost / 20), device) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on {device}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ReconnectChannel(string vcname, string rmtPeerId)
        {
            try
            {
                // Returns -1 before Initialize; otherwise the native status is returned unchanged.
                return _gateway?.ReconnectCh(vcname, rmtPeerId) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + vcname);
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetEnableNack(string vcname, bool enable)
        {
            try
            {
                // The native method name is lower-camel-cased; the arguments are passed through as
                // they are.
                return _gateway?.setEnableNack(vcname, enable) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + vcname);
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int GetMicVolume(int device)
        {
            // Returns 0 both when no gateway exists and on any exception, and logs nothing. A
            // caller cannot tell a failure apart from a real reading of 0.
            try
            {
                return _gateway?.GetMicVolume(device) ?? 0;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SendToPeer(string vcname, string remotePeerId, string remoteSocketId, string message)
        {
            try
            {
                // The log line joins channel, peer and socket ids so a failed send can be traced
                // to its target.
                return _gateway?.SendToPeer(vcname, remotePeerId, remoteSocketId, message) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + vcname + " " + remotePeerId + " " + remoteSocketId);
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetSpeakerVolume(int level, int device, bool useHardwareVolume = false)
        {
            // Unlike its neighbours this call is not null-conditional. Before Initialize the
            // NullReferenceException is caught here and logged, and -1 is returned.
            try
            {
                return _gateway.SetSpeakerVolume(level, device, useHardwareVolume);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"error=\"Exception in set speaker volume {device}.\"");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int GetSpeakerVolume(int device, bool useHardwareVolume = false)
        {
            try
            {
                // Failures are swallowed silently, with 0 as the fallback, matching GetMicVolume.
                return _gateway?.GetSpeakerVolume(device, useHardwareVolume) ?? 0;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetSystemMicInputMute(bool mute, int device)
        {
            try
            {
                // Returns 0 rather than -1 when no gateway exists or a call fails, and logs
                // nothing, so 0 does not confirm that the mute was applied.
                return _gateway?.SetSystemMicInputMute(mute, device) ?? 0;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int PushToSignal(string vcname, bool enable)
        {
            try
            {
                // Forwards the channel and flag; returns -1 if no gateway exists or the call
                // throws.
                return _gateway?.PushToSignal(vcname, enable) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on {vcname} {enable}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetChannelOutputVolume(string vcname, int volume)
        {
            // Steps greater than the table length (31) are rejected with
            // ArgumentOutOfRangeException. This check sits before the try, so that exception
            // reaches the caller. A negative step passes here, fails on the array index inside the
            // try, and yields a logged -1.
            if (volume > LogarithmicScale.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(volume));
            }

            try
            {
                // The table depends on the name prefix: step 25 on an "iCM" channel sends 1.5,
                // while the same step elsewhere sends 1.8. StartsWith(string) compares
                // case-sensitively and culture-sensitively, so a lowercase "icm" name uses the
                // main table.
                var vol = vcname.StartsWith("iCM") 
                    ? ConservativeLogarithmicScale[volume] 
                    : LogarithmicScale[volume];
                // Returns 0 when no gateway exists, but -1 after a logged exception.
                return _gateway?.SetChannelOutputVolume(vcname, vol) ?? 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + vcname);
            }

            return -1;
        }

        public int DirectSetChannelOutputVolume(string vcname, int volume)
        {
            // Goes through the same range check and table lookup as SetChannelOutputVolume.
            return SetChannelOutputVolume(vcname, volume);
        }

        /// <summary>
        /// Has no corrupted-state attribute and no return value, so the caller gets no signal of
        /// failure beyond the log entry.
        /// </summary>
        public void SetChannelMicMute(string vcname, bool mute)
        {
            try
            {
                _gateway?.SetChannelMicMute(vcname, mute);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + vcname);
            }
        }

        public void SendDigits(string vcname, string dialDigits)
        {
            try
            {
                // The dial string is handed to the native DTMF sender unchanged; it is not checked
                // for null or for valid characters.
                _gateway?.SendDtmfDigits(vcname, dialDigits);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on {vcname}");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetOutputVolumePan(string c9RefNum, float left, float right)
        {
            try
            {
                // Left and right values are passed as given, without the step-to-gain lookup used
                // for channel volumes. Both a missing gateway and a logged exception return 0.
                return _gateway?.SetOutputVolumePan(c9RefNum, left, right) ?? 0;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + c9RefNum);
            }

            return 0;
        }

        public int GetChannelOutputLevel(string c9RefNum)
        {
            try
            {
                // Swallows every exception without logging and returns 0, so a level of 0 can also
                // mean that no gateway exists.
                return _gateway?.GetChOutputLevel(c9RefNum) ?? 0;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int Close(bool exit, string reason)
        {
            // Close before Initialize, or a second Close, returns -1 without touching native code.
            if (_gateway == null)
            {
                // not started, do nothing
                return -1;
            }

            try
            {
                // The native Close runs first so that its status can be returned, then the wrapper
                // detaches, disposes and clears the field. If any of these steps throws, the
                // remaining steps are skipped, _gateway stays set, and -1 is returned; a later
                // Dispose can still release it.
                int retVal = _gateway.Close(exit, reason);
                _gateway.OnEvent -= OnNativeEvent;
                _gateway.Dispose();
                _gateway = null;
                return retVal;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on " + reason);
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectListenOnlyMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec,
            int device)
        {
            try
            {
                // Enum.TryParse matches enum member names case-sensitively and also accepts
                // numeric strings. So "G711_ULAW" parses, while a label such as "G.711-ulaw", a
                // null or an unknown name falls back to G711_ULAW.
                var codecType = Enum.TryParse<C9CodecType>(codec, out var type) ? type : C9CodecType.G711_ULAW;

                // Builds a listen-only parameter set with no talkers and recording off. The
                // remaining fixed arguments are passed as they stand.
                var multicastParam = new C9MulticastParam(name, remoteIP, remotePort,
                    MulticastType.C9_LISTEN, null, false,
                    device, "87654321", 0, codecType, 0, 0);

                // The volume step is not range-checked here. An index outside 0 to 30 throws
                // inside the try and yields a logged -1. _gateway is also used directly, so a call
                // before Initialize ends the same way.
                return _gateway.ConnectToMulticastCh(multicastParam, LogarithmicScale[volume]);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in connect all multicast channels");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectToMulticastCh(string name, string remoteIP, int remotePort, int volume, string codec,
            bool isTalker, Dictionary<int, string> talkers, bool enableRecording, int device)
        {
            try
            {
                C9CodecType codecIdx = C9CodecType.G711_ULAW;
                // Maps display labels to codec types by exact, case-sensitive string match. Any
                // other value, including null, keeps the G711_ULAW default set just above.
                switch (codec)
                {
                    case "G.711-ulaw":
                        codecIdx = C9CodecType.G711_ULAW;
                        break;
                    case "G.722":
                        codecIdx = C9CodecType.G722;
                        break;
                    case "opus":
                        codecIdx = C9CodecType.OPUS;
                        break;
                }

                C9MulticastParam multicastParam;
                // isTalker chooses between the hoot talker and hoot listener modes. The talkers
                // dictionary and the recording flag are forwarded as given.
                var multicastType = isTalker ? MulticastType.C9_HOOT_TALKER : MulticastType.C9_HOOT_LISTEN;
                // For a null or empty codec the else branch passes G711_ULAW explicitly, which is
                // the same value the switch leaves for unmatched names. The two branches therefore
                // differ only when a recognised label was given.
                if (!string.IsNullOrEmpty(codec))
                {
                    multicastParam = new C9MulticastParam(name, remoteIP, remotePort,
                        multicastType, talkers, enableRecording, device, "87654321", 0, codecIdx, 0, 0);
                }
                else
                {
                    multicastParam = new C9MulticastParam(name, remoteIP, remotePort,
                        multicastType, talkers, enableRecording, device, "87654321", 0, C9CodecType.G711_ULAW, 0, 0);
                }

                // Always uses LogarithmicScale, even for "iCM" names, and has no range check. A
                // bad step or a missing gateway ends in the catch and returns -1.
                return _gateway.ConnectToMulticastCh(multicastParam, LogarithmicScale[volume]);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in connect to hoot channels");
            }

            return -1;
        }

        public int GetChOutputLevel(string broadcastCh)
        {
            try
            {
                // Makes the same native call as GetChannelOutputLevel and has the same silent
                // fallback of 0.
                return _gateway?.GetChOutputLevel(broadcastCh) ?? 0;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int DisconnectFromListenOnlyMulticastCh(string vcname)
        {
            try
            {
                // Calls the same native disconnect as DisconnectFromMulticastCh below; the two
                // differ only in their log text.
                return _gateway?.DisconnectFromMulticastCh(vcname) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception in " + vcname);
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int DisconnectFromMulticastCh(string vcname)
        {
            try
            {
                return _gateway?.DisconnectFromMulticastCh(vcname) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int Login(string authToken, ProxyInfo proxyInfo, string soPrimary, string lastName,
            string firstName, int userId, string sessionId, string firmName, int firmId, bool isRemote,
            string userStatus, string userVersion)
        {
            try
            {
                // ProxyInfo is turned into settings whose fields are spread across the native
                // login call. Note that authToken moves to the fourth native argument, after the
                // name fields, and that the product type is fixed to SoClassic.
                var proxySettings = ProxySettings.GetProxySettings(proxyInfo);
                return _gateway?.Login(soPrimary, lastName, firstName, authToken, userId, sessionId, firmName, firmId,
                           isRemote,
                           proxySettings.UseProxy, proxySettings.Address, proxySettings.Port, proxySettings.Username,
                           proxySettings.Password, userStatus, userVersion, C9ProductType.SoClassic) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception in _gateway login.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StartAudioEngine(bool redirect_audio_device, bool enableTls13)
        {
            try
            {
                // The audio driver type is always DEFAULT; only device redirection and the TLS 1.3
                // flag come from the caller.
                return _gateway?.StartAudioEngine(redirect_audio_device, C9AudioDriverType.DEFAULT, enableTls13) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception on StartAudioEngine.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public string[] GetAudioInputDeviceNames()
        {
            try
            {
                // Callers get an empty array both before Initialize and after a logged exception,
                // so they never receive null.
                return _gateway?.GetAudioInputDeviceNames() ?? new string[] { };
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on GetAudioInputDeviceNames");
            }

            return new string[] { };
        }

        [HandleProcessCorruptedStateExceptions]
        public WindowsAudioDevice[] GetAudioInputDevices()
        {
            try
            {
                // There is no ?? fallback here, so a missing gateway yields null. The empty array
                // is returned only after a logged exception, so callers must handle both null and
                // empty.
                return _gateway?.GetAudioInputDevices();
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on GetAudioInputDevices");
            }

            return new WindowsAudioDevice[]
            {
            };
        }

        [HandleProcessCorruptedStateExceptions]
        public string[] GetAudioOutputDeviceNames()
        {
            try
            {
                // Follows the same convention as the input names: an empty array, never null.
                return _gateway?.GetAudioOutputDeviceNames() ?? new string[] { };
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on GetAudioOutputDeviceNames");
            }

            return new string[] { };
        }

        [HandleProcessCorruptedStateExceptions]
        public WindowsAudioDevice[] GetAudioOutputDevices()
        {
            try
            {
                // Same as GetAudioInputDevices: null when no gateway exists, and an empty array
                // only after an exception.
                return _gateway?.GetAudioOutputDevices();
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on GetAudioOutputDevices");
            }
            return new WindowsAudioDevice[] { };
        }

        [HandleProcessCorruptedStateExceptions]
        public int AddLocalUserName(string uname, int attensionDb)
        {
            try
            {
                // The name and attenuation value are forwarded without checks; returns -1 on no
                // gateway or failure.
                return _gateway?.AddLocalUserName(uname, attensionDb) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {uname}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int AddLocalUserId(int id, int attensionDb)
        {
            try
            {
                // Behaves like AddLocalUserName, but keyed by a numeric id.
                return _gateway?.AddLocalUserId(id, attensionDb) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in AddLocalUserId{id}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int AddStunServer(string stunPrimary, string stunPrimaryUsername, string stunPrimaryPassword)
        {
            try
            {
                // The server address and credentials are passed through unchanged; the log message
                // omits them.
                return _gateway?.AddStunServer(stunPrimary, stunPrimaryUsername, stunPrimaryPassword) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on adding stun server.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int AddSecureStunServer(string stunPrimary, string stunPrimaryUsername, string stunPrimaryPassword)
        {
            try
            {
                // Same shape as AddStunServer but calls the secure native variant.
                return _gateway?.AddSecureStunServer(stunPrimary, stunPrimaryUsername, stunPrimaryPassword) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on adding stun secure server.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetUdpPortRange(int minPort, int maxPort)
        {
            try
            {
                // Neither the order nor the range of the ports is checked; the native status is
                // returned as is.
                return _gateway?.SetUDPPortRange(minPort, maxPort) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in setting udp port.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetUiCallId(string vcname, string ucid, string ts)
        {
            try
            {
                // The channel, call id and timestamp strings are forwarded unchanged.
                return _gateway?.SetUICallID(vcname, ucid, ts) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in set ui call id.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public sbyte[] PlayAudioHistory(PlayAudioHistoryFunc function, int timeSec, float volume)
        {
            try
            {
                // An empty sbyte array is the fallback for both a missing gateway and an
                // exception, so callers never get null.
                return _gateway?.PlayAudioHistory(function, timeSec, volume) ?? new sbyte[0];
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in playing audio history.");
            }

            return new sbyte[0];
        }

        [HandleProcessCorruptedStateExceptions]
        public int SubscribeToChannel(string vcname, int groupId, int volume, C9GlobalMuteType globalMute, bool privacyEnabled,
            bool audioHistoryEnabled,
            bool enableRecording)
        {
            // Applies the same range check as SetChannelOutputVolume: steps above the table length
            // throw to the caller, before any native call.
            if (volume > LogarithmicScale.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(volume));
            }

            try
            {
                var vol = vcname.StartsWith("iCM")
                    ? ConservativeLogarithmicScale[volume]
                    : LogarithmicScale[volume];
                // The group id is sent as its decimal string (12 becomes "12"). This overload
                // always passes false for the hoot-talker flag, so it matches the eight-argument
                // overload called with isHootTalker false.
                return _gateway?.SubscribeToCh(vcname, 
                    groupId.ToString(), 
                    vol, 
                    globalMute, 
                    privacyEnabled, 
                    audioHistoryEnabled, 
                    enableRecording, 
                    false) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in subscribing to channel {vcname}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SubscribeToChannel(string vcname, int groupId, int volume, C9GlobalMuteType globalMute, bool privacyEnabled,
            bool audioHistoryEnabled, bool enableRecording, bool isHootTalker)
        {
            if (volume > LogarithmicScale.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(volume));
            }

            try
            {
                var vol = vcname.StartsWith("iCM")
                    ? ConservativeLogarithmicScale[volume]
                    : LogarithmicScale[volume];
                // Identical to the overload above except that isHootTalker comes from the caller.
                return _gateway?.SubscribeToCh(vcname, 
                    groupId.ToString(), 
                    vol, 
                    globalMute, 
                    privacyEnabled, 
                    audioHistoryEnabled, 
                    enableRecording, 
                    isHootTalker) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in subscribing to channel {vcname}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SubscribeToMultipleChannels(IList<SubscribeItem> items, C9ButtonType type, C9GlobalMuteType globalMute,
            bool channelActive, bool micOn,
            int device, bool enableRecording)
        {
            // Every item's step is checked before the try. A null items list makes Any throw
            // ArgumentNullException to the caller, and an oversized step throws
            // ArgumentOutOfRangeException named "volume".
            if (items.Any(i => i.Volume > LogarithmicScale.Length))
            {
                throw new ArgumentOutOfRangeException("volume");
            }

            try
            {
                // ToArray runs the projection at once, so a negative step fails here inside the
                // try. The table is chosen by button type, not by name: step 30 gives 2.0 for
                // INBOUND and 4.0 otherwise. A null DialNum is sent as an empty string.
                var virtualChannels = items.Select(i => new C9VirtualChannelObject
                {
                    vcname = i.C9Ref,
                    groupId = i.ButtonGroupId.ToString(),
                    dialNum = i.DialNum ?? string.Empty,
                    volume = type == C9ButtonType.INBOUND
                        ? ConservativeLogarithmicScale[i.Volume]
                        : LogarithmicScale[i.Volume],
                    enableAudioHistory = i.EnableAudioHistory
                }).ToArray();
                // The array is built even when no gateway exists; the result is then -1.
                return _gateway?.SubscribeToMultipleVirtualChannels(virtualChannels, type, globalMute, channelActive,
                    micOn, device, enableRecording) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in subscribing to ring down channels.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int UnSetSharedObject(string vcname)
        {
            try
            {
                // Forwards the channel name; returns -1 when no gateway exists or the call throws.
                return _gateway?.UnSetSharedObject(vcname) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int UnSubscribeFromChannel(string vcname)
        {
            try
            {
                // Forwards the channel name; returns -1 when no gateway exists or the call throws.
                return _gateway?.UnSubscribeFromCh(vcname) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectToChannel(string[] vcname, bool pttenable)
        {
            try
            {
                // Returns -1 without a native call when no gateway exists or the name array is
                // null or empty. So when the catch runs, the array is non-null and string.Join has
                // names to log.
                return _gateway == null || vcname == null || !vcname.Any()
                    ? -1
                    : _gateway.ConnectToMultipleCh(vcname, pttenable);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {string.Join(",", vcname)}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectToChannel(string[] vcname, bool pttenable, AudioDeviceTarget device)
        {
            try
            {
                // Uses the same guard as the two-argument overload, and also passes the audio
                // device target and a fixed 16000 as the last argument.
                return _gateway == null || vcname == null || !vcname.Any()
                    ? -1
                    : _gateway.ConnectToMultipleCh(vcname, pttenable,
                        device,
                        16000);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {string.Join(",", vcname)}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectToChannelOnHandset(string vcname, bool pttenable, AudioDeviceTarget device)
        {
            try
            {
                // The handset variant fixes privacy off, the NORMAL hold type, and both mic-mute
                // and box flags false.
                return _gateway?.ConnectToCh(vcname, pttenable, false, HoldTypeEnum.NORMAL,
                    device, false, false) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType,
            AudioDeviceTarget device)
        {
            try
            {
                // The caller controls privacy and hold type, but mic-mute and box flags are always
                // false here.
                return _gateway?.ConnectToCh(vcname, pttenable, privacyEnable, holdType,
                    device, false, false) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}");
            }

            return -1;
        }

        /// <summary>
        /// This overload has no corrupted-state attribute, so on .NET Framework an access violation
        /// from native code is not caught here.
        /// </summary>
        public int ConnectToChannel(string vcname, bool pttenable, bool privacyEnable, HoldTypeEnum holdType,
            AudioDeviceTarget device, string dialDigits, bool muteMic, bool boxOn)
        {
            try
            {
                // Dial digits are stored with SetDialNumberOnly before ConnectToCh runs, so they
                // are already set when the connect call starts. Null or empty digits skip the
                // step. If that call throws, the connect is skipped and -1 is returned.
                if (!string.IsNullOrEmpty(dialDigits))
                {
                    _gateway?.SetDialNumberOnly(vcname, dialDigits);
                }

                return _gateway?.ConnectToCh(vcname, pttenable, privacyEnable, holdType,
                    device, muteMic, boxOn) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int DisconnectFromChannel(string vcname, bool clearHold)
        {
            try
            {
                // clearHold is forwarded as given; returns -1 when no gateway exists or the call
                // throws.
                return _gateway?.DisconnectFromCh(vcname, clearHold) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {vcname}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConfigureRecording(bool enable, string path, bool isStereo, bool isC9W)
        {
            try
            {
                // The recording path and flags are passed unchanged; the path is not resolved or
                // checked.
                return _gateway?.ConfigureRecording(enable, path, isStereo, isC9W) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in configuring recording.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public string ReadCallStatistics(string vcname, ReportType reportType, bool printLog)
        {
            try
            {
                // The report text is returned as produced; string.Empty stands for both no gateway
                // and failure.
                return _gateway?.ReadCallStatistics(vcname, reportType, printLog) ?? string.Empty;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in reading statistics.");
            }

            return string.Empty;
        }

        [HandleProcessCorruptedStateExceptions]
        public int PlayFileAsMicrophone(bool start, int device, string filename, bool loop, bool mix, float vol)
        {
            try
            {
                // Every argument is logged at info level before forwarding, even when no gateway
                // exists and the call then returns -1.
                _logService.Info(
                    $"PlayFileAsMicrophone: start: {start}, device: {device}, filename: {filename}, loop: {loop}, mix: {mix}, volume: {vol}");
                
                // Unlike PlayFileLocally, the file name goes through GetEntryPath before it is
                // handed to native code.
                return _gateway?.PlayFileAsMicrophone(start, device, filename.GetEntryPath(), loop, mix, vol) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in playing file as microphone.");
            }

            return -1;
        }

        /// <summary>
        /// There is no try block. Because the call is null-conditional, servers.ToArray() is not
        /// evaluated when no gateway exists, so -1 is returned even for a null sequence. Otherwise
        /// a null sequence throws ArgumentNullException, and native errors also reach the caller.
        /// </summary>
        public int SetGlobalStunServers(IEnumerable<C9StunServer> servers, int probingIntervalSec) 
            => _gateway?.SetGlobalStunServers(servers.ToArray(), probingIntervalSec) ?? -1;

        [HandleProcessCorruptedStateExceptions]
        public int PlayFileLocally(int device, string filename, bool loop, float vol, bool callback)
        {
            try
            {
                // The loop flag becomes a uint: true is sent as 0 and false as 1. The file name is
                // passed unchanged.
                return _gateway?.StartPlayFileLocally(device, filename, (uint)(loop ? 0 : 1), vol, callback) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in playing file locally.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StopPlayFileLocally(int device, int handler)
        {
            try
            {
                // Forwards the device and handler to the native stop call; returns -1 on no
                // gateway or failure.
                return _gateway?.StopPlayFileLocally(device, handler) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in stopping playing file locally.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int PlayFileLocallyEx(int device, string filename, bool loop, float vol, bool callback)
        {
            try
            {
                // Uses the same loop mapping as PlayFileLocally (true to 0, false to 1), but
                // resolves the file through GetEntryPath first.
                return _gateway?.StartPlayFileLocallyEx(device, filename.GetEntryPath(), (uint)(loop ? 0 : 1), vol, callback) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in playing file locally ex.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StopPlayFileLocallyEx(int handler)
        {
            try
            {
                // The Ex variant stops by handler alone, with no device argument.
                return _gateway?.StopPlayFileLocallyEx(handler) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in stopping playing file locally ex.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public string MoveToHandset(string c9RefNum, int device)
        {
            try
            {
                // Not null-conditional: before Initialize the exception is logged and an empty
                // string returned, the same as for any native failure.
                return _gateway.MoveToHandset(c9RefNum, device);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in move to handset c9refnum");
            }
            return string.Empty;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetMicVolume(int level, int device)
        {
            try
            {
                // Forwards level and device unchanged; returns -1 on no gateway or failure.
                return _gateway?.SetMicVolume(level, device) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in set mic volume.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetPrivacy(string c9RefNum, bool privacy)
        {
            try
            {
                // Forwards the privacy flag for the given reference; returns -1 on no gateway or
                // failure.
                return _gateway?.SetPrivacy(c9RefNum, privacy) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {c9RefNum}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int GetAudioInputLevel(int device)
        {
            try
            {
                // A missing gateway gives -1, but an exception gives 0 with nothing logged, so the
                // two failure cases return different values.
                return _gateway?.GetAudioInputLevel(device) ?? -1;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public int GetAudioOutputLevel(int device)
        {
            try
            {
                // Uses the same mixed fallback as GetAudioInputLevel: -1 with no gateway, a silent
                // 0 on exception.
                return _gateway?.GetAudioOutputLevel(device) ?? -1;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public bool GetExclusiveMode(bool isPlayback, AudioDeviceTarget device)
        {
            try
            {
                // Returns false for both no gateway and a logged exception, the same value as a
                // real "not exclusive" answer.
                return _gateway?.GetExclusiveMode(isPlayback, device) ?? false;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in GetExclusiveMode: {e.Message}");
            }

            return false;
        }

        [HandleProcessCorruptedStateExceptions]
        public int PlayWizardAudioClip(bool enable, int device)
        {
            try
            {
                // Forwards the enable flag and device; returns -1 on no gateway or failure.
                return _gateway?.PlayWizardAudioClip(enable, device) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in PlayWizardAudioClip on device {device}");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetAudioDeviceOptions(AudioDeviceTarget device, string[] parameters)
        {
            try
            {
                // The option strings are forwarded as one array without inspection.
                return _gateway?.SetAudioDeviceOptions(device, parameters) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in {device}");
            }

            return -1;
        }

        public void SetCheckDistortion(bool enable, C9FilterType filterType, double fc, double gain, double q, int device)
        {
            // Copies the caller's values into a filter parameter object; gain lands in the gaindB
            // field. There is no try here, so native exceptions reach the caller, and nothing
            // happens when no gateway exists.
            var filterParam = new C9FilterParams();
            filterParam.enable = enable;
            filterParam.type = filterType;
            filterParam.fc = fc;
            filterParam.gaindB = gain;
            filterParam.Q = q;

            _gateway?.SetDetectDistortion(filterParam, device);
        }

        public void SetLoudnessFilter(bool enable, C9FilterType filterType, TransmitFilterType txType, double fc,
            double gain, double q)
        {
            // Built the same way as in SetCheckDistortion, but sent to the transmit filter with
            // the transmit filter type.
            var filterParam = new C9FilterParams();
            filterParam.enable = enable;
            filterParam.type = filterType;
            filterParam.fc = fc;
            filterParam.gaindB = gain;
            filterParam.Q = q;

            _gateway?.SetTrasmitFilter(filterParam, txType);
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetWebsocketHeartbeatSec(int timeSec)
        {
            try
            {
                // The interval is forwarded unvalidated; returns -1 on no gateway or failure.
                return _gateway?.SetWebsocketHeartbeatSec(timeSec) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in setWebsocketHeartbeatSec {timeSec}.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StartBeepToneService(int duration, int frequency, int level, int interval, long server_time,
            AudioDeviceTarget device, bool record_only)
        {
            try
            {
                // The timing values, including the long server time, pass straight through to the
                // native beep tone service.
                return _gateway?.StartBeepToneService(duration, frequency, level, interval, server_time, device,
                           record_only) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in start beep tone service.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StopBeepToneService(AudioDeviceTarget device)
        {
            try
            {
                // Stops the beep tone for the given device target; returns -1 on no gateway or
                // failure.
                return _gateway?.StopBeepToneService(device) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in stop beep tone service.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StartChToneService(string vcName, string fileName, int level, int interval, long server_time)
        {
            try
            {
                // The tone file name is passed as given, without the GetEntryPath resolution used
                // by the playback methods.
                return _gateway?.StartChToneService(vcName, fileName, level, interval, server_time) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in start channel tone service.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int StopChToneService(string vcName)
        {
            try
            {
                // Stops the channel tone by name; returns -1 on no gateway or failure.
                return _gateway?.StopChToneService(vcName) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in stop channel tone service.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdateNTPTime(long serverTime)
        {
            try
            {
                // Has no return value, so a missing gateway or a logged failure is invisible to
                // the caller.
                _gateway?.UpdateNTPTime(serverTime);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in update NTP server time.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public int EnableBeepTone(int level, bool enableLocalBeepTone, int typeMask)
        {
            try
            {
                // The type mask is forwarded as a plain integer, without checks.
                return _gateway?.EnableBeepTone(level, enableLocalBeepTone, typeMask) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in enable beep tone.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int ConfigTurnPortMultiplex(ProxyInfo proxyInfo)
        {
            try
            {
                var proxySettings = ProxySettings.GetProxySettings(proxyInfo);
                // Chooses the native overload by UseProxy: with a proxy it passes address, port
                // and credentials, and without one it calls the parameterless form. Each branch
                // has its own ?? -1 for a missing gateway.
                return proxySettings.UseProxy
                    ? _gateway?.ConfigSharedPortAllocate(proxySettings.Address, proxySettings.Port,
                        proxySettings.Username, proxySettings.Password) ?? -1
                    : _gateway?.ConfigSharedPortAllocate() ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in enable firm line.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetJitterCapacity(int capacity)
        {
            try
            {
                // Casting int to an enum never fails in C#, so values that match no
                // C9JitterCapacity member reach native code unchanged.
                return _gateway?.SetJitterCapacity((C9JitterCapacity)capacity) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in SetJitterCapacity.");
            }

            return -1;
        }

        [HandleProcessCorruptedStateExceptions]
        public void SetOutputEqFilterGain(int eqPresent, AudioDeviceTarget device)
        {
            try
            {
                // Sends a freshly constructed C9FilterParams with default field values, a fixed 0,
                // and the device target cast to int alongside the preset value.
                var eqFilter = new C9FilterParams();

                if (_gateway != null)
                {
                    _gateway.SetOutputEqFilterGain(eqPresent, eqFilter, 0, (int)device);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in SetOutputEqFilterGain.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool IsAnyAudioConnected(string vcName)
        {
            try
            {
                // Not null-conditional, so before Initialize the exception is logged and false is
                // returned, the same as "no audio connected".
                return _gateway.IsAnyAudioConnected(vcName);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in IsAnyAudioConnected.");
            }

            return false;
        }

        [HandleProcessCorruptedStateExceptions]
        public void StartCdtConference(string baseVc, string target, string myPid, string mediaServerSid)
        {
            try
            {
                // The conference calls below use _gateway directly and return nothing. Any
                // failure, including a missing gateway, is only logged.
                _gateway.StartCdtConferece(baseVc, target, myPid, mediaServerSid);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in StartCdtConference.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void LeaveCdtConference(string baseVc, string target, string myPid, string mediaServerSid)
        {
            try
            {
                _gateway.LeaveCdtConference(baseVc, target, myPid, mediaServerSid);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in LeaveCdtConference.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void StopConference(string baseVc, string myPid, string mediaServerSid)
        {
            try
            {
                _gateway.StopConference(baseVc, myPid, mediaServerSid);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in StopConference.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void MuteConferencePeer(bool mute, string target, string myPid, string rmtPid, string mediaServerSid)
        {
            try
            {
                _gateway.MuteConferencePeer(mute, target, myPid, rmtPid, mediaServerSid);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception in MuteConferencePeer.");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetLocalMonitor(bool enable, int device)
        {
            try
            {
                // Forwards the enable flag and device; returns -1 on no gateway or failure.
                return _gateway?.SetLocalMonitor(enable, device) ?? -1;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Exception on GetAudioInputDevices");
            }

            return -1;
        }

        /// <summary>
        /// Expression-bodied forwards like this one have no try block and no null check. Native
        /// exceptions, and a NullReferenceException before Initialize, reach the caller directly.
        /// </summary>
        public int ConfigureQosService(int interval, int max_reconnect, bool enable_discard_detection)
            => _gateway.ConfigureQosService(interval, max_reconnect, enable_discard_detection);

        public int PlayTone(int freq, int levelq15, int duration, int direction, int device)
        {
            // A plain tone passes -1 in the first native argument. PlayDtmfTone below sends its
            // digit in that same slot to the same native method.
            return _gateway?.PlayTone(-1, freq, levelq15, duration, direction, device) ?? -1;
        }

        public int PlayDtmfTone(int digit, int freq, int levelq15, int duration, int direction, int device)
        {
            return _gateway?.PlayTone(digit, freq, levelq15, duration, direction, device) ?? -1;
        }

        public int SetBitrateControl(string vcname, C9BitrateCtrlMode mode, int bitrate) 
            => _gateway.SetBitrateControl(vcname, mode, bitrate);
        
        /// <summary>
        /// Forwards directly with no guard; exceptions propagate to the caller.
        /// </summary>
        public int setIceDebug(string vcname, string control)
            => _gateway.setIceDebug(vcname, control);

        public int SetMinimumPlayoutDelay(string vcname, string rmt_peer_id, int delay_ms)
            => _gateway.SetMinimumPlayoutDelay(vcname, rmt_peer_id, delay_ms);

        public int SetNetworkIgnorePrefixs(string[] prefixs)
            => _gateway.SetNetworkIgnorePrefixs(prefixs);

        public int SetPreConfigurationFlag(ulong flag)
            => _gateway.SetPreConfigurationFlag(flag);

        public int SetRecordingRotation(bool enable, int interval)
            => _gateway.SetRecordingRotation(enable, interval);

        public int StartLoopbackTest(C9LoopbackTestType type, string stunUrl, string stununame, string password, int duration_ms)
            => _gateway.StartLoopbackTest(type, stunUrl, stununame, password, duration_ms);

        public int UpdateSfuSocketId(string vcname, string socketId)
            => _gateway.UpdateSfuSocketId(vcname, socketId);

        public int UpdateSfuVcSet(string[] sfuArray)
            => _gateway.UpdateSfuVcSet(sfuArray);
        
        /// <summary>
        /// This member and the other NotImplementedException members below throw on every call, so
        /// callers of this implementation must not rely on them.
        /// </summary>
        public void StartStopReportDeviceLevel(bool start, AudioDeviceTarget device)
        {
            throw new NotImplementedException();
        }

        public void StartStopReportAudioLevel(bool start, AudioDeviceTarget device)
        {
            throw new NotImplementedException();
        }

        public void MediaReportAck(ulong timestamp)
        {
            throw new NotImplementedException();
        }

        public void StartPlayToneOnVDI(int tone, int repeat, AudioDeviceTarget device)
        {
            throw new NotImplementedException();
        }

        public void StopPlayToneOnVDI(AudioDeviceTarget device)
        {
            throw new NotImplementedException();
        }

        public bool IsCitrixAuthenticated()
        {
            throw new NotImplementedException();
        }

        public bool IsRpcConnected()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is not async, so the exception is thrown at the call rather than returned in
        /// a faulted Task.
        /// </summary>
        public Task FetchThinClientLogFiles()
        {
            throw new NotImplementedException();
        }

        public void SetEnableRpcRecovery(bool enable)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the native string directly; no guard, so failures propagate.
        /// </summary>
        public string RotateRecording(C9RecButtonType type, int device)
            => _gateway.RotateRecording(type, device);

        public string RotateRecordingChannelized(string c9RefNum, int device) 
            => _gateway.RotateRecordingChannelized(c9RefNum, device);

        public void EnableAdditionalRpcLogging(bool enable)
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// Returns the native result directly; no guard, so failures propagate.
		/// </summary>
		public string GetDefaultAudioDevice(bool input)
            => _gateway.GetDefaultAudioDevice(input);

        /// <summary>
        /// Raised only from OnHidDeviceDataEvent, which invokes it without a null check.
        /// </summary>
        public event HidDeviceDataEvent OnHidDeviceData;

        /// <summary>
        /// The int ids are cast to uint in pid, vid order for the singleton's Open. The HID methods
        /// work even if Initialize has not run.
        /// </summary>
        public int OpenHidDevice(int pid, int vid)
            => C9HidDevice.Instance.Open((uint)pid, (uint)vid);
        public void CloseHidDevice(int device)
            => C9HidDevice.Instance.Close(device);

        public void StartHidDeviceRead(int device)
            => C9HidDevice.Instance.StartReading(device);

        public void WriteToHidDevice(int device, byte[] data)
            => C9HidDevice.Instance.WriteData(device, data);
        /// <summary>
        /// Returns the singleton's bool as is.
        /// </summary>
        public bool StartStopHidDeviceEvent(bool start)
            => C9HidDevice.Instance.StartStopEvent(start);

        public void SetOutputDeviceWasapiForVDI(int outputDeviceWasapiValue)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Start and stop share StartStopKeepAlive; stopping passes an interval of 0.
        /// </summary>
        public bool StartHidKeepAlive(int device, int intervalSec)
            => C9HidDevice.Instance.StartStopKeepAlive(true, device, intervalSec);

        public bool StopHidKeepAlive(int device)
            => C9HidDevice.Instance.StartStopKeepAlive(false, device, 0);

        private void OnHidDeviceEvent(C9HidDevice.C9HidEventType eventType, uint pid, uint vid)
        {
            // Converts the callback arguments into a serialisable object: the event type as its
            // integer value, and the uint ids cast to int.
            HidDeviceEvent hidDeviceEvent = new HidDeviceEvent();
            hidDeviceEvent.type = (int)eventType;
            hidDeviceEvent.pid = (int)pid;
            hidDeviceEvent.vid = (int)vid;

            // Json.NET turns the object into a JSON string, which goes out through OnEvent under
            // the fixed name "OnHidDeviceEvent", alongside native gateway events.
            OnEvent.Invoke("OnHidDeviceEvent", JsonConvert.SerializeObject(hidDeviceEvent));
        }

        private void OnHidDeviceDataEvent(int device, byte[] data)
        {
            // The device number and byte buffer are forwarded as received, with no copy or
            // parsing.
            OnHidDeviceData.Invoke(device, data);
        }

        public AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade()
            => throw new NotImplementedException();

        public Dalmemex.String GetCloudHubFirmwareVersion()
            => throw new NotImplementedException();

        /// <summary>
        /// Being async, this method stores the NotImplementedException in the returned Task, where
        /// it surfaces on await; PushLcdHexFile works the same way.
        /// </summary>
        public async Task<bool> PushCpuHexFile(string fileLocation)
            => throw new NotImplementedException();

        public async Task<bool> PushLcdHexFile(string fileLocation)
            => throw new NotImplementedException();
        /// <summary>
        /// The talker map goes straight to native code; no guard, so exceptions propagate.
        /// </summary>
        public void SetTalkersForHoot(string vcname, Dictionary<int, string> talkers)
            => _gateway.SetTalkersForChannel(vcname, talkers);

        public void SetAudioRecordingSampleRate(int sampleRate)
            => _gateway.SetAudioRecordingSampleRate(sampleRate);

        public void EnableRecordingForChannel(string c9ref, bool enable)
            => _gateway.EnableRecordingForChannel(c9ref, enable);

        public int GetUsersStatus(string responseRef, string[] userIds) 
            => _gateway.GetUsersStatus(responseRef, userIds);

        public int SetUserStatus(string status) 
            => _gateway.SetUserStatus(status);

        public int SetFirmLineDefaultAudioDevice(int device)
            => _gateway.SetFirmLineDefaultAudioDevice(device);

        /// <summary>
        /// Each step is converted with the same "iCM" prefix rule as SetChannelOutputVolume. For
        /// example, {"iCM1": 25, "A": 25} becomes 1.5 and 1.8. There is no range check or try, so a
        /// step outside 0 to 30 throws IndexOutOfRangeException to the caller before any native
        /// call.
        /// </summary>
        public int SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap)
        {
            Dictionary<string, float> channelVolumeMapF = new Dictionary<string, float>();
            foreach (var kv in channelVolumeMap)
            {
                float vol = kv.Key.StartsWith("iCM")
                        ? ConservativeLogarithmicScale[kv.Value]
                        : LogarithmicScale[kv.Value];
                channelVolumeMapF.Add(kv.Key, vol);
            }

            // Before Initialize this throws NullReferenceException, but only after the whole map
            // has been converted.
            return _gateway.SetMultipleChannelOutputVolume(channelVolumeMapF);
        }

        public void UpdateLocalUsers(Dictionary<string, int> users)
        {
            // The user map is handed over unchanged; no guard, so exceptions propagate.
            _gateway.UpdateLocalUsers(users);
        }

        public void StartClientLogRotation(int fileSizeLimitInKb, int rotationTimeHr, int storeTimeDay)
        {
            // The size limit in KB, rotation hours and retention days are forwarded in that order
            // to the native log rotation.
            _gateway.StartLogRotation(fileSizeLimitInKb, rotationTimeHr, storeTimeDay);
        }

        public void ProcessAudioDeviceRedirectEvent(AudioDeviceRedirectEvent evt, string msg)
        {
            // The redirect event and message are forwarded with no guard; failures reach the
            // caller.
            _gateway.ProcessAudioDeviceRedirectEvent(evt, msg);
        }

        public bool SetAudioDevicePolicy(int device, AudioDevicePolicy policy)
        {
            // Returns the native bool directly, so a missing gateway throws rather than returning
            // false.
            return _gateway.SetAudioDevicePolicy(device, policy);
        }
    }
}
