/*
 * Joins a dial pad button with recording on demand and adds a SocketObject change hook.
 */
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.DialPadState
{
    public interface IRecordingOnDemandAwareButton : IButtonDialPadItem, IRecordingOnDemandAware
    {
        void RecordingOnDemandChanged(SocketObject socketObject);
    }
}
