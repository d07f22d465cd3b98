/*
 * Gives callers one fault-tolerant client for the named-pipe transmit service. ServiceProxy is a
 * thin ClientBase that forwards each contract call over a transport-secured net.pipe channel to
 * Constants.ProxyEndpoint. ServiceProxyWrappper owns one ServiceProxy, and each of its operations
 * follows the same steps under a shared lock: recreate the proxy if it is missing or faulted, skip
 * the call unless the proxy is Created or Opened, then forward it. Exceptions are logged through
 * NLog instead of thrown, and the value-returning operations hand back null, false or a JSON error
 * log in their place.
 */
using System.ServiceModel;
using Newtonsoft.Json;
using NLog;

namespace C9RecordingTransmitContract
{
    /// <summary>
    /// The endpoint, binding and contract description are built in code here rather than read from
    /// application configuration.
    /// </summary>
    class ServiceProxy : ClientBase<IRecordingTransmitContract>
    {
        public ServiceProxy()
            : base(
                new System.ServiceModel.Description.ServiceEndpoint(
                    System.ServiceModel.Description.ContractDescription.GetContract(
                        typeof(IRecordingTransmitContract)),
                    new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport),
                    new EndpointAddress(Constants.ProxyEndpoint)))
        {
        }

        /// <summary>
        /// These members forward straight to Channel. ClientBase opens the channel on first use,
        /// and any communication exception goes on to the wrapper.
        /// </summary>
        public void SetRpc(string ip, string port, string cert, int keepAliveTimeMs, int keepAliveTimeoutMs)
        {
            Channel.SetRpc(ip, port, cert, keepAliveTimeMs, keepAliveTimeoutMs);
        }

        public void SetRecordingDirectory(string dir)
        {
            Channel.SetRecordingDirectory(dir);
        }

        public void DisconnectRpc()
        {
            Channel.DisconnectRpc();
        }

        public string GetLogs()
        {
            return Channel.GetLogs();
        }

        public bool CheckChannelStatus()
        {
            return Channel.CheckChannelStatus();
        }

