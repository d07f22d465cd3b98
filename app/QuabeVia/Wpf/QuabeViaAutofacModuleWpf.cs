/*
 * Assembles the WPF application's dependency registrations. It first loads the authentication and
 * UI modules, then the voice recording, dial pad, button board, cloud hub, call history,
 * community, call well and settings modules, and then registers the remaining services, views and
 * view models itself. Most bindings map a concrete type to an interface marked SingleInstance, and
 * several background services are also marked AutoActivate. Prism's ContainerRegistry handles the
 * log monitor navigation view and two dialogs. The Symphony integration and API modules are loaded
 * last. Aliases at the top pin IOutlookService and the global search item factory types to
 * specific namespaces.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using C9CallTypes.Pbx.Wpf.Settings;
using C9ButtonBoard.Wpf;
using C9CloudHub.Wpf;
using DrameNix.Common;
using DrameNix.Common.Components;
using DrameNix.Common.UserInterfaceControl;
using DrameNix.Common.Wpf.Services;
using IOutlookService = DrameNix.Common.Wpf.Services.IOutlookService;
using DrameNix.Contracts.Services;
using DrameNix.Common.EnhancedDirectory;
using QuabeVia.Components;
using QuabeVia.Components.ButtonBoard;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.Community.EnhancedDirectory;
using QuabeVia.Components.Community.FlyOut;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.ErrorHandling;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Settings.About;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Notifications;
using QuabeVia.Components.Settings.Theme;
using QuabeVia.Components.SocketObjectMonitor;
using QuabeVia.Components.ToastNotifications;
using QuabeVia.Components.TraderMonitor;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VirtualCtiRemoteControl;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Services;
using QuabeVia.Wpf.Components.Authentication;
using QuabeVia.Wpf.Components.CallHistory;
using QuabeVia.Wpf.Components.CallWell;
using QuabeVia.Wpf.Components.Community;
using QuabeVia.Wpf.Components.DialBoard;
using QuabeVia.Wpf.Components.Settings;
using QuabeVia.Wpf.Services;
using DalbeDex.Common.Components.Services.DirectoryServices;
using Prism.Ioc;
using QuabeVia.Components.Community;
using QuabeVia.Components.Pagination;
using DrameNix.Common.Wpf.Components;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using GlobalSearchItemFactory = QuabeVia.Components.GlobalSearch.SearchResults.GlobalSearchItemFactory;
using IGlobalSearchItemFactory = QuabeVia.Components.GlobalSearch.SearchResults.IGlobalSearchItemFactory;

namespace QuabeVia.Wpf
{
    public class QuabeViaAutofacModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterModule<AuthenticationModuleWpf>();
            builder.RegisterModule<WpfUiModule>();

            builder.RegisterModule<VoiceRecordingModuleWpf>();
            builder.RegisterModule<DialPadModuleWpf>();
            builder.RegisterModule<ButtonBoardModule>();
            builder.RegisterModule<CloudHubModuleWpf>();
            builder.RegisterModule<CallHistoryModuleWpf>();
            builder.RegisterModule<CommunityModuleWpf>();
            builder.RegisterModule<CallWellModuleWpf>();
            builder.RegisterModule<SettingsModuleWpf>();
            // Virtual CTI remote control is registered as a service, view and view model, each a
            // single instance. The trader monitor and the socket object monitor below follow the
            // same view and view model pattern; only the socket object monitor also has a service.
            builder.RegisterType<VirtualCtiRemoteControlService>().As<IVirtualCtiRemoteControlService>().SingleInstance();
            builder.RegisterType<VirtualCtiRemoteControlView>().As<IVirtualCtiRemoteControlView>().SingleInstance();
            builder.RegisterType<VirtualCtiRemoteControlViewModel>().As<IVirtualCtiRemoteControlViewModel>().SingleInstance();

            builder.RegisterType<TraderMonitorView>().As<ITraderMonitorView>().SingleInstance();
            builder.RegisterType<TraderMonitorViewModel>().As<ITraderMonitorViewModel>().SingleInstance();

            // The service interface is spelled out with its DrameNix.Common.SocketObjectMonitor
            // namespace, which is not imported at the top.
            builder.RegisterType<SocketObjectMonitorService>().As<DrameNix.Common.SocketObjectMonitor.ISocketObjectMonitorService>().SingleInstance();
            builder.RegisterType<SocketObjectMonitorView>().As<ISocketObjectMonitorView>().SingleInstance();
            builder.RegisterType<SocketObjectMonitorViewModel>().As<ISocketObjectMonitorViewModel>().SingleInstance();

            // AutoActivate marks the log upload service to be created when the container is built,
            // so it exists even if nothing ever injects ILogUploadService.
            builder.RegisterType<DrameNix.Common.Components.LogUpload.LogUploadService>().As<DrameNix.Common.Components.LogUpload.ILogUploadService>().SingleInstance().AutoActivate();
      

            #region system services
            // The volume and audio types come from DrameNix.Common.Components.Core and are named
            // in full because that namespace is not imported.
            builder.RegisterType<DrameNix.Common.Components.Core.SystemVolumeChanger>().As<DrameNix.Common.Components.Core.ISystemVolumeChanger>().SingleInstance();
            builder.RegisterType<DrameNix.Common.Components.Core.SystemAudioService>().As<DrameNix.Common.Components.Core.ISystemAudioService>().SingleInstance();
            #endregion

            builder.RegisterType<DrameNix.Common.Services.DesktopSettingsService>().As<DrameNix.Common.Services.IDesktopSettingsService>().SingleInstance();
            builder.RegisterType<DirectoryService>().As<DrameNix.Common.EnhancedDirectory.IDirectoryService>().SingleInstance();

            // DiagnosticProcessor, WmiLoggingService, PowerConfig and ToastNotificationsManager
            // are also marked AutoActivate, so they are built at container build time without any
            // consumer asking for them.
            builder.RegisterType<DiagnosticProcessor>().As<IDiagnosticProcessor>().SingleInstance().AutoActivate();

            builder.RegisterType<CommunityFlyOutService>().As<ICommunityFlyOutService>().SingleInstance();

            builder.RegisterType<LogMonitorViewModel>().As<ILogMonitorViewModel>().SingleInstance();
            // RegisterForNavigation is Prism's registration of LogMonitorView for region
            // navigation, keyed by the view's type name. Its view model is registered separately
            // on the line above.
            builder.ContainerRegistry.RegisterForNavigation<LogMonitorView>();

            builder.RegisterType<WmiLoggingService>().As<IWmiLoggingService>().SingleInstance().AutoActivate();
            builder.RegisterType<PowerConfig>().As<IPowerConfig>().SingleInstance().AutoActivate();

            // RegisterDialog is Prism's dialog registration: it keys AdvancedSettings by its type
            // name for the dialog service and pairs it with AdvancedSettingsViewModel, which has
            // no registration of its own here.
            builder.ContainerRegistry.RegisterDialog<AdvancedSettings, AdvancedSettingsViewModel>();
            // The button creation screens are five view and view model pairs (choose self group,
            // choose target group, choose call type, confirmation and load data), each registered
            // as a single instance behind its interface.
            builder.RegisterType<GlobalSearchView>().As<IGlobalSearchView>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseSelfGroupViewModel>().As<IButtonCreationChooseSelfGroupViewModel>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseSelfGroupView>().As<IButtonCreationChooseSelfGroupView>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseTargetGroupViewModel>().As<IButtonCreationChooseTargetGroupViewModel>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseTargetGroupView>().As<IButtonCreationChooseTargetGroupView>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseCallTypeViewModel>().As<IButtonCreationChooseCallTypeViewModel>().SingleInstance();
            builder.RegisterType<ButtonCreationChooseCallTypeView>().As<IButtonCreationChooseCallTypeView>().SingleInstance();
            builder.RegisterType<ButtonCreationConfirmationViewModel>().As<IButtonCreationConfirmationViewModel>().SingleInstance();
            builder.RegisterType<ButtonCreationConfirmationView>().As<IButtonCreationConfirmationView>().SingleInstance();
            builder.RegisterType<ButtonCreationLoadDataView>().As<IButtonCreationLoadDataView>().SingleInstance();
            builder.RegisterType<ButtonCreationLoadDataViewModel>().As<IButtonCreationLoadDataViewModel>().SingleInstance();

            // The view model is registered as its own concrete type rather than an interface,
            // which is the same type the dialog registration below names for FunctionKeysView.
            builder.RegisterType<FunctionKeysWindowViewModel>().As<FunctionKeysWindowViewModel>().SingleInstance();
            builder.ContainerRegistry.RegisterDialog<FunctionKeysView, FunctionKeysWindowViewModel>();

            builder.RegisterType<ToastNotificationsManager>().As<IToastNotificationsManager>().SingleInstance().AutoActivate();
            builder.RegisterType<WpfUserInterfaceControlService>().As<IUserInterfaceControlService>().SingleInstance().SingleInstance();
            builder.RegisterType<Cloud9DeviceInteropService>().As<ICloud9DeviceInteropService>().SingleInstance();
            // IOutlookService here is the alias declared at the top for
            // DrameNix.Common.Wpf.Services.IOutlookService.
            builder.RegisterType<OutlookService>().As<IOutlookService>().SingleInstance();
            builder.RegisterType<GlobalSearchViewModel>().As<IGlobalSearchViewModel>().SingleInstance();
            // Both the implementation, through the GlobalSearchItemFactory alias, and the
            // interface, written in full, come from
            // QuabeVia.Components.GlobalSearch.SearchResults.
            builder.RegisterType<GlobalSearchItemFactory>().As<QuabeVia.Components.GlobalSearch.SearchResults.IGlobalSearchItemFactory>().SingleInstance();
            builder.RegisterType<ChainableService>().As<IChainableService>().SingleInstance();
            builder.RegisterType<UpdateService>().As<IUpdateService>().SingleInstance();
            // Loaded through its full name; DialPadModuleWpf has already bound SymphonyWindow to
            // ISymphonyWindow from the same namespace.
            builder.RegisterModule<C9SymphonyIntegration.SymphonyIntegrationModule>();

            builder.RegisterModule<QuabeViaAutofacModuleApi>();
        }
    }
}
