/*
 * Callback reporting an auto-update toggle with a ReceiveCallMode value.
 */
using DrameNix.Common.DialPadState.Models;

namespace DrameNix.Common.Notification
{
    public interface IIntercomListener
    {
        void AutoUpdateToggled(ReceiveCallMode receiveCallMode);
    }
}
