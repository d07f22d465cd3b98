/*
 * Application settings screen contract. It exposes flex-mode and feature tour commands, cloud hub,
 * button board, busy light, feature announcement and remote controller services, and read-only
 * version and company strings. Two values are settable: CTIWebsocketConnectionState and
 * EnableTouchMode.
 */
namespace QuabeVia.Components.Settings.Application
{
    using System.Windows.Input;

    using C9ButtonBoard.Contracts.Services;

    using C9CloudHub.Contracts.Services;

    using C9RemoteContracts;
    using C9RemoteContracts.Model;

    using DrameNix.Common.Components.Audio;

    public interface IApplicationViewModel : ISelectableViewModel
    {
        ICommand ToggleFlexModeCommand { get; }

        ICommand ShowFeatureTourCommand { get; }

        ICloudHubService CloudHubService { get; }

        IButtonBoardService ButtonBoardService { get; }

        IBusyLightService BusyLightService { get; }

        /// <summary>
        /// Qualified by namespace, this is the IFeatureAnnouncementService contract from
        /// FeatureAnnouncement.
        /// </summary>
        FeatureAnnouncement.IFeatureAnnouncementService FeatureAnnouncementService { get; }

        IRemoteControllerStateHolder RemoteControllerStateHolder { get; }

        string QuabeViaVersion { get; }

        string NativeAppBridgeVersion { get; }

        string Copyright { get; }

        string Company { get; }

        ConnectionState CTIWebsocketConnectionState { get; set; }

        bool EnableTouchMode { get; set; }
    }
}
