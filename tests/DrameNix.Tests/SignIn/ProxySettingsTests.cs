/*
 * Runs the proxy settings page end to end before any login. ProxySettingsViewModel writes the
 * proxy into ApplicationSettingsCacheService, which saves through a recording file manager. A
 * second page instance then reads the same values back. Finally, ConnectionProvider's HttpClient
 * must send its request to the loopback TcpListener that plays the proxy. The single
 * ApplicationSettings object that Load returns is what carries the values from one page to the
 * other.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.Authentication;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    public class ProxySettingsTests
    {
        [Fact]
        public async Task BeforeALoginTheProxyPageSavesTheProxyLoadsItBackAndTheWebClientsGoThroughIt()
        {
            // The proxy: a listener on the loopback.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            var stored = new ApplicationSettings();
            // Load always returns the same stored object and Save reports success, so values
            // written by the first page are there when the second page loads.
            var files = Fake.Of<IApplicationSettingFileManager>((name, args) => name == "Load" ? stored : name == "Save" ? true : null);
            var parameters = new ApplicationParameters(null, null, 0, null, false, false, false, null, false, false, null, null, false, null, null, false, false, false, null, false, null, null, null, null);
            var settings = new ApplicationSettingsCacheService(Fake.Of<ILogService>(), files, parameters);
            // Load must run before the pages touch settings, so the cache holds the stored object.
            settings.Load();
            var adapter = new ProxyAdapter(Fake.Of<ILogService>());
            var provider = new ConnectionProvider(Fake.Of<ILogService>(), adapter, settings, parameters);

            var page = new ProxySettingsViewModel(settings, adapter, provider);
            // LoadCommand fills the page from settings before its fields are edited; OkCommand
            // then applies and saves them.
            page.LoadCommand.Execute(null);
            page.EnableProxy = true;
            page.Address = "127.0.0.1";
            page.Port = port;
            page.OkCommand.Execute(null);

            Assert.Contains(Fake.CallsOf(files), c => c.Name == "Save");
            var reopened = new ProxySettingsViewModel(settings, adapter, provider);
            reopened.LoadCommand.Execute(null);
            Assert.Equal((true, "127.0.0.1", port), (reopened.EnableProxy, reopened.Address, reopened.Port));

            // The .invalid host never resolves, so the request can only reach the listener through
            // the proxy. Through a proxy, HTTP puts the absolute URL in the request line, which
            // the next assertion reads.
            var request = provider.GetHttpClient("http://rest.invalid/").GetAsync("http://rest.invalid/pages");
            using (var client = await proxy.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10)))
            {
                var stream = client.GetStream();
                Assert.Equal("GET http://rest.invalid/pages HTTP/1.1", await new StreamReader(stream, Encoding.ASCII).ReadLineAsync());
                // Content-Length 0 and Connection: close let the client finish the response
                // without waiting for more bytes.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                Assert.Equal(HttpStatusCode.OK, (await request.WaitAsync(TimeSpan.FromSeconds(10))).StatusCode);
            }
            proxy.Stop();
        }
    }
}
