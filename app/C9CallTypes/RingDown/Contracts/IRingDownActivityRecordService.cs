/*
 * Declares how ring down button activity becomes activity records: state updates with transition
 * actions, recording file rollover, on-demand recording changes, gateway UC id setup and a logoff
 * record. Unlike the intercom service, the UC id arrives as a plain string, and SetGatewayUcId
 * returns it instead of writing it through ref. TryAddLogOffActivityRecord returns bool and
 * accepts end users as any IEnumerable.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using QuabeVia.Components.ApiAnalytics;
using DrameNix.Common.Models;
using C9StateMachine;
using System.Collections.Generic;
using DrameNix.Common.Components.Gateway;

namespace C9CallTypes.RingDown.Contracts
{
    public interface IRingDownActivityRecordService
    {
        /// <summary>
        /// Gets both the previous and the current audio device target, along with a recording flag.
        /// </summary>
        void UpdateRingDownActivityRecord(RingDownState state, ButtonArr button, RingDownTransitionAction[] actions, 
            SocketObject socketObject, AudioDeviceTarget previousDeviceTarget, AudioDeviceTarget audioDeviceTarget, 
            List<FarEndUserInformation> endUsers, string ucId, bool activeUserChanged, bool recording);
        void RolloverRecordingFileNotification(ButtonArr button, AudioDeviceTarget audioDeviceTarget, string recordingFile, 
            List<FarEndUserInformation> endUsers, string groupId, string ucId, DeviceFailureFlag deviceFailureFlag);
        void RecordingOnDemandChanged(ButtonArr button, AudioDeviceTarget audioDeviceTarget, SocketObject socketObject, List<FarEndUserInformation> endUsers, string ucId);
        string SetGatewayUcId(string c9RefNum);
        bool TryAddLogOffActivityRecord(ButtonArr button, AudioDeviceTarget audioDeviceTarget, SocketObject lastSocketObject, IEnumerable<FarEndUserInformation> endUsers);
    }
}
