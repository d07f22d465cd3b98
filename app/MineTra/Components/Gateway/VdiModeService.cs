using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Contracts;
using Prism.Events;
using Prism.Mvvm;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// Service class to set VdiMode by checking for rdp/citrix
    /// virtual channel and pinging the client IP - port on client machine
    /// </summary>
    public class VdiModeService : BindableBase, IVdiModeService
    {
        /// <summary>
        /// Checked through SupportedOnMediaServiceVersion, which compares it only with the part of
        /// the reported version before the first "-".
        /// </summary>
        public static string MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION = "3.32.0.0";
        private static readonly Random _random = new Random();

        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IEventAggregator _eventAggregator;
        private VdiMode _vdiMode;
        private string _mediaServiceVersion;
        /// <summary>
        /// Stays -1 until CheckVdiMode runs. After that it is 1 when a proxy is required and 0
        /// otherwise, including Native mode, where the config struct leaves it at its default of 0.
        /// </summary>
        public int UseRpcProxy { get; private set; } = -1;
        private string _currentClientId;
        /// <summary>
        /// Holds the last value from GetActiveProtocol. InstanceOnStateChange and the reconnect
        /// loop compare it with VirtualChannelProtocol.Direct to tell when the connection dropped.
        /// </summary>
        private int _currentActiveProtocolState;
        private readonly ITaskFactory _taskFactory;
        private readonly IAppSettingsService _appSettingsService;

        public VdiModeService(ILogService logService, 
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IEventAggregator eventAggregator,
            ITaskFactory taskFactory,
            IAppSettingsService appSettingsService)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Establish or Set VDI mode and version.
        /// We do not expect VDI mode to change. We only need to set it once
        /// Return true if setting taking place
        /// </summary>
        public bool EstablishVdiMode()
        {
            // Detection runs once per session, and CheckVdiMode sets VdiModeSet, so any later call
            // stops here.
            if (VdiModeSet)
            {
                _logService.Error("****** EstablishVdiMode should not be called again after it has already been set before.");
                return false;
            }

            // This can block for several seconds: PingSetup waits up to 3000 + 2000 ms, plus the
            // 500 ms reachability test.
            CheckVdiMode();

            return true;
        }

        /// <summary>
        /// Called after EstablishVdiMode when the RDP connection has been dropped and the
        /// citrix session transitions to a lock screen state.  The citrix client can
        /// take up to 30+ secs to establish a new connection which will change the
        /// dvc virtual channel client id.  This API will cause the client to 
        /// wait for the connection to be re-established (if not there already),
        /// stabilize (RDP virtual channel enabled), and revalidate the VDI mode.
        ///
        /// This is called from a background thread to avoid blocking the main UI thread.
        /// 
        /// Returns true if connection is valid, false if changed
        /// </summary>
        public async Task<bool> ReestablishVdiModeAsync(CancellationToken cancellationToken)
        {
            // Revalidation needs the baseline mode, proxy flag and client id that CheckVdiMode
            // recorded.
            if (!VdiModeSet)
            {
                _logService.Error("****** ReestablishVdiModeAsync should not be called before EstablishVdiMode has been called.");
                return false;
            }

            // Only VdiWio subscribes to StateChange and tracks a client id, so there is nothing to
            // revalidate in other modes.
            if (VdiMode != VdiMode.VdiWio)
            {
                _logService.Error($"****** ReestablishVdiModeAsync can only be called when running in VDI WIO mode. Current Mode: {VdiMode}");
                return false;
            }

            //
            // This is called in response to a VdiClientDisconnect event which
            // indicates the virtual channel protocol state is no longer connected.
            // We will wait for a new connection to be established at which point we
            // should see valid rdp protocol and ready state.
            //

            while (true)
            {
                // The loop keeps waiting while the stored protocol is still Direct. When it is not
                // Direct, the loop keeps waiting until the channel is ready and gives a version.
                if (_currentActiveProtocolState != (int) VirtualChannelProtocol.Direct)
                {
                    if (VdiMode != VdiMode.VdiWio)
                    {
                        break;
                    }

                    // The channel is reset before each probe, so IsReady and GetVersion are asked
                    // again on every pass.
                    VdiVirtualChannel.Instance.Reset();

                    // Exits when the channel is ready and the client answers a version
                    // request. GetVersion itself can block up to ReadTimeout + WriteTimeout = 7000
                    // ms.
                    if (VdiVirtualChannel.Instance.IsReady() &&
                        VdiVirtualChannel.Instance.GetVersion() != null)
                    {
                        break;
                    }
                }

                // Polls once a second between probes, and the cancellation token is passed to the
                // delay.
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(1000), cancellationToken);
            }

            // ValidateVdiMode runs the same blocking detection as at startup, so it goes to a task
            // factory thread.
            return await _taskFactory.StartNew(ValidateVdiMode);
        }

        /// <summary>
        /// This should be called ONLY AFTER EstablishVdiMode has been called once
        /// for an application session.  The value cannot be changed for the duration of
        /// that session.
        ///
        /// Shouldn't try to set it.  Set at Splash Screen - InitVdi()
        /// </summary>
        public VdiMode VdiMode
        {
            get
            {
                // Logs but still returns the stored value, which is the enum default before
                // detection.
                if (!VdiModeSet)
                {
                    _logService.Error("****** GetVdiMode was called before it has been set by splash screen");
                }

                return _vdiMode;
            }
            set
            {
                // Writes are ignored once VdiModeSet is true. CheckVdiMode assigns the value
                // before it sets that flag, which is why its own write goes through.
                if (VdiModeSet)
                {
                    _logService.Error("****** VdiMode has been set by splash screen already");
                    return;
                }

                _vdiMode = value;

                // IsVdi is derived from this mode, so bindings are told whenever it changes.
                RaisePropertyChanged(nameof(IsVdi));
            }
        }

        /// <summary>
        /// False before detection, whatever _vdiMode holds at that point.
        /// </summary>
        public bool IsVdi => VdiModeSet && VdiMode != VdiMode.Native;

        /// <summary>
        /// This should be called ONLY AFTER EstablishVdiMode has been called once
        /// for an application session.  The value cannot be changed for the duration of
        /// that session.
        /// </summary>
        public string MediaServiceVersion
        {
            get
            {
                if (!VdiModeSet)
                {
                    _logService.Error("****** MediaServiceVersion was called before it has been set by splash screen");
                }

                return _mediaServiceVersion;
            }
            set
            {
                if (VdiModeSet)
                {
                    _logService.Error("****** MediaServiceVersion was set by splash screen already");
                    return;
                }

                _mediaServiceVersion = value;
            }
        }

        public int GetRpcPort()
        {
            var minPort = _appSettingsService.Get(IntegerAppSetting.TempMinRpcPort);
            var maxPort = _appSettingsService.Get(IntegerAppSetting.TempMaxRpcPort);
            // Default port, used when either setting is missing or the range check falls through
            // to the warning.
            int port = 50051;
            if(minPort.HasValue && maxPort.HasValue)
            {
                var minVal = minPort.Value;
                var maxVal = maxPort.Value;
                // When min is less than max, Random.Next(min, max) picks from min up to max,
                // excluding max. For example, min=50050 and max=50060 gives 50050 to 50059.
                if (minVal < maxVal)
                {
                    port = _random.Next(minVal, maxVal);
                }
                else if (minVal == maxVal)
                {
                    // Equal bounds give exactly that port.
                    port = maxVal;
                }
                else
                {
                    _logService.Warn($"Invalid RPC port range min={minVal} max={maxVal}, would use default port 50051");
                }
            }

            return port;
        }

        /// <summary>
        /// Compute and return the current VDI configuration
        /// </summary>
        /// <returns></returns>
        private VdiConfiguration CurrentVdiConfiguration()
        {
            // The cached TempVdimode is only the starting point. The version starts empty and
            // UseRpcProxy starts at 0 unless the probe below changes them.
            VdiConfiguration vdiConfig = new VdiConfiguration
            {
                VdiMode = (VdiMode) _applicationSettingsCacheService.TempVdimode,
                MediaServiceVersion= string.Empty,
            };

            switch (vdiConfig.VdiMode)
            {
                // A cached Native value still probes the virtual channel, so a VDI session is
                // found even without a stored mode.
                case VdiMode.Native:
                    // See if we are really in VDI
                    if (VdiVirtualChannel.Instance.IsAvailable()) // rdp/citrix available
                    {
                        int rpcPort = GetRpcPort();
                        // rpcPort goes in as the local choice. PingSetup overwrites it with the
                        // client's port, or with -1 when the client did not set up ping. The reply
                        // is awaited for up to 3000 ms.
                        var result = VdiVirtualChannel.Instance.PingSetup(ref rpcPort, 3000);
                        // A null or empty version means no client answered, and the mode stays
                        // Native.
                        if (result?.Length > 0)
                        {
                            // we got a response from client - build VDI mode
                            vdiConfig.VdiMode = VdiMode.VdiWio;
                            vdiConfig.MediaServiceVersion = result;

                            // inferenceListenerPort > 0 indicates use grpc proxy server
                            if (rpcPort > 0)
                            {
                                // Wait blocks this thread for the reachability test, which has a
                                // 500 ms budget. IsClientReachable catches its own exceptions and
                                // returns false, so reading Result here gives a plain true or
                                // false.
                                var ping = IsClientReachable(VdiVirtualChannel.Instance.GetClientAddress(), rpcPort, 500);
                                ping.Wait();
                                if (ping.IsCompleted && ping.Result)
                                {
                                    _logService.Info("Ping success");
                                    vdiConfig.UseRpcProxy = 0; // No proxy required
                                }
                                else
                                {
                                    _logService.Info("Ping failure");
                                    vdiConfig.UseRpcProxy = 1; // Proxy is required
                                }
                            }
                            else
                            {
                                // Without a client port there is no reachability test, and a
                                // direct connection is assumed.
                                vdiConfig.UseRpcProxy = 0;
                            }
                        }
                    }
                    break;
                // A cached VdiServerWio value becomes Native without probing.
                case VdiMode.VdiServerWio:
                    vdiConfig.VdiMode = VdiMode.Native;
                    break;
                case VdiMode.VdiWio:
                    // A cached VdiWio value is kept without probing, so the version stays empty
                    // and UseRpcProxy stays 0.
                    vdiConfig.VdiMode = VdiMode.VdiWio;
                    break;
                default:
                    vdiConfig.VdiMode = VdiMode.Native;
                    break;
            }


            return vdiConfig;
        }


        private void CheckVdiMode()
        {
            // These assignments must happen before VdiModeSet is set to true, because the setters
            // ignore writes after that.
            var vdiConfig = CurrentVdiConfiguration();
            VdiMode = vdiConfig.VdiMode;
            MediaServiceVersion = vdiConfig.MediaServiceVersion;
            UseRpcProxy = vdiConfig.UseRpcProxy;

            //
            // Note: do not call _applicationSettingsCacheService.StoreTempVdimode
            // to store the mode as we don't want to have it remembered between sessions.
            // Always try to see if we are in VDI or not.
            //

            VdiModeSet = true;

            // Only VdiWio records a client id and listens for state changes. Establishing runs
            // once, so the handler is attached only once.
            if (VdiMode == VdiMode.VdiWio)
            {
                _currentClientId = VdiVirtualChannel.Instance.GetClientID();
                _currentActiveProtocolState = VdiVirtualChannel.Instance.GetActiveProtocol();
                _logService.Info("********** currentClientId=" + _currentClientId);
                VdiVirtualChannel.Instance.StateChange += InstanceOnStateChange;
            }

            _logService.Info($"Do VDI in mode{VdiMode}, _useRpcProxy={UseRpcProxy}", default(Loggers), Loggers.Console);
        }

        /// <summary>
        /// Validate the VDI configuration against current VDI mode/version.
        /// return true if they are unchanged.
        /// </summary>
        /// <returns></returns>
        private bool ValidateVdiMode()
        {
            var vdiConfig = CurrentVdiConfiguration();
            // Only mode and proxy flag count as a change; the media service version is not
            // compared. When they differ, the client id and protocol are left at their old values.
            if (vdiConfig.VdiMode != VdiMode || vdiConfig.UseRpcProxy != UseRpcProxy)
            {
                _logService.Error($"VDI mode changed: {vdiConfig.VdiMode}, _useRpcProxy={vdiConfig.UseRpcProxy}", default(Loggers), Loggers.Console);

                return false;
            }

            // Refreshed after a successful check, so the next state change compares against the
            // reconnected client.
            _currentClientId = VdiVirtualChannel.Instance.GetClientID();
            _currentActiveProtocolState = VdiVirtualChannel.Instance.GetActiveProtocol();
            _logService.Info("********** currentClientId=" + _currentClientId);

            return true;
        }


        /// <summary>
        /// Event handler when the virtual channel session state changes
        ///
        /// When the RDP session session goes from a good state to being
        /// inactive we will get a new client id when/if the session reconnects
        /// (maybe - see below).  The Citrix no activity timeout (the technical
        /// one not the administrative timeout) will cause the session to go 
        /// inactive and the client to disconnect, then restablish a connection
        /// (they may have dropped the RDP connection).
        /// </summary>
        private void InstanceOnStateChange()
        {
            try
            {
                int newActiveProtocol = VdiVirtualChannel.Instance.GetActiveProtocol();
                int state = VdiVirtualChannel.Instance.GetConnectState();

                _logService.Info($"********** newActiveProtocol={newActiveProtocol}, oldActiveProtocol={_currentActiveProtocolState}, ctxState = {state}");

                // Only a transition from Direct to anything else triggers the client id check.
                // Every other transition just updates the stored protocol.
                if (_currentActiveProtocolState == (int) VirtualChannelProtocol.Direct)
                {
                    // Old protocol is RDP - are we no longer in RDP?
                    // if active protocol is still RDP then the protocol is OK
                    if (newActiveProtocol != (int) VirtualChannelProtocol.Direct)
                    {
                        // Lost RDP connection
                        // check client id to see if reconnection changed it
                        try
                        {
                            string newClientId = VdiVirtualChannel.Instance.GetClientID();

                            _logService.Info($"********** Old Client ID: {_currentClientId}, New Client ID: {newClientId}, IsReady: {VdiVirtualChannel.Instance.IsReady()}");

                            // An empty id on either side is treated the same as a changed id.
                            if (string.IsNullOrEmpty(newClientId) ||
                                string.IsNullOrEmpty(_currentClientId) ||
                                _currentClientId != newClientId)
                            {
                                _logService.Info("********** CLIENT ID MISMATCH ");

                                // Client ID changed or virtual channel disconnected
                                // Need to update to get a new client want to do on the main thread
                                _eventAggregator.GetEvent<VdiClientDisconnectEvent>().Publish();
                            }
                        }
                        catch (Exception e)
                        {
                            _logService.Error(e, "Error getting client id in VdiModeService.");
                        }
                    }
                }

                // Updated even when the client id lookup throws, so the same drop is not reported
                // twice.
                _currentActiveProtocolState = newActiveProtocol;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Error getting active protocol in VdiModeService");
            }
        }

        public bool SupportedOnMediaServiceVersion(string supportedVersion)
        {
            //In Native Mode will always supported for all versions
            if (_vdiMode != VdiMode.VdiWio)
            {
                return true;
            }

            //Need to split the version to get the major version number
            try
            {
                var index = MediaServiceVersion.IndexOf("-", StringComparison.Ordinal);
                return new Version(MediaServiceVersion.Substring(0,index)) >= new Version(supportedVersion);
            }
            catch (Exception)
            {
                _logService.Error("Invalid MediaServiceVersion " + MediaServiceVersion);
                return false;
            }
        }

        public string GetClientVersion()
        {
            return VdiVirtualChannel.Instance.GetClientVersion();
        }


        /// <summary>
        /// Determines if the client is reachable
        /// </summary>
        /// <param name="clientIp">Client IP</param>
        /// <param name="clientPort">Client Port</param>
        /// <param name="timeOutInMs">Time out in milliseconds</param>
        /// <returns>returns true if client passes the reachability test within the given timeout</returns>
        private async Task<bool> IsClientReachable(string clientIp, int clientPort, int timeOutInMs)
        {
            // An empty address counts as unreachable, with no attempt made.
            if (string.IsNullOrEmpty(clientIp))
            {
                _logService.Error($"********* Citrix Gateway: ClientIp={clientIp}");
                return false;
            }

            CancellationTokenSource cts = new CancellationTokenSource();
            Socket client = null;
            System.Net.NetworkInformation.Ping pingSender = null;
            try
            {
                _logService.Info($"*********** Citrix Gateway: ClientIp={clientIp} clientPort={clientPort}");

                // A positive port tests a TCP connect. Otherwise an ICMP ping is sent to the
                // address.
                if (clientPort > 0)
                {
                    // Try Socket-level connection test - in preference to the deprecated Ping
                    client = new Socket(SocketType.Stream, ProtocolType.Tcp);

                    // This will send the Socket connect Dispose() operation after the timeOutInMs ms
                    cts.Token.Register(() => client.Close());
                    // When the timer fires it closes the socket. A pending connect then fails
                    // inside EndConnect, and the callback below turns that into false.
                    cts.CancelAfter(TimeSpan.FromMilliseconds(timeOutInMs));

                    // Register wrapper EndConnect() of Socket.BeginConnect() with TaskFactory.FromAsync that calls client.Dispose
                    bool isConnected = await Task.Factory.FromAsync(client.BeginConnect(clientIp, clientPort, null, null), ar =>
                    {
                        try
                        {
                            // Disposing here stops the timer from closing the socket after the
                            // connect has already finished. The finally block disposes it again,
                            // and repeated Dispose calls are allowed.
                            cts.Dispose();

                            // Callback func receives the await BeginConnect IAsyncResult ar to call for a result:
                            client.EndConnect(ar);
                            return client.Connected;
                        }
                        catch
                        {
                            // thrown when the clientThread is closed
                            _logService.Trace("EndConnect with ObjectDisposedException");
                        }

                        return false;
                    }
                    ).ConfigureAwait(false); //Prevent continuing on with applications thread

                    return isConnected;
                }
                else
                {
                    pingSender = new System.Net.NetworkInformation.Ping();

                    // Wait DontFragment to indicate maximum transmission unit on the path from the source -> destination host (a'la tracepath /Windows-tracert)
                    System.Net.NetworkInformation.PingOptions pingOptions = new System.Net.NetworkInformation.PingOptions();
                    pingOptions.DontFragment = true;

                    // Channel CancellationTokenSource token registration:
                    cts.Token.Register(pingSender.SendAsyncCancel);
                    // The ping is bounded twice: by the Send timeout and by SendAsyncCancel on
                    // this token.
                    cts.CancelAfter(TimeSpan.FromMilliseconds(timeOutInMs));

                    System.Net.NetworkInformation.PingReply reply = await Task.Factory.StartNew(() =>
                    {
                        // Wrap a get PingReply Ping.Send(address, timeout) with a cancellationToken "Task.Factory.StartNew"
                        return pingSender.Send(clientIp, timeOutInMs);
                    }).ConfigureAwait(false);

                    // OperationCanceledException issued when result is completed and the cancellation token is raised:
                    if (cts.Token.IsCancellationRequested)
                    {
                        cts.Token.ThrowIfCancellationRequested();
                    }

                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        _logService.Info("********* Citrix ClientIP Ping Success");
                        return true;
                    }

                    _logService.Info("******** Citrix ClientIP Ping Failed");
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                _logService.Error("********* Citrix Gateway: Port out of range");
            }
            catch (System.Net.NetworkInformation.PingException)
            {
                _logService.Error("********* Citrix Gateway: Ping exception");
            }
            catch (OperationCanceledException)
            {
                _logService.Error("********** Citrix Gateway: Cancellation token timeout expired");
            }
            catch (UnauthorizedAccessException)
            {
                _logService.Error("********** Citrix Gateway: Access denied while attempting to read citrix client ip from registry");
            }
            catch (Exception ex)
            {
                _logService.Error($"********** Citrix Gateway: {ex}");
            }
            finally
            {
                // Cleanup always runs, whether the attempt succeeded, failed or threw.
                cts.Dispose();
                client?.Dispose();
                pingSender?.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Is vdi mode set by splash screen ?
        /// </summary>
        [SuppressMessage("Added for testing", "CC0051:Do not declare read only mutable reference types")]
        private bool VdiModeSet { get; set; }
        private struct VdiConfiguration
        {
            public VdiMode VdiMode;
            public string MediaServiceVersion;
            public int UseRpcProxy;
        }
    }
}
