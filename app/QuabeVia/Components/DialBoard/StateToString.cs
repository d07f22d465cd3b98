
/*
 * Maps the four line-state types of C9StateMachine (ringdown, shoutdown, intercom and hoot) to
 * short label strings. Each type has its own GetState overload, built as a chain of flag tests
 * that returns on the first hit.
 */
using C9StateMachine;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Turns line states into display text. Checks run in a fixed order, so when several flags are
    /// set, the first match wins.
    /// </summary>
    public static class StateToString
    {
        /// <summary>
        /// Offline outranks every other flag and AllBusy is tested near the end, so a state with
        /// IsIRing and IsAllBusy both set reads "IRing".
        /// </summary>
        public static string GetState(RingDownState ringdownState)
        {
            if (ringdownState.IsOffline)
            {
                return "Offline";
            }
            else if (ringdownState.IsIdle)
            {
                return "Idle";
            }
            else if (ringdownState.IsIRing)
            {
                return "IRing";
            }
            else if (ringdownState.IsURing)
            {
                return "URing";
            }
            else if (ringdownState.IsUBusy)
            {
                return "UBusy";
            }
            else if (ringdownState.IsIHold)
            {
                return "IHold";
            }
            else if (ringdownState.IsUHold)
            {
                return "UHold";
            }
            else if (ringdownState.IsAllBusy)
            {
                return "AllBusy";
            }
            else if (ringdownState.IsPRing)
            {
                // PRing is tested last, so it shows only when none of the eight earlier flags is
                // set.
                return "PRing";
            }
            // An empty string is returned when no flag is set.
            return string.Empty;
        }

        /// <summary>
        /// There is no Idle or ring label here. The HootState overload makes the same five checks
        /// in the same order, so both kinds label alike.
        /// </summary>
        public static string GetState(ShoutDownState shoutdownState)
        {
            if (shoutdownState.IsOffline)
            {
                return "Offline";
            }
            if (shoutdownState.IsActive)
            {
                return "Active";
            }
            if (shoutdownState.IsUBusy)
            {
                return "UBusy";
            }
            if (shoutdownState.IsIBusy)
            {
                return "IBusy";
            }
            if (shoutdownState.IsAllBusy)
            {
                return "AllBusy";
            }
            // Empty when no known flag is set.
            return string.Empty;
        }

        /// <summary>
        /// Unlike the ringdown overload, the busy flags come before the ring flags here, so a state
        /// with IsUBusy and IsURing both set reads "UBusy".
        /// </summary>
        public static string GetState(IntercomState state)
        {
            if (state.IsOffline)
            {
                return "Offline";
            }

            if (state.IsIdle)
            {
                return "Idle";
            }

            if (state.IsUBusy)
            {
                return "UBusy";
            }

            if (state.IsIBusy)
            {
                return "IBusy";
            }

            if (state.IsAllBusy)
            {
                return "AllBusy";
            }

            if (state.IsIRing)
            {
                return "IRing";
            }

            if (state.IsURing)
            {
                return "URing";
            }

            // Empty when no known flag is set.
            return string.Empty;
        }

        /// <summary>
        /// Active is tested before the busy flags, so a hoot that is both active and flagged busy
        /// still reads "Active".
        /// </summary>
        public static string GetState(HootState state)
        {
            if (state.IsOffline)
            {
                return "Offline";
            }

            if (state.IsActive)
            {
                return "Active";
            }

            if (state.IsUBusy)
            {
                return "UBusy";
            }

            if (state.IsIBusy)
            {
                return "IBusy";
            }

            if (state.IsAllBusy)
            {
                return "AllBusy";
            }

            // Empty when no known flag is set.
            return string.Empty;
        }
    }
}
