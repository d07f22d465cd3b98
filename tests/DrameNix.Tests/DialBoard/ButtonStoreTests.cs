/*
 * Tests how ButtonStore dispatches button presses to connection strategies. The store is built by
 * reflection from its first constructor, using a real connection store and queue factory plus a
 * strategy factory that maps each given strategy by its type. Other constructor parameters get
 * empty fakes. Presses go through OnConnectionStrategyInvoke: its result says whether a strategy
 * of the request's type exists. The store runs presses on its queue, and gateway effects are
 * polled until they appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts.Connection;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using QuabeVia.Components.DialBoard;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Connection;
using C9CallTypes.ShoutDown.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using Xunit;

namespace DrameNix.Tests.DialBoard
{
    public class ButtonStoreTests
    {
        /// <summary>
        /// Requests passed to the fake strategy's Execute, in call order.
        /// </summary>
        private readonly List<IConnectionRequest> _executed = new List<IConnectionRequest>();
        /// <summary>
        /// The one result that the fake strategy returns for every Execute.
        /// </summary>
        private readonly IntercomConnectionResult _result = new IntercomConnectionResult();

        // The store as DialPadModule joins it: its connection store and queue are the program's own,
        // and the strategies given (or one for the given type) are registered.
        private ButtonStore Store(ConnectionStrategyType registered, ConnectionStore connections = null) =>
            Store(connections, Fake.Of<IConnectionStrategy>((name, args) =>
            {
                // Every call except Execute answers with the registered type, which is how the
                // fake reports its StrategyType.
                if (name != nameof(IConnectionStrategy.Execute)) return registered;
                _executed.Add((IConnectionRequest)args[0]);
                return _result;
            }));

        /// <summary>
        /// Each constructor parameter is matched by its exact type: the connection store (a new one
        /// if none is given), the real queue factory and the strategy factory. Every other
        /// parameter gets a fake with no handler, which is built through reflection on Fake.Of.
        /// </summary>
        internal static ButtonStore Store(ConnectionStore connections, params IConnectionStrategy[] registered)
        {
            // Every call to the factory returns a new dictionary keyed by StrategyType; two
            // strategies of the same type would make ToDictionary throw.
            var strategies = Fake.Of<IConnectionStrategyFactory>((name, args) => registered.ToDictionary(s => s.StrategyType));
            var args = typeof(ButtonStore).GetConstructors()[0].GetParameters().Select(p =>
                p.ParameterType == typeof(IConnectionStore) ? connections ?? new ConnectionStore()
                : p.ParameterType == typeof(IConcurrentActionQueueFactory) ? new ConcurrentActionQueueFactory()
                : p.ParameterType == typeof(IConnectionStrategyFactory) ? strategies
                : typeof(Fake).GetMethod(nameof(Fake.Of)).MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null })).ToArray();
            return (ButtonStore)Activator.CreateInstance(typeof(ButtonStore), args);
        }

        /// <summary>
        /// The fake request reports its type, AwaitQueueTask as true, and the callback it is given
        /// as ExecuteResult; every other member returns null.
        /// </summary>
        private static IConnectionRequest<IntercomConnectionResult> Request(ConnectionStrategyType type, Action<IntercomConnectionResult> onResult) =>
            Fake.Of<IConnectionRequest<IntercomConnectionResult>>((name, args) => name switch
            {
                "get_StrategyType" => type,
                "get_AwaitQueueTask" => true,
                "get_ExecuteResult" => onResult,
                _ => null
            });

        [Fact]
        public void APressRunsOnTheStrategyOfItsTypeAndItsResultGoesBackToTheButton()
        {
            IntercomConnectionResult received = null;
            var request = Request(ConnectionStrategyType.Intercom, r => received = r);

            // True means a strategy of the request's type was found.
            Assert.True(Store(ConnectionStrategyType.Intercom).OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(request));

            // The request reached the strategy exactly once, and the strategy's own result object
            // was handed to the request's callback.
            Assert.Same(request, Assert.Single(_executed));
            Assert.Same(_result, received);
        }

        [Fact]
        public void AShoutDownReleaseReachesTheGateway()
        {
            var devices = Fake.Of<IAudioDeviceManager>((name, args) => name switch
            {
                "GetDefaultDevice" => AudioDeviceTarget.Mic,
                "get_IncomingCallDevice" => AudioDeviceTarget.LeftHandset,
                "IsDeviceUsable" => true,
                _ => null
            });
            var prefs = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_General" ? new General { IsMultiPressEnabled = true } : name == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null);
            // A real ShoutDown strategy over fakes, whose devices report Mic as the default device
            // and LeftHandset as the incoming-call device.
            var store = Store(null, new ShoutDownConnectionStrategy(Fake.Of<ILogService>(), new ConnectionStore(), devices, prefs));
            var gateway = Fake.Of<IGatewayService>();
            MainViewModelTests.Main(gateway, devices, store);
            var shout = Fake.Of<IShoutDownViewModel>((name, args) => name switch { "get_C9RefNum" => "sd1", "get_CallType" => CallType.ShoutDown, _ => null });

            // A press goes Down and then Up, so the Up is the release that should reach the
            // gateway.
            foreach (var mode in new[] { CompositeInvokeMode.Down, CompositeInvokeMode.Up })
                store.OnConnectionStrategyInvoke<IShoutDownConnection, ShoutDownConnectionResult>(new ShoutDownConnectionRequest(InvokeSource.Hardware, shout, mode, null, AudioDeviceAvailable.Default));

            // The store runs presses on its queue: the release is on the gateway once the queue has run them.
            System.Threading.SpinWait.SpinUntil(() => Fake.CallsOf(gateway).Any(c => c.Name == nameof(IGatewayService.ShoutdownConnect)), 5000);
            var release = Assert.Single(Fake.CallsOf(gateway), c => c.Name == nameof(IGatewayService.ShoutdownConnect));
            // The release carries the button's reference number in an array, false, and the
            // incoming-call device rather than the default one.
            Assert.Equal(new object[] { new[] { "sd1" }, false, AudioDeviceTarget.LeftHandset }, release.Args);
        }

        [Fact]
        public void ARingDownHangUpDisconnectsItsChannelOnTheGateway()
        {
            var devices = Fake.Of<IAudioDeviceManager>((name, args) => name == "GetTargetDevice" ? AudioDeviceTarget.LeftHandset : null);
            var prefs = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_General" ? new General() : name == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null);
            var store = Store(null, new RingDownConnectionStrategy(new ConnectionStore(), devices, prefs));
            var gateway = Fake.Of<IGatewayService>();
            MainViewModelTests.Main(gateway, devices, store);
            var line = Fake.Of<IRingDownViewModel>((name, args) => name switch { "get_C9RefNum" => "rd1", "get_CallType" => CallType.RingDown, _ => null });

            // Connect followed by ReleaseCall is a hang-up after the line was opened.
            foreach (var mode in new[] { RingDownInvokeMode.Connect, RingDownInvokeMode.ReleaseCall })
                store.OnConnectionStrategyInvoke<IRingDownConnection, RingDownConnectionResult>(new RingDownConnectionRequest(InvokeSource.Ui, devices, line, mode, null, false));

            System.Threading.SpinWait.SpinUntil(() => Fake.CallsOf(gateway).Any(c => c.Name == nameof(IGatewayService.DisconnectFromChannel)), 5000);
            // The disconnect names the line's reference number and passes true.
            Assert.Equal(new object[] { "rd1", true }, Assert.Single(Fake.CallsOf(gateway), c => c.Name == nameof(IGatewayService.DisconnectFromChannel)).Args);
        }

        [Fact]
        public void AnAwaitedPressWhoseHandlerThrowsLetsTheCallerGoOn()
        {
            // The queue logs what a handler throws through the program's log service.
            if (DrameNix.Common.Components.Logging.LogService.Instance == null)
                typeof(DrameNix.Common.Components.Logging.LogService).GetProperty("Instance").SetValue(null, Fake.Of<ILogService>());
            var store = Store(ConnectionStrategyType.Intercom);
            var request = Request(ConnectionStrategyType.Intercom, r => throw new InvalidOperationException());

            // Runs on another task with a five-second limit, so a press that never returns fails
            // the test instead of hanging it.
            Assert.True(Task.Run(() => store.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(request)).Wait(5000));
            // A later press still returns true, so the handler's exception did not stop the store
            // from handling presses.
            Assert.True(store.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(Request(ConnectionStrategyType.Intercom, r => { })));
        }

        [Fact]
        public void APressWithNoStrategyForItsTypeIsRefused()
        {
            // The request's type has no registered strategy; its callback would throw if it were
            // ever reached.
            var request = Request(ConnectionStrategyType.ShoutDown, r => throw new InvalidOperationException());

            Assert.False(Store(ConnectionStrategyType.Intercom).OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(request));

            Assert.Empty(_executed);
        }

        [Fact]
        public async Task SplittingALegOffAConferenceNotOnAnSfuAsksForTheDisconnectThatTheOtherSideTakesAsASplit()
        {
            var connections = new ConnectionStore();
            var legOne = Fake.Of<ICdtExtensionAppearanceModel>((name, args) => name == "get_C9RefNum" ? "LA-1" : null);
            var legTwo = Fake.Of<ICdtExtensionAppearanceModel>((name, args) => name == "get_C9RefNum" ? "LA-2" : null);
            // Leg one comes from the connection store; leg two is added to that connection, which
            // makes a two-leg conference.
            var conference = (CloudDialToneConnection)connections.CreateCloudDialToneConnection(AudioDeviceTarget.Microphone, legOne, CloudDialToneInvokeMode.Connect);
            conference.Add(new CloudDialToneConnection(legTwo, AudioDeviceTarget.Microphone, CloudDialToneInvokeMode.Connect));

            // The split is asked for leg two, so the leg that remains is leg one.
            var split = (CdtConferenceSplitRequest)await Store(ConnectionStrategyType.Intercom, connections).GetRequestParameterForConferenceSplit(legTwo);

            Assert.Same(legOne, split.LegOneModel);
            // The action is turned into its message string, and a message carrying that string
            // must read as a split of leg two.
            Assert.True(new InstantMessage { CdtConferenceAction = CdtInstantMessageService.GetActionString(split.ConferenceAction) }.IsSplitLegTwo());
        }
    }
}
