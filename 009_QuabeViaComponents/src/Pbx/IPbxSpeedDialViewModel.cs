/*
 * Declares a speed-dial view model that adds an outbound-extension choice to two inherited
 * contracts, along with commands and a reset-to-default method.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ExtensionAppearances;

namespace QuabeVia.Components.Pbx
{
    public interface IPbxSpeedDialViewModel : IPbxDialPadItem, ISpeedDialViewModel
    {
        ICommand ShowAdvancedSettingsCommand { get; }
        /// <summary>
        /// This is a command rather than an event, so the change is signalled by calling Execute,
        /// not by subscribing.
        /// </summary>
        ICommand SelectedExtensionChanged { get; }
        IExtension SelectedExtension { get; set; }
        IEnumerable<IExtension> OutboundExtensions { get; set; }

        void SetDefaultSelectedExtension();

        void RefreshState();
    }
}
