/*
 * Starts a hold-and-transfer on the displayed PBX call from the CloudHub transfer key. On a press
 * with a PBX call well current, it queues work on the dispatcher. That work checks with the PBX
 * manager that the displayed call can be held for transfer and then starts it from hardware.
 */
using System;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubTransferNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "TRANSFER";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubTransferNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubTransferNavigator();
        }

        private CloudHubTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            ICloudHubCallWell cloudHubCallWell = cloudHubService.Storage.GetCurrentCallWell();
            // Matches the concrete PbxCloudHubCallWell, not the ICloudHubPbxCallWell interface,
            // because the code reaches through Underlying for the PBX manager and the displayed
            // call.
            if (cloudHubCallWell is PbxCloudHubCallWell pbxCloudHubCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The check and the transfer both read DisplayedCall when the queued action
                    // runs, not at the moment of the press; the trailing true is passed unchanged
                    // to TransferHoldPbx.
                    if (pbxCloudHubCallWell.Underlying.PbxManager.CanTransferHold(pbxCloudHubCallWell.Underlying.DisplayedCall))
                    {
                        pbxCloudHubCallWell.Underlying.PbxManager.TransferHoldPbx(pbxCloudHubCallWell.Underlying.DisplayedCall, InvokeSource.Hardware, true);
                    }
                }));
                // Logged only for PBX call wells, and before the queued transfer has run.
                _logService.Kpi("Transfer key used on pbx call on CloudHub.");
            }
        }
    }
}
