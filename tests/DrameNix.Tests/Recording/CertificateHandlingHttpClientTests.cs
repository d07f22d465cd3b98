/*
 * Checks that a request goes out through CertificateHandlingHttpClient while the current user's
 * personal store holds a client certificate. The test puts a fresh self-signed certificate in that
 * store and serves a local HttpListener on a free port. It posts to that listener with the client
 * set up as CallRecordHttpClient makes it. The finally block removes the certificate whatever the
 * outcome.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Tests.Components;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    // The call record upload sends through the client that hands the user's client certificates to
    // its handler before the first request.
    public class CertificateHandlingHttpClientTests
    {
        [Fact]
        public async Task ARecordIsSentWhenTheUserHoldsAClientCertificate()
        {
            // Sets the log service instance to a fake through reflection when none exists yet.
            if (LogService.Instance == null)
                typeof(LogService).GetProperty(nameof(LogService.Instance)).SetValue(null, Fake.Of<ILogService>());
            // The certificate is valid from a day back to a day ahead, so clock skew around the
            // run cannot leave it outside its validity period.
            using var key = RSA.Create(2048);
            using var certificate = new CertificateRequest("CN=DrameNix test client", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            // Binding to port 0 lets the system pick a free port, which is read and released for
            // the HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                // As CallRecordHttpClient makes it.
                var client = new CertificateHandlingHttpClient { Timeout = TimeSpan.FromSeconds(60) };
                // Closing the response without setting a status sends 200, and the continuation
                // yields the path the listener saw.
                var received = listener.GetContextAsync().ContinueWith(context => { context.Result.Response.Close(); return context.Result.Request.Url.AbsolutePath; });

                var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, $"http://127.0.0.1:{port}/intercoms"), CancellationToken.None);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("/intercoms", await received.WaitAsync(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                store.Remove(certificate);
            }
        }
    }
}
