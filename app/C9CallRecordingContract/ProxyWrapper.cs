/*
 * Shares one ProxyV1 through a lazily created instance and guards every call with a lock, so
 * requests to the recording service run one at a time. Before each call the wrapper creates the
 * proxy if it is missing, replaces it if it is faulted, and forwards the call only when the proxy
 * is Created or Opened. In any other state the method returns false without contacting the
 * service. TearDownProxy closes or aborts the old proxy and always clears the field, so SetupProxy
 * starts fresh.
 */
using System;
using System.ServiceModel;

namespace C9CallRecordingContract
{
    public class ProxyWrapper : IServiceV1
    {
        /// <summary>
        /// Static, so it serializes calls across all wrapper instances, not only the singleton.
        /// </summary>
        private static readonly object padlock = new object();

        protected ProxyWrapper()
        {
            SetupProxy();
        }

        private static ProxyWrapper _instance;

        /// <summary>
        /// Creates the instance on first use, and the constructor already builds a proxy.
        /// </summary>
        public static ProxyWrapper Instance()
        {
            return _instance ?? (_instance = new ProxyWrapper());
        }

        private ProxyV1 _proxy;

        private void SetupProxy()
        {
            _proxy = new ProxyV1();
        }

        /// <summary>
        /// A faulted channel cannot be closed cleanly, so it is aborted. Communication and timeout
        /// errors during Close also fall back to Abort, and any other exception aborts the proxy
        /// and is rethrown after the field is cleared.
        /// </summary>
        private void TearDownProxy()
        {
            try
            {
                if (_proxy == null)
                {
                    return;
                }

                if (_proxy.State != CommunicationState.Faulted)
                {
                    _proxy.Close();
                }
                else
                {
                    _proxy.Abort();
                }
            }
            catch (CommunicationException)
            {
                _proxy?.Abort();
            }
            catch (TimeoutException)
            {
                _proxy?.Abort();
            }
            catch (Exception)
            {
                _proxy?.Abort();
                throw;
            }
            finally
            {
                _proxy = null;
            }
        }

        /// <summary>
        /// Proxy call to the SVC that deletes the specified file
        /// </summary>
        public bool Delete(string fullFilePath)
        {
            lock (padlock)
            {
                var result = false;

                if (_proxy == null)
                {
                    SetupProxy();
                }

                // The replacement proxy starts in the Created state, so the check below still lets
                // the call through.
                if (_proxy?.State == CommunicationState.Faulted)
                {
                    TearDownProxy();
                    SetupProxy();
                }

                // Any other state, such as Closed, skips the call, and the method returns false.
                if (_proxy?.State == CommunicationState.Created || _proxy?.State == CommunicationState.Opened)
                {
                    result = _proxy.Delete(fullFilePath);
                }

                return result;
            }
        }

        /// <summary>
        /// Proxy call to the SVC that creates a directory in the Inin recording path
        /// </summary>
        public bool CreateDirectory(string subFolder)
        {
            lock (padlock)
            {
                var result = false;

                if (_proxy == null)
                {
                    SetupProxy();
                }

                if (_proxy?.State == CommunicationState.Faulted)
                {
                    TearDownProxy();
                    SetupProxy();
                }

                if (_proxy?.State == CommunicationState.Created || _proxy?.State == CommunicationState.Opened)
                {
                    result = _proxy.CreateDirectory(subFolder);
                }

                return result;
            }
        }
    }
}
