/*
 * Exposes a table of native-callable callbacks to the C2CMediaProvider library and forwards each
 * callback as a gRPC call through one shared WelvoBex client. Each reply is turned back into the
 * integers, booleans and zero-terminated byte buffers the native side reads. The static
 * constructor wraps every handler in a delegate, writes their function pointers into a 26-slot
 * unmanaged table and registers that table once. SetGrpcClient and SuspendGrpcClient swap the
 * client, codec cache and cancellation source under _lock, and every callback gets the client
 * through GetGrpcClient, which can block while the client is suspended.
 */
using System;
using Dalmemex;
using System.Text;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;


using Empty = Dalmemex.Empty;

using DrameNix.Common.Components.Logging;
using C9Logging.Contracts;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// All members are static, so one client, one cancellation source and one registered table
    /// serve every connection id in the process. Client swaps go through _lock because every
    /// callback reads this shared state.
    /// </summary>
    public class C2CMediaProvider
    {
        /// <summary>
        /// Each delegate type fixes the Cdecl signature of one table slot. LPStr parameters arrive
        /// from native code as zero-terminated single-byte strings, and the marshaller converts
        /// them to .NET strings before the handler runs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnCreateConnectionT(int id, int device, [MarshalAs(UnmanagedType.LPStr)] string l_ip, ushort l_port);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnDeleteConnectionT(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnSetConnectionDestinationT(int id, [MarshalAs(UnmanagedType.LPStr)] string r_ip, ushort r_port, ushort r_rtcp_port);
        /// <summary>
        /// The return is marshalled as one byte (U1), so the native side receives a single byte
        /// holding 0 or 1, not a four-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        protected delegate bool OnIsDestinationSetT(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnStartRtpSendT(int id, [MarshalAs(UnmanagedType.LPStr)] string audio_codec, [MarshalAs(UnmanagedType.LPStr)] string dtmf_codec, int send_only);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnStartRtpReceiveT(int id, [MarshalAs(UnmanagedType.LPStr)] string audio_codec, [MarshalAs(UnmanagedType.LPStr)] string dtmf_codec, int receive_only);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnStopRtpSendT(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnStopRtpReceiveT(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        protected delegate bool OnIsSendingRtpT(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        protected delegate bool OnIsReceivingRtpT(int id);
        /// <summary>
        /// The caller owns buffer and states its size in length. OnGetStats writes into the buffer
        /// and keeps no reference to it after returning.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnGetStatsT(int id, IntPtr buffer, int length);
        /// <summary>
        /// ids points at num consecutive 32-bit integers. The function returns nothing, so the
        /// native caller cannot learn whether the conference request succeeded.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate void OnSetupSipConferenceT(IntPtr ids, int num, int device);
        /// <summary>
        /// name_buf is both input and output. The requested name is read from it, and the name in
        /// the reply is written back into it, within name_len bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnRecordChannelAudioT(int id, int enable, IntPtr name_buf, int name_len);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnMuteMicrophoneT(int id, int mute);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnMuteSpeakerT(int id, int mute);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnSetMicrophoneVolumeT(int id, float gain);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnSetSpeakerVolumeT(int id, float gain);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnPlayLocalAudioT(int device, [MarshalAs(UnmanagedType.LPStr)] string filename, int repeat, float gain);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnPlayRemoteAudioT(int id, [MarshalAs(UnmanagedType.LPStr)] string filename, int repeat, float gain);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnPlayInBandToneT(int device, int tone, int duration, float gain);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnPlayOutBandToneT(int id, int tone, int duration);
        /// <summary>
        /// name receives a zero-terminated string with no capacity given. samplerate and channels
        /// are written back through references.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnGetSupportedCodecT(int index, IntPtr name, ref int samplerate, ref int channels);
        /// <summary>
        /// addr receives a zero-terminated string. Its capacity is not passed, so the caller must
        /// size it for the longest answer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnLookupSourceInterfaceT([MarshalAs(UnmanagedType.LPStr)] string host, IntPtr addr);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate int OnGetRecordingConfigT();


        /// <summary>
        /// Library that exports registerC2CMediaHandler. The runtime binds to it on the first call,
        /// which happens inside the static constructor.
        /// </summary>
        private const string ImportedDllName = "C2CMediaProvider.dll";
        /// <summary>
        /// Shared gRPC client. It is null before the first SetGrpcClient, after SetGrpcClient(null)
        /// and while suspended. All writes happen under _lock.
        /// </summary>
        private static WelvoBex.WelvoBexClient _client;
        /// <summary>
        /// Codec list cached by the first OnGetSupportedCodec call. It is dropped whenever the
        /// client changes, so the next lookup asks the new client.
        /// </summary>
        private static CodecList _codecs;
        /// <summary>
        /// Monitor object for client swaps and for the Wait/PulseAll handshake between
        /// GetGrpcClient and SetGrpcClient.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// True only between SuspendGrpcClient and the next SetGrpcClient. While it holds and the
        /// client is null, callbacks block instead of failing.
        /// </summary>
        private static bool _suspended = false;
        /// <summary>
        /// Token source passed to every call, so cancelling it aborts calls in flight. A cancelled
        /// source cannot be reset, so SetGrpcClient creates a new one for each non-null client.
        /// </summary>
        private static System.Threading.CancellationTokenSource _c2cCancellationSrc = new CancellationTokenSource();
        /// <summary>
        /// Fallback returned by OnGetRecordingConfig whenever the remote value cannot be obtained.
        /// ConfigureRecording sets bit 0 for enable and bit 1 for stereo.
        /// </summary>
        private static int _recordingConfig = 0;

        /// <summary>
        /// Sent together with the table at registration.
        /// </summary>
        const UInt32 VERSION = 35783202;
        /// <summary>
        /// Total number of attempts, not extra retries. A callback makes at most two calls, and
        /// only gRPC failures use up an attempt.
        /// </summary>
        const int RETRY = 2;


        /// <summary>
        /// Kept in static fields so the delegates stay reachable for the life of the process. The
        /// native side holds only raw function pointers made from them, and a collected delegate
        /// would leave those pointers invalid.
        /// </summary>
        static OnCreateConnectionT _OnCreateConnection;
        static OnDeleteConnectionT _OnDeleteConnection;
        static OnSetConnectionDestinationT _OnSetConnectionDestination;
        static OnIsDestinationSetT _OnIsDestinationSet;
        static OnStartRtpSendT _OnStartRtpSend;
        static OnStartRtpReceiveT _OnStartRtpReceive;
        static OnStopRtpSendT _OnStopRtpSend;
        static OnStopRtpReceiveT _OnStopRtpReceive;
        static OnIsSendingRtpT _OnIsSendingRtp;
        static OnIsReceivingRtpT _OnIsReceivingRtp;
        static OnGetStatsT _OnGetStats;
        static OnSetupSipConferenceT _OnSetupSipConference;
        static OnRecordChannelAudioT _OnRecordChannelAudio;
        static OnMuteMicrophoneT _OnMuteMicrophone;
        static OnMuteSpeakerT _OnMuteSpeaker;
        static OnSetMicrophoneVolumeT _OnSetMicrophoneVolume;
        static OnSetSpeakerVolumeT _OnSetSpeakerVolume;
        static OnPlayLocalAudioT _OnPlayLocalAudio;
        static OnPlayRemoteAudioT _OnPlayRemoteAudio;
        static OnPlayInBandToneT _OnPlayInBandTone;
        static OnPlayOutBandToneT _OnPlayOutBandTone;
        static OnGetSupportedCodecT _OnGetSupportedCodec;
        static OnLookupSourceInterfaceT _OnLookupSourceInterface;
        static OnGetRecordingConfigT _OnGetRecordingConfig;

        /// <summary>
        /// Unmanaged block holding the 26 function pointers handed to the native library.
        /// </summary>
        private static IntPtr _handler;


        /// <summary>
        /// Hands the version and the pointer table to the native library, which afterwards calls
        /// back into this class through the table.
        /// </summary>
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void registerC2CMediaHandler(UInt32 version, IntPtr handler);

        /// <summary>
        /// Installs a client, or clears it with null, and wakes any callback waiting in
        /// GetGrpcClient. With a client, a fresh cancellation source is made so later calls do not
        /// start out cancelled. With null, the current source is cancelled so calls in flight end.
        /// Clearing _suspended in the null case makes waiters fall out of the loop and return null,
        /// so they report failure instead of waiting for a client that is not coming.
        /// </summary>
        public static void SetGrpcClient(WelvoBex.WelvoBexClient client)
        {
            lock (_lock)
            {
                _client = client;
                // Codecs may differ between clients, so the cache is emptied and refilled on the
                // next enumeration.
                _codecs = null;
                _suspended = false;
                if (_client != null)
                {
                    _c2cCancellationSrc = new CancellationTokenSource();
                }
                else
                {
                    _c2cCancellationSrc.Cancel();
                }
                // PulseAll wakes every thread blocked in GetGrpcClient's Monitor.Wait. Each woken
                // thread re-checks the loop condition after taking the lock again.
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Drops the client and marks it suspended, so later callbacks wait instead of failing, and
        /// cancels the token so calls in flight end with an RpcException. Trace: OnDeleteConnection
        /// is mid-call, the cancel makes it throw, retry drops from 2 to 1, and the second attempt
        /// blocks in GetGrpcClient. A later SetGrpcClient(c) pulses the lock, and that attempt runs
        /// on c with the new token. No pulse is needed here, since suspension only adds waiters.
        /// </summary>
        public static void SuspendGrpcClient()
        {
            lock (_lock)
            {
                _client = null;
                _codecs = null;
                _suspended = true;
                _c2cCancellationSrc.Cancel();
            }
        }

        /// <summary>
        /// Returns the current client, blocking only when there is none, the provider is suspended
        /// and wait is true. The 10-second timeout only makes the thread re-check; the loop keeps
        /// waiting until SetGrpcClient changes the state. When the provider is not suspended, a
        /// missing client returns null at once, and each caller turns that into -1, false or its
        /// fallback.
        /// </summary>
        private static WelvoBex.WelvoBexClient GetGrpcClient(bool wait = true)
        {
            lock (_lock)
            {
                // A while loop, not an if, because Wait also returns on timeout and the state must
                // be tested again each time.
                while (_client == null && _suspended && wait)
                {
                    Monitor.Wait(_lock, 10000);
                }

                return (_client);
            }
        }

        /// <summary>
        /// Builds the local recording flags that OnGetRecordingConfig returns when the remote call
        /// cannot answer. Stereo is recorded only when enable is true: (true, true) gives 3, (true,
        /// false) gives 1, and (false, true) gives 0.
        /// </summary>
        public static void ConfigureRecording(bool enable, bool isStereo, bool isC9W)
        {
            // Reset first so a call with enable false clears bits left by an earlier call.
            _recordingConfig = 0;
            if (enable)
            {
                _recordingConfig |= 0x1;
                if (isStereo)
                {
                    _recordingConfig |= 0x2;
                }
            }
        }

        /// <summary>
        /// Runs once before the class is first used, so registration happens the first time any
        /// member is touched, including SetGrpcClient. The registration steps are inside try, so a
        /// missing library is logged instead of escaping as a type initializer exception, which
        /// would make the class unusable.
        /// </summary>
        static C2CMediaProvider()
        {
            _OnCreateConnection = new OnCreateConnectionT(OnCreateConnection);
            _OnDeleteConnection = new OnDeleteConnectionT(OnDeleteConnection);
            _OnSetConnectionDestination = new OnSetConnectionDestinationT(OnSetConnectionDestination);
            _OnIsDestinationSet = new OnIsDestinationSetT(OnIsDestinationSet);

            _OnStartRtpSend = new OnStartRtpSendT(OnStartRtpSend);
            _OnStartRtpReceive = new OnStartRtpReceiveT(OnStartRtpReceive);
            _OnStopRtpSend = new OnStopRtpSendT(OnStopRtpSend);
            _OnStopRtpReceive = new OnStopRtpReceiveT(OnStopRtpReceive);
            _OnIsSendingRtp = new OnIsSendingRtpT(OnIsSendingRtp);
            _OnIsReceivingRtp = new OnIsReceivingRtpT(OnIsReceivingRtp);
            _OnGetStats = new OnGetStatsT(OnGetStats);
            _OnSetupSipConference = new OnSetupSipConferenceT(OnSetupSipConference);

            _OnRecordChannelAudio = new OnRecordChannelAudioT(OnRecordChannelAudio);
            _OnMuteMicrophone = new OnMuteMicrophoneT(OnMuteMicrophone);
            _OnMuteSpeaker = new OnMuteSpeakerT(OnMuteSpeaker);
            _OnSetMicrophoneVolume = new OnSetMicrophoneVolumeT(OnSetMicrophoneVolume);
            _OnSetSpeakerVolume = new OnSetSpeakerVolumeT(OnSetSpeakerVolume);

            _OnPlayLocalAudio = new OnPlayLocalAudioT(OnPlayLocalAudio);
            _OnPlayRemoteAudio = new OnPlayRemoteAudioT(OnPlayRemoteAudio);
            _OnPlayInBandTone = new OnPlayInBandToneT(OnPlayInBandTone);
            _OnPlayOutBandTone = new OnPlayOutBandToneT(OnPlayOutBandTone);

            _OnGetSupportedCodec = new OnGetSupportedCodecT(OnGetSupportedCodec);
            _OnLookupSourceInterface = new OnLookupSourceInterfaceT(OnLookupSourceInterface);
            _OnGetRecordingConfig = new OnGetRecordingConfigT(OnGetRecordingConfig);

            try
            {
                // Slot width is the pointer size. In a 64-bit process that is 8 bytes, giving a
                // 208-byte table with slot 25 at offset 200.
                int size = Marshal.SizeOf(typeof(IntPtr));
                _handler = Marshal.AllocHGlobal(26 * size);
                // Slot order is the contract with the native library: each index must match the
                // position where the native side looks for that callback.
                Marshal.WriteIntPtr(_handler, 0 * size, Marshal.GetFunctionPointerForDelegate(_OnCreateConnection));
                Marshal.WriteIntPtr(_handler, 1 * size, Marshal.GetFunctionPointerForDelegate(_OnDeleteConnection));
                Marshal.WriteIntPtr(_handler, 2 * size, Marshal.GetFunctionPointerForDelegate(_OnSetConnectionDestination));
                Marshal.WriteIntPtr(_handler, 3 * size, Marshal.GetFunctionPointerForDelegate(_OnIsDestinationSet));

                Marshal.WriteIntPtr(_handler, 4 * size, Marshal.GetFunctionPointerForDelegate(_OnStartRtpSend));
                Marshal.WriteIntPtr(_handler, 5 * size, Marshal.GetFunctionPointerForDelegate(_OnStartRtpReceive));
                Marshal.WriteIntPtr(_handler, 6 * size, Marshal.GetFunctionPointerForDelegate(_OnStopRtpSend));
                Marshal.WriteIntPtr(_handler, 7 * size, Marshal.GetFunctionPointerForDelegate(_OnStopRtpReceive));
                Marshal.WriteIntPtr(_handler, 8 * size, Marshal.GetFunctionPointerForDelegate(_OnIsSendingRtp));
                Marshal.WriteIntPtr(_handler, 9 * size, Marshal.GetFunctionPointerForDelegate(_OnIsReceivingRtp));
                Marshal.WriteIntPtr(_handler, 10 * size, Marshal.GetFunctionPointerForDelegate(_OnGetStats));
                Marshal.WriteIntPtr(_handler, 11 * size, Marshal.GetFunctionPointerForDelegate(_OnSetupSipConference));

                // Slots 12 and 13 hold null pointers, so the entries after them keep their
                // positions.
                Marshal.WriteIntPtr(_handler, 12 * size, IntPtr.Zero);
                Marshal.WriteIntPtr(_handler, 13 * size, IntPtr.Zero);

                Marshal.WriteIntPtr(_handler, 14 * size, Marshal.GetFunctionPointerForDelegate(_OnRecordChannelAudio));
                Marshal.WriteIntPtr(_handler, 15 * size, Marshal.GetFunctionPointerForDelegate(_OnMuteMicrophone));
                Marshal.WriteIntPtr(_handler, 16 * size, Marshal.GetFunctionPointerForDelegate(_OnMuteSpeaker));
                Marshal.WriteIntPtr(_handler, 17 * size, Marshal.GetFunctionPointerForDelegate(_OnSetMicrophoneVolume));
                Marshal.WriteIntPtr(_handler, 18 * size, Marshal.GetFunctionPointerForDelegate(_OnSetSpeakerVolume));
                Marshal.WriteIntPtr(_handler, 19 * size, Marshal.GetFunctionPointerForDelegate(_OnPlayLocalAudio));
                Marshal.WriteIntPtr(_handler, 20 * size, Marshal.GetFunctionPointerForDelegate(_OnPlayRemoteAudio));
                Marshal.WriteIntPtr(_handler, 21 * size, Marshal.GetFunctionPointerForDelegate(_OnPlayInBandTone));
                Marshal.WriteIntPtr(_handler, 22 * size, Marshal.GetFunctionPointerForDelegate(_OnPlayOutBandTone));

                Marshal.WriteIntPtr(_handler, 23 * size, Marshal.GetFunctionPointerForDelegate(_OnGetSupportedCodec));
                Marshal.WriteIntPtr(_handler, 24 * size, Marshal.GetFunctionPointerForDelegate(_OnLookupSourceInterface));
                Marshal.WriteIntPtr(_handler, 25 * size, Marshal.GetFunctionPointerForDelegate(_OnGetRecordingConfig));

                // Registration comes after every slot is written, so the native side never
                // receives a partly filled table.
                registerC2CMediaHandler(VERSION, _handler);
            }
            catch (Exception e)
            {

                LogService.Instance.Error(e, $"Exception in init C2CMediaProvider : {e}");
            }
        }


        /// <summary>
        /// Forwards a new connection's id, device and local address to the client and returns the
        /// integer in the reply. The callbacks below share this retry pattern: an RpcException
        /// costs one attempt and loops, while any other exception returns -1 at once. With RETRY at
        /// 2, two RpcExceptions in a row take retry from 2 to 1 to 0, the loop ends and -1 is
        /// returned.
        /// </summary>
        private static int OnCreateConnection(int id, int device, string l_ip, ushort l_port)
        {
            int retry = RETRY;


            while (retry > 0)
            {
                try
                {
                    // Fetched on every attempt, so a retry picks up a client installed by
                    // SetGrpcClient in between.
                    WelvoBex.WelvoBexClient client = GetGrpcClient();

                    if (client == null)
                    {
                        // A null client here means there is none and the provider is not
                        // suspended, so failing at once is the only option.
                        return (-1);
                    }

                    var req = new ConnectionReq();
                    req.Id = id;
                    req.Device = device;
                    req.LIp = l_ip;
                    req.LPort = l_port;

                    // No deadline is passed, so the call waits until it completes or the shared
                    // token is cancelled. Cancellation surfaces as an RpcException and uses up an
                    // attempt.
                    return (client.CreateConnection(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnCreateConnection : {ex}");
                    // Only gRPC failures are retried; any other exception is treated as final.
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            // Reached only after every attempt ended in an RpcException.
            return (-1);
        }

        /// <summary>
        /// Asks the client to delete the connection with this id and returns the reply's integer.
        /// It returns -1 when there is no client or every attempt fails, under the same retry rule
        /// as OnCreateConnection.
        /// </summary>
        private static int OnDeleteConnection(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();

                    if (client == null)
                    {
                        return (-1);
                    }

                    // The id travels in the generic Integer message, which several single-id
                    // callbacks below reuse.
                    var req = new Integer();
                    req.Data = id;

                    return (client.DeleteConnection(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnDeleteConnection : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Sends the remote RTP address and ports for a connection. The RTCP port is passed
        /// separately instead of being derived from r_port.
        /// </summary>
        private static int OnSetConnectionDestination(int id, string r_ip, ushort r_port, ushort r_rtcp_port)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new DestinationReq();
                    req.Id = id;
                    req.RIp = r_ip;
                    req.RPort = r_port;
                    req.RRtcpPort = r_rtcp_port;

                    return (client.SetConnectionDestination(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnSetConnectionDestination : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Boolean query: false stands both for "not set" and for any failure, so the native caller
        /// cannot tell the two apart.
        /// </summary>
        private static bool OnIsDestinationSet(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (false);
                    }

                    var req = new Integer();
                    req.Data = id;

                    return (client.IsDestinationSet(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnIsDestinationSet : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (false);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Starts sending with the named audio and DTMF codecs and returns the reply's integer.
        /// </summary>
        private static int OnStartRtpSend(int id, string audio_codec, string dtmf_codec, int send_only)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new StartReq();
                    req.Id = id;
                    req.AudioCodec = audio_codec;
                    req.DtmfCodec = dtmf_codec;
                    // Any nonzero value maps to true, so 1 and 2 both set Flag.
                    req.Flag = (send_only != 0);

                    return (client.StartRtpSend(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnStartRtpSend : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Receive-direction counterpart of OnStartRtpSend; the fourth argument also goes into Flag
        /// as nonzero-means-true.
        /// </summary>
        private static int OnStartRtpReceive(int id, string audio_codec, string dtmf_codec, int send_only)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new StartReq();
                    req.Id = id;
                    req.AudioCodec = audio_codec;
                    req.DtmfCodec = dtmf_codec;
                    req.Flag = (send_only != 0);

                    return (client.StartRtpReceive(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnStartRtpReceive : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Stops sending on the connection and returns the reply's integer, or -1 on no client or
        /// failure.
        /// </summary>
        private static int OnStopRtpSend(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new Integer();
                    req.Data = id;

                    return (client.StopRtpSend(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnStopRtpSend : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Stops receiving on the connection and returns the reply's integer, or -1 on no client or
        /// failure.
        /// </summary>
        private static int OnStopRtpReceive(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new Integer();
                    req.Data = id;

                    return (client.StopRtpReceive(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnStopRtpReceive : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Reports whether the connection is sending. False also covers no client and failure.
        /// </summary>
        private static bool OnIsSendingRtp(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (false);
                    }

                    var req = new Integer();
                    req.Data = id;

                    return (client.IsSendingRtp(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnIsSendingRtp : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (false);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Reports whether the connection is receiving. False also covers no client and failure.
        /// </summary>
        private static bool OnIsReceivingRtp(int id)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (false);
                    }

                    var req = new Integer();
                    req.Data = id;

                    return (client.IsReceivingRtp(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnIsReceivingRtp : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (false);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Copies the statistics string from the reply into the caller's buffer as UTF-8 with a
        /// terminating zero, and returns the byte count without the terminator. It passes false to
        /// GetGrpcClient so it never blocks while suspended, and it does not retry: any exception,
        /// gRPC or not, returns -1.
        /// </summary>
        private static int OnGetStats(int id, IntPtr buffer, int length)
        {
            try
            {
                WelvoBex.WelvoBexClient client = GetGrpcClient(false);
                if (client == null)
                {

                    return (-1);
                }

                var req = new Integer();
                req.Data = id;

                var jsonstr = client.GetStats(req, null, null, _c2cCancellationSrc.Token).Data;

                byte[] json = Encoding.UTF8.GetBytes(jsonstr);
                // One byte is kept for the terminator. With length 10, a 9-byte string fits and
                // returns 9, while a 10-byte string needs 11 and returns -1 with the buffer
                // untouched. Lengths count UTF-8 bytes, so a non-ASCII character takes more than
                // one.
                if ((json.Length + 1) > length)
                {
                    return (-1);
                }

                Marshal.Copy(json, 0, buffer, json.Length);
                // Writes the terminator right after the copied bytes, at offset json.Length.
                Marshal.WriteByte(buffer, json.Length, 0);

                return (json.Length);
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e, $"Exception in OnGetStats : {e}");
                return -1;
            }
        }

        /// <summary>
        /// Sends the list of connection ids and the device for a conference. Because it returns
        /// void, the loop uses break where the other callbacks return, and failures are only
        /// logged.
        /// </summary>
        private static void OnSetupSipConference(IntPtr ids, int num, int device)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        break;
                    }

                    var req = new ConferenceReq();
                    // Reads num 32-bit integers at 4-byte steps from ids; a num of 0 or less sends
                    // an empty list.
                    for (int i = 0; i < num; ++i)
                    {
                        req.Ids.Add(Marshal.ReadInt32(ids, i * sizeof(int)));
                    }
                    req.Device = device;

                    // The reply is ignored, so only an exception counts as failure.
                    client.SetupSipConference(req, null, null, _c2cCancellationSrc.Token);
                    break;
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnSetupSipConference : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Starts or stops recording one channel. When enabling, it reads the file name from
        /// name_buf, writes the client's returned name back into the same buffer with capacity
        /// still name_len, and returns the written byte count. When disabling, the buffer is
        /// neither read nor written and success returns 0. A negative Result from the client is
        /// returned unchanged.
        /// </summary>
        private static int OnRecordChannelAudio(int id, int enable, IntPtr name_buf, int name_len)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new RecordChannelReq();
                    req.Id = id;
                    req.Enable = enable;
                    if (enable != 0)
                    {
                        // The input is read up to the first zero byte, or all name_len bytes if
                        // there is none. With name_len 16 and bytes 'a','b','c',0,…, the name is
                        // "abc".
                        byte[] buf = new byte[name_len];
                        Marshal.Copy(name_buf, buf, 0, name_len);
                        int nul = Array.IndexOf(buf, (byte)0);
                        var name = Encoding.UTF8.GetString(buf, 0, nul < 0 ? name_len : nul);

                        req.Name = name;
                    }

                    RecordChannelRes reply = client.RecordChannelAudio(req, null, null, _c2cCancellationSrc.Token);
                    // Negative results return before the buffer is touched, so on error the input
                    // name stays in place.
                    if (reply.Result < 0)
                    {
                        return (reply.Result);
                    }

                    if (enable != 0)
                    {
                        byte[] json = Encoding.UTF8.GetBytes(reply.Name);
                        // Same capacity rule as OnGetStats: the reply name plus its terminator
                        // must fit in name_len bytes, or -1 is returned. With name_len 0 this
                        // check always fails.
                        if ((json.Length + 1) > name_len)
                        {
                            return (-1);
                        }

                        Marshal.Copy(json, 0, name_buf, json.Length);
                        Marshal.WriteByte(name_buf, json.Length, 0);

                        return (json.Length);
                    }
                    else
                    {
                        return (0);
                    }
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnRecordChannelAudio : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Sends the mute value for the connection's microphone as given and returns the reply's
        /// integer.
        /// </summary>
        private static int OnMuteMicrophone(int id, int mute)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new MuteReq();
                    req.Id = id;
                    req.Mute = mute;

                    return (client.MuteMicrophone(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnMuteMicrophone : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Sends the mute value for the connection's speaker as given and returns the reply's
        /// integer.
        /// </summary>
        private static int OnMuteSpeaker(int id, int mute)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new MuteReq();
                    req.Id = id;
                    req.Mute = mute;

                    return (client.MuteSpeaker(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnMuteSpeaker : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Passes gain through unchanged, with no range check, and returns the reply's integer.
        /// </summary>
        private static int OnSetMicrophoneVolume(int id, float gain)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new VolumeReq();
                    req.Id = id;
                    req.Gain = gain;

                    return (client.SetMicrophoneVolume(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnSetMicrophoneVolume : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Speaker-side counterpart of OnSetMicrophoneVolume, with gain likewise passed through
        /// unchecked.
        /// </summary>
        private static int OnSetSpeakerVolume(int id, float gain)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new VolumeReq();
                    req.Id = id;
                    req.Gain = gain;

                    return (client.SetSpeakerVolume(req, null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnSetSpeakerVolume : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Plays a file on a local device and returns the reply's integer. The device number
        /// travels in the request's Id field.
        /// </summary>
        private static int OnPlayLocalAudio(int device, string filename, int repeat, float gain)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new PlayAudioReq();
                    req.Id = device;
                    // Only the final path segment is sent, so "/x/y/tone.wav" becomes "tone.wav".
                    // A null filename becomes an empty string, because protobuf string fields
                    // reject null.
                    req.Filename = (filename == null) ? "" : System.IO.Path.GetFileName(filename);
                    req.Repeat = repeat;
                    req.Gain = gain;

                    return (client.PlayLocalAudio(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnPlayLocalAudio : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Plays a file toward the remote side of the connection, under the same filename rule as
        /// OnPlayLocalAudio.
        /// </summary>
        private static int OnPlayRemoteAudio(int id, string filename, int repeat, float gain)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new PlayAudioReq();
                    req.Id = id;
                    req.Filename = (filename == null) ? "" : System.IO.Path.GetFileName(filename);
                    req.Repeat = repeat;
                    req.Gain = gain;

                    return (client.PlayRemoteAudio(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnPlayRemoteAudio : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Plays an in-band tone on a device; the device number goes into Id as in
        /// OnPlayLocalAudio.
        /// </summary>
        private static int OnPlayInBandTone(int device, int tone, int duration, float gain)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new PlayToneReq();
                    req.Id = device;
                    req.Tone = tone;
                    req.Duration = duration;
                    req.Gain = gain;

                    return (client.PlayInBandTone(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnPlayInBandTone : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Sends an out-of-band tone on a connection. Gain is not set, so the request carries the
        /// message's default value.
        /// </summary>
        private static int OnPlayOutBandTone(int id, int tone, int duration)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var req = new PlayToneReq();
                    req.Id = id;
                    req.Tone = tone;
                    req.Duration = duration;

                    return (client.PlayOutBandTone(req, null, null, _c2cCancellationSrc.Token).Data);

                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnPlayOutBandTone : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Lets the native side walk the codecs by index. Indexes 0, 1 and so on each return 0 with
        /// the name, sample rate and channel count filled in. The first index at or past the end of
        /// the list returns -1. The list is fetched once per client and served from _codecs
        /// afterwards.
        /// </summary>
        private static int OnGetSupportedCodec(int index, IntPtr name, ref int samplerate, ref int channels)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    // Fetched on first use after each client change; an RpcException here leaves
                    // the cache null, so the retry fetches again.
                    if (_codecs == null)
                    {
                        _codecs = client.GetSupportedCodec(new Empty(), null, null, _c2cCancellationSrc.Token);
                    }

                    if (index >= _codecs.Codecs.Count)
                    {
                        return (-1);
                    }

                    samplerate = _codecs.Codecs[index].Samplerate;
                    channels = _codecs.Codecs[index].Channels;
                    byte[] n_name = Encoding.UTF8.GetBytes(_codecs.Codecs[index].Name);
                    // No capacity is passed in, so the caller's buffer must hold the UTF-8 name
                    // plus one zero byte.
                    Marshal.Copy(n_name, 0, name, n_name.Length);
                    Marshal.WriteByte(name, n_name.Length, 0);
                    return (0);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnGetSupportedCodec : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Sends host to the client's LookupSourceInterface and writes the returned string into
        /// addr as zero-terminated UTF-8, returning its byte length.
        /// </summary>
        private static int OnLookupSourceInterface(string host, IntPtr addr)
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        return (-1);
                    }

                    var n_host = new Dalmemex.String();
                    n_host.Data = host;

                    var name = client.LookupSourceInterface(n_host, null, null, _c2cCancellationSrc.Token).Data;
                    // An empty answer counts as failure and leaves addr unwritten.
                    if (name.Length <= 0)
                    {
                        return (-1);
                    }

                    byte[] n_name = Encoding.UTF8.GetBytes(name);
                    Marshal.Copy(n_name, 0, addr, n_name.Length);
                    Marshal.WriteByte(addr, n_name.Length, 0);
                    return (n_name.Length);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnLookupSourceInterface : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// Returns the recording flags from the client. It falls back to the local value set by
        /// ConfigureRecording when there is no client, on a non-gRPC exception, when both attempts
        /// fail, or at once when the server reports Unimplemented.
        /// </summary>
        private static int OnGetRecordingConfig()
        {
            int retry = RETRY;

            while (retry > 0)
            {
                try
                {
                    WelvoBex.WelvoBexClient client = GetGrpcClient();
                    if (client == null)
                    {
                        // Unlike the other callbacks, a missing client yields the local config
                        // instead of -1.
                        return (_recordingConfig);
                    }

                    return (client.GetRecordingConfig(new Empty(), null, null, _c2cCancellationSrc.Token).Data);
                }
                catch (Exception ex)
                {

                    LogService.Instance.Error(ex, $"Exception in OnGetRecordingConfig : {ex}");
                    if (ex is Grpc.Core.RpcException)
                    {
                        var e_ex = ex as Grpc.Core.RpcException;
                        // Unimplemented is not retried: it means the server lacks this method, so
                        // a second call would fail the same way.
                        if (e_ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
                        {
                            return (_recordingConfig);
                        }
                        retry = retry - 1;
                        continue;
                    }
                    else
                    {
                        return (_recordingConfig);
                    }
                }
            }

            // Reached after two RpcExceptions other than Unimplemented.
            return (_recordingConfig);
        }
    }
}
