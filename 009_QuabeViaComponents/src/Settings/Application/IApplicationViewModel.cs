/*
 * Declares two selectable settings view models. The first exposes commands, four services, display
 * strings and a connection state. The second exposes an exit command, two SSO flags and a logout
 * flag.
 */
#region Usings

using System.Windows.Input;
using C9ButtonBoard.Contracts;
using C9RemoteContracts.Model;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Custom;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.FeatureAnnouncement;

#endregion

namespace QuabeVia.Components.Settings.Application
{
    public interface IApplicationViewModel : ISelectableViewModel
    {
        ICommand ToggleFlexModeCommand { get; }
        ICommand ShowFeatureTourCommand { get; }
        ICloudHubService CloudHubService { get; }

        IButtonBoardService ButtonBoardService { get; }

        IBusyLightService BusyLightService { get; }

        IFeatureAnnouncementService FeatureAnnouncementService { get; }

        string QuabeViaVersion { get; }
        string NativeAppBridgeVersion { get; }
        string Copyright { get; }
        string Company { get; }
        /// <summary>
        /// Unlike the other non-command members, this one is settable, so its state can be pushed
        /// in from outside.
        /// </summary>
        ConnectionState CTIWebsocketConnectionState { get; set; }
    }

    /// <summary>
    /// This shares only ISelectableViewModel with the interface above, and UserLogout is its sole
    /// settable flag.
    /// </summary>
    public interface IExitApplicationViewModel : ISelectableViewModel
    {
        ICommand ExitApplicationCommand { get; set; }
        bool IsSsoUser { get; }
        bool UserLogout { get; set; }
        bool IsIdpSsoUser { get; }
    }
}
