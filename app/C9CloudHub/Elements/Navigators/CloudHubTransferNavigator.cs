/*
 * Provides the single TRANSFER navigator, created once in the static constructor together with its
 * logger. On a press it looks up the current call well. Only if that well is a PbxCloudHubCallWell
 * does it queue a transfer-hold of the well's displayed call on the dispatcher, guarded by the
 * manager's CanTransferHold check.
 */
using System;
using C9CallTypes.Pbx.CallWell;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;

namespace C9CloudHub.Elements.Navigators
{
    public class CloudHubTransferNavigator : ICloudHubPageNavigator
    {
        #region private members
        private readonly static ILogService _logService;
        #endregion

        public string Label { get { return "TRANSFER"; } }
          
        public static ICloudHubPageNavigator Instance { get; private set; }
        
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
            // Release events are ignored; only the press acts.
            if (!pressed) return;

            var cw = cloudHubService.Storage.GetCurrentCallWell();
            var pbxCloudHubCallWell = cw as PbxCloudHubCallWell;

            if (pbxCloudHubCallWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The check runs inside the queued action, so it sees the displayed call as of
                    // when the action runs, not as of the press.
                    if (pbxCloudHubCallWell.Underlying.PbxManager.CanTransferHold(pbxCloudHubCallWell.Underlying.DisplayedCall))
                    {
                        pbxCloudHubCallWell.Underlying.PbxManager.TransferHoldPbx(pbxCloudHubCallWell.Underlying.DisplayedCall, DrameNix.Common.DialPadState.InvokeSource.Hardware, true);
                    }
                }));
                // log kpi
                _logService.Kpi("Transfer key used on pbx call on CloudHub.");
            }
        }

    }
}
