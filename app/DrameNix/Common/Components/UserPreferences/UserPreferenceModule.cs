/*
 * Registers the preference service and its caching wrapper as single instances, so all consumers
 * share one cache.
 */
using DrameNix.Common.Components.RestCall;

namespace DrameNix.Common.Components.UserPreferences;



public class UserPreferenceModule : IC9ServiceModule
{
    public void Load(C9DependencyBuilderHost builder)
    {
        builder.RegisterType<UserPreferenceService>().As<IUserPreferenceService>().SingleInstance();
        builder.RegisterType<UserPreferenceCacheService>().As<IUserPreferenceCacheService>().SingleInstance();
    }
}
