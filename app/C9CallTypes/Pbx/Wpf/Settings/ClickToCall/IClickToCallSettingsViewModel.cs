/*
 * Declares a selectable click-to-call settings view model. It exposes the IPbxManager, extension
 * service and SIP settings, settable hold, primary line and digit timer values, read-only network
 * details, and login and logoff hooks.
 */
using System.Collections.Generic;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.PbxServices;
using QuabeVia.Components;
using System.Collections.ObjectModel;

namespace C9CallTypes.Pbx.Wpf.Settings
{
    public interface IClickToCallSettingsViewModel : ISelectableViewModel
    {
        IPbxManager PbxManager { get; }
        IExtensionService ExtensionService { get; }
        ISipConfigSettings SipConfigSettings { get; }
        bool AutoHold { get; set; }
        IExtension PrimaryLine { get; set; }
        double DigitTimerValue { get; set; }

        /// <summary>
        /// A read-only list of doubles next to the settable DigitTimerValue; the interface does not
        /// require the value to be one of them.
        /// </summary>
        IList<double> DigitTimes { get; }

        ObservableCollection<string> Domains { get; }

        string Port { get; }

        string MacAddress { get; }

        bool IsOutlookSearchEnabled { get; }

        void OnLogin();

        void OnLogoff();
    }
}
