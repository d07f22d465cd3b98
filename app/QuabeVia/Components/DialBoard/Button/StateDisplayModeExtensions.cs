/*
 * Classifies call-state objects of several line types into yes/no display decisions for dial board
 * buttons. IsCallWellReady and IsInActivities test each type's flags with property patterns, so a
 * null state yields false. The isPressedDown overloads add more flags while the button is held.
 * The remaining CdtState helpers gate mute, resume, audio device, privacy and recording toggles,
 * and detect ended activity. CanMute, CanResume and the toggle checks read properties directly and
 * need a non-null state.
 */
namespace QuabeVia.Components.DialBoard.Button;

using C9StateMachine;

public static class StateDisplayModeExtensions
{
    public static bool IsCallWellReady(this ShoutDownState state)
    {
        return state is { IsIBusy: true } or { IsAllBusy: true };
    }

    public static bool IsCallWellReady(this RingDownState state)
    {
        return state is { IsIRing: true } or { IsGRing: true } or { IsAllBusy: true };
    }

    public static bool IsCallWellReady(this IntercomState state)
    {
        return state is { IsIRing: true } or { IsIBusy: true } or { IsAllBusy: true };
    }

    public static bool IsCallWellReady(this HootState state)
    {
        return state is { IsIBusy: true } or { IsAllBusy: true };
    }

    /// <summary>
    /// IConnectionState has differently named flags, so this overload reads the IsConnectionState
    /// properties.
    /// </summary>
    public static bool IsCallWellReady(this IConnectionState state)
    {
        return state is { IsConnectionStateIBusy: true } or { IsConnectionStateAllBusy: true };
    }

    public static bool IsCallWellReady(this CdtState state)
    {
        return state is { IsIRing: true } or { IsGRing: true } or { IsAllBusy: true }
            or { IsIConferenceHold: true } or { IsITransferHold: true } or { IsPreRing: true }
            or { IsInitiated: true } or { IsIBusy: true };
    }

    public static bool IsInActivities(this ShoutDownState state)
    {
        return state is { IsUBusy: true };
    }
        
    public static bool IsInActivities(this RingDownState state)
    {
        return state is { IsUBusy: true } or { IsURing: true } 
            or { IsUHold: true } or { IsIHold: true } or { IsPRing: true };
    }

    public static bool IsInActivities(this IntercomState state)
    {
        return state is { IsUBusy: true } or { IsURing: true };
    }

    public static bool IsInActivities(this HootState state)
    {
        return state is { IsUBusy: true };
    }
        
    public static bool IsInActivities(this IConnectionState state)
    {
        return state is { IsConnectionStateUBusy: true };
    }

    /// <summary>
    /// Example: a state with only IsIBusy set returns false when not pressed and true when pressed.
    /// A state with IsUBusy set returns true either way.
    /// </summary>
    public static bool IsInActivities(this ShoutDownState state, bool isPressedDown)
    {
        if (state is object)
        {
            if (state.IsUBusy) return true;
            if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
        }
        return false;
    }

    /// <summary>
    /// IsUBusy or IsURing always count. Pressing also counts IsAllBusy, IsIBusy and IsIRing.
    /// </summary>
    public static bool IsInActivities(this IntercomState state, bool isPressedDown)
    {
        if (state is object)
        {
            if (state.IsUBusy || state.IsURing) return true;
            if (isPressedDown) return state.IsAllBusy || state.IsIBusy || state.IsIRing;
        }

        return false;
    }

    public static bool IsInActivities(this HootState state, bool isPressedDown)
    {
        if (state is object)
        {
            if (state.IsUBusy) return true;
            if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
        }

        return false;
    }

    /// <summary>
    /// Uses the same rule as the pressed ShoutDownState and HootState overloads. It needs its own
    /// name because IsInActivities(CdtState, bool) already has that signature.
    /// </summary>
    public static bool IsCdtBoxOnInActivities(this CdtState state, bool isPressedDown)
    {
        if (state is object)
        {
            if (state.IsUBusy) return true;
            if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
        }

        return false;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, IsUBusy counts only when remoteFloat is true.
    /// Every other listed flag counts regardless of remoteFloat.
    /// </summary>
    public static bool IsInActivities(this CdtState state, bool remoteFloat)
    {
        return (state is { IsUBusy: true } && remoteFloat)
            || state is { IsURing: true } or { IsPeerRing: true } or { IsPeerPreRing: true }
            or { IsUTransferHold: true } or { IsUConferenceHold: true } or { IsAllHeld: true } or { IsAllHold: true }
            or { IsIHold: true } or { IsPeerInitiated: true };
    }

    public static bool CanMute(this CdtState state)
    {
        // A null state throws here rather than returning false.
        return state.IsAllBusy;
    }

    public static bool CanResume(this CdtState state)
    {
        return state.IsIHold || state.IsAllHold || state.IsIConferenceHold || state.IsITransferHold;
    }

    public static bool HasCallActivityEnded(this CdtState state)
    {
        // Shares most flags with IsInActivities(CdtState, bool), adds IsOffline and IsIdle, and
        // leaves out IsAllHold and IsIHold. IsUBusy counts here without any remoteFloat condition.
        return state is { IsOffline: true } or { IsIdle: true } or { IsUBusy: true }
            or { IsURing: true } or { IsPeerRing: true } or { IsPeerPreRing: true }
            or { IsUTransferHold: true } or { IsUConferenceHold: true }
            or { IsAllHeld: true } or { IsPeerInitiated: true };
    }

    public static bool IsTransferConferenceHold(this CdtState state)
    {
        // Both flags are also in CanResume, so any state matching here is resumable.
        return state is { IsIConferenceHold: true } or { IsITransferHold: true };
    }

    public static bool CanToggleAudioDevice(this CdtState state)
    {
        // Only the listed flags allow toggling. For example, a state with only IsInitiated or
        // IsPreRing set returns false.
        return state.IsIdle || state.IsAllHold || state.IsIHold || state.IsAllHeld
            || state.IsURing || state.IsAllBusy || state.IsUBusy || state.IsITransferHold || state.IsIConferenceHold
            || state.IsGRing || state.IsPeerRing;
    }

    public static bool CanTogglePrivacy(this CdtState state)
    {
        return state.IsAllBusy || state.IsIdle || state.IsInitiated || state.IsIRing || state.IsGRing || state.IsPreRing || state.IsURing || state.IsUBusy;
    }

    public static bool CanToggleRecordingOnDemand(this CdtState state)
    {
        return state.IsAllBusy || state.IsUBusy || state.IsIdle || state.IsURing || state.IsIHold
            || state.IsAllHold || state.IsGRing || state.IsIConferenceHold || state.IsUConferenceHold
            || state.IsITransferHold || state.IsUTransferHold;
    }
}
