/*
 * Declares a selectable dial-tone settings view model. It holds hold, primary line, search and box
 * flags, a digit timer value with a list of doubles, and a fail message. It also has login and
 * logoff hooks and read-only access to its manager, hub service and button board presenter.
 */
using System.Collections.Generic;
using C9ButtonBoard.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CloudHub.Contracts.Services;
using QuabeVia.Components;

namespace C9CallTypes.CloudDialTone.Wpf.Settings
{
    public interface ICloudDialtoneSettingsViewModel : ISelectableViewModel
    {
        ICdtManager CdtManager { get; }

        bool AutoHold { get; set; }

        ICdtExtensionViewModel PrimaryLine { get; set; }

        bool IsOutlookSearchEnabled { get; set; }

        bool MomentaryBoxOn { get; set; }

        bool LatchingBoxOn { get; set; }

        IList<double> DigitTimes { get; }

        double DigitTimerValue { get; set; }
        string FailMessage { get; }
        void OnLogin();
        void OnLogoff();

        ICloudHubService CloudHubService { get; }

        IButtonBoardPresenter ButtonBoardPresenter { get; }
    }
}
