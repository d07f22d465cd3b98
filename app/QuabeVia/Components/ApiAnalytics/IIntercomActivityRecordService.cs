/*
 * Contract for recording intercom activity: state transitions, recording-file rollovers, audio
 * device toggles and the flush done at logoff.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface IIntercomActivityRecordService
    {
        /// <summary>
        /// The ucId argument is overwritten with a newly generated id.
        /// </summary>
        void SetGatewayUcId(string c9RefNum, ref string ucId);
        void UpdateIntercomActivityRecord(C9StateMachine.IntercomState newState, C9StateMachine.IntercomState oldState, ButtonArr button, C9StateMachine.TransitionAction[] actions, SocketObject socketObject, Type viewModelType, AudioDeviceTarget audioDeviceTarget, List<FarEndUserInformation> endUsers, bool activeUserChanged, ref bool autoAnswered, ref string ucId, string farendNumber = null, string farendName = null);
        void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, Type viewModelType, List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId);
        /// <summary>
        /// May return null when no record is open, so callers must check for null before awaiting
        /// its Task.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();
        void ToggleDeviceStop(ButtonArr button, AudioDeviceTarget audioDeviceTargetBefore, Type viewModelType, List<FarEndUserInformation> endUsers);
        void ToggleDeviceStart(ButtonArr button, AudioDeviceTarget audioDeviceTargetAfter, string recordingFile, Type viewModelType, List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId);
    }
}
