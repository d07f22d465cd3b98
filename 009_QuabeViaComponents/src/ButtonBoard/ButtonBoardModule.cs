/*
 * Registers the button board, dial pad, cloud hub, virtual CTI remote control and socket object
 * monitor types with the dependency builder, binding each implementation to its interface. Every
 * registration in Load is marked SingleInstance, including the views and view models. The using
 * directives bring in both the Usb and UsbNew namespaces, so two registrations name their types by
 * namespace to pin down which type is meant.
 */
using DrameNix.Common;
using DalbeDex.Common.Components.Services.DialPadService;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub;
using QuabeVia.Components.ButtonBoard.Usb;
using QuabeVia.Components.ButtonBoard.UsbNew;
using QuabeVia.Components.ButtonBoard.UsbNew.Modes;
using QuabeVia.Components.ButtonBoard.UsbNew.States;
using QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard;
using QuabeVia.Components.DialBoard.Button;
using C9ButtonBoard.Contracts;
using QuabeVia.Components.VirtualCtiRemoteControl;
using QuabeVia.Components.SocketObjectMonitor;
using DrameNix.Common.SocketObjectMonitor;
using C9UsbLibrary;

namespace QuabeVia.Components.ButtonBoard
{
    public class ButtonBoardModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            // USB, button state, storage, mode, synchronization and mapping types for the physical
            // board, followed by the virtual board service, view and view model.
            builder.RegisterType<UsbServiceNew>().As<IUsbServiceNew>().SingleInstance();
            builder.RegisterType<ButtonStateService>().As<IButtonStateService>().SingleInstance();
            builder.RegisterType<ButtonBoardButtonStorage>().As<IButtonBoardButtonStorage>().SingleInstance();
            builder.RegisterType<ButtonBoardModeFactory>().As<IButtonBoardModeFactory>().SingleInstance();
            builder.RegisterType<ButtonBoardSynchronizer>().As<IButtonBoardSynchronizer>().SingleInstance();
            builder.RegisterType<ButtonBoardMappingService>().As<IButtonBoardMappingService>().SingleInstance();
            builder.RegisterType<ButtonBoardService>().As<IButtonBoardService>().SingleInstance();
            builder.RegisterType<VirtualButtonBoardService>().As<IVirtualButtonBoardService>().SingleInstance();
            builder.RegisterType<VirtualButtonBoardView>().As<IVirtualButtonBoardView>().SingleInstance();
            builder.RegisterType<VirtualButtonBoardViewModel>().As<IVirtualButtonBoardViewModel>().SingleInstance();
            builder.RegisterType<UsbPacketEventFilter>().As<IUsbPacketEventFilter>().SingleInstance();
            // Fully qualified, so the Usb namespace's FloatServiceNew is registered even though
            // UsbNew and its sub-namespaces are also imported.
            builder.RegisterType<QuabeVia.Components.ButtonBoard.Usb.FloatServiceNew>()
                .As<IFloatServiceNew>().SingleInstance();
            // Usb here resolves relative to QuabeVia.Components.ButtonBoard, so the interface
            // comes from the Usb sub-namespace rather than from any same-named type the using
            // directives bring in.
            builder.RegisterType<QuabeVia.Components.ButtonBoard.Usb.ButtonBoardSettingsService>()
                .As<Usb.IButtonBoardSettingsService>().SingleInstance();
            builder.RegisterType<SpecifiedDeviceFactory>().As<ISpecifiedDeviceFactory>().SingleInstance();

            // Dial pad and cloud hub types: services, the virtual view and view model, the upgrade
            // tracker, factories, storage, queue and settings.
            builder.RegisterType<DialPadService>().As<IDialPadService>().SingleInstance();
            builder.RegisterType<VirtualCloudHubView>().As<IVirtualCloudHubView>().SingleInstance();
            builder.RegisterType<VirtualCloudHubViewModel>().As<IVirtualCloudHubViewModel>().SingleInstance();
            builder.RegisterType<VirtualCloudHubService>().As<IVirtualCloudHubService>().SingleInstance();
            builder.RegisterType<CloudHubUpgradeTracker>().As<ICloudHubUpgradeTracker>().SingleInstance();
            builder.RegisterType<CloudHubDeviceControllerFactory>().As<ICloudHubDeviceControllerFactory>()
                .SingleInstance();
            builder.RegisterType<DynamicIntercomService>().As<IDynamicIntercomService>().SingleInstance();
            builder.RegisterType<CloudHubService>().As<ICloudHubService>().SingleInstance();
            builder.RegisterType<CloudHubModeFactory>().As<ICloudHubModeFactory>().SingleInstance();
            builder.RegisterType<CloudHubStorage>().As<ICloudHubStorage>().SingleInstance();
            builder.RegisterType<CloudHubQueueService>().As<ICloudHubQueueService>().SingleInstance();
            builder.RegisterType<CloudHubSettingsService>().As<ICloudHubSettingsService>().SingleInstance();
            // The virtual CTI remote control's service, view and view model are each registered as
            // single instances, as are the socket object monitor's three types below.
            builder.RegisterType<VirtualCtiRemoteControlService>().As<IVirtualCtiRemoteControlService>()
                .SingleInstance();
            builder.RegisterType<VirtualCtiRemoteControlView>().As<IVirtualCtiRemoteControlView>().SingleInstance();
            builder.RegisterType<VirtualCtiRemoteControlViewModel>().As<IVirtualCtiRemoteControlViewModel>()
                .SingleInstance();

            builder.RegisterType<SocketObjectMonitorService>().As<ISocketObjectMonitorService>().SingleInstance();
            builder.RegisterType<SocketObjectMonitorView>().As<ISocketObjectMonitorView>().SingleInstance();
            builder.RegisterType<SocketObjectMonitorViewModel>().As<ISocketObjectMonitorViewModel>().SingleInstance();
        }
    }
}
