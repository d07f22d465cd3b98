/*
 * Declares a Cdt speed-dial entry that links to one ICdtExtensionAppearanceModel, holds a selected
 * ICdtExtensionViewModel, and tracks request and privacy state.
 */
using DrameNix.Common.DialPadState;
using JetBrains.Annotations;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.ExtensionAppearances;
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Events;
using QuabeVia.Components.ProfileModel;

namespace QuabeVia.Components.Cdt
{
    public interface ICdtSpeedDialViewModel : ICdtDialPadItem, ISpeedDialViewModel
    {
        ICommand ShowAdvancedSettingsCommand { get; }

        /// <summary>
        /// Settable directly, as well as through Link and UnLink.
        /// </summary>
        ICdtExtensionAppearanceModel LineAppearanceModel { get; set; }
        ICdtExtensionViewModel SelectedExtension { get; set; }
        /// <summary>
        /// Sets the selected extension without taking an argument, separate from the
        /// SelectedExtension setter.
        /// </summary>
        void SetDefaultSelectedExtension();
        void Link(ICdtExtensionAppearanceModel lineAppearanceModel);
        void UnLink();

        
        /// <summary>
        /// IsRequesting is settable, and StopRequest is a separate method for ending a request.
        /// </summary>
        bool IsRequesting { get; set; }
        void StopRequest();

        bool Privacy { get; set; }
        
        CdtExtensionAppearanceRequest AppearanceRequest { get; set; }

        /// <summary>
        /// updateCallWell defaults to false, so callers must pass true to include the call well.
        /// </summary>
        void UpdateCloudHub(bool updateCallWell = false);
    }
}
