/*
 * On-demand recording contract: an enabled flag, a settable state, a check, a toggle, a global
 * change hook and the button's recording option. The button form below also receives socket
 * updates.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.DialPadState
{
    public interface IRecordingOnDemandAware
    {
        bool RecordingOnDemandEnabled { get; }

        bool RecordingOnDemand { get; set; }

        bool CanToggleRecordingOnDemand();

        void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub);
        void RecordingOnDemandGlobalChanged(bool recordingEnabled);
        ButtonRecordingOption ButtonRecordingOption { get; }
    }

    public interface IRecordingOnDemandAwareButton : IButtonDialPadItem, IRecordingOnDemandAware
    {
        void RecordingOnDemandChanged(SocketObject socketObject);
    }
}
