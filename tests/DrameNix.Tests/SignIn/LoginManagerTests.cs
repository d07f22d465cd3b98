using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;
using Prism.Events;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using QuabeVia.Components.CloudSFU;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    /// <summary>The login manager with the parts' own state context, publisher and log-off steps; the services are fakes that record.</summary>
    public class LoginManagerTests
    {
        /// <summary>Records calls; answers from On, else an empty value, a nested fake or a new object.</summary>
        public class Fake : DispatchProxy
        {
            public readonly Dictionary<string, Func<object[], object>> On = new Dictionary<string, Func<object[], object>>();
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            public static T Of<T>(out Fake fake) { var proxy = DispatchProxy.Create<T, Fake>(); fake = (Fake)(object)proxy; return proxy; }
            public static T Of<T>() => Of<T>(out _);
            public bool Called(string name) => Calls.Any(c => c.Name == name);

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add((method.Name, args));
                if (On.TryGetValue(method.Name, out var answer)) return answer(args);
                var type = method.ReturnType;
                if (type == typeof(void) || type == typeof(string)) return null;
                if (type == typeof(Task)) return Task.CompletedTask;
                if (type.IsValueType) return Activator.CreateInstance(type);
                if (type.IsInterface && !type.IsGenericType) return DispatchProxy.Create(type, typeof(Fake));
                return !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>Stands in for the program's strategies on their own base, context and publisher: it records what the manager asks.</summary>
        private class Strategy : LoginStrategyBase<IDefaultLoginStateContext>
        {
            public readonly List<string> Calls = new List<string>();
            public LogOffResult LogOffResult = LogOffResult.Completed;

            public Strategy(IApplicationParameters parameters, IApplicationSettingsCacheService settings)
            {
                LoginStateContext = new DefaultLoginStateContext(parameters, settings);
                LoginStateContextPublisher = new LoginStateContextPublisher();
                LoginStateContextPublisher.SetStateTracker(LoginStateContext);
            }

            public override bool CanHandleLogin(LoginParameters parameters) => true;
            public override Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource) { Calls.Add("initialize"); return Task.FromResult(true); }
            public override Task<bool> TryLogin(LoginManager loginManager, string message, bool allowRetry, CancellationTokenSource cancellationTokenSource) { Calls.Add("login"); return Task.FromResult(true); }

            public override Task<LogOffResult> LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutest, bool tryCancel = false)
            {
                Calls.Add("logoff");
                LoginStateContextPublisher.WithBuilder().Publish(LoginProgressState.NotLoggedIn).Publish(LoginStatus.LoggedOff).PublishAll();
                return Task.FromResult(LogOffResult);
            }
        }

        private readonly LoginSettings _loginSettings = new LoginSettings { UserName = "trader1" };
        private readonly ILogonLogoffServiceApi _apiService;
        private readonly IAccessTokenManager _tokenService;
        private readonly Fake _api, _tokens;
        private string _ssoToken;
        private Strategy _strategy;

        public LoginManagerTests()
        {
            _apiService = Fake.Of<ILogonLogoffServiceApi>(out _api);
            _tokenService = Fake.Of<IAccessTokenManager>(out _tokens);
        }

        private LoginManager Manager()
        {
            var settings = Fake.Of<IApplicationSettingsCacheService>(out var settingsFake);
            settingsFake.On["get_LoginSettings"] = _ => _loginSettings;
            var parameters = Fake.Of<IApplicationParameters>(out var parametersFake);
            parametersFake.On["get_SsoToken"] = _ => _ssoToken;
            _strategy = new Strategy(parameters, settings);
            var factory = Fake.Of<ILoginFactory>(out var factoryFake);
            factoryFake.On["GetLoginStrategy"] = _ => _strategy;
            return new LoginManager(Fake.Of<ILogService>(), settings, Fake.Of<DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService>(),
                Fake.Of<DrameNix.Common.DispatcherProvider.IDispatcherProvider>(), Fake.Of<DrameNix.Common.Concurrency.ITaskFactory>(), parameters,
                Fake.Of<IGatewayService>(), new EventAggregator(), Fake.Of<DrameNix.Common.Components.Core.IConnectionProvider>(),
                Fake.Of<ILoginDataManager>(), _apiService, factory, _tokenService,
                Fake.Of<DrameNix.Common.Components.RecordingIndicator.IRecordingIndicatorService>(), Fake.Of<DrameNix.Common.Components.OS.ISystemService>());
        }

        // Sign-in starts with the strategy that the factory picks: the page shows "not logged in",
        // the strategy initialises, and without stored credentials nothing logs in on its own.
        [Fact]
        public async Task Initialize_takes_the_factory_strategy_shows_logged_off_and_waits_for_the_user()
        {
            var manager = Manager();

            await manager.Initialize();

            Assert.Same(_strategy, manager.LoginStrategy);
            Assert.Equal(new[] { "initialize" }, _strategy.Calls);
            Assert.Equal(LoginProgressState.NotLoggedIn, _strategy.GetLoginProgressState());
            Assert.Equal(LoginStatus.LoggedOff, _strategy.GetLoginStatus());
            Assert.False(_strategy.CanLogin());
            Assert.Equal(InitializedLoginState.WithTraditionalLogin, manager.LoginType);
        }

        // The login type: IWA before SP-initiated single sign-on before an identity provider's
        // token before the password; only the two browser sign-ins are external.
        [Theory]
        [InlineData(true, true, "token", InitializedLoginState.WithIwa, false)]
        [InlineData(false, true, "token", InitializedLoginState.WithSp, true)]
        [InlineData(false, false, "token", InitializedLoginState.WithIdp, true)]
        public void The_login_type_follows_the_settings_in_order(bool iwa, bool sp, string token, InitializedLoginState type, bool external)
        {
            _loginSettings.IwaEnabled = iwa;
            _loginSettings.SpInitiatedSsoEnabled = sp;
            _ssoToken = token;

            var manager = Manager();

            Assert.Equal(type, manager.LoginType);
            Assert.Equal(external, manager.IsLoginExternal);
        }

        // An external sign-in without the WebView2 runtime keeps login off and says why; the
        // strategy is not initialised.
        [Fact]
        public async Task External_sign_in_without_a_browser_is_disabled_with_its_message()
        {
            _loginSettings.SpInitiatedSsoEnabled = true;
            _api.On["CanLaunchBrowser"] = _ => false;
            var manager = Manager();

            await manager.Initialize();

            Assert.Empty(_strategy.Calls);
            Assert.True(_strategy.LoginStateContext.IsDisplayMessageError);
            Assert.Contains("WebView2", _strategy.LoginStateContext.DisplayMessage);
        }

        // Logging out twice runs the strategy's log-off once; a completed log-off whose session
        // token no longer validates ends the program, and the message is cleared when asked.
        [Fact]
        public async Task Logout_runs_once_and_exits_when_the_token_is_lost()
        {
            _tokens.On["get_IsActive"] = _ => true;
            _tokens.On["ValidateAccessTokenAsync"] = _ => Task.FromResult(false);
            var manager = Manager();
            await manager.Initialize();
            _strategy.LoginStateContextPublisher.Publish(LoginStatus.LoggedIn).Publish("Session ended", true);

            Assert.Equal(LogOffResult.Completed, await manager.DoLogout("bye", clearMessage: true));
            Assert.Equal(LogOffResult.NotRan, await manager.DoLogout("again"));

            Assert.Single(_strategy.Calls, "logoff");
            Assert.Contains(_api.Calls, c => c.Name == "ExitAsync" && (ExitFrom)c.Args[0] == ExitFrom.LogoffFailure);
            Assert.Equal(string.Empty, _strategy.LoginStateContext.DisplayMessage);
        }

        // A log-off that did not complete is reported as it is and nothing after it runs.
        [Fact]
        public async Task A_timed_out_logout_is_reported_without_validating_the_token()
        {
            _tokens.On["get_IsActive"] = _ => true;
            var manager = Manager();
            await manager.Initialize();
            _strategy.LoginStateContextPublisher.Publish(LoginStatus.LoggedIn);
            _strategy.LogOffResult = LogOffResult.TimedOut;

            Assert.Equal(LogOffResult.TimedOut, await manager.DoLogout("bye"));
            Assert.DoesNotContain(_tokens.Calls, c => c.Name == "ValidateAccessTokenAsync");
            Assert.DoesNotContain(_api.Calls, c => c.Name == "ExitAsync");
        }

        // A step's log line goes out at the level the step asks for, and the step's message is
        // reset so that it is not logged twice.
        [Fact]
        public void A_step_result_is_logged_at_its_level_once()
        {
            var log = Fake.Of<ILogService>(out var logFake);
            var failure = new InvalidOperationException("boom");
            var result = new StepResult { ResultCode = LoginStepResultCode.Failed, FailedReason = "down" };
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Exception = failure;

            LoginManager.LogMessage(log, result, "Logoff Gateway");

            var call = Assert.Single(logFake.Calls);
            Assert.Equal("Error", call.Name);
            Assert.Same(failure, call.Args[0]);
            Assert.Contains("step=Logoff Gateway resultcode=Failed down", (string)call.Args[1]);
            Assert.Null(result.LogMessage.Exception);
        }

        // The gateway log-off step: the SFU goes first; when it throws, the gateway is not logged
        // off and the step fails with the exception kept for the log.
        [Fact]
        public void Gateway_logoff_stops_at_a_failing_sfu_and_reports()
        {
            var gateway = Fake.Of<IGatewayService>(out var gatewayFake);
            var sfu = Fake.Of<ISfuService>(out var sfuFake);
            Assert.Equal(LoginStepResultCode.Success, new GatewayLogoffStep(gateway, sfu).Logoff().ResultCode);
            Assert.True(gatewayFake.Called("Logoff"));

            gatewayFake.Calls.Clear();
            sfuFake.On["Logoff"] = _ => throw new InvalidOperationException("sfu down");
            var result = new GatewayLogoffStep(gateway, sfu).Logoff();

            Assert.Equal(LoginStepResultCode.Failed, result.ResultCode);
            Assert.Equal("sfu down", result.LogMessage.Message);
            Assert.False(gatewayFake.Called("Logoff"));
        }

        // The CloudHub log-off step waits for the hub to log off before it stops the HID events.
        [Fact]
        public async Task CloudHub_logoff_waits_for_the_hub_then_stops_the_device_events()
        {
            var hubLoggedOff = new TaskCompletionSource<object>();
            var hub = Fake.Of<ICloudHubService>(out var hubFake);
            hubFake.On["OnLogOff"] = _ => hubLoggedOff;
            var gateway = Fake.Of<IGatewayService>(out var gatewayFake);

            var step = new CloudHubLogoffStep(hub, gateway, Fake.Of<ILogService>()).StartAsync(false);
            Assert.False(gatewayFake.Called("StartStopHidDeviceEvent"));
            hubLoggedOff.SetResult(null);

            Assert.Equal(LoginStepResultCode.Success, (await step).ResultCode);
            Assert.Equal(false, gatewayFake.Calls.Single(c => c.Name == "StartStopHidDeviceEvent").Args[0]);
        }
    }
}
