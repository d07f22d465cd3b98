/*
 * Registers the authentication services with the dependency container, most of them as single
 * shared instances. ILoginHelper gets no type of its own and is handed out through a factory as
 * the ILoginManager object. The default login strategy is registered under a name that other code
 * resolves it by.
 */
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Core;
using DrameNix.Common.NetStandard;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using Unity;
using Unity.Lifetime;

namespace QuabeVia.Components.Authentication
{
    public class AuthenticationModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<ForgotPasswordService>().As<IForgotPasswordService>().SingleInstance();
            builder.RegisterType<ChangePasswordService>().As<IChangePasswordService>().SingleInstance();
            builder.RegisterType<SoftLoginService>().As<ISoftLoginService>().SingleInstance();
            builder.RegisterType<BackendConnectivityService>().As<IBackendConnectivityService>().SingleInstance();
            builder.RegisterType<LoginFactory>().As<ILoginFactory>().SingleInstance();
            // BackendConnectivityService resolves ILoginStrategy by this exact name, so the two
            // strings have to stay identical.
            builder.RegisterType<LoginStrategyDefault>().As<ILoginStrategy>().SingleInstanceNamed("LoginStrategyDefault");
            builder.RegisterType<LoginManager>().As<ILoginManager>().SingleInstance();
            // The factory resolves ILoginManager each time, so ILoginHelper and ILoginManager
            // callers get the same LoginManager object the container holds for ILoginManager.
            builder.ContainerRegistry.GetContainer().RegisterFactory<ILoginHelper>((c) =>
            {
                return c.Resolve<ILoginManager>();
            }, null);
            builder.RegisterType<LoginDataManager>().As<ILoginDataManager>().SingleInstance();
            builder.RegisterType<AccessTokenManager>().As<IAccessTokenManager>().SingleInstance();
            // GatewayConnectionManager sets up all its event subscriptions in its constructor, so
            // its reconnect handling only starts once an instance exists, which AutoActivate asks
            // the container to create.
            builder.RegisterType<GatewayConnectionManager>().As<IGatewayConnectionManager>().SingleInstance().AutoActivate();
        }
    }
}
