/*
 * Stateless helpers for cloud dial tone buttons: display-string choice, state predicates for
 * conference and transfer completion, and translation of CDT states into the reduced set reported
 * as CTI state.
 */
namespace C9CallTypes.CloudDialTone.Utility
{
  using C9CallTypes.CloudDialTone.Contracts;
  using DrariRia;
  using C9StateMachine;
  using QuabeVia.Components.DialBoard.Button;
  using System;

  public static class CdtExtensions
  {
    /// <summary>
    /// Order of choice: "Private" for a private peer, then a contact name not containing "unknown"
    /// in any case, then the connected number, then the extension. For example, ("Unknown Caller",
    /// "", "201", false) gives "201".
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

      return string.IsNullOrEmpty(connectedNumber) ? extension : connectedNumber;
    }

    /// <summary>
    /// Same name rule as ButtonContentString, but with no extension fallback: an empty connected
    /// number yields an empty string.
    /// </summary>
    public static string FarendArContactName(string contactName, string connectedNumber)
    {
      if (!string.IsNullOrEmpty(contactName) && !contactName.ToLowerInvariant().Contains("unknown"))
      {
        return contactName;
      }

      return string.IsNullOrEmpty(connectedNumber) ? string.Empty : connectedNumber;
    }

    public static bool CanCompleteConference(this CdtState state)
    {
      return state.IsAllBusy || state.IsIHold || state.IsAllHold;
    }

    /// <summary>
    /// Requires both legs on the same extension, compared case-insensitively, and an AllBusy, IRing
    /// or GRing state.
    /// </summary>
    public static bool CanCompleteTransfer(this CdtState state, string leg1Extension, string leg2Extension)
    {
      return string.Equals(leg1Extension, leg2Extension, StringComparison.InvariantCultureIgnoreCase) && (state.IsAllBusy || state.IsIRing || state.IsGRing);
    }

    public static bool IsPeerState(this CdtState state)
    {
      return state.IsPeerInitiated || state.IsPeerPreRing || state.IsPeerRing || state.IsPreRing || state.IsUBusy || state.IsUConferenceHold || state.IsUTransferHold || state.IsAllHeld;
    }

    /// <summary>
    /// For external platform compatibility require CTI state to send in place of the CDT state
    /// </summary>
    public static CdtState CdtStateToCdtCtiState(this CdtState state, CloudDialToneStateMachine stateMachine)
    {
      // In the box-on machine, every state other than initiated, peer-initiated, idle or
      // offline is reported as AllBusy.
      if (stateMachine == CloudDialToneStateMachine.BoxOn 
        && !state.IsInitiated && !state.IsPeerInitiated
        && !state.IsIdle && !state.IsOffline)
      {
        return CdtState.AllBusy;
      }

      // Outside the box-on case, own-side holds map to AllBusy and held or peer-side holds map to
      // UBusy; all other states pass through unchanged.
      if (state.IsIHold || state.IsAllHold || state.IsTransferConferenceHold())
      {
        return CdtState.AllBusy;
      }
      else if (state.IsAllHeld || state.IsUConferenceHold || state.IsUTransferHold)
      {
        return CdtState.UBusy;
      }

      return state;
    }
  }
}
