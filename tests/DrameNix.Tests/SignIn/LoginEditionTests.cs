using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using DrameNix.Tests.Components;
using Prism.Ioc;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    /// <summary>The default strategy's preferences step, built by the strategy with its supported editions, on the program's edition service.</summary>
    public class LoginEditionTests
    {
        // A fake of each service the strategy takes; none for those that name WPF types (the step does not use them).
        private static object Faked(Type type)
        {
            try { return typeof(Fake).GetMethod(nameof(Fake.Of)).MakeGenericMethod(type).Invoke(null, new object[] { null }); }
            catch (TargetInvocationException) { return null; }
        }

        // The edition comes from the saved preferences through the edition factory: Trader passes,
        // Desk is not on the default strategy's list, and Sales is on the list but no edition class
        // stands for it, so it reads as Unspecified: both fail the login with no retry.
        [Theory]
        [InlineData(ProductType.Trader, false)]
        [InlineData(ProductType.Desk, true)]
        [InlineData(ProductType.Sales, true)]
        public async Task Only_a_supported_edition_passes_the_preferences_step(ProductType edition, bool refused)
        {
            var prefs = Fake.Of<IUserPreferenceCacheService>((name, _) => name == "get_General" ? new General { AppType = (int)edition } : name == "get_Misc" ? new Misc() : null);
            var editions = new TraderProductTypeService(new TraderProductTypeFactory(), Fake.Of<IApplicationParameters>(), Fake.Of<IContainerProvider>((_, __) => prefs));
            var data = Fake.Of<ILoginDataManager>((name, _) => name == "LoadUserPreferenceDataAsync" ? Task.FromResult(new StatusResponse<UserPref> { Status = 200 }) : null);
            var settings = Fake.Of<IApplicationSettingsCacheService>((name, _) => name == "get_LoginSettings" ? new LoginSettings() : null);
            var ctor = typeof(LoginStrategyDefault).GetConstructors().Single();
            var strategy = (LoginStrategyDefault)ctor.Invoke(ctor.GetParameters().Select(p =>
                p.ParameterType == typeof(IUserPreferenceCacheService) ? prefs : p.ParameterType == typeof(IApplicationSettingsCacheService) ? settings : p.ParameterType == typeof(ITraderProductTypeService) ? editions
                : p.ParameterType == typeof(ILoginDataManager) ? data : p.ParameterType.IsInterface ? Faked(p.ParameterType) : null).ToArray());
            typeof(LoginStrategyDefault).GetMethod("InitializeSteps", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strategy, null);
            var step = (LoadUserPrefStep)typeof(LoginStrategyDefault).GetField("_loadUserPrefStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strategy);

            var result = await step.StartAsync<UserInfo>(false, TimeSpan.FromSeconds(30), strategy.LoginStateContextPublisher, new CancellationTokenSource(), new UserInfo());

            Assert.Equal(refused, result.FailedReason == "Application Type is not supported for this login.");
            if (refused) Assert.False(result.Retry || result.RetryWithCache);
        }
    }
}
