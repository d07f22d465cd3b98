/*
 * Holds the connection state and the diagnostics shared by remote controllers. State is bindable,
 * starts as Disconnected and changes only through UpdateStateConnection, either directly or
 * deferred onto the action queue built by the factory. Each real change raises a property-change
 * notification and then the OnConnectionStateChanged hook. LogEndpointLocalPort resolves a URL's
 * host and polls the machine's active TCP connections to log which local port reaches it. Dispose
 * releases the queue.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using C9RemoteContracts.Model;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;
using Prism.Mvvm;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    using C9RemoteContracts;
    
    public abstract class RemoteControllerBase : BindableBase, IRemoteController
    {
        /// <summary>
        /// Created once per controller from the factory. Subclasses and
        /// UpdateStateConnectionStateOnQueue post work to it, and Dispose releases it.
        /// </summary>
        protected readonly IConcurrentActionPriorityQueue Queue;
        protected readonly ILogService LogService;
        private ConnectionState _state;

        public abstract void Start();
        public abstract Task Stop();

        protected RemoteControllerBase(IConcurrentActionQueueFactory concurrentActionQueueFactory, ILogService logService)
        {
            LogService = logService;
            State = ConnectionState.Disconnected;
            Queue = concurrentActionQueueFactory.Create();
        }

        public ConnectionState State
        {
            get => _state;
            // The setter is private so every change goes through UpdateStateConnection. Prism's
            // SetProperty raises PropertyChanged only when the value actually differs.
            private set => SetProperty(ref _state, value);
        }

        protected void UpdateStateConnectionStateOnQueue(ConnectionState newState)
        {
            // The lambda captures newState, so the comparison with the current State happens when
            // the queue runs the action, not when it is enqueued.
            Queue.Enqueue(() => UpdateStateConnection(newState));
        }

        protected void UpdateStateConnection(ConnectionState newState)
        {
            var oldState = State;
            // A same-state update is dropped, so setting Disconnected while already Disconnected
            // raises neither PropertyChanged nor the hook.
            if (oldState != newState)
            {
                State = newState;
                // The hook runs after State already holds newState, so an override that reads
                // State sees the new value.
                OnConnectionStateChanged(oldState, newState);
            }
        }

        protected virtual void OnConnectionStateChanged(ConnectionState oldState, ConnectionState newState){}

        /// <summary>
        /// Never rethrows. Every failure is logged as a warning and the method returns without
        /// logging a port.
        /// </summary>
        protected async Task LogEndpointLocalPort(string url)
        {
            
            IPAddress[] remoteHostAddresses;
            try
            {
                var host = new Uri(url);
                // Dns.GetHostAddresses blocks, so the method runs synchronously up to its first
                // await.
                remoteHostAddresses = Dns.GetHostAddresses(host.Host);
            }
            catch (Exception e)
            {
                switch (e)
                {
                    case ArgumentOutOfRangeException _:
                        LogService.Warn(e, "The address " + url.Substring(0, 255) + " is too long");
                        break;
                    case ArgumentNullException _:
                        LogService.Warn(e);
                        break;
                    case UriFormatException _:
                    case ArgumentException _:
                    case FormatException _:
                        LogService.Warn(e, "The address " + url + " is not a valid url");
                        break;
                    case System.Net.Sockets.SocketException _:
                        LogService.Warn(e, "Cannot resolve host address " + url);
                        break;
                    default:
                        LogService.Warn(e, "Unreachable exception");
                        break;
                }
                return;
            }

            if (remoteHostAddresses.Length == 0)
            {
                LogService.Warn("It is not possible to resolve CTI host IP addresses");
                return;
            }

            var localIpProperties = IPGlobalProperties.GetIPGlobalProperties();

            TcpConnectionInformation[] tcpConnInfoArray = null;
            TcpConnectionInformation activeConnectionToHost = null;
            // Polls up to 10 times and waits one second after each miss, so a connection that
            // appears late can still be found. With no match at all, the method spends about 10
            // seconds waiting before it gives up.
            for (int i = 0; activeConnectionToHost == null && i < 10; i++)
            {
                try
                {
                    tcpConnInfoArray = localIpProperties.GetActiveTcpConnections();
                }
                catch (Exception e)
                {
                    switch (e)
                    {
                        case NetworkInformationException _:
                            LogService.Warn(e,
                                "It is not possible to retrieve the local active tcp connections");
                            break;
                        default:
                            LogService.Warn(e, "Unreachable exception");
                            break;
                    }
                    return;
                }

                // Picks the first active connection whose remote address equals any resolved host
                // address. Ports are not compared, so any connection to the same host can match.
                activeConnectionToHost = tcpConnInfoArray.FirstOrDefault(x => remoteHostAddresses.Any(y => y.Equals(x.RemoteEndPoint.Address)));
                if (activeConnectionToHost == null)
                {
                    await Task.Delay(1000);
                }
            }

            if (activeConnectionToHost == null)
            {
                // The missing-port message is logged only while State is ConnectedAndReady; in any
                // other state the method returns silently.
                if (State == ConnectionState.ConnectedAndReady)
                {
                    LogService.Info("CTI connection enstablished but it is not possible to read the local port used");
                }
                return;
            }

            var message =
                $"CTI controller connected through local port {activeConnectionToHost.LocalEndPoint.Port}, State: {activeConnectionToHost.State}";

            LogService.Info(message);
        }

        public void Dispose()
        {
            Queue?.Dispose();
        }
    }
}
