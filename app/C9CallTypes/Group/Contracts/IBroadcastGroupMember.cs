// Stands in for the broadcast group member contract: the members BroadcastGroupMember implements that its callers use.
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Group.Contracts
{
    public interface IBroadcastGroupMember
    {
        IDialPadItem Item { get; }

        string C9ref { get; }

        bool IsSelected { get; set; }
    }
}
