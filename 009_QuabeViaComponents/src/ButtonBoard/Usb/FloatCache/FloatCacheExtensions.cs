/*
 * Rules that decide, from a transition between two state snapshots, whether a button entry can be
 * added or removed, and whether two snapshots match. The print-item overloads look at a single
 * CallUiStates value. The IConnectionState overloads check the runtime type of the current state,
 * cast the previous state to that type with as, and pass both to a private per-type rule built
 * from pairs of boolean flags. No state is kept, so every result depends only on the arguments.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.Pbx.Models;
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.Usb.FloatCache
{
    public static class FloatCacheExtensions
    {
        /// <summary>
        /// Only a print item whose CallModel is set and whose State is exactly Alerting qualifies.
        /// Every other state gives false, including AlertingHold.
        /// </summary>
        public static bool CanAdd(this PbxButtonBoxPrintItem currentState)
        {
            var currentCallState = currentState;

            if (currentCallState.CallModel == null ||
                currentCallState.State != CallUiStates.Alerting)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removal is allowed when the item has no CallModel or is Idle. AlertingHold also
        /// qualifies, but only when isOriginalButtonOnPage is true. Other states, such as Alerting
        /// or Connected, keep the item.
        /// </summary>
        public static bool CanRemove(
            this PbxButtonBoxPrintItem currentState,
            bool isOriginalButtonOnPage)
        {
            var currentCallState = currentState;

            if (currentCallState.CallModel == null ||
                currentCallState.State == CallUiStates.Idle)
            {
                return true;
            }

            if (isOriginalButtonOnPage &&
                currentCallState.State == CallUiStates.AlertingHold)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when both values are the same one of the eleven listed states. A value
        /// not listed here gives false even when both sides hold it.
        /// </summary>
        public static bool AreEqual(this CallUiStates currentState, CallUiStates previousState)
        {
            switch (previousState)
            {
                case CallUiStates.NoCall when currentState == CallUiStates.NoCall:
                case CallUiStates.AlertingHold when currentState == CallUiStates.AlertingHold:
                case CallUiStates.Idle when currentState == CallUiStates.Idle:
                case CallUiStates.Ringing when currentState == CallUiStates.Ringing:
                case CallUiStates.Alerting when currentState == CallUiStates.Alerting:
                case CallUiStates.PreRinging when currentState == CallUiStates.PreRinging:
                case CallUiStates.HeldLocal when currentState == CallUiStates.HeldLocal:
                case CallUiStates.HeldRemote when currentState == CallUiStates.HeldRemote:
                case CallUiStates.Connected when currentState == CallUiStates.Connected:
                case CallUiStates.Active when currentState == CallUiStates.Active:
                case CallUiStates.HeldBoth when currentState == CallUiStates.HeldBoth:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This typed AreEqual, like the others below, tests overlap rather than full equality: it
        /// returns true as soon as one listed flag is set on both snapshots. For example, previous
        /// {IsUBusy, IsActive} and current {IsUBusy} match through IsUBusy. The flags are read
        /// directly, so previousState must not be null.
        /// </summary>
        private static bool AreEqual(this ShoutDownState currentState, ShoutDownState previousState)
        {
            if (previousState.IsUBusy && currentState.IsUBusy ||
                previousState.IsActive && currentState.IsActive ||
                previousState.IsAllBusy && currentState.IsAllBusy ||
                previousState.IsIBusy && currentState.IsIBusy ||
                previousState.IsOffline && currentState.IsOffline)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same overlap test over ten ring-down flags. Two snapshots with no set flag in common
        /// among these are unequal, even if every flag is false on both.
        /// </summary>
        private static bool AreEqual(this RingDownState currentState, RingDownState previousState)
        {
            if (previousState.IsUBusy && currentState.IsUBusy ||
                previousState.IsIHold && currentState.IsIHold ||
                previousState.IsIdle && currentState.IsIdle ||
                previousState.IsOffline && currentState.IsOffline ||
                previousState.IsUHold && currentState.IsUHold ||
                previousState.IsAllBusy && currentState.IsAllBusy ||
                previousState.IsIRing && currentState.IsIRing ||
                previousState.IsPRing && currentState.IsPRing ||
                previousState.IsURing && currentState.IsURing ||
                previousState.IsGRing && currentState.IsGRing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only IsOffline, IsIdle and IsUBusy count. Snapshots that differ in other ways still
        /// compare equal when they share one of these three.
        /// </summary>
        private static bool AreEqual(this TvAudioState currentState, TvAudioState previousState)
        {
            if (previousState.IsOffline && currentState.IsOffline ||
                previousState.IsIdle && currentState.IsIdle ||
                previousState.IsUBusy && currentState.IsUBusy)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The intercom comparison is handed to IntercomStateMachine.AreEqual instead of using a
        /// flag list here.
        /// </summary>
        private static bool AreEqual(this IntercomState currentState, IntercomState previousState) => IntercomStateMachine.AreEqual(currentState, previousState);

        /// <summary>
        /// Overlap test over the CDT flags: busy, hold, conference-hold, transfer-hold, ring,
        /// pre-ring and peer variants.
        /// </summary>
        private static bool AreEqual(this CdtState currentState, CdtState previousState)
        {
            if (previousState.IsUBusy && currentState.IsUBusy ||
                previousState.IsIHold && currentState.IsIHold ||
                previousState.IsIdle && currentState.IsIdle ||
                previousState.IsOffline && currentState.IsOffline ||
                previousState.IsAllHold && currentState.IsAllHold ||
                previousState.IsAllHeld && currentState.IsAllHeld ||
                previousState.IsInitiated && currentState.IsInitiated ||
                previousState.IsPeerInitiated && currentState.IsPeerInitiated ||
                previousState.IsIConferenceHold && currentState.IsIConferenceHold ||
                previousState.IsUConferenceHold && currentState.IsUConferenceHold ||
                previousState.IsITransferHold && currentState.IsITransferHold ||
                previousState.IsUTransferHold && currentState.IsUTransferHold ||
                previousState.IsAllBusy && currentState.IsAllBusy ||
                previousState.IsIRing && currentState.IsIRing ||
                previousState.IsGRing && currentState.IsGRing ||
                previousState.IsPeerRing && currentState.IsPeerRing ||
                previousState.IsURing && currentState.IsURing ||
                previousState.IsPeerRing && currentState.IsPeerRing ||
                previousState.IsPreRing && currentState.IsPreRing ||
                previousState.IsPeerPreRing && currentState.IsPeerPreRing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null previous state gives false. Otherwise the current state's runtime type picks the
        /// overload and previousState is cast with as. A previous state of a different type
        /// therefore reaches that overload as null, so both snapshots must be of the same type.
        /// Only the five listed types are compared; any other IConnectionState, including
        /// HootState, gives false.
        /// </summary>
        public static bool AreEqual(this IConnectionState currentState, IConnectionState previousState)
        {
            if (previousState == null) return false;

            if (currentState is ShoutDownState) return (currentState as ShoutDownState).AreEqual(previousState as ShoutDownState);
            if (currentState is RingDownState) return (currentState as RingDownState).AreEqual(previousState as RingDownState);
            if (currentState is IntercomState) return (currentState as IntercomState).AreEqual(previousState as IntercomState);
            if (currentState is CdtState) return (currentState as CdtState).AreEqual(previousState as CdtState);
            if (currentState is TvAudioState) return (currentState as TvAudioState).AreEqual(previousState as TvAudioState);

            return false;
        }

        /// <summary>
        /// Dispatch as in AreEqual, but HootState is covered instead of TvAudioState, and cdtBoxOn
        /// only matters for CdtState. Other types give false. Each typed overload returns false
        /// when the cast previous state is null, so a type change between snapshots never adds.
        /// </summary>
        public static bool CanAdd(this IConnectionState currentState, IConnectionState previousState, bool cdtBoxOn = false)
        {
            if (currentState is ShoutDownState) return (currentState as ShoutDownState).CanAdd(previousState as ShoutDownState);
            if (currentState is RingDownState) return (currentState as RingDownState).CanAdd(previousState as RingDownState);
            if (currentState is IntercomState) return (currentState as IntercomState).CanAdd(previousState as IntercomState);
            if (currentState is HootState) return (currentState as HootState).CanAdd(previousState as HootState);
            if (currentState is CdtState) return (currentState as CdtState).CanAdd(previousState as CdtState, cdtBoxOn);
            return false;
        }

        /// <summary>
        /// Adds on entering IsUBusy from IsActive or IsOffline. A previous snapshot that was busy
        /// but neither active nor offline does not add again.
        /// </summary>
        private static bool CanAdd(this ShoutDownState currentState, ShoutDownState previousState)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if ((previousState.IsActive || previousState.IsOffline) && currentState.IsUBusy)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds when a ring-down moves from IsOffline or IsIdle into IsURing.
        /// </summary>
        private static bool CanAdd(this RingDownState currentState, RingDownState previousState)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if ((previousState.IsOffline || previousState.IsIdle) && currentState.IsURing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as the ring-down overload: IsOffline or IsIdle before, IsURing now.
        /// </summary>
        private static bool CanAdd(this IntercomState currentState, IntercomState previousState)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if ((previousState.IsOffline || previousState.IsIdle) && currentState.IsURing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as the shout-down overload: IsActive or IsOffline before, IsUBusy now.
        /// </summary>
        private static bool CanAdd(this HootState currentState, HootState previousState)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if ((previousState.IsActive || previousState.IsOffline) && currentState.IsUBusy)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The trigger depends on cdtBoxOn. With it off, an idle or offline line that starts
        /// IsURing is added. With it on, ringing is ignored, and the trigger is becoming IsUBusy
        /// from IsIdle, IsOffline, IsActive or IsIRing. Example: previous IsIRing, current IsUBusy
        /// gives true only when cdtBoxOn is true.
        /// </summary>
        private static bool CanAdd(this CdtState currentState, CdtState previousState, bool cdtBoxOn = false)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if (!cdtBoxOn)
            {
                if ((previousState.IsIdle || previousState.IsOffline) && (currentState.IsURing))
                {
                    return true;
                } 
            }
            else if ((previousState.IsIdle || previousState.IsOffline || previousState.IsActive || previousState.IsIRing) && currentState.IsUBusy)
            {
                return true;
            } 

            return false;
        }

        /// <summary>
        /// Like CanAdd, the typed overloads below give false when either state is missing.
        /// </summary>
        public static bool CanRemove(this IConnectionState currentState, IConnectionState previousState, bool isOriginalButtonOnPage, bool cdtBoxOn = false)
        { 
            // Covers the same five types as CanAdd; TvAudioState and any other type give false.
            // isOriginalButtonOnPage is passed on so each overload can apply its case that holds
            // only while the original button is on the page.
            if (currentState is ShoutDownState) return (currentState as ShoutDownState).CanRemove(previousState as ShoutDownState, isOriginalButtonOnPage);
            if (currentState is RingDownState) return (currentState as RingDownState).CanRemove(previousState as RingDownState, isOriginalButtonOnPage);
            if (currentState is IntercomState) return (currentState as IntercomState).CanRemove(previousState as IntercomState, isOriginalButtonOnPage);
            if (currentState is HootState) return (currentState as HootState).CanRemove(previousState as HootState, isOriginalButtonOnPage);
            if (currentState is CdtState) return (currentState as CdtState).CanRemove(previousState as CdtState, isOriginalButtonOnPage, cdtBoxOn);
            return false;
        }

        /// <summary>
        /// Removes when a busy state (IsUBusy, IsIBusy or IsAllBusy) returns to IsActive or
        /// IsOffline. One more case, IsUBusy turning IsAllBusy, applies only while the original
        /// button is on the page.
        /// </summary>
        private static bool CanRemove(this ShoutDownState currentState, ShoutDownState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            var result = ((previousState.IsUBusy || previousState.IsIBusy || previousState.IsAllBusy) && (currentState.IsActive || currentState.IsOffline)) ||
                   (isOriginalButtonOnPage && (previousState.IsUBusy && currentState.IsAllBusy));

            return result;
        }

        /// <summary>
        /// Same rule as the shout-down overload.
        /// </summary>
        private static bool CanRemove(this HootState currentState, HootState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            var result = ((previousState.IsUBusy || previousState.IsIBusy || previousState.IsAllBusy) && (currentState.IsActive || currentState.IsOffline)) ||
                   (isOriginalButtonOnPage && (previousState.IsUBusy && currentState.IsAllBusy));

            return result;
        }

        /// <summary>
        /// Four removal cases: any state other than idle or offline falling back to IsOffline or
        /// IsIdle; IsURing turning IsUBusy; IsIHold turning IsUBusy; and IsURing turning IsAllBusy,
        /// only when the original button is on the page. Example: previous IsURing, current
        /// IsAllBusy removes only when isOriginalButtonOnPage is true.
        /// </summary>
        private static bool CanRemove(this RingDownState currentState, RingDownState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            var localCanceled = previousState.IsIHold && currentState.IsUBusy;

            var result = ((!previousState.IsIdle && !previousState.IsOffline) && (currentState.IsOffline || currentState.IsIdle)) ||
                   (previousState.IsURing && currentState.IsUBusy) || localCanceled ||
                   (isOriginalButtonOnPage && (previousState.IsURing && currentState.IsAllBusy));

            return result;
        }

        /// <summary>
        /// Removes when the intercom leaves a live state for IsOffline or IsIdle, or when a busy
        /// state (IsUBusy or IsAllBusy) turns into IsIRing or IsURing. With the original button on
        /// the page, IsURing or IsUBusy turning IsAllBusy also removes.
        /// </summary>
        private static bool CanRemove(this IntercomState currentState, IntercomState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            var result = ((!previousState.IsOffline && !previousState.IsIdle) && (currentState.IsOffline || currentState.IsIdle)) ||
                   ((previousState.IsUBusy || previousState.IsUBusy || previousState.IsAllBusy) && (currentState.IsIRing || currentState.IsURing)) ||
                   (isOriginalButtonOnPage && ((previousState.IsURing || previousState.IsUBusy) && currentState.IsAllBusy));

            return result;
        }

        /// <summary>
        /// cdtBoxOn selects between two sets of rules, matching the split in the CdtState CanAdd.
        /// </summary>
        private static bool CanRemove(this CdtState currentState, CdtState previousState, bool isOriginalButtonOnPage, bool cdtBoxOn = false)
        {
            if (currentState == null || previousState == null)
            {
                return false;
            }

            if (!cdtBoxOn)
            {
                // A live consultation that drops to IsOffline or IsIdle.
                var idleConsultation = (!previousState.IsOffline && !previousState.IsIdle) && (currentState.IsOffline || currentState.IsIdle);
                // A ringing call that turns IsUBusy.
                var localCanceled = (previousState.IsURing && currentState.IsUBusy);
                // IsAllHold turning IsIHold.
                var remoteCanceled = (previousState.IsAllHold && currentState.IsIHold);

                var result = idleConsultation || localCanceled || remoteCanceled || (isOriginalButtonOnPage && (previousState.IsURing && currentState.IsAllBusy));

                return result;
            }
            else
            {
                // With cdtBoxOn, IsActive counts as a resting state: any other live state that
                // reaches IsOffline, IsIdle or IsActive is removed. Example: previous IsUBusy,
                // current IsActive removes here but not in the branch where cdtBoxOn is off.
                var idleConference = (!previousState.IsOffline && !previousState.IsIdle && !previousState.IsActive) && (currentState.IsOffline || currentState.IsIdle || currentState.IsActive);

                // The case for the original button on the page is IsUBusy to IsAllBusy here, where
                // the other branch uses IsURing to IsAllBusy.
                var result = idleConference || (isOriginalButtonOnPage && (previousState.IsUBusy && currentState.IsAllBusy));

                return result;
            }
        }
    }
}
