/*
 * Checks the CTI heartbeat service once the connection is up. Recorder proxies log every call, and
 * the timer factory call gives up the callback and the times. The preferences answer a 5-second
 * heartbeat and a 30-second wait. The controller manager records the ping sends and the restart
 * that the callback causes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using C9Logging.Contracts;
using C9RemoteContracts.Model;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts.Common;
using QuabeVia.Components.RemoteControl.Services;
using Xunit;

namespace DrameNix.Tests.Remote
{
    public class CtiHeartbeatTests
    {
        public class Recorder : DispatchProxy
        {
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            public Func<string, object> Reply = _ => null;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add((targetMethod.Name, args));
                return Reply(targetMethod.Name);
            }
        }

        // Connected, the CTI heartbeat pings at least every 20 seconds and waits at least twice that for a
        // pong; a ping while pongs come sends a heartbeat, and past the wait the remote controller restarts.
        [Fact]
        public void The_heartbeat_pings_while_pongs_come_and_restarts_the_controller_after_the_wait()
        {
            var timers = DispatchProxy.Create<ITimerFactory, Recorder>();
            var preferences = DispatchProxy.Create<IUserPreferenceCacheService, Recorder>();
            ((Recorder)(object)preferences).Reply = name => name == "get_Misc"
                ? new Misc { CtiWebSocketApplicationHeartBeatSecs = 5, CtiWebSocketApplicationMissedHeartBeatMaxWaitSecs = 30 }
                : null;
            var manager = DispatchProxy.Create<IRemoteControllerManager, Recorder>();
            var service = new CtiHeartbeatService(DispatchProxy.Create<ILogService, Recorder>(), timers,
                new Lazy<IRemoteControllerManager>(() => manager), preferences);

            service.OnConnectionStateChanged(ConnectionState.Connected);

            var timer = ((Recorder)(object)timers).Calls.Single().Args;
            // The preference values are raised to their floors: the 5-second heartbeat becomes 20
            // seconds, and the 30-second wait becomes 40, twice the heartbeat.
            Assert.Equal(TimeSpan.FromSeconds(40), timer[1]);
            Assert.Equal(TimeSpan.FromSeconds(20), timer[3]);
            var ping = (TimerCallback)timer[0];
            var sent = ((Recorder)(object)manager).Calls;

            // The callback is invoked directly with the 40-second wait as its state, and it sends
            // one heartbeat ping through the manager.
            ping(timer[1]);
            Assert.IsType<DrariRia.Dto.HeartBeatPing>(sent.Single(c => c.Name == "Send").Args[0]);

            // Called with a negative span, the wait has run out, so the callback restarts the
            // controller once.
            ping(TimeSpan.FromSeconds(-1));
            Assert.Single(sent, c => c.Name == "Restart");
        }
    }
}
