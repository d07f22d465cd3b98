/*
 * Dial-tone connection that adds queries for exclusive, conference and transfer hold, connected
 * state, tone-mode eligibility and extension number.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IDialToneConnection : IConnection
    {
        bool IsExclusiveHold();

        bool IsConnected();

        bool CanDoToneMode(ToggleDialToneDialPadFrom toggleFrom);

        string GetExtensionNumber();

        bool IsConferenceHold();

        bool IsTransferHold();
    }
}
