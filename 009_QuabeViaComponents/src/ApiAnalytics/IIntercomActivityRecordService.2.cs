/*
 * Declares how intercom button activity becomes activity records: state updates with transition
 * actions, recording file rollover, device stop and start, and logoff. The gateway UC id travels
 * through ref parameters. Each call can read the caller's current id and write a new one back into
 * the caller's own variable.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;
using C9StateMachine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface IIntercomActivityRecordService
    {
        void SetGatewayUcId(string c9RefNum, ref string ucId);
        /// <summary>
        /// autoanswered is also passed by ref, so the implementation can change the caller's flag.
        /// farendNumber and farendName are null when a caller leaves them out.
        /// </summary>
        void UpdateIntercomActivityRecord(IntercomState newState, IntercomState oldState, ButtonArr button, TransitionAction[] actions, 
            SocketObject socketObject, Type viewModelType, AudioDeviceTarget audioDeviceTarget, List<FarEndUserInformation> endUsers,
            bool activeUserChanged, ref bool autoanswered, ref string ucId, string farendNumber = null, string farendName = null);
        void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, Type viewModelType,
            List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId);
        TaskCompletionSource<object> OnLogOff();
        void ToggleDeviceStop(ButtonArr button, AudioDeviceTarget audioDeviceTargetBefore, Type viewModelType, List<FarEndUserInformation> endUsers);
        void ToggleDeviceStart(ButtonArr button, AudioDeviceTarget audioDeviceTargetAfter, string recordingFile,
            Type viewModelType, List<FarEndUserInformation> endUsers, DeviceFailureFlag deviceFailureFlag, ref string ucId);
    }
}