        public TransmitHeartBeatMessage CheckHeartBeat()
        {
            return Channel.CheckHeartBeat();
        }
    }

    public class ServiceProxyWrappper : IRecordingTransmitContract
    {
        /// <summary>
        /// Created lazily by Instance() and then reused for every later call.
        /// </summary>
        private static ServiceProxyWrappper _instance;
        /// <summary>
        /// Static, so one lock serialises all use of _proxy, including the teardown and rebuild
        /// that precede a call.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Null after TearDownProxy runs. Every operation rebuilds it before use, so no method
        /// relies on it staying non-null between calls.
        /// </summary>
        private ServiceProxy _proxy;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Building the proxy here means the first Instance() call already creates a ServiceProxy,
        /// though no channel opens until the first forwarded call.
        /// </summary>
        protected ServiceProxyWrappper()
        {
            SetupProxy();
        }

        public static ServiceProxyWrappper Instance()
        {
            return _instance ?? (_instance = new ServiceProxyWrappper());
        }

        private void SetupProxy()
        {
            _proxy = new ServiceProxy();
        }

        /// <summary>
        /// A faulted channel cannot be closed gracefully, so it is aborted instead. Communication
        /// or timeout errors raised by Close are absorbed by aborting. Any other exception aborts
        /// and is rethrown. In every path the finally block clears _proxy, so the next SetupProxy
        /// starts from a fresh object.
        /// </summary>
        private void TearDownProxy()
        {
            try
            {
                if (_proxy == null)
                    return;
                if (_proxy.State != CommunicationState.Faulted)
                    _proxy.Close();
                else
                    _proxy.Abort();
            }
            catch (CommunicationException)
            {
                _proxy?.Abort();
            }
            catch (System.TimeoutException)
            {
                _proxy?.Abort();
            }
            catch (System.Exception)
            {
                _proxy?.Abort();
                throw;
            }
            finally
            {
                _proxy = null;
            }
        }

        public void SetRpc(string ip, string port, string cert, int keepAliveTimeMs, int keepAliveTimeoutMs)
        {
            lock (padlock)
            {
                try
                {
                    if (_proxy == null)
                        SetupProxy();
                    // WCF will not reuse a faulted channel, so it is replaced with a new proxy in
                    // the Created state.
                    if (_proxy.State == CommunicationState.Faulted)
                    {
                        TearDownProxy();
                        SetupProxy();
                    }
                    // Any other state, such as Opening, Closing or Closed, turns the call into a
                    // silent no-op.
                    if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened)
                        return;
                    _proxy.SetRpc(ip, port, cert, keepAliveTimeMs, keepAliveTimeoutMs);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e, $"Exception calling delete through proxy, message=\"{e.Message}\"");
                }
            }
        }

        public void SetRecordingDirectory(string dir)
        {
            lock (padlock)
            {
                try
                {
                    if (_proxy == null)
                        SetupProxy();
                    if (_proxy.State == CommunicationState.Faulted)
                    {
                        TearDownProxy();
                        SetupProxy();
                    }
                    if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened)
                        return;
                    _proxy.SetRecordingDirectory(dir);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e, $"Exception calling delete through proxy, message=\"{e.Message}\"");
                }
            }
        }

        public string GetLogs()
        {
            lock (padlock)
            {
                try
                {
                    if (_proxy == null)
                        SetupProxy();
                    if (_proxy.State == CommunicationState.Faulted)
                    {
                        TearDownProxy();
                        SetupProxy();
                    }
                    // Null here means the proxy was unusable, which is distinct from the JSON
                    // string returned after an exception.
                    if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened) return null;
                    return _proxy.GetLogs();
                }
                catch (System.Exception e)
                {
                    var message = $"Exception calling GetLogs through proxy, message=\"{e.Message}\"";
                    Logger.Error(e, message);
                    // The failure comes back as a JSON array holding one Error-level TransmitLog
                    // with the message and exception, so a caller parsing GetLogs output sees it
                    // as an ordinary log entry.
                    return JsonConvert.SerializeObject(new[] {new TransmitLog(message, LogType.Error, exception: e)});
                }
            }
        }

        public bool CheckChannelStatus()
        {
            // The post-decrement tests 3, 2 and 1 as true and then 0 as false, so at most three
            // attempts are made.
            var retryCount = 3;
            while (retryCount-- > 0)
            {
                // The lock is taken per attempt and released between them, so other operations can
                // interleave with the retries.
                lock (padlock)
                {
                    try
                    {
                        if (_proxy == null)
                            SetupProxy();
                        if (_proxy.State == CommunicationState.Faulted)
                        {
                            TearDownProxy();
                            SetupProxy();
                        }
                        // An unusable state uses up one attempt, just as an exception does.
                        if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened) continue;
                        return _proxy.CheckChannelStatus();
                    }
                    catch (System.Exception e)
                    {
                        var message = $"Exception calling channel status through proxy, message=\"{e.Message}\"";
                        Logger.Error(e, message);
                    }
                }
            }
            // False covers both a service that reported a bad channel and three failed attempts to
            // reach it.
            return false;
        }

        public TransmitHeartBeatMessage CheckHeartBeat()
        {
            lock (padlock)
            {
                try
                {
                    if (_proxy == null)
                        SetupProxy();
                    if (_proxy.State == CommunicationState.Faulted)
                    {
                        TearDownProxy();
                        SetupProxy();
                    }
                    // Null is returned both here and after a logged exception, so the two cases
                    // look the same to the caller.
                    if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened) return null;
                    return _proxy.CheckHeartBeat();
                }
                catch (System.Exception e)
                {
                    var message = $"Exception calling transmit service heartbeat through proxy, message=\"{e.Message}\"";
                    Logger.Error(e, message);
                }
            }
            return null;
        }

        public void DisconnectRpc()
        {
            lock (padlock)
            {
                try
                {
                    if (_proxy == null)
                        SetupProxy();
                    if (_proxy.State == CommunicationState.Faulted)
                    {
                        TearDownProxy();
                        SetupProxy();
                    }
                    if (_proxy.State != CommunicationState.Created && _proxy.State != CommunicationState.Opened)
                        return;
                    _proxy.DisconnectRpc();
                }
                catch (System.Exception e)
                {
                    Logger.Error(e, $"Exception calling delete through proxy, message=\"{e.Message}\"");
                }
            }
        }
    }
}
