/*
 * Drives a gRPC session with a remote media server that is reached through a VDI virtual channel.
 * Before each connection it sends JSON command packets over that channel to learn the server port,
 * certificate and AES key. It may also build a local relay proxy whose signalling messages are
 * shuttled over the same channel, then opens a gRPC channel and proves the token with an
 * encrypt-and-echo check. After StartClient and a successful StartRpcClient, the caller starts the
 * media, logging, HID and recording streams; each is a long-running task that reads or writes one
 * duplex call and passes data to the listener, to local files or to a blocking queue. A
 * channel-state monitor and the media reader post recovery rounds to a single-consumer queue, and
 * each round stops the streams, re-verifies the token, rebuilds the channel and resumes them.
 * After ten rounds or 45 seconds the client publishes a disconnect event that ends in a full stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

using C9Logging.Contracts;
using MineTra.Components.NativeAppBridge;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using C9UsbLibrary;
using Dalmemex;
using gRpcC9Lib;
using Grpc.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;

using BinaryData = Dalmemex.BinaryData;
using Boolean = Dalmemex.Boolean;
using Empty = Dalmemex.Empty;
using Metadata = Grpc.Core.Metadata;
using SslCredentials = Grpc.Core.SslCredentials;
using String = Dalmemex.String;

namespace MineTra.Components.Gateway.gRpc
{
    /// <summary>
    /// State is shared through plain fields by several background tasks: stream readers and
    /// writers, the handshake loop, the channel monitor and the recovery queue. The cancellation
    /// sources, the running flags and _channelId are the signals StopAllServices uses to end them,
    /// so any new loop should watch the same signals.
    /// </summary>
    public class C9RpcClient : IC9RpcClient
    {
        /// <summary>
        /// The response side carries recording chunks to StartRecordingResponse. The request side
        /// is only used by StopRecordingService, which writes one Empty message as a stop signal.
        /// </summary>
        private AsyncDuplexStreamingCall<Empty, RecordingData> _recordingService;
        /// <summary>
        /// Once a CancellationTokenSource is cancelled it stays cancelled, so
        /// RefreshCancellationToken replaces this one and the other per-service sources before
        /// services are restarted after a stop.
        /// </summary>
        private CancellationTokenSource _recordingResponseCancellationSrc = new CancellationTokenSource();
        private readonly IRecordingLocationService _recordingLocationService;
        /// <summary>
        /// Open recording files keyed by the file name the server sends. An entry is closed and
        /// removed when an empty chunk arrives for that name, when it has had no write for
        /// RecordingExpireSec, or when the recording service stops.
        /// </summary>
        private readonly Dictionary<string, RecordingFileEntry> _recordingCache = new Dictionary<string, RecordingFileEntry>();
        private Task _recordingReaderTask;
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// These three flags are the loop conditions of the media, logging and HID tasks.
        /// StopAllServices clears them before cancelling, and each service sets its own flag back
        /// to true when its stream is opened again.
        /// </summary>
        private bool _isMediaRunning = true;
        private bool _isLoggingRunning = true;
        private bool _isHidRunning = true;
        /// <summary>
        /// Not reassigned in this class, so the proxy is asked for a secure link whenever
        /// _useSecureRpc is true, and CreateClient then uses TLS on the loopback channel too.
        /// </summary>
        private bool _useSecureProxy = true;
        /// <summary>
        /// Media duplex call: MediaApi requests go out from StartRequest, and MediaCallback events
        /// come back to StartResponse.
        /// </summary>
        private AsyncDuplexStreamingCall<MediaApi, MediaCallback> _mediaService;
        /// <summary>
        /// Logging call whose responses are raw client log bytes written to rotating local files.
        /// StopAllServices writes one Empty on its request side before cancelling it.
        /// </summary>
        private AsyncDuplexStreamingCall<Empty, LogMessages> _loggingService;
        private AsyncDuplexStreamingCall<HidData, HidData> _hidService;
        private Task _responseReaderTask;
        private Task _requestTask;
        private Task _loggingTask;
        private Task _hidReadTask;
        private Task _hidWriteTask;
        private Task _handshakeTask;
        private readonly Random _random = new Random();
        /// <summary>
        /// Pending media API calls as (name, JSON arguments) pairs, filled by CallMediaApi and
        /// drained by StartRequest. The queue is cleared only on a full stop (shouldStopICA true),
        /// so calls queued during a recovery round are sent once the resumed stream is ready.
        /// </summary>
        private readonly BlockingCollection<Tuple<string, string>> _requestQueue;
        /// <summary>
        /// Pending HID writes as (device, bytes) pairs, filled by WriteToHidDevice and drained by
        /// StartWriteHidData. Unlike the media queue, StopAllServices never clears it.
        /// </summary>
        private readonly BlockingCollection<Tuple<int, Google.Protobuf.ByteString>> _hidWriteQueue;
        private Channel _channel;
        /// <summary>
        /// Generation counter for the gRPC channel. It is incremented on each channel creation in
        /// CreateClient and at the start of each StopAllServices. LogStateChanges and StartRequest
        /// capture it and quit once it differs, so loops tied to an older channel cannot act on a
        /// newer one.
        /// </summary>
        private int _channelId;
        private Dalmemex.WelvoBex.WelvoBexClient _client;
        private C9RpcClientListener _listener;
        private string _ip;
        private string _port;
        private CancellationTokenSource _requestCancellationSrc = new CancellationTokenSource();
        private CancellationTokenSource _hidCancellationSrc = new CancellationTokenSource();
        private CancellationTokenSource _loggingServiceCancellationSrc = new CancellationTokenSource();
        private CancellationTokenSource _handshakeCancellationSrc = new CancellationTokenSource();
        private readonly TimeSpan _requestTimeOut;
        /// <summary>
        /// Both ciphers are 256-bit AES in CBC mode with PKCS7 padding. The local key encrypts the
        /// token sent to Authenticate, and the remote key, received from the peer in the key
        /// exchange, decrypts the server's reply.
        /// </summary>
        private Aes _localAes;
        private Aes _remoteAes;
        /// <summary>
        /// _token is the token used for authentication and token verification. _tokenNew holds the
        /// latest value from UpdateAuthToken and becomes _token only after RedoHandShake completes
        /// a key exchange with it.
        /// </summary>
        private string _token;
        private string _tokenNew;
        /// <summary>
        /// PEM root certificate for SslCredentials, taken from the peer's reply in StartRpcClient,
        /// or read from cert.pem in the working directory when authentication is bypassed.
        /// </summary>
        private string _cert;
        private bool _citrixAvailable;
        private bool _authenticated;
        /// <summary>
        /// When true, the port is forced to 50051, the handshake loop returns at once, the
        /// certificate comes from cert.pem, and the authentication and token-verification steps are
        /// skipped.
        /// </summary>
        private bool _shouldBypassAuthentication;
        private bool _useSecureRpc;
        /// <summary>
        /// Read once from settings. When true, failures of key exchange, authentication and token
        /// verification are logged as warnings and the flow continues instead of logging off or
        /// failing.
        /// </summary>
        private bool _ignoreAuthFailure;
        private C9DataProxy _grpcProxy;
        /// <summary>
        /// Messages the local proxy wants delivered to its peer, added by RpcProxyOnSendToPeer in
        /// the order raised and drained in batches by the shuttle loop in CreateClient.
        /// </summary>
        private readonly BlockingCollection<Tuple<string, string>> _rpcProxyQueue;
        private CancellationTokenSource _rpcProxyCancellationSrc;
        /// <summary>
        /// Completed with true when the proxy reports state "open". It is cancelled through
        /// _rpcProxyCancellationSrc when proxy setup times out or the proxy reports "closed".
        /// </summary>
        private TaskCompletionSource<bool> _rpcProxyReadySrc;
        private bool _enableVdiLogging;
        /// <summary>
        /// When false, a channel failure or a closed media stream leads straight to AutomaticLogoff
        /// instead of a recovery round.
        /// </summary>
        private bool _enableGRpcRecovery = true;
        /// <summary>
        /// Starts as RecoveryFailed, so DoRecoveryOrLogoff ignores failures until StartRpcClient or
        /// a Ready channel state moves it to Connected.
        /// </summary>
        private RecoveryState _recoveryState = RecoveryState.RecoveryFailed;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAesUtilities _aesUtilities;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IProxyAdapter _proxyAdapter;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// A single consumer runs recovery actions one at a time. Each action blocks until its
        /// recovery round has finished.
        /// </summary>
        private readonly ActionBlock<Action> _recoveryActionQueue = new ActionBlock<Action>(f => f());
        /// <summary>
        /// Example: the first failing round at time T sets the deadline to T + 45 s. Rounds 2 to 10
        /// run only while _recoveryCount is at most 10 and the time is still before that deadline;
        /// otherwise the next round logs off.
        /// </summary>
        const int MaxRecoveryRetry = 10;
        const int MaxRecoveryTimeMSec = 45000;
        /// <summary>
        /// Set only by the first round of a recovery sequence and compared in UTC by later rounds.
        /// </summary>
        private DateTime _recoveryDeadline;
        private int _recoveryCount = 0;
        /// <summary>
        /// Bytes written to the current client log file; it triggers rotation once it passes
        /// 10,000,000 and is reset to zero on each rotation.
        /// </summary>
        private int _clientLogBytesRead = 0;

        /// <summary>
        /// The order of the members matters: DoRecoveryOrLogoff returns early for any state at or
        /// after WaitingForResponse, which means both WaitingForResponse and RecoveryFailed block a
        /// new round.
        /// </summary>
        private enum RecoveryState
        {
            Connected,
            Recoverying,
            WaitingForResponse,
            RecoveryFailed,
        }
        public bool Authenticated()
        {
            return _authenticated;
        }

        /// <summary>
        /// False when no channel exists, for example after StopAllServices has set _channel to
        /// null.
        /// </summary>
        public bool IsRpcConnected()
        {
            return _channel?.State == ChannelState.Ready;
        }
        
        /// <summary>
        /// Read by LogStateChanges and StartResponse each time they handle a failure, so a change
        /// takes effect at the next failure.
        /// </summary>
        public void SetEnableRpcRecovery(bool enable)
        {
            _enableGRpcRecovery = enable;
        }

        /// <summary>
        /// Dependencies and settings are captured here, but no connection is made; StartClient and
        /// StartRpcClient do that. The subscription at the end means that every AutomaticLogoff,
        /// which publishes the same event, ends in a full StopAllServices with shouldStopICA true.
        /// </summary>
        public C9RpcClient(
            ILogService logService,
            ITaskFactory taskFactory,
            IEventAggregator eventAggregator,
            IAesUtilities aesUtilities,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IRecordingLocationService recordingLocationService,
            IProxyAdapter proxyAdapter)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _eventAggregator = eventAggregator;
            _aesUtilities = aesUtilities;
            _recordingLocationService = recordingLocationService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _proxyAdapter = proxyAdapter;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            // VDI logging is read once here and can later be changed with EnableAdditionalLogging.
            // The auth-failure setting is fixed for the life of the instance.
            _enableVdiLogging = applicationSettingsCacheService.EnableVdiLogging;
            _ignoreAuthFailure = applicationSettingsCacheService.IgnoreVdiAuthenticationFailure;
            _requestQueue = new BlockingCollection<Tuple<string, string>>();
            _hidWriteQueue = new BlockingCollection<Tuple<int, Google.Protobuf.ByteString>>();

            // Bounds each single stream write in StartRequest and StartWriteHidData. A write that
            // takes longer is logged as a timeout, not retried.
            _requestTimeOut = TimeSpan.FromSeconds(30);
            // Keys and IVs are not set here: StartRpcClient generates the local pair, and the
            // remote pair is copied from the peer's reply.
            _localAes = Aes.Create();
            _localAes.KeySize = 256;
            _localAes.Mode = CipherMode.CBC;
            _localAes.Padding = PaddingMode.PKCS7;

            _remoteAes = Aes.Create();
            _remoteAes.KeySize = 256;
            _remoteAes.Mode = CipherMode.CBC;
            _remoteAes.Padding = PaddingMode.PKCS7;

            _rpcProxyQueue = new BlockingCollection<Tuple<string, string>>();

            // Native gRPC logging goes to grpclog.txt in the current working directory, and the
            // trace variables are set for the process.
            if (_enableVdiLogging)
            {
                Grpc.Core.GrpcEnvironment.SetLogger(new Grpc.Core.Logging.TextWriterLogger(new StreamWriter("grpclog.txt")));
                System.Environment.SetEnvironmentVariable("GRPC_TRACE", "all");
                System.Environment.SetEnvironmentVariable("GRPC_VERBOSITY", "DEBUG");
            }

            // The handler does not await StopAllServices, so the stop runs on after the publisher
            // returns.
            _eventAggregator.GetEvent<VdiClientDisconnectEvent>().Subscribe(() =>
            {
                StopAllServices(shouldStopICA: true, shouldWaitRequests: false);
            });
        }

        /// <summary>
        /// Subscribed to the virtual channel's StateChange in StartRpcClient and removed on a full
        /// stop. It acts only when availability flips, which is why the cached value is compared
        /// first.
        /// </summary>
        private void OnStateChange()
        {
            if (_citrixAvailable != VdiVirtualChannel.Instance.IsAvailable())
            {
                _citrixAvailable = VdiVirtualChannel.Instance.IsAvailable();
                if (_citrixAvailable)
                {
                    // Becoming available cuts short the hour-long wait in RedoHandShake, so keys
                    // and token are exchanged again right after the channel returns.
                    _handshakeCancellationSrc.Cancel();
                }
                _listener?.OnMediaCallback(_citrixAvailable ? "OnICAConnected" : "OnICADisconnected", "");
            }
        }

        /// <summary>
        /// Only stores the target; nothing connects until StartRpcClient, which may replace the
        /// port with the one the peer returns.
        /// </summary>
        public void StartClient(string ip, string port)
        {
            _ip = ip;
            _port = _shouldBypassAuthentication ? "50051" : port;
        }

        /// <summary>
        /// Runs for the life of the media service and periodically redoes the key exchange and
        /// re-authentication. Each cycle waits ReAuthenticateIntervalSec (3600 s) or until
        /// _handshakeCancellationSrc is cancelled by UpdateAuthToken, OnStateChange or
        /// StopAllServices. A cancel while media is still running starts the next cycle at once; a
        /// cancel after a stop ends the task.
        /// </summary>
        private async Task RedoHandShake()
        {
            if (_shouldBypassAuthentication)
            {
                return;
            }

            while (_isMediaRunning)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(ReAuthenticateIntervalSec), _handshakeCancellationSrc.Token);
                }
                catch (TaskCanceledException)
                {
                    if (_isMediaRunning)
                    {
                        // A cancelled source cannot be reused for the next Task.Delay, so a fresh
                        // one is created before looping.
                        _handshakeCancellationSrc = new CancellationTokenSource();
                    }
                    else
                    {
                        new LogEventBuilder(_logService).Message("Handshake Task has been cancelled.").Warn();
                        break;
                    }
                }

                // The exchange sends command 2 with a freshly generated local key and IV and the
                // latest _tokenNew. _token and both cipher pairs are replaced together only on
                // success, so a failed attempt leaves the previous token and keys in force.
                if (VdiVirtualChannel.Instance.IsReady())
                {
                    var localAes = Aes.Create();
                    localAes.KeySize = 256;
                    localAes.Mode = CipherMode.CBC;
                    localAes.Padding = PaddingMode.PKCS7;
                    localAes.GenerateKey();
                    localAes.GenerateIV();
                    var token = _tokenNew;
                    var localKey = localAes.Key;
                    var localIV = localAes.IV;
                    var tokenUpdated = false;

                    // Up to three attempts, each bounded by 5 s for the exchange plus a 5 s pause
                    // after a failure, so about 30 s at most before giving up.
                    for (var retry = 0; retry < 3; retry++)
                    {
                        var packet = new C9CtxAuthCmd
                        {
                            Command = 2,
                            Port = int.Parse(_port),
                            Token = token,
                            Key = localKey,
                            IV = localIV,
                            SessionId = VdiVirtualChannel.SessionID
                        };

                        // The virtual channel calls block, so they run on a worker and the caller
                        // waits at most 5 s. The lambda overwrites packet with the reply, so null
                        // afterwards means no reply was read.
                        var task = Task.Run(() =>
                        {
                            VdiVirtualChannel.Instance.Reset();
                            VdiVirtualChannel.Instance.WriteObjectAsJson(packet, typeof(C9CtxAuthCmd));
                            packet = (C9CtxAuthCmd)VdiVirtualChannel.Instance.ReadObjectFromJson(typeof(C9CtxAuthCmd), timeout: 5000);
                        });
                        
                        // A timed-out worker may still be running and may assign packet later. The
                        // attempt counts as failed either way, and the next attempt builds a new
                        // packet.
                        if (!task.Wait(TimeSpan.FromMilliseconds(5000)) || task.IsFaulted || packet == null)
                        {
                            new LogEventBuilder(_logService).Message("Handshake: Key exchange timed out.").Error();
                            
                            try
                            {
                                await Task.Delay(5000, _handshakeCancellationSrc.Token);
                            }
                            catch (TaskCanceledException)
                            {
                                if (_isMediaRunning)
                                {
                                    _handshakeCancellationSrc = new CancellationTokenSource();
                                }
                                else
                                {
                                    new LogEventBuilder(_logService).Message("Handshake Task has been cancelled.").Warn();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // The keys are installed only after the peer's reply is read, so the
                            // reply and the local keys belong to the same exchange.
                            _token = token;
                            _localAes.Key = localKey;
                            _localAes.IV = localIV;
                            _remoteAes.Key = packet.Key;
                            _remoteAes.IV = packet.IV;
                            tokenUpdated = true;
                            break;
                        }
                    }
                    
                    // When ignoring auth failures, the loop goes on to re-authenticate with the
                    // old token and keys.
                    if (!tokenUpdated)
                    {
                        if (!_ignoreAuthFailure)
                        {
                            new LogEventBuilder(_logService).Message("Handshake: Key exchange failure.")
                                .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Error();
                            AutomaticLogoff();
                            // This throw is outside the try below, so it ends RedoHandShake.
                            // StartMediaService, which awaits the handshake task together with the
                            // stream tasks, logs it.
                            throw new TimeoutException("Timeout in RedoHandShake.");
                        }
                        new LogEventBuilder(_logService).Message("Handshake: Key exchange failure.")
                            .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Warn();
                    }
                }

                // Re-authentication runs on every cycle, even when the channel was not ready and
                // no key exchange happened. Authenticate blocks this task on AuthenticateAsync for
                // up to 10 s per attempt.
                try
                {
                    var authenticated = false;
                    for (var retry = 0; retry < 2; retry++)
                    {
                        // don't set deadline here, this token may expire next hour
                        if (Authenticate())
                        {
                            authenticated = true;
                            break;
                        }
                        // retryCounter is logged as 2 after the first failure and 1 after the
                        // second.
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authentication attempt failed")
                            .Property("retryCounter", $"{2 - retry}").Warn();
                    }

                    if (!authenticated)
                    {
                        if (!_ignoreAuthFailure)
                        {
                            new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.")
                                .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Error();
                            throw new UnauthorizedAccessException("Authenticate failure");
                        }
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.")
                            .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Warn();
                    }
                }
                catch (Exception ex)
                {
                    // Both exceptions thrown by Authenticate and the UnauthorizedAccessException
                    // thrown above land here. Without ignoring auth failures, they trigger logoff
                    // and end the handshake task with the rethrow.
                    if (!_ignoreAuthFailure)
                    {
                        new LogEventBuilder(_logService).Message("Token refresh to media failure.")
                            .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Exception(ex).Error();
                        AutomaticLogoff();
                        throw;
                    }
                    new LogEventBuilder(_logService).Message("Token refresh to media failure.")
                        .Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Exception(ex).Warn();
                }
            }
        }

        /// <summary>
        /// Handler for the proxy's OnSendToPeer. The message is only queued here; the shuttle loop
        /// in CreateClient writes it over the virtual channel in the same order.
        /// </summary>
        private void RpcProxyOnSendToPeer(string type, string message)
        {
            new LogEventBuilder(_logService).Message("Rpc Client Proxy OnSendToPeer.").Property("type", type)
                .Property("message", message).Trace();
            _rpcProxyQueue.Add(new Tuple<string, string>(type, message)); // this may block, order matters
        }

        /// <summary>
        /// Handles the proxy's status events; only type "state" is acted on.
        /// </summary>
        private void RpcProxyOnStatus(string type, string status)
        {
            new LogEventBuilder(_logService).Message("Rpc Client Proxy OnStatus.").Property("type", type)
                .Property("status", status).Info();
            if (type == "state")
            {
                if (status == "open")
                {
                    // Completing the ready source releases the await in CreateClient. TrySetResult
                    // ignores a second "open" or one that arrives after a cancel.
                    _rpcProxyReadySrc?.TrySetResult(true);
                }
                else if (status == "closed")
                {
                    // Cancelling the setup source also stops the shuttle loop and, through the
                    // registration in CreateClient, cancels the ready source.
                    _rpcProxyCancellationSrc?.Cancel();
                    _grpcProxy?.StopProxy();
                }
            }
        }

        /// <summary>
        /// Detaches both handlers, so a proxy being replaced cannot add messages to the queue of
        /// its successor.
        /// </summary>
        private void RpcProxyClose(bool dispose = true)
        {
            if (_grpcProxy != null)
            {
                _grpcProxy.OnSendToPeer -= RpcProxyOnSendToPeer;
                _grpcProxy.OnStatus -= RpcProxyOnStatus;
                // dispose true drops the proxy, so the next CreateClient targets the remote
                // address directly. false only stops it and keeps the instance, and StartRecovery
                // then sees _grpcProxy != null and rebuilds with a proxy again.
                if (dispose)
                {
                    _grpcProxy.Dispose();
                    _grpcProxy = null;
                }
                else
                {
                    _grpcProxy.StopProxy();
                }
            }
        }

        /// <summary>
        /// Builds the gRPC channel and client, optionally through a relay proxy. With a proxy and a
        /// ready virtual channel, it asks the peer to create the server side (command 5),
        /// configures a local C9DataProxy with STUN servers, proxy settings and ICE debug, and
        /// starts it. It then shuttles signalling messages (command 6) until the proxy reports
        /// "open" or 10 s pass. Any failure on that path closes the proxy without disposing it and
        /// rethrows to the caller.
        /// </summary>
        private async Task CreateClient(bool withProxy, DateTime? deadline = null)
        {
            if (withProxy && VdiVirtualChannel.Instance.IsReady())
            {
                try
                {
                    var packetCreateProxy = new C9CtxCreateProxyCmd
                    {
                        Command = 5, // CMD_SESS_CREATE_PROXY
                        Port = int.Parse(_port),
                        Secure = _useSecureRpc && _useSecureProxy,
                    };

                    // Fresh sources and an empty queue are prepared before the new proxy is
                    // attached, so nothing from a previous setup leaks into this one.
                    _rpcProxyCancellationSrc = new CancellationTokenSource();
                    _rpcProxyReadySrc = new TaskCompletionSource<bool>();
                    _rpcProxyQueue.Clear();
                    RpcProxyClose();

                    _grpcProxy = new C9DataProxy(5, // CMD_SESS_CREATE_PROXY
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dalmemex_Technologies\\QuabeVia\\log"),
                        int.Parse(_port));
                    _grpcProxy.OnSendToPeer += RpcProxyOnSendToPeer;
                    _grpcProxy.OnStatus += RpcProxyOnStatus;

                    // Without Misc preferences, secure TURN stays off.
                    var secureTurn = false;
                    if (_userPreferenceCacheService.Misc != null)
                    {
                        secureTurn = _userPreferenceCacheService.Misc.EnableSecureTurn;
                    }
                    packetCreateProxy.SecureTurn = secureTurn;
                    var stunServers = new List<C9CtxCreateProxyCmd.StunServer> {};
                    // Each STUN entry goes both into the packet for the peer and into the local
                    // proxy, so both ends use the same servers. Stored passwords are encrypted and
                    // decrypted through _aesUtilities for each use.
                    foreach (var stunServer in _userInfoCacheService.Value.StunServers)
                    {
                        var s = new C9CtxCreateProxyCmd.StunServer();
                        s.Hostname = stunServer.Hostname;
                        s.Username = stunServer.Username;
                        s.Password = _aesUtilities.Decrypt(stunServer.Password);
                        stunServers.Add(s);
                        if (secureTurn)
                        {
                            _grpcProxy.AddSecureStunServer(
                                stunServer.Hostname, 
                                stunServer.Username,
                                _aesUtilities.Decrypt(stunServer.Password)
                                );
                        }
                        else
                        {
                            _grpcProxy.AddStunServer(
                                stunServer.Hostname,
                                stunServer.Username,
                                _aesUtilities.Decrypt(stunServer.Password)
                            );
                        }
                    }
                    packetCreateProxy.StunServers = stunServers.ToArray();
                    // A fixed https URI is used only to ask the system proxy which proxy would
                    // serve such a target.
                    var url = new Uri("https://gateway.example");
                    if (ConnectionProvider.CurrentProxy != null)
                    {
                        var proxy = ConnectionProvider.CurrentProxy.GetProxy(url);
                        // GetProxy returns the target itself when the system resolves to a direct
                        // connection, so that result is treated as no proxy.
                        if (proxy != null && proxy != url)
                        {
                            new LogEventBuilder(_logService).Message("Proxy found").Info();
                            packetCreateProxy.ProxyAddress = proxy.Host;
                            packetCreateProxy.ProxyPort = proxy.Port;
                            if (ConnectionProvider.NetworkCredential != null)
                            {
                                packetCreateProxy.ProxyUser = ConnectionProvider.NetworkCredential.UserName;
                                packetCreateProxy.ProxyPassword = ConnectionProvider.NetworkCredential.Password;
                            }
                        }
                        else
                        {
                            new LogEventBuilder(_logService).Message("Proxy resolved to a direct connection, ignored").Info();
                        }
                    }

                    // media proxy 
                    if (_proxyAdapter.ProxyInfo.EnableC9MediaRpcProxy)
                    {
                        new LogEventBuilder(_logService).Message("Media Proxy enabled").Info();
                        var mineTraProxy = ConnectionProvider.C9MediaRpcProxy?.GetProxy(url);
                        if (mineTraProxy != null && mineTraProxy != url)
                        {
                            new LogEventBuilder(_logService).Message("Media Proxy found").Info();
                            packetCreateProxy.ProxyAddress = mineTraProxy.Host;
                            packetCreateProxy.ProxyPort = mineTraProxy.Port;
                        }
                        else
                        {
                            new LogEventBuilder(_logService)
                                .Message("Media Proxy enabled but not valid, media will run with no proxy")
                                .Property("mediaProxyConfigured", $"{ConnectionProvider.C9MediaRpcProxy != null}")
                                .Property("mineTraRpcProxyAddress", _proxyAdapter.ProxyInfo.C9MediaRpcProxyAddress)
                                .Property("mineTraRpcProxyPort", $"{_proxyAdapter.ProxyInfo.C9MediaRpcProxyPort}")
                                .Info();
                            // An empty address and port 0 tell the code below, and the peer
                            // reading the packet, that no proxy is used.
                            packetCreateProxy.ProxyAddress = "";
                            packetCreateProxy.ProxyPort = 0;
                        }
                        packetCreateProxy.ProxyUser = "";
                        packetCreateProxy.ProxyPassword = "";
                    }
                    // proxy if configured
                    if (!string.IsNullOrEmpty(packetCreateProxy.ProxyAddress))
                    {
                        new LogEventBuilder(_logService).Message("Configuring proxy")
                            .Property("proxyAddress", packetCreateProxy.ProxyAddress)
                            .Property("proxyPort", $"{packetCreateProxy.ProxyPort}")
                            .Property("proxyUserSet", $"{!string.IsNullOrEmpty(packetCreateProxy.ProxyUser)}")
                            .Property("proxyPasswordSet", $"{!string.IsNullOrEmpty(packetCreateProxy.ProxyPassword)}")
                            .Info();
                        _grpcProxy.SetProxy(packetCreateProxy.ProxyAddress, packetCreateProxy.ProxyPort,
                            packetCreateProxy.ProxyUser, packetCreateProxy.ProxyPassword);
                    }

                    // Misc is read with the same null check used for secureTurn above.
                    if (_userPreferenceCacheService.Misc != null)
                    {
                        // IceDebug is set on both the packet and the local proxy only when Misc
                        // preferences exist.
                        packetCreateProxy.IceDebug = _userPreferenceCacheService.Misc.IceDebug;
                        _grpcProxy.SetIceDebug(_userPreferenceCacheService.Misc.IceDebug);
                    }

                    // The reply from the peer replaces packetCreateProxy, so the checks below read
                    // the peer's answer, not the request.
                    var task = Task.Run(() =>
                    {
                        VdiVirtualChannel.Instance.WriteObjectAsJson(packetCreateProxy, typeof(C9CtxCreateProxyCmd));
                        packetCreateProxy = (C9CtxCreateProxyCmd)VdiVirtualChannel.Instance.ReadObjectFromJson(typeof(C9CtxCreateProxyCmd), timeout: 5000);
                    });
                    // The delay is tied to the setup source, so a "closed" status during this wait
                    // also makes the delay win and is reported as a timeout.
                    if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromMilliseconds(5000), _rpcProxyCancellationSrc.Token)) != task)
                    {
                        throw new TimeoutException("Timeout in creating gRpc server proxy.");
                    }
                    // A negative port in the reply is how the peer reports that the server-side
                    // proxy could not be created.
                    if (task.IsFaulted || packetCreateProxy == null || packetCreateProxy.Port < 0)
                    {
                        throw new Exception("Failure to create gRpc server proxy.");
                    }
                    // The local proxy starts only after the peer's side exists.
                    if (!_grpcProxy.StartProxy(0))
                    {
                        throw new Exception("Failure to create gRpc client proxy.");
                    }

                    // Cancellation of the setup source also cancels the ready source, so the await
                    // below ends instead of hanging when the proxy never opens.
                    _rpcProxyCancellationSrc.Token.Register(() =>
                    {
                        _rpcProxyReadySrc.TrySetCanceled(_rpcProxyCancellationSrc.Token);
                    });
                    // The 10 s limit covers the signalling exchange from this point until the
                    // proxy reports "open".
                    _rpcProxyCancellationSrc.CancelAfter(10000);

                    // Each pass sends one command 6 packet to the peer and reads its reply. Queued
                    // messages are included: it waits up to 100 ms for the first, then takes the
                    // rest without waiting. The reply's messages go to the local proxy. With
                    // nothing queued, an empty packet still goes out, so the peer's messages are
                    // polled too.
                    task = Task.Run(() =>
                    {
                       while (!_rpcProxyCancellationSrc.IsCancellationRequested)
                        {
                            var packet = new C9CtxInitProxyCmd { Command = 6 }; // CMD_SESS_INIT_PROXY
                            // A cancel during TryTake throws OperationCanceledException and ends
                            // this worker; nothing awaits it.
                            if (_rpcProxyQueue.TryTake(out var t, 100, _rpcProxyCancellationSrc.Token))
                            {
                                var messages = new List<C9CtxInitProxyCmd.ProxyMessage> { };
                                var m = new C9CtxInitProxyCmd.ProxyMessage {Type = t.Item1, Message = t.Item2};
                                messages.Add(m);
                                while (_rpcProxyQueue.TryTake(out t, 0, _rpcProxyCancellationSrc.Token))
                                {
                                    // ProxyMessage is a struct, so each Add stores a copy of m,
                                    // and refilling its fields for the next message does not
                                    // change entries already added.
                                    m.Type = t.Item1;
                                    m.Message = t.Item2;
                                    messages.Add(m);
                                }
                                packet.Messages = messages.ToArray();
                            }

                            if (!_rpcProxyCancellationSrc.IsCancellationRequested)
                            {
                                VdiVirtualChannel.Instance.WriteObjectAsJson(packet, typeof(C9CtxInitProxyCmd));
                                packet = (C9CtxInitProxyCmd)VdiVirtualChannel.Instance.ReadObjectFromJson(typeof(C9CtxInitProxyCmd), timeout: 5000);
                                // Messages from the peer are passed to the local proxy in the
                                // order the reply lists them.
                                if (packet != null && packet.Messages != null)
                                {
                                    foreach (var m in packet.Messages)
                                    {
                                        _grpcProxy.OnMessageFromPeer(m.Type, m.Message);
                                    }
                                }
                            }
                        }
                    });

                    // If the ready source is cancelled, this await throws TaskCanceledException,
                    // which the catch below logs before closing the proxy and rethrowing.
                    await _rpcProxyReadySrc.Task.ConfigureAwait(false);
                    _rpcProxyCancellationSrc.Cancel();
                    // The shuttle has already been stopped by the Cancel above, whatever the
                    // outcome.
                    if (!_rpcProxyReadySrc.Task.IsCompleted || _rpcProxyReadySrc.Task.IsCanceled) 
                    {
                        throw new TimeoutException("Wait gRpc proxy ready timeout.");
                    }
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("CreateClient failure.").Exception(ex).Error();
                    // withProxy is always true on this path, so the proxy is stopped but kept.
                    RpcProxyClose(!withProxy);
                    throw;
                }
            }
            else
            {
                // If withProxy is true but the channel is not ready, an existing proxy is only
                // stopped and kept, so the address below still points at 127.0.0.1. If withProxy
                // is false, the proxy is disposed and the direct address is used.
                RpcProxyClose(!withProxy);
            }

            var address = _grpcProxy == null ? $"{_ip}:{_port}" : $"127.0.0.1:{_port}";
            new LogEventBuilder(_logService).Message("Gateway gRPC Client.").Property("address", address ?? "").Property("action", "starting").Info();
            
            // Keepalive timing comes from user preferences. With ping-always set, pings are
            // allowed without active calls and max_pings_without_data is 0; otherwise
            // permit_without_calls is 0 and at most 2 pings are sent without data.
            var rpc_ping_always = _applicationSettingsCacheService.TempRpcallowpingalways;
            var options = new List<ChannelOption>
            {
                new ChannelOption("grpc.keepalive_time_ms", _userPreferenceCacheService.General.KeepAliveTimeMs),
                new ChannelOption("grpc.keepalive_timeout_ms", _userPreferenceCacheService.General.KeepAliveTimeoutMs),
                new ChannelOption("grpc.keepalive_permit_without_calls", (rpc_ping_always != false) ? 1 : 0),
                new ChannelOption("grpc.http2.max_pings_without_data", (rpc_ping_always == false) ? 2 : 0),
            };
            // TLS is used when secure RPC is on and the channel is either direct or through a
            // secure proxy. Secure RPC through an insecure proxy, and non-secure RPC, use insecure
            // credentials. Every branch bumps _channelId so monitors of older channels stop.
            if (_useSecureRpc)
            {
                if (_grpcProxy == null || _useSecureProxy)
                {
                    if (_shouldBypassAuthentication)
                    {
                        // In bypass mode the root certificate comes from cert.pem in the working
                        // directory instead of the peer's reply.
                        _cert = System.IO.File.ReadAllText("cert.pem");
                    }
                    var sslCredentials = new SslCredentials(_cert);
                    _channel = new Channel(address, sslCredentials, options);
                    _channelId++;
                }
                else
                {
                    _channel = new Channel(address, ChannelCredentials.Insecure, options);
                    _channelId++;
                }
            }
            else
            {
                _channel = new Channel(address, ChannelCredentials.Insecure, options);
                _channelId++;
            }
            // A new client is made for every channel; callers pass it to C2CMediaProvider once
            // authentication succeeds.
            _client = new Dalmemex.WelvoBex.WelvoBexClient(_channel);
        }

        /// <summary>
        /// Fully stops any earlier session, then builds a new one: key exchange over the virtual
        /// channel, CreateClient, two authentication attempts, then the client is handed to
        /// C2CMediaProvider and the channel monitor is started. It returns false on cancellation,
        /// authentication failure or any exception, and true only when the client is ready for the
        /// Start*Service calls.
        /// </summary>
        public async Task<bool> StartRpcClient(string authToken,
            CancellationTokenSource tokenSource, bool withProxy)
        {
            new LogEventBuilder(_logService).Message("StartRpcClient: Stop all before starting.").Info();
            await StopAllServices(shouldStopICA: true, shouldWaitRequests:false);
            // Both tokens are set, so RedoHandShake's first exchange reuses this token until
            // UpdateAuthToken supplies a new one.
            _token = _tokenNew = authToken;
            try
            {
                // A setting of 0 means "use the default". Example: 0 and 0 give an 8000 ms
                // keepalive interval and a 25000 ms keepalive timeout.
                int timeMs = (_applicationSettingsCacheService.RpcKeepAliveTimeMs == 0) ? 8000 : _applicationSettingsCacheService.RpcKeepAliveTimeMs;
                int timeoutMs = (_applicationSettingsCacheService.RpcKeepAliveTimeoutMs == 0) ? 25000 : _applicationSettingsCacheService.RpcKeepAliveTimeoutMs;
                new LogEventBuilder(_logService).Message("Grpc Keep Alive Settings.")
                    .Property("KeepAliveTimeMs", $"{timeMs}")
                    .Property("KeepAliveTimeoutMs", $"{timeoutMs}")
                    .Info();
                bool allowPingSpike = _applicationSettingsCacheService.TempRpcallowpingspike;
                bool allowPingAlways = _applicationSettingsCacheService.TempRpcallowpingalways;
                int pingInterval = _applicationSettingsCacheService.TempRpcpinginterval;

                // The channel is reset before availability is read, so the cached flag used by
                // OnStateChange starts from fresh state.
                VdiVirtualChannel.Instance.Reset();
                _citrixAvailable = VdiVirtualChannel.Instance.IsAvailable();

                if (VdiVirtualChannel.Instance.IsReady())
                {
                    // The full stop at the start removed any earlier subscription, so repeated
                    // starts do not add duplicate handlers.
                    VdiVirtualChannel.Instance.StateChange += OnStateChange;
                    // After a restart, the version is polled up to three times, 500 ms apart, with
                    // a 5 s read timeout each.
                    if (_applicationSettingsCacheService.TempRpcrestart)
                    {
                        VdiVirtualChannel.Instance.Restart(_applicationSettingsCacheService.TempRpcdebug);
                        var retry = 3;
                        // retry counts down 3, 2, 1; a non-null version breaks out with retry
                        // still above 0. Three null versions leave retry at 0, which throws the
                        // timeout below.
                        for (; retry > 0; retry--)
                        {
                            await Task.Delay(500, tokenSource.Token);
                            if (tokenSource.IsCancellationRequested)
                            {
                                return false;
                            }
                            VdiVirtualChannel.Instance.Reset();
                            var ver = VdiVirtualChannel.Instance.GetVersion(5000);
                            if (ver != null)
                            {
                                break;
                            }
                        }
                        // The timeout is caught below, logged, and turned into a false return.
                        if (retry <= 0)
                        {
                            throw new TimeoutException("Timeout in restart MediaService.");
                        }
                        VdiVirtualChannel.Instance.Reset();
                    }

                    // A new local key and IV for each session; the same pair is sent to the peer
                    // and used by AuthenticateAsync.
                    _localAes.GenerateKey();
                    _localAes.GenerateIV();
                    // Command 1 carries the token, the local key and IV, the target IP and
                    // session, and the gRPC options the peer applies. Example: with pingInterval 0
                    // and timeMs 8000, min_ping_interval_without_data_ms is 8000; allowing ping
                    // spikes sets max_ping_strikes to 0, otherwise 2.
                    var packet = new C9CtxAuthCmd
                    {
                        Command = 1,
                        Port = int.Parse(_port),
                        Token = _token,
                        Key = _localAes.Key,
                        IV = _localAes.IV,
                        Secure = true,
                        IP = _ip,
                        SessionId = VdiVirtualChannel.SessionID,
                        Options = new[]
                        {
                            new C9CtxAuthCmd.GRPCOption
                                {Option = "grpc.keepalive_time_ms", Value = timeMs},
                            new C9CtxAuthCmd.GRPCOption
                                {Option = "grpc.keepalive_timeout_ms", Value = timeoutMs},
                            new C9CtxAuthCmd.GRPCOption { Option = "grpc.http2.min_ping_interval_without_data_ms", 
                                Value = (pingInterval > 0 ? pingInterval : timeMs) },
                            new C9CtxAuthCmd.GRPCOption
                                { Option = "grpc.http2.min_time_between_pings_ms", Value = 1000 },
                            new C9CtxAuthCmd.GRPCOption
                                { Option = "grpc.http2.max_ping_strikes", Value = (allowPingSpike ? 0 : 2) },
                            new C9CtxAuthCmd.GRPCOption
                            {
                                Option = "grpc.keepalive_permit_without_calls",
                                Value = (allowPingAlways != false ? 1 : 0)
                            },
                            new C9CtxAuthCmd.GRPCOption
                            {
                                Option = "grpc.http2.max_pings_without_data",
                                Value = (allowPingAlways == false ? 2 : 0)
                            }
                        }
                    };
                    // The flag is set only when the 10 s delay finishes without cancellation. If
                    // the caller's token is cancelled, the continuation sees IsCanceled and leaves
                    // the flag false, and the check below returns false.
                    var taskExpired = false;
                    var task = _taskFactory.StartNew(() =>
                    {
                        VdiVirtualChannel.Instance.WriteObjectAsJson(packet, typeof(C9CtxAuthCmd));
                        // GetVersion take longer on NETSCALER STA
                        packet = (C9CtxAuthCmd)VdiVirtualChannel.Instance.ReadObjectFromJson(typeof(C9CtxAuthCmd), timeout: 8000);
                    });
                    // WhenAny waits for either the exchange or the delay's continuation, so this
                    // step takes at most about 10 s even if the channel read blocks longer.
                    await _taskFactory.WhenAny(task, _taskFactory.Delay(TimeSpan.FromSeconds(10), tokenSource.Token)
                        .ContinueWith(r=>{if (!r.IsCanceled)taskExpired = true;}));
                    if (tokenSource.IsCancellationRequested)
                    {
                        return false;
                    }
                    // A null packet means the worker has not stored a reply, either because the
                    // read timed out or because it is still running.
                    if (taskExpired || packet == null)
                    {
                        new LogEventBuilder(_logService).Message("StartMediaService: JSON operations in C9RpcClient timed out.").Error();
                        throw new TimeoutException("Timeout in StartMediaService.");
                    }
                    // The peer's reply decides secure mode, the port the gRPC channel uses, the
                    // certificate and the remote key, and these values stay in effect for later
                    // recovery rounds.
                    _useSecureRpc = packet.Secure;
                    _port = packet.Port.ToString();
                    _cert = packet.Cert;
                    _remoteAes.Key = packet.Key;
                    _remoteAes.IV = packet.IV;
                }

                // Without a ready virtual channel, no exchange happens, and CreateClient uses the
                // port from StartClient and the keys and certificate already held.
                await CreateClient(withProxy).ConfigureAwait(false);

                if (!_shouldBypassAuthentication)
                {
                    // Two attempts; retryCounter is logged as 1 after the first failure and 0
                    // after the second.
                    _authenticated = false;
                    for (var retry = 0; retry < 2; retry++)
                    {
                        if (await AuthenticateAsync(tokenSource:tokenSource))
                        {
                            _authenticated = true;
                            break;
                        }
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authentication attempt failed.")
                            .Property("retryCounter", $"{1 - retry}").Warn();
                    }
                    if (!_authenticated)
                    {
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Property("citrixState",
                            $"{VdiVirtualChannel.Instance.GetConnectState()}").Error();
                        return false;
                    }
                }

                // Recovery counters are reset here, so failures of this new channel start a fresh
                // recovery sequence.
                C2CMediaProvider.SetGrpcClient(_client);
                _recoveryState = RecoveryState.Connected;
                _recoveryCount = 0;
                // The monitor blocks its thread for the life of the channel, recursing at each
                // state change, so it is started on its own task and not awaited.
                Task.Factory.StartNew(() => { LogStateChanges(_channelId, _channel.State); });
            }
            catch (RpcException ex)
            {
                // Any failure leaves the previous state as it is and reports false; the caller
                // decides whether to retry.
                new LogEventBuilder(_logService).Message("Start gRPC Client failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
                return false;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Start gRPC Client failure.").Exception(ex).Error();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Must run before services are restarted after a stop, because StopAllServices cancels
        /// these sources and a loop started with a cancelled token would end at once. The proxy
        /// setup source is not included; CreateClient makes its own.
        /// </summary>
        public void RefreshCancellationToken()
        {
            _requestCancellationSrc = new CancellationTokenSource();
            _loggingServiceCancellationSrc = new CancellationTokenSource();
            _handshakeCancellationSrc = new CancellationTokenSource();
            _recordingResponseCancellationSrc = new CancellationTokenSource();
            _hidCancellationSrc = new CancellationTokenSource();
        }

        /// <summary>
        /// Starts or resumes the media stream, then runs the request writer, the response reader
        /// and the handshake loop until all three end. Exceptions from them, such as the one
        /// StartResponse throws when the stream closes while media is still running, are logged
        /// here and not rethrown.
        /// </summary>
        public async Task StartMediaService(bool isResume)
        {
            try // still invoked for v2 to disable some logging
            {
                var enableAdditionalLogging = new Boolean {Data = _enableVdiLogging};
                _client.EnableAdditionalLogging(enableAdditionalLogging, cancellationToken:_requestCancellationSrc.Token);
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("EnableAdditionalLogging failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("EnableAdditionalLogging failure.").Exception(ex).Error();
            }

            try
            {
                // On resume no metadata is sent, and the listener is told that recovery is done as
                // soon as the call is created, before any callback arrives.
                if (isResume)
                {
                    new LogEventBuilder(_logService).Message("Gateway gRPC Client.").Property("action", "Resume MediaService")
                        .Info();
                    
                    _mediaService = _client.ResumeMediaService(cancellationToken:_requestCancellationSrc.Token);
                    _listener?.OnMediaCallback("GRpcRecoveryDone", "");
                }
                else
                {
                    // A fresh start always sends idleaudioengine=1, and adds ignoreauthfailure=1
                    // only when auth failures are ignored.
                    var metadata = new Metadata
                    {
                        {"idleaudioengine","1"},
                    };
                    if (_ignoreAuthFailure)
                    {
                        metadata.Add("ignoreauthfailure", "1");
                    }
                    new LogEventBuilder(_logService).Message("Gateway gRPC Client.").Property("action", "Starting MediaService")
                        .Info();
                    _mediaService = _client.StartMediaService(metadata, cancellationToken:_requestCancellationSrc.Token);
                }
                // The flag is set only after the call exists, because StartRequest and
                // StartResponse loop on it and use _mediaService right away.
                _isMediaRunning = true;

                // HANDLE API REQUEST/RESPONSES
                _responseReaderTask = StartResponse();
                // The reader starts before the writer, so callbacks that arrive as soon as the
                // first request is sent have a reader waiting.
                _requestTask = StartRequest();
                _handshakeTask = RedoHandShake();
                // WhenAll completes only when all three tasks end, so a fault in one is seen here
                // only after StopAllServices or a failure ends the others.
                await _taskFactory.WhenAll(_requestTask, _responseReaderTask, _handshakeTask);
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC Client.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC Client.").Exception(ex).Error();
            }
        }

        /// <summary>
        /// Completes when the log stream ends or fails; failures are rethrown by
        /// StartProcessClientLog.
        /// </summary>
        public async Task StartLoggingService()
        {
            _loggingTask = StartProcessClientLog();
            await _loggingTask;
        }

        /// <summary>
        /// The reader is started first because it assigns _hidService before its first await, so
        /// the writer never sees a missing stream.
        /// </summary>
        public async Task StartHidService()
        {
            _hidReadTask = StartProcessHidDeviceData();
            _hidWriteTask = StartWriteHidData();
            await _taskFactory.WhenAll(_hidReadTask, _hidWriteTask);
        }

        /// <summary>
        /// The reader is given the token as it is now, so a later RefreshCancellationToken does not
        /// affect this reader, and only StopRecordingService's Cancel ends it.
        /// </summary>
        public async Task StartRecordingService()
        {
            _recordingService = _client.StartRecordingService(cancellationToken: _recordingResponseCancellationSrc.Token);
            _recordingReaderTask = StartRecordingResponse(_recordingResponseCancellationSrc.Token);
            await _recordingReaderTask;
        }

        /// <summary>
        /// Re-sending the current token does nothing. A new one cancels the handshake wait, so
        /// RedoHandShake exchanges it with the peer at once instead of at the next hourly cycle.
        /// </summary>
        public void UpdateAuthToken(string newAuthToken)
        {
            if (_tokenNew != newAuthToken)
            {
                _tokenNew = newAuthToken;
                _handshakeCancellationSrc.Cancel();
            }
        }

        /// <summary>
        /// Each message carries a file name and a chunk. The chunk is written, and then expired
        /// files are swept. The end of the stream or any exception, including the one raised by
        /// cancellation, ends the loop for good and is logged as fatal.
        /// </summary>
        private async Task StartRecordingResponse(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // MoveNext with the cancellation token throws when StopRecordingService
                    // cancels, and the catch below turns that into the loop's exit.
                    bool moveNext = await _recordingService.ResponseStream.MoveNext(cancellationToken);
                    if (moveNext)
                    {
                        var recordingdata = _recordingService.ResponseStream.Current;
                        // WriteDataToFile logs its own failures and never throws, so one bad file
                        // does not end the stream.
                        WriteDataToFile(recordingdata.FileName, recordingdata.RecData.ToByteArray());
                        CloseExpiredRecordings();
                    }
                    else
                    {
                        new LogEventBuilder(_logService).Message("recording stream move next returns false, transmit thread is terminating").Fatal();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("recording stream gets an error, transmit thread is terminating").Exception(ex)
                        .Fatal();
                    break;
                }
            }
        }

        /// <summary>
        /// A non-empty chunk is appended to the cached stream for its name, or the file is opened
        /// and cached. An empty chunk for a cached name closes and removes it; an empty chunk for
        /// an unknown name does nothing. Example: chunks of 4096, 4096 and 0 bytes for one name
        /// open the file, write twice, then close it.
        /// </summary>
        private void WriteDataToFile(string fileName, byte[] data)
        {
            try
            {
                if (data.Length != 0)
                {
                    // A name already in the cache skips path resolution, so only the first chunk
                    // of each file is checked against the recording folder.
                    if (_recordingCache.ContainsKey(fileName))
                    {
                        _recordingCache[fileName].FileStream.Write(data, 0, data.Length);
                        _recordingCache[fileName].LastWriteTime = DateTime.Now;
                    }
                    else
                    {
                        string fullFilePath = SetRecordingDirectoryIfNotExists(fileName);

                        bool fileExists = File.Exists(fullFilePath);

                        RecordingFileEntry recordingEntry = new RecordingFileEntry();
                        // An existing file is appended to, not overwritten, so a file reopened
                        // after expiry continues where it stopped.
                        recordingEntry.FileStream = new FileStream(fullFilePath, fileExists ? FileMode.Append : FileMode.Create, FileAccess.Write);
                        recordingEntry.FileStream.Write(data, 0, data.Length);
                        recordingEntry.LastWriteTime = System.DateTime.Now;

                        _recordingCache.Add(fileName, recordingEntry);
                        new LogEventBuilder(_logService).Message("Writing rec file").Property("fullFilePath", $"{fullFilePath}").Info();
                    }
                }
                else if (_recordingCache.ContainsKey(fileName))
                {
                    // The empty chunk is the end marker for that file.
                    var recordingEntry = _recordingCache[fileName];
                    recordingEntry.FileStream?.Close();
                    recordingEntry.FileStream?.Dispose();
                    _recordingCache.Remove(fileName);
                }
            }
            catch (UnauthorizedAccessException UAEx)
            {
                new LogEventBuilder(_logService).Message("VDI Recording Service Exception").Exception(UAEx).Property("detail", "File Access error encountered.").Error();
            }
            catch (IOException IOEx)
            {
                new LogEventBuilder(_logService).Message("VDI Recording Service Exception").Exception(IOEx).Property("detail", "IO error encountered.").Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("VDI Recording Service Exception").Exception(ex).Property("detail", "Write Recording Data to File Failed.").Error();
            }
        }

        /// <summary>
        /// Resolves the full path for a recording file and creates its folder. Without a configured
        /// RecordingPath, the base is the recording folder under localappdata plus the fourth
        /// '-'-separated part of the file name; example: "a-b-c-d-e.wav" gives the subfolder "d".
        /// Fewer than four parts throw, and WriteDataToFile logs that.
        /// </summary>
        private string SetRecordingDirectoryIfNotExists(string fileName)
        {
            string locationPath = _recordingLocationService.RecordingPath;
            if (string.IsNullOrEmpty(locationPath))
            {
                new LogEventBuilder(_logService).Message("RecordingPath is not set, try assign it a default value").Warn();
                var localAppDataFolder = Environment.GetEnvironmentVariable("localappdata");
                var fileNameComponents = Path.GetFileName(fileName).Split('-');
                locationPath = Path.Combine(localAppDataFolder ?? string.Empty,
                    "Dalmemex_Technologies\\QuabeVia\\recording", fileNameComponents[3]);
            }

            string fullFilePath;
            // A name starting with a backslash is appended to the base path directly, a rooted
            // name is used as is, and any other name is combined with the base path.
            if (fileName.StartsWith("\\"))
            {
                fullFilePath = locationPath + fileName;
            }
            else if (Path.IsPathRooted(fileName))
            {
                fullFilePath = fileName;
            }
            else
            {
                fullFilePath = Path.Combine(locationPath, fileName);
            }

            // Both paths are normalised before comparing, and the base gets exactly one trailing
            // separator, so "C:\rec" does not match "C:\recording\x.wav". Example: base "C:\rec"
            // with name "..\x.wav" gives "C:\x.wav", which is rejected.
            fullFilePath = Path.GetFullPath(fullFilePath);
            var basePath = Path.GetFullPath(locationPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A rooted name outside the folder is rejected as well; the exception reaches
            // WriteDataToFile's UnauthorizedAccessException handler.
            if (!fullFilePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Recording file path is outside the recording folder.");
            }

            // Creates any missing parent folders of the final path, including subfolders named in
            // the file name.
            Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
            return fullFilePath;
        }

        /// <summary>
        /// Closes files that have had no write for RecordingExpireSec. This sweep runs only when a
        /// recording message arrives, so files stay open on an idle stream until the next message
        /// or a stop.
        /// </summary>
        private void CloseExpiredRecordings()
        {
            try
            {
                // Keys are collected first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws.
                List<string> removedCacheEntry = new List<string>();
                foreach (var streamEntry in _recordingCache)
                {
                    // Example: a file last written 301 s ago gives 301 > 300 and is closed; at
                    // exactly 300 s it stays open until a later sweep.
                    if ((DateTime.Now - streamEntry.Value.LastWriteTime).TotalSeconds > RecordingExpireSec)
                    {
                        streamEntry.Value.FileStream?.Close();
                        streamEntry.Value.FileStream?.Dispose();
                        removedCacheEntry.Add(streamEntry.Key);
                        new LogEventBuilder(_logService).Message("Expired recording removed").Property("file", $"{streamEntry.Key}").Warn();
                    }
                }

                foreach (var key in removedCacheEntry)
                {
                    _recordingCache.Remove(key);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("VDI Recording Service Exception").Exception(ex).Property("detail", "Close Expired Recording File Failed")
                    .Error();
            }
        }

        /// <summary>
        /// Acts only while the recording reader is still running; then it signals the server,
        /// cancels the reader, waits up to 500 ms, and closes and clears every cached file.
        /// </summary>
        private void StopRecordingService()
        {
            if (_recordingReaderTask != null && !_recordingReaderTask.IsCompleted)
            {
                // The stop message is written without waiting for it to complete before the cancel
                // below.
                _recordingService?.RequestStream.WriteAsync(new Empty());
                try
                {
                    _recordingResponseCancellationSrc.Cancel();
                    // A reader that does not finish within 500 ms is left running, and the cached
                    // files are closed anyway.
                    _recordingReaderTask.Wait(500);
                    foreach (var streamEntry in _recordingCache)
                    {
                        streamEntry.Value.FileStream?.Close();
                        streamEntry.Value.FileStream?.Dispose();
                    }
                    _recordingCache.Clear();
                }
                catch (AggregateException aggregateException)
                {
                    new LogEventBuilder(_logService).Message("Aggregate Exception thrown while sending termination signal").Exception(aggregateException)
                        .Error();
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("Exception thrown while sending termination signal").Exception(ex).Error();
                }
            }
        }

        /// <summary>
        /// Logoff is done by publishing the disconnect event; the subscription made in the
        /// constructor then runs StopAllServices with shouldStopICA true.
        /// </summary>
        private async Task AutomaticLogoff()
        {
            new LogEventBuilder(_logService).Message("Disconnect media service.").Property("citrixState",
                $"{VdiVirtualChannel.Instance.GetConnectState()}").Warn();
            // The caller subscribing elsewhere to this event is expected to end the session; this
            // class itself only stops its services.
            _eventAggregator.GetEvent<VdiClientDisconnectEvent>().Publish();
        }

        /// <summary>
        /// One recovery round, run by the single-consumer queue. The first round notifies the
        /// listener, stops the streams but keeps the virtual-channel subscription and proxy, sets
        /// the 45 s deadline and calls StartRecovery. Later rounds run only within the count and
        /// time limits. A round that fails without reaching RecoveryFailed posts another round
        /// after 5 s; every other failure ends in logoff and a GRpcRecoveryFailed callback.
        /// </summary>
        private async Task DoRecoveryOrLogoff()
        {
            // Rounds are ignored while the new channel is still waiting for Ready, or after
            // recovery has failed, until a Ready state or StartRpcClient resets the state.
            if (_recoveryState >= RecoveryState.WaitingForResponse)
            {
                return;
            }

            // The count is reset only by success (Ready in LogStateChanges, or StartRpcClient) or
            // by final failure, so it spans all rounds of one outage.
            _recoveryCount++;

            // Only the first round sets the deadline, so later rounds share one 45 s window.
            if (_recoveryCount == 1)
            {
                _listener?.OnMediaCallback("GRpcRecoveryStart", "");

                await StopAllServices(shouldStopICA: false, shouldWaitRequests: false);

                // Example: a first round at T sets the deadline to T + 45 s, and a round posted
                // after that time falls through to logoff.
                _recoveryDeadline = DateTime.UtcNow.AddMilliseconds(MaxRecoveryTimeMSec);
                if (StartRecovery(_recoveryDeadline))
                {
                    return;
                }
                // StartRecovery sets RecoveryFailed only on a token mismatch, so a mismatch logs
                // off at once instead of retrying.
                if (_recoveryState != RecoveryState.RecoveryFailed)
                {
                    await _taskFactory.Delay(TimeSpan.FromSeconds(5));
                    // The next round is posted, not called, so this action returns and frees the
                    // single consumer before the next round runs.
                    _recoveryActionQueue.Post(() => DoRecoveryOrLogoff().Wait());
                    return;
                }
            }
            else if (_recoveryCount <= MaxRecoveryRetry && DateTime.UtcNow < _recoveryDeadline)
            {
                // Later rounds stop services again, because the previous round may have started
                // streams on a channel that then failed.
                await StopAllServices(shouldStopICA: false, shouldWaitRequests: false);
                if (StartRecovery(_recoveryDeadline))
                {
                    return;
                }
                if (_recoveryState != RecoveryState.RecoveryFailed)
                {
                    await _taskFactory.Delay(TimeSpan.FromSeconds(5));
                    _recoveryActionQueue.Post(() => DoRecoveryOrLogoff().Wait());
                    return;
                }
            }

            // Final failure: counters are reset and logoff is published.
            _recoveryState = RecoveryState.RecoveryFailed;
            _recoveryCount = 0; 
            AutomaticLogoff();
            _listener?.OnMediaCallback("GRpcRecoveryFailed", "");
        }

        /// <summary>
        /// Rebuilds the session after a stop without a new key exchange. First the current token is
        /// verified with the peer (command 4). Then the channel is recreated in its previous proxy
        /// mode, authentication runs, and the monitor and the four services are started as separate
        /// tasks. It returns true as soon as they are started; the state moves from
        /// WaitingForResponse to Connected only when LogStateChanges later sees Ready.
        /// </summary>
        public bool StartRecovery(DateTime? deadline = null)
        {
            _recoveryState = RecoveryState.Recoverying;
            // Setting Recoverying first means a failure return below leaves that state, which lets
            // DoRecoveryOrLogoff post another round.
            if (!_shouldBypassAuthentication)
            {
                // check token before reopen channel & client.
                VdiVirtualChannel.Instance.Reset();
                // The channel was reset just before, so readiness reflects the current state of
                // the virtual channel.
                if (VdiVirtualChannel.Instance.IsReady())
                {
                    var packet = new C9CtxAuthCmd
                    {
                        Command = 4, // CMD_SESS_VERIFY_TOKEN
                        Port = int.Parse(_port),
                        Token = _token,
                        SessionId = VdiVirtualChannel.SessionID
                    };

                    var task = Task.Run(() =>
                    {
                        VdiVirtualChannel.Instance.Reset();
                        VdiVirtualChannel.Instance.WriteObjectAsJson(packet, typeof(C9CtxAuthCmd));
                        packet = (C9CtxAuthCmd)VdiVirtualChannel.Instance.ReadObjectFromJson(typeof(C9CtxAuthCmd), timeout: 5000);
                    });
                    // When auth failures are ignored, a timed-out verification is logged and the
                    // rebuild goes on with the unverified token.
                    if (!task.Wait(TimeSpan.FromMilliseconds(5000)) || task.IsFaulted || packet == null)
                    {
                        if (!_ignoreAuthFailure)
                        {
                            new LogEventBuilder(_logService)
                                .Message("StartRecovery: token verification timed out.").Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Error();
                            return false;
                        }
                        new LogEventBuilder(_logService)
                            .Message("StartRecovery: token verification timed out.").Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Warn();
                    }
                    else if (!packet.TokenMatched)
                    {
                        // Setting RecoveryFailed here stops further rounds, because the peer
                        // rejected the token rather than just not answering.
                        new LogEventBuilder(_logService)
                            .Message("StartRecovery: token mismatched.").Error();
                        _recoveryState = RecoveryState.RecoveryFailed;
                        return false;
                    }
                }
                else
                {
                    // A channel that is not ready fails this round, leaving the state as
                    // Recoverying so the round can be retried within the limits.
                    if (!_ignoreAuthFailure)
                    {
                        new LogEventBuilder(_logService)
                            .Message("StartRecovery: ICA is not ready.").Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Error();
                        return false;
                    }
                    new LogEventBuilder(_logService)
                        .Message("StartRecovery: ICA is not ready.").Property("ignoreAuthFailure", _ignoreAuthFailure.ToString()).Warn();
                }
            }

            try
            {
                // Blocking on CreateClient wraps its errors in an AggregateException, which the
                // catch below turns into false. _grpcProxy was only stopped by
                // StopAllServices(false), so a session that used a proxy rebuilds with one.
                CreateClient(_grpcProxy != null, deadline).Wait();
                if (!_shouldBypassAuthentication)
                {
                    _authenticated = false;
                    // Unlike StartRpcClient, failed attempts are not logged one by one; only the
                    // final failure is.
                    for (var retry = 0; retry < 2; retry++)
                    {
                        if (Authenticate(deadline))
                        {
                            _authenticated = true; 
                            break;
                        }
                    }
                    if (!_authenticated)
                    {
                        new LogEventBuilder(_logService)
                            .Message("Gateway gRPC Client Recovery Authenticate failure.").Error();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Gateway Recovery Init failure.").Exception(ex).Error();
                return false;
            }

            // The new client is handed over before the streams start, replacing the one that
            // StopAllServices suspended.
            C2CMediaProvider.SetGrpcClient(_client);
            // Repeated failures are now ignored until the new channel reaches Ready, which stops a
            // burst of state changes during start-up from posting overlapping rounds.
            _recoveryState = RecoveryState.WaitingForResponse;

            // Must come before the starts below, since the stop cancelled every per-service
            // source.
            RefreshCancellationToken();
            _taskFactory.StartNew(() =>
            {
                LogStateChanges(_channelId, _channel.State);
            });
            // The media stream is resumed instead of started, and StartMediaService then sends
            // GRpcRecoveryDone to the listener.
            _taskFactory.StartNew(() =>
            {
                StartMediaService(isResume: true);
            });
            _taskFactory.StartNew(() =>
            {
                StartLoggingService(); 
            });
            _taskFactory.StartNew(() =>
            {
                StartHidService();
            });
            _taskFactory.StartNew(() =>
            {
                StartRecordingService();
            });

            // True means only that the services were launched; later failures show up as new
            // channel states or stream errors.
            return true;
        }

        /// <summary>
        /// Stops the services in order: media writer and reader, logging, HID reader and writer,
        /// handshake, recording; then it releases the client, shuts the channel and closes the
        /// proxy. Each task gets about 500 ms after cancellation and is abandoned if still running.
        /// shouldStopICA true is a full stop; false is the recovery stop, which keeps the queue,
        /// the proxy instance and the state subscription. Exceptions are logged and never thrown.
        /// </summary>
        public async Task StopAllServices(bool shouldStopICA, bool shouldWaitRequests)
        {
            try
            {
                // stop citrix interface
                if (shouldStopICA)
                {
                    // Without this, availability changes would keep reaching the listener after a
                    // full stop.
                    VdiVirtualChannel.Instance.StateChange -= OnStateChange;
                }

                // stop media
                _isMediaRunning = false;
                // Bumping the generation first makes StartRequest and the channel monitor exit at
                // their next check, so the channel shutdown below does not trigger another
                // recovery round.
                _channelId++;
                if (_requestTask != null && !_requestTask.IsCompleted)
                {
                    try
                    {
                        // With shouldWaitRequests, the writer gets up to 5 s to send what is
                        // queued before it is cancelled.
                        if (shouldWaitRequests)
                        {
                            _requestTask.Wait(5000);
                        }
                        // Cancelling also wakes the writer from its 100 ms queue wait or a pending
                        // write timeout.
                        _requestCancellationSrc.Cancel();
                        _requestTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop request task.").Exception(ex).Error();
                    }
                }

                if (_responseReaderTask != null && !_responseReaderTask.IsCompleted)
                {
                    try
                    {
                        _requestCancellationSrc.Cancel();
                        _responseReaderTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop responseReader task.").Exception(ex)
                            .Error();
                    }

                    // If the reader did not stop within 500 ms, the server is asked to stop the
                    // media service so its stream ends.
                    if (!_responseReaderTask.IsCompleted)
                    {
                        try
                        {
                            // This call uses _client before it is cleared below; an error other
                            // than RpcException lands in the outer catch and skips the remaining
                            // stop steps.
                            _client.StopMediaService(new Empty());
                        }
                        catch (RpcException ex)
                        {
                            new LogEventBuilder(_logService).Message("RpcException thrown attempting to stop logging task.")
                                .Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                        }
                    }
                }

                // stop logging
                _isLoggingRunning = false;
                if (_loggingTask != null && !_loggingTask.IsCompleted)
                {
                    try
                    {
                        // The logging stop message is written without waiting for it, before
                        // cancellation ends the reader.
                        _loggingService.RequestStream.WriteAsync(new Empty());
                    }
                    catch (RpcException ex)
                    {
                        new LogEventBuilder(_logService).Message("RpcException thrown attempting to stop logging task.")
                            .Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                    }
                    try
                    {
                        // The cancel and the 500 ms wait end the reader's MoveNext; the reader
                        // then closes its log file and rethrows to its awaiter.
                        _loggingServiceCancellationSrc.Cancel();
                        _loggingTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop logging task.").Exception(ex)
                            .Error();
                    }
                }

                // stop HID service
                _isHidRunning = false;
                if (_hidReadTask != null && !_hidReadTask.IsCompleted)
                {
                    try
                    {
                        // Device -1 with empty data is sent on the HID stream before cancelling,
                        // and this is the only stop write that is awaited.
                        await _hidService.RequestStream.WriteAsync(new HidData {Device = -1, RawData = Google.Protobuf.ByteString.Empty});
                    }
                    catch (RpcException ex)
                    {
                        new LogEventBuilder(_logService).Message("RpcException thrown attempting to stop logging task.")
                            .Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                    }

                    try
                    {
                        // The same source ends both HID tasks, so the writer below is usually
                        // already cancelled.
                        _hidCancellationSrc.Cancel();
                        _hidReadTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop HID read task.").Exception(ex)
                            .Error();
                    }
                }
                if (_hidWriteTask != null && !_hidWriteTask.IsCompleted)
                {
                    try
                    {
                        _hidCancellationSrc.Cancel();
                        _hidWriteTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop HID write task.").Exception(ex)
                            .Error();
                    }
                }

                // Cancelling the handshake source while _isMediaRunning is false makes
                // RedoHandShake exit instead of starting a new cycle.
                if (_handshakeTask != null && !_handshakeTask.IsCompleted)
                {
                    try
                    {
                        _handshakeCancellationSrc.Cancel();
                        _handshakeTask.Wait(500);
                    }
                    catch (AggregateException ex)
                    {
                        new LogEventBuilder(_logService).Message("Aggregate Exception thrown attempting to stop handshake task.").Exception(ex)
                            .Error();
                    }
                }

                // Recording is stopped last among the streams, and StopRecordingService closes any
                // open recording files.
                StopRecordingService();

                // A full stop forgets the client and the pending media calls. A recovery stop only
                // suspends the client, so queued calls stay for the resumed stream.
                if (shouldStopICA)
                {
                    C2CMediaProvider.SetGrpcClient(null);
                    _requestQueue.Clear();
                }
                else
                {
                    C2CMediaProvider.SuspendGrpcClient();
                }
                // close channel
                _client = null;
                // The shutdown is not awaited, and the fields are cleared at once. Later wrapper
                // calls then hit a null client and take their catch paths; example:
                // StartAudioEngine returns -1.
                _channel?.ShutdownAsync();
                _channel = null;
                // Cancelling here also ends a proxy setup that CreateClient may still be waiting
                // on.
                _rpcProxyCancellationSrc?.Cancel();
                // A full stop disposes the proxy, and a recovery stop only stops it so
                // StartRecovery can rebuild with the same proxy mode.
                RpcProxyClose(shouldStopICA);
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("StopAllServices failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("StopAllServices failure.").Exception(ex).Error();
            }
        }

        // Media related API

        public void CallMediaApi(string name, string args)
        {
            // Only queues the call and returns; StartRequest sends it when the channel is Ready. A
            // call made during recovery waits in the queue unless a full stop clears it.
            _requestQueue.Add(new Tuple<string, string>(name, args));
        }

        /// <summary>
        /// Unlike the other wrappers, this returns -1, not 0, on any failure, including a missing
        /// client.
        /// </summary>
        public int StartAudioEngine(int audioDriver, bool enableTls13)
        {
            var request = new StartAudioEngineArgs
            {
                Driver = audioDriver,
                EnableTLS13 = enableTls13
            };

            try
            {
                // Unary calls use the request source's token, so they are cut short by
                // StopAllServices and fail after it until RefreshCancellationToken runs.
                return _client.StartAudioEngineTLS(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartAudioEngine.")
                    .Exception(ex).Error();
                return -1;
            }
        }

        /// <summary>
        /// Returns the device names from the server as a plain array, or an empty array on any
        /// failure.
        /// </summary>
        public string[] GetAudioDeviceNames(bool input)
        {
            var request = new AudioDeviceProps
            {
                IsInput = input
            };

            try
            {
                var response = _client.GetAudioDeviceNames(request,
                    cancellationToken:_requestCancellationSrc.Token);

                // The RepeatedField is copied into a new array, so callers get data that does not
                // depend on the response object.
                var arrayResult = new string[response.Data.Count];

                for (int i = 0; i < response.Data.Count; i++)
                {
                    arrayResult[i] = response.Data[i];
                }

                return arrayResult;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetAudioDeviceNames.")
                    .Exception(ex).Error();
                return new string[0];
            }
        }

        /// <summary>
        /// Names and GUIDs are paired by index, and the array length follows Names, so both lists
        /// must come back the same length.
        /// </summary>
        public WindowsAudioDevice[] GetAudioDevices(bool input)
        {
            var request = new AudioDeviceProps
            {
                IsInput = input
            };

            try
            {
                var response = _client.GetAudioDevices(request,
                    cancellationToken:_requestCancellationSrc.Token);

                var arrayResult = new WindowsAudioDevice[response.Names.Count];
                for (int i = 0; i < response.Names.Count; i++)
                {
                    arrayResult[i] = new WindowsAudioDevice(response.Guids[i], response.Names[i]);
                }

                return arrayResult;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetAudioDevices.")
                    .Exception(ex).Error();
                return new WindowsAudioDevice[0];
            }
        }

        /// <summary>
        /// Returns audio history bytes from the server as signed bytes, or an empty array on
        /// failure.
        /// </summary>
        public sbyte[] PlayAudioHistory(int func, int timeSec, float vol)
        {
            var request = new PlayAudioHistoryArgs
            {
                Function = func,
                TimeSec = timeSec,
                Volume = vol
            };

            try
            {
                var response = _client.PlayAudioHistory(request,
                    cancellationToken:_requestCancellationSrc.Token);

                // Each byte is reinterpreted as signed; example: 200 becomes -56 and 255 becomes
                // -1.
                return Array.ConvertAll(response.Data.ToByteArray(), b => (sbyte)b);
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call PlayAudioHistory.")
                    .Exception(ex).Error();
                return new sbyte[0];
            }
        }

        /// <summary>
        /// Every use of the listener is null-conditional, so passing null silences callbacks.
        /// Callbacks arrive on the stream and monitor tasks, not on the caller's thread.
        /// </summary>
        public void SetListener(C9RpcClientListener listener)
        {
            _listener = listener;
        }

        // private methods below


        private void LogStateChanges(int curChannelId, ChannelState channelState, ChannelState previousState = ChannelState.Connecting)
        {
            // Watches one channel generation: it logs each change, clears recovery on Ready, and
            // on TransientFailure or Idle after Ready or Connecting posts a recovery round or logs
            // off. Then it blocks until the state changes and calls itself with the new state,
            // keeping the old one as previousState. It exits on a generation change, on Shutdown,
            // on a null channel, or on any exception.
            if (curChannelId != _channelId)
            {
                new LogEventBuilder(_logService).Message("No longer need to monitor previous Channel State.").Info();
                return;  // expired state change
            }

            try
            {
                // previousState defaults to Connecting, so a first call that sees Connecting logs
                // nothing, and a first call that sees Ready logs and resets recovery.
                if (channelState != previousState)
                {
                    new LogEventBuilder(_logService)
                        .Message("Gateway gRPC Client Channel State.").Property("state", Enum.GetName(typeof(ChannelState), channelState) ?? "").Info();
                    // Shutdown ends monitoring of this channel for good.
                    if (channelState == ChannelState.Shutdown)
                    {
                        return;
                    }
                    else if (channelState == ChannelState.Ready)
                    {
                        // Ready ends a recovery only after StartRecovery has handed over
                        // (WaitingForResponse) or from the initial RecoveryFailed. A round still
                        // in progress (Recoverying) is left alone.
                        if (_enableGRpcRecovery && (_recoveryState == RecoveryState.WaitingForResponse ||
                                                    _recoveryState == RecoveryState.RecoveryFailed))
                        {
                            _recoveryState = RecoveryState.Connected;
                            _recoveryCount = 0;
                        }   
                    }
                    else if (channelState == ChannelState.TransientFailure)
                    {
                        // Only a drop from Ready or Connecting starts recovery; TransientFailure
                        // following Idle or another TransientFailure does not post again.
                        if (previousState == ChannelState.Ready || previousState == ChannelState.Connecting)
                        {
                            if (_enableGRpcRecovery)
                            {
                                if (_recoveryState == RecoveryState.WaitingForResponse)
                                {
                                    _recoveryState = RecoveryState.Recoverying;
                                }
                                // Moving WaitingForResponse back to Recoverying lets the posted
                                // round pass the early-return check in DoRecoveryOrLogoff. The
                                // posted action blocks the queue's consumer, not this monitor.
                                _recoveryActionQueue.Post(() => DoRecoveryOrLogoff().Wait());
                            }
                            else
                            {
                                AutomaticLogoff();
                            }
                        }
                    }
                    else if (channelState == ChannelState.Idle)
                    {
                        // Idle after Ready or Connecting is handled exactly like TransientFailure.
                        if (previousState == ChannelState.Ready || previousState == ChannelState.Connecting)
                        {
                            if (_enableGRpcRecovery)
                            {
                                if (_recoveryState == RecoveryState.WaitingForResponse)
                                {
                                    _recoveryState = RecoveryState.Recoverying;
                                }
                                _recoveryActionQueue.Post(() => DoRecoveryOrLogoff().Wait());
                            }
                            else
                            {
                                AutomaticLogoff();
                            }
                        }
                    }
                }
            
                // Blocks this worker until the state differs from channelState. The channel is
                // read fresh each time, and the generation check on the next call ends monitoring
                // if the channel was replaced.
                _channel?.WaitForStateChangedAsync(channelState).Wait();
                if (_channel != null)
                {
                    LogStateChanges(curChannelId, _channel.State, channelState);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("LogStateChanges error.").Exception(ex).Error();
            }
        }

        private async Task StartRequest()
        {
            // The generation captured at start ties this writer to one channel; after a stop or a
            // rebuild, this loop exits even if _isMediaRunning is true again.
            var curChannelId = _channelId;

            // While the channel is not Ready, the loop polls every 100 ms and leaves requests in
            // the queue, so nothing is lost during a reconnect.
            while (_isMediaRunning)
            {
                if (curChannelId != _channelId)
                {
                    new LogEventBuilder(_logService).Message("StartRequest expired.").Info();   // with a re-auth
                    return;  // expired state change
                }
                try
                {
                    // The 100 ms queue wait keeps the loop responsive to the generation check and
                    // to cancellation.
                    if (_channel.State != ChannelState.Ready)
                    {
                        await _taskFactory.Delay(TimeSpan.FromMilliseconds(100), _requestCancellationSrc.Token);
                    }
                    else if (_requestQueue.TryTake(out var request, 100, _requestCancellationSrc.Token))
                    {
                        // MediaReportAck calls are not logged, even with VDI logging on.
                        if (_enableVdiLogging && request.Item1 != "MediaReportAck")
                        {
                            new LogEventBuilder(_logService).Message("Call media api.").Property("name", request.Item1 ?? "")
                                .Info();
                        }

                        var requestTask = _mediaService.RequestStream.WriteAsync(new MediaApi
                        {
                            Api = request.Item1, ArgumentsInJson = request.Item2
                        });
                        // A write that outlasts _requestTimeOut is logged but not retried or
                        // cancelled, and the loop moves on to the next request.
                        await _taskFactory.WhenAny(requestTask, _taskFactory.Delay(_requestTimeOut, _requestCancellationSrc.Token));
                        if (!requestTask.IsCompleted)
                        {
                            new LogEventBuilder(_logService).Message("Gateway gRPC Client Request timeout.").Error();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    new LogEventBuilder(_logService).Message("Gateway Request task canceled").Info();
                    break;
                }
                catch (RpcException ex)
                {
                    // An RpcException after cancellation is treated as a normal stop; any other
                    // RpcException is logged and the loop goes on.
                    if (_requestCancellationSrc.IsCancellationRequested)
                    {
                        new LogEventBuilder(_logService).Message("Gateway Request task canceled").Exception(ex).Info();
                        break;
                    }

                    new LogEventBuilder(_logService).Message("Gateway Request Write failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("Gateway Request Write failure.").Exception(ex).Error();
                }
            }

            // server could be blocked by async ReqYield and ReqIdle without sending media closed msg
            if (_channel.State == ChannelState.Ready)    // don't wait on a bad channel
            {
                // After the loop ends, a Ready channel gets an explicit shutdown API call and the
                // request side is completed.
                await _mediaService.RequestStream.WriteAsync(new MediaApi
                {
                    Api = C9MediaAPI.C9MediaAPI.kMediaServiceShutdown, ArgumentsInJson = ""
                });
                await _mediaService.RequestStream.CompleteAsync();
            }
        }

        /// <summary>
        /// Reads media callbacks and passes each one to the listener by event name and JSON
        /// content. Cancellation, or an RpcException after cancellation, ends the loop quietly.
        /// Other read errors are logged and retried, with a 100 ms pause while the channel is not
        /// Ready. If the loop ends while media is still running, it throws, and StartMediaService
        /// logs that.
        /// </summary>
        private async Task StartResponse()
        {
            while (_isMediaRunning)
            {
                // The RpcException is kept so it can be handled after the try, where the pause
                // below can be awaited.
                var exStat = 0; RpcException rpcEx = null;
                try
                {
                    if (await _mediaService.ResponseStream.MoveNext(_requestCancellationSrc.Token))
                    {
                        var mediaCallback = _mediaService.ResponseStream.Current;
                        // OnMediaServiceReport callbacks are not logged, even with VDI logging on.
                        if (_enableVdiLogging && mediaCallback.EventName != "OnMediaServiceReport")
                        {
                            new LogEventBuilder(_logService)
                                .Message("Receive media callback.").Property("callback", mediaCallback.EventName ?? "").Info();
                        }
                        _listener?.OnMediaCallback(mediaCallback.EventName, mediaCallback.ContentInJson);
                    }
                    else
                    {
                        // The server closed the stream without a stop from this side.
                        new LogEventBuilder(_logService).Message("GRPC media stream has been closed").Error();
                        // lost connection without closing any media engine, normally an error even if recovery succeeds
                        if (_isMediaRunning && _channel.State == ChannelState.Ready)
                        {
                            // Only a Ready channel leads to recovery or logoff here. A channel
                            // that is not Ready is left to LogStateChanges, which reacts to that
                            // state change itself.
                            if (_enableGRpcRecovery)
                            {
                                _recoveryActionQueue.Post(() => DoRecoveryOrLogoff().Wait());
                                // The break leaves _isMediaRunning true, so the method then throws
                                // "GRPC stream has been closed" while the posted recovery round
                                // runs.
                                break;
                            }
                            else
                            {
                                AutomaticLogoff();
                            }
                        }
                        break;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    new LogEventBuilder(_logService).Message("GRPC media response stream canceled").Exception(ex).Info();
                    break;
                }
                catch (RpcException ex)
                {
                    rpcEx = ex;
                    exStat = 1;
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("GRPC media stream exception.").Exception(ex)
                        .Error();
                }

                // Read errors other than cancellation do not end the loop, so a transient error is
                // retried on the same stream.
                if (exStat == 1)
                {
                    if (_requestCancellationSrc.IsCancellationRequested)
                    {
                        new LogEventBuilder(_logService).Message("GRPC media response stream canceled").Exception(rpcEx)
                            .Info();
                        break;
                    }

                    new LogEventBuilder(_logService).Message("GRPC media stream read failure.").Exception(rpcEx)
                        .Property("statusCode", $"{rpcEx.Status.StatusCode}").Property("detail", rpcEx.Status.Detail ?? "")
                        .Error();
                    // On a healthy channel the read is retried immediately.
                    if (_channel.State != ChannelState.Ready)    // don't cpu burn on a bad channel
                    {
                        await _taskFactory.Delay(TimeSpan.FromMilliseconds(100), _requestCancellationSrc.Token);
                    }
                }
            }

            // Reaching here with media still running means the stream ended without
            // StopAllServices.
            if (_isMediaRunning)
            {
                throw new Exception("GRPC stream has been closed");
            }
        }

        /// <summary>
        /// Opens the HID stream and passes each device report to the listener until the stream ends
        /// or _isHidRunning is cleared. RpcExceptions are logged and rethrown to StartHidService's
        /// awaiter.
        /// </summary>
        private async Task StartProcessHidDeviceData()
        {
            try
            {
                // _hidService is assigned before the first await, which StartWriteHidData relies
                // on, because it is started right after this method returns its task.
                _hidService = _client.StartHidService(cancellationToken: _hidCancellationSrc.Token);
                _isHidRunning = true;

                // The flag is checked before each MoveNext, so a stop that clears it ends the loop
                // after the current report.
                while (_isHidRunning && await _hidService.ResponseStream.MoveNext(_hidCancellationSrc.Token))
                {
                    var hidData = _hidService.ResponseStream.Current;
                    _listener?.OnHidDeviceData(hidData.Device, hidData.RawData.ToArray());
                }
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC hid service failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
                throw;
            }
        }

        /// <summary>
        /// Drains the HID write queue onto the HID stream while the channel is Ready, polling every
        /// 100 ms otherwise. A write that outlasts _requestTimeOut is logged and not retried.
        /// Cancellation ends the loop; other errors are logged and the loop continues while
        /// _isHidRunning is true.
        /// </summary>
        private async Task StartWriteHidData()
        {
            while (_isHidRunning)
            {
                try
                {
                    // Unlike StartRequest, there is no generation check, so this loop is bounded
                    // only by _isHidRunning and the HID cancellation source.
                    if (_channel.State != ChannelState.Ready)
                    {
                        await _taskFactory.Delay(TimeSpan.FromMilliseconds(100), _hidCancellationSrc.Token);
                    }
                    else if (_hidWriteQueue.TryTake(out var request, 100, _hidCancellationSrc.Token))
                    {
                        var requestTask = _hidService.RequestStream.WriteAsync(new HidData
                        {
                            Device = request.Item1, RawData = request.Item2
                        });
                        // Cancelling the HID source makes the delay end first, so a pending write
                        // is logged as a timeout before the loop exits.
                        await _taskFactory.WhenAny(requestTask,_taskFactory.Delay(_requestTimeOut, _hidCancellationSrc.Token));
                        if (!requestTask.IsCompleted)
                        {
                            new LogEventBuilder(_logService).Message("Gateway gRPC Client Request timeout.").Error();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    new LogEventBuilder(_logService).Message("Gateway HID task canceled.").Info();
                    break;
                }
                catch (RpcException ex)
                {
                    new LogEventBuilder(_logService).Message("Gateway HID write failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                }
                catch (Exception ex)
                {
                    new LogEventBuilder(_logService).Message("Gateway HID write failure.").Exception(ex).Error();
                }
            }
        }

        /// <summary>
        /// Builds a unique client log path under the application's local log folder.
        /// </summary>
        private string GetNewClientLogPath()
        {
            // Random.Next excludes its upper bound, so the suffix is always nine digits, from
            // 100000000 to 999999998.
            long fileSuffix = _random.Next(100000000, 999999999);
            DateTime now = DateTime.Now;
            // The "yyy" pattern shows at least three digits of the year, which for a four-digit
            // year prints all of it; the result looks like
            // client_<year><month><day>_<hhmmss>_<suffix>.log.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Dalmemex_Technologies\\QuabeVia\\log",
                "client_" + now.ToString("yyyMMdd_HHmmss") + "_" + fileSuffix.ToString() + ".log");
        }

        /// <summary>
        /// Streams the server's client log into local files and rotates to a new file when more
        /// than 10,000,000 bytes have been written or the helper reports the file is older than 24
        /// hours. The file is closed on normal end and on failure, and failures are rethrown to
        /// StartLoggingService.
        /// </summary>
        private async Task StartProcessClientLog()
        {
            FileStream logFile = null;

            try
            {
                // _isLoggingRunning is set only after the call is created, because StopAllServices
                // cleared it and the loop below checks it.
                _loggingService = _client.StartLoggingService(cancellationToken: _loggingServiceCancellationSrc.Token);
                _isLoggingRunning = true;

                string filePath = GetNewClientLogPath();
                logFile = new FileStream(filePath, FileMode.Create, FileAccess.Write);

                while (_isLoggingRunning && await _loggingService.ResponseStream.MoveNext(_loggingServiceCancellationSrc.Token))
                {
                    LogMessages clientLog = _loggingService.ResponseStream.Current;
                    logFile.Write(clientLog.LogMessage.ToArray(), 0, clientLog.LogMessage.Length);
                    _clientLogBytesRead += clientLog.LogMessage.Length;
                
                    // Example: 9,999,000 bytes written plus a 2,000-byte chunk gives 10,001,000,
                    // which is more than 10,000,000, so the file is closed, a new one is created
                    // and the count goes back to 0.
                    if (_clientLogBytesRead > 10000000 || ClientLogHelper.IsClientLogOlderThan24Hr(filePath))
                    {
                        logFile.Close();
                        logFile.Dispose();

                        filePath = GetNewClientLogPath();
                        logFile = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        _clientLogBytesRead = 0;
                    }
                }

                logFile.Close();
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC logging failure.").Exception(ex).Property("statusCode", $"{ex.Status.StatusCode}")
                    .Property("detail", ex.Status.Detail ?? "").Error();
                logFile?.Close();
                throw;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC logging failure.").Exception(ex).Error();
                logFile?.Close();
                throw;
            }
        }

        /// <summary>
        /// Returns false on any failure, so a failed call cannot be told apart from "not
        /// connected".
        /// </summary>
        public bool IsAnyAudioConnected(string name)
        {
            try
            {
                var request = new String {Data = name};
                return _client.IsAnyAudioConnected(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception thrown checking IsAnyAudioConnected").Exception(ex).Error();
                return false;
            }
        }

        /// <summary>
        /// Returns the names of the log files the server offers, or an empty array on failure.
        /// </summary>
        public string[] GetLogFilesFromThinClient()
        {
            try
            {
                var response = _client.GetLogFileName(new Empty(),
                    cancellationToken:_requestCancellationSrc.Token);

                // The names are copied out of the response so FetchThinClientLogFiles can iterate
                // them after the call.
                var arrayResult = new string[response.Data.Count];

                for (int i = 0; i < response.Data.Count; i++)
                {
                    arrayResult[i] = response.Data[i];
                }
                new LogEventBuilder(_logService).Message($"************************ Got logs from tc").Info();

                return arrayResult;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetLogFilesFromThinClient")
                    .Exception(ex).Error();
                return new string[0];
            }
        }

        /// <summary>
        /// Downloads each log file the server lists into the local log folder, overwriting any file
        /// of the same name. Any exception stops the remaining downloads and is only logged.
        /// </summary>
        public async Task FetchThinClientLogFiles()
        {
            try
            {
                var logFileArray = GetLogFilesFromThinClient();

                foreach (var logFile in logFileArray)
                {
                    new LogEventBuilder(_logService).Message($"*********************** Iterating through logFiles array").Property("logFile", $"{logFile}").Info();
                    // Only the file-name part of the remote name is kept, so every file lands
                    // directly in the local log folder.
                    var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Dalmemex_Technologies\\QuabeVia\\log",
                        Path.GetFileName(logFile));
                    FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);

                    var serverStream = _client.FetchLogFileByName(new String() {Data = logFile},
                        cancellationToken:_requestCancellationSrc.Token);

                    // The read ends either at the end of the stream or at the first chunk shorter
                    // than 65535 bytes; example: chunks of 65535, 65535 and 1200 bytes end after
                    // the third.
                    while (await serverStream.ResponseStream.MoveNext())
                    {
                        var data = serverStream.ResponseStream.Current;
                        fileStream.Write(data.Data.ToByteArray(), 0, data.Data.Length);
                        new LogEventBuilder(_logService).Message($"*********************** Wrote logFile inside while await").Property("logFile", $"{logFile}").Info();

                        if (data.Data.Length < 65535) // protobuff stream max packet size bytes 
                        {
                            break;
                        }
                    }
                    fileStream.Close();
                    new LogEventBuilder(_logService).Message($"***************** Closed filestream").Info();
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call FetchThinClientLogFiles")
                    .Exception(ex).Error();
            }
        }


        /// <summary>
        /// Proves both sides hold the exchanged keys. The UTF-8 token is encrypted with the local
        /// key and IV, the server returns it encrypted with the remote key, and the decrypted reply
        /// must match the token byte for byte. It returns false on an empty token, on any encrypt,
        /// call or decrypt failure, on a timeout after 10 s, or on cancellation.
        /// </summary>
        private async Task<bool> AuthenticateAsync(DateTime? deadline = null, CancellationTokenSource tokenSource = null)
        {
            // A null or empty token fails at once, before any call is made.
            if (string.IsNullOrEmpty(_token))
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Property("detail", "Invalid token").Error();
                return false;
            }

            // Encrypt

            byte[] token = Encoding.UTF8.GetBytes(_token);
            // Encryption uses the same key and IV sent to the peer in the key exchange; the peer
            // needs them to read the token.
            byte[] encryptedToken;
            try
            {
                using (var encryptor = _localAes.CreateEncryptor(_localAes.Key, _localAes.IV))
                using (MemoryStream stream = new MemoryStream())
                using (CryptoStream crypto = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                {
                    crypto.Write(token, 0, token.Length);
                    crypto.FlushFinalBlock();
                    encryptedToken = stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Encrypt failure.").Exception(ex).Error();
                return false;
            }

            // Authenticate

            Token response;
            try
            {
                // The ciphertext bytes are copied into the protobuf message.
                Token request = new Token() {Token_ = Google.Protobuf.ByteString.CopyFrom(encryptedToken)};

                response = null;
                // The blocking call runs on a worker whose try catches everything, so the task
                // never faults; a failure simply leaves response null.
                var task = _taskFactory.StartNew(() =>
                {
                    try
                    {
                        response = _client.Authenticate(request, deadline: deadline, cancellationToken:tokenSource?.Token ?? default);
                    }
                    catch (RpcException ex)
                    {
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Exception(ex).Property("statusCode",
                            $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                    }
                    catch (TaskCanceledException ex)
                    {
                        new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Exception(ex).Property("detail", "Cancelled by user").Error();
                    }
                    catch (Exception ex)
                    {
                        new LogEventBuilder(_logService)
                            .Message("Gateway gRPC Client Authenticate failure.").Exception(ex).Error();
                    }
                });
                // The 10 s delay bounds the wait even without a deadline; if it wins, the call
                // keeps running in the background and response is still null.
                await _taskFactory.WhenAny(task, _taskFactory.Delay(TimeSpan.FromSeconds(10), tokenSource?.Token ?? default));
                // In bypass mode the result of the call is not examined, and true is returned.
                if (_shouldBypassAuthentication)
                {
                    return true;
                }
                // A cancelled caller token fails authentication even if a response arrived.
                if (response == null || (tokenSource != null && tokenSource.IsCancellationRequested))
                {
                    return false;
                }

                // The reply's bytes replace the request ciphertext in the same variable and are
                // decrypted below.
                encryptedToken = response.Token_.ToByteArray();
            }
            catch (RpcException ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Exception(ex).Property("statusCode",
                    $"{ex.Status.StatusCode}").Property("detail", ex.Status.Detail ?? "").Error();
                return false;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Gateway gRPC Client Authenticate failure.").Exception(ex).Error();
                return false;
            }

            // Decrypt

            try
            {
                // The reply is decrypted with the remote key and IV received from the peer, not
                // with the local pair used for encryption.
                using (var decryptor = _remoteAes.CreateDecryptor(_remoteAes.Key, _remoteAes.IV))
                using (MemoryStream stream = new MemoryStream(encryptedToken))
                using (CryptoStream crypto = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                {
                    // The buffer holds the token plus one AES block, so a reply longer than the
                    // token shows up as a count mismatch. Example: a 20-byte token must decrypt to
                    // exactly 20 bytes.
                    byte[] result = new byte[token.Length + 16];
                    int count = crypto.Read(result, 0, result.Length);
                    // A length mismatch fails before the content is compared.
                    if (count != token.Length)
                    {
                        return false;
                    }
                    return token.SequenceEqual(result.Take(count));
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Decrypt failure.").Exception(ex).Error();
                return false;
            }
        }

        /// <summary>
        /// Blocking wrapper used by RedoHandShake and StartRecovery. No cancellation source is
        /// passed, so only the deadline and the 10 s limit bound the wait.
        /// </summary>
        private bool Authenticate(DateTime? deadline = null)
        {
            return AuthenticateAsync(deadline).Result;
        }

        // VDI-VC(media-server) related API
        public string ReadCallStatistics(string vcname)
        {
            // Returns the statistics text from the server for the given name, or an empty string
            // on failure.
            var request = new String {Data = vcname};
            try
            {
                return _client.ReadCallStatistics(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call ReadCallStatistics.")
                    .Exception(ex).Error();
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 on failure as well as for a real volume of 0.
        /// </summary>
        public int GetMicVolume(int device)
        {
            var request = new Integer {Data = device};
            try
            {
                return _client.GetMicVolume(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetMicVolume.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// useHardwareVolume picks the hardware volume call instead of the ordinary one; both
        /// return 0 on failure.
        /// </summary>
        public int GetSpeakerVolume(int device, bool useHardwareVolume = false)
        {
            var request = new Integer {Data = device};
            try
            {
                return useHardwareVolume ? 
                    _client.GetSpeakerHardwareVolume(request, cancellationToken: _requestCancellationSrc.Token).Data : 
                    _client.GetSpeakerVolume(request, cancellationToken: _requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetSpeakerVolume.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Parameters are mapped by position: device to Id, loop to Repeat, volume to Gain.
        /// </summary>
        public int StartPlayFileLocally(int device, string filename, int loop, float volume, bool callback)
        {
            var request = new PlayAudioReq
            {
                Id = device, Filename = filename, Repeat = loop, Gain = volume, Callback = callback
            };

            try
            {
                return _client.StartPlayFileLocally(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartPlayFileLocally.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 on any failure, including a missing client after a stop.
        /// </summary>
        public int StopPlayFileLocally(int device, int handler)
        {
            var request = new StopPlayReq {Device = device, Handler = handler};
            try
            {
                return _client.StopPlayFileLocally(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StopPlayFileLocally.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Same mapping as StartPlayFileLocally, sent to the Ex call on the server.
        /// </summary>
        public int StartPlayFileLocallyEx(int device, string filename, int loop, float volume, bool callback)
        {
            var request = new PlayAudioReq
            {
                Id = device, Filename = filename, Repeat = loop, Gain = volume, Callback = callback
            };

            try
            {
                return _client.StartPlayFileLocallyEx(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartPlayFileLocallyEx.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// The Ex stop takes only the handler, not the device.
        /// </summary>
        public int StopPlayFileLocallyEx(int handler)
        {
            var request = new Integer {Data = handler};
            try
            {
                return _client.StopPlayFileLocallyEx(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StopPlayFileLocallyEx.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// The flag is stored even when there is no client, so the next StartMediaService sends the
        /// new value and the local log gating changes at once.
        /// </summary>
        public void EnableAdditionalLogging(bool enable)
        {
            _enableVdiLogging = enable;
            try
            {
                if (_client != null)
                {
                    var request = new Boolean { Data = enable};
                    _client.EnableAdditionalLogging(request,
                        cancellationToken:_requestCancellationSrc.Token);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call EnableAdditionalLogging.")
                    .Exception(ex).Error();
            }
        }

        public string GetDefaultAudioDevice(bool input)
        {
            var audioDevice = "";
            try
            {
                if (_client != null)
                {
                    var request = new Boolean() {Data = input};
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetDefaultAudioDevice.")
                    .Exception(ex).Error();
            }

            return audioDevice;
        }

        /// <summary>
        /// Returns the server's result for the given product and vendor IDs, or 0 on failure.
        /// </summary>
        public int OpenHidDevice(int pid, int vid)
        {
            var request = new HidDevInfo {Pid = pid, Vid = vid};
            try
            {
                return _client.OpenHidDevice(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call OpenHidDevice.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Returns the server's result for closing the device, or 0 on failure.
        /// </summary>
        public int CloseHidDevice(int device)
        {
            var request = new Integer {Data = device};
            try
            {
                return _client.CloseHidDevice(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call CloseHidDevice.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Writes are queued, not sent; StartWriteHidData sends them when the channel is Ready, and
        /// items stay queued across stops.
        /// </summary>
        public void WriteToHidDevice(int device, byte[] data)
        {
            // ByteString.CopyFrom copies the bytes, so the caller may reuse its buffer right away.
            _hidWriteQueue.Add(new Tuple<int, Google.Protobuf.ByteString>(device, Google.Protobuf.ByteString.CopyFrom(data)));
        }

        /// <summary>
        /// Returns the server's boolean result, or false on failure.
        /// </summary>
        public bool StartStopHidDeviceEvent(bool start)
        {
            var request = new Boolean {Data = start};
            try
            {
                return _client.StartStopHidDeviceEvent(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartStopHidDeviceEvent.")
                    .Exception(ex).Error();
                return false;
            }
        }

        /// <summary>
        /// Returns the server's result for starting keepalive at the given interval, or false on
        /// failure.
        /// </summary>
        public bool StartHidKeepAlive(int device, int intervalSec)
        {
            var request = new HidKaInfo {Device = device, Interval = intervalSec};
            try
            {
                return _client.StartHidKeepAlive(request, 
                    cancellationToken: _requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartHidKeepAlive.")
                    .Exception(ex).Error();
                return false;
            }
        }

        /// <summary>
        /// Returns the server's result, or false on failure.
        /// </summary>
        public bool StopHidKeepAlive(int device)
        {
            var request = new Integer {Data = device};
            try
            {
                return _client.StopHidKeepAlive(request, 
                    cancellationToken: _requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StopHidKeepAlive.")
                    .Exception(ex).Error();
                return false;
            }
        }

        public string GetIp()
        {
            return _ip;
        }

        /// <summary>
        /// After StartRpcClient this may be the port the peer returned, not the one passed to
        /// StartClient.
        /// </summary>
        public string GetPort()
        {
            return _port;
        }

        /// <summary>
        /// The certificate the peer returned, or the one read from cert.pem in bypass mode.
        /// </summary>
        public string GetCert()
        {
            return _cert;
        }

        /// <summary>
        /// Returns 0 on failure as well as for a real configuration of 0.
        /// </summary>
        public int GetRecordingConfig()
        {
            try
            {
                return _client.GetRecordingConfig(new Empty(),
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetRecordingConfig.")
                    .Exception(ex).Error();
                return 0;
            }
        }

        /// <summary>
        /// Returns the open server stream for the caller to read and dispose, or null if the call
        /// could not be started.
        /// </summary>
        public AsyncServerStreamingCall<String> StartRpcFirmwareUpgrade()
        {
            var request = new Empty();
            try
            {
                return _client.UpdateCloudhubFirmware(request, 
                    cancellationToken: _requestCancellationSrc.Token);
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call StartRpcFirmwareUpgrade.")
                    .Exception(ex).Error();
                return null;
            }
        }

        /// <summary>
        /// Returns an empty String message on failure, not null.
        /// </summary>
        public String GetCloudHubFirmwareVersion()
        {
            try
            {
                return _client.GetCloudhubFirmwareVersion(new Empty(),
                    cancellationToken:_requestCancellationSrc.Token);
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call GetCloudHubFirmwareVersion.")
                    .Exception(ex).Error();
                return new String();
            }
        }

        /// <summary>
        /// Sends the file in 4096-byte chunks on a client stream, then completes it. Example: a
        /// 10,000-byte file goes out as 4096, 4096 and 1808 bytes. True means every chunk was
        /// written and the stream completed; the server's reply is not read.
        /// </summary>
        public async Task<bool> PushCpuHexFile(string fileLocation)
        {
            // The file is opened and the first chunk read before the try, so an open or read error
            // goes to the caller instead of returning false.
            var fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            var readAmount = fileStream.Read(buffer, 0, 4096);
            try
            {
                var serverStream = _client.PushCpuHexFile(cancellationToken:_requestCancellationSrc.Token);

                // An empty file sends no chunks, and the stream is simply completed.
                while (readAmount > 0)
                {
                    await serverStream.RequestStream.WriteAsync(new BinaryData() { Data = Google.Protobuf.ByteString.CopyFrom(buffer, 0, readAmount) });
                    readAmount = fileStream.Read(buffer, 0, 4096);
                }
                // The file is closed before the request stream is completed.
                fileStream.Close();
                await serverStream.RequestStream.CompleteAsync();

                return true;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call PushCpuHexFile.")
                    .Exception(ex).Error();
                fileStream.Close();
                return false;
            }

        }

        /// <summary>
        /// Same chunked transfer as PushCpuHexFile, sent to the LCD call.
        /// </summary>
        public async Task<bool> PushLcdHexFile(string fileLocation)
        {
            var fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            var readAmount = fileStream.Read(buffer, 0, 4096);
            try
            {
                var serverStream = _client.PushLcdHexFile(cancellationToken:_requestCancellationSrc.Token);

                while (readAmount > 0)
                {
                    await serverStream.RequestStream.WriteAsync(new BinaryData() { Data = Google.Protobuf.ByteString.CopyFrom(buffer, 0, readAmount) });
                    readAmount = fileStream.Read(buffer, 0, 4096);
                }
                fileStream.Close();
                await serverStream.RequestStream.CompleteAsync();

                return true;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call PushCpuHexFile.")
                    .Exception(ex).Error();
                fileStream.Close();
                return false;
            }

        }

        /// <summary>
        /// Returns the server's string result, or an empty string on failure.
        /// </summary>
        public string RotateRecording(int type, int device)
        {
            var request = new RotateMasterRecordingArgs
            {
                Type = type, Device = device
            };
            try
            {
                return _client.RotateRecording(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call RotateRecording.")
                    .Exception(ex).Error();
                return "";
            }
        }

        /// <summary>
        /// Returns the server's string result for the named channel and device, or an empty string
        /// on failure.
        /// </summary>
        public string RotateRecordingChannelized(string vcname, int device)
        {
            var request = new RotateRecordingArgs
            {
                Vcname = vcname, Device = device
            };

            try
            {
                return _client.RotateRecordingChannelized(request,
                    cancellationToken:_requestCancellationSrc.Token).Data;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Exception trying to call RotateRecordingChannelized.")
                    .Exception(ex).Error();
                return "";
            }
        }

        /// <summary>
        /// Seconds without a write before CloseExpiredRecordings closes a recording file.
        /// </summary>
        private static readonly double RecordingExpireSec = 300;
        /// <summary>
        /// Seconds between periodic key exchanges and re-authentication in RedoHandShake, unless
        /// the wait is cancelled earlier.
        /// </summary>
        private static readonly double ReAuthenticateIntervalSec = 3600;

        /// <summary>
        /// One open recording file and the time of its last write, which the expiry sweep compares
        /// against RecordingExpireSec.
        /// </summary>
        class RecordingFileEntry
        {
            public FileStream FileStream;
            public DateTime LastWriteTime;
        };

        /// <summary>
        /// JSON packet sent over the virtual channel for commands 1, 2 and 4; the peer's reply is
        /// read into the same type, so request-only and reply-only fields share it.
        /// </summary>
        class C9CtxAuthCmd
        {
            public int Command { get; set; }
            public int Port { get; set; }
            public string IP { get; set; }
            public string Token { get; set; }
            public string Cert { get; set; }
            public byte[] Key { get; set; }
            public byte[] IV { get; set; }
            public bool Secure { get; set; }
            public bool TokenMatched { get; set; }
            public string SessionId { get; set; }
            /// <summary>
            /// Options is a public field, not a property; Newtonsoft.Json serializes public fields
            /// as well, so it is still sent.
            /// </summary>
            public GRPCOption[] Options;
            public struct GRPCOption
            {
                public string Option { get; set; }
                public int Value { get; set; }
            }
        };
        /// <summary>
        /// Request and reply for command 5. The reply's Port is checked for a negative value, which
        /// signals failure.
        /// </summary>
        class C9CtxCreateProxyCmd
        {
            public int Command { get; set; }
            public int Port { get; set; }
            public bool Secure { get; set; }
            public string ProxyAddress { get; set; }
            public int ProxyPort { get; set; }
            public string ProxyUser { get; set; }
            public string ProxyPassword { get; set; }
            /// <summary>
            /// StunServers and SecureTurn are fields, and Newtonsoft.Json still serializes them
            /// with the properties.
            /// </summary>
            public StunServer[] StunServers;
            public bool SecureTurn;
            public string IceDebug { get; set; }
            public struct StunServer
            {
                public string Hostname { get; set; }
                public string Username { get; set; }
                public string Password { get; set; }
            }
        };
        /// <summary>
        /// Packet for command 6. It carries proxy messages to the peer, and the peer's reply
        /// carries messages back in the same shape.
        /// </summary>
        class C9CtxInitProxyCmd
        {
            public int Command { get; set; }
            public ProxyMessage[] Messages;
            public struct ProxyMessage
            {
                public string Type { get; set; }
                public string Message { get; set; }
            }
        };
    }
}
