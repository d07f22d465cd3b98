/*
 * Decides, from a button's previous and current call states, whether a button entry may be added
 * or removed, and whether two states count as the same. The public CanAdd, CanRemove and AreEqual
 * overloads on IConnectionState check the runtime type of the current state, cast the previous
 * state to that type, and hand both to a private overload with per-type flag rules; a type with no
 * matching branch yields false. Separate overloads judge a PbxButtonBoxPrintItem by its CallModel
 * and CallUiStates value. The isOriginalButtonOnPage and cdtBoxOn flags widen or switch the
 * removal and adding rules.
 */
using C9ButtonBoard.Contracts.Services.Pbx;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.Usb.FloatCache
{
    public static class FloatCacheExtensions
    {
        /// <summary>
        /// True only for an item that has a call model and is in PartyInTransferMode; every other
        /// state, and an item with no call model, gives false.
        /// </summary>
        public static bool CanAdd(this PbxButtonBoxPrintItem currentState)
        {
            return currentState.CallModel != null && (currentState.State == CallUiStates.PartyInTransferMode);
        }
        /// <summary>
        /// Removal is allowed when the call model is gone or the state is Departure, and for
        /// AllDepartures only when isOriginalButtonOnPage is true; for example an item with a model
        /// in AllDepartures is removable with the flag set and kept without it.
        /// </summary>
        public static bool CanRemove(this PbxButtonBoxPrintItem currentState, bool isOriginalButtonOnPage)
        {
            return (currentState.CallModel == null) || currentState.State == CallUiStates.Departure ||
                   (isOriginalButtonOnPage && currentState.State == CallUiStates.AllDepartures);
        }
        /// <summary>
        /// Returns true only when both values are the same one of the eleven listed states; two
        /// equal values outside that list still give false.
        /// </summary>
        public static bool AreEqual(this CallUiStates currentState,
                    CallUiStates previousState)
        {
            if ((previousState == CallUiStates.Idle && currentState == CallUiStates.Idle) ||
                (previousState == CallUiStates.Arrived && currentState == CallUiStates.Arrived) ||
                (previousState == CallUiStates.Departure && currentState == CallUiStates.Departure) ||
                (previousState == CallUiStates.PartyInTransferMode && currentState == CallUiStates.PartyInTransferMode) ||
                (previousState == CallUiStates.MyHold && currentState == CallUiStates.MyHold) ||
                (previousState == CallUiStates.PartyHold && currentState == CallUiStates.PartyHold) ||
                (previousState == CallUiStates.AllHolds && currentState == CallUiStates.AllHolds) ||
                (previousState == CallUiStates.AllDepartures && currentState == CallUiStates.AllDepartures) ||
                (previousState == CallUiStates.RingingIn && currentState == CallUiStates.RingingIn) ||
                (previousState == CallUiStates.RingingOut && currentState == CallUiStates.RingingOut) ||
                (previousState == CallUiStates.AlreadyRingingOut && currentState == CallUiStates.AlreadyRingingOut))
                return true;
            return false;
        }
        /// <summary>
        /// This is not field-by-field equality: it is true as soon as any one of the five flags is
        /// set on both states, so two states sharing IsUBusy match even if other flags differ, and
        /// false when no listed flag is set on both.
        /// </summary>
        private static bool AreEqual(this ShoutDownState currentState, ShoutDownState previousState)
        {
            if (previousState.IsUBusy && currentState.IsUBusy ||
                previousState.IsActive && currentState.IsActive ||
                previousState.IsAllBusy && currentState.IsAllBusy ||
                previousState.IsIBusy && currentState.IsIBusy ||
                previousState.IsOffline && currentState.IsOffline)
                return true;
            return false;
        }
        /// <summary>
        /// Uses the same any-shared-flag rule as the other overloads, over ten ring-down flags that
        /// include the ring and hold variants.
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
                currentState.IsGRing && previousState.IsGRing)
                return true;
            return false;
        }
        /// <summary>
        /// Compares only IsOffline, IsIdle and IsUBusy; states that share none of these are treated
        /// as different.
        /// </summary>
        private static bool AreEqual(this TvAudioState currentState, TvAudioState previousState)
        {
            if (previousState.IsOffline && currentState.IsOffline ||
                previousState.IsIdle && currentState.IsIdle ||
                previousState.IsUBusy && currentState.IsUBusy)
                return true;
            return false;
        }
        /// <summary>
        /// Delegates to IntercomStateMachine.AreEqual, so intercom states follow that class's rule
        /// rather than a flag list kept here.
        /// </summary>
        private static bool AreEqual(this IntercomState currentState, IntercomState previousState)
        {
            return IntercomStateMachine.AreEqual(currentState, previousState);
        }
        /// <summary>
        /// Applies the any-shared-flag rule across the CDT busy, hold, conference-hold,
        /// transfer-hold, initiated and ring flags.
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
                currentState.IsPeerPreRing && previousState.IsPeerPreRing)
                return true;
            return false;
        }
        /// <summary>
        /// A null previous state is never equal. The previous state is cast to the current state's
        /// type before the typed comparison runs. HootState and any other unlisted type fall
        /// through to false, so they always count as changed.
        /// </summary>
        public static bool AreEqual(this IConnectionState currentState, IConnectionState previousState)
        {
            if (previousState == null)
                return false;
            if (currentState is ShoutDownState)
                return (currentState as ShoutDownState).AreEqual(previousState as ShoutDownState);
            if (currentState is RingDownState)
                return (currentState as RingDownState).AreEqual(previousState as RingDownState);
            if (currentState is IntercomState)
                return (currentState as IntercomState).AreEqual(previousState as IntercomState);
            if (currentState is CdtState)
                return (currentState as CdtState).AreEqual(previousState as CdtState);
            if (currentState is TvAudioState)
                return (currentState as TvAudioState).AreEqual(previousState as TvAudioState);
            return false;
        }
        /// <summary>
        /// Dispatches on the current state's runtime type, and cdtBoxOn reaches only the CDT rule.
        /// If the previous state is of another type the cast yields null and the typed rule returns
        /// false. TvAudioState and unlisted types also give false, so they are never added through
        /// this path.
        /// </summary>
        public static bool CanAdd(this IConnectionState currentState, IConnectionState previousState, bool cdtBoxOn = false)
        {
            if (currentState is ShoutDownState)
                return (currentState as ShoutDownState).CanAdd(previousState as ShoutDownState);
            if (currentState is RingDownState)
                return (currentState as RingDownState).CanAdd(previousState as RingDownState);
            if (currentState is IntercomState)
                return (currentState as IntercomState).CanAdd(previousState as IntercomState);
            if (currentState is HootState)
                return (currentState as HootState).CanAdd(previousState as HootState);
            if (currentState is CdtState)
                return (currentState as CdtState).CanAdd(previousState as CdtState, cdtBoxOn);
            return false;
        }
        /// <summary>
        /// Adding follows a move into IsUBusy from IsActive or IsOffline; for example Offline then
        /// UBusy returns true, while IBusy then UBusy returns false.
        /// </summary>
        private static bool CanAdd(this ShoutDownState currentState, ShoutDownState previousState)
        {
            if (currentState == null || previousState == null)
                return false;
            if ((previousState.IsActive || previousState.IsOffline) && currentState.IsUBusy)
                return true;
            return false;
        }
        /// <summary>
        /// Adding follows a move into IsURing from an offline or idle line.
        /// </summary>
        private static bool CanAdd(this RingDownState currentState, RingDownState previousState)
        {
            if (currentState == null || previousState == null)
                return false;
            if ((previousState.IsOffline || previousState.IsIdle) && currentState.IsURing)
                return true;
            return false;
        }
        /// <summary>
        /// Same rule as ring-down: an idle or offline line that moves into IsURing.
        /// </summary>
        private static bool CanAdd(this IntercomState currentState, IntercomState previousState)
        {
            if (currentState == null || previousState == null)
                return false;
            if ((previousState.IsOffline || previousState.IsIdle) && currentState.IsURing)
                return true;
            return false;
        }
        /// <summary>
        /// Same rule as shout-down: IsActive or IsOffline followed by IsUBusy.
        /// </summary>
        private static bool CanAdd(this HootState currentState, HootState previousState)
        {
            if (currentState == null || previousState == null)
                return false;
            if ((previousState.IsActive || previousState.IsOffline) && currentState.IsUBusy)
                return true;
            return false;
        }
        /// <summary>
        /// The cdtBoxOn flag picks which target state triggers adding: IsURing when it is off,
        /// IsUBusy when it is on; with the box on, the previous state may also be IsActive or
        /// IsIRing.
        /// </summary>
        private static bool CanAdd(this CdtState currentState, CdtState previousState, bool cdtBoxOn = false)
        {
            if (currentState == null || previousState == null)
                return false;
            if (!cdtBoxOn)
            {
                if ((previousState.IsIdle || previousState.IsOffline) && currentState.IsURing)
                    return true;
            }
            else
            {
                if ((previousState.IsIdle || previousState.IsOffline || previousState.IsActive || previousState.IsIRing) && currentState.IsUBusy)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Mirrors CanAdd's dispatch: isOriginalButtonOnPage goes to every typed rule, cdtBoxOn
        /// only to the CDT one, and unlisted types give false.
        /// </summary>
        public static bool CanRemove(this IConnectionState currentState, IConnectionState previousState, bool isOriginalButtonOnPage, bool cdtBoxOn = false)
        {
            if (currentState is ShoutDownState)
                return (currentState as ShoutDownState).CanRemove(previousState as ShoutDownState, isOriginalButtonOnPage);
            if (currentState is RingDownState)
                return (currentState as RingDownState).CanRemove(previousState as RingDownState, isOriginalButtonOnPage);
            if (currentState is IntercomState)
                return (currentState as IntercomState).CanRemove(previousState as IntercomState, isOriginalButtonOnPage);
            if (currentState is HootState)
                return (currentState as HootState).CanRemove(previousState as HootState, isOriginalButtonOnPage);
            if (currentState is CdtState)
                return (currentState as CdtState).CanRemove(previousState as CdtState, isOriginalButtonOnPage, cdtBoxOn);
            return false;
        }
        private static bool CanRemove(this ShoutDownState currentState, ShoutDownState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
                return false;
            return ((previousState.IsUBusy || previousState.IsIBusy || previousState.IsAllBusy) && (currentState.IsActive || currentState.IsOffline)) ||
                                (isOriginalButtonOnPage && (previousState.IsUBusy && currentState.IsAllBusy));
        }
        /// <summary>
        /// Same rule as the shout-down overload, applied to hoot states.
        /// </summary>
        private static bool CanRemove(this HootState currentState, HootState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
                return false;
            return ((previousState.IsUBusy || previousState.IsIBusy || previousState.IsAllBusy) && (currentState.IsActive || currentState.IsOffline)) ||
                                (isOriginalButtonOnPage && (previousState.IsUBusy && currentState.IsAllBusy));
        }
        private static bool CanRemove(this RingDownState currentState, RingDownState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
                return false;
            // A hold by this side that turns into UBusy counts as a removal trigger on its own.
            bool iHoldCondition = previousState.IsIHold && currentState.IsUBusy;
            // Removal happens on any fall from a non-idle, non-offline state into idle or offline,
            // on URing answered into UBusy, on the IHold case above, and, with
            // isOriginalButtonOnPage, on URing to AllBusy.
            return (!previousState.IsIdle && !previousState.IsOffline && (currentState.IsOffline || currentState.IsIdle)) ||
                                (previousState.IsURing && currentState.IsUBusy) || (iHoldCondition) ||
                                (isOriginalButtonOnPage && (previousState.IsURing && currentState.IsAllBusy));
        }
        /// <summary>
        /// Removes when the line drops to offline or idle from any other state, when a UBusy or
        /// AllBusy state turns into IRing or URing, and, only with isOriginalButtonOnPage, when
        /// URing or UBusy becomes AllBusy.
        /// </summary>
        private static bool CanRemove(this IntercomState currentState, IntercomState previousState, bool isOriginalButtonOnPage)
        {
            if (currentState == null || previousState == null)
                return false;
            return (!previousState.IsOffline && !previousState.IsIdle && (currentState.IsOffline || currentState.IsIdle)) ||
                                ((previousState.IsUBusy || previousState.IsUBusy || previousState.IsAllBusy) && (currentState.IsIRing || currentState.IsURing)) ||
                                (isOriginalButtonOnPage && ((previousState.IsURing || previousState.IsUBusy) && currentState.IsAllBusy));
        }

        private static bool CanRemove(this CdtState currentState, CdtState previousState, bool isOriginalButtonOnPage, bool cdtBoxOn = false)
        {
            if (currentState == null || previousState == null)
                return false;
            // Without the box, removal happens on falling to offline or idle, on URing to UBusy,
            // or on AllHold to IHold; the URing to AllBusy case also needs isOriginalButtonOnPage.
            if (!cdtBoxOn)
            {
                bool offIdle = (!previousState.IsOffline && !previousState.IsIdle && (currentState.IsOffline || currentState.IsIdle));
                bool URingUBusy = (previousState.IsURing && currentState.IsUBusy);
                bool AllHoldIHold = (previousState.IsAllHold && currentState.IsIHold);
                if (offIdle || URingUBusy || AllHoldIHold)
                    return true;
                bool URingAllBusy = (previousState.IsURing && currentState.IsAllBusy);
                if (isOriginalButtonOnPage && URingAllBusy)
                    return true;
            }
            else
            {
                // With the box on, Active joins offline and idle as a resting state, and removal
                // happens when a state outside those three moves into one of them; for example
                // UBusy then Active gives true, while Idle then Active gives false.
                bool reset = (!(previousState.IsOffline || previousState.IsIdle || previousState.IsActive) && (currentState.IsOffline || currentState.IsIdle || currentState.IsActive));
                if (reset)
                    return true;
                // UBusy to AllBusy removes the button only when isOriginalButtonOnPage is true.
                bool UBUsAllB = previousState.IsUBusy && currentState.IsAllBusy;
                if (isOriginalButtonOnPage && UBUsAllB)
                    return true;
            }

            return false;
        }
    }
}
