/*
 * Completes a PBX transfer from the CloudHub transfer key. On a press, if the current call well is
 * a PBX one, it checks with that well's PBX manager whether the stored second transfer leg can be
 * completed. It completes the transfer only when the manager agrees.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubMergeTransferNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "TRANSFER";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubMergeTransferNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubMergeTransferNavigator();
        }

        private CloudHubMergeTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.GetCurrentCallWell() is ICloudHubPbxCallWell cloudHubPbxCallWell)
                {
                    IPbxManager pbxManager = cloudHubPbxCallWell.GetPbxManager();
                    // TransferLeg2 is converted with as, so a value of any other type reaches
                    // CanCompleteTransfer as null.
                    ICallModel callModel = cloudHubService.Storage.TransferLeg2 as ICallModel;

                    if (pbxManager.CanCompleteTransfer(callModel))
                    {
                        // The completion is gated by CanCompleteTransfer, so a refused transfer
                        // leaves the calls untouched.
                        pbxManager.CompleteTransfer(callModel);
                    }
                }
                
                // Logged on every press, even when no transfer took place.
                _logService.Kpi("Transfer key used on pbx call on CloudHub.");
            }
        }
    }
}
