/*
 * Checks CdtExtensionService against a hand-written IProtobufService. Loading caches the reply,
 * saving sends a validated PUT, and logoff drops the cache. With a failing status a load keeps the
 * cached extensions, a divert load returns null and a divert save returns false. The Server
 * records every request as its verb and its cmd/action pair, so each test can assert the exact
 * order of requests.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Services;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using DrariRia.Dto;
using Google.Protobuf;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtExtensionServiceTests
    {
        /// <summary>
        /// Status is returned on every reply, and Reply, when set, becomes the single data item of
        /// every reply.
        /// </summary>
        private sealed class Server : IProtobufService
        {
            public int Status = 200;
            public object Reply;
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Throws if the parameters lack "cmd" or "action". For example, a validated PUT with
            /// cmd cdtUserExtensions and action cdt is logged as "PUT cdtUserExtensions/cdt
            /// validated". A Reply of the wrong type for T fails the cast.
            /// </summary>
            private Task<StatusResponse<T>> Answer<T>(string verb, Dictionary<string, string> p, bool validate = false)
            {
                Calls.Add($"{verb} {p["cmd"]}/{p["action"]}{(validate ? " validated" : "")}");
                return Task.FromResult(new StatusResponse<T> { Status = Status, Data = Reply == null ? null : new[] { (T)Reply } });
            }

            /// <summary>
            /// Only PUT passes its validate flag on; GET, POST and DELETE are always logged without
            /// it.
            /// </summary>
            public Task<StatusResponse<T>> GetAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null, CancellationTokenSource cancellationTokenSource = null) where T : IMessage<T>, new()
                => Answer<T>("GET", parameters);

            public Task<StatusResponse<T>> PutAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize = null, bool validate = true, string customUrl = null, bool retry = false, CancellationTokenSource cancellationTokenSource = null) where T : IMessage<T>, new()
                => Answer<T>("PUT", parameters, validate);

            public Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None) where T : IMessage<T>, new()
                => Answer<T>("POST", parameters);

            public Task<StatusResponse<T>> DeleteAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string customUrl = null) where T : IMessage<T>, new()
                => Answer<T>("DELETE", parameters);
        }

        [Fact]
        public async Task TheUsersExtensionsAreLoadedCachedSavedAndDroppedOnLogoff()
        {
            var server = new Server();
            // The second and third dependencies are null, so these paths must not use them.
            var service = new CdtExtensionService(server, null, null);
            var loaded = new CdtUserExtensions();
            loaded.UserExtensions.Add(new CdtUserExtension { ExtensionId = 7, ExtensionNumber = "4001" });
            server.Reply = loaded;

            // After a successful load, Extensions is the very object the server returned.
            Assert.True((await service.LoadExtensions()).IsSuccessStatusCode);
            Assert.Same(loaded, service.Extensions);

            // With no reply data, a status of 200 alone is enough for SaveAsync to return true.
            server.Reply = null;
            Assert.True(await service.SaveAsync(loaded.UserExtensions[0]));
            Assert.Equal(new[] { "GET cdtUserExtensions/cdt", "PUT cdtUserExtensions/cdt validated" }, server.Calls);

            service.OnLogoff();
            Assert.Null(service.Extensions);
        }

        [Fact]
        public async Task AFailedLoadKeepsTheCachedExtensionsAndFailedDivertCallsGiveNothing()
        {
            // Every request from this server answers with status 500.
            var server = new Server { Status = 500 };
            var service = new CdtExtensionService(server, null, null);
            var cached = new CdtUserExtensions();
            // InitData seeds the cache that the failed load must leave in place.
            service.InitData(cached);

            Assert.False((await service.LoadExtensions()).IsSuccessStatusCode);
            Assert.Same(cached, service.Extensions);
            Assert.Null(await service.LoadDivertStatuses(new CdtUserExtensionDivertStatuses()));
            Assert.False(await service.SaveDivertStatusesAsync(new CdtUserExtensionDivertStatuses()));
            // Divert statuses are loaded by POST and saved by a validated PUT, both under
            // cdtExtension/cdt.
            Assert.Equal(new[] { "GET cdtUserExtensions/cdt", "POST cdtExtension/cdt", "PUT cdtExtension/cdt validated" }, server.Calls);
        }
    }
}
