/*
 * Defines a speed dial entry that can be linked to a line appearance and a selected extension. It
 * tracks an ongoing request through IsRequesting, AppearanceRequest and StopRequest.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using System.Windows.Input;

    using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
    using C9CallTypes.CloudDialTone.Contracts.Connection;

    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;

    using QuabeVia.Components.ExtensionAppearances;

    public interface ICdtSpeedDialViewModel : ICdtDialPadItem, ISpeedDialViewModel, IActivityDialPadItem, IRecordingOnDemandAware
    {
        ICommand ShowAdvancedSettingsCommand { get; }

        ICdtExtensionAppearanceModel LineAppearanceModel { get; set; }

        ICdtExtensionViewModel SelectedExtension { get; set; }

        void SetDefaultSelectedExtension();

        /// <summary>
        /// This is the other half of ICdtExtensionAppearanceModel.Link, and it sets which
        /// appearance LineAppearanceModel refers to.
        /// </summary>
        void Link(ICdtExtensionAppearanceModel lineAppearanceModel);
        
        void UnLink();

        bool IsRequesting { get; set; }

        void StopRequest();

        bool Privacy { get; set; }

        ICdtRequest AppearanceRequest { get; set; }

        void UpdateCloudHub(bool updateCallWell = false);
    }
}
