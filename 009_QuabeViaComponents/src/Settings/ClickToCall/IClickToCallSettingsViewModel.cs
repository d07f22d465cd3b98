using System.Collections.Generic;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.SipServices;
using QuabeVia.Components.Pbx;
using System.Collections.ObjectModel;

namespace QuabeVia.Components.Settings.ClickToCall
{
    /// <summary>
    /// Click-to-call PBX settings, including SIP and primary-line choice.
    /// </summary>
    public interface IClickToCallSettingsViewModel : ISelectableViewModel
    {
        IPbxManager PbxManager { get; }
        IExtensionService ExtensionService { get; }
        ISipConfigSettings SipConfigSettings { get; }
        bool AutoHold { get; set; }
        IExtension PrimaryLine { get; set; }
        /// <summary>
        /// Chosen from DigitTimes, the offered values.
        /// </summary>
        double DigitTimerValue { get; set; }

        IList<double> DigitTimes { get; }

        ObservableCollection<string> Domains { get; }

        string Port { get; }

        string MacAddress { get; }

        bool IsOutlookSearchEnabled { get; }

        /// <summary>
        /// Pair OnLogin with OnLogoff across each session.
        /// </summary>
        void OnLogin();

        void OnLogoff();
    }
}
