/*
 * Declares the service that keeps activity records for cloud dial tone buttons as calls change
 * state. Most update calls take the button, its peer list and a DeviceFailureFlag, plus an
 * optional SocketObjectRecorder that defaults to null. A CrAction can be derived from a state
 * transition and then passed to the update. Other calls cover box-on entry, recording file
 * rotation, on-demand recording and log-off.
 */
namespace C9CallTypes.CloudDialTone.Contracts.ActivityRecord
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MineTra.Contracts.Gateway.Models;

    using DrameNix.Common.Models;

    using C9StateMachine;

    public interface ICloudDialToneActivityRecordService
    {
        /// <summary>
        /// Callers can omit the socket recorder, and it then arrives as null. The crAction has the
        /// same type that GetCloudDialToneActivityRecordCrAction returns.
        /// </summary>
        void UpdateCloudDialToneActivityRecord(ICdtExtensionAppearanceModel button, CrAction crAction, List<string> peers, DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null);

        void ToggleDeviceStop(ICdtExtensionAppearanceModel button, SocketObjectRecorder socketObjectRecorder = null);

        void RotateRecordingFile(ICdtExtensionAppearanceModel matched, string fileName);

        void RecordingOnDemandChanged(ICdtExtensionAppearanceModel button, SocketObject so, string fileName);

        /// <summary>
        /// Returns a TaskCompletionSource rather than a Task, so the caller awaits its Task
        /// property for log-off completion.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();

        void UpdateBoxOnActivityRecord(ICdtExtensionAppearanceModel button, CdtState previousState, List<string> peers, DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null);

        /// <summary>
        /// Takes the far-end lists before and after the change, so an implementation can compare
        /// the two sets. isEntering separates joining the unsupervised state from leaving it.
        /// </summary>
        void UpdateUnsupervisedActivityRecord(ICdtExtensionAppearanceModel button, CdtState previousState, CdtStateChange cdtStateChange
            , List<string> peers, IList<CdtFarEndUserInformation> previousFarEnds, IList<CdtFarEndUserInformation> currentFarEnds, bool isEntering
            , DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null);
        
        void SetLineAppearanceGatewayUcId(ICdtExtensionAppearanceModel button);

        void StopCdtCallRecordOnEnterBoxOn(ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null);

        void UpdateActivityRecordOnEnterBoxOn(ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null);

        /// <summary>
        /// Takes the states on both sides of a transition and the state machines on both sides, so
        /// a switch between machines is visible as well as a change of state.
        /// </summary>
        CrAction GetCloudDialToneActivityRecordCrAction(CdtState preTransitionState, CdtState postTransitionState, CdtStatePreconditions preconditions, CloudDialToneStateMachine previousStateMachine, CloudDialToneStateMachine nextStateMachine);

        string GetTimeStamp();
    }
}
