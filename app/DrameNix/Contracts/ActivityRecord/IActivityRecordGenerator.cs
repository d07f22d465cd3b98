/*
 * Builds activity records from the current and previous device, socket object and state, rolls
 * them over with a wave file, and handles a global release. It is contravariant in the state type
 * T, the recordable M and the state change S, so a generator for a base type also serves derived
 * ones.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9StateMachine;

namespace DrameNix.Contracts.ActivityRecord
{
    public interface IActivityRecordGenerator<in T, in M, in S>
        where T : IConnectionState
        where M : IActivityRecordable
    {
        void GenerateActivityRecord(AudioDeviceTarget currentDevice, AudioDeviceTarget previousDevice, SocketObject currentSocketObject, SocketObject previousSocketObject, T previousState, string recordingFileName, S stateChange, M activityRecordable);

        void WaveFileRollOver(M activityRecordable, T state, AudioDeviceTarget audioDeviceTarget, string recordingFile, SocketObject socketObject, bool isMultiChannelRecording);

        void GlobalReleased(M activityRecordable);
    }
}
