/*
 * HttpClient that attaches suitable client certificates from the CurrentUser and LocalMachine
 * personal stores to its own handler and adjusts them between requests. The first SendAsync, under
 * a lock, collects certificates that have a private key, allow client authentication and are
 * within their validity dates. A server validation callback then reorders them once, putting first
 * those whose chain shares an issuer with the server's chain. When a send fails with a secure
 * channel error, the first certificate is dropped and the error rethrown, so the next request
 * offers the next certificate.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CertificateHandlingHttpClient : HttpClient
    {
        private static readonly ILogService _logService = LogService.Instance;
        private readonly HttpClientHandler _httpClientHandler;

        /// <summary>
        /// Set at the start of the first LoadClientCertificates call, whatever it finds, so loading
        /// is attempted only once per instance.
        /// </summary>
        private bool _clientCertificatesLoaded;
        /// <summary>
        /// Makes the validation callback reorder the certificates only at the first server
        /// handshake.
        /// </summary>
        private bool _clientCertificatesSorted;
        private readonly object _clientCertificatesLock = new object();

        /// <summary>
        /// The out parameter hands back the handler it creates, so the constructor can keep a
        /// reference to the same handler the base HttpClient was built with.
        /// </summary>
        public CertificateHandlingHttpClient()
            : base(CreateHttpClientHandler(out var handler))
        {
            _httpClientHandler = handler;
        }

        private static HttpClientHandler CreateHttpClientHandler(out HttpClientHandler handler)
        {
            handler = new HttpClientHandler()
            {
                // prevent auto-detection from Internet Explorer settings (when a user has upgraded to IE10 or IE11)
                UseProxy = false,
            };

            return handler;
        }

        /// <summary>
        /// Loads the certificates and installs the validation callback; when none are found, no
        /// callback is set and the handler keeps its default server validation.
        /// </summary>
        private void LoadClientCertificates()
        {
            if (_clientCertificatesLoaded)
            {
                return;
            }
            _clientCertificatesLoaded = true;

            List<X509Certificate2> clientCertificates = GetClientCertificates(StoreLocation.CurrentUser)
                .Concat(GetClientCertificates(StoreLocation.LocalMachine)).ToList();

            if (clientCertificates.Count == 0)
            {
                _logService.Info("No client certificates found.");
                return;
            }

            SetClientHandlerCertificates(clientCertificates);

            // Accepts the server certificate only when there are no SSL policy errors; on its
            // first call it also reorders the client certificates against the server chain.
            _httpClientHandler.ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) =>
            {
                if (!_clientCertificatesSorted)
                {
                    _clientCertificatesSorted = true;
                    var sortedCertificates = SortClientCertificates(chain.ChainElements, clientCertificates);
                    SetClientHandlerCertificates(sortedCertificates);
                }

                return sslErrors == System.Net.Security.SslPolicyErrors.None;
            };
        }

        /// <summary>
        /// Clears the collection before it enumerates the input, so callers must pass a list
        /// already built that does not read from the handler's own collection, as both callers do.
        /// </summary>
        private void SetClientHandlerCertificates(IEnumerable<X509Certificate2> clientCertificates)
        {
            _httpClientHandler.ClientCertificates.Clear();
            _httpClientHandler.ClientCertificates.AddRange(clientCertificates.ToArray());
        }

        public override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            lock (_clientCertificatesLock)
            {
                LoadClientCertificates();
            }

            try
            {
                return await base.SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException ex) when (ex.InnerException is WebException
                                                  && ((WebException)ex.InnerException).Status == WebExceptionStatus.SecureChannelFailure
                                                  && _httpClientHandler.ClientCertificates.Count > 0)
            {
                // probably failed due to a client certificates handshake problem (iOS Sectigo OV Cert)
                _logService.Warn($"Removing client certificate '{_httpClientHandler.ClientCertificates[0].Subject}' due to TLS failure.");
                // Drops the first certificate and keeps the rest in order, so A, B, C becomes B,
                // C; once none remain the filter no longer matches and the error passes through
                // unchanged.
                var workingCertificates = _httpClientHandler.ClientCertificates.Cast<X509Certificate2>().Skip(1).ToList();
                SetClientHandlerCertificates(workingCertificates);
                // Rethrown so this request still fails; only later requests use the shorter list.
                throw;
            }
        }

        /// <summary>
        /// Any error while opening or reading the store is logged at info level, and the
        /// certificates accepted before it are still returned.
        /// </summary>
        private static IEnumerable<X509Certificate2> GetClientCertificates(StoreLocation storeLocation)
        {
            var clientCertificates = new List<X509Certificate2>();

            try
            {
                using (var store = new X509Store(StoreName.My, storeLocation))
                {
                    store.Open(OpenFlags.ReadOnly);

                    foreach (X509Certificate2 certificate in store.Certificates)
                    {
                        var keyUsageExtension = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();

                        // client certificate containing private key (pk), for client auth (ca), valid period (ap)
                        bool pk = certificate.HasPrivateKey;
                        bool ca = keyUsageExtension != null && keyUsageExtension.EnhancedKeyUsages.OfType<Oid>().Any(oid => oid.Value == "1.3.6.1.5.5.7.3.2");
                        // ap is true when the certificate has no enhanced key usage extension or
                        // an empty one, so it is accepted without the client authentication entry.
                        bool ap = keyUsageExtension == null || keyUsageExtension.EnhancedKeyUsages.Count == 0;
                        bool valid = (pk && (ca || ap) && certificate.NotAfter > DateTime.Now && certificate.NotBefore < DateTime.Now);

                        if (valid)
                        {
                            clientCertificates.Add(certificate);
                            _logService.Info($"Found valid client certificate: '{certificate.Subject}' from {storeLocation}");
                        }
                        else
                        {
                            _logService.Info($"Ignoring certificate '{certificate.Subject}' from {storeLocation} "
                                + $"(pk={pk} ca={ca} ap={ap} from={certificate.NotBefore} to={certificate.NotAfter})");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Info(ex, $"Exception while loading client certificates from {storeLocation}");
            }

            return clientCertificates;
        }

        /// <summary>
        /// OrderByDescending on a boolean puts matching certificates first, and LINQ ordering is
        /// stable, so each group keeps its store order. With A, B, C where only B and C share an
        /// issuer with the server chain, the result is B, C, A, and the log loop reports B and C as
        /// the ones moved ahead of the original first certificate.
        /// </summary>
        private static IEnumerable<X509Certificate2> SortClientCertificates(
            X509ChainElementCollection serverCertificateChain,
            IList<X509Certificate2> clientCertificates)
        {
            var serverCertChainIssuers = serverCertificateChain.Cast<X509ChainElement>().Select(element => element.Certificate.Issuer).ToList();
            _logService.Info("Validating client certificates against server certificate chain: " + string.Join(", ", serverCertChainIssuers));

            var sortedCertificates = clientCertificates
                .OrderByDescending(cert =>
                {
                    var chain = new X509Chain();
                    // Only the elements produced by Build are used; their issuer names are
                    // compared as strings with the server chain's issuers.
                    chain.Build(cert);

                    // Client root certificates may be signed by GlobalSign Root CA - R1, while the server's SSL certificate is signed by DigiCert, which often uses the root GlobalSign Root CA - R3.
                    // GlobalSign root certificates are cross-signed to allow for backward compatibility with older clients. This means that a system may trust the older root 
                    // certificate and still validate a certificate chain from the newer root. The key pair is the same across all generations (R1–R6)
                    return chain.ChainElements.Cast<X509ChainElement>()
                        .Any(element => serverCertChainIssuers.Contains(element.Certificate.Issuer));
                })
                .ToList();

            foreach (var sortedCertificate in sortedCertificates.TakeWhile(sortedCertificate => !sortedCertificate.Equals(clientCertificates.First())))
            {
                _logService.Info($"Client certificate '{sortedCertificate.Subject}' matches server certificate chain - prioritized");
            }

            return sortedCertificates;
        }
    }
}
