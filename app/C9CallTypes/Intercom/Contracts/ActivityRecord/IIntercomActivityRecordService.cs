// Stands in for the intercom activity record contract: the members IntercomActivityRecordService implements that its callers use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C9StateMachine;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;

namespace C9CallTypes.Intercom.Contracts.ActivityRecord
{
    /// <summary>
    /// Several members take ucId by ref, so the implementation can write the activity id back into
    /// the caller's variable, and the caller carries it from one call to the next.
    /// </summary>
    public interface IIntercomActivityRecordService
    {
        /// <summary>
        /// The id is returned through the ref argument, not through a return value.
        /// </summary>
        void SetGatewayUcId(string c9RefNum, ref string ucId);

        /// <summary>
        /// It is given both the new and the old state, plus ref flags for auto-answer and ucId that
        /// the implementation may set. The far-end number and name default to null.
        /// </summary>
        void UpdateIntercomActivityRecord(IntercomState newState, IntercomState oldState, ButtonArr button, TransitionAction[] actions,
            SocketObject socketObject, Type viewModelType, AudioDeviceTarget audioDeviceTarget, List<FarEndUserInformation> endUsers,
            bool activeUserChanged, ref bool autoAnswered, ref string ucId, string farendNumber = null, string farendName = null);

        void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, Type viewModelType,
            List<FarEndUserInformation> endUsers, SocketObject previousSO, ref string ucId, string farendNumber = null, string farendName = null);

        /// <summary>
        /// The caller waits on the returned source's Task. The implementation decides when that
        /// Task completes.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();

        /// <summary>
        /// Stop takes the device in use before the toggle and no ucId.
        /// </summary>
        void ToggleDeviceStop(ButtonArr button, AudioDeviceTarget audioDeviceTargetBefore, Type viewModelType, List<FarEndUserInformation> endUsers,
            SocketObject socketObject, string farendNumber = null, string farendName = null);

        /// <summary>
        /// Start takes the device after the toggle, a recording file and a ref ucId, which it may
        /// update.
        /// </summary>
        void ToggleDeviceStart(ButtonArr button, AudioDeviceTarget audioDeviceTargetAfter, string recordingFile, Type viewModelType,
            List<FarEndUserInformation> endUsers, SocketObject socketObject, ref string ucId, string farendNumber = null, string farendName = null);
    }
}
