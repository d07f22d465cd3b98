/*
 * Declares how cloud dial tone button activity becomes activity records: state transitions,
 * entering box-on, unsupervised changes, device stops, recording file rotation, on-demand
 * recording and logoff. GetCloudDialToneActivityRecordCrAction derives a CrAction from the states,
 * preconditions and state machines before and after a transition.
 * UpdateCloudDialToneActivityRecord takes that same CrAction type. Most update calls also carry
 * the peer list and a DeviceFailureFlag.
 */
using C9StateMachine;
using QuabeVia.Components.Cdt;
using MineTra.Contracts.Gateway.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICloudDialToneActivityRecordService
    {
        /// <summary>
        /// Takes the concrete CdtExtensionAppearanceModel, as do the box-on and unsupervised
        /// updates. A caller holding only ICdtExtensionAppearanceModel therefore needs the concrete
        /// model to call them.
        /// </summary>
        void UpdateCloudDialToneActivityRecord(CdtExtensionAppearanceModel button, CrAction crAction, List<string> peers, DeviceFailureFlag deviceFailureFlag);
        void ToggleDeviceStop(ICdtExtensionAppearanceModel button);
        void RotateRecordingFile(ICdtExtensionAppearanceModel matched, string fileName);

        void RecordingOnDemandChanged(ICdtExtensionAppearanceModel button, string fileName);


        TaskCompletionSource<object> OnLogOff();
        void UpdateBoxOnActivityRecord(CdtExtensionAppearanceModel button, CdtState previousState, List<string> peers, DeviceFailureFlag deviceFailureFlag);
        void UpdateUnsupervisedActivityRecord(CdtExtensionAppearanceModel button, CdtState previousState, CdtStateChange cdtStateChange, List<string> peers, IList<DrameNix.Common.Models.CdtFarEndUserInformation> previousFarEnds, IList<DrameNix.Common.Models.CdtFarEndUserInformation> currentFarEnds, bool isEntering, DeviceFailureFlag deviceFailureFlag);
        void SetLineAppearanceGatewayUcId(ICdtExtensionAppearanceModel button);
        void StopCdtCallRecordOnEnterBoxOn(CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag);
        void UpdateActivityRecordOnEnterBoxOn(CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag);
        CrAction GetCloudDialToneActivityRecordCrAction(CdtState preTransitionState, CdtState postTransitionState, CdtStatePreconditions preconditions,
            CloudDialToneStateMachine previousStateMachine, CloudDialToneStateMachine nextStateMachine);
        string GetTimeStamp();
    }
}
