using System;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt;

public static class CdtExtensions
{
    /// <summary>
    /// Priority: privacy, then a known contact name, then the connected number, then the extension.
    /// Any name containing "unknown" in any case is treated as missing.
    /// </summary>
    public static string ButtonContentString(string contactName, string connectedNumber, string extension, bool isPeerPrivate)
    {
        if (isPeerPrivate)
        {
            return "Private";
        }

        if (!string.IsNullOrEmpty(contactName) && !contactName.ToLowerInvariant().Contains("unknown"))
        {
            return contactName;
        }

        if (string.IsNullOrEmpty(connectedNumber))
        {
            return extension;
        }

        return connectedNumber;
    }

    /// <summary>
    /// Same name rule as ButtonContentString but with no privacy or extension fallback; the result
    /// is empty when both values are empty.
    /// </summary>
    public static string FarendArContactName(string contactName, string connectedNumber)
    {
        if (!string.IsNullOrEmpty(contactName) && !contactName.ToLowerInvariant().Contains("unknown"))
        {
            return contactName;
        }

        if (string.IsNullOrEmpty(connectedNumber))
        {
            return string.Empty;
        }

        return connectedNumber;
    }

    public static bool CanCompleteConference(this CdtState state)
    {
        return state.IsAllBusy || state.IsIHold || state.IsAllHold;
    }

    public static bool CanCompleteTransfer(this CdtState state, string leg1Extension, string leg2Extension)
    {
        // Both legs must be on the same extension, compared ignoring case; a null on both sides
        // also counts as equal.
        return string.Equals(leg1Extension, leg2Extension, StringComparison.InvariantCultureIgnoreCase) && (state.IsAllBusy || state.IsIRing || state.IsGRing);
    }

    public static bool IsPeerState(this CdtState state)
    {
        return state.IsPeerInitiated || state.IsPeerPreRing || state.IsPeerRing || state.IsPreRing || state.IsUBusy || state.IsUConferenceHold || state.IsUTransferHold || state.IsAllHeld;
    }
    
    /// <summary>
    /// That converts Cdt State into selective states for Cdt click to call based on the state machine specified.
    /// </summary>
    public static CdtState CdtStateToCdtCtiState(this CdtState state, CloudDialToneStateMachine stateMachine)
    {
        // Special case to prevent flickering of buttons on each digit dialled during box on user journeys.
        // Certain states during box on are static while dialling and should NOT change, so return AllBusy based solely on the system state.
        if (stateMachine == CloudDialToneStateMachine.BoxOn && !state.IsInitiated && !state.IsPeerInitiated && !state.IsIdle && !state.IsOffline)
        {
            return CdtState.AllBusy;
        }

        // Any kind of local hold is shown as all busy.
        if (state.IsIHold || state.IsAllHold || state.IsTransferConferenceHold())
        {
            return CdtState.AllBusy;
        }

        // States held by another party are shown as busy elsewhere.
        if (state.IsAllHeld || state.IsUConferenceHold || state.IsUTransferHold)
        {
            return CdtState.UBusy;
        }

        return state;
    }
}
