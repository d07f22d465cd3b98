/*
 * Tests the save path of the button board preference cache against Server, a DispatchProxy that
 * answers as the preference service, the user info cache and the log alike. Server keeps its
 * status and call list in static fields, so each test clears Calls and sets Status before it
 * builds a cache, and the tests depend on that reset. The cache is seeded with InitData. Each test
 * then checks which server method SaveAsync calls, what ends up cached and whether the saved event
 * fires.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Services.ButtonBoardConfiguration;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrariRia.Dto;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardConfigurationTests
    {
        /// <summary>The preference server: records the method called and answers with Status and the board it was sent, numbered 7; logging does nothing.</summary>
        public class Server : DispatchProxy
        {
            /// <summary>
            /// Static, so every proxy and every test shares one value. Each test sets it before
            /// saving.
            /// </summary>
            public static int Status = 200;
            public static readonly List<string> Calls = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Calls through the log and user info interfaces return null without being
                // recorded, so Calls holds only preference service methods.
                if (method.DeclaringType != typeof(IButtonBoardPreferenceService))
                {
                    return null;
                }

                Calls.Add(method.Name);
                // Copies the board that was sent and gives the copy Id 7, so a test can tell the
                // server's copy from the board it cached.
                var saved = new DrariRia.Dto.ButtonBoard((DrariRia.Dto.ButtonBoard)args[0]) { Id = 7 };
                // Every preference method answers the same way: a completed task holding the
                // status and a Data array with one item.
                return Task.FromResult(new StatusResponse<DrariRia.Dto.ButtonBoard> { Status = Status, Data = new[] { saved } });
            }
        }

        private static ButtonBoardPreferenceCacheService Cache(DrariRia.Dto.ButtonBoard board)
        {
            var cache = new ButtonBoardPreferenceCacheService(DispatchProxy.Create<ILogService, Server>(),
                DispatchProxy.Create<IUserInfoCacheService, Server>(), DispatchProxy.Create<IButtonBoardPreferenceService, Server>());
            cache.InitData(board);
            return cache;
        }

        [Fact]
        public void ANewBoardIsPostedAndTheServersCopyReplacesTheCache()
        {
            Server.Calls.Clear();
            Server.Status = 200;
            // This board has no Id, so it is posted. The failure test's board has Id 4 and is put
            // instead.
            var cache = Cache(new DrariRia.Dto.ButtonBoard { UserId = 3 });
            var saved = 0;
            cache.ButtonBoardPreferenceSaved += () => saved++;

            Assert.Equal(200, cache.SaveAsync().Result.Status);
            Assert.Equal(new[] { "PostAsync" }, Server.Calls);
            // Id 7 comes from Server's copy, which shows that the response replaced the cached
            // board. Versioning is also on after the save.
            Assert.Equal(7UL, cache.ButtonBoard.Id);
            Assert.True(cache.ButtonBoard.VersioningEnabled);
            Assert.Equal(1, saved);

            // Once the server holds it, the board is updated in place.
            cache.SaveAsync().Wait();
            Assert.Equal(new[] { "PostAsync", "PutAsync" }, Server.Calls);
        }

        [Fact]
        public void AFailedSaveLeavesTheCacheAndRaisesNothing()
        {
            Server.Calls.Clear();
            Server.Status = 500;
            var board = new DrariRia.Dto.ButtonBoard { Id = 4 };
            var cache = Cache(board);
            var saved = 0;
            cache.ButtonBoardPreferenceSaved += () => saved++;

            Assert.Equal(500, cache.SaveAsync().Result.Status);
            Assert.Equal(new[] { "PutAsync" }, Server.Calls);
            // On a 500 the cache still holds the very object given to InitData, not a copy.
            Assert.Same(board, cache.ButtonBoard);
            Assert.Equal(0, saved);
        }
    }
}
