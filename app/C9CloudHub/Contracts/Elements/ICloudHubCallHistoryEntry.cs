/*
 * Declares a dial-pad item that wraps a call history entry, with a read-only display label and a
 * settable outgoing flag.
 */
using C9CloudHub.Contracts;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubCallHistoryEntry:
        IDialPadItem
    {
        ICallHistoryEntry originalEntry { get; set; }
        string CloudHubDisplayLabel { get; }
        bool IsOutgoing { get; set; }
    }
}
