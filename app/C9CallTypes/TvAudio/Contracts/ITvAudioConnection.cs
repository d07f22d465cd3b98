// Stands in for the TV audio connection contract that TvAudioConnection implements.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.TvAudio.Contracts
{
    public interface ITvAudioConnection : IConnection
    {
    }
}
