/*
 * Registers the login-time WPF views and view models with the dependency builder. These cover the
 * proxy and forgot password dialogs, the feature announcement, the forced password change, the
 * neighbor and touch setting screens, the splash screen, the Symphony login strategy and exit
 * compliance progress. View models are registered against their interfaces with SingleInstance,
 * while most views are registered as plain types. The navigation registrations supply the keys
 * that LogonLogoffServiceApi.ShowView requests by type name.
 */
using DrameNix.Common;
using DrameNix.Common.Wpf.Controls.RecordingIndicator;
using C9SymphonyIntegration.Login;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.SAMLSso;
using QuabeVia.Components.Authentication.SplashScreen;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using Prism.Ioc;

namespace QuabeVia.Wpf.Components.Authentication
{
    public class AuthenticationModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            // Proxy dialog
            builder.RegisterType<ForgotPasswordViewModel>().As<IForgotPasswordViewModel>().SingleInstance();
            builder.RegisterType<ProxySettingsViewModel>().As<IProxySettingsViewModel>().SingleInstance();
            builder.RegisterType<ProxySettings>();
            builder.RegisterType<ProxyWindow>().RegisterSingleton();
            // ForgotPassword is not registered for navigation; ShowView opens it by publishing its
            // type on the OpenChildWindow event instead.
            builder.RegisterType<ForgotPassword>();

            // The BoxOn view and view model from the cloud dial tone call types are registered
            // here, alongside the authentication types.
            builder.RegisterType<C9CallTypes.CloudDialTone.Wpf.Model.BoxOnViewModel>().As<C9CallTypes.CloudDialTone.Wpf.Model.IBoxOnViewModel>().SingleInstance();
            builder.RegisterType<C9CallTypes.CloudDialTone.Wpf.BoxOnView>();

            // New Feature Announcement
            builder.RegisterType<QuabeVia.Components.FeatureAnnouncement.FeatureAnnouncementService>().As<QuabeVia.Components.FeatureAnnouncement.IFeatureAnnouncementService>().SingleInstance();
            builder.RegisterType<QuabeVia.Components.FeatureAnnouncement.FeatureAnnouncementViewModel>().As<QuabeVia.Components.FeatureAnnouncement.IFeatureAnnouncementViewModel>().SingleInstance();
            builder.RegisterType<QuabeVia.Components.FeatureAnnouncement.FeatureAnnouncementView>();

            //Forced Change Password dialog
            builder.RegisterType<ChangePassword>();
            builder.RegisterType<ChangePasswordViewModel>().As<IChangePasswordViewModel>().SingleInstance();

            builder.RegisterType<ChangeNeighborSettingViewModel>().As<IChangeNeighborSettingViewModel>().SingleInstance();
            builder.RegisterType<SetTouchSettingViewModel>().As<ISetTouchSettingViewModel>().SingleInstance();
            builder.RegisterType<ChangeNeighborSetting>();
            // Prism's RegisterForNavigation keys each view by its type name, which is the same
            // string that ShowView builds with nameof when it navigates MainRegion.
            builder.ContainerRegistry.RegisterForNavigation<ChangeNeighborSetting>();
            builder.RegisterType<SetTouchSettingView>();
            builder.ContainerRegistry.RegisterForNavigation<SetTouchSettingView>();
            builder.ContainerRegistry.RegisterForNavigation<ChangePassword>();

            //Splash Screen
            builder.RegisterType<SplashScreenViewModel>().As<ISplashScreenViewModel>().SingleInstance();
            builder.RegisterType<SplashScreenManager>().As<ISplashScreenManager>().SingleInstance();

            // Registered under the name LoginStrategySymphony, so a consumer that resolves
            // ILoginStrategy by that name gets this strategy.
            builder.RegisterType<LoginStrategySymphony>().As<ILoginStrategy>().SingleInstanceNamed("LoginStrategySymphony");
            builder.RegisterType<ExitComplianceProgressViewModel>().As<IExitComplianceProgressViewModel>().SingleInstance();
            builder.RegisterType<ExitComplianceProgressView>();
        }



    }

}
