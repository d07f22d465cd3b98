/*
 * Records the settings pages' registrations with the dependency builder when the host calls Load.
 * Each settings view model is bound to its interface as one shared instance, each view is added by
 * its concrete type, and the CloudHub firmware source provider is bound alongside them. Nothing is
 * built here; the host's container creates each object when it is first resolved.
 */
using QuabeVia.Components.Broadcast;
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.Pbx.Wpf.Settings;
using C9CloudHub.Wpf;
using ICloudHubSettingsViewModel = QuabeVia.Components.Settings.CloudHub.ICloudHubSettingsViewModel;
using CloudHubVersionMismatchSettingsViewModel = QuabeVia.Components.Settings.CloudHub.CloudHubVersionMismatchSettingsViewModel;
using ICloudHubVersionMismatchSettingsViewModel = QuabeVia.Components.Settings.CloudHub.ICloudHubVersionMismatchSettingsViewModel;
using DrameNix.Common;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.Settings.About;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.Notifications;
using QuabeVia.Components.Settings.Theme;

namespace QuabeVia.Wpf.Components.Settings
{
    /// <summary>
    /// Registers the settings pages. View models are single instances, so each page keeps its state
    /// between visits; views have no lifetime set and so get the container's default.
    /// </summary>
    public class SettingsModuleWpf : IC9ServiceModule
    {
        /// <summary>
        /// Nothing here is auto-activated, so none of these objects is created at launch; each
        /// first appears when something resolves it.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            // The firmware source provider is registered here with the settings pages, as the one
            // instance behind the CloudHub contract interface.
            builder.RegisterType<CloudHubFirmwareSourceProvider>().As<C9CloudHub.Contracts.ICloudHubFirmwareSourceProvider>().SingleInstance();
            builder.RegisterType<SettingsViewModel>().As<ISettingsViewModel>().SingleInstance();
            builder.RegisterType<ApplicationViewModel>().As<IApplicationViewModel>().SingleInstance();
            builder.RegisterType<NotificationsViewModel>().As<INotificationsViewModel>().SingleInstance();
            // The interface names on this line and two lines below come from the using aliases at
            // the top of the file, which fix them to the QuabeVia CloudHub settings namespace.
            builder.RegisterType<CloudHubSettingsViewModel>().As<ICloudHubSettingsViewModel>().SingleInstance();
            builder.RegisterType<FunctionKeySettingsViewModel>().As<IFunctionKeySettingsViewModel>().SingleInstance();
            builder.RegisterType<CloudHubVersionMismatchSettingsViewModel>().As<ICloudHubVersionMismatchSettingsViewModel>().SingleInstance();
            builder.RegisterType<ClickToCallSettingsViewModel>().As<IClickToCallSettingsViewModel>().SingleInstance();
            builder.RegisterType<CloudDialtoneSettingsViewModel>().As<ICloudDialtoneSettingsViewModel>().SingleInstance();
            builder.RegisterType<GroupsViewModel>().As<IGroupsViewModel>().SingleInstance();
            // Paired with AudioWizardViewNew, registered further down; the view's name does not
            // follow its view model's.
            builder.RegisterType<AudioWizardViewModel>().As<IAudioWizardViewModel>().SingleInstance();
            builder.RegisterType<DynamicNeighborsViewModel>().As<IDynamicNeighborsViewModel>().SingleInstance();
            builder.RegisterType<ExitApplicationViewModel>().As<IExitApplicationViewModel>().SingleInstance();
            // Views are registered by concrete type only, with no interface, and are resolved by
            // that type.
            builder.RegisterType<SettingsView>();
            // BroadcastView sits among the settings views but comes from the QuabeVia Broadcast
            // namespace imported at the top.
            builder.RegisterType<BroadcastView>();
            builder.RegisterType<ApplicationView>();
            builder.RegisterType<NotificationsView>();
            builder.RegisterType<FunctionKeySettingsView>();
            builder.RegisterType<ClickToCallSettingsView>();
            builder.RegisterType<CloudDialtoneSettingsView>();
            builder.RegisterType<GroupsView>();
            // From here on, pages are listed as view model and view pairs, so this block mixes
            // view models in among the views.
            builder.RegisterType<AboutViewModel>().As<IAboutViewModel>().SingleInstance();
            builder.RegisterType<AboutView>();
            builder.RegisterType<ThemeViewModel>().As<IThemeViewModel>().SingleInstance();
            builder.RegisterType<ThemeView>();
            builder.RegisterType<AudioWizardViewNew>();
            builder.RegisterType<TranscriptionViewModel>().As<ITranscriptionViewModel>().SingleInstance();
            builder.RegisterType<TranscriptionView>();
            builder.RegisterType<DynamicNeighborsView>();
            // Like the other views here, this view's lifetime is left to the container's default,
            // unlike ExitApplicationViewModel above, which is one shared instance.
            builder.RegisterType<ExitApplicationView>();
        }
    }
}
