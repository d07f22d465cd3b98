/*
 * Static extension predicates turn each kind of call-state object (shout-down, ring-down,
 * intercom, hoot, connection, CDT) into yes/no answers for a dial-board button: whether to
 * highlight it, whether the line counts as in activity, and which CDT controls may be offered.
 * Each predicate is an OR over the state's flags. Most return false for a null state, but CanMute,
 * CanResume and the three CanToggle methods read flags directly, so callers must pass a non-null
 * state. Overloads taking isPressedDown widen the set of states that count as activity while the
 * button is held.
 */
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DataModelProvider;
using DrameNix.Common.Devices.AudioDevices.StateMachine.Base;
using C9StateMachine;
using DrameNix.Contracts.ViewState;
using C9CallTypes.Hoot.Triggers;

namespace QuabeVia.Components.DialBoard.Button {
    public static class StateDisplayModeExtensions {
        /// <summary>
        /// The call is in a state where the button visual is to be highlighted but not the actual call window or pop
        /// </summary>
        /// <param name="state"></param>
        /// <returns>boolean,true if call is well in on the device and button needs be highlighted, false otherwise</returns>
        public static bool IsCallWellReady(this ShoutDownState state) {
            // The "is object" test is the null check, and it is not affected by any overloaded ==
            // operator on the state type.
            return state is object && (state.IsIBusy || state.IsAllBusy);
        }

        public static bool IsCallWellReady(this RingDownState state)
        {
            // Unlike the shout-down and hoot versions, ring-down highlights on the ring flags
            // (IRing or GRing) rather than IBusy.
            return state is object && ((state.IsIRing || state.IsGRing) || state.IsAllBusy);
        }

        public static bool IsCallWellReady(this IntercomState state)
        {
            return state is object && ((state.IsIRing || state.IsIBusy) || state.IsAllBusy);
        }

        public static bool IsCallWellReady(this HootState state) {
            return state is object && (state.IsIBusy || state.IsAllBusy);
        }

        public static bool IsCallWellReady(this IConnectionState state)
        {
            return state is object && (state.IsConnectionStateIBusy || state.IsConnectionStateAllBusy);        
        }

        public static bool IsCallWellReady(this CdtState state) {
            // CDT has the widest highlight set, eight flags, including the pre-ring, initiated and
            // the two I-side hold states.
            return (state is object)
                   && (state.IsIRing || state.IsGRing || state.IsAllBusy || state.IsIConferenceHold ||
                       state.IsITransferHold || state.IsPreRing || state.IsInitiated || state.IsIBusy);
        }

        public static bool IsInActivities(this ShoutDownState state, bool isPressedDown)
        {
            if (state is object)
            {
                // UBusy counts as activity regardless of the button; AllBusy or IBusy count only
                // while pressed. For example, IBusy true with isPressedDown false returns false.
                if (state.IsUBusy) return true;
                if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
            }
            return false;
        }

        /// <summary>
        /// Ring-down takes no isPressedDown flag; any of these five flags alone counts as activity.
        /// </summary>
        public static bool IsInActivities(this RingDownState state) =>  state is object && (state.IsUBusy || state.IsURing || state.IsUHold || state.IsIHold || state.IsPRing) ;

        public static bool IsInActivities(this IntercomState state, bool isPressedDown) {
            if (state is object) {
                if (state.IsUBusy || state.IsURing) return true;
                if (isPressedDown) return state.IsAllBusy || state.IsIBusy || state.IsIRing;
            }

            return false;
        }

        public static bool IsInActivities(this HootState state, bool isPressedDown) {
            if (state is object)
            {
                if (state.IsUBusy) return true;
                if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
            }

            return false;
        }

        /// <summary>
        /// This uses the same rule as the shout-down and hoot checks, but it needs its own name
        /// because IsInActivities(CdtState, bool) already exists with different logic and the same
        /// parameter types.
        /// </summary>
        public static bool IsCdtBoxOnInActivities(this CdtState state, bool isPressedDown) {
            if (state is object) {
                if (state.IsUBusy) return true;
                if (isPressedDown) return state.IsAllBusy || state.IsIBusy;
            }

            return false;
        }

        /// <summary>
        /// remoteFloat gates only UBusy; every other flag counts on its own. For example, UBusy
        /// true, remoteFloat false and all else false gives false.
        /// </summary>
        public static bool IsInActivities(this CdtState state, bool remoteFloat) =>
            (state is object)
            && (((state.IsUBusy && remoteFloat) 
            || state.IsURing 
            || state.IsPeerRing 
            || state.IsPeerPreRing 
            || state.IsUTransferHold 
            || state.IsUConferenceHold 
            || state.IsAllHeld 
            || state.IsAllHold 
            || state.IsIHold 
            || state.IsPeerInitiated));

        /// <summary>
        /// There is no null check, so a null state throws when IsAllBusy is read.
        /// </summary>
        public static bool CanMute(this CdtState state) =>
            state.IsAllBusy;

        /// <summary>
        /// Resume is offered for any of the four hold flags IHold, AllHold, IConferenceHold or
        /// ITransferHold.
        /// </summary>
        public static bool CanResume(this CdtState state) =>
            state.IsIHold || state.IsAllHold || state.IsIConferenceHold || state.IsITransferHold;

        /// <summary>
        /// This shares most of the IsInActivities(CdtState) list, but it adds Offline and Idle,
        /// drops AllHold and IHold, and counts UBusy without any remoteFloat condition.
        /// </summary>
        public static bool HasCallActivityEnded(this CdtState state) =>
            ((state is object)
            && (state.IsOffline
            || state.IsIdle
            || state.IsUBusy
            || state.IsURing
            || state.IsPeerRing
            || state.IsPeerPreRing
            || state.IsUTransferHold
            || state.IsUConferenceHold
            || state.IsAllHeld
            || state.IsPeerInitiated));

        #region CanBeShaded?
             
        /// <summary>
        /// This is the subset of the CanResume flags limited to conference and transfer hold, and
        /// unlike CanResume it returns false for null.
        /// </summary>
        public static bool IsTransferConferenceHold(this CdtState state) =>
            (state is object) && (state.IsIConferenceHold || state.IsITransferHold);

        /// <summary>
        /// Idle is accepted here and in both methods below, so these controls stay available with
        /// no call. None of the three checks for null.
        /// </summary>
        public static bool CanToggleAudioDevice(this CdtState state) =>
            (state.IsIdle || state.IsAllHold || state.IsIHold || state.IsAllHeld || state.IsURing || state.IsAllBusy || state.IsUBusy || state.IsITransferHold || state.IsIConferenceHold || state.IsGRing || state.IsPeerRing);

        public static bool CanTogglePrivacy(this CdtState state) =>
            (state.IsAllBusy || state.IsIdle || state.IsInitiated || state.IsIRing || state.IsGRing || state.IsPreRing || state.IsURing || state.IsUBusy || state.IsPeerRing);

        /// <summary>
        /// This is the broadest toggle check and the only one that accepts the U-side conference
        /// and transfer holds.
        /// </summary>
        public static bool CanToggleRecordingOnDemand(this CdtState state) =>
            (state.IsAllBusy || state.IsUBusy || state.IsIdle || state.IsURing || state.IsIHold || state.IsAllHold || state.IsGRing || state.IsIConferenceHold || state.IsUConferenceHold || state.IsITransferHold || state.IsUTransferHold || state.IsPeerRing);

        #endregion
    }
}
