/*
 * Registers the button board's services, USB access, mapping, state, settings and preference
 * services, its float service, and the views, view models and presenter of both the real and the
 * virtual board with the dependency container. Every registration here maps one concrete class to
 * one interface and calls SingleInstance, so each interface resolves to one object that is shared
 * by everything that depends on it. The virtual board relies on this: its service casts the
 * injected view to the concrete window and reuses that same window each time it is shown.
 */
using DrameNix.Common;
using C9ButtonBoard.Wpf.Services;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.Services.Usb;
using C9ButtonBoard.Modes;
using C9ButtonBoard.Services;
using C9ButtonBoard.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Services.Mapping;
using C9ButtonBoard.Services.States;
using C9ButtonBoard.Services.Usb;
using C9ButtonBoard.Wpf.Settings;
using C9UsbLibrary;
using C9ButtonBoard.Wpf.VirtualButtonBoard;

namespace C9ButtonBoard.Wpf
{
    public class ButtonBoardModule : IC9ServiceModule
    {
        /// <summary>
        /// Called by the container host while the container is being built. The order of the calls
        /// does not matter, because each one only records a mapping and nothing is created until an
        /// interface is first resolved.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<UsbServiceNew>()
                .As<IUsbServiceNew>()
                .SingleInstance();

            builder.RegisterType<ButtonStateService>()
                .As<IButtonStateService>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardButtonStorage>()
                .As<IButtonBoardButtonStorage>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardModeFactory>()
                .As<IButtonBoardModeFactory>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardSynchronizer>()
                .As<IButtonBoardSynchronizer>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardMappingService>()
                .As<IButtonBoardMappingService>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardService>()
                .As<IButtonBoardService>()
                .SingleInstance();

            builder.RegisterType<UsbPacketEventFilter>()
                .As<IUsbPacketEventFilter>()
                .SingleInstance();

            builder.RegisterType<FloatServiceNew>()
                .As<IFloatServiceNew>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardSettingsService>()
                .As<IButtonBoardSettingsService>()
                .SingleInstance();

            builder.RegisterType<SpecifiedDeviceFactory>()
                .As<ISpecifiedDeviceFactory>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardCacheGenerator>()
                .As<IButtonBoardCacheGenerator>()
                .SingleInstance();

            // The service keeps the window and its button collection for the life of the process,
            // so a second instance would end up with a separate board state that the view never
            // shows.
            builder.RegisterType<VirtualButtonBoardService>()
                .As<IVirtualButtonBoardService>()
                .SingleInstance();

            // A single shared window is required, because the service hides and re-shows this one
            // object rather than creating a new window each time.
            builder.RegisterType<VirtualButtonBoardView>()
                .As<IVirtualButtonBoardView>()
                .SingleInstance();

            builder.RegisterType<VirtualButtonBoardViewModel>()
                .As<IVirtualButtonBoardViewModel>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardPreferenceService>()
                .As<IButtonBoardPreferenceService>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardPreferenceCacheService>()
                .As<IButtonBoardPreferenceCacheService>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardViewModel>()
                .As<IButtonBoardViewModel>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardPresenter>()
                .As<IButtonBoardPresenter>()
                .SingleInstance();

            builder.RegisterType<ButtonBoardView>()
                .As<IButtonBoardView>()
                .SingleInstance();
        }
    }
}
